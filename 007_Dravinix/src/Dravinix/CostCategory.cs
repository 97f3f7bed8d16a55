namespace Dravinix
{
	/// <summary>
	/// Zero means no cost; currency ids start at 1.
	/// </summary>
	public enum CostCategory
	{
		None = 0,

		Gold = 1, // 金币
		Diamond = 2, // 钻石 战力点
		Parts = 3, // 军工零件
		Chip = 4, // 芯片
		MysteriousMat = 5, // 神秘材料
		PrototypeModules = 6, // 复刻魔方微元件
		// Named by the game's files; not listed above.
		ActiveRenown = 7,
		AirBase = 8,
		CRYSTAL = 9,
		DrivingPart = 10,
		EliteChip = 11,
		GOLD = Gold,
		Laboratory = 12,
		MapTower = 13,
		PM = 14,
		RareMats = 15,
		RawMat = 16,
		diamond = Diamond,
		key = 17,
	}
}
