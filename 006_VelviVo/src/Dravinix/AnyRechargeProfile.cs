/*
 * Tracks one any-recharge reward period, holding the server's period id, recharged amount and
 * receive state, and maps them against the active config period to a reward state.
 */
using System.Collections.Generic;
using Dravinix.GameFramework;


namespace Dravinix
{
    public class AnyRechargeProfile : IProfile
    {
        private int id;
        //充值数量
        private float amount;

        //是否领取
        private int rcvState;
        //0. 不可领取， 1.已领取 ， 2.可领取

        public void LoadProfile(Dictionary<string, object> dict)
        {
            if (dict == null)
            {
                return;
            }

            id = dict.TryGetInt("id");
            amount = dict.TryGetFloat("amt");
            rcvState = dict.TryGetInt("rcv");
        }

        /// <summary>
        /// Only analytics run on success; rcvState changes only through a later LoadProfile.
        /// </summary>
        public void RcwTaskRwd()
        {
            Client.BlockedRequest("OALogic:ReceiveAnyRechargeRwd")
                .OnRequestSuccess(result =>
                {
                    GA.GameAnalysis.GA_AnyCharge();
                });
        }

        /// <summary>
        /// Checks in order: no active period, or a stored id from another period, gives TimeOut (id
        /// 0 counts as matching); receive state 1 gives Received; then the amount is compared with
        /// the first task's price, in CNY for China and USD elsewhere. Example: price 6 with amount
        /// 5.5 is Playing, and with 6 is Pick.
        /// </summary>
        public RewardTaskState GetRewardTaskState()
        {
            var cfg = CfgDataCollection.GetAnyRechargeRwdCfgData().GetActivePeriod(TimeManager.Inst.ClientTrustyNowTime);
            if (cfg == null)
            {
                
                return RewardTaskState.TimeOut;
            }
            
            if (id != cfg.id && id > 0)
            {
                return RewardTaskState.TimeOut;
            }

            if (rcvState == 1)
            {
                return RewardTaskState.Received;
            }

            if (GameConfig.Region == ServerRegion.China)
            {
                return amount < cfg.TaskList[0].CNYPrice ? RewardTaskState.Playing : RewardTaskState.Pick;
            }
            else
            {
                return amount < cfg.TaskList[0].USDPrice ? RewardTaskState.Playing : RewardTaskState.Pick;
            }
        }
    }
}
