/*
 * Two id schemes for airbase facilities: AirbaseFacilityCommonType names a kind of facility and
 * AirbaseFacilityType names a concrete facility. In the commented members the concrete id is the
 * kind id times 100 plus a one-based index, so CrystalFactory 106 maps to CrystalFactory1 10601
 * through CrystalFactory6 10606, and Center 101 maps to 10101. Many members are aliases that reuse
 * another member's value, often under a Chinese name. When several names share a value,
 * Enum.ToString and Enum.GetName may return any of them, so code should compare values rather than
 * names.
 */
namespace Dravinix
{
	//命名规范 AirbaseCmd.proto 中的 _AirbaseFacilityCommonId
	public enum AirbaseFacilityCommonType
	{
		/// <summary>
		/// None is 0, the default of this enum, so an uninitialised value reads as no facility
		/// kind.
		/// </summary>
		None = 0,
		Center = 101, //主基地
		Repository = 102, //仓库
		Radar = 103, //雷达
		AircraftCarrier = 104, //航母
		DefenseHangar = 105, //防卫掩体

		CrystalFactory = 106, //晶矿工厂
		SteelFactory = 107, //合成材料厂
		OilFactory = 108, //石油厂
		GoldenFactory = 109, //至臻晶矿厂
		ChipFactory = 110, //芯片厂
		PartsFactory = 111, //军用零件厂
		ModulesFactory = 112, //原型机模块厂
		PowerStation = 113, //能量塔

		AntiAirGun = 114, //高射炮(防空炮)
		AntiAirMissile = 115, //导弹塔(防空导弹)
		Shield = 116, //防卫罩
		AttackSupporter = 117, //攻击支援机甲

		LongRangeMissile = 118, //远程支援导弹
		Laser = 119, //次级支援激光
		SuperCannon = 120, //超级炮
		GuardGun = 121, //卫士供炮
		ElectroGun = 122, //电磁炮
		CloudBomb = 123, //云炸弹

		RepairStation = 124,//修理站
		ReinforceStation = 125,//增援站
		DronesHive = 126,//无人机集群中心

