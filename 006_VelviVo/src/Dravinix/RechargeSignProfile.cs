/*
 * Tracks a recharge sign-in activity. LoadProfile reads the period id, start time, received-bit
 * mask and amount, then precomputes RewardCount. A period counts only while GetRemainSeconds is
 * positive. Reward i is received when bit i of rcv is set, and claimable when i is below amt.
 * GetActivePeriod returns the bought period until all of its rewards are received, and the
 * config's current period after that.
 */
using System.Collections.Generic;
using Cysharp.Threading.Tasks;

namespace Dravinix
{
    public class RechargeSignProfile : IProfile
    {
        int id { get; set; }
        int btm { get; set; }
        /// <summary>
        /// Bitmask of received rewards; bit i stands for reward index i.
        /// </summary>
        public int rcv { get; private set; }
        int amt { get; set; }
        
        public int RewardCount { get; private set; }

        public void LoadProfile(Dictionary<string, object> dataDic)
        {
            if (dataDic == null)
                return;

            id = DataUtil.TryGetInt(dataDic, "id");
            btm = DataUtil.TryGetInt(dataDic, "btm");

            if (GetRemainSeconds() <= 0)
            {
                //活动周期结束后，打开充能签ui获取的数据是活动开始时间和周期重置时的数据，需要读配置来设置活动周期
                id = CfgDataCollection.GetRechargeSignCfgData().GetActivePeriod(MonoSingleton<TimeManager>.Inst.ClientTrustyNowTime)?.id ?? 0;
            }
            // With no period all counters are zeroed, so no reward is claimable.
            if (id == 0)
            {
                rcv = amt = btm = 0;
            }
            else
            {
                rcv = DataUtil.TryGetInt(dataDic, "rcv");
                amt = DataUtil.TryGetInt(dataDic, "amt");
            }
            
            RewardCount = CalcRewardCount();
        }

        /// <summary>
        /// Example: rcv=0b101 and amt=2 make index 0 received, index 1 claimable, index 2 received
        /// and index 3 uncompleted. The received bit is checked first.
        /// </summary>
        public RewardTaskState GetReceiveState(int index)
        {
            if ((rcv & (1 << index)) > 0)
            {
                return RewardTaskState.Received;
            }

            if (index >= amt)
            {
                return RewardTaskState.Uncompleted;
            }

            return RewardTaskState.CanReceive;
        }

        public bool HasBuy()
        {
            return GetReceivePeriod() != null;
        }

        /// <summary>
        /// Counts claimable indices across the period's reward list. It returns 0 when the period
        /// is expired or missing.
        /// </summary>
        private int CalcRewardCount()
        {
            var period = GetReceivePeriod();
            if (period == null)
            {
                return 0;
            }

            int rewardCount = 0;
            for (int i = 0; i < period.RewardList.Count; i++)
            {
                if (GetReceiveState(i) == RewardTaskState.CanReceive)
                {
                    rewardCount += 1;
                }
            }

            return rewardCount;
        }

        private RechargeSignPeriod GetReceivePeriod()
        {
            if (GetRemainSeconds() <= 0)
            {
                return null;
            }

            return CfgDataCollection.GetRechargeSignCfgData().GetPeriod(id);
        }

        public double GetRemainSeconds()
        {
            // diffDay is 1 on the start day. With config Day 7 on that day, the result is 6*86400
            // plus the seconds left until tomorrow. It drops to zero or below after the last day.
            int diffDay = TimeUtil.GetDiffDay(btm, MonoSingleton<TimeManager>.Inst.ServerTimestamp, Singleton<UserProfile>.Inst.Zoom) + 1;
            return (CfgDataCollection.GetRechargeSignCfgData().Day - diffDay) * 86400 + MonoSingleton<TimeManager>.Inst.SecondsToTomorrow;
        }

        public RechargeSignPeriod GetActivePeriod()
        {
            RechargeSignPeriod period = GetReceivePeriod();

            if (period != null)
            {
                if (IsAllReceived())
                {
                    period = null;
                }
            }

            //已购买油画领取周期，则返回该周期数据，否则返回当前活动周期
            return period ?? CfgDataCollection.GetRechargeSignCfgData().GetActivePeriod(MonoSingleton<TimeManager>.Inst.ClientTrustyNowTime)!;
        }

        /// <summary>
        /// Returns true when no period is active, for example when the period has expired or its id
        /// is 0.
        /// </summary>
        public bool IsAllReceived()
        {
            var period = GetReceivePeriod();

            if (period == null)
            {
                return true;
            }

            int count = period.RewardList.Count;
            // Example: 3 rewards give 7, which is 0b111.
            int completeInt = (1 << count) - 1;

            return rcv >= completeInt;
        }

        public void ReceiveAllRechargeSign(string tag, List<int> rewardIndexes)
        {
            Client.BlockedRequest("OALogic:ReceiveAllRechargeSign")
                .OnRequestSuccess(_ =>
                {
                    GA.GameAnalysis.GA_RechargeSign_Receive(tag, rewardIndexes.ToArray());
                });
        }

        public void ReceiveRechargeSign(int day)
        {
            // The period is captured before the request so its tag is used in the analytics call.
            var period = GetActivePeriod();
            Client.BlockedRequest("OALogic:ReceiveRechargeSign", day)
                .OnRequestSuccess(_ =>
                {
                    GA.GameAnalysis.GA_RechargeSign_Receive(period.tag, new int[] { day });
                });
        }
    }
}
