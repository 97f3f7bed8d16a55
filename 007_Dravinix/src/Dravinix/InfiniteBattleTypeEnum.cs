namespace Dravinix
{
	/// <summary>
	/// Battle mode ids start at 1; 0 is not a mode.
	/// </summary>
	public enum InfiniteBattleTypeEnum
	{
		CampFlag = 1,
		SingleScuffle = 2,
		FleetStrike = 3,
		// Named by the game's files; not listed above.
		Battle = 4,
		CAMP_FLAG = CampFlag,
		CampFlagInfiniteBattle = 5,
		EndlessTower = 6,
		FLEET_STRIKE = FleetStrike,
		FleetStrikeInfiniteBattle = 7,
		IBT_CaptureFlag = 8,
		IBT_FleetRaid = 9,
		IBT_Scuffle = 10,
		SINGLE_SCUFFLE = SingleScuffle,
		SingleScuffleInfiniteBattle = 11,
		TimeLimit = 12,
	}
}
