/*
 * Builds lookup tables for airbase facilities from a JSON object keyed by facility id, whose
 * values map level numbers to per-level settings. Load wraps each level in an
 * AirbaseFacilityConfig stored under an "id_level" key. In the same pass it records each
 * facility's highest level, its build limit and its category sets, and for aircraft carriers and
 * defense bunkers the lowest level that covers each plane category. The query methods read only
 * these tables, so they return their fallback values until Load has run.
 */
using System.Collections.Generic;
using Dravinix.MiniJSON;

namespace Dravinix
{
    /// <summary>
    /// 机场设施配置数据
    /// </summary>
    public class AirbaseFacilityCfgData : TextCfgData
    {
        /// <summary>
        /// 已创建的所有机场设施配置
        /// </summary>
        private readonly Dictionary<string, AirbaseFacilityConfig> _dataDic = new Dictionary<string, AirbaseFacilityConfig>();
        
        /// <summary>
        /// 机场设施允许等级字典
        /// (从设施等级表内可以提取出来) <文件中资源Id,max>
        /// </summary>
        private Dictionary<int, int> _maxLevel = new Dictionary<int, int>();
        
        /// <summary>
        /// 机场设施建筑数量限制字典 <设施Id,最大建造数量>
        /// </summary>
        private readonly Dictionary<int, int> _limitCntDic = new Dictionary<int, int>();
        /// <summary>
        /// 航母需求级别
        /// </summary>
        public readonly Dictionary<PlaneCategory, int> AircraftCarrierLevelNeed = new Dictionary<PlaneCategory, int>();
        /// <summary>
        /// 专属防御工事仓库需求级别
        /// </summary>
        public readonly Dictionary<PlaneCategory,int> DefenseHangarLevelNeed = new Dictionary<PlaneCategory, int>();
        /// <summary>
        /// 防御设施类型Id列表
        /// </summary>
        private readonly HashSet<int> _defenseFacilityIdList = new HashSet<int>();
        /// <summary>
        /// 基础设施类型Id列表
        /// </summary>
        private readonly HashSet<int> _basicFacilityIdList = new HashSet<int>();
        /// <summary>
        /// 常驻设施类型Id列表
        /// </summary>
        private readonly HashSet<int> _permanentFacilityIdList = new HashSet<int>();
        /// <summary>
        /// 赛季设施类型Id列表
        /// </summary>
        private readonly HashSet<int> _seasonFacilityIdList = new HashSet<int>();
        /// <summary>
        /// 防御设施类型Id列表
        /// </summary>
        public HashSet<int> DefenseFacilityIdList
        {
            // Returns the live set, which Load clears and refills, so a holder of it sees every
            // reload.
            get { return _defenseFacilityIdList; }
        }
        /// <summary>
        /// 基础设施类型Id列表
        /// </summary>
        public HashSet<int> BasicFacilityIdList{
            get { return _basicFacilityIdList; }
        } 
        public override string ConfigFileName
        {
            get { return "airbaseFacility"; }
        }
        
        protected override void Load(string data)
        {
            // These tables are emptied so that a second Load does not keep entries from the first.
            _dataDic.Clear();
            _limitCntDic.Clear();
            _defenseFacilityIdList.Clear();
            _basicFacilityIdList.Clear();
            _permanentFacilityIdList.Clear();
            _seasonFacilityIdList.Clear();
            AircraftCarrierLevelNeed.Clear();
            DefenseHangarLevelNeed.Clear();
            // The top level must be an object keyed by facility id; int.Parse on a non-numeric key
            // or the casts below on non-object values throw.
            var dataDic = Json.Deserialize<Dictionary<string, object>>(data);
            foreach (var facilityPair in dataDic) //facility Id
            {
                var facilityId = int.Parse(facilityPair.Key);
                var facilityLevels = (Dictionary<string, object>) facilityPair.Value;
                // Tracks the highest level key seen for this facility, e.g. levels 1, 2 and 5 give
                // 5; it stays 0 if the facility has no levels.
                var maxLevel = 0;
                foreach (var levelPair in facilityLevels) //level Id
                {
                    var facilityLevel = int.Parse(levelPair.Key);
                    var confObj = (Dictionary<string, object>) levelPair.Value;
                    // The key format matches GetConfig, e.g. facility 7 level 3 becomes "7_3";
                    // level keys such as "3" and "03" give the same key, and the later one wins.
                    var key = $"{facilityId}_{facilityLevel}";
                    var facilityConfig = new AirbaseFacilityConfig(facilityId, facilityLevel, confObj);
                    _dataDic[key] = facilityConfig;
                    //计算设施允许等级  <设施Id,max>
                    if (facilityLevel > maxLevel)
                    {
                        maxLevel = facilityLevel;
                    }
                    //建造数量限制
                    if (!_limitCntDic.ContainsKey(facilityId))
                    {
                        // Only the first level read for a facility sets its build limit; LimitCnt
                        // on later levels is ignored.
                        _limitCntDic.Add(facilityId, DataUtil.TryGetInt(confObj, "LimitCnt"));
                    }
                   //记录Id
                   RecordIds(facilityId, facilityConfig.FacilityCategoryId);
                   //防御工事模块,航母中最低要求等级
                    var facilityType = (AirbaseFacilityType)  facilityId;
                    switch (facilityType)
                    {
                        case AirbaseFacilityType.AircraftCarrier:
                            // BuffVal is truncated to an int and its hundreds part gives the plane
                            // category, e.g. 253 / 100 - 1 = category 1, the same decoding as
                            // GetPlaneLimitParam.
                            var planeCategory = (PlaneCategory) ((int) facilityConfig.BuffVal / 100 - 1);
                            AircraftCarrierLevelNeed.TryGetValue(planeCategory, out var aicLevel);
                            // TryGetValue leaves 0 for an unseen category, so 0 means unset. The
                            // table keeps the lowest level that maps to each category, e.g. levels
                            // 4 then 2 for one category leave 2.
                            if (aicLevel == 0 || facilityConfig.Level < aicLevel)
                            {
                                AircraftCarrierLevelNeed[planeCategory] = facilityConfig.Level;
                            }
                            break;
                        case AirbaseFacilityType.DefenseBunker:
                            // Decoded the same way as the carrier case, keeping the lowest bunker
                            // level for each plane category.
                            PlaneCategory defenseCategory = (PlaneCategory) ((int) facilityConfig.BuffVal / 100 - 1);
                            DefenseHangarLevelNeed.TryGetValue(defenseCategory, out var defLevel);
                            if (defLevel == 0 || facilityConfig.Level < defLevel)
                            {
                                DefenseHangarLevelNeed[defenseCategory] = facilityConfig.Level;
                            }
                            break;
                    }
                }
                // Written after all levels are read, so GetMaxLevel sees this facility's highest
                // level key.
                _maxLevel[facilityId] = maxLevel;
            }
        }
        

