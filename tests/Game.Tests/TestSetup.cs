using Xunit;
using Xunit.Abstractions;

// The Unity stand-in keeps one world per process: tests run one at a time, and the garage run (the host's whole start
// in this process, to its map battle) goes first, as on an app started afresh.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
[assembly: TestCollectionOrderer("Game.Tests.GarageRunFirst", "Game.Tests")]

namespace Game.Tests
{
    // The host's start in this process for a pilot who skips the opening battle (the tutorial's own skip, once the login
    // has imported their data) and has chosen the control pad, as the tutorial's control page has a new player do; then
    // the default run's taps, or the jobs named. Returns the host's exit code and its log.
    public static class SkippedStart
    {
        public static (int ExitCode, string Log) Run(int frames, params string[] names)
        {
            UnityEngine.EngineLoop.Reset();
            Dravinix.ClientData.PlayerId = 0;
            System.Action skip = () =>
            {
                if (Dravinix.ClientData.PlayerId != 0 && !Dravinix.ProfileMgr.TutorialProfile.IsComplete(Dravinix.TutorialStage.Start))
                {
                    Dravinix.ProfileMgr.TutorialProfile.SkipTutorialStage(Dravinix.TutorialStage.Start);
                    Dravinix.ProfileMgr.LocalUserProfile.IsControlPad = true;
                }
            };
            global::Messenger.AddListener("UserProfileUpdate", skip);
            var console = System.Console.Out;
            var log = new System.IO.StringWriter();
            System.Console.SetOut(log);
            try { return (Host.Program.Run(frames, names), log.ToString()); }
            finally
            {
                System.Console.SetOut(console);
                global::Messenger.RemoveListener("UserProfileUpdate", skip);
            }
        }
    }

    public sealed class GarageRunFirst : ITestCollectionOrderer
    {
        public System.Collections.Generic.IEnumerable<ITestCollection> OrderTestCollections(System.Collections.Generic.IEnumerable<ITestCollection> collections) =>
            System.Linq.Enumerable.OrderBy(collections, c => c.DisplayName.Contains("GarageTests") ? 0 : 1);
    }
}
