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
    // settings, the mail and the store from the main page and closes each, changes the language and back, and flies a
    // mission from the map. The pilot has chosen the control pad, as the tutorial's control page has a new player do, so
    // the player can turn to the AI plane after holding its fire.
    public sealed class GarageRun
    {
        public readonly int ExitCode;
        public readonly string Log;

        public GarageRun()
        {
            (ExitCode, Log) = SkippedStart.Run(2500);
        }
    }

    public class GarageTests : IClassFixture<GarageRun>
    {
        readonly GarageRun _run;
        public GarageTests(GarageRun run) { _run = run; }

        static string Gold(UIBinding.Collection<EconomyModel> economy) =>
            Enumerable.Range(0, economy.Count).Select(economy.GetItem).Single(e => e.BindResId == "gold").ResVal;

        // The start on the way: sign-in by phone code, server selection, the Login RPC importing the player, realtime login.
        [Fact]
        public void StartSignsInImportsThePlayerAndLogsIntoRealtime()
        {
            Assert.Equal("local", ServerConfig.SelectedServer);
            Assert.NotEqual(0, ClientData.PlayerId);
            Assert.Contains("realtime:   login -> code 0", _run.Log);
        }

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

        [Fact]
        public void TurningMusicOffInTheSettingsMutesTheMainMenuMusicAndOnAgainUnmutesIt()
        {
            ((MainPage)PageMgr.GetExistedPage("MainPage")).OnTapSetting();
            EngineLoop.Step();
            var settings = (Setting_Settings)PageMgr.GetExistedPage("Setting_Settings");
            Assert.Equal(LocalSettings.MusicOn, settings.MusicOn);
            var music = MonoSingleton<BGMController>.Inst.GetComponent<AudioSource>();
            Assert.False(music.mute);
            try
            {
                settings.ClickMusic();
                Assert.False(settings.MusicOn);
                Assert.True(music.mute);
            }
            finally { settings.ClickMusic(); }
            Assert.True(settings.MusicOn);
            Assert.False(music.mute);
        }

        [Fact]
        public void MailPageTabsShowTheirOwnTipWhenTheirListIsEmpty()
        {
            PageMgr.ShowBasePage("MailPage");
            var page = (MailPage)PageMgr.GetExistedPage("MailPage");
            try
            {
                page.OnTapLeftBtn(2);   // battle reports: the server holds none for the pilot
                Assert.False(page.HasMail);
                Assert.True(page.IsTipActive);
                Assert.Equal(LanguageManager.GetValue("NoBattleMail"), page.Tip);
                page.OnTapLeftBtn(0);   // system mail: the welcome mail
                Assert.True(page.HasMail);
                Assert.False(page.IsTipActive);
            }
            finally { PageMgr.ShowBasePage("MainPage"); }
            Assert.True(PageMgr.IsPageActive("MainPage"));
        }

        // The controls' layout page saves a moved button on a device whose language writes decimals with a comma; the
        // page reads the saved layout back where the player left it.
        [Fact]
        public void KeyLayoutSavedUnderACommaDecimalLanguageReadsBackAsSaved()
        {
            var page = new GameObject("KeyPositionPage", typeof(RectTransform)).AddComponent<KeyPositionPage>();
            foreach (var field in typeof(KeyPositionPage).GetFields().Where(f => f.FieldType == typeof(GameObject)))
                field.SetValue(page, new GameObject(field.Name, typeof(RectTransform)));
            page.OnCreate();
            var cannon = page.CannonBtn.GetComponent<RectTransform>();
            var culture = System.Globalization.CultureInfo.CurrentCulture;
            try
            {
                System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
                cannon.anchoredPosition = new Vector2(200.5f, -100.25f);
                page.OnTapSeve();
                cannon.anchoredPosition = Vector2.zero;
                typeof(KeyPositionPage).GetMethod("InitKeyPosition", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(page, new object[] { false });
            }
            finally { System.Globalization.CultureInfo.CurrentCulture = culture; }
            Assert.Equal(200.5f, cannon.anchoredPosition.x, 2);
            Assert.Equal(-100.25f, cannon.anchoredPosition.y, 2);
        }
    }

    // Part 020's system mail sync: the ids the client still holds as not received go to the server, whose answer
    // marks those received elsewhere, in the store and in the list, and leaves the rest.
    public class SysMailSyncTests
    {
        static string Mail(int id, string attachment) =>
            $"{{\"id\":{id},\"Title\":\"t{id}\",\"Content\":\"c{id}\",\"CreateAt\":{100 + id},\"ReceiverId\":7,\"SenderId\":0,\"Type\":0,\"ReceiveStatus\":{(attachment == "" ? 0 : 1)},\"ReadStatus\":0,\"Attachment\":\"{attachment}\"}}";

        [Fact]
        public void MailReceivedElsewhereIsMarkedReceivedAtTheNextSync()
        {
            EngineLoop.Reset();
            MailHandler.HostNameMd5 = Guid.NewGuid().ToString("N");
            var handler = new GameObject("SysMailHandler").AddComponent<SysMailHandler>();
            handler.Init();
            handler.GetLocalUnStatus();
            handler.UpdateSyncMailResult(new JsonRPCResult($"{{\"SysMails\":[{Mail(1, "R-gold:5")},{Mail(2, "R-gold:7")},{Mail(3, "")}]}}"));
            Assert.Equal("1,2", handler.GetLocalUnStatus());
            Assert.Equal(3, handler.MailsCnt);

            handler.UpdateSyncMailResult(new JsonRPCResult("{\"SysMailStatus\":[{\"id\":2,\"ReceiveStatus\":2,\"ReadStatus\":1}],\"SysMailDelete\":[],\"SysMails\":[]}"));
            Assert.Equal("1", handler.GetLocalUnStatus());
            Assert.Equal((int)SysMail.ReceiveStatusTypes.JustReceive, handler.Mails.Single(m => m.id == 2).ReceiveStatus);
            handler.Init();
            Assert.Equal((int)SysMail.ReceiveStatusTypes.JustReceive, handler.Mails.Single(m => m.id == 2).ReceiveStatus);
            Assert.Equal((int)SysMail.ReceiveStatusTypes.NotReceived, handler.Mails.Single(m => m.id == 1).ReceiveStatus);
        }
    }
}
