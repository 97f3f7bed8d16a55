using Xunit;

namespace Game.Tests
{
    // Part 012: the Play Games plug-in on a device where no account has signed in.
    public class PlayGamesJobTests
    {
        [Fact]
        public void DeviceWithoutAnAccountIsNotSignedInAndHasNoPlayerId()
        {
            PGSPlugin.Init("PGSManager");
            PGSPlugin.SignIn();
            Assert.False(PGSPlugin.IsSignedIn());
            Assert.Null(PGSPlugin.getPlayerId());
        }
    }
}
