/*
 * Daily-recharge reward variant of CommonRewardTaskProfile. It takes its active period from the
 * daily-recharge config, claims through OALogic:ReceiveDailyRechargeRwd and resets every day.
 */
using System;

namespace Dravinix
{
    public class DailyRechargeRwdProfile:CommonRewardTaskProfile
    {
        protected override RewardTaskPeriod GetCurrentActivePeriod(DateTime dateTime)
        {
            return CfgDataCollection.GetDailyRechargeRwdCfgData().GetActivePeriod(dateTime);
        }

        protected override void DoReceiveRequest(int periodId, int taskIdx)
        {
            // The analytics event fires only after the claim request succeeds.
            Client.BlockedRequest("OALogic:ReceiveDailyRechargeRwd", periodId, taskIdx).OnRequestSuccess(t =>
            {
                GA.GameAnalysis.GA_ReceiveDailyRechargeRwd(periodId, taskIdx);
            });
        }

        protected override bool NeedResetEveryDay()
        {
            return true;
        }
    }
}
