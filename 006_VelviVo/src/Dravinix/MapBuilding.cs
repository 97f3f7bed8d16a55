/*
 * Map building records tie a building type to a map position id, and subclasses add mode and
 * level, boss capture state, or airbase opponent data. The airbase enemy is built from a server
 * dictionary: the constructor decides between an AI opponent (config-driven) and a real player
 * (values read from keys), then copies identity and score into the shared AirbaseData.
 * FillFacility and FillBuff replace AirbaseData's facility and buff maps. GetFacilities fills AI
 * data lazily when it is missing. InitRevengeEnemy repopulates an instance from a battle log.
 */
using System;
using System.Collections.Generic;
using Dravinix.Base.EF5;

namespace Dravinix
{
    public class MapBuilding
    {
        public MapBuildingType BuildingType;
        public string PosId;

        public override string ToString()
        {
            return string.Format("[MapBuilding: buildingType={0}, posId={1}]", BuildingType, PosId);
        }
    }

    public class MapBuilding_Common : MapBuilding
    {
        public GameMode GameMode;
        public int MatchLevel;

        public override string ToString()
        {
            return base.ToString() + string.Format("[MapBuilding_Normal: gameMode={0}, matchLevel={1}]", GameMode, MatchLevel);
        }
    }

    public class MapBuilding_Boss : MapBuilding_Common
    {
        public const int BOSS_STATE_ACTIVE = 1;
        public const int BOSS_STATE_CAPTURE = 2;

        public int State;
        public string ResourceType;
        public double updateStateTime;
        public double LastCollectTime;

        public bool IsCommonBoss
        {
            get
            {
                // A PosId beginning with "bx" marks a non-common boss, so PosId must be non-null
                // here.
                if (this.PosId.StartsWith("bx"))
                    return false;
                return true;
            }
        }

        public bool IsCaptured
        {
            get
            {
                return State == BOSS_STATE_CAPTURE;
            }
            set
            {
                // Clearing the flag always sets BOSS_STATE_ACTIVE, so any other State value is
                // overwritten.
                State = value ? BOSS_STATE_CAPTURE : BOSS_STATE_ACTIVE;
            }
        }
    }

    public class MapBuilding_AirbaseEnemy : MapBuilding
    {
        public int PlayerId { get; set; }
        public bool IsAI { get; set; }
        public int Time { get; set; }
        public int ChallengerBornTime { get; private set; }

        private string _userAlias;

        public string UserAlias
        {
            get
            {
                // _config is assigned only by the dictionary constructor for entries with "AiId",
                // so the AI branch depends on that path having run.
                if (IsAI)
                    return _config.AIName;
                else
                    return _userAlias;
            }
            set
            {
                this._userAlias = value;
            }
        }
        public int CenterLevel { get; set; }
        public int SeasonScore { get; set; }
        public bool IsEmpty { get; set; }

        public bool HasView { get; set; }

        public bool IsRevenge { get; set; }
        public bool CanChangeEnemy
        {
            get
            {
                // Example: with Time 1000 and a change delay of 300, a non-challenger can be
                // swapped once the server timestamp reaches 1300. A challenger never can.
                return !IsChallenger && Time + CfgDataCollection.GetMiscCfgData().AirbaseChangeEnemyTime <= TimeManager.Inst.ServerTimestamp;
            }
        }
        public bool IsChallenger { get; private set; }
        public int BattleId { get; set; }
        public List<RewardContentItem> Rewards { get; private set; }

        public readonly CachedAirbase AirbaseData = new CachedAirbase();
        private readonly AirbaseAIConfig _config;

        public MapBuilding_AirbaseEnemy()
        { }

