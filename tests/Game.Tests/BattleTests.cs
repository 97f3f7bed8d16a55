using Dravinix;
using Dravinix.Base.EF5;
using Xunit;

namespace Game.Tests
{
    public class BattleTests
    {
        // The tutorial stages the server keeps ({"StageName":1}) decide whether the start sends the player to battle.
        [Fact]
        public void TutorialStagesLoadCompleteWaitingAndUnknown()
        {
            var profile = new TutorialProfile();
            profile.LoadProfile("{\"Start\":1,\"RESOURCE_BASE_UNLOCK_B\":0,\"NoSuchStage\":1}");
            Assert.True(profile.IsComplete(TutorialStage.Start));
            Assert.False(profile.IsComplete(TutorialStage.RESOURCE_BASE_UNLOCK_B));
            Assert.True(profile.IsWaitComplete(TutorialStage.RESOURCE_BASE_UNLOCK_B));
            Assert.False(profile.IsComplete(TutorialStage.NewBie));
        }

        // The tutorial battle is started under GameMode.Normal; the battle manager and the tutorial read the same mode.
        [Fact]
        public void TheTutorialModeIsOneModeUnderItsNames()
        {
            Assert.Equal(GameMode.Normal, GameMode.Instructuion);
            Assert.Equal(GameMode.Normal, GameMode.TMDG);
            Assert.False(GameModeHelper.IsOnlineMode(GameMode.Normal));
        }
    }
}
