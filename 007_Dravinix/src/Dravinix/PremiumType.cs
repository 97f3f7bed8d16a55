namespace Dravinix
{
	public enum PremiumType
	{
		/// <summary>
		/// Zero means no premium.
		/// </summary>
		None = 0,

		Exp = 1, // 经验
		Gold = 2, // 金币
		Attack = 3, // 攻击
		Armor = 4, // 防御
		MissileReload = 5, // 导弹装填
		EnergyRecover = 6, // 能量恢复
		DamageReduce = 7, // 伤害降低
		// Named by the game's files; not listed above.
		AddCoinsPercentage = 8,
		AdgAddPercentage = 9,
		AdgAddTimes = 10,
		AdgRewardMultiple = 11,
		AttackBonusBooster = 12,
		DefenceBonusBooster = 13,
		EXPBonusBooster = 14,
		EnergyBonusBooster = 15,
		GoldBonusBooster = 16,
		MissileDefenceBonusBooster = 17,
		NpcReward = 18,
		RPBonusPoints = 19,
		ReloadBonusBooster = 20,
		VpBonusPoints = 21,
	}
}