        public MapBuilding_AirbaseEnemy(String posId, Dictionary<string, object> dataDic)
        {
            PosId = posId;
            // A null dictionary gives an empty slot where every other member keeps its default and
            // Rewards stays null.
            IsEmpty = (dataDic == null);
            if (!IsEmpty)
            {
                // The presence of the "AiId" key alone selects the AI path, whatever its value.
                IsAI = dataDic.ContainsKey("AiId");
                if (IsAI)
                {
                    PlayerId = DataUtil.TryGetInt(dataDic, "AiId", 0);
                    _config = CfgDataCollection.GetAirbaseAICfgData().GetAirbaseAIConfig(PlayerId);
                    CenterLevel = _config.GetCenterLevel();
                    SeasonScore = _config.Score;
                }
                else
                {
                    PlayerId = DataUtil.TryGetInt(dataDic, "PlayerId", 0);
                    UserNameCacheUtils.GetUserName(PlayerId, (string userAlias) => { UserAlias = userAlias; });

                    CenterLevel = DataUtil.TryGetInt(dataDic, "cl", 0);
                    SeasonScore = DataUtil.TryGetInt(dataDic, "s", 0);
                }

                AirbaseData.PlayerId = PlayerId;
                // AirbaseData.UserAlias takes whatever UserAlias holds at this point. For an AI
                // that is the config's AIName.
                AirbaseData.UserAlias = UserAlias;
                AirbaseData.SeasonScore = SeasonScore;

                ChallengerBornTime = DataUtil.TryGetInt(dataDic, "ctm", 0);

                // "mtm" takes precedence over "tm" when both keys are present.
                if (dataDic.ContainsKey("mtm"))
                {
                    Time = DataUtil.TryGetInt(dataDic, "mtm", 0);
                }
                else
                {
                    Time = DataUtil.TryGetInt(dataDic, "tm", 0);
                }

                // Only the value 1 marks a challenger. A missing key or any other value reads as
                // false.
                IsChallenger = DataUtil.TryGetInt(dataDic, "challenger", 0) == 1;

                HasView = DataUtil.TryGetInt(dataDic, "View", 0) == 1;

                Rewards = CfgDataUtils.ParseRewardList(DataUtil.TryGetString(dataDic, "Rewards", ""));
                // Rewards are ordered by GetSortVal rank. Subtraction stays small because ranks
                // lie between 1 and 7.
                Rewards.Sort((a, b) =>
                {
                    return GetSortVal(a.resId) - GetSortVal(b.resId);
                });
            }
        }

        /// <summary>
        /// Exact, case-sensitive ids are checked first, so "XP" ranks 5 while "PX" falls through to
        /// the prefix test and ranks 7. An unknown id such as "ABC" ranks 6. A null resId throws at
        /// StartsWith.
        /// </summary>
        public static int GetSortVal(string resId)
        {
            if (resId == "JS") { return 1; }
            if (resId == "GC") { return 2; }
            if (resId == "SY") { return 3; }
            if (resId == "gold") { return 4; }
            if (resId == "XP") { return 5; }
            if (resId.StartsWith("P")) return 7;
            return 6;
        }

