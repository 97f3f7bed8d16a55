using System;
using System.Threading.Tasks;
using Dravinix.OneSDK;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // Part 004: the account SDK's UserServer over its web-request client, against the sign-in stand-in.
    public class SignInTests
    {
        /// <summary>
        /// Steps the engine loop until the task ends, up to 600 times with 5 ms sleeps, about 3 s,
        /// since the web requests only progress as frames run.
        /// </summary>
        static T Wait<T>(Task<T> task)
        {
            for (int i = 0; i < 600 && !task.IsCompleted; i++) { EngineLoop.Step(); System.Threading.Thread.Sleep(5); }
            return task.Result;
        }

        [Fact]
        public void RegisteredAccountLogsInWithItsPasswordAndAWrongOneIsRefused()
        {
            EngineLoop.Reset();
            // Disposed when the test ends.
            using var server = JobWait.StartServer(27181);
            var users = new UserServer(new UnityWebRequestRpcClient("http://127.0.0.1:27181/"));
            // A new address each run, so registration never meets an account from an earlier run.
            string email = $"pilot{Guid.NewGuid():N}@example.org";

            Assert.True(Wait(users.RequestEmailVerifyCodeWithSpecialEmailAsync("app", email)).Successful);
            // The verify code is read back from the server side.
            var code = GameServerStandIn.GameServer.LastVerifyCode(email);
            Assert.True(Wait(users.RegisterWithEmailAsync("app", email, code, "right-pass", null)).Successful);

            var ok = Wait(users.LoginWithUserNameAndPassAsync("app", email, "right-pass", null));
            Assert.True(ok.Successful);
            Assert.False(string.IsNullOrEmpty(ok.Data.UserToken));
            Assert.False(Wait(users.LoginWithUserNameAndPassAsync("app", email, "wrong-pass", null)).Successful);
        }
    }
}
