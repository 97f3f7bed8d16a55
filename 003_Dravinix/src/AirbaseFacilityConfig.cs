/*
 * Holds the settings of one facility level, read field by field from its config dictionary in the
 * constructor. Besides plain fields, it parses the cost list, the buff options and the buff
 * values, and it flips the sign of BuffVal for a set of buff ids. It builds missile, gun and laser
 * attack attributes only when their keys or facility types are present. The other methods read
 * these fields: storage limits by resource id, attack range and power from whichever attack
 * attributes exist, and plane and weapon limits decoded from the digits of BuffVal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;

namespace Dravinix
{
    /// <summary>
    /// 机场设施配置
    /// </summary>
    public class AirbaseFacilityConfig
    {
        /// <summary>
        /// Each attack attribute stays null unless the constructor finds its trigger: mDmg for
        /// missiles, cDmg for guns, and a laser facility type for lasers.
        /// </summary>
        public AAMissileAttr MissileAttr;
        public AAGunAttr GunAttr;
        public LaserAttr LaserAttr; 
        
        public int Id { get; set; }
        public string Icon { get; set;}
        public int Level { get; set; }
        public int FacilityCategoryId { get; set; }
        public int FacilityModelNumber { get; set; }
        public int LimitCnt { get; set; }
        public int CostPower { get; set; }
        public int BattleScore { get; set; }
        public int BattleCoin { get; set; }
        public int Hp { get; set; }
        public int CenterLevelNeed { get; set; }
        public List<ResCost> UpgradeNeed { get; set; }
        public int UpgradeSecond { get; set; }
        public string ProduceResId { get; set; }
        public float ProduceSpeed { get; set; }
        public Dictionary<string, int> StorageDict { get; set; }
        
        public bool HasProduct =>!string.IsNullOrEmpty(ProduceResId);
        
        /// <summary>
        /// 需求繁荣度
        /// </summary>
        public int RequireProsperity
        {
            get;
            private set;
        }
        
        /// <summary>
        /// 提供繁荣度
        /// </summary>
        public int SupplyProsperity
        {
            get;
            private set;
        }
        
        public int BuffId { get; set; }
        public int WinExp { get; set; }
        public float BuffVal { get; set; }
        public float[] BuffValues { get; set; }
        public List<(int, float)> BuffOptions { get; set; }

        public int DefenseValue
        {
            get;
            private set;
        }

        public int ShootOnce
        {
            get;
            private set;
        }

        public AirbaseFacilityConfig(int id, int level, Dictionary<string, object> dataDic)
        {
            Id = id;
            Level = level;
            Hp = DataUtil.TryGetInt(dataDic, "Hp");
            FacilityCategoryId = DataUtil.TryGetInt(dataDic, "Category");
            StorageDict = new Dictionary<string, int>();
            Icon = DataUtil.TryGetString(dataDic, "Icon");
            CenterLevelNeed = DataUtil.TryGetInt(dataDic, "CenterLevelNeed");
            FacilityModelNumber = DataUtil.TryGetInt(dataDic, "ModelNumber");
            LimitCnt = DataUtil.TryGetInt(dataDic, "LimitCnt");
            CostPower = DataUtil.TryGetInt(dataDic, "CostPower");
            RequireProsperity = DataUtil.TryGetInt(dataDic,"RequireProsperity");
            SupplyProsperity = DataUtil.TryGetInt(dataDic,"SupplyProsperity");
            DefenseValue = DataUtil.TryGetInt(dataDic,"DefenseValue");
            BattleScore = DataUtil.TryGetInt(dataDic, "battleScore", 0);
            BattleCoin = DataUtil.TryGetInt(dataDic, "battleCoin", 0);
            UpgradeNeed = CfgDataUtils.ParseResCostList(DataUtil.TryGetString(dataDic, "UpgradeNeed"));
            UpgradeSecond = DataUtil.TryGetInt(dataDic, "UpgradeSecond");
            ProduceResId = DataUtil.TryGetString(dataDic, "ProduceResId");
            ProduceSpeed = DataUtil.TryGetFloat(dataDic, "ProduceSpeed");
            // All seven storage keys are always added, so GetStorageLimit can index them directly
            // without a lookup miss.
            StorageDict.Add("GC", DataUtil.TryGetInt(dataDic, "Storage_GC"));
            StorageDict.Add("JS", DataUtil.TryGetInt(dataDic, "Storage_JS"));
            StorageDict.Add("SY", DataUtil.TryGetInt(dataDic, "Storage_SY"));
            StorageDict.Add("gold", DataUtil.TryGetInt(dataDic, "Storage_gold"));
            StorageDict.Add("XP", DataUtil.TryGetInt(dataDic, "Storage_XP"));
            StorageDict.Add("LJ", DataUtil.TryGetInt(dataDic, "Storage_LJ"));
            StorageDict.Add("MK", DataUtil.TryGetInt(dataDic, "Storage_MK"));
            BuffId = DataUtil.TryGetInt(dataDic, "BuffId");
            // BuffOptions is a comma-separated list of key_value entries, e.g. "3_0.5,7_2" gives
            // (3, 0.5) and (7, 2). Empty entries are dropped, an unparsable part becomes 0, and
            // each entry must contain '_' or indexing [1] throws.
            BuffOptions = DataUtil.TryGetString(dataDic, "BuffOptions").Split(',').Where(str => !String.IsNullOrEmpty(str)).Select(data =>
            {
                var splitDatas = data.Split('_');
                int.TryParse(splitDatas[0],out var _k);
                // Invariant culture keeps '.' as the decimal separator whatever the device locale
                // is.
                float.TryParse(splitDatas[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var _v);
                return (_k,_v);
            }).ToList();
            WinExp = DataUtil.TryGetInt(dataDic, "winExp");
            if (dataDic.TryGetValue("BuffVal", out var val))
            {
                // BuffVal may be one number or a comma list, e.g. "253" or "0.1,0.2"; every part
                // must parse as an invariant-culture float, or float.Parse throws.
                BuffValues = Convert.ToString(val, CultureInfo.InvariantCulture).Split(',').Select(s => float.Parse(s, CultureInfo.InvariantCulture)).ToArray();
            }
            else
            {
                BuffValues = Array.Empty<float>();
            }

            // BuffVal is the first listed value, or 0 when the key is absent.
            BuffVal = BuffValues.Length == 0 ? 0 : BuffValues[0];
            ShootOnce = DataUtil.TryGetInt(dataDic, "shootOnce");
            
            // BOSS物理增伤BOSS 402 、单BOSS壁垒防御值-5%
            if (BuffId is 1017 or 1018 or 1019 or 1020 or 1021 or 1022 or 1023 or 1024)
            {
                // Only BuffVal is negated; BuffValues keeps the signs from the config.
                BuffVal = -BuffVal;
            }
            
            var facilityType = (AirbaseFacilityType) Id;
            // The missile and gun checks are independent, so a row with both mDmg and cDmg gets
            // both attributes.
            if (dataDic.ContainsKey("mDmg"))
            {
                FillMissileProperty(dataDic,facilityType);
            }
            if (dataDic.ContainsKey("cDmg"))
            {
                FillGunAttr(dataDic);
            }
            // Laser facilities also read the c-prefixed keys, so a laser row with cDmg gets both
            // GunAttr and LaserAttr, and then GetAttackRange and GetAttackPower use GunAttr.
            if (facilityType == AirbaseFacilityType.LaserWeapon ||facilityType == AirbaseFacilityType.LaserWeaponII)
            {
                FillLaserAttr(dataDic);
            }
        }

        public int GetStorageLimit(string resId)
        {
            // GC, JS, SY and gold must match exactly, while XP, LJ and MK match by prefix, e.g.
            // "XP3" uses the XP limit; any other id gets 0.
            if (resId == "GC" || resId == "JS" || resId == "SY" || resId == "gold")
            {
                return StorageDict[resId];
            }
            if (resId.StartsWith("XP"))
            {
                return  StorageDict["XP"];
            }
            if (resId.StartsWith("LJ"))
            {
                return StorageDict["LJ"];
            }
            if (resId.StartsWith("MK"))
            {
                return StorageDict["MK"];
            }
            return 0;
        }
        public void FillMissileProperty(Dictionary<string, object> dataDic,AirbaseFacilityType facilityType)
        {
            MissileAttr = new AAMissileAttr();
            MissileAttr.hp = Hp;
            MissileAttr.damage = dataDic.GetFloat("mDmg");
            MissileAttr.reloadSpd = new []{dataDic.GetFloat("mRldSpd")};
            MissileAttr.traceAbility = dataDic.GetFloat("mTa");
            MissileAttr.traceAngMax = dataDic.GetFloat("mXAn");
            MissileAttr.lockRange = dataDic.GetFloat("mLkRng");
            MissileAttr.speed = dataDic.GetFloat("mFspd");
            //长弓诱导系数15
            if (facilityType == AirbaseFacilityType.LongRangeMissileWeapon )
            {
                MissileAttr.precision = 15;
            }
            else
            {
                MissileAttr.precision = 10;
            }
            MissileAttr.acc = 160;
        }

        public bool IsLongRangeMissile(int id)
        {
            return id == (int)AirbaseFacilityType.LongRangeMissileWeapon;
        }

        public bool IsAntiAirGun(int id)
        {
            return id == (int)AirbaseFacilityType.AntiAirGunWeapon;
        }
        
        public void FillGunAttr(Dictionary<string, object> dataDic)
        {
            GunAttr = new AAGunAttr();
            GunAttr.hp = Hp;
            GunAttr.damage = dataDic.GetFloat("cDmg");
            GunAttr.precision = dataDic.GetFloat("cPci");
            GunAttr.fireRange = dataDic.GetFloat("cFr");
            GunAttr.hotThreshold = dataDic.GetFloat("cHot");
            GunAttr.minInterval = dataDic.GetFloat("cIv");
            // The max interval copies the min, so the gun fires at a fixed interval.
            GunAttr.maxInterval = GunAttr.minInterval;
            GunAttr.speed = dataDic.GetFloat("cSpd");
            GunAttr.frequency = dataDic.GetFloat("cFrq");
        }

        public void FillLaserAttr(Dictionary<string,object> dataDic)
        {
            LaserAttr = new LaserAttr();
            LaserAttr.damage = dataDic.GetFloat("cDmg");
            LaserAttr.precision = dataDic.GetFloat("cPci");
            LaserAttr.fireRange = dataDic.GetFloat("cFr");
            LaserAttr.stayTime = dataDic.GetFloat("cHot");
            LaserAttr.speed = dataDic.GetFloat("cSpd");
            LaserAttr.reloadTime = dataDic.GetFloat("cIv");
        }

        public float GetAttackRange()
        {
            // Checks missile, then gun, then laser, so the first attribute that is set wins; the
            // result is 0 when none is set.
            if(MissileAttr!=null)
            {
                return MissileAttr.lockRange;
            }
            if(GunAttr!=null)
            {
                return GunAttr.fireRange;
            }
            if(LaserAttr!=null)
            {
                return LaserAttr.fireRange;
            }

            return 0;
        }
        public float GetAttackPower()
        {
            // Uses the same missile, gun, laser order as GetAttackRange.
            if(MissileAttr!=null)
            {
                return MissileAttr.damage;
            }
            if(GunAttr!=null)
            {
                return GunAttr.damage;
            }
            if(LaserAttr!=null)
            {
                return LaserAttr.damage;
            }

            return 0;
        }
        public void GetPlaneLimitParam(out PlaneCategory maxPlaneCategory, out int maxPlaneCount, out int maxWeaponId)
        {
            // All three outputs stay 0 for facilities other than carriers and bunkers.
            maxPlaneCategory = 0;
            maxPlaneCount = 0;
            maxWeaponId = 0;
            //技术研究特殊处理 航母舰载机配置 AB 航母舰载机改动后  BUffVal配置为
            //飞机类型-飞机数量-武器等级  战斗机-飞机数量-战斗机武器等级
            var facilityType = (AirbaseFacilityType) Id;
            if (facilityType is AirbaseFacilityType.AircraftCarrier
                or AirbaseFacilityType.DefenseBunker)
            {
                // Truncates BuffVal and splits its digits, e.g. 253 gives category 253 / 100 - 1 =
                // 1, count 25 % 10 = 5 and weapon id 3.
                var value = (int) BuffVal;
                maxPlaneCategory = (PlaneCategory) (value / 100 - 1);
                maxPlaneCount = (value / 10) % 10;
                maxWeaponId = value % 10;
            }
        }

        public int GetConfigPlaneCount()
        {
            //技术研究特殊处理 航母舰载机配置 AB 航母舰载机改动后  BUffVal配置为
            //飞机类型-飞机数量-武器等级  战斗机-飞机数量-战斗机武器等级
            //飞机数量
            
            return (int) BuffVal % 100 / 10;
        }
        
        public int GetWeaponCategory()
        {
            //技术研究特殊处理 航母舰载机配置 AB 航母舰载机改动后  BUffVal配置为
            //飞机类型-飞机数量-武器等级  战斗机-飞机数量-战斗机武器等级
            //武器等级
            return (int) BuffVal % 10;
        }
        
        public int GetConfigPlaneCategory()
        {
            //技术研究特殊处理 航母舰载机配置 AB 航母舰载机改动后  BUffVal配置为
            //飞机类型-飞机数量-武器等级  战斗机-飞机数量-战斗机武器等级
            //0 战斗机 1 轰炸机 2 直升机 3 有人机
            return (int) BuffVal / 100;
        }
    }
}