        /// <summary>
        /// Adds the facility id to each set that its category code qualifies for, so one code lands
        /// in two sets, e.g. code 3 is both basic and season; codes outside 1 to 4 land in none.
        /// </summary>
        private void RecordIds(int id, int category)
        {
            if (IsDefenseByCategory(category))
                _defenseFacilityIdList.Add(id);
            if (IsBasicByCategory(category))
                _basicFacilityIdList.Add(id);
            if (IsPermanentByCategory(category))
                _permanentFacilityIdList.Add(id);
            if (IsSeasonByCategory(category))
                _seasonFacilityIdList.Add(id);
        }

        /// <summary>
        /// Codes 2 and 4 count as defense, 1 and 3 as basic, 1 and 2 as permanent, and 3 and 4 as
        /// season, so each code from 1 to 4 is one of defense or basic and one of permanent or
        /// season.
        /// </summary>
        private bool IsDefenseByCategory(int category)
        {
            return category == 2 || category == 4;
        }

        private bool IsBasicByCategory(int category)
        {
            return category == 1 || category == 3;
        }

        private bool IsPermanentByCategory(int category)
        {
            return category == 1 || category == 2;
        }

        private bool IsSeasonByCategory(int category)
        {
            return category == 3 || category == 4;
        }

        //Id一个int对应一个类型
        //是否防御设施
        public bool IsDefenseFacility(int facilityCfgId)
        {
            // An id is in a set if any of its levels had a qualifying category, so these checks go
            // by facility id and not by level.
            return _defenseFacilityIdList.Contains(facilityCfgId);
        }

        public bool IsBasicFacility(int facilityCfgId)
        {
            return _basicFacilityIdList.Contains(facilityCfgId);
        }

        public bool IsPermanentFacility(int facilityCfgId)
        {
            return _permanentFacilityIdList.Contains(facilityCfgId);
        }

        public bool IsSeasonFacility(int facilityCfgId)
        {
            return _seasonFacilityIdList.Contains(facilityCfgId);
        }


        #region API
        
        //NOTE:机场中心一个level对应一个设施
        public AirbaseFacilityConfig GetCenterConfig(int level)
        {
            return GetConfig(AirbaseFacilityType.Center, level);
        }

        public AirbaseFacilityConfig GetConfig(AirbaseFacilityType type, int level)
        {
            return GetConfig((int)type, level);
        }

        public AirbaseFacilityConfig GetConfig(int cfgId, int level)
        {
            // Returns null when the id and level pair was not loaded, including level 0 or any
            // level above GetMaxLevel for that id.
            _dataDic.TryGetValue($"{cfgId}_{level}", out var config);
            return config;
        }

        public int GetLimitCount(int cfgId)
        {
            // Facilities missing from the table default to a limit of 1, while a stored 0 is
            // returned as 0.
            if (!_limitCntDic.TryGetValue(cfgId, out var count))
            {
                return 1;
            }
            return  count;
        }
        
