namespace Dravinix
{
	public enum EquipmentNature
	{
		/// <summary>
		/// Spelling "Commom" is the member name used elsewhere; the value 0 is what matters for
		/// stored data.
		/// </summary>
		Commom = 0,		// common	通用
		Agility = 1, //Agility	机动
		Attack = 2,			// Attack	攻击
		Defense = 3,		// Defense	防御
		Blance = 4,		// Blance	平衡
		// Named by the game's files; not listed above.
		Agile = 5,
		All = 6,
		Damage = 7,
		Defence = 8,
		None = 9,
		Protected = 10,
	}


	/// <summary>
	/// Rarity starts at 1; None is implicitly 4, after Epic.
	/// </summary>
	public enum EquipmentRarity
	{
		Common = 1,			// Common	通用
		Rare = 2,			// Rare	稀有
		Epic = 3,			// Epic	史诗
		None,
		// Named by the game's files; not listed above.
		Leader = 5,
		Mythitem = 6,
		Secret = 7,
		Uncommon = 8,
	}

	/// <summary>
	/// Lowercase members with implicit values 0 to 4; none is last, so inserting a type before it
	/// renumbers none.
	/// </summary>
	public enum EquipmentType
	{
		armor,				// 装甲
		engine,				// 引擎
		crane,				// 起重机
		radar,				// 雷达
		none,
		// Named by the game's files; not listed above.
		AMS = 5,
		APU = 6,
		Airfoil = 7,
		Armor = armor,
		AuxiliaryEngine = 8,
		Brain = 10,
		Cabin = 11,
		Cockpit = 12,
		Combat = 13,
		Crane = crane,
		DecorationEquip = 14,
		Engine = engine,
		Engine3 = 15,
		FuelTank = 16,
		Fuselage = 17,
		General = 18,
		Implant = 20,
		Machine = 21,
		MachineControl = 22,
		Navi = 23,
		None = none,
		Pod = 24,
		PowerEngine = 25,
		Radar = radar,
		Reconnaissance = 26,
		Tail = 30,
		W = 31,
		Weapon = 32,
		Wing = 33,
	}

	/// <summary>
	/// Implicit 0-based values; NULL ends the list, so additions before it change its value.
	/// </summary>
	public enum EquipmentEffect
	{
		Armor,	// 装甲
		CDmgRdc,	// 炮弹伤害减免
		MDmgRdc,	// 导弹伤害减免
		Energy,	// 能量
		Speed,	// 速度
		Agility,	// 机动
		eMLockRngRdc,	// 导弹反追锁距离减少
		eMTraceAbilityRdc,	// 导弹反追锁能力减少
		CritProb,	// 暴击率
		DodgeMotionSpd,	// 闪避机动速度
		MDmg,	// 导弹伤害
		CDmg,	// 炮弹伤害
		NULL,	// 无效
		// Named by the game's files; not listed above.
		BombAttack = 13,
		Empty = 14,
		None = 15,
		Sp16Loss = 16,
		SpBulletKill = 17,
		SpCorrectionScore = 18,
		SpDurationAdd = 19,
		SpMax = 20,
		SpMax2 = 21,
		SpStructure = 22,
		Structure = 23,
		SubBombAttack = 24,
	}

	/// <summary>
	/// A facility stat as a base value plus an added bonus for display.
	/// </summary>
	public struct FacilityDisplayData
	{
		public FacilityDisplayAttr displayAttr;
		public float baseValue;
		public float addValue;
	}

	public enum FacilityDisplayAttr
	{
		Armor,
		Shield,
		AttackPower, // 攻击力
		ShieldPower, // 防御力
		DamageEnhance, // 伤害增益
		// Named by the game's files; not listed above.
		CenterShield = 5,
		Hp = 6,
		ReinforceBuff = 7,
		SpeedUpBuff = 8,
	}
}