        /// <summary>
        /// AI facilities come from config for the current server season. Otherwise they are parsed
        /// from facilityDic, with a null facilityDic giving an empty map.
        /// </summary>
        public void FillFacility(Dictionary<string, object> facilityDic, bool isAI = false)
        {
            Dictionary<int, AirbaseFacilityData> data = new Dictionary<int, AirbaseFacilityData>();
            if (isAI)
            {
                var aiConfig = CfgDataCollection.GetAirbaseAICfgData().GetAirbaseAIConfig(PlayerId);
                var facilityCfg = CfgDataCollection.GetAirbaseFacilityCfgData();
                var seasonTech = CfgDataCollection.GetAirbaseSeasonTechCfgData().GetConfig(ProfileMgr.AirbaseSeasonProfile.ServerSeasonId);

                if (aiConfig.Facility != null)
                {
                    int defenseIdx = 0;
                    int resIdx = 0;
                    foreach (KeyValuePair<int, int> kv in aiConfig.Facility)
                    {
                        int type = kv.Key;

                        int cfgId = AirbaseFacilityTypeUtils.GetFacilityCfgId(type);
                        // Season-only facilities are skipped unless this season's tech config
                        // includes them.
                        if (facilityCfg.IsSeasonFacility(cfgId) && !seasonTech.HasFacility(cfgId))
                        {
                            continue;
                        }

                        int slot = 0;
                        if (facilityCfg.IsDefenseFacility(cfgId))
                        {
                            // GetSlot receives defenseIdx by reference and may move it before the
                            // increment. The modulo maps values such as 503 to 3.
                            slot = aiConfig.GetSlot(ref defenseIdx) % 500;
                            defenseIdx++;
                        }
                        else if (AirbaseFacilityTypeUtils.IsOutterRes(cfgId))
                        {
                            // Outer resource facilities get slots 0, 1, 2, and so on in dictionary
                            // enumeration order. All other facilities keep slot 0.
                            slot = resIdx;
                            resIdx++;
                        }
                        // Entries are keyed by facility type, so a repeated type keeps the last
                        // value written.
                        data[type] = new AirbaseFacilityData(type, kv.Value, slot);
                    }
                }
            }
            else if (facilityDic != null)
            {
                foreach (KeyValuePair<string, object> kv in
                    facilityDic)
                {
                    int v;
                    // Keys that fail to parse become 0 and, like negative keys, are dropped by the
                    // check below.
                    int.TryParse(kv.Key, out v);
                    if (v > 0)
                    {
                        Dictionary<string, object> _dic =
                        kv.Value as Dictionary<string, object>;
                        if (_dic != null)
                        {
                            data[v] = new AirbaseFacilityData(v, _dic);
                        }
                    }
                }
            }

            // The whole facility map is replaced, even with an empty one.
            AirbaseData.Facility = data;
        }

        public void FillBuff(Dictionary<string, object> buffTmpDic)
        {
            Dictionary<int, float> data = new Dictionary<int, float>();
            if (buffTmpDic != null && buffTmpDic.Count > 0)
            {
                foreach (KeyValuePair<string, object> kv in buffTmpDic)
                {
                    int type;
                    if (int.TryParse(kv.Key, out type))
                    {
                        // Convert.ToSingle throws if a value cannot be converted, which aborts the
                        // fill before Buff is assigned.
                        data[type] = Convert.ToSingle(kv.Value);
                    }
                }
            }
            AirbaseData.Buff = data;
        }

        public Dictionary<int, AirbaseFacilityData> GetFacilities()
        {
            // Only AI opponents are filled on demand. A player's facilities must already have been
            // supplied through FillFacility.
            if (AirbaseData.Facility == null || AirbaseData.Facility.Count == 0)
            {
                if (IsAI)
                {
                    FillFacility(null, true);
                }
            }

            // Plane data is checked on its own, so it is loaded even when facilities were already
            // present.
            if (AirbaseData.DefensePlanes == null || AirbaseData.DefensePlanes.Count == 0)
            {
                if (IsAI)
                {
                    var aiConfig = CfgDataCollection.GetAirbaseAICfgData().GetAirbaseAIConfig(PlayerId);
                    AirbaseData.DefensePlanes = aiConfig.GetDefensePlanes();
                    // Attack planes are refreshed only alongside defense planes, when the defense
                    // list is missing or empty.
                    AirbaseData.AttackPlanes = aiConfig.AttackPlanes;
                }
            }

            return AirbaseData.Facility;
        }

        /// <summary>
        /// PlayerId is set before FillFacility because the AI branch looks up config by PlayerId.
        /// IsAI and the cached config are left untouched.
        /// </summary>
        public void InitRevengeEnemy(AirbaseLog airbaseLog)
        {
            IsRevenge = true;
            PlayerId = airbaseLog.AttackerId;
            UserAlias = airbaseLog.UserAlias;
            SeasonScore = airbaseLog.SeasonScore;
            BattleId = airbaseLog.BattleId;
            Rewards = airbaseLog.RevengeRewards;
            FillFacility(airbaseLog.Facility, airbaseLog.IsAI);
        }
    }

    /// <summary>
    /// A plain pair of box id and league level with no behaviour.
    /// </summary>
    public class MapGainExtraBox
    {
        public int BoxId;
        public int BoxLeagueLevel;
    }
}
