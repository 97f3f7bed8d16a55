using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using Dravinix;
using Dravinix.GameFramework;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    static class JobWait
    {
        public static T Wait<T>(UniTask<T> task)
        {
            // The answer comes back through the engine's loop, so the loop is stepped until it does (a blocking wait would hold it).
            for (int i = 0; i < 6000 && task.Status == UniTaskStatus.Pending; i++) { EngineLoop.Step(); System.Threading.Thread.Sleep(5); }
            if (task.Status == UniTaskStatus.Pending) throw new System.TimeoutException("no answer in 30 s");
            return task.GetAwaiter().GetResult();
        }

        public static T Wait<T>(System.Threading.Tasks.Task<T> task)
        {
            for (int i = 0; i < 6000 && !task.IsCompleted; i++) { EngineLoop.Step(); System.Threading.Thread.Sleep(5); }
            if (!task.IsCompleted) throw new System.TimeoutException("no answer in 30 s");
            return task.Result;
        }

        // The game's async voids (OnRequestSuccess among them) end only when their answers come back through the loop,
        // and xunit waits for every one the test started once the test returns; so the loop is stepped until none is left.
        // Under xunit a handler may run outside a frame, so one more frame ends after the last, and what it destroyed is gone.
        public static void Settle()
        {
            var context = System.Threading.SynchronizationContext.Current;
            var pending = context.GetType().GetField("operationCount", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            for (int i = 0; i < 6000 && (int)pending.GetValue(context) > 0; i++) { EngineLoop.Step(); System.Threading.Thread.Sleep(5); }
            if ((int)pending.GetValue(context) > 0) throw new System.TimeoutException("no answer in 30 s");
            EngineLoop.Step();
        }

        // The game-server stand-in on the port, stopped at the test's end once the game's callbacks have had their answers.
        public static System.IDisposable StartServer(int port) => new Served(GameServerStandIn.GameServer.Start(port));

        sealed class Served : System.IDisposable
        {
            readonly GameServerStandIn.GameServer server;
            public Served(GameServerStandIn.GameServer server) { this.server = server; }
            public void Dispose() { try { Settle(); } finally { server.Dispose(); } }
        }
    }

    // Part 009: the RPC client (Client → AsyncJsonRPC → UnityWebRequestClient → RPCResultProcesser), set up as Level1 sets
    // it up, against the game-server stand-in.
    public class RpcJobTests
    {
        readonly List<JsonRPCResult> imported = new List<JsonRPCResult>();
        readonly List<int> networkErrors = new List<int>();
        readonly List<string> tips = new List<string>();
        readonly List<bool> blocks = new List<bool>();

        void InitAsLevel1(string url)
        {
            EngineLoop.Reset();
            Identifys.SetUserToken("rpc-token", "0");   // the account login's token, as Level1 sets it before the first call
            AsyncRPCHelper.Init(imported.Add, (code, msg) => networkErrors.Add(code), tips.Add, blocks.Add);
            new GameObject("TimeManager", typeof(TimeManager));   // Level1 makes it; every answer's ServerTime resets it
            ServerConfig.SetServerAddress(JObject.Parse($"{{\"ServerList\":[{{\"id\":\"rpc-test\",\"url\":\"{url}\"}}]}}"));
            GameConfig.ServerId = "rpc-test";
        }

        [Fact]
        public void CallReachesTheServerAndItsResultReachesTheCallerAndTheImport()
        {
            using var server = GameServerStandIn.GameServer.Start(27182);
            InitAsLevel1("http://127.0.0.1:27182/index");

            var login = JobWait.Wait(Client.BlockedRequest("Login", new Dictionary<string, object>(), "rpc-device"));
            Assert.True(login.Success);
            Assert.Equal(new[] { false, true }, blocks);
            Assert.Same(login, Assert.Single(imported));
            long id = (long)login["id"];

            var info = JobWait.Wait(Client.Request("GetPlayerInfo", id));
            Assert.True(info.Success);
            Assert.Equal(id, (long)((Dictionary<string, object>)info["#result"])["id"]);
            Assert.Empty(networkErrors);
        }

        [Fact]
        public void RefusalsGoToTheirHandlers()
        {
            using var server = GameServerStandIn.GameServer.Start(27183);
            InitAsLevel1("http://127.0.0.1:27183/index");

            // An unknown method: the server's error code reaches the caller; it is no network error.
            var unknown = JobWait.Wait(Client.Request("NoSuchLogic:NoSuchMethod"));
            Assert.False(unknown.Success);
            Assert.Equal(-32608, unknown.Code);
            Assert.Empty(networkErrors);

            // A server that answers an HTTP error, and one that can't be reached: the network error handler.
            InitAsLevel1("http://127.0.0.1:27183/missing");
            Assert.Equal(404, JobWait.Wait(Client.Request("Login")).Code);
            server.Dispose();
            Assert.Equal(400, JobWait.Wait(Client.Request("Login")).Code);
            Assert.Equal(new[] { 404, 400 }, networkErrors);
            Assert.Empty(tips);
        }

        [Fact]
        public void AServerThatDoesNotAnswerInTimeGivesAnErrorAndUnblocks()
        {
            // A server that takes the connection and never answers: after the timeout the caller gets an error result.
            var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 27185);
            listener.Start();
            int timeout = UnityWebRequestClient.Timeout;
            try
            {
                InitAsLevel1("http://127.0.0.1:27185/index");
                UnityWebRequestClient.Timeout = 1;
                // The connection error of the aborted request: the network error handler, and input unblocked.
                Assert.Equal(400, JobWait.Wait(Client.BlockedRequest("Login")).Code);
                Assert.Equal(new[] { 400 }, networkErrors);
                Assert.Equal(new[] { false, true }, blocks);
            }
            finally
            {
                UnityWebRequestClient.Timeout = timeout;
                listener.Stop();
            }
        }
    }
}
