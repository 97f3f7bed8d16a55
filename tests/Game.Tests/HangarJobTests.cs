using System;
using System.Collections.Generic;
using System.IO;
using Dravinix;
using Dravinix.GameFramework;
using Newtonsoft.Json.Linq;
using UnityEngine;
using VelviVo;
using Xunit;

namespace Game.Tests
{
    // One run of the host for a pilot who skips the opening battle, playing the hangar's jobs from the main page: the
    // alteration's tech, the weapon, the tips, a locked plane's notice, plane info and buying, and buying short of gold.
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
            try { ExitCode = Host.Program.Run(3000, "alter", "weapon", "tips", "locked", "plane", "buypoor"); }
            finally
            {
                Console.SetOut(console);
                Messenger.RemoveListener("UserProfileUpdate", skip);
            }
            Log = log.ToString();
        }
    }

    public class HangarJobTests : IClassFixture<HangarRun>
    {
        readonly HangarRun _run;
        public HangarJobTests(HangarRun run) { _run = run; }

        int At(string line, int from = 0)
        {
            int i = _run.Log.IndexOf(line, from, StringComparison.Ordinal);
            Assert.True(i >= 0, line);
            return i;
        }

        [Fact]
        public void TheJobsRunBackToTheMainPageWithoutExceptions()
        {
            Assert.Equal(Host.Program.MainPageShown, _run.ExitCode);
            Assert.DoesNotContain("[Exception]", _run.Log.Substring(At("host: job alter")));
            Assert.DoesNotContain("gives up", _run.Log);
        }

        [Fact]
        public void TheTipsShowTheirBubblesAndATapElsewhereClosesThem()
        {
            int job = At("host: job tips");
            At("host: page ExpBubble shown", job);
            At("host: GeneralBubble shows \"Medals\" \"Highest medal count this season: 0\"", job);
            At("host: page MaintainBubble shown", job);
            At("host: the bubble is closed", job);
        }

        [Fact]
        public void ALockedPlanesNoticeSaysWhatUnlocksIt()
        {
            int job = At("host: job locked");
            At("state Locked", job);
            At("host: page ConfirmPage shows Message \"Unlocks at 1000 medals\"", job);
        }

        [Fact]
        public void BuyingAPlaneTakesItsPriceAndTheMainPageShowsItOwned()
        {
            int job = At("host: job plane");
            At("sent [\"C02\",1], answered", job);
            At("host: the plane C02 is owned: True; MainPage shows C02", job);
            Assert.True(ProfileMgr.PlaneProfile.IsPlaneOwned("C02"));
        }

        [Fact]
        public void BuyingWithTooLittleGoldShowsWhatIsMissingAndSendsNothing()
        {
            int job = At("host: job buypoor");
            At("PopPage_NeedMoreMoney shows the missing gold:", job);
            Assert.DoesNotContain("sent [\"B02\"", _run.Log);
            Assert.False(ProfileMgr.PlaneProfile.IsPlaneOwned("B02"));
        }

        [Fact]
        public void ResearchingATechRaisesItsLevelForItsPrice()
        {
            int job = At("host: job alter");
            At("PopPage_TechUpgrade shows", job);
            At("host: the tech is at level 1", job);
            Assert.Equal(1, ProfileMgr.TechProfile.GetTechLevel("C01", 1));
        }

        [Fact]
        public void TheWeaponChosenOnMainWeaponIsTheActiveOneBackOnTheMainPage()
        {
            int job = At("host: job weapon");
            At("the player makes M1 active", job);
            At("host: back on MainPage, missile M1", job);
            Assert.Equal("M1", ProfileMgr.WeaponProfile.ActiveMissile);
        }
    }

    // The hangar's game-server rules through the game's own calls: the plane table's price, the tech table's levels.
    public class HangarRuleTests
    {
        const int Port = 27341;

        static void Boot()
        {
            EngineLoop.Reset();
            Assert.True(ResourcePackageUtils.InitDefaultPackage().GetAwaiter().GetResult());
            Loader.Init();
            AsyncRPCHelper.Init(ProfileMgr.ImportGameData, (code, msg) => { }, tip => { }, block => { });
            typeof(ProfileMgr).Assembly.GetType("Dravinix.UserProfile").GetMethod("Init").Invoke(null, null);   // as Level1's Init
            new GameObject("TimeManager", typeof(TimeManager));
            ServerConfig.SetServerAddress(JObject.Parse($"{{\"ServerList\":[{{\"id\":\"hangar-test\",\"url\":\"http://127.0.0.1:{Port}/index\"}}]}}"));
            GameConfig.ServerId = "hangar-test";
            Identifys.SetUserToken("hangar-token-" + Guid.NewGuid().ToString("N"), "0");
            Assert.True(JobWait.Wait(Client.BlockedRequest("Login", new Dictionary<string, object>(), Guid.NewGuid().ToString("N"))).Success);
        }

        [Fact]
        public void APlaneCostsWhatItsTableNamesAndIsBoughtOnce()
        {
            using var server = GameServerStandIn.GameServer.Start(Port);
            Boot();
            Assert.True(ProfileMgr.PlaneProfile.IsPlaneOwned(PlaneProfile.BasePlaneName));
            var gold = ProfileMgr.GetResAmount("gold");
            var price = CfgDataCollection.GetPlaneEtcInfoCfgData().GetPlaneEtcInfo("C02").Cost.CostValue;

            Assert.True(JobWait.Wait(ProfileMgr.PlaneProfile.PurchasePlane("C02", 1)).Success);
            Assert.True(ProfileMgr.PlaneProfile.IsPlaneOwned("C02"));
            Assert.Equal(gold - price, ProfileMgr.GetResAmount("gold"));

            // A plane owned already, and one the gold left does not cover: refused, nothing taken.
            var again = JobWait.Wait(ProfileMgr.PlaneProfile.PurchasePlane("C02", 1));
            Assert.False(again.Success);
            var poor = JobWait.Wait(ProfileMgr.PlaneProfile.PurchasePlane("B02", 1));
            Assert.Equal(RPCCode.AmountValError, poor.Code);
            Assert.False(ProfileMgr.PlaneProfile.IsPlaneOwned("B02"));
            Assert.Equal(gold - price, ProfileMgr.GetResAmount("gold"));
        }

        [Fact]
        public void ATechGoesUpOneLevelAtATimeToItsTablesMaximum()
        {
            using var server = GameServerStandIn.GameServer.Start(Port);
            Boot();
            var tech = CfgDataCollection.GetTechCfgData();
            int max = tech.GetTechMaxLev(2);
            int spent = 0;
            for (int level = 1; level <= max; level++)
            {
                spent += tech.GetTechPrice("C01", 2, level).costList[0].CostValue;
                Assert.True(JobWait.Wait(Client.BlockedRequest("PlaneLogic:UpgradeTech", "C01", 2)).Success);
                Assert.Equal(level, ProfileMgr.TechProfile.GetTechLevel("C01", 2));
            }
            Assert.Equal(1000 - spent, ProfileMgr.GetResAmount("gold"));
            Assert.False(JobWait.Wait(Client.BlockedRequest("PlaneLogic:UpgradeTech", "C01", 2)).Success);
            Assert.Equal(max, ProfileMgr.TechProfile.GetTechLevel("C01", 2));
            // A plane the player does not own has no techs to research.
            Assert.False(JobWait.Wait(Client.BlockedRequest("PlaneLogic:UpgradeTech", "C02", 1)).Success);
        }
    }
}
