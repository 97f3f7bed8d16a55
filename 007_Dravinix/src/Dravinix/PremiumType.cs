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
	}
}
