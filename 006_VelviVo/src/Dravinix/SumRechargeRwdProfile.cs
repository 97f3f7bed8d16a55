/*
 * Binds CommonRewardTaskProfile to its own period config and server claim request for this
 * activity. Tasks persist across days because NeedResetEveryDay returns false.
 */
using System;
using Dravinix;

namespace Dravinix
{
    public class SumRechargeRwdProfile : CommonRewardTaskProfile
    {
		protected override RewardTaskPeriod GetCurrentActivePeriod(System.DateTime dateTime)
		{
            return CfgDataCollection.GetSumRechargeRwdCfgData().GetActivePeriod(dateTime);
		}

        protected override void DoReceiveRequest(int periodId, int taskIdx)
        {
            // The period id and task index are sent together, and the same pair is reported to
            // analytics after success.
            Client.BlockedRequest(
                    "OALogic:ReceiveSumRechargeRwd", periodId, taskIdx)
                .OnRequestSuccess(t =>
                    {
                        GA.GameAnalysis.GA_ReceiveSumRechargeRwd(periodId, taskIdx);
                    });
        }

        protected override bool NeedResetEveryDay()
        {
            return false;
        }

    }

}
