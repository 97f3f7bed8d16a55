/*
 * Daily festival-fight reward variant of CommonRewardTaskProfile. It takes its active period from
 * its own config, claims through OALogic:ReceiveDailyFFRwd and resets every day.
 */
using System;
using Dravinix;

namespace Dravinix
{
    public class DailyFestivalFightRwdProfile:CommonRewardTaskProfile
    {
        protected  override RewardTaskPeriod GetCurrentActivePeriod(DateTime dateTime)
        {
            return CfgDataCollection.GetDailyFestivalFightRwdCfgData().GetActivePeriod(dateTime);
        }

        protected  override void DoReceiveRequest(int periodId, int taskIdx)
        {
            // Analytics are logged only in the success callback of the claim request.
            Client.BlockedRequest("OALogic:ReceiveDailyFFRwd", periodId, taskIdx).OnRequestSuccess(t =>
            {
                GA.GameAnalysis.GA_ReceiveDailyFFRwd(periodId, taskIdx);

            });
        }

        protected  override bool NeedResetEveryDay()
        {
            return true;
        }
    }
}
