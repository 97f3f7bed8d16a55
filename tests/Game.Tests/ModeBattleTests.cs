using Dravinix;
using Dravinix.Base.EF5;
using Xunit;

namespace Game.Tests
{
    // The map's defence mission: the map profile makes its mode as 300 + 1; the battle's result is sent under the mode's
    // name, and the result calculation gives a map chest to a mode whose name starts with "Map_".
    public class ModeBattleTests
    {
        [Fact]
        public void TheDefenceModeIsMadeFromItsNumberAndSentUnderItsMapName()
        {
            Assert.Equal(GameMode.Map_Defence, (GameMode)(300 + 1));
            Assert.Equal("Map_Defence", ((GameMode)(300 + 1)).ToString());
            Assert.True(GameModeHelper.IsPlaneTrialMode(GameMode.Map_Defence));
            Assert.False(GameModeHelper.IsOnlineMode(GameMode.Map_Defence));
        }

        // The server's map names a mission's building type; the profile, the building manager and the building read it
        // under three names; the mission's AI plane is the plane type the unit factory arms and gives its AI action.
        [Fact]
        public void TheMissionBuildingAndItsAIPlaneAreOneTypeUnderTheirNames()
        {
            Assert.Equal(MapBuildingType.Normal, MapBuildingType.NormalLevel);
            Assert.Equal(MapBuildingType.Normal, MapBuildingType.Mission);
            Assert.Equal(MapBuildingType.Boss, MapBuildingType.BossLevel);
            Assert.Equal(SpecificType.Aircraft, SpecificType.AIPlane);
        }
    }
}
