using System;
using System.IO;
using System.Linq;
using Dravinix;
using UnityEngine;
using VelviVo;
using Xunit;

namespace Game.Tests
{
    // One run of the host for a pilot who skips the opening battle (the tutorial's own skip, once the login has
    // imported their data): Level1 takes them to Level2_3D, whose main page shows; the host's player then opens the
    // settings, the mail and the store from the main page and closes each.
    public sealed class GarageRun
    {
        public readonly int ExitCode;
        public readonly string Log;

        public GarageRun()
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
            try { ExitCode = Host.Program.Run(900); }
            finally
            {
                Console.SetOut(console);
                Messenger.RemoveListener("UserProfileUpdate", skip);
            }
            Log = log.ToString();
        }
    }

    public class GarageTests : IClassFixture<GarageRun>
    {
        readonly GarageRun _run;
        public GarageTests(GarageRun run) { _run = run; }

        static string Gold(UIBinding.Collection<EconomyModel> economy) =>
            Enumerable.Range(0, economy.Count).Select(economy.GetItem).Single(e => e.BindResId == "gold").ResVal;

        [Fact]
        public void MainPageShowsThePlayersDataImportedAtLogin()
        {
            Assert.Equal(Host.Program.MainPageShown, _run.ExitCode);
            var main = (MainPage)PageMgr.GetExistedPage("MainPage");
            Assert.True(main.Shown);
            Assert.Equal("Pilot" + ClientData.PlayerId, main.UserAlias);
            Assert.Equal(1, main.Level);
            Assert.Equal(ProfileMgr.GetResAmount("gold").ToString(), Gold(main.EconomyList));
        }

        [Fact]
        public void SettingsMailAndStoreOpenFromTheMainPageAndCloseBackToIt()
        {
            foreach (var page in new[] { "PopPage_SettingPage", "Setting_Settings", "MailPage", "PopPage_Store", "Store_Discount" })
            {
                int shown = _run.Log.LastIndexOf($"host: page {page} shown", StringComparison.Ordinal);
                Assert.True(shown > _run.Log.IndexOf("host: the player taps settings", StringComparison.Ordinal), page);
                Assert.True(_run.Log.IndexOf($"host: page {page} closed", shown, StringComparison.Ordinal) > shown, page);
            }
            var settings = (Setting_Settings)PageMgr.GetExistedPage("Setting_Settings");
            Assert.Equal(LocalSettings.MusicOn, settings.MusicOn);
            Assert.True(PageMgr.IsPageActive("MainPage"));
            Assert.False(PageMgr.IsPageActive("PopPage_Store"));
        }

        [Fact]
        public void TheServersWelcomeMailIsStoredListedReadAndItsRewardReceived()
        {
            var handler = MonoSingleton<SysMailHandler>.Inst;
            handler.Init();   // reloads the list from the SQLite store
            var welcome = Assert.Single(handler.Mails);
            Assert.Equal("Welcome", welcome.Title);
            Assert.Equal((int)SysMail.ReadStatusTypes.JustRead, welcome.ReadStatus);
            Assert.Equal((int)SysMail.ReceiveStatusTypes.JustReceive, welcome.ReceiveStatus);
            Assert.Equal(1000 + 500, ProfileMgr.GetResAmount("gold"));   // the new pilot's gold and the mail's reward
            Assert.Equal(0, handler.MailsCnt);
        }

        [Fact]
        public void TheMainMenuMusicAndTheGarageAmbiencePlay()
        {
            var music = MonoSingleton<BGMController>.Inst.GetComponent<AudioSource>();
            Assert.True(music.isPlaying);
            Assert.Equal(UnitsAudioHelper.GetAudioClip(BGMController.MainMenuMusic).name, music.clip.name);
            Assert.True(MonoSingleton<GarageEnvSound>.Inst.GetComponent<AudioSource>().isPlaying);
        }
    }
}
