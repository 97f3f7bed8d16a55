/*
 * Holds the player's themed-event record as loaded from a server dictionary and turns it into
 * per-item reward states and counts for the active event period. LoadProfile fills the login
 * counter and claimed-bit mask, the task progress list and the gift, medal and exchange counters.
 * LoadRank and GetRankInfoAsync separately cache score, rank and the ranking list. The query
 * methods combine these fields with the active period config from CfgDataCollection and resource
 * amounts from ProfileMgr, and GetRewardNum adds up the login, task, free-gift and exchange
 * counts. Local fields change only through LoadProfile, LoadRank and GetRankInfoAsync; BuyEgg and
 * MedalExchange send requests and log analytics.
 */
using System;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using Dravinix.OneSDK;
using VelviVo;

namespace Dravinix
{
    public class ThemedEventProfile: IProfile
    {
        public int Id { get; set; }
        /// <summary>
        /// Number of event login days reached; login reward indices below this value are reachable.
        /// </summary>
        private int _loginCnt { get; set; }
        /// <summary>
        /// Bit mask of claimed login rewards: bit i set means reward i was already received.
        /// </summary>
        private int _loginRcv { get; set; }

        private List<int> _giftList { get; set; } = new List<int>();

        private List<int> _medalExchangeList { get; set; } = new List<int>();
        
        public int Score { get; set; }
        public List<int> TaskList { get; set; } = new List<int>();
        /// <summary>
        /// Per-task progress aligned with TaskList by index; -1 marks a claimed task, 0 makes
        /// readers fall back to GetTaskValue.
        /// </summary>
        private List<int> _taskRecList { get; set; } = new List<int>();
        private List<int> _exchangeList { get; set; } = new List<int>();
        public List<int> LootList { get; set; } = new List<int>(4);
        /// <summary>
        /// Pairs of ints parsed from the "Score" list of the last successful GetRankInfoAsync.
        /// </summary>
        private List<int[]> _rankScore = new List<int[]>();
        private int _rank;
        public int EggBuyCnt { get; set; }
        /// <summary>
        /// Server time from "tm"; TryRefreshNewDay compares its day with the current server day.
        /// </summary>
        private int _timestamp { get; set; }
        /// <summary>
        /// Unity Time.time of the last profile refresh request, used to space requests at least 5
        /// seconds apart.
        /// </summary>
        private float _lastRefreshTime = 0;
        
        public void LoadProfile(Dictionary<string, object> dict)
        {
            if (dict == null)
            {
                return;
            }

            Id = DataUtil.TryGetInt(dict, "id");
            // An id of 0 returns early, so every other field keeps the values from the previous
            // load.
            if (Id == 0)
            {
                return;
            }
            var loginContent = DataUtil.TryGetDictionary(dict, "login");
            _loginCnt = DataUtil.TryGetInt(loginContent, "cnt", 0);
            _loginRcv = DataUtil.TryGetInt(loginContent, "rcv", 0);

            EggBuyCnt = DataUtil.TryGetInt(dict, "egg");
            _medalExchangeList = DataUtil.TryGetIntList(dict, "medal");
            _giftList = DataUtil.TryGetIntList(dict, "gift");
            TaskList = DataUtil.TryGetIntList(dict, "task");
            _taskRecList = DataUtil.TryGetIntList(dict, "taskRec");
            _exchangeList = DataUtil.TryGetIntList(dict, "exchange");
            LootList = DataUtil.TryGetIntList(dict, "lt");
            _timestamp = DataUtil.TryGetInt(dict, "tm");

        }

        public void LoadRank(Dictionary<string, object> dict)
        {
            if (dict == null)
            {
                return;
            }

            // Score is overwritten only when the key is present, so a dictionary without it leaves
            // the previous score.
            if (dict.ContainsKey("Score"))
            {
                Score = DataUtil.TryGetInt(dict, "Score");
            }
        }

        public async UniTask<int> GetRankInfoAsync()
        {
            // On failure the method returns -1 and leaves the cached rank and score list
            // untouched.
            var result = await Client.BlockedRequest("ThemedEventLogic:GetRank");
            if (result.Success)
            {
                var rank = DataUtil.TryGetInt(result, "Rank");
                var scoreEntries = DataUtil.TryGetList(result, "Score");
                // Cleared before refilling so the list holds only the latest response's entries.
                _rankScore.Clear();
                // Each entry must be a list whose first two elements parse as ints.
                foreach (List<object> item in scoreEntries)
                {
                    _rankScore.Add(new [] {
                        int.Parse(item[0].ToString()),
                        int.Parse(item[1].ToString())
                    });
                }
                _rank = rank;
                return rank;
            }
            return -1;
        }
        
