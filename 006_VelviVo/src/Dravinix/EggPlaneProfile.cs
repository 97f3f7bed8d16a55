/*
 * Keeps the client-side copy of the player's egg-plane event state and answers reward, resource,
 * ownership and rental questions by checking it against the active event config from
 * CfgDataCollection. LoadProfile fills the fields from a server dictionary and ends by calling
 * LoadBattleProfile on the same dictionary, while LoadEggPlanes fills the owned-plane list from
 * JSON. The request methods go through Client.BlockedRequest, and GetRankInfoAsync is the only one
 * that writes its result back into fields, so other changes show up here only after the profile is
 * loaded again. GetRewardNum adds up four reward categories built from claim bitmasks, task
 * counters, resource amounts and exchange counts. A static looping timer started by
 * CheckEggPlaneActEnd waits for the active config to disappear, then resets the shown plane and
 * polls for fresh profile data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;

#pragma warning disable CS0618

namespace Dravinix
{
    public class EggPlaneProfile : IProfile
    {
        /// <summary>
        /// Purchase counts per gift id from the "gift" map. The key "free" holds the free gift, and
        /// other keys are GiftList entries turned into strings (see GetGiftBuyCount).
        /// </summary>
        private readonly Dictionary<string, int> _giftDic = new Dictionary<string, int>();
        /// <summary>
        /// Battle exchange counts keyed by the 1-based index parsed from "battleExc".
        /// GetBattleExchangeNum adds 1 to its 0-based argument before the lookup.
        /// </summary>
        private readonly Dictionary<int, int> _battleExchangeDic = new Dictionary<int, int>();
        /// <summary>
        /// Scores from the last GetRankInfoAsync, sorted high to low. The field is replaced by
        /// whatever that call produced, including null when the response had no "Score" list.
        /// </summary>
        private List<int> _rankScore = new List<int>();
        private int _exchangeRcv;
        private int _boxOpen;
        /// <summary>
        /// Day timestamp from "dt". TryRefreshNewDay compares it with server time in the server
        /// zone to detect a day change.
        /// </summary>
        private int _dt;
        /// <summary>
        /// Bitmask of claimed daily battle tasks: bit i set means the slot at DailyTaskIndexList[i]
        /// has been received.
        /// </summary>
        private int _dailyTaskRcv;
        /// <summary>
        /// Value of UnityEngine.Time.time at the last new-day refresh request, used to space those
        /// requests at least 5 seconds apart.
        /// </summary>
        private float _lastRefreshTime;
        
        public int Score { get; set; }
        /// <summary>
        /// Plane code mapped to the rental end timestamp. IsRentingEggPlane compares that timestamp
        /// with the server timestamp.
        /// </summary>
        public Dictionary<string, object> RentDic { get; set; } = new Dictionary<string, object>();
        private List<string> EggPlaneList { get; set; } = new List<string>();
        /// <summary>
        /// Event task progress keyed by task id. Values too large for an int are clamped to
        /// int.MaxValue in LoadProfile.
        /// </summary>
        private Dictionary<int, int> TaskDic { get; set; } = new Dictionary<int, int>();
        private Dictionary<int, int> DailyTaskDic { get; set; } = new Dictionary<int, int>();
        /// <summary>
        /// Resource id (as a string) mapped to its amount. It is read through GetResAmount and is
        /// never null after LoadProfile.
        /// </summary>
        private Dictionary<string, object> ResDic { get; set; } = new Dictionary<string, object>();
        /// <summary>
        /// How many times each exchange entry has been used, by the same position as the active
        /// config's ExchangeList.
        /// </summary>
        private List<int> ExchangeList { get; set; } = new List<int>();
        /// <summary>
        /// For each daily battle slot, an index into the active config's TaskList.
        /// </summary>
        public List<int> DailyTaskIndexList { get; set; } = new List<int>();
        public Dictionary<string, object> LootDic { get; set; } = new Dictionary<string, object>();
        private int _rank;
        /// <summary>
        /// Bitmask of claimed login rewards: bit i set means login reward i was taken.
        /// </summary>
        private int LoginRcv { get; set; }
        /// <summary>
        /// Amount of the resource named by the active config's CoinId, or 0 when no event config is
        /// active.
        /// </summary>
        public int Coin
        {
            get
            {
                var cfg = CfgDataCollection.GetEggPlaneCfgData().GetActiveConfig();
                if (cfg != null)
                {
                    return GetResAmount(cfg.CoinId);
                }
                return 0;
            }
        }

        /// <summary>
        /// Amount of the blueprint resource. CanCreateEggPlane needs at least 100 of it.
        /// </summary>
        public int BlueprintNum
        {
            get
            {
                var cfg = CfgDataCollection.GetEggPlaneCfgData().GetActiveConfig();
                if (cfg != null)
                {
                    return GetResAmount(cfg.BlueprintResId);
                }
                return 0;
            }
        }
        public int Id { get; set; }
        public int DailyTimestamp { get; set; }
        public int DrawCnt { get; set; }
        
        /// <summary>
        /// Only Score is touched, and only when the key is present, so a dictionary without "Score"
        /// keeps the previous score.
        /// </summary>
        public void LoadEggPlaneRank(Dictionary<string, object> dict)
        {
            if (dict == null) return;
            if (dict.ContainsKey("Score"))
            {
                Score = DataUtil.TryGetInt(dict, "Score");
            }
        }

        /// <summary>
        /// Both maps are cleared before they are refilled, so entries missing from the new data
        /// disappear, and DailyTaskIndexList is replaced wholesale. A value that is not an integer
        /// string makes int.Parse throw and stops the load partway.
        /// </summary>
        private void LoadBattleProfile(Dictionary<string, object> dict)
        {
            if (dict == null) return;
            if (dict.ContainsKey("Score"))
            {
                Score = DataUtil.TryGetInt(dict, "Score");
            }
            _dailyTaskRcv = DataUtil.TryGetInt(dict, "dailyTaskRcv");
            _dt = DataUtil.TryGetInt(dict, "dt");
            var gift = DataUtil.TryGetDictionary(dict, "gift");
            _giftDic.Clear();
            if (gift != null)
            {
                foreach (var (key, value) in gift)
                {
                    _giftDic[key] = int.Parse(value.ToString());
                }
            }
            _boxOpen = DataUtil.TryGetInt(dict, "boxOpen");
            var battle = DataUtil.TryGetDictionary(dict, "battleExc");
            _battleExchangeDic.Clear();
            if (battle != null)
            {
                foreach (var (key, value) in battle)
                {
                    _battleExchangeDic[int.Parse(key)] = int.Parse(value.ToString());
                }
            }
            DailyTaskIndexList = DataUtil.TryGetIntList(dict, "dailyTaskIndex");
        }

        public async UniTask<JsonRPCResult> GetTopPlayers(int actIndex)
        {
            return await Client.BlockedRequest("EggPlaneLogic:GetTopPlayers", actIndex);
        }

        /// <summary>
        /// As async void it cannot be awaited by callers. The follow-up GA call runs only when
        /// result.Success is true.
        /// </summary>
        public async void BuyScoreBox()
        {
            var result = await Client.BlockedRequest("EggPlaneLogic:BuyScoreBox");
            if (!result.Success)
            {
                return;
            }
            GA.GameAnalysis.GA_EggPlane_ScoreBox();
        }
        
        public void ExchangeBattle(int index)
        {
            // The request is not awaited here; the callback runs through OnRequestSuccess and
            // captures index for the GA call.
            Client.BlockedRequest("EggPlaneLogic:ExchangeBattle", index).OnRequestSuccess(_ =>
            {
                GA.GameAnalysis.GA_EggPlane_Battle_Exchange(index);
            });
        }

        public void ReceiveFreeGift()
        {
            
        }

        /// <summary>
        /// Checks run in a fixed order: the claimed bit, then progress against the config Amount,
        /// then the event window. A finished task therefore reports CanReceive even after EndTime.
        /// Example: _dailyTaskRcv = 5 (binary 101) marks slots 0 and 2 as Received, while slot 1
        /// goes on to the progress check.
        /// </summary>
        public RewardTaskState GetBattleTaskState(int index)
        {
            if ((_dailyTaskRcv & (1 << index)) > 0)
            {
                return RewardTaskState.Received;
            }
            var active = CfgDataCollection.GetEggPlaneCfgData().GetActiveConfig();
            // The slot index is first mapped through DailyTaskIndexList to a TaskList position,
            // and that task's Id is then looked up in the daily progress map.
            var taskCfg = active.TaskList[DailyTaskIndexList[index]];
            if (GetDailyTaskAmount(taskCfg.Id) >= taskCfg.Amount)
            {
                return RewardTaskState.CanReceive;
            }
            var curTime = MonoSingleton<TimeManager>.Inst.ServerNowTime;
            if (curTime < active.StartTime)
            {
                return RewardTaskState.NotStarted;
            }
            if (curTime > active.EndTime)
            {
                return RewardTaskState.Ended;
            }
            return RewardTaskState.Unfinished;
        }

        /// <summary>
        /// The reward popup and analytics run only when result.Success is true. The reward comes
        /// from the anniversary rank config, not the event config.
        /// </summary>
        public async void ReceiveTask(int actIndex, int taskIndex)
        {
            var result = await Client.BlockedRequest("EggPlaneLogic:ReceiveTask", actIndex, taskIndex);
            if (!result.Success)
            {
                return;
            }
            var cfg = CfgDataCollection.GetAnniversaryRankCfgData().GetTaskConfig(actIndex, taskIndex);
            VelviVo.PageHepler.Workflow_ShowRewardBalance(new List<RewardContentItem>{cfg.RewardItem});
            GA.GameAnalysis.GA_AnniversaryTask(actIndex, taskIndex);
        }

        public async UniTask<int> GetRankInfoAsync()
        {
            var result = await Client.BlockedRequest("EggPlaneLogic:GetRank");
            var rank = DataUtil.TryGetInt(result, "Rank");
            // Scores arrive as objects, are parsed through ToString and sorted descending, e.g.
            // [10, 30, 20] becomes [30, 20, 10].
            var ranks = DataUtil.TryGetList(result, "Score")?.Select(entry => int.Parse(entry.ToString())).OrderByDescending(score => score).ToList();
            _rank = rank;
            _rankScore = ranks;
            return rank;
        }

        /// <summary>
        /// Returns the cache from GetRankInfoAsync. Before that call it is an empty list, and the
        /// rank from GetCacheRank is 0.
        /// </summary>
        public List<int> GetScoreList()
        {
            return _rankScore;
        }

        public int GetCacheRank()
        {
            return _rank;
        }

        /// <summary>
        /// Index 0 reads key 1, and a missing key yields 0.
        /// </summary>
        public int GetBattleExchangeNum(int index)
        {
            _battleExchangeDic.TryGetValue(index + 1, out var cur);
            return cur;
        }

        /// <summary>
        /// Index 0 always means the "free" gift, and index n &gt; 0 uses GiftList[n] as a string,
        /// so GiftList[0] is never consulted. A gift that was never bought counts as 0.
        /// </summary>
        public int GetGiftBuyCount(int index)
        {
            var giftId = "free";
            if (index > 0)
            {
                var cfg = CfgDataCollection.GetEggPlaneCfgData().GetActiveConfig();
                giftId = cfg.GiftList[index].ToString();
            }

            _giftDic.TryGetValue(giftId, out var buyCnt);
            return buyCnt;
        }

        public int GetBoxOpenCount()
        {
            return _boxOpen;
        }

        public int GetBattleRewardNum()
        {
            // The free gift adds 1 while it has not been taken.
            return (HasFreeGift() ? 1 : 0) + GetBattleTaskRewardNum();
        }

        /// <summary>
        /// Counts daily slots in the CanReceive state. The null-config check returns 0 before
        /// GetBattleTaskState, which reads the active config without checking it, is reached.
        /// </summary>
        public int GetBattleTaskRewardNum()
        {
            var cfg = CfgDataCollection.GetEggPlaneCfgData().GetActiveConfig();
            if (cfg == null) return 0;
            var rewardCount = 0;
            for (var i = 0; i < DailyTaskIndexList.Count; i++)
            {
                if (GetBattleTaskState(i) == RewardTaskState.CanReceive)
                {
                    rewardCount++;
                }
            }
            return rewardCount;
        }

        public bool HasFreeGift()
        {
            // True while the free gift's purchase count is 0 or less.
            return GetGiftBuyCount(0) <= 0;
        }

        /// <summary>
        /// Both conditions must hold. Even if this is called every frame after a day change, at
        /// most one update request goes out per 5 seconds of Time.time until a reload brings a new
        /// _dt.
        /// </summary>
        public void TryRefreshNewDay()
        {
            if (!TimeUtil.IsSameDay(_dt, MonoSingleton<TimeManager>.Inst.ServerTimestamp, MonoSingleton<TimeManager>.Inst.GetServerZone())
                && UnityEngine.Time.time - _lastRefreshTime > 5f)
            {
                _lastRefreshTime = UnityEngine.Time.time;
                ProfileUtils.RequestUpdateUserProfile();
            }
        }

        /// <summary>
        /// Scalar fields are read first, then the task maps are rebuilt, then
        /// res/rent/exchange/loot are replaced. LoadBattleProfile runs last and reads the battle
        /// keys from the same dictionary.
        /// </summary>
        public void LoadProfile(Dictionary<string, object> dict)
        {
            if (dict == null) return;
            Id = DataUtil.TryGetInt(dict, "id");
            LoginRcv = DataUtil.TryGetInt(dict, "loginRcv");
            var task = DataUtil.TryGetDictionary(dict, "task");
            TaskDic.Clear();
            if (task != null)
            {
                foreach (var taskPair in task)
                {
                    try
                    {
                        TaskDic[int.Parse(taskPair.Key)] = int.Parse(taskPair.Value.ToString());
                    }
                    catch (OverflowException e)
                    {
                        // A numeric value beyond int range makes int.Parse throw
                        // OverflowException; the counter is then stored as int.MaxValue so the
                        // task reads as complete.
                        TaskDic[int.Parse(taskPair.Key)] = int.MaxValue;
                    }
                }
            }
            
            var dailyTask = DataUtil.TryGetDictionary(dict, "dailyTask");
            DailyTaskDic.Clear();
            if (dailyTask != null)
            {
                foreach (var taskPair in dailyTask)
                {
                    try
                    {
                        DailyTaskDic[int.Parse(taskPair.Key)] = int.Parse(taskPair.Value.ToString());
                    }
                    catch (OverflowException e)
                    {
                        DailyTaskDic[int.Parse(taskPair.Key)] = int.MaxValue;
                    }
                }
            }

            // A missing "res" or "rent" becomes an empty dictionary, so GetResAmount and the rent
            // lookups can index these without null checks.
            ResDic = (Dictionary<string, object>)DataUtil.TryGetDictionary(dict, "res") ?? new Dictionary<string, object> { };
            RentDic = (Dictionary<string, object>)DataUtil.TryGetDictionary(dict, "rent") ?? new Dictionary<string, object> { };
            DrawCnt = DataUtil.TryGetInt(dict, "drawCnt");
            // DailyTimestamp and the private _dt used by TryRefreshNewDay are both read from the
            // same "dt" key.
            DailyTimestamp = DataUtil.TryGetInt(dict, "dt");
            ExchangeList = DataUtil.TryGetIntList(dict, "exchange");
            LootDic = DataUtil.TryGetDictionary(dict, "loot");
            LoadBattleProfile(dict);
        }
        
        public List<string> GetEggPlaneCodeList()
        {
            return EggPlaneList;
        }

        /// <summary>
        /// Adds up categories 0 to 3 of GetRewardNum(int): login, create, battle and exchange.
        /// </summary>
        public int GetRewardNum()
        {
            var rewardCount = 0;
            for (var i = 0; i < 4; i++)
            {
                rewardCount += GetRewardNum(i);
            }

            return rewardCount;
        }

        /// <summary>
        /// Category 1 counts as a single reward when a plane can be created. Any index outside 0 to
        /// 3 gives 0.
        /// </summary>
        public int GetRewardNum(int i)
        {
            switch (i)
            {
                case 0:
                    return GetLoginRewardNum();
                case 1:
                    return CanCreateEggPlane() ? 1 : 0;
                case 2:
                    return GetBattleRewardNum();
                case 3:
                    return GetExchangeableItemNum();
                default:
                    return 0;
            }
        }
        
        /// <summary>
        /// Counts login reward positions that are in the CanReceive state. Without an active config
        /// it returns 0.
        /// </summary>
        public int GetLoginRewardNum()
        {
            var cfg = CfgDataCollection.GetEggPlaneCfgData().GetActiveConfig();
            if (cfg == null)
            {
                return 0;
            }
            var rewardList = cfg.LoginRewards;
            var rewardCount = 0;
            for (var i = 0; i < rewardList.Count; i++)
            {
                if (GetLoginRewardState(i) == RewardTaskState.CanReceive)
                {
                    rewardCount++;
                }
            }

            return rewardCount;
        }
        
        /// <summary>
        /// The login task's counter acts as the number of unlocked rewards: index i is unlocked
        /// once the amount exceeds i. Example: amount 3 makes indices 0, 1 and 2 CanReceive unless
        /// their bits are set, and index 3 Unfinished. Without an active config the amount stays 0,
        /// so every unclaimed index is Unfinished.
        /// </summary>
        public RewardTaskState GetLoginRewardState(int index)
        {
            if ((LoginRcv & (1 << index)) > 0)
            {
                return RewardTaskState.Received;
            }
            long amount = 0;
            var table = CfgDataCollection.GetEggPlaneCfgData().GetActiveConfig();
            if (table != null)
            {
                amount = GetTaskAmount(table.LoginTaskId);
            }
            if (amount <= index)
            {
                return RewardTaskState.Unfinished;
            }
            return RewardTaskState.CanReceive;
        }
        
        /// <summary>
        /// Unknown task ids give 0 through GetValueOrDefault.
        /// </summary>
        public int GetTaskAmount(int taskId)
        {
            return TaskDic.GetValueOrDefault(taskId);
        }
        
        public int GetDailyTaskAmount(int taskId)
        {
            return DailyTaskDic.GetValueOrDefault(taskId);
        }

        public int GetResAmount(int id)
        {
            // The id is looked up as a string and the stored object is parsed through ToString. A
            // missing id gives 0.
            if (!ResDic.TryGetValue(id.ToString(), out var res))
            {
                return 0;
            }
            return int.Parse(res.ToString());
        }

        /// <summary>
        /// The list is cleared first, so JSON that does not deserialize to an array leaves it
        /// empty.
        /// </summary>
        public void LoadEggPlanes(string json)
        {
            EggPlaneList.Clear();
            if (Dravinix.MiniJSON.Json.Deserialize(json) is List<object> planeCodes)
                foreach (var item in planeCodes)
                {
                    EggPlaneList.Add(item.ToString());
                }
        }
        
        public bool OwnEggPlane(string eggPlaneCode)
        {
            return EggPlaneList.Contains(eggPlaneCode);
        }

        /// <summary>
        /// A rental counts only while an event config is active and the stored end timestamp is
        /// later than the server timestamp.
        /// </summary>
        public bool IsRentingEggPlane(string eggPlaneCode)
        {
            if (eggPlaneCode.IsNullOrWhiteSpace())
                return false;
            if (CfgDataCollection.GetEggPlaneCfgData().GetActiveConfig() == null)
            {
                return false;
            }
            if (RentDic.ContainsKey(eggPlaneCode) && int.Parse(RentDic[eggPlaneCode].ToString()) > MonoSingleton<TimeManager>.Inst.ServerTimestamp)
            {
                return true;
            }

            return false;
        }

        public bool CanUseEggPlane(string eggPlaneCode)
        {
            if (eggPlaneCode.IsNullOrWhiteSpace())
                return false;
            // Blank codes are rejected first; otherwise either ownership or an active rental is
            // enough.
            return OwnEggPlane(eggPlaneCode) || IsRentingEggPlane(eggPlaneCode);
        }

        /// <summary>
        /// 玩家当前保存装备的宠物是否可以使用
        /// </summary>
        /// <param name="planeCode"></param>
        /// <returns></returns>
        public bool IsPlaneCurEggPlaneUsable(string planeCode)
        {
            // Looks up the plane shown for planeCode without a fallback (false argument). A blank
            // result means nothing is equipped, so it returns false.
            var curEggPlane = ProfileMgr.LocalUserProfile.GetShownEggPlane(planeCode, false);
            if (curEggPlane.IsNullOrWhiteSpace())
                return false;

            return CanUseEggPlane(curEggPlane);
        }
        
        /// <summary>
        /// True if any configured plane for planeCode is owned, or if it is the active event's
        /// plane, even when it is neither owned nor rented.
        /// </summary>
        public bool HasDisplayableEggPlane(string planeCode)
        {
            var eggPlaneCfgs = CfgDataCollection.GetEggPlaneAttrAddCfgData().GetEggPlaneCodeList(planeCode);
            if (eggPlaneCfgs == null)
                return false;
            
            var activeEggPlaneConfig = CfgDataCollection.GetEggPlaneCfgData().GetActiveConfig();
            
            foreach (var cfg in eggPlaneCfgs)
            {
                if (OwnEggPlane(cfg.EggPlaneCode))
                {
                    return true;
                }
                if (activeEggPlaneConfig != null && cfg.EggPlaneCode == activeEggPlaneConfig.EggPlaneCode)
                {
                    return true;
                }
            }

            return false;
        }

        public bool HasUsableEggPlane(string planeCode)
        {
            var eggPlaneCfgs = CfgDataCollection.GetEggPlaneAttrAddCfgData().GetEggPlaneCodeList(planeCode);
            if (eggPlaneCfgs == null)
                return false;
            foreach (var cfg in eggPlaneCfgs)
            {
                if(CanUseEggPlane(cfg.EggPlaneCode))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Returns the first usable code in config order, or an empty string when no config exists
        /// or none is usable.
        /// </summary>
        public string GetUsableEggPlane(string planeCode)
        {
            var eggPlaneCfgs = CfgDataCollection.GetEggPlaneAttrAddCfgData().GetEggPlaneCodeList(planeCode);
            if (eggPlaneCfgs == null)
                return string.Empty;
            foreach (var cfg in eggPlaneCfgs)
            {
                if(CanUseEggPlane(cfg.EggPlaneCode))
                    return cfg.EggPlaneCode;
            }
            return string.Empty;
        }
        
        /// <summary>
        /// Walks the owned codes and compares each one's SuitPlaneCode from the attribute config
        /// with planeCode.
        /// </summary>
        public bool HasOwnedEggPlaneSuitPlane(string planeCode)
        {
            foreach (var eggPlaneCode in EggPlaneList)
            {
                if (CfgDataCollection.GetEggPlaneAttrAddCfgData().GetEggPlaneAttrAdd(eggPlaneCode).SuitPlaneCode == planeCode)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Returns -1 when the plane is not rented or no event is active, 0 once the rental has
        /// expired, and otherwise the seconds left, capped at the event end. Example: a rental
        /// ending 2 hours from now in an event ending in 30 minutes gives 1800.
        /// </summary>
        public double GetRentingEggPlaneLeftTime(string eggPlaneCode)
        {
            if (!RentDic.ContainsKey(eggPlaneCode))
            {
                return -1;
            }
            var activeEggPlaneConfig = CfgDataCollection.GetEggPlaneCfgData().GetActiveConfig();
            if (activeEggPlaneConfig == null)
                return -1;
            var endTime = MonoSingleton<TimeManager>.Inst.GetServerTime(int.Parse(RentDic[eggPlaneCode].ToString()));
            if (endTime < MonoSingleton<TimeManager>.Inst.ServerNowTime)
            {
                return 0;
            }
            if (endTime >= activeEggPlaneConfig.EndTime)
            {
                return (activeEggPlaneConfig.EndTime - MonoSingleton<TimeManager>.Inst.ServerNowTime).TotalSeconds;
            }
            return (endTime - MonoSingleton<TimeManager>.Inst.ServerNowTime).TotalSeconds;
        }
        
        /// <summary>
        /// Out-of-range indexes, including positions the server list does not cover, count as 0
        /// uses.
        /// </summary>
        public int GetExchangeTimes(int idx)
        {
            if (idx < 0 || idx >= ExchangeList.Count)
            {
                return 0;
            }
            return ExchangeList[idx];
        }

        /// <summary>
        /// Counts exchange entries that still have uses left (used &lt; Count) and for which every
        /// price resource meets its amount. Example: an entry with Count 3 that has been used 3
        /// times is skipped, whatever resources are held.
        /// </summary>
        public int GetExchangeableItemNum()
        {
            var cfg = CfgDataCollection.GetEggPlaneCfgData().GetActiveConfig();
            if (cfg == null)
            {
                return 0;
            }
            var exchangeList = cfg.ExchangeList;
            var canExchangeNum = 0;
            for (var i = 0; i < exchangeList.Count; i++)
            {
                var cur = exchangeList[i];
                if (GetExchangeTimes(i) < cur.Count)
                {
                    var isEnough = true;
                    // The first price resource that falls short ends the check for this entry.
                    for (var j = 0; j < cur.Price.Count; j++)
                    {
                        if (ProfileMgr.EggPlaneProfile.GetResAmount(int.Parse(cur.Price[j].k2)) < cur.Price[j].amount)
                        {
                            isEnough = false;
                            break;
                        }
                    }

                    if (isEnough)
                    {
                        canExchangeNum++;
                    }
                }
            }

            return canExchangeNum;
        }

        public bool CanCreateEggPlane()
        {
            var cfg = CfgDataCollection.GetEggPlaneCfgData().GetActiveConfig();
            if (cfg == null)
            {
                return false;
            }
            // Needs at least 100 blueprints and the event plane must not already be owned.
            return BlueprintNum >= 100 && !OwnEggPlane(cfg.EggPlaneCode);
        }

        /// <summary>
        /// Static timer shared by both CheckEggPlaneActEnd overloads. The null check stops a second
        /// looped timer from being registered.
        /// </summary>
        private static UnityTimer.Timer _eggPlaneChecker;
        /// <summary>
        /// Starts a 1-second looped timer, but only while an event config is active and no checker
        /// exists yet.
        /// </summary>
        public static void CheckEggPlaneActEnd()
        {
            if (CfgDataCollection.GetEggPlaneCfgData().GetActiveConfig() != null && _eggPlaneChecker == null)
            {
                _eggPlaneChecker = UnityTimer.Timer.Register(1f, onUpdate: CheckEggPlaneActEnd, isLooped:true);
            }
        }

        private static void CheckEggPlaneActEnd(float a)
        {
            if (CfgDataCollection.GetEggPlaneCfgData().GetActiveConfig() != null)
            {
                return;
            }
            UnityTimer.Timer.Cancel(_eggPlaneChecker);
            RequestDataAfterEggPlaneActEnd();
            var curPlaneCode = MonoSingleton<Han>.Inst.CurrentPlaneCode;
            var curEggPlane = ProfileMgr.LocalUserProfile.GetShownEggPlane(curPlaneCode, false);

            if (curEggPlane.IsNullOrWhiteSpace())
                return;
            if (ProfileMgr.EggPlaneProfile.OwnEggPlane(curEggPlane))
                return;
            ProfileMgr.LocalUserProfile.SetEggPlane(curPlaneCode, null);
            ProfileMgr.LocalUserProfile.SetShownEggPlane(curPlaneCode, null);
            if (VelviVo.PageMgr.GetPage("MainPage").isActiveAndEnabled)
            {
                MonoSingleton<Han>.Inst.FocusPlane(curPlaneCode, "");
                Messenger.Broadcast("MSG_EggEndChangeToProtoPlane");
            }
            else
            {
                SGData.Put("@ShowProtoPlane", true, SGData.DataScope.Scene);
                if (MonoSingleton<Level2>.Exist())
                {
                    MonoSingleton<Han>.Inst.FocusPlane(curPlaneCode, "");
                    Messenger.Broadcast("MSG_EggEndChangeToProtoPlane");
                }
            }
        }

        /// <summary>
        /// Requests a profile update before each 5-second wait and stops once Id reads 0 or after
        /// 10 tries, so it runs for about 50 seconds at most.
        /// </summary>
        private static async void RequestDataAfterEggPlaneActEnd()
        {
            var tryTimes = 0;
            while (ProfileMgr.EggPlaneProfile.Id != 0 && tryTimes < 10)
            {
                ProfileUtils.RequestUpdateUserProfile();
                tryTimes++;
                await System.Threading.Tasks.Task.Delay(5000);
            }
        }
    }
}
