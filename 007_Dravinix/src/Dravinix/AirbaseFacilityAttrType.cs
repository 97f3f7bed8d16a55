/*
 * Numeric ids for airbase facility attributes; the integer value identifies an attribute, so names
 * can be added but values must not change. Ids 0 to 7 form a small base group, 1025 to 1056 a
 * second hand-commented group, and 1057 to 1139 a consecutive run of further names. Every member
 * has an explicit value, so reordering lines changes nothing. A member added without a value would
 * take the previous value plus one.
 */
namespace Dravinix
{
	//命名规范 AirbaseCmd.proto 中的 _AirbaseFacilityCommonAttrId
	public enum AirbaseFacilityAttrType
	{
		/// <summary>
		/// Because Buff is 0, a default-initialised field or an unset int cast to this enum reads
		/// as Buff.
		/// </summary>
		Buff = 0, //生产buff(废弃)
		/// <summary>
		/// HP (1) and Health (1101) are separate ids, so code comparing against one never matches
		/// the other.
		/// </summary>
		HP = 1, //生命值
		/// <summary>
		/// StorageJS, StorageGC and StorageSY (2 to 4) are distinct from StorageLimitJS,
		/// StorageLimitGC and StorageLimitSY (1132, 1131, 1133), despite the similar names.
		/// </summary>
		StorageJS = 2, //晶矿获取上限
		StorageGC = 3, //钢材获取上限
		StorageSY = 4, //石油获取上限
		MaxDisplay = 5, //雷达显示敌方上限
		MaxEnemyFound = 6, //探测最大敌人数
		AttackCountdown = 7, //攻击CD

		/// <summary>
		/// Nothing is defined between 7 and 1025, so an int such as 100 cast to this type yields an
		/// unnamed value for which Enum.IsDefined returns false.
		/// </summary>
		BuildResProduceSpeed = 1025, // 建造资源生产速度

		SeasonResProduceSpeed = 1026, // 赛季资源生产速度

		AttackRewardBonus = 1027, // 征服资源收益

		Storage = 1028, // 仓库存储空间

		AirbaseTech = 1029, // 基地科技

		AttackProtect = 1030, // 攻击保护时间

		PowerSupport = 1031, // 电力供应

		DeployDefensePlaneCategory = 1032, // 防守飞机类型

		DeployDefensePlaneCount = 1033, // 防守飞机数量

		DeployDefenseWeaponCategory = 1034, // 防守武器类型

		DeployAttackPlaneCategory = 1035, // 攻击飞机类型

		DeployAttackPlaneCount = 1036, // 攻击飞机数量

		DeployAttackWeaponCategory = 1037, // 攻击武器类型

		CannonDamage = 1038, // 机炮伤害

		CannonFireRange = 1039, // 机炮射击范围

		CannonCooldown = 1040, // 机炮冷却时间

		MissileDamage = 1041, // 导弹伤害

		/// <summary>
		/// MissileFireRange (1042) and MissileRange (1111) are different ids, as are MissileTrace
		/// (1043) and MissileTrackingAbility (1112), so data keyed by one is not found under the
		/// other.
		/// </summary>
		MissileFireRange = 1042, // 导弹射击范围

		MissileTrace = 1043, // 导弹追踪能力

		ShieldBuff = 1044, // 护盾buff

		AttackBuff = 1045, // 攻击加成比例

		AntiAttackPlaneBuff = 1046, // 对攻击方飞机buff加成

		AntiDefensePlaneBuff = 1047, // 对防守方飞机buff加成

		AntiAgilityPlaneBuff = 1048, // 对高机动飞机buff加成

		CostPower = 1049, // 耗电量

		ReduceManeuver = 1050, // 攻击减少基地机动能力

		RepairSpeed = 1051, // 修理效率

		ForbidWeapon = 1052, // 封锁军武器

		Reinforcement = 1053, // 增援已损毁不可用设施