        public async UniTask<JsonRPCResult> GetRankData()
        {
            var result = await Client.BlockedRequest("ThemedEventLogic:GetRankData");
            return result;
        }
        
        public List<int[]> GetScoreList()
        {
            return _rankScore;
        }

        public int GetCacheRank()
        {
            return _rank;
        }
        
        

        /// <summary>
        /// Counts login rewards whose state is IN_PROGRESS for each index of the active period's
        /// LoginRwds; returns 0 with no active period.
        /// </summary>
        public int GetLoginRewardNum()
        {
            var period = CfgDataCollection.GetThemedEventCfgData().GetActivePeriod();
            if (period == null)
            { 
                return 0; 
            }

            var cfgs = period.LoginRwds;
            int rewardCount = 0;
            for (int i = 0; i < cfgs.Count; i++)
            {
                if (GetLoginTaskState(i) == RewardTaskState.STATE_IN_PROGRESS)
                {
                    rewardCount++;
                }
            }

            return rewardCount;
        }
        
        /// <summary>
        /// Claimed bit is checked first, then progress. Example: _loginRcv 0b101 and _loginCnt 3
        /// give index 0 COMPLETED, 1 IN_PROGRESS, 2 COMPLETED, 3 IMCOMPLETE.
        /// </summary>
        public RewardTaskState GetLoginTaskState(int index)
        {
            if ((_loginRcv & 1 << index) > 0)
            {
                return RewardTaskState.STATE_COMPLETED;
            }
            if (_loginCnt <= index)
            {
                return RewardTaskState.STATE_IMCOMPLETE;
            }
            return RewardTaskState.STATE_IN_PROGRESS;
        }

        /// <summary>
        /// Progress for display: the stored value, or GetTaskValue when it is 0, and targetAmount
        /// when it is negative, so a claimed task (-1) shows as full.
        /// </summary>
        public int GetTaskAmount(int idx, int targetAmount, int targetType)
        {
            if(idx < 0 || idx >= _taskRecList.Count)
            {
                return 0;
            }

            var recAmount = _taskRecList[idx];
            if (recAmount == 0)
            {
                recAmount = GetTaskValue(targetType);
            }
            if (recAmount < 0)
            {
                return targetAmount;
            }

            return recAmount;
        }

        /** 0-未完成，1-已完成，2-已领取*/
        public RewardTaskState GetTaskState(int index, int targetAmount, int targetType)
        {
            // An index outside the progress list counts as incomplete.
            if(index < 0 || index >= _taskRecList.Count)
            {
                return RewardTaskState.STATE_IMCOMPLETE;
            }

            // A claimed task reports COMPLETED before its progress is looked at.
            if(_taskRecList[index] == -1)
            {
                return RewardTaskState.STATE_COMPLETED;
            }

            var recAmount = _taskRecList[index];
            if(recAmount == 0)
            {
                recAmount = GetTaskValue(targetType);
            }
            // Example: targetAmount 3 with progress 2 gives IMCOMPLETE; progress 3 or more gives
            // IN_PROGRESS, which the counting methods treat as receivable.
            if (recAmount < targetAmount)
            {
                return RewardTaskState.STATE_IMCOMPLETE;
            }

            return RewardTaskState.STATE_IN_PROGRESS;
        }

        /// <summary>
        /// For four task types progress comes from whether a given plane is owned, as 0 or 1; every
        /// other type yields 0.
        /// </summary>
        private int GetTaskValue(int taskType)
        {
            switch (taskType)
            {
                case 5211:
                    return ProfileMgr.PlaneProfile.IsPlaneOwned("C116") ? 1 : 0;
                case 5212:
                    return ProfileMgr.PlaneProfile.IsPlaneOwned("B122") ? 1 : 0;
                case 5213:
                    return ProfileMgr.PlaneProfile.IsPlaneOwned("S137") ? 1 : 0;
                case 5214:
                    return ProfileMgr.PlaneProfile.IsPlaneOwned("A125") ? 1 : 0;
                default:
                    return 0;
            }
        }
        
        /// <summary>
        /// async void, so callers cannot await the purchase; the analytics event with the price is
        /// sent only on success.
        /// </summary>
        public async void BuyEgg(int price)
        {
            //购买彩蛋
            var result = await Client.BlockedRequest("ThemedEventLogic:BuyEgg");
            if (result.Success)
            {
                GA.GameAnalysis.GA_ThemedEvent_BuyEgg(price);
            }
        }
        
        public int GetGiftBuyCount(int index)
        {
            if(index < 0 || index >= _giftList.Count)
            {
                return 0;
            }
            return _giftList[index];
        }

