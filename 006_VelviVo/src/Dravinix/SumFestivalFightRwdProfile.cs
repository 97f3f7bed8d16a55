/*
 * Binds CommonRewardTaskProfile to its own period config and server claim request. The analytics
 * call fires only when the request succeeds. Tasks are not reset daily, because NeedResetEveryDay
 * returns false.
 */
using System;
using Dravinix;

namespace Dravinix
{
    public class SumFestivalFightRwdProfile : CommonRewardTaskProfile
    {
		protected override RewardTaskPeriod GetCurrentActivePeriod(System.DateTime dateTime)
		{
            return CfgDataCollection.GetSumFestivalFightRwdCfgData().GetActivePeriod(dateTime);
		}

        protected override void DoReceiveRequest(int periodId, int taskIdx)
        {
            Client.BlockedRequest(
                    "OALogic:ReceiveSumFFRwd",
                    periodId, taskIdx)
                .OnRequestSuccess(t =>
                    {
                        GA.GameAnalysis.GA_ReceiveSumFFRwd(periodId, taskIdx);
                    });
        }

        protected override bool NeedResetEveryDay()
        {
            return false;
        }
    }

}