		/// <summary>
		/// Cup 199 pairs with the cup ids 19901 to 19904 in AirbaseFacilityType under the times-100
		/// pattern; Buff 200 and OptionalBuff 300 have no concrete counterparts here.
		/// </summary>
		Cup=199,
		Buff = 200,//基地Buff,
		OptionalBuff = 300,
		// Named by the game's files; not listed above.
		AccConcurrent = 301,
		/// <summary>
		/// From here values are explicit and out of order, spread over the 300s and 400s and mixed
		/// with aliases, so a member's place in the list says nothing about its number.
		/// </summary>
		TypeOffenseScopeAttack = 384,
		AccGachaCoinPer1 = 303,
		TypeLockedFailure = 376,
		/// <summary>
		/// 近防炮 is an alias of GuardGun, 121, not a new kind; the same holds for every member
		/// assigned another member's name rather than a number.
		/// </summary>
		近防炮 = GuardGun,
		GachaConsum2 = 338,
		AccGalCoinPer2 = 307,
		AccGalCoinPer3 = 308,
		加固装置 = 398,
		AirbaseCup = 310,
		AirbaseResBuff = 311,
		AntiAirRadar = 312,
		Ironworks = 346,
		AntiShipRadar = 314,
		AntiVehicleGun = 315,
		Anti_airGun = AntiAirGun,
		TypeDefenseBattleGun = 368,
		AccGalCoinPer0 = 305,
		/// <summary>
		/// Center 101 also answers to CenterCommandRoom and 指挥中心, whereas Commandcenter is a
		/// separate kind with value 320.
		/// </summary>
		CenterCommandRoom = Center,
		研究中心 = 410,
		伤害强化器 = 396,
		Defence1 = 321,
		Defence2 = 322,
		Defence3 = 323,
		ElBase_spar = 329,
		Defence5 = 325,
		ElBase_gold = 326,
		Tank = 362,
		ElBase_parts = 328,
		Mixing = 350,
		TypeFrontHero = 374,
		EnhanceBase = 331,
		EnhanceFire = 332,
		金币工厂 = 418,
		EnhancePower = 333,
		FunctionRoom1 = 335,
		GachaConsum0 = 336,
		GachaConsum1 = 337,
		AccGalCoinPer1 = 306,
		GachaEnvelope = 339,
		GashaPro = 340,
		Hangar = 341,
		Hunter = 342,
		IncreaseCodeEffect = 343,
		IncreaseDbCodeEffect = 344,
		IncreaseSupport = 345,
		/// <summary>
		/// AntiAircraftGun 313 is distinct from AntiAirGun 114 and its aliases Anti_airGun and 防空炮.
		/// </summary>
		AntiAircraftGun = 313,
		MeritBand = 347,
		Mineral = 348,
		晶石矿 = CrystalFactory,
		PowerProduce = 354,
		Optional = 351,
		Organize = 352,
		Patriot = 353,
		TypeOffenseEngineering = 380,
		TypeOffenseSwing = 385,
		TypeExile = 372,
		Season = 356,
		Storage = 357,
		StorageDbCoin = 358,
		EnhanceProtect = 334,
		StorageGalCoin = 360,
		SupportFacility = 361,
		ElBase_oil = 327,
		TechNode = 363,
		TotalRateEffect = 364,
		远程导弹 = LongRangeMissile,
		Towerb = 366,
		TypeArrestRopeSkill = 367,
		StorageDiamond = 359,
		UtilityClub = 390,
		TypeDefenseLightning = 370,
		TypeDefenseTurret = 371,
		Rotary = 355,
		TypeOffenseDirectionalScatter = 379,
		防空导弹 = AntiAirMissile,
		WallRoom1 = 391,
		AirbaseBuff = 309,
		TypeNone = 377,
		TypeOffenseDirectional = 378,
		TypeFixedWing = 373,
		Defence4 = 324,
		TypeOffenseLaser = 381,
		TypeOffenseMeteoritesAoe = 382,
		TypeOffensePersonalized = 383,
		设施建造 = 415,
		/// <summary>
		/// Powerstation, 发电站 and PowerStation share 113, but PowerProduce 354 is a different kind.
		/// </summary>
		Powerstation = PowerStation,
		TypeOffenseTauntAoe = 386,
		TypeOther = 387,
		TypeSupplementary = 388,
		TypeUnion = 389,
		elBase_chip = 393,
		TypeGuide = 375,
		奖杯 = Cup,
		Missilestation = 349,
		云爆弹 = CloudBomb,
		仓库 = Repository,
		Commandcenter = 320,
		加农炮 = 397,
		AccGachaCoinPer2 = 304,
		联邦部队 = 411,
		发电站 = PowerStation,
		Warehouse = 392,
		工程学院 = 402,
		护盾发生器 = Shield,
		Charger = 319,
		无人机蜂巢 = DronesHive,
		Base = 316,
		油井 = OilFactory,
		激光 = Laser,
		指挥中心 = Center,
		电磁炮 = ElectroGun,
		Cannon = 317,
		自动维修站 = RepairStation,
		航母 = AircraftCarrier,
		芯片工厂 = ChipFactory,
		AccGachaCoinPer0 = 302,
		原型工厂 = ModulesFactory,
		Towera = 365,
		防空炮 = AntiAirGun,
		钢材厂 = SteelFactory,
		防御机库 = DefenseHangar,
		Enhance = 330,
		TypeDefenseFlame = 369,
		零件工厂 = PartsFactory,
		/// <summary>
		/// 雷达 takes Radar's value 103; a member appended after it without a value would become 104
		/// and collide with AircraftCarrier.
		/// </summary>
		雷达 = Radar,
	}

	//命名规范 AirbaseCmd.proto 中的 _AirbaseFacilityId
	public enum AirbaseFacilityType
	{
		None = 0,
		Center = 10101, //主基地
		Repository = 10201, //仓库
		Radar = 10301, //雷达
		AircraftCarrier = 10401, //航母
		DefenseHangar = 10501, //防卫掩体

		CrystalFactory1 = 10601, //晶矿工厂1
		/// <summary>
		/// Unnumbered members count up from the previous one, so CrystalFactory2 is 10602 and
		/// CrystalFactory6 is 10606; inserting a line inside such a run shifts every later index.
		/// </summary>
		CrystalFactory2,
		CrystalFactory3,
		CrystalFactory4,
		CrystalFactory5,
		CrystalFactory6,

		SteelFactory1 = 10701, //合成材料厂1
		SteelFactory2,
		SteelFactory3,
		SteelFactory4,
		SteelFactory5,
		SteelFactory6,

		OilFactory1 = 10801, //石油厂1
		OilFactory2,
		OilFactory3,
		OilFactory4,
		OilFactory5,
		OilFactory6,

