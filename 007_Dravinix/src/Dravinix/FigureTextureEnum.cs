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
		InfiniteSmall = 11
	}
}
