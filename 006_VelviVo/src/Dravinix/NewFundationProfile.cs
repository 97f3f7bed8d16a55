/*
 * Tracks a reward track with a free row and an advanced row per task. Three server ints drive it:
 * _adv unlocks the advanced row, and _rcv and _advRcv are bitmasks where bit i is set once task
 * i's reward in that row has been received. GetTaskState combines those bits with the configured
 * level target and the user's level. GetRewardCnt, GetFirstReceivableRwdIndex and ReceiveReward
 * all scan the configured tasks through GetTaskState. Until LoadProfile runs all three fields are
 * zero, so IsLock is true and nothing counts as received.
 */
using System;
using System.Collections.Generic;
using GA;

namespace Dravinix
{
    public class NewFundationProfile : IProfile
    {
        public bool IsLock
        {
            // Any non-zero adv value unlocks here, while the reward count and first-index scan
            // test for exactly 1.
            get => _adv == 0;
        }
        
        public void LoadProfile(Dictionary<string, object> content)
        {
            // An exception is swallowed, so fields already read keep their new values and the rest
            // keep their previous ones.
            try
            {
                // Null content leaves all three fields as they were.
                if (content != null)
                {
                    _adv = DataUtil.TryGetInt(content, "adv");
                    _rcv = DataUtil.TryGetInt(content, "rcv");
                    _advRcv = DataUtil.TryGetInt(content, "advRcv");
                }
            }
            catch (Exception)
            {

            }
        }

        public bool IsOutDate()
        {
            // Clients registered below version 3.2.0 always see the track as out of date, whatever
            // the progress.
            if(!ProfileMgr.GameEtcProfile.IsRegVerNotLess("3.2.0")){
                return true;
            }
            var cfg =  CfgDataCollection.GetNewFundationCfgData();
            var total = cfg.TaskCnt;
            // One bit per task, e.g. TaskCnt 5 gives (1 << 5) - 1 = 31 (binary 11111); out of date
            // only when both rows have every task bit set.
            var fullMask = (1 << total) -1;
            return _rcv == fullMask && _advRcv == fullMask;
        }
        
        public int GetRewardCnt()
        {
            var cnt = 0;
            var cfg =  CfgDataCollection.GetNewFundationCfgData();
            for (var i = 0; i < cfg.TaskCnt; i++)
            {
                if (GetTaskState(i, false) == RewardTaskState.RewardStateUnreceived) cnt++;
                // With 3 finished but unclaimed tasks this returns 3 when _adv is 0 and 6 when
                // _adv is 1.
                if (_adv == 1 && GetTaskState(i, true) == RewardTaskState.RewardStateUnreceived) cnt++;
            }
            
            return cnt;
        }

        public RewardTaskState GetTaskState(int idx,bool isAdv)
        {
            // Bit for this task, e.g. idx 2 tests value 4 in the row's mask.
            var taskBit = 1 << idx;
            // The received bit is checked before the level, so a claimed task reports Received
            // even if the user's level is below its target.
            if (isAdv && (_advRcv & taskBit) != 0 || !isAdv && (_rcv & taskBit) != 0) return RewardTaskState.RewardStateReceived;
            var cfg =  CfgDataCollection.GetNewFundationCfgData();
            var level = cfg.GetTaskTarget(idx);
            var userLevel = Singleton<UserProfile>.Inst.Level;
            // Reaching the target level exactly counts as finished.
            if (userLevel < level)
            {
                return RewardTaskState.RewardStateUnfinished;
            }
            return RewardTaskState.RewardStateUnreceived;
            
        }

        public void ReceiveReward()
        {
            var cfg =  CfgDataCollection.GetNewFundationCfgData();
            var rcvFreeLvList = new List<int>();
            var rcvSuperLvList = new List<int>();
            for (var i = 0; i < cfg.TaskCnt; i++)
            {
                var level = cfg.GetTaskTarget(i);
                if (GetTaskState(i, false) == RewardTaskState.RewardStateUnreceived)
                {
                    // Positions are stored 1-based (i + 1) for the analytics event only.
                    rcvFreeLvList.Add(i+1);
                }
                if (GetTaskState(i, true) == RewardTaskState.RewardStateUnreceived)
                {
                    rcvSuperLvList.Add(i+1);
                }
            }
            // The request carries no task list, and the local bitmasks are not changed here; the
            // lists built above are only reported to analytics after success.
            Client.BlockedRequest("OALogic:ReceiveNewFundationRwd")
                .OnRequestSuccess(_ =>
                {
                    GameAnalysis.GA_NewFundation(rcvFreeLvList, rcvSuperLvList);
                });
        }

        /// <summary>
        /// Scans in task order, checking the free row before the advanced one at each index;
        /// returns -1 with isAdv false when nothing is claimable.
        /// </summary>
        public int GetFirstReceivableRwdIndex(out bool isAdv)
        {
            isAdv = false;
            var cfg = CfgDataCollection.GetNewFundationCfgData();
            for (var i = 0; i < cfg.TaskCnt; i++)
            {
                if (GetTaskState(i, false) == RewardTaskState.RewardStateUnreceived)
                {
                    return i;
                }
                if (_adv == 1 && GetTaskState(i, true) == RewardTaskState.RewardStateUnreceived)
                {
                    isAdv = true;
                    return i;
                }
            }

            return -1;
        }
        
        /// <summary>
        /// Non-zero unlocks the advanced row; see IsLock.
        /// </summary>
        private int _adv;
        /// <summary>
        /// Bitmask of free-row rewards received, bit i for task i.
        /// </summary>
        private int _rcv;
        /// <summary>
        /// Bitmask of advanced-row rewards received, bit i for task i.
        /// </summary>
        private int _advRcv;

    }
}
