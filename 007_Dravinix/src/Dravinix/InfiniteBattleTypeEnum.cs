/*
 * Battle mode ids starting at 1, with many aliases; no member is 0, so
 * default(InfiniteBattleTypeEnum) names no mode.
 */
namespace Dravinix
{
	public enum InfiniteBattleTypeEnum
	{
		CampFlag = 1,
		SingleScuffle = 2,
		FleetStrike = 3,
		// Named by the game's files; not listed above.
		Battle = 4,
		CAMP_FLAG = CampFlag,
		CampFlagInfiniteBattle = CampFlag,
		EndlessTower = 6,
		FLEET_STRIKE = FleetStrike,
		FleetStrikeInfiniteBattle = FleetStrike,
		IBT_CaptureFlag = CampFlag,
		IBT_FleetRaid = FleetStrike,
		IBT_Scuffle = SingleScuffle,
		SINGLE_SCUFFLE = SingleScuffle,
		SingleScuffleInfiniteBattle = SingleScuffle,
		TimeLimit = 12,
	}
}
