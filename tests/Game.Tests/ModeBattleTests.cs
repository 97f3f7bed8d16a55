using Dravinix;
using Dravinix.Base.EF5;
using Xunit;

namespace Game.Tests
{
    // The map's defence mission: the map profile makes its mode as 300 + 1, the battle manager picks its controller,
    // the result calculation finds its level table and the finish page its result page, each under a name of its own.
    public class ModeBattleTests
    {
        [Fact]
        public void TheDefenceModeIsOneModeUnderItsNames()
        {
            Assert.Equal(GameMode.Map_Defence, (GameMode)(300 + 1));
            foreach (var name in new[] { GameMode.HandlingTraining, GameMode.Defending, GameMode.DEFENCE, GameMode.Map_Normal, GameMode.Mission_Repel })
                Assert.Equal(GameMode.Map_Defence, name);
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
