/*
 * Parses a JSON profile string into assorted per-player records: version flags, territory reward
 * and battle box records, territory battle plane usage, sold planes, ruined airbase facilities,
 * unlocked functions and a few counters. Load clears the collections and flags first, then fills
 * them from the deserialized dictionary, and the query methods read these in-memory copies.
 * CheckNewFunctionUnLock combines the config unlock list with FunctionUnlockList and the local
 * record, then filters candidates by weekday or activity timing and by tutorial progress.
 * Already-unlocked candidates are recorded to the server. Other helpers work out storage limits
 * from resource id prefixes and compare registration versions.
 */
using Cysharp.Threading.Tasks;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Dravinix.Base.EF5;

namespace Dravinix
{
    public class GameEtcProfile : JsonProfile
    {
        /// <summary>
        /// 领地地图已领取的奖励的占领回合数(id, 累计回合数)
        /// </summary>
        Dictionary<int, int> receivedTerritoryReward = new Dictionary<int, int>();
        /// <summary>
        /// Maps a territory id to its battle box values; a single non-list value from the server is
        /// stored as a one-element list.
        /// </summary>
        Dictionary<int, List<int>> territoryBattleBoxDic = new Dictionary<int, List<int>>();
        // 领地战期号
        private int _btSeq;

        // 本期领地战机使用记录
        private IList<string> btSelectPlane = new List<string>();
        /// <summary>
        /// Timestamp of the last login ("lg"); InNewDay compares its day with now.
        /// </summary>
        private double daily;

        private Dictionary<string, object> _sellPlaneRecord;

        /// <summary>
        /// Recreates the list if it is null, so callers of BtPlanes always get a list.
        /// </summary>
        private IList<string> BtPlanes => btSelectPlane ??= new List<string>();

        public bool IsUserCreateFromVersion160  { get; private set; }
        public bool IsBuyIAPAfterVersion160     { get; private set; }

        /// <summary>
        /// 悬赏 贡献
        /// </summary>
        public int RwdTeamMoney { get; private set; }
        
        /// <summary>
        /// 是否绑定了账户
        /// </summary>
        public bool HasBindAccount { get; private set; }

        public int EquipRep { get; private set; }

        public int ChampionsLeagueGiveUpSeasonId { get; private set; }

        public int NeedRecordAirBaseSeason { get; private set; }

        public List<FunctionUnlockType> FunctionUnlockList { get; private set; }

        public string RegVer { get; private set; }

        public double UnlockDrGhostTimestamp { get; private set; }

        /// <summary>
        /// 毁坏设施ID记录
        /// </summary>
        private readonly HashSet<int> RuinedAirbaseFacilities = new();

