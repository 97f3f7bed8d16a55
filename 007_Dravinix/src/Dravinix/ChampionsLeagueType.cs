namespace Dravinix
{
	public enum ChampionsLeagueStakeType
	{
		/// <summary>
		/// Numbered from 1; zero is not a valid stake type.
		/// </summary>
		RoundStake = 1, //决策战投注
		RankOneStake = 2, //冠英杯第一名投注
		// Named by the game's files; not listed above.
		Basic = RoundStake,
		Champion = RankOneStake,
		Gold = RoundStake,
		Rank = RankOneStake,
		ScoreRank = RankOneStake,
		Win = RoundStake,
		byChanmpions = RankOneStake,
		byGroup = RoundStake,
	}

	public enum ChampionsLeagueStakeResultType
	{
		StakeResult_NoResult = 0, // 暂无结果
		StakeResult_LoseResult = 1, // 投注错误
		StakeResult_WinResult = 2, // 投注正确
		/// <summary>
		/// Invalid is 9, leaving 3 to 8 unassigned.
		/// </summary>
		StakeResult_InvalidResult = 9, // 无效结果
		// Named by the game's files; not listed above.
		DefaultStakeTypeWin = 10,
		GiveUp = 11,
		Lose = 12,
		None = 13,
		RigthGuess = 14,
		StakePlayerWin = 15,
		Win = 16,
		WrongGuess = 17,
	}

	public enum ChampionsLeagueStakeRecvStateType
	{
		NtReceive = 0, // 未领取
		AlreadyReceive = 1, // 已领取
		// Named by the game's files; not listed above.
		NoReceive = 2,
		Received = 3,
		Unreceived = 4,
	}
}
