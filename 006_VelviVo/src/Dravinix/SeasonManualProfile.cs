/*
 * Holds the player's season manual (pass) progress, loaded from a compact JSON string. That
 * progress covers score, ticket, season id, daily wins, per-level reward receipt bitmasks,
 * experience-plane start times, treasure batch amounts and the last treasure obtained. The query
 * methods combine this state with the season and reward config tables and the current server time
 * to work out the current level, the unlocked level cap, the rewards still claimable and each
 * experience plane's status. Claiming a level reward updates the local bitmask before the server
 * replies and rolls it back if the request fails. The other actions only send requests.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using Cysharp.Threading.Tasks;
using UnityEngine;
using Dravinix.MiniJSON;

namespace Dravinix {

    public class SeasonManualProfile : JsonProfile, IProfile {

        /// <summary>
        /// Keyed by task index parsed from the JSON key.
        /// </summary>
        private Dictionary<int, int> taskRecordDic = new Dictionary<int, int>();

        /// <summary>
        /// Per level, bit 0 marks the common reward as received and bit 1 marks the rare reward.
        /// </summary>
        private Dictionary<int, int> receivedMaskDic = new Dictionary<int, int>();

        private Dictionary<string, int> tresureAmountDic = new Dictionary<string, int>();

        /// <summary>
        /// Plane code mapped to the server timestamp when its experience started. Zero means never
        /// started, and a negative value means no time was recorded.
        /// </summary>
        private Dictionary<string, double> experiencePlaneDic = new Dictionary<string, double>();

        private int currentScore;

        private int ticket = 0;

        private int seasonId;

        private int dailyWinCount = 0;

        private double lastWinTimestamp = 0;

        public string LastGotTreasure { get; private set; }

        public int LastGotTreasureAmount { get; private set; }

        protected override void Load(string jsonContent) {
            try {
                // Fields are reset before parsing, but seasonId, the treasure data and
                // LastGotTreasure are only reset further down. If the JSON does not parse to a
                // dictionary, those keep their earlier values.
                currentScore = 0;
                ticket = 0;
                taskRecordDic.Clear();
                receivedMaskDic.Clear();
                experiencePlaneDic.Clear();
                dailyWinCount = 0;
                lastWinTimestamp = 0;

                Dictionary<string, object> dict = Json.Deserialize(jsonContent) as Dictionary<string, object>;
                if (dict == null) {
                    return;
                }
                currentScore = DataUtil.TryGetInt(dict, "sc", 0);
                ticket = DataUtil.TryGetInt(dict, "ti", 0);
                seasonId = DataUtil.TryGetInt(dict, "id", 0);
                dailyWinCount = DataUtil.TryGetInt(dict, "dwc", 0);
                lastWinTimestamp = DataUtil.TryGetDouble(dict, "lwt", 0d);

                var taskDict = DataUtil.TryGetDictionary(dict, "task");
                if (taskDict != null) {
                    foreach (var pair in taskDict) {
                        // Int32.Parse throws on a non-numeric key. The catch below then logs the
                        // error, and every section after this point is left unloaded.
                        int idx = Int32.Parse(pair.Key);
                        int amt = 0;
                        // A value that fails to parse is still stored, as 0.
                        int.TryParse(pair.Value.ToString(), out amt);
                        taskRecordDic[idx] = amt;
                    }
                }

                var recLevDict = DataUtil.TryGetDictionary(dict, "recLev");
                if (recLevDict != null) {
                    foreach (var pair in recLevDict) {
                        int level = Int32.Parse(pair.Key);
                        receivedMaskDic[level] = Convert.ToInt32(pair.Value);
                    }
                }

                var expPlnDict = DataUtil.TryGetDictionary(dict, "expPln");
                if (expPlnDict != null) {
                    foreach (var pair in expPlnDict) {
                        string planeCode = pair.Key;
                        if (double.TryParse(pair.Value.ToString(), out double time)) {
                            experiencePlaneDic[planeCode] = time;
                        }
                    }
                }

                tresureAmountDic.Clear();
                var treDict = DataUtil.TryGetDictionary(dict, "tre");
                if (treDict != null) {
                    foreach (var pair in treDict) {
                        string treasureType = pair.Key;
                        int amt = 0;
                        if (int.TryParse(pair.Value.ToString(), out amt)) {
                            tresureAmountDic[treasureType] = amt;
                        }
                    }
                }

                LastGotTreasure = string.Empty;
                LastGotTreasureAmount = 0;
                // Expected as "type:amount". For example "abc:5" gives LastGotTreasure "abc" and
                // amount 5, and a string without ':' leaves both at their reset values.
                string last = DataUtil.TryGetString(dict, "lgt", "");
                if (!string.IsNullOrEmpty(last)) {
                    string[] parts = last.Split(':');
                    if (parts.Length > 1) {
                        LastGotTreasure = parts[0];
                        LastGotTreasureAmount = Int32.Parse(parts[1]);
                    }
                }
            } catch (Exception e) {
                UnityEngine.Debug.LogError("数据载入错误," + e.StackTrace);
                UnityEngine.Debug.LogError(GetType() + " => " + jsonContent);
            }
        }

        public int GetDailyWinCount() {
            // A count recorded on an earlier day is stale, so 0 is returned until the server
            // records a win today.
            if (TimeUtil.IsSameDay(lastWinTimestamp, MonoSingleton<TimeManager>.Inst.ServerTimestamp, Singleton<UserProfile>.Inst.Zoom)) {
                return dailyWinCount;
            }
            return 0;
        }

        public int GetCurrentScore() {
            return currentScore;
        }

        public bool IsSpecialSeason(int _seasonId = -1) {
            // A positive argument is checked in place of the stored season; the default of -1
            // falls back to the stored seasonId.
            if (_seasonId > 0) {
                return _seasonId >= 4;
            }
            return seasonId >= 4;
        }

        public int GetSeasonId() {
            return seasonId;
        }

        public int GetTicket() {
            return ticket;
        }

        public bool HasPrivilege() {
            // The ticket only counts while the stored season is the one the config marks as
            // active.
            return GetTicket() > 0 && GetSeasonId() == CfgDataCollection.GetSeasonManualCfgData().GetActiveSeasonId();
        }

        // 宝箱是否解锁
        public bool IsTreasureOpen() {
            // Requires the ticket value to be exactly 1, not merely positive.
            if (ticket != 1) {
                return false;
            }
            var rwdCfg = CfgDataCollection.GetSeasonManualRewardCfgData();
            int curLev = rwdCfg.GetLevel(seasonId, currentScore);
            int unlockMax = GetUnlockMaxLev();
            int maxLev = rwdCfg.GetMaxLevel(seasonId);
            // The treasure opens only when both the score level and the unlocked cap reach the
            // season's top level. A season with no levels (maxLev 0) never opens it.
            return maxLev > 0 && Mathf.Min(curLev, unlockMax) >= maxLev;
        }

        public bool IsReceivedRareReward(int level) {
            return IsReceivedLevelReward(level, 1);
        }

        public bool IsReceivedCommonReward(int level) {
            return IsReceivedLevelReward(level, 0);
        }

        private bool IsReceivedLevelReward(int level, int flag) {
            var rwdItem = CfgDataCollection.GetSeasonManualRewardCfgData().GetRewardItem(seasonId, level);
            if (rwdItem == null) {
                // A level with no config item, or with an empty reward string for this flag,
                // reports as received, so callers never count it as claimable.
                return true;
            }
            if (string.IsNullOrEmpty(flag == 0 ? rwdItem.commonReward : rwdItem.rareReward)) {
                return true;
            }
            bool ret = false;
            if (receivedMaskDic.TryGetValue(level, out int mask)) {
                // Flag 0 tests bit 1 and flag 1 tests bit 2. A mask of 2, for example, means the
                // rare reward is received and the common one is not.
                int check = 1 << flag;
                if ((mask & check) > 0) {
                    ret = true;
                }
            }
            return ret;
        }

        public bool HasAnyReward() {
            if (seasonId <= 0) {
                return false;
            }
            // Walks levels up to the score level alone, without the unlock cap that
            // GetCanReceiveRewardCount applies.
            int curLev = CfgDataCollection.GetSeasonManualRewardCfgData().GetLevel(seasonId, currentScore);
            bool hasPrivilege = ticket > 0;
            for (int i = 1; i <= curLev; i++) {
                // && binds tighter than ||, so this reads (privilege and rare unclaimed) or common
                // unclaimed.
                if (hasPrivilege && !IsReceivedRareReward(i) || !IsReceivedCommonReward(i)) {
                    return true;
                }
            }
            return false;
        }

        public double GetPlaneExperienceTimestamp(string planeCode) {
            // A plane that has no entry yields 0, which CheckExperiencePlaneStatus treats as never
            // experienced.
            experiencePlaneDic.TryGetValue(planeCode, out double time);
            return time;
        }
        
        public bool IsPlaneExperiencing(string planeCode) {
            return CheckExperiencePlaneStatus(planeCode, out _) == 2;
        }

        public List<string> GetExperiencingPlaneList() {
            List<string> target = new List<string>();
            var planeList = CfgDataCollection.GetSeasonManualCfgData().GetThemePlaneList();
            for (int i = 0; i < planeList.Count; i++) {
                string code = planeList[i];
                if (IsPlaneExperiencing(code)) {
                    target.Add(code);
                }
            }
            return target;
        }
        
        public bool IsExperiencePlane(string planeCode) {
            double curTimestamp = MonoSingleton<TimeManager>.Inst.ServerTimestamp;
            // Uses the season config in effect at the current server time, not the stored
            // seasonId.
            var seasonCfg = CfgDataCollection.GetSeasonManualCfgData().GetSeasonAtGivenTime(curTimestamp);
            if (seasonCfg == null) {
                return false;
            }
            return seasonCfg.IsExperiencePlane(planeCode);
        }

        /// <summary>
        /// 检查当前体验飞机体验情况
        /// </summary>
        /// <returns>1：表示还未使用过体验飞机机功能，可以体验，2：体验中 3 已体验过</returns>
        public int CheckExperiencePlaneStatus(string planeCode, out double time) {
            // Besides the documented 1/2/3, the method returns 0 when no season is active now or
            // the plane is not an experience plane of that season.
            int index = 0;
            time = 0;
            double curTimestamp = MonoSingleton<TimeManager>.Inst.ServerTimestamp;
            var manualCfg = CfgDataCollection.GetSeasonManualCfgData();
            var seasonCfg = manualCfg.GetSeasonAtGivenTime(curTimestamp);
            if (seasonCfg == null) {
                return 0;
            }
            if (!seasonCfg.IsExperiencePlane(planeCode)) {
                return 0;
            }
            double recordedTimestamp = GetPlaneExperienceTimestamp(planeCode);
            if (recordedTimestamp > 0) {
                // 已体验过该飞机
                if (seasonCfg.id == GetSeasonId()) {
                    // 当前赛季体验该飞机
                    double pastTime = curTimestamp - recordedTimestamp;
                    // Remaining time is the configured duration minus the elapsed time. For
                    // example, a start at 1000, now 1600 and a duration of 3600 give time 3000 and
                    // status 2, while 0 or less gives 3.
                    time = manualCfg.ExpPlaneDuration - pastTime;
                    index = time > 0 ? 2 : 3;
                } else {
                    // 上个赛季体验该飞机
                    index = 1;
                }
            } else if (recordedTimestamp < 0) {
                // 服务器未记录时间
                index = 3;
            } else {
                // 服务器记录 0 表示未体验过，从未体验
                index = 1;
            }
            return index;
        }
        
        public int GetTreasureBatchAmount(string treasureType) {
            int amt = 0;
            tresureAmountDic.TryGetValue(treasureType, out amt);
            return amt;
        }

        public void ReceiveCommonReward(int level, Action onSuccess = null) {
            ReceiveSznManLevReward(level, 0, onSuccess);
        }

        public void ReceiveRareReward(int level, Action onSuccess = null) {
            ReceiveSznManLevReward(level, 1, onSuccess);
        }

        public UniTask<JsonRPCResult> ReceiveAllLevelReward() {
            return Client.BlockedRequest("SznManLogic:ReceiveAllSznManLevReward");
        }

        public UniTask<JsonRPCResult> PurchaseLevel() {
            return Client.BlockedRequest("SznManLogic:PurchaseLevel");
        }

        // 体验飞机
        public UniTask<JsonRPCResult> StartExperiencePlane(string planeCode) {
            return Client.BlockedRequest("SznManLogic:StartExperiencePlane", planeCode);
        }

        private void ReceiveSznManLevReward(int level, int flag, Action onSuccess = null) {
            // The bit is set before the request so the UI shows the reward as claimed at once.
            // preValMask keeps the old mask for rollback.
            if (!receivedMaskDic.TryGetValue(level, out int preValMask)) {
                preValMask = 0;
            }
            int mask = preValMask;
            // For example, a previous mask of 1 (common taken) with flag 1 becomes 3.
            mask |= 1 << flag;
            receivedMaskDic[level] = mask;

            Client.BlockedRequest("SznManLogic:ReceiveSznManLevReward", level, flag).OnRequestCompleted(task => {
                try {
                    if (!task.Success) {
                        // On failure only the mask is restored. The callback and analytics fire
                        // only on success.
                        receivedMaskDic[level] = preValMask;
                    } else {
                        onSuccess?.Invoke();
                        GA.GameAnalysis.GA_SeasonManualReceive(level, flag);
                    }
                } catch (Exception e) {
                    Debugger.LogError(e.StackTrace);
                }
            });
        }

        // 可领取的奖励数量
        public int GetCanReceiveRewardCount() {
            if (seasonId <= 0) {
                return 0;
            }
            int count = 0;
            int curLev = CfgDataCollection.GetSeasonManualRewardCfgData().GetLevel(seasonId, currentScore);
            int unlockMax = GetUnlockMaxLev();
            // Only levels reached by score and also within the unlocked cap are counted. For
            // example, score level 5 and cap 3 with a ticket give at most 6, that is 3 levels
            // times 2 rewards.
            int availableMaxLev = Mathf.Min(curLev, unlockMax);
            bool hasPrivilege = ticket > 0;
            for (int level = 1; level <= availableMaxLev; level++) {
                if (!IsReceivedCommonReward(level)) {
                    count++;
                }
                if (hasPrivilege && !IsReceivedRareReward(level)) {
                    count++;
                }
            }
            return count;
        }
        
        private int GetUnlockMaxLev() {
            var manualCfg = CfgDataCollection.GetSeasonManualCfgData();
            var season = manualCfg.GetSeasonById(seasonId);
            if (season == null) {
                // A season id missing from the config unlocks nothing, so no level reward is
                // counted as claimable.
                return 0;
            }
            var rwdCfg = CfgDataCollection.GetSeasonManualRewardCfgData();
            int maxLev = rwdCfg.GetMaxLevel(seasonId);
            double zone = Singleton<UserProfile>.Inst.Zoom;
            int dayIdx = manualCfg.GetDayIdxAtSeason(season);
            // The base cap comes from how many days into the season it is in the user's zone
            // offset.
            int unlockMax = rwdCfg.GetUnlockMaxLevel(season.id, dayIdx, zone);
            if (HasPrivilege()) {
                unlockMax += manualCfg.AdvanceLev;
            }
            // Privilege adds AdvanceLev levels, but the result never exceeds the season's top
            // level. For example, base 10, advance 5 and max 12 give 12.
            return Mathf.Min(unlockMax, maxLev);
        }
    }
}
