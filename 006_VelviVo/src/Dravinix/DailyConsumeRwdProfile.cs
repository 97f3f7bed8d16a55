/*
 * Daily-consume reward variant of CommonRewardTaskProfile. It takes its active period from the
 * daily-consume config, claims through OALogic:ReceiveDailyConsumeRwd and resets every day.
 */
using System;
using Dravinix;

namespace Dravinix
{
    public class DailyConsumeRwdProfile : CommonRewardTaskProfile
    {
        protected override RewardTaskPeriod GetCurrentActivePeriod(DateTime dateTime)
        {
            return CfgDataCollection.GetDailyConsumeRwdCfgData().GetActivePeriod(dateTime);
        }

        protected override void DoReceiveRequest(int periodId, int taskIdx)
        {
            // The analytics event is recorded only after the server reports success.
            Client.BlockedRequest("OALogic:ReceiveDailyConsumeRwd", periodId, taskIdx).OnRequestSuccess(t =>
            {
                GA.GameAnalysis.GA_ReceiveDailyConsumeRwd(periodId, taskIdx);
            });
        }

        protected override bool NeedResetEveryDay()
        {
            return true;
        }
    }
}
