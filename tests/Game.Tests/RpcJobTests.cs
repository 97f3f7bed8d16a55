using System;
using Dravinix;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // Part 005's JsonRPCParam and RPCCode as the RPC client (009) sends a call and reads the game server's answer.
    public class RpcJobTests
    {
        [Fact]
        public void UnknownMethodComesBackWithItsRpcErrorCode()
        {
            EngineLoop.Reset();
            using var server = GameServerStandIn.GameServer.Start(37183);
            Identifys.SetUserToken(Identifys.UserToken ?? "guest-token", Identifys.UserId);  // the client calls only once signed in
            var awaiter = AsyncJsonRPC.RawRequest("http://127.0.0.1:37183/index", new JsonRPCParam("NoSuchMethod", 1, "a")).GetAwaiter();
            for (int i = 0; i < 600 && !awaiter.IsCompleted; i++) { EngineLoop.Step(); System.Threading.Thread.Sleep(5); }
            Tuple<int, string, int> raw = awaiter.GetResult();
            var result = new JsonRPCResult(raw.Item2);
            Assert.False(result.Success);
            Assert.Equal(Dravinix.RPCCode.MethodNotFoundCode, result.Code);
            Assert.Equal(Dravinix.RPCCode.MethodNotFoundCode, raw.Item1);
        }
    }
}