        protected override void Load(string content)
        {
            // Flags and collections are reset before parsing. Fields set only inside the
            // dictionary branch, such as _btSeq, RegVer, EquipRep and FunctionUnlockList, keep
            // their previous values when content does not parse to a dictionary.
            IsUserCreateFromVersion160 = false;
            IsBuyIAPAfterVersion160 = false;

            receivedTerritoryReward.Clear();
            territoryBattleBoxDic.Clear();

            _sellPlaneRecord = null;

            RuinedAirbaseFacilities.Clear();

            var profileDict = Dravinix.MiniJSON.Json.Deserialize(content) as Dictionary<string, object>;
            if (profileDict != null)
            {
                IsUserCreateFromVersion160 = profileDict.TryGetInt("F160") == 1;
                IsBuyIAPAfterVersion160     = profileDict.TryGetInt("BuyIAP") == 1;
                // Defaults to "2.7.0" when absent; IsRegVerNotLess parses this value.
                RegVer = profileDict.TryGetString("RegVer", "2.7.0");
                _btSeq = profileDict.TryGetInt("btSeq");
                // The server stores the plane ids used this season as one comma-separated string.
                btSelectPlane = profileDict.TryGetString("btPlanes", string.Empty).ParseStringList(',').ToList();
                daily = profileDict.TryGetDouble("lg"); // 时间戳, 用于判断跨天
                RwdTeamMoney = profileDict.TryGetInt("#RTM");
                ChampionsLeagueGiveUpSeasonId = profileDict.TryGetInt("ChampionsLeagueGiveUp");
                var balance = profileDict.TryGetDictionary("bindAccount");
                // The account counts as bound when the entry for the region's key ("phone" for the
                // China version, otherwise "mail") is non-empty.
                var balanceKey = GameConfigExtensions.IsChinaVersion() ? "phone" : "mail";
                HasBindAccount = balance != null && !string.IsNullOrEmpty(balance.TryGetString(balanceKey));
                NeedRecordAirBaseSeason = profileDict.TryGetInt("NeedRecordAirBase");
                // A missing value falls back to the configured initial volume rather than 0.
                EquipRep = profileDict.TryGetInt("EquipRep", CfgDataCollection.GetMiscCfgData().EquipRepInitVolume);
                UnlockDrGhostTimestamp = profileDict.TryGetDouble("DrGhostTm");
                
                Dictionary<string, object> receivedRewards = profileDict.TryGetDictionary("rtr");
                if (receivedRewards != null)
                {
                    foreach (var reward in receivedRewards)
                    {
                        // JSON keys are strings; a non-numeric key makes int.Parse throw, which
                        // aborts the rest of Load.
                        var territoryId = int.Parse(reward.Key);
                        var sequence = Convert.ToInt32(reward.Value);
                        receivedTerritoryReward[territoryId] = sequence;
                    }
                }

                // The same variable is reused for the battle box section ("tbb").
                receivedRewards = profileDict.TryGetDictionary("tbb");
                if (receivedRewards != null)
                {
                    foreach (var reward in receivedRewards)
                    {
                        var territoryId = int.Parse(reward.Key);

                        // A value may be a list of numbers or a single number; both forms become a
                        // List<int>.
                        if (reward.Value is List<object> ret)
                        {
                            territoryBattleBoxDic[territoryId] = ret.Select(Convert.ToInt32).ToList();
                        }
                        else
                        {
                            territoryBattleBoxDic[territoryId] = new List<int>
                            {
                                Convert.ToInt32(reward.Value)
                            };
                        }
                    }
                }

                _sellPlaneRecord = profileDict.TryGetDictionary("sellPlane");

                // 加载毁坏设施记录
                var destroyedFacilities = profileDict.TryGetIntList("RuinFac");
                foreach (var facilityId in destroyedFacilities)
                {
                    RuinedAirbaseFacilities.Add(facilityId);
                }

                var functions = profileDict.TryGetIntList("funcUnlock");
                // Rebuilt on each load; stored ints are cast to the enum without a range check.
                FunctionUnlockList = new ();
                foreach (var i in functions)
                {
                    FunctionUnlockType function = (FunctionUnlockType)i;
                    FunctionUnlockList.Add(function);
                }
            }
        }

        
        private bool InNewDay
        {
            get
            {
                // True when the stored login timestamp falls on a different day from now, with
                // both measured in client trusted time.
                var now = TimeManager.Inst.ClientTrustyNowTime;
                var target = TimeManager.Inst.TimestampToClientTrustyTime(daily);
                return !now.IsSameDay(target);
            }
        }

        /// <summary>
        /// 获取已领取的领地奖励序列号
        /// </summary>
        /// <param name="territoryId"></param>
        /// <returns></returns>
        public int GetReceivedTerritoryRewardSeq(int territoryId)
        {
            // A missing territory leaves sequence at 0, so territories with no record return 0.
            this.receivedTerritoryReward.TryGetValue(territoryId, out var sequence);
            return sequence;
        }

        /// <summary>
        /// 获得领地宝箱开放情况
        /// </summary>
        /// <returns></returns>
        public Dictionary<int, List<int>> GetTerritoryBattleBox()
        {
            // Returns the internal dictionary itself, so changes made by callers affect the
            // profile.
            return territoryBattleBoxDic;
        }
        
        /// <summary>
        /// 领地战期号
        /// </summary>
        /// <param name="btSeq"></param>
        /// <param name="planeId"></param>
        /// <returns></returns>
        public bool IsUsePlaneInTerritoryBattle(int btSeq, string planeId)
        {
            // A record only counts for the season it was saved under; any other btSeq returns
            // false.
            if (_btSeq != btSeq)
            {
                return false;
            }
            return btSelectPlane.Contains(planeId);
        }
        
        // 用于计算新解锁功能是否如期解锁（时间戳）
        public bool CheckNewFunctionUnLockInTime(FunctionUnlockType type)
        {
            // Gates by weekday: for example, GateOfStars passes only on Monday. ColSato passes
            // while the limited-time activity config reports GameMode.B4 as open, and any type not
            // listed passes.
            var now = TimeManager.Inst.ClientTrustyNowTime;
            switch (type)
            {
                case FunctionUnlockType.GateOfStars:
                    return now.DayOfWeek == DayOfWeek.Monday;
                case FunctionUnlockType.IsotopeFall:
                case FunctionUnlockType.SpoilTales:
                    return now.DayOfWeek == DayOfWeek.Tuesday || now.DayOfWeek == DayOfWeek.Wednesday;
                case FunctionUnlockType.Backyard:
                case FunctionUnlockType.StarEclipse:
                    return now.DayOfWeek == DayOfWeek.Thursday || now.DayOfWeek == DayOfWeek.Friday;
                case FunctionUnlockType.TrailOfGhosts:
                    return now.DayOfWeek == DayOfWeek.Saturday || now.DayOfWeek == DayOfWeek.Sunday;
                case FunctionUnlockType.ColSato:
                    var cfg = CfgDataCollection.GetLimitedTimeActivityCfgData();
                    var status = cfg.CalcPeriodStatus(now, GameMode.B4, out var id, out var permit);
                    return status == PeriodStatus.open;
            }
            return true;
        }

