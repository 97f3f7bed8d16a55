/*
 * Adapts the shared reward-task profile for big-fight rewards: it takes the active period from its
 * own config, claims through an OALogic RPC that logs analytics on success, and opts out of the
 * daily reset.
 */
using System;

namespace Dravinix
{
    public class BigFightRwdProfile : CommonRewardTaskProfile
    {
        protected override RewardTaskPeriod GetCurrentActivePeriod(DateTime dateTime) {
            return CfgDataCollection.GetBigFightRwdCfgData().GetActivePeriod(dateTime);
        }

        protected override void DoReceiveRequest(int periodId, int taskIdx)
        {
            Client.BlockedRequest("OALogic:ReceiveBigFightRwd",periodId, taskIdx).OnRequestSuccess(t =>
            {
                GA.GameAnalysis.GA_ReceiveBigFightRwd( periodId,taskIdx);
            });
        }

        protected override bool NeedResetEveryDay() {
            return false;
        }
    }
}
