/*
 * Holds one airbase facility's server state and the config values derived from it, and answers
 * upgrade, build, production and prosperity questions about it. Load fills the state from a server
 * dictionary. Setting Id derives the config id, type, common type and max level, and every change
 * of config id or Level reloads the current and next-level configs through SetConfig. Upgrade
 * finish times arrive in server seconds and are mirrored into local realtime, so timers can run
 * without the server clock. GetBuildState builds on GetUpgradeState, which checks research,
 * prosperity and center-level requirements from the profiles in a fixed priority order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Dravinix
{
    public class AirbaseFacilityData
    {
        private int _id;
        private int _level;
        private int _upgradeFinishTime;

        public int Id
        {
            get => _id;
            // Setting the id also sets the config id and everything SetCfgId derives. Id must
            // therefore be assigned before Level in Load, so the level configs are looked up under
            // the right facility.
            private set
            {
                _id = value;
                SetCfgId(AirbaseFacilityTypeUtils.GetFacilityCfgId(value));
            }
        }

        public int CfgId { get; private set; }

        public int FacilityCategoryId { get; private set; }

        public AirbaseFacilityCommonType CommonType { get; private set; }

        public int Level
        {
            get => _level;
            // Each level change reloads Config, NextLevelConfig, category, produced resource and
            // the output threshold.
            private set
            {
                _level = value;
                SetConfig();
            }
        }

        public int Slot { get; set; }
        public float UpgradeFinishUnityTime { get; private set; }

        public int UpgradeFinishTime
        {
            get => _upgradeFinishTime;
            // A positive value is the finish time in server seconds; zero or less means no upgrade
            // is running.
            private set
            {
                _upgradeFinishTime = value;
                if (value > 0)
                {
                    float UnityTime = Time.realtimeSinceStartup;
                    var serverTimestampMs = MonoSingleton<TimeManager>.Inst.ServerTimestamp_MS;
                    // Remaining seconds are rounded up and clamped at zero, then added to the
                    // current realtime. Example: server time 1,000,000,500 ms is 1,000,000.5 s; a
                    // finish time of 1,000,060 gives ceil(59.5) = 60, so with realtime 100 the
                    // local finish is 160.
                    double SecGap = Math.Ceiling(_upgradeFinishTime - ((double)serverTimestampMs / 1000.0));
                    SecGap = SecGap < 0 ? 0 : SecGap;
                    this.UpgradeFinishUnityTime = UnityTime + (float)SecGap;
                }
                else
                {
                    this.UpgradeFinishUnityTime = 0;
                }
            }
        }
        public bool IsUpgrading => UpgradeFinishTime > 0;
        public int UpgradeNodeId { get; set; }
        public int ProduceStartTime { get; set; }
        public float Storage { get; set; }

        public int Option { get; set; }

        public bool NeedRebuild { get; private set; }

        /// <summary>
        /// Holds the server flag nr: 1 means the facility needs rebuilding and 2 means a rebuild is
        /// under way. IsBuild requires the flag to be 0.
        /// </summary>
        private int RebuildFlag { get; set; }

        public bool InRebuilding { get; private set; }

        public bool IsCupShow { get; private set; }

        /// <summary>
        /// Falls back to the next level's config, so an unbuilt facility with no current config can
        /// still report that it produces.
        /// </summary>
        public bool HasProduct => Config?.HasProduct ?? NextLevelConfig?.HasProduct ?? false;

        public string ProduceResId { get; private set; }

        public bool IsBuild => Level > 0 && RebuildFlag == 0;

        public AirbaseFacilityConfig Config { get; private set; }
        public AirbaseFacilityConfig NextLevelConfig { get; private set; }
        public AirbaseFacilityType FacilityType { get; private set; }

        public AirbaseFacilityData(int id, Dictionary<string, object> dataDic = null)
        {
            Load(id, dataDic);
        }

        public void Load(int id, Dictionary<string, object> dataDic)
        {
            // A null dictionary loads every field as 0, which is how Reset clears the facility.
            dataDic ??= new Dictionary<string, object>();
            Id = id;
            Level = DataUtil.TryGetInt(dataDic, "lev", 0);
            Slot = DataUtil.TryGetInt(dataDic, "slot", 0);
            // The setter computes the local finish time from the server clock as it stands at load
            // time.
            UpgradeFinishTime = DataUtil.TryGetInt(dataDic, "uft", 0);
            UpgradeNodeId = DataUtil.TryGetInt(dataDic, "uid", 0);
            ProduceStartTime = DataUtil.TryGetInt(dataDic, "pst", 0);
            Storage = DataUtil.TryGetFloat(dataDic, "storage", 0);
            Option = DataUtil.TryGetInt(dataDic, "option", 0);
            RebuildFlag = DataUtil.TryGetInt(dataDic, "nr", 0);
            NeedRebuild = RebuildFlag == 1;
            InRebuilding = RebuildFlag == 2;
            // Depends on CommonType already derived from Id above; the show flag is honoured only
            // for cup facilities.
            IsCupShow = (CommonType == AirbaseFacilityCommonType.AirbaseCup) && DataUtil.TryGetInt(dataDic, "show", 0) == 1;
        }

        public bool IsRealFacility => Id > 0;

        /// <summary>
        /// Builds a config-only view with Id left at 0, so IsRealFacility is false and Level stays
        /// 0.
        /// </summary>
        public AirbaseFacilityData(int cfgId)
        {
            SetCfgId(cfgId);
        }

        public AirbaseFacilityData(int id, int level, int slot)
        {
            Id = id;
            Level = level;
            Slot = slot;
            SetCfgId(AirbaseFacilityTypeUtils.GetFacilityCfgId(Id));
        }

        public int MaxLevel { get; private set; }
        public bool IsMaxLevel => Level >= MaxLevel;

        void SetCfgId(int cfgId)
        {
            this.CfgId = cfgId;
            this.FacilityType = (AirbaseFacilityType)cfgId;
            this.CommonType = AirbaseFacilityTypeUtils.GetFacilityCommonType(FacilityType);
            this.MaxLevel = CfgDataCollection.GetAirbaseFacilityCfgData().GetMaxLevel(cfgId);
            SetConfig();
        }

        public void Reset()
        {
            Load(Id, null);
        }

        void SetConfig()
        {
            Config = CfgDataCollection.GetAirbaseFacilityCfgData().GetConfig(CfgId, Level);
            NextLevelConfig = CfgDataCollection.GetAirbaseFacilityCfgData().GetConfig(CfgId, Level + 1);
            // Category comes from the current config, or from the next level's when the current
            // level has none.
            FacilityCategoryId = (Config ?? NextLevelConfig)?.FacilityCategoryId ?? 0;

            ProduceResId = Config?.ProduceResId ?? NextLevelConfig?.ProduceResId;
            // Storage is zeroed temporarily so the threshold reflects only what 600 s of
            // production yields, then restored. The threshold is at least 1, and exactly 1 when
            // there is no current config, since GetStorage then returns 0.
            var storedAmount = Storage;
            Storage = 0;
            OutputShowThreshold = HasProduct ? Mathf.Max(1, GetStorage(600)) : 0;
            Storage = storedAmount;
        }

        /// <summary>
        /// Checks run in priority order and the first failing one wins: running upgrade, max level,
        /// research gate for categories 3 and 4, prosperity for the treasure house, then center
        /// level. Only CantUpgrade results carry data in blockReason and reasonArg.
        /// </summary>
        public AirbaseFacilityUpgradeState GetUpgradeState(out AirbaseFacilityUpgradeBlockReason blockReason, out int reasonArg)
        {
            blockReason = AirbaseFacilityUpgradeBlockReason.None;
            reasonArg = 0;
            var facilityMaxLevel = CfgDataCollection.GetAirbaseFacilityCfgData().GetMaxLevel(CfgId);
            if (UpgradeFinishTime > 0)
            {
                return AirbaseFacilityUpgradeState.Upgrading;
            }
            if (Level >= facilityMaxLevel)
            {
                return AirbaseFacilityUpgradeState.MaxLevel;
            }

            // Among researched nodes (level above 0) for this facility, the one with the highest
            // MaxFacilityLevel sets the cap. The node after it in the list is reported as the next
            // research. Example: A (cap 5, researched) then B (cap 10, not researched) gives cap
            // 5, so at level 5 the result is ResearchLevel with B's id. With nothing researched
            // the cap is 0 and the reason is NotResearch.
            if (FacilityCategoryId == 3 || FacilityCategoryId == 4)
            {
                var seasonId = ProfileMgr.AirbaseSeasonProfile.ServerSeasonId;
                var seasonTechConfigs = CfgDataCollection.GetAirbaseSeasonTechCfgData().GetConfig(seasonId);
                var relevantNodeList = seasonTechConfigs.GetRelevantNodes(CfgId);
                var maxNodeLevel = 0;
                AirbaseTechNodeConfig lessRelevantNode = null;
                for (var i = 0; i < relevantNodeList.Count; i++)
                {
                    var node = relevantNodeList[i];
                    var currentLevel = ProfileMgr.AirbaseProfile.GetNodeLevel(node.Id);
                    if (currentLevel <= 0 || node.MaxFacilityLevel <= maxNodeLevel)
                    {
                        continue;
                    }
                    maxNodeLevel = node.MaxFacilityLevel;
                    // Only a strictly higher cap replaces the current one, so among equal caps the
                    // first in list order wins.
                    lessRelevantNode = i < relevantNodeList.Count - 1 ? relevantNodeList[i + 1] : null;
                }
                if (Level >= maxNodeLevel)
                {
                    if (maxNodeLevel <= 0)
                    {
                        reasonArg = 0;
                        blockReason = AirbaseFacilityUpgradeBlockReason.NotResearch;
                    }
                    else
                    {
                        reasonArg = lessRelevantNode?.Id ?? 0;
                        blockReason = AirbaseFacilityUpgradeBlockReason.ResearchLevel;
                    }
                    return AirbaseFacilityUpgradeState.CantUpgrade;
                }
            }


            var nextLevelConfig = CfgDataCollection.GetAirbaseFacilityCfgData().GetConfig(CfgId, Level + 1);

            if (FacilityType == AirbaseFacilityType.Airbase_TreasureHouse)
            {
                var updateProRequire = nextLevelConfig.RequireProsperity;
                if (ProfileMgr.AirbaseProfile.GetCurrentProsperity() < updateProRequire)
                {
                    blockReason = AirbaseFacilityUpgradeBlockReason.ProsperityNotEnough;
                    return AirbaseFacilityUpgradeState.CantUpgrade;
                }
            }

            // A missing next config or a requirement of 0 skips the center-level check.
            var centerLevelRequire = nextLevelConfig?.CenterLevelNeed ?? 0;
            if (centerLevelRequire > 0 && ProfileMgr.AirbaseProfile.GetCenterLevel() < centerLevelRequire)
            {
                blockReason = AirbaseFacilityUpgradeBlockReason.CenterLevel;
                reasonArg = centerLevelRequire;
                return AirbaseFacilityUpgradeState.CantUpgrade;
            }

            return AirbaseFacilityUpgradeState.WaitToUpgrade;
        }

        public int GetStorage()
        {
            // Production time is the server seconds elapsed since ProduceStartTime.
            return GetStorage(MonoSingleton<TimeManager>.Inst.ServerTimestamp - ProduceStartTime);
        }

        int GetStorage(double produceTime)
        {
            // A start time in the future yields 0.
            if (produceTime < 0)
            {
                return 0;
            }

            if (Config == null || string.IsNullOrEmpty(Config.ProduceResId))
            {
                return 0;
            }

            var airbaseProfile = ProfileMgr.AirbaseProfile;

            // The buff attribute depends on the produced resource id; any other id uses the
            // general ProduceBuff.
            var buffType = Config.ProduceResId switch
            {
                "JS" => AirbaseFacilityAttrType.ProduceBuffJS,
                "GC" => AirbaseFacilityAttrType.ProduceBuffGC,
                "SY" => AirbaseFacilityAttrType.ProduceBuffSY,
                _ => AirbaseFacilityAttrType.ProduceBuff
            };
            var buff = airbaseProfile.GetBuff(buffType);
            // Hours produced times speed times (1 + buff), plus the stored amount, scaled by 100
            // and floored, then integer-divided by 100, so the result is whole units. Example:
            // 1800 s, speed 5, buff 0.1 and storage 0 give 2.75, then 275 / 100 = 2. The total is
            // then capped at the resource's storage limit.
            var total = (int)Math.Floor(((double)produceTime / 3600 * Config.ProduceSpeed * (1 + buff) + Storage) * 100) / 100;
            var limit = Config.GetStorageLimit(Config.ProduceResId);
            if (total > limit)
            {
                total = limit;
            }
            return total;
        }

        public List<ResCost> GetUpgradeResCostList(out int timeDiamond)
        {
            timeDiamond = 0;
            // Returns null rather than an empty list when there is no next level, so callers must
            // check.
            if (NextLevelConfig == null)
                return null;
            var list = new List<ResCost>();
            list.AddRange(NextLevelConfig.UpgradeNeed);
            timeDiamond = GetUpgradeTimeDiamond();
            // The diamond entry prices the upgrade time and is appended even when it is 0.
            list.Add(new ResCost("diamond", timeDiamond));
            return list;
        }
        
        public int GetUpgradeTimeDiamond()
        {
            if (NextLevelConfig == null)
                return 0;
            // When not upgrading this uses the next level's full duration; when upgrading, the
            // remaining seconds. Minutes are multiplied by the DM_AirbaseTime rate and rounded up,
            // so 300 s at rate 2 costs 10 diamonds. An overdue upgrade gives a negative value,
            // which is clamped to 0.
            var time = Mathf.CeilToInt((float)(this.UpgradeFinishTime == 0 ? NextLevelConfig.UpgradeSecond :
                        (this.UpgradeFinishTime - MonoSingleton<TimeManager>.Inst.ServerTimestamp)) / 60 * CfgDataCollection.GetMiscCfgData().DM_AirbaseTime);
            if (time < 0)
                time = 0;
            return time;
        }

        public bool IsEmpty => GetStorage() < 1;

        /// <summary>产出UI最低展现量（对级只用整数，故存下来）</summary>
        public int OutputShowThreshold { get; private set; }

        public bool ShowOutput
        {
            get
            {
                // Unbuilt, rebuild-pending or rebuilding facilities never show output, whatever is
                // stored.
                if (!HasProduct || Level <= 0 || NeedRebuild || InRebuilding)
                    return false;
                return Mathf.FloorToInt(GetStorage()) >= OutputShowThreshold;
            }
        }

        public bool IsAlive => (Level > 0 || IsUpgrading) && !NeedRebuild;

        /// <summary>
        /// Rebuild state comes first. A running timer then means rebuilding, first-time building at
        /// level 0, or an upgrade of a built facility. An unbuilt idle facility is CanBuild only
        /// when GetUpgradeState would allow the level-1 upgrade; otherwise it is Lock, and that
        /// call's block reason is passed out.
        /// </summary>
        public AirbaseFacilityBuildState GetBuildState(out AirbaseFacilityUpgradeBlockReason blockReason, out int reasonArg)
        {
            blockReason = AirbaseFacilityUpgradeBlockReason.None;
            reasonArg = 0;

            if (NeedRebuild)
            {
                return AirbaseFacilityBuildState.NeedRebuild;
            }
            else if (IsUpgrading)
            {
                if (InRebuilding)
                    return AirbaseFacilityBuildState.Rebuilding;
                else if (Level == 0)
                    return AirbaseFacilityBuildState.Building;
                else
                    return AirbaseFacilityBuildState.AlreadyBuild;
            }
            else if (Level > 0)
            {
                return AirbaseFacilityBuildState.AlreadyBuild;
            }
            else if (GetUpgradeState(out blockReason, out reasonArg) == AirbaseFacilityUpgradeState.WaitToUpgrade)
            {
                return AirbaseFacilityBuildState.CanBuild;
            }
            else
            {
                return  AirbaseFacilityBuildState.Lock;
            }
        }

        public int GetSupplyProsperity()
        {
            // A facility awaiting rebuild still supplies its current level's prosperity; only an
            // unbuilt facility with no running timer supplies 0.
            if(!IsAlive&&!NeedRebuild)
                return 0;            
            return Config?.SupplyProsperity ?? 0;
        }
    }
}
