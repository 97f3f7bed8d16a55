/*
 * Tracks the treasure sign-in state for the period active at TimeManager's trusted client time:
 * the record's period id, a purchase marker, a mask of claimed reward bits and the login day
 * progress. LoadProfile zeroes these values when the record belongs to another period, then caches
 * RewardCount, which stays fixed until the next load.
 */
using System.Collections.Generic;

namespace Dravinix
{
    public class TreasureSignProfile: IProfile
    {
        /** 当前记录的周期Id. */
        private int id { get; set; }

        /** 购买日期。*/
        private int btm { get; set; }

        /** 当前领取状态位（0: 未领取，1: 已领取）. */
        public int rcv { get; private set; }

        /** 当前登录天数进度. */
        private int amt { get; set; }
        
        /** 当前可领取奖励数量 */
        public int RewardCount { get; private set; }


        public void LoadProfile(Dictionary<string, object> dataDic)
        {
            if (dataDic == null)
            {
                return;
            }

            id = DataUtil.TryGetInt(dataDic, "id");
            var period = CfgDataCollection.GetTreasureSignCfgData().GetActivePeriod(MonoSingleton<TimeManager>.Inst.ClientTrustyNowTime);
            // Values are reset when the id is 0 or an active period has a different id; with no
            // active period the loaded values are kept.
            if (id == 0 || (period != null && period.id != id))
            {
                rcv = amt = btm = 0;
            }
            else
            {
                btm = DataUtil.TryGetInt(dataDic, "btm");
                rcv = DataUtil.TryGetInt(dataDic, "rcv");
                amt = DataUtil.TryGetInt(dataDic, "amt");
            }

            RewardCount = CalcRewardCount();
        }

        
        public RewardTaskState GetReceiveState(int index)
        {
            // Example: rcv 0b011 and amt 4 give indices 0 and 1 COMPLETED, 2 and 3 IN_PROGRESS,
            // and 4 IMCOMPLETE.
            if ((rcv&(1<<index)) > 0)
            {
                return RewardTaskState.STATE_COMPLETED;
            }
            if (index >= amt)
            {
                return RewardTaskState.STATE_IMCOMPLETE;
            }
            return RewardTaskState.STATE_IN_PROGRESS;
        }

        
        public bool HasBuy()
        {
            return btm > 0;
        }

        private int CalcRewardCount()
        {
            var period = CfgDataCollection.GetTreasureSignCfgData().GetActivePeriod(MonoSingleton<TimeManager>.Inst.ClientTrustyNowTime);
            if (period == null)
            {
                return 0;
            }

            int rewardCount = 0;
            for (int i = 0; i < period.RewardList.Count; i++)
            {
                if (GetReceiveState(i) == RewardTaskState.STATE_IN_PROGRESS)
                {
                    rewardCount++;
                }
            }

            return rewardCount;
        }

        public bool IsAllReceived()
        {
            var period = CfgDataCollection.GetTreasureSignCfgData().GetActivePeriod(MonoSingleton<TimeManager>.Inst.ClientTrustyNowTime);
            if (period == null)
            {
                return true;
            }
            
            var count = period.RewardList.Count;
            // Example: 3 rewards give mask 7 (0b111), so rcv of 7 or more means all received; no
            // active period also counts as all received.
            int value = (1 << count) - 1;
            return rcv >= value;
        }
        
        /// <summary>
        /// 领取寻宝签到奖励
        /// </summary>
        /// <param name="day">从1开始</param>
        public void ReceiveRechargeSign(int day)
        {
            // The request is not awaited; the day is logged to analytics only on success.
            Client.BlockedRequest("OALogic:ReceiveTreasureSign", day).OnRequestSuccess(_ =>
            {
                GA.GameAnalysis.GA_TreasureSign_Receive(day);
            });
        }
    }
}