        // 检查新解锁功能是否已经解锁（剧情 基地等级）
        public bool IsAlreadyUnLock(FunctionUnlockType type)
        {
            // Maps a function type to the tutorial stage that proves it was unlocked. Types
            // without a stage, including those listed with no assignment, return false.
            var stage = TutorialStage.NONE;
            switch (type)
            {
                case FunctionUnlockType.Expedition:
                    stage = TutorialStage.TRAIN;
                    break;
                case FunctionUnlockType.LoyaltyMedal:
                    stage = TutorialStage.REVOLVER;
                    break;
                case FunctionUnlockType.SR:
                    stage = TutorialStage.SR;
                    break;
                case FunctionUnlockType.VauchDock:
                    stage = TutorialStage.BATTLE_7;
                    break;
                case FunctionUnlockType.ICC:
                    stage = TutorialStage.SPBOSS;
                    break;
                case FunctionUnlockType.League:
                    stage = TutorialStage.COMMANDER_REPORT_1;
                    break;
                case FunctionUnlockType.D_ColSato:
                    stage = TutorialStage.COL_SATO;
                    break;
                case FunctionUnlockType.PartyLeaveMsg:
                    stage = TutorialStage.INTO_PARTY;
                    break;
                case FunctionUnlockType.DravinixMilitaryChat:
                    stage = TutorialStage.CHAT;
                    break;
                case FunctionUnlockType.NoTimeLimit:// 已解锁过则无脑解锁
                case FunctionUnlockType.ForwardBase:// 已解锁过则无脑解锁
                case FunctionUnlockType.TheCrucible:
                case FunctionUnlockType.GateOfStars:
                case FunctionUnlockType.TokenShop:
                    break;
                case FunctionUnlockType.TrailOfGhosts:// 已解锁过则无脑解锁
                    break;
            }

            if (stage != TutorialStage.NONE)// 有步骤检查
            {
                if (ProfileMgr.TutorialProfile.IsComplete(stage))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 检查是否有新解锁功能
        /// </summary>
        /// <returns>是否有新解锁</returns>
        public List<FunctionUnlockType> CheckNewFunctionUnLock()
        {
            // Candidates are functions the config allows at the player's level and medal count,
            // minus those already in the profile list or the local record.
            var list = CfgDataCollection.GetFunctionUnlockCfgData().GetUnlockList(Singleton<UserProfile>.Inst.Level, Singleton<UserProfile>.Inst.Medal);
            var localList = this.FunctionUnlockList;
            var recordList = ProfileMgr.LocalUserProfile.FunctionRecord;
            var unionList = localList.Union(recordList);
            var diff = list.Except(unionList).ToList(); // 当前可以解锁的功能
            var unlockList = new List<FunctionUnlockType>();
            // Returns as soon as one new function is found, so at most one is returned per call.
            // Example: for [A outside its day, B already done in the tutorial, C new], A is
            // skipped, B is recorded to the server, and [C] is returned.
            foreach (var i in diff)
            {
                // 检查该功能是否解锁日期已到
                if (CheckNewFunctionUnLockInTime(i))
                {
                    // 检查是否已解锁过（旧存档兼容）
                    if (!IsAlreadyUnLock(i))
                    {
                        unlockList.Add(i);
                        return unlockList;
                    }
                }
                else
                {
                    continue; // 解锁日期未到，暂不记录
                }
                // Reached when a candidate is already unlocked. It is recorded locally and on the
                // server, so it is not offered again.
                ProfileMgr.GameEtcProfile.FunctionUnLockRecord2Server(i);// 将已经完成的解锁更新至服务器
            }
            return unlockList;
        }
        
        public bool IsSelledPlane(string planeCode)
        {
            return _sellPlaneRecord != null && _sellPlaneRecord.ContainsKey(planeCode);
        }

        public List<string> GetAllSelledPlane()
        {
            // Returns null, not an empty list, when the server sent no sell record.
            if(_sellPlaneRecord == null) return null;
            return _sellPlaneRecord.Keys.ToList();
        }

        public IList<string> GetTerritoryUsedPlanes(int btSeq)
        {
            // A different season clears the list in place but leaves _btSeq unchanged; the
            // internal list is returned, so callers can change it.
            if (_btSeq != btSeq)
            {
                BtPlanes.Clear();
            }

            return btSelectPlane;
        }

        public void AddUseTerritoryBattlePlane(int btSeq, string planeId)
        {
            var list = GetTerritoryUsedPlanes(btSeq);
            if (!list.Contains(planeId))
            {
                list.Add(planeId);
            }

            // The season is stored after adding. Example: stored season 5 with [A, B], then Add(6,
            // C), clears the list, adds C and sets _btSeq to 6.
            _btSeq = btSeq;
        }

        /// <summary>
        /// 检查每日刷新功能
        /// </summary>
        public void CheckDailyRefresh()
        {
            if (InNewDay)
            {
                // Only RwdTeamMoney is cleared; daily is not updated here, so InNewDay stays true
                // until the profile reloads.
                RwdTeamMoney = 0;
            }
        }

        public bool IsRegVerNotLess(string version)
        {
            // System.Version needs at least major.minor, so a one-part string such as "2" makes
            // the constructor throw.
            return new Version(RegVer) >= new Version(version);
        }

        /// <summary>
        /// 检查设施是否已毁坏
        /// </summary>
        public bool IsFacilityRuined(int facilityId)
        {
            return RuinedAirbaseFacilities.Contains(facilityId);
        }

        /// <summary>
        /// 清除毁坏设施记录
        /// </summary>
        public void RemoveRuinedFacility()
        {
            // Skips the server request when nothing is recorded.
            if (RuinedAirbaseFacilities.Count == 0)
            {
                return;
            }

            RuinedAirbaseFacilities.Clear();
            // Fire-and-forget: the UniTask result is dropped.
            Client.Request("RemoveRuinedFacilityRecord").Forget();
        }

        /// <summary>
        /// 功能解锁记录提交
        /// </summary>
        /// <param name="type">解锁功能类型</param>
        public void FunctionUnLockRecord2Server(FunctionUnlockType type)
        {
            // Saves locally first, then tells the server, which keeps the candidate out of later
            // CheckNewFunctionUnLock results.
            ProfileMgr.LocalUserProfile.SaveFunctionUnlockList(type);
            Client.Request("GameLogic:RecordFunctionUnlock", (int)type);
        }
        
        /// <summary>
        /// 资源仓库是否满了
        /// </summary>
        /// <param name="resId">资源ID</param>
        /// <returns>满了返回true，没满返回false</returns>
        private bool IsRepositoryFull(string resId)
        {
            // Full means the current amount has reached or passed GetStorageLimit.
            return ResHelper.GetResAmount(resId) >= GetStorageLimit(resId);
        }

        /// <summary>
        /// 获得资源存储上限
        /// </summary>
        /// <param name="resId">资源ID</param>
        /// <returns>资源存储上限</returns>
        public int GetStorageLimit(string resId)
        {
            // The limit is chosen by id prefix. For example, "LT-ID-abc" splits on '-' and uses
            // only the third part, "abc", as the plane code, while "BP_" ids use the whole id.
            if (resId.StartsWith("LTZHK_") || resId.StartsWith("LTJZ_") || resId.StartsWith("CJJB"))
            {
                return CfgDataCollection.GetBpPropMiscCfgData().GetLimitAmount(resId,
                    Singleton<UserProfile>.Inst.Level);
            }
            else if (resId.StartsWith("LT-ID-"))//设计图
            {
                var strs = resId.Split("-", StringSplitOptions.None);
                var category = CfgDataCollection.GetPlaneEtcInfoCfgData().GetPlaneCategory(strs[2]);
                var level = ProfileMgr.PlaneLevelProfile.GetPlaneLevel(strs[2]);
                return CfgDataCollection.GetPlaneUpgradeCfgData().GetMaxBlueprint(category, level);
            }
            else if (resId.StartsWith("BP_"))
            {
                var category = CfgDataCollection.GetPlaneEtcInfoCfgData().GetPlaneCategory(resId);
                var level = ProfileMgr.PlaneLevelProfile.GetPlaneLevel(resId);
                return CfgDataCollection.GetPlaneUpgradeCfgData().GetMaxBlueprint(category, level);
            }
            else if (resId == "CKey")
            {
                // CKeyMax is a config string; int.Parse throws if it is not numeric.
                return int.Parse(CfgDataCollection.GetMiscCfgData().CKeyMax);
            }
            // Any id that matches no rule has no practical cap.
            return int.MaxValue;
        }
    }
}