		BaseProtect = 1054 ,// 保护设施损毁(被击破)

		/// <summary>
		/// DroneCount and DroneLevel (1055, 1056) close the commented group; the next id, 1057,
		/// starts the uncommented run.
		/// </summary>
		DroneCount = 1055, // 飞行器数量上限
		DroneLevel = 1056, // 飞行器等级

		// Named by the game's files; not listed above.
		AddAfterCountLimit = 1057,
		AddPowerMinusCoinCount = 1058,
		AfterAddCount = 1059,
		AirbaseTechLevel = 1060,
		ArmorReinforcementRatio = 1061,
		AvailableWeapons = 1062,
		BenefitCodeCoin = 1063,
		BenefitEnvelopeRedCoin = 1064,
		BenefitProsperity = 1065,
		BonusToAttack = 1066,
		Bonustodefense = 1067,
		CanGain = 1068,
		CombatAircraftLevel = 1069,
		CombatAircraftNumber = 1070,
		Combatweapontype = 1071,
		ConsumeCoin = 1072,
		ConsumePerMin1 = 1073,
		ConsumePerMin2 = 1074,
		ConsumePower = 1075,
		CubageLimitCoin = 1076,
		DailyDetectCount = 1077,
		DbCodeEffect = 1078,
		DbCodeEffectTotalRate = 1079,
		DbCoinAddAfter = 1080,
		DbCoinTotalRate = 1081,
		DefenseShieldStrength = 1082,
		DeployAircraftLevel = 1083,
		DeployAircraftNumber = 1084,
		DiamondAddDailyCount = 1085,
		DroneReducesstability = 1086,
		EnhanceFireDesc = 1087,
		EnhancedFacilityEffect = 1088,
		EnhancelAddCoin = 1089,
		FacilityDamageAdd = 1090,
		FacilityFireRangeAdd = 1091,
		FacilityMissileSpeedAdd = 1092,
		FacilityOverHotBloodAdd = 1093,
		FirePowerSub = 1094,
		FixedProtectionCoefficient = 1095,
		FortressOrder = 1096,
		GlobalPropertyPlusPower = 1097,
		GunFiringInterval = 1098,
		GunLethality = 1099,
		GunRange = 1100,
		Health = 1101,
		IncreaseSupport = 1102,
		LimitDbCoin = 1103,
		LimitGalCoinForBoost = 1104,
		LimitGalCoinForProsperity = 1105,
		LimitPower = 1106,
		LionLevel = 1107,
		MilitaryUnitLevel = 1108,
		MineFieldDamage = 1109,
		MissileLethality = 1110,
		MissileRange = 1111,
		MissileTrackingAbility = 1112,
		OpenedCoinPerMin = 1113,
		OpenedGalCoinPerMin = 1114,
		PerBelieverCoinLimit = 1115,
		PerBelieverPowerCoin = 1116,
		PowerMinus = 1117,
		PowerSupplyStorage = 1118,
		ProduceBuff = 1119,
		ProduceBuffGC = 1120,
		ProduceBuffJS = 1121,
		ProduceBuffSY = 1122,
		ProduceSpeedAttrGC = 1123,
		ProduceSpeedAttrJS = 1124,
		ProduceStorageLimit = 1125,
		ProtectEffect = 1126,
		ProtectionCoefficient = 1127,
		ReadyReqBuildLastMs = 1128,
		ReduceStability = 1129,
		SteelProduceSpeed = 1130,
		StorageLimitGC = 1131,
		StorageLimitJS = 1132,
		StorageLimitSY = 1133,
		SupportCount = 1134,
		SupportEffect = 1135,
		TechPointProduceSpeed = 1136,
		TotalRateRequire = 1137,
		UpgradeMax = 1138,
		/// <summary>
		/// WeaponFailureProb at 1139 is the highest id; a new member should take an unused explicit
		/// value rather than rely on its position.
		/// </summary>
		WeaponFailureProb = 1139,
	}
}
