using System.Collections.Generic;
using Dravinix;
using Dravinix.GameFramework;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // The game's sign-in in this process as Level1 sets it up: the config tables, the user profile before the first
    // import, the RPC client whose answers the profiles import, the server list pointing at the game-server stand-in on
    // the port; then the Login RPC for the device.
    public static class GameSignIn
    {
        public static void Login(int port, string name, string device, System.Action<string> tips = null)
        {
            EngineLoop.Reset();
            Assert.True(ResourcePackageUtils.InitDefaultPackage().GetAwaiter().GetResult());
            Loader.Init();
            typeof(ProfileMgr).Assembly.GetType("Dravinix.UserProfile").GetMethod("Init").Invoke(null, null);
            Identifys.SetUserToken(name + "-token", "0");
            AsyncRPCHelper.Init(ProfileMgr.ImportGameData, (code, msg) => { }, tips ?? (tip => { }), block => { });
            new GameObject("TimeManager", typeof(TimeManager));
            ServerConfig.SetServerAddress(JObject.Parse($"{{\"ServerList\":[{{\"id\":\"{name}-test\",\"url\":\"http://127.0.0.1:{port}/index\"}}]}}"));
            GameConfig.ServerId = name + "-test";
            Assert.True(JobWait.Wait(Client.BlockedRequest("Login", new Dictionary<string, object>(), device)).Success);
        }

        // A new player: the game-server stand-in started on the port and a new device signed in to it.
        public static System.IDisposable NewPlayer(int port, string name, System.Action<string> tips)
        {
            var server = JobWait.StartServer(port);
            try { Login(port, name, name + "-device-" + System.Guid.NewGuid(), tips); } catch { server.Dispose(); throw; }
            return server;
        }
    }
}