        /// <summary>
        /// 获取基础设施的同类型数量
        /// </summary>
        /// <param name="cfgId">基础设施Id</param>
        /// <returns></returns>
        public int GetBasicFacilityCommonTypeCount(int cfgId)
        {
            // Counts the ids in the basic set whose common type id equals that of cfgId, so a
            // basic cfgId counts itself; e.g. if three basic ids share its common type, the result
            // is 3.
            var seriesId = AirbaseFacilityTypeUtils.GetCommonTypeId(cfgId);
            var count = 0;
            foreach (var id in _basicFacilityIdList)
            {
                var otherSeriesId = AirbaseFacilityTypeUtils.GetCommonTypeId(id);
                if (seriesId == otherSeriesId)
                {
                    count++;
                }
            }

            return count;
        }

        public int GetMaxLevel(int id)
        {
            if (!_maxLevel.TryGetValue(id, out var max))
            {
                // An unknown facility gets int.MaxValue, so comparing a level against it never
                // hits a cap of 0.
                return int.MaxValue;
            }
            return max;
        }

        public int GetPlaneCntNeedLevel(int cnt,AirbaseFacilityType facilityType)
        {
            var level = 1;
            // Scans configs of the given type in the dictionary's enumeration order and returns
            // the level of the first one whose decoded plane count is at least cnt, or 1 if none
            // is. For types other than carrier or bunker the decoded count is 0, so only a cnt of
            // 0 or less can match.
            foreach (var dataItem in _dataDic)
            {
                var data = dataItem.Value;
                if(data.Id !=(int) facilityType)
                    continue;
                data.GetPlaneLimitParam(out _,out var maxPlaneCount,out var _);
                if (cnt <= maxPlaneCount)
                {
                    level = data.Level;
                    break;
                }
            }

            return level;
        }

        public int GetWeaponIdNeedLevel(int weaponLevel,AirbaseFacilityType facilityType)
        {
            var level = 1;
            // Works like GetPlaneCntNeedLevel but tests weaponLevel against the units digit of
            // BuffVal, e.g. BuffVal 253 covers weapon levels up to 3.
            foreach (var dataItem in _dataDic)
            {
                var data = dataItem.Value;
                if(data.Id !=(int) facilityType)
                    continue;
                data.GetPlaneLimitParam(out _,out var _,out var maxWeaponId);
                if (weaponLevel <= maxWeaponId)
                {
                    level = data.Level;
                    break;
                }
            }

            return level;
        }

        /// <summary>
        /// 获取防御工事(炮塔,导弹) buff 属性Id
        /// </summary>
        /// <param name="facilityType"></param>
        /// <param name="attrType"></param>
        /// <returns></returns>
        public int GetBuffId(AirbaseFacilityType facilityType, AirbaseFacilityAttrType attrType)
        {
            // Only anti-air guns and missile weapons map attributes to buff ids; any other type,
            // or an attribute not listed under them, falls through to 0.
            switch (facilityType)
            {
                case AirbaseFacilityType.AntiAirGunWeapon:
                {
                    switch (attrType)
                    {
                        case AirbaseFacilityAttrType.FacilityOverHotBloodAdd:
                        {
                            return (int) AirbaseFacilityBuffId.AntiAirGunOverHotBloodAdd;
                        }
                        case AirbaseFacilityAttrType.FacilityDamageAdd:
                        {
                            return (int) AirbaseFacilityBuffId.AntiAirGunAttrDamageAdd;
                        }
                        case AirbaseFacilityAttrType.FacilityFireRangeAdd:
                        {
                            return (int) AirbaseFacilityBuffId.AntiAirGunFireRangeAdd;
                        }
                    }
                    break;
                }
                case AirbaseFacilityType.MissileWeapon:
                {
                    switch (attrType)
                    {
                        case AirbaseFacilityAttrType.FacilityMissileSpeedAdd:
                        {
                            return (int) AirbaseFacilityBuffId.MissileWeaponMissileSpeedAdd;
                        }
                        case AirbaseFacilityAttrType.FacilityDamageAdd:
                        {
                            return (int) AirbaseFacilityBuffId.MissileWeaponAttrDamageAdd;
                        }
                        case AirbaseFacilityAttrType.FacilityFireRangeAdd:
                        {
                            return (int) AirbaseFacilityBuffId.MissileWeaponFireRangeAdd;
                        }
                    }
                    break;
                }
            }
            return 0;
        }

        public List<AirbaseFacilityConfig> GetAllFacilityConfigsSupplyProsperity()
        {
            List<AirbaseFacilityConfig> list = new List<AirbaseFacilityConfig>();
            // Only the level 1 config of each enum value is checked, so a facility that supplies
            // prosperity only at higher levels is left out.
            var allTypes = System.Enum.GetValues(typeof(AirbaseFacilityType));
            foreach (AirbaseFacilityType type in allTypes)
            {
                var config = GetConfig(type, 1);
                // For a missing config the lifted comparison of null with 0 is false, so this one
                // test also skips null.
                if(config?.SupplyProsperity > 0)
                    list.Add(config);
            }

            return list;
        }
        #endregion
    }
}