        /// <summary>
        /// True when slot 0 has a buy count of zero or less, which includes an empty gift list
        /// since out-of-range reads return 0.
        /// </summary>
        public bool HasFreeGift()
        {
            return GetGiftBuyCount(0) <= 0;
        }
        
        public int GetMedalExchangeTimes(int idx)
        {
            if(idx < 0 || idx >= _medalExchangeList.Count)
            {
                return 0;
            }
            return _medalExchangeList[idx];
        }

        public int GetMedalNum()
        {
            var period = CfgDataCollection.GetThemedEventCfgData().GetActivePeriod();
            // Medal count is the misc resource amount under the active period's MedalResId.
            return ProfileMgr.MiscResProfile.GetResAmount(period.MedalResId);
        }

        public void MedalExchange(AnniversaryRankExchangeItem item)
        {
            // The request is not awaited; analytics with the item's reward are logged only in the
            // success callback.
            Client.BlockedRequest("ThemedEventLogic:MedalExchange", item.PositionIndex)
                .OnRequestSuccess(_ =>
                {
                    GA.GameAnalysis.GA_ThemedEvent_Medal_Exchange(item.Config.Reward);
                });
        }

        /// <summary>
        /// The free gift adds one to the receivable task count.
        /// </summary>
        public int GetTaskRewardNum()
        {
            return GetReceivableTaskNum() + (HasFreeGift() ? 1 : 0);
        }
        
        
        public int GetReceivableTaskNum()
        {
            var period = CfgDataCollection.GetThemedEventCfgData().GetActivePeriod();
            int taskCount = 0;
            for (int i = 0; i < TaskList.Count; i++)
            {
                // TaskList[i] is the key into the period's Tasks, while i itself indexes
                // _taskRecList inside GetTaskState.
                var cfg = period.Tasks[TaskList[i]];
                if (ProfileMgr.ThemedEventProfile.GetTaskState(i, cfg.Amount, cfg.Id) == RewardTaskState.STATE_IN_PROGRESS)
                {
                    taskCount++;
                }
            }

            return taskCount;
        }
        
        public int GetExchangeTimes(int idx)
        {
            if(idx < 0 || idx >= _exchangeList.Count)
            {
                return 0;
            }
            return _exchangeList[idx];
        }

        public int GetExchangeableItemNum()
        {
            var period = CfgDataCollection.GetThemedEventCfgData().GetActivePeriod();
            if (period == null)
            {
                return 0;
            }

            // When the stored remind id equals the active period id, exchanges are not counted at
            // all.
            var remindId = ProfileMgr.LocalUserProfile.GetThemedEventExchangeRemindId();
            if (remindId == period.id)
            {
                return 0;
            }
            
            var exchanges = period.Exchanges;
            int exchangeCount = 0;
            for (int i = 0; i < exchanges.Count; i++)
            {
                var data = exchanges[i];
                // An exchange counts when used fewer times than its Limit and every needed
                // resource is held. Example: Limit 2, used 1, needing 10 of a resource with 12
                // held counts; with 9 held it does not.
                if (GetExchangeTimes(i) < data.Limit)
                {
                    var ok = true;
                    for (int j = 0; j < data.NeedItems.Count; j++)
                    {
                        if (ProfileMgr.MiscResProfile.GetResAmount(data.NeedItems[j].resId) < data.NeedItems[j].amount)
                        {
                            ok = false;
                            break;
                        }
                    }
                    if (ok)
                    {
                        exchangeCount ++;
                    }
                }
            }
            return exchangeCount;
        }

        public int GetRewardNum()
        {
            // An inactive event reports no rewards, whatever the cached lists hold.
            if (!CfgDataCollection.GetThemedEventCfgData().IsActive())
            {
                return 0;
            }
            return GetTaskRewardNum() + GetLoginRewardNum() + GetExchangeableItemNum();
        }

        public void TryRefreshNewDay()
        {
            // Same-day check is made in the server time zone; nothing happens on the same day.
            if (TimeUtil.IsSameDay(_timestamp, MonoSingleton<TimeManager>.Inst.ServerTimestamp,
                    MonoSingleton<TimeManager>.Inst.GetServerZone()))
            {
                return;
            }
            // Throttles refresh requests to one per 5 seconds of Unity time while the stored
            // timestamp stays on an earlier day.
            if (UnityEngine.Time.time - _lastRefreshTime > 5)
            {
                _lastRefreshTime = UnityEngine.Time.time;
                ProfileUtils.RequestUpdateUserProfile();
            }
        }
    }
}
