/*
 * Holds the data for viewing another player's airbase and computes the facility stats shown for
 * it. UpdateCachedAirbase parses a server dictionary into a CachedAirbase and stores it per player
 * id, and GetCachedAirbase hands it out only inside a time window. EnterAirbase keeps the chosen
 * airbase and view state as static state and loads the airbase level; ExitAirbase clears the view
 * state. GetFacilityDisplayData picks the attributes for a facility type and, for each one, pairs
 * a config base value with additions from the facility list and the buff dictionary.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using DoNotChange;
using UnityEngine;
using VelviVo;
using Object = UnityEngine.Object;

namespace Dravinix
{
    public static class ViewOtherAirbaseUtils
    {
        #region 常量 Key

        public const string K_EnterAirbaseFromWhere = "EnterAirbaseFromWhere";
        public const string K_ExitAirbaseToWhere = "ExitAirbaseToWhere";
        public const string K_ChallengeAttackRes = "ChallengeAttackRes";

        #endregion

        #region 缓存

        /// <summary>
        /// Keyed by player id; a later update for the same player replaces the earlier entry.
        /// </summary>
        private static readonly Dictionary<int, CachedAirbase> _cachedAirbases = new();
        /// <summary>
        /// Starts at -120, so with the default 60 s interval the limit is -120 + 60 = -60, already
        /// below realtimeSinceStartup, and the cache reads as expired from launch.
        /// </summary>
        private static float _lastGetTime = -120f;
        public static float GetAirbaseInterval = 60f;

        /// <summary>
        /// Returns false with a null airbase once GetAirbaseInterval seconds have passed since
        /// _lastGetTime. Inside the window it returns true even when the player has no entry, and
        /// airbase is then null, so callers must check both.
        /// </summary>
        public static bool GetCachedAirbase(int playerId, out CachedAirbase airbase)
        {
            if (_lastGetTime + GetAirbaseInterval < Time.realtimeSinceStartup)
            {
                airbase = null;
                return false;
            }

            airbase = GetCachedAirbase(playerId);
            return true;
        }

        /// <summary>
        /// Each nested field is optional: a missing key or a value of another type leaves that
        /// field unset. Facility and buff keys that do not parse as integers are skipped, and a
        /// facility value that is not a dictionary reaches the AirbaseFacilityData constructor as
        /// null. A buff value whose text is not a number makes float.Parse throw before anything is
        /// stored. The new entry is returned through cacheData and stored last.
        /// </summary>
        public static void UpdateCachedAirbase(IDictionary<string, object> dataDic,
            out CachedAirbase cacheData)
        {
            // 解析基本字段
            int playerId = DataUtil.TryGetInt(dataDic, "ViewPlayerId");
            string userAlias = DataUtil.TryGetString(dataDic, "ViewUserAlias");
            int seasonScore = DataUtil.TryGetInt(dataDic, "ViewSeasonScore");
            cacheData = new CachedAirbase()
            {
                PlayerId = playerId,
                UserAlias = userAlias,
                SeasonScore = seasonScore
            };

            // 解析复杂结构
            if (dataDic.TryGetValue("ViewFacility", out var facilityDataRaw))
            {
                if (facilityDataRaw is Dictionary<string, object> facilityListRaw)
                {
                    var facilityList = new Dictionary<int, AirbaseFacilityData>();
                    foreach (var (key, value) in facilityListRaw)
                    {
                        if (int.TryParse(key, out int facilityId))
                        {
                            AirbaseFacilityData facilityData =
                                new AirbaseFacilityData(facilityId,
                                    value as Dictionary<string, object>);
                            facilityList[facilityId] = facilityData;
                        }
                    }

                    cacheData.Facility = facilityList;
                }
            }

            if (dataDic.TryGetValue("ViewBuff", out var buffDataRaw))
            {
                if (buffDataRaw is Dictionary<string, object> buffListRaw)
                {
                    var buffList = new Dictionary<int, float>();
                    foreach (var (key, value) in buffListRaw)
                    {
                        if (int.TryParse(key, out int buffId))
                        {
                            // float.Parse uses the current culture, so the accepted decimal
                            // separator depends on it.
                            buffList[buffId] = float.Parse(value.ToString());
                        }
                    }

                    cacheData.Buff = buffList;
                }
            }

            if (dataDic.TryGetValue("ViewAttackPlanes", out var attackRaw))
            {
                if (attackRaw is List<object> list)
                {
                    // Plane entries are kept as their ToString text.
                    cacheData.AttackPlanes = list.ConvertAll(o => o.ToString());
                }
            }

            if (dataDic.TryGetValue("ViewDefensePlanes", out var defenseRaw))
            {
                if (defenseRaw is List<object> list)
                {
                    cacheData.DefensePlanes = list.ConvertAll(o => o.ToString());
                }
            }

            _cachedAirbases[playerId] = cacheData;
        }

        private static CachedAirbase GetCachedAirbase(int playerId)
        {
            return _cachedAirbases.GetValueOrDefault(playerId);
        }

        #endregion

        #region 逻辑

        public static CachedAirbase OtherAirbaseData { get; private set; }
        /// <summary>
        /// True when the airbase level flags an enemy view, or when a view state is set to anything
        /// but Myself. Once ExitAirbase clears the state, only the first condition can make it
        /// true.
        /// </summary>
        public static bool IsViewOtherAirbase => Level2_Airbase.IsViewEnemyAirbase ||
                                                 (ViewState.HasValue &&
                                                  ViewState != AirbaseViewState.Myself);
        public static AirbaseViewState? ViewState { get; private set; }

        /// <summary>
        /// The data and state are stored before the level load so the loaded scene can read them.
        /// </summary>
        public static void EnterAirbase(CachedAirbase airbase, AirbaseViewState viewState =
            AirbaseViewState.Other)
        {
            OtherAirbaseData = airbase;
            ViewState = viewState;
            Utils.LoadLevel("Level2_Airbase");
        }

        /// <summary>
        /// OtherAirbaseData keeps its last value.
        /// </summary>
        public static void ExitAirbase()
        {
            ViewState = null;
        }

        #endregion

        #region 设施信息
        
        /// <summary>
        /// Hp always comes first, and the other entries follow in this order by type. For example,
        /// a 炮塔 gets Hp and CenterShield, plus AttackPower when IsAttackFacility holds for it.
        /// </summary>
        private static List<FacilityDisplayAttr> GetFacilityDisplayAttrs(
            AirbaseFacilityType facilityType)
        {
            var attrList = new List<FacilityDisplayAttr>
            {
                FacilityDisplayAttr.Hp
            };

            if (facilityType == AirbaseFacilityType.炮塔)
            {
                attrList.Add(FacilityDisplayAttr.CenterShield);
            }

            if (facilityType.IsAttackFacility())
            {
                attrList.Add(FacilityDisplayAttr.AttackPower);
            }

            if (facilityType == AirbaseFacilityType.战术指挥中心)
            {
                attrList.Add(FacilityDisplayAttr.ReinforceBuff);
            }

            if (facilityType == AirbaseFacilityType.攻击支援系统)
            {
                attrList.Add(FacilityDisplayAttr.SpeedUpBuff);
            }

            return attrList;
        }

        /// <summary>
        /// Level 0 is looked up with the level-1 config and marked as forecast mode, which keeps
        /// the base values but zeroes every addition. Example: a level-0 facility shows the level-1
        /// Hp with addValue 0, while the same facility at level 1 also shows its buff and
        /// reinforcement Hp.
        /// </summary>
        public static List<FacilityDisplayData> GetFacilityDisplayData(int facilityId,
            int facilityLevel,
            List<AirbaseFacilityData> facilityProfile, Dictionary<int, float> buffProfile)
        {
            var dataList = new List<FacilityDisplayData>();
            var facilityType = AirbaseFacilityTypeUtils.GetFacilityType(facilityId);
            var facilityCfgId = facilityId.GetFacilityCfgId();
            var level = Mathf.Max(facilityLevel, 1);
            var cfg = CfgDataCollection.GetAirbaseFacilityCfgData()
                .GetConfig(facilityCfgId, level);
            var attrList = GetFacilityDisplayAttrs(facilityType);
            bool forecastMode = facilityLevel == 0;

            foreach (var displayAttr in attrList)
            {
                FacilityDisplayData displayData = new FacilityDisplayData();
                displayData.displayAttr = displayAttr;
                GetFacilityDisplayAttrValues(displayAttr, facilityId, facilityType, cfg,
                    facilityProfile,
                    buffProfile, out float baseVal, out float addVal);
                displayData.baseValue = baseVal;
                displayData.addValue = forecastMode ? 0 : addVal;
                dataList.Add(displayData);
            }

            return dataList;
        }

        /// <summary>
        /// A missing config leaves both outputs at 0 for every attribute, including CenterShield,
        /// which does not read the config. The two buff attributes share the config BuffVal.
        /// AttackPower adds the attack supporter's buff only for facilities that
        /// IsImpactByAttackSupporter reports as affected.
        /// </summary>
        private static void GetFacilityDisplayAttrValues(FacilityDisplayAttr displayAttr,
            int facilityId,
            AirbaseFacilityType facilityType,
            AirbaseFacilityConfig facilityConfig,
            List<AirbaseFacilityData> facilityProfile, Dictionary<int, float> buffProfile,
            out float baseVal, out float addVal)
        {
            baseVal = 0;
            addVal = 0;
            if (facilityConfig == null)
            {
                return;
            }

            switch (displayAttr)
            {
                default:
                    break;
                case FacilityDisplayAttr.Hp:
                    baseVal = facilityConfig.Hp;
                    addVal = GetHpAdd(facilityType, facilityProfile, buffProfile);
                    break;
                case FacilityDisplayAttr.CenterShield:
                    baseVal = GetCenterShieldValue(facilityProfile);
                    break;
                case FacilityDisplayAttr.ReinforceBuff:
                case FacilityDisplayAttr.SpeedUpBuff:
                    baseVal = facilityConfig.BuffVal;
                    break;
                case FacilityDisplayAttr.AttackPower:
                    baseVal = facilityConfig.GetAttackPower();
                    
                    float attackSupporterBuff = ExtractAttackSupporterBuff(facilityProfile);
                    float val = AirbaseFacilitySiteMgr.IsImpactByAttackSupporter(facilityId)
                        ? attackSupporterBuff
                        : 0;
                    addVal = GetAttackPowerAdd(facilityType, buffProfile) + val;
                    break;
            }
        }

        /// <summary>
        /// Takes the BuffVal of a built 攻击支援系统 that has a config. With several matches the last one
        /// in the list wins rather than being summed, and no match gives 0.
        /// </summary>
        private static float ExtractAttackSupporterBuff(List<AirbaseFacilityData> facilityProfile)
        {
            float value = 0f;
            if (facilityProfile is { Count: > 0 })
            {
                foreach (var item in facilityProfile)
                {
                    if (item.FacilityType == AirbaseFacilityType.攻击支援系统 && item.IsBuild &&
                        item.Config != null)
                    {
                        value = item.Config.BuffVal;
                    }
                }
            }

            return value;
        }

        /// <summary>
        /// A null dictionary gives 0, and GetValueOrDefault also gives 0 for an id that is not
        /// present.
        /// </summary>
        private static float ExtractBuffValue(int buffId, Dictionary<int, float> buff)
        {
            // 注意：如果设施传的BuffId错误，值也不会有变化
            if (buff == null)
            {
                return 0f;
            }

            var value = buff.GetValueOrDefault(buffId); // 获取buffId的值
            return value;
        }

        /// <summary>
        /// Only 狙击塔 and 艺术装置 read a buff, ids 1004 and 1001; every other type gets 0.
        /// </summary>
        private static float GetAttackPowerAdd(AirbaseFacilityType facilityType,
            Dictionary<int, float> buff)
        {
            float val = 0f;
            switch (facilityType)
            {
                case AirbaseFacilityType.狙击塔:
                    val = ExtractBuffValue(1004, buff);
                    break;
                case AirbaseFacilityType.艺术装置:
                    val = ExtractBuffValue(1001, buff);
                    break;
            }

            return val;
        }

        /// <summary>
        /// Adds the type buff first (1005 for 狙击塔, 1002 for 艺术装置), then the summed 战术指挥中心
        /// reinforcement for every type except that center. Example: a 狙击塔 with buff 1005 = 200 and
        /// one 战术指挥中心 whose level config has BuffVal 50 gets 250.
        /// </summary>
        private static float GetHpAdd(AirbaseFacilityType facilityType,
            List<AirbaseFacilityData> facilityProfile, Dictionary<int, float> buff)
        {
            float val = 0f;
            switch (facilityType)
            {
                case AirbaseFacilityType.狙击塔:
                    val = ExtractBuffValue(1005, buff);
                    break;
                case AirbaseFacilityType.艺术装置:
                    val = ExtractBuffValue(1002, buff);
                    break;
            }

            // 战术指挥中心强化不作用于自身
            if (facilityType != AirbaseFacilityType.战术指挥中心)
            {
                val += GetReinforceAddValue(facilityProfile);
            }

            return val;
        }

        /// <summary>
        /// Sums the BuffVal from the config at each 指挥中心 entry's own level, whatever its build
        /// state; entries with no config add 0.
        /// </summary>
        private static float GetCenterShieldValue(List<AirbaseFacilityData> facilityProfile)
        {
            float value = 0;
            if (facilityProfile is { Count: > 0 })
            {
                foreach (var item in facilityProfile)
                {
                    if (item.FacilityType == AirbaseFacilityType.指挥中心)
                    {
                        var cfg = CfgDataCollection.GetAirbaseFacilityCfgData()
                            .GetConfig(item.CfgId, item.Level);
                        value += cfg?.BuffVal ?? 0;
                    }
                }
            }

            return value;
        }

        /// <summary>
        /// Only 狙击塔 reads an addition, from buff id 1006.
        /// </summary>
        public static float GetAttackRangeAdd(AirbaseFacilityType facilityType,
            Dictionary<int, float> buff)
        {
            float val = 0f;
            if (facilityType == AirbaseFacilityType.狙击塔)
            {
                val = ExtractBuffValue(1006, buff);
            }

            return val;
        }

        /// <summary>
        /// Sums the same way as GetCenterShieldValue, but over 战术指挥中心 entries; two of them with
        /// BuffVal 30 and 40 give 70.
        /// </summary>
        private static float GetReinforceAddValue(List<AirbaseFacilityData> facilityProfile)
        {
            float value = 0;
            if (facilityProfile is { Count: > 0 })
            {
                foreach (var item in facilityProfile)
                {
                    if (item.FacilityType == AirbaseFacilityType.战术指挥中心)
                    {
                        var cfg = CfgDataCollection.GetAirbaseFacilityCfgData()
                            .GetConfig(item.CfgId, item.Level);
                        value += cfg?.BuffVal ?? 0;
                    }
                }
            }

            return value;
        }

        #endregion
    }
}
