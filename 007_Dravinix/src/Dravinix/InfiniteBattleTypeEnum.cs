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
	}
}
