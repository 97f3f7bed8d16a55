/*
 * Plugs one reward-task activity into CommonRewardTaskProfile. The active period comes from its
 * own config, claims go to the server as a blocked request, and progress is not reset daily.
 */
using System;
using Dravinix;

namespace Dravinix
{
    public class SumConsumeRwdProfile : CommonRewardTaskProfile
    {
		protected override RewardTaskPeriod GetCurrentActivePeriod(System.DateTime dateTime)
		{
            return CfgDataCollection.GetSumConsumeRwdCfgData().GetActivePeriod(dateTime);
		}

        protected override void DoReceiveRequest(int periodId, int taskIdx)
        {
            // The analytics event is logged only in the success callback, so failed claims are not
            // recorded.
            Client.BlockedRequest(
                    "OALogic:ReceiveSumConsumeRwd", periodId, taskIdx)
                .OnRequestSuccess(t =>
                    {
                        GA.GameAnalysis.GA_ReceiveSumConsumeRwd(periodId, taskIdx);
                    });
        }

        protected override bool NeedResetEveryDay()
        {
            return false;
        }
    }

}