		GoldenFactory1 = 10901, //至臻晶矿厂1
		GoldenFactory2,

		ChipFactory1 = 11001, //芯片厂1
		ChipFactory2,

		PartsFactory1 = 11101, //军用零件厂1
		PartsFactory2,

		ModulesFactory1 = 11201, //原型机模块厂
		ModulesFactory2,

		PowerStation = 11301, //能量塔

		AntiAirGun = 11401, //高射炮(防空炮)
		AntiAirMissile = 11501, //导弹塔(防空导弹)
		Shield = 11601, //防卫罩
		AttackSupporter = 11701, //攻击支援机甲
		LongRangeMissile = 11801, //远程支援导弹
		Laser = 11901, //次级支援激光
		SuperCannon = 12001, //超级炮
		GuardGun = 12101, //卫士供炮
		ElectroGun = 12201, //电磁炮
		CloudBomb = 12301, //云炸弹
		/// <summary>
		/// DronesHive 12601 sits before RepairStation 12401 and ReinforceStation 12501, so numeric
		/// order differs from line order here.
		/// </summary>
		DronesHive = 12601, //无人机集群中心

		RepairStation = 12401,//修理站
		ReinforceStation = 12501,//增援站


		//ServerOnly
		GoldenCup = 19901,//金杯
		SilverCup = 19902,//银杯
		CopperCup = 19903,//铜杯
		SteelCup = 19904,//钢杯
		// Named by the game's files; not listed above.
		AA_AAA = 19905,
		AA_MISSILE = 19906,
		/// <summary>
		/// AirbaseAttackConfig is only another name for AircraftCarrier 10401. Likewise,
		/// AirbaseCenter, C_Center, HQ, Core, Command and the other names set to Center all equal
		/// 10101.
		/// </summary>
		AirbaseAttackConfig = AircraftCarrier,
		AirbaseCenter = Center,
		AirbaseDefenseAircraftHangar = 19909,
		AirbaseDefenseConfig = DefenseHangar,
		AirbasePowerSupply = 19911,
		AirbaseResProtect = 19912,
		Airbase_TreasureHouse = 19913,
		Ammunition = 19914,
		AntiAirArtillery = 19915,
		AntiAirGunWeapon = 19916,
		AntiAirMissileTracker = 19917,
		Barrack = 19918,
		C_Center = Center,
		CannonLv1 = 19920,
		CannonLv2 = 19921,
		CannonLv3 = 19922,
		CannonLv4 = 19923,
		Carrier = AircraftCarrier,
		CenterCommand = Center,
		CloudBombLv1 = 19926,
		CommTower = 19927,
		Command = Center,
		CommandCenter = Center,
		CommandPostDefence = 19930,
		Commander = Center,
		Core = Center,
		CrashCenter = 19933,
		Cup = 19934,
		Cup1 = 19935,
		Cup2 = 19936,
		Cup3 = 19937,
		Cup4 = 19938,
		DamageIncreaseFacility = 19939,
		DefenseBunker = DefenseHangar,
		DroneLv1 = 19941,
		Factory = 19942,
		FilterCenter = 19943,
		GHostHouse = 19944,
		HQ = Center,
		HangarDefense = DefenseHangar,
		Laboratory = 19947,
		LaserLv1 = 19948,
		LaserWeapon = 19949,
		LaserWeaponII = 19950,
		Logistics = 19951,
		LongRangeMissileWeapon = 19952,
		MainFacility = Center,
		MissileLv1 = 19954,
		MissileLv2 = 19955,
		MissileWeapon = 19956,
		OilDepot = 19957,
		PowerProduce = 19958,
		PowerStationBasic = 19959,
		ShieldLv1 = 19960,
		Ship = 19961,
		UtilityCoinGachaPar = 19962,
		UtilityCubageGachaPar = 19963,
		aircraft = 19964,
		artillery = 19965,
		center = Center,
		control = 19966,
		crystalFactory = 19967,
		defenseBase = 19968,
		engeerig = 19969,
		meteorite = 19970,
		planeCount = 19971,
		power = 19972,
		powerPlant = 19973,
		warehouse = 19974,
		战术指挥中心 = 19975,
		指挥中心 = Center,
		攻击支援系统 = 19977,
		炮塔 = 19978,
		狙击塔 = 19979,
		航母 = AircraftCarrier,
		艺术装置 = 19981,
		防御机库 = DefenseHangar,
	}
}
