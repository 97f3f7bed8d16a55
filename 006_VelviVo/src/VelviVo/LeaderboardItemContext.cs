/*
 * A leaderboard row context that adds nothing to PlayerItemContext; Leaderboard_TopPlayers fills
 * it.
 */
using UIBinding;

namespace VelviVo
{
    public class LeaderboardItemContext : PlayerItemContext {
	}
}
