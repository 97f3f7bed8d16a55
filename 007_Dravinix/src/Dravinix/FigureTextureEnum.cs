namespace Dravinix
{
	/// <summary>
	/// The trailing 0/1 digits after each comment are per-figure flags kept as notes; they are not
	/// enum values.
	/// </summary>
	public enum FigureTextureEnum
	{
		None = 0,
		Teammate_Female = 1, //战队少女			0 不开启
		Boss = 2, //战区boss			1
		Boss_Common = 3, //战区boss_白			1
		Boss_Rare = 4, //战区boss_蓝			1
		Boss_Epic = 5, //战区boss_紫			1
		ColSato = 6,//信号军.理查德.佐尔格	1 不开启
		ColSatoSmall = 7,//信号军.理查德.佐尔格	1 不开启
		LtGenVictor = 8,//陆军.维克多			1 不开启
		LtGenVictorSmall = 9,//陆军.维克多			1 不开启
		Infinite = 10,
		InfiniteSmall = 11,
		// Named by the game's files; not listed above.
		ColSatoBoss = 12,
		DrGhost = 13,
		EAC = 14,
		Empty = 15,
		Feyerman = 16,
		Grand_Dr_Ghost = 17,
		KOK = 18,
		LtGenVictorBoss = 19,
		PPI = 20,
		RajSato = 21,
		Victory = 22,
		_11 = 23,
		figure_UI_12 = 24,
		figure_UI_13 = 25,
		figure_UI_14 = 26,
		figure_UI_15 = 27,
	}
}
