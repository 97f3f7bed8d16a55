using System;
using System.IO;
using Dravinix;
using UnityEngine;
using VelviVo;
using Xunit;

namespace Game.Tests
{
    // One run of the host for a pilot who skips the opening battle, playing the hangar's jobs from the main page.
    public sealed class HangarRun
    {
        public readonly int ExitCode;
        public readonly string Log;

        public HangarRun()
        {
            EngineLoop.Reset();
            ClientData.PlayerId = 0;
            Action skip = () =>
            {
                if (ClientData.PlayerId != 0 && !ProfileMgr.TutorialProfile.IsComplete(TutorialStage.Start))
                    ProfileMgr.TutorialProfile.SkipTutorialStage(TutorialStage.Start);
            };
            Messenger.AddListener("UserProfileUpdate", skip);
            var console = Console.Out;
            var log = new StringWriter();
            Console.SetOut(log);
            try { ExitCode = Host.Program.Run(4000, (Environment.GetEnvironmentVariable("HANGAR_JOBS") ?? "tips locked plane buypoor").Split(' ')); }
            finally
            {
                Console.SetOut(console);
                Messenger.RemoveListener("UserProfileUpdate", skip);
            }
            Log = log.ToString();
            if (Environment.GetEnvironmentVariable("HANGAR_LOG") is string file) File.WriteAllText(file, Log);
        }
    }

    public class HangarJobTests : IClassFixture<HangarRun>
    {
        readonly HangarRun _run;
        public HangarJobTests(HangarRun run) { _run = run; }

        [Fact]
        public void TheJobsRunBackToTheMainPage()
        {
            Assert.Equal(Host.Program.MainPageShown, _run.ExitCode);
        }
    }
}
