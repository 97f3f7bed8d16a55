using Dravinix.Base.EF5;
using Xunit;

namespace Game.Tests
{
    // Part 007: the rules each battle mode is sorted by.
    public class GameModeRulesTests
    {
        [Fact]
        public void OnlineAndVersusModesDifferForCoopAndAirbase()
        {
            // Online and versus differ: Airbase is online but not versus, and the tutorial is
            // neither.
            Assert.True(GameModeHelper.IsOnlineMode(GameMode.PHOTON_VER_2V2));
            Assert.True(GameModeHelper.IsVersusMode(GameMode.PHOTON_VER_2V2));
            Assert.True(GameModeHelper.IsOnlineMode(GameMode.Airbase));
            Assert.False(GameModeHelper.IsVersusMode(GameMode.Airbase));
            Assert.False(GameModeHelper.IsOnlineMode(GameMode.TUTORIAL));
        }

        [Fact]
        public void PvpMaxScoreFollowsTeamSize()
        {
            // The team modes give 3 per player on a side: 1v1 is 3, 2v2 is 6, 4v4 is 12. Fleet
            // strike has its own 8, and a non-PvP mode gives 0.
            Assert.Equal(3, GameModeHelper.GetPVPMaxScore(GameMode.PHOTON_VER_1V1));
            Assert.Equal(6, GameModeHelper.GetPVPMaxScore(GameMode.PHOTON_VER_2V2));
            Assert.Equal(12, GameModeHelper.GetPVPMaxScore(GameMode.PHOTON_VER_4V4));
            Assert.Equal(8, GameModeHelper.GetPVPMaxScore(GameMode.PHOTON_INFINITE_BATTLE_FLEETSTRIKE));
            Assert.Equal(0, GameModeHelper.GetPVPMaxScore(GameMode.TUTORIAL));
        }
    }
}
