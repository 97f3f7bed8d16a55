namespace Dravinix
{
	/// <summary>
	/// Titles are spaced in tens with Diplomats at 15, so numeric comparison orders rank: commander
	/// 30 above deputy 20 above diplomat 15 above teammate 10.
	/// </summary>
	public enum TeamTitleEnum
	{
		TITLE_NULL = 0,                 //没有任何标志
		TITLE_TEAMMATE = 10,            //队友
		Diplomats = 15,                 //外交官
		TITLE_DEPUTYCOMMANDER = 20,     //副指挥官
		TITLE_COMMANDER = 30,           //指挥官
		// Named by the game's files; not listed above.
		BadgeBearer = 31,
		Commander = TITLE_COMMANDER,
		Director = 33,
		Leader = 34,
		Member = 35,
		None = 36,
		Officer = 37,
		SquadLeader = 38,
		Staff = 39,
		SubLeader = 40,
		TitleEnum_HEADER = TITLE_COMMANDER,
		TitleEnum_NONE = TITLE_NULL,
		TitleEnum_VICE_HEADER = TITLE_DEPUTYCOMMANDER,
		Warrior = 44,
	}
}
