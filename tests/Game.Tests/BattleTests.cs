using Dravinix;
using Dravinix.Base.EF5;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // The new player's first battle as the host's start runs it: Level1 sends the player to the tutorial battle,
    // the offline room's server starts the load, Level3 loads Level4 and the terrain, the tutorial controller takes
    // the battle over to its end, and the player goes back to the hangar.
    public class BattleTests
    {
        // The host runs in its own process: the game's Photon client handler and tutorial state live once per process,
        // as on a device.
        [Fact]
        public void TheNewPlayersTutorialBattleRunsToTheEnemyShotDownAndBackToTheHangar()
        {
            var log = RunHost(5500);
            Assert.Contains("[Log] StartLoadBattlefield : DefenceTrain", log);
            Assert.Contains("host: scene Level4 loaded", log);
            Assert.Contains("host: scene DefenceTrain loaded", log);
            // The HUD's panels (017 TweenHUDPanelPart) slide in from off screen to their place when the page is first shown.
            Assert.Contains("host: HUDPage's Left/PosAdapter/Container tweens in from (-600.00, 0.00, 0.00) to (0.00, 0.00, 0.00)", log);
            // The tutorial controller marks the newbie stage on the server when the mission starts.
            Assert.Contains("game-server:   rpc TutorialLogic:CompleteTutorialStage -> code 0", log);
            // The player picks the control pad, flies, rolls, fires; the enemy comes, is locked on and shot down.
            Assert.Contains("host: the player taps confirm on PopPage_ControlPage", log);
            Assert.Contains("host: the player holds the joystick up", log);
            Assert.Contains("host: the player fires at the enemy", log);
            Assert.Contains("host: the enemy is shot down", log);
            // The guide's hangar button takes the player back to the garage, whose main page shows.
            var hangar = log.IndexOf("host: the player taps the hangar button", System.StringComparison.Ordinal);
            Assert.True(hangar > 0);
            Assert.True(log.IndexOf("host: scene Level2_3D loaded", hangar, System.StringComparison.Ordinal) > hangar);
            // Then a battle of the game's own: the fight button, the map's defence mission, its battle under the mode's
            // controller, the player's plane and the AI plane flying, the controller's win, the result page and the
            // result sent to the server, back through the map to the main page.
            Assert.Contains("host: mode chosen: Map_Defence level 1 at p1", log);
            Assert.Contains("host: scene HL loaded", log);
            Assert.Contains("host: battle scene HL loaded: Map_Defence run by MapCtl_Defence, mission 1", log);
            Assert.Matches("host: in battle, the player fires missile and cannon; planes: PlayerPlane at .* AIPlane at ", log);
            // While the player holds its fire, the AI plane fires at it (its missile or shell out of the game's pools).
            Assert.Matches("host: the AI plane fires (a missile|its cannon) at the player", log);
            Assert.Contains("host: battle ended: GameResult=Win, PopPage_GameOverMap shows", log);
            Assert.Contains("game-server:   rpc CalcBattleResult -> code 0", log);
            Assert.Contains("host: back on MainPage after the battle", log);
            Assert.Contains("host: the main page is shown after", log);
        }

        static string RunHost(int frames)
        {
            var start = new System.Diagnostics.ProcessStartInfo("dotnet", $"host.dll {frames}")
            {
                WorkingDirectory = System.AppContext.BaseDirectory, RedirectStandardOutput = true, RedirectStandardError = true,
            };
            // A fresh install's data folder: nothing the in-process runs stored (language, sign-in) carries over.
            start.Environment["UNITY_PERSISTENT_DATA_PATH"] = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "host-" + System.Guid.NewGuid().ToString("N"));
            using var host = System.Diagnostics.Process.Start(start);
            var stderr = host.StandardError.ReadToEndAsync();
            var log = host.StandardOutput.ReadToEnd();
            host.WaitForExit();
            return log + stderr.Result;
        }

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

        // The tutorial's enemy is made as a Player; the unit factory gives Aircraft its plane properties and
        // PlayerPlane its AI action: one type under three names.
        [Fact]
        public void TheTutorialEnemysTypeIsOneTypeUnderItsNames()
        {
            Assert.Equal(SpecificType.Player, SpecificType.Aircraft);
            Assert.Equal(SpecificType.Player, SpecificType.PlayerPlane);
        }

        // The death cinematic outlasts its 5 second force: the watch manager's follow-up runs once, not again at the
        // chain's end; a watch started with no callback returns to Manual.
        [Fact]
        public void TheDeathCinematicsCallbackRunsOnceAndNoneIsOptional()
        {
            EngineLoop.Reset();
            new GameObject("Cameras", typeof(CameraManager)).GetComponent<CameraManager>().WatchCamera = new GameObject("WatchCamera", typeof(Camera)).GetComponent<Camera>();
            var go = new GameObject("Watch");
            go.SetActive(false);
            var watch = go.AddComponent<WatchFightSimplify>();
            int calls = 0;
            watch.WatchingStartAfterDead(new GameObject("Dead").transform, null, null, () => calls++);
            EngineLoop.Run(8f);
            Assert.Equal(1, calls);
            watch.WatchingStartAfterDead(new GameObject("Dead2").transform);
            EngineLoop.Run(8f);
            Assert.Equal(WatchTyp.Manual, watch.CurWatchingTyp);
        }

        // The speed lines' config reaches each line's first run, which fades in from zero.
        [Fact]
        public void ASpeedLinesFirstRunTakesTheConfigAndFadesInFromZero()
        {
            EngineLoop.Reset();
            var saved = ConfigDataHelper.ConfigLoader;
            ConfigDataHelper.ConfigLoader = name => name == "speedlineparam" ? new TextAsset("{\"beginPosZMin\":500,\"beginPosZMax\":500}") : saved?.Invoke(name);
            try
            {
                var manager = new GameObject("SpeedLines").AddComponent<SpeedLineManager>();
                var line = new GameObject("Line", typeof(SpriteRenderer)).AddComponent<SpeedLine>();
                manager.lines = new[] { line };
                manager.BeginSpeedLine();
                Assert.Equal(500f, line.transform.localPosition.z);
                Assert.Equal(0f, line.color.a);
            }
            finally { ConfigDataHelper.ConfigLoader = saved; }
        }

        // The cannon reported firing again before the fire delay: the zoom-in and shake still begin.
        [Fact]
        public void TheCannonsZoomBeginsWhileFiringIsReportedAgain()
        {
            EngineLoop.Reset();
            var zoom = new GameObject("MainCamera", typeof(Camera)).AddComponent<ZoomCameraCombine>();
            int shakes = 0;
            System.Action<ShakeType> begin = type => shakes++;
            Messenger<ShakeType>.AddListener("ShakeCameraBegin", begin);
            try
            {
                for (int i = 0; i < 10; i++) { zoom.OnCannonFire(true); EngineLoop.Step(0.1f); }
                Assert.Equal(1, shakes);
            }
            finally { Messenger<ShakeType>.RemoveListener("ShakeCameraBegin", begin); }
        }
    }
}
