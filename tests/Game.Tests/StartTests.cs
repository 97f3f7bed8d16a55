using Dravinix;
using Dravinix.Realtime;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // The start, as `dotnet run --project host` runs it: launcher, built-in loading page, server state, Level1, sign-in
    // by phone code, server selection, the Login RPC importing the player's data, and the realtime login.
    public class StartTests
    {
        [Fact]
        public void StartSignsInImportsThePlayerAndLogsIntoRealtime()
        {
            EngineLoop.Reset();
            ClientData.PlayerId = 0;
            Host.Program.Run(240);
            Assert.Equal("local", ServerConfig.SelectedServer);
            Assert.NotEqual(0, ClientData.PlayerId);
            Assert.True(MonoSingleton<RealtimeMgr>.Inst.IsLogin);
        }
    }
}
