namespace Dravinix
{
	//命名规范 AirbaseCmd.proto 中的 _AirbaseFacilityCommonId
	public enum AirbaseFacilityCommonType
	{
		/// <summary>
		/// Facility category ids, mirroring a protocol enum; each maps to AirbaseFacilityType by
		/// category*100+index, e.g. 106 gives CrystalFactory1 = 10601.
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
		/// Cup, Buff and OptionalBuff sit outside the 101 to 126 facility range.
		/// </summary>
		Cup=199,
		Buff = 200,//基地Buff,
		OptionalBuff = 300
	}

	//命名规范 AirbaseCmd.proto 中的 _AirbaseFacilityId
	public enum AirbaseFacilityType
	{
		/// <summary>
		/// Concrete facility ids; numbered slots follow their first value, so CrystalFactory6 =
		/// 10606 and inserting a member mid-run shifts every later one.
		/// </summary>
		None = 0,
		Center = 10101, //主基地
		Repository = 10201, //仓库
		Radar = 10301, //雷达
		AircraftCarrier = 10401, //航母
		DefenseHangar = 10501, //防卫掩体

		CrystalFactory1 = 10601, //晶矿工厂1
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
		/// Declared before RepairStation but numbered 12601; order in the source does not follow
		/// the numeric order.
		/// </summary>
		DronesHive = 12601, //无人机集群中心

		RepairStation = 12401,//修理站
		ReinforceStation = 12501,//增援站


		//ServerOnly
		GoldenCup = 19901,//金杯
		SilverCup = 19902,//银杯
		CopperCup = 19903,//铜杯
		SteelCup = 19904,//钢杯
	}
}
