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
    // alteration's tech, the weapon, the lab's equipment, the plane characters, the equipment lottery, the tips, a locked
    // plane's notice, plane info and buying, buying short of gold, and renting the special-plane event's plane without
    // a blueprint and with one.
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
            try { ExitCode = Host.Program.Run(3000, "alter", "weapon", "equip", "char", "lottery", "tips", "locked", "plane", "buypoor", "rentpoor", "rent"); }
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
            // The lab's create tab asks the equipment tables for the kinds the code knows, on each garage load too.
            Assert.DoesNotContain("无效装备类型", _run.Log);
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
        public void AMissileBoughtOnMainWeaponIsTheActiveOneBackOnTheMainPage()
        {
            int job = At("host: job weapon");
            At("M2 has no ammo: the player taps buy on it", job);
            At("sent [\"M2\",1], answered", job);
            At("host: back on MainPage, missile M2", job);
            Assert.Equal("M2", ProfileMgr.WeaponProfile.ActiveMissile);
            Assert.Equal(5, ProfileMgr.WeaponProfile.GetAmountLeft("M2"));
        }

        [Fact]
        public void ThePieceCreatedInTheLabIsInstalledAndStrengthened()
        {
            int job = At("host: job equip");
            At("Equipment_Create shows \"Armor_1\" Armor Common for Icon_Gold 100", job);
            At("rpc PlaneLogic:BatchCreateEquipment -> code 0", job);
            At("rpc PlaneLogic:InstallEquipment -> code 0", job);
            At("rpc PlaneLogic:StrengthenEquipment -> code 0", job);
            At("Equipment_Install shows \"InStrengthening\"", job);
            var piece = Assert.Single(ProfileMgr.EquipProfile.GetAllActiveEquipments("C01"));
            Assert.True(ProfileMgr.EquipProfile.IsEquipInStrengthen("C01", piece));
            Assert.Equal(1, ProfileMgr.EquipProfile.GetSpareEquipmentNum());   // the lottery's piece, drawn after
        }

        [Fact]
        public void ACharacterSlotIsActivatedAndTheCharacterResearchedIsKept()
        {
            int job = At("host: job char");
            At("rpc PlaneCharLogic:ActivateSubSlot -> code 0", job);
            At("rpc PlaneCharLogic:Development -> code 0", job);
            At("rpc PlaneCharLogic:Replace -> code 0", job);
            At("PopPage_TechPage shows slots 0:Developmented 1:Developmented", job);
            var slot = ProfileMgr.PlaneCharacterProfile.GetPlaneSloatChar("C01", 1);
            Assert.Equal(CharacterSlotState.Developmented, slot.SlotState);
            Assert.Null(ProfileMgr.PlaneCharacterProfile.GetPlaneNewSloatChar("C01", 1));
        }

        [Fact]
        public void TheEquipmentLotteryDrawsOnePieceForItsPrice()
        {
            int job = At("host: job lottery");
            At("the player taps EquipLottery", job);
            At("sent [0], answered", job);
            At("PopPage_BatchCreateEquipConfirmPage shows the piece drawn", job);
            At("diamond 90; the player taps close", job);
            At("the lottery's record holds 1 draw(s)", job);
        }

        [Fact]
        public void RentingWithNoBlueprintIsRefusedOnThePageAndNothingIsSent()
        {
            int job = At("host: job rentpoor");
            At("DialogPage shows \"NOTENOUGHEGGBLUEPRINT\"", job);
            At("host: back on MainPage shows B02", job);
            Assert.DoesNotContain("rpc EggPlaneLogic:", _run.Log.Substring(job, At("host: job rent ", job) - job));
        }

        [Fact]
        public void TheEventsPlaneIsRentedForTheBlueprintItsDrawGives()
        {
            int job = At("host: job rent ");
            At("DialogPage shows \"NOTENOUGHEGGBLUEPRINT\"", job);
            At("rpc EggPlaneLogic:Draw -> code 0", job);
            At("EggPlane_Draw shows blueprints 1/100", job);
            At("sent [\"B0211\",1], answered", job);
            At("host: B0211 is rented: blueprints 0, renting B0211 True", job);
            At("host: back on MainPage shows B02 \"planeName_B0211\" Class: B Score: 1 state Owner", job);
            Assert.True(ProfileMgr.EggPlaneProfile.IsRentingEggPlane("B0211"));
            Assert.Equal(80, ProfileMgr.GetResAmount("diamond"));
        }
    }

    // The hangar's game-server rules through the game's own calls: the plane table's price, the tech table's levels, the
    // lab's equipment, the plane characters, the equipment lottery and the weapons on sale.
    public class HangarRuleTests
    {
        const int Port = 27341;

        static void Boot()
        {
            GameSignIn.Login(Port, "hangar", Guid.NewGuid().ToString("N"));
        }

        [Fact]
        public void APlaneCostsWhatItsTableNamesAndIsBoughtOnce()
        {
            using var server = JobWait.StartServer(Port);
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
            using var server = JobWait.StartServer(Port);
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

        static JsonRPCResult Call(string method, params object[] args) => JobWait.Wait(Client.BlockedRequest(method, args));

        [Fact]
        public void EquipmentIsMadeForItsPriceInstalledOneOfAKindAndStrengthenedOnce()
        {
            using var server = JobWait.StartServer(Port);
            Boot();
            var synth = CfgDataCollection.GetEquipmentSynthesizeCfgData();
            var equip = ProfileMgr.EquipProfile;
            Assert.True(JobWait.Wait(equip.BatchCreateEquipment(EquipmentType.armor, 1, 2)).Success);
            // Each piece takes the attribute table's effect and the nature the server table weighs (one here).
            Assert.Equal(new[] { "A_1_1_1_4", "A_1_1_1_4" }, equip.GetSpareEquipList(EquipmentType.armor));
            int gold = 1000 - 2 * synth.GetPrice(EquipmentType.armor, 1).CostValue;
            Assert.Equal(gold, ProfileMgr.GetResAmount("gold"));

            // A piece the player doesn't hold can't be installed; a second piece of a kind takes the first one's place.
            Assert.False(JobWait.Wait(equip.InstallEquipment("C01", "A_3_1_1_4")).Success);
            Assert.True(JobWait.Wait(equip.InstallEquipment("C01", "A_1_1_1_4")).Success);
            Assert.True(JobWait.Wait(equip.InstallEquipment("C01", "A_1_1_1_4")).Success);
            gold -= 2 * synth.GetInstallPrice("C01", EquipmentType.armor, 1).CostValue;
            Assert.Equal(new[] { "A_1_1_1_4" }, equip.GetAllActiveEquipments("C01"));
            Assert.Equal(1, equip.GetSpareEquipmentNum());

            // Strengthening runs the table's time once; not again while it lasts, nor for a piece not on the plane.
            Assert.False(JobWait.Wait(equip.StrengthenEquipment("C02", "A_1_1_1_4")).Success);
            Assert.True(JobWait.Wait(equip.StrengthenEquipment("C01", "A_1_1_1_4")).Success);
            Assert.True(equip.IsEquipInStrengthen("C01", "A_1_1_1_4", out var left));
            Assert.InRange(left, 1, synth.GetStrengthenSustain(EquipmentType.armor, 1));
            Assert.False(JobWait.Wait(equip.StrengthenEquipment("C01", "A_1_1_1_4")).Success);
            Assert.Equal(gold - synth.GetStrengthenPrice(EquipmentType.armor, 1).CostValue, ProfileMgr.GetResAmount("gold"));
        }

        [Fact]
        public void ACharacterSlotOpensInOrderAndTakesOnlyTheCharacterResearchedForIt()
        {
            using var server = JobWait.StartServer(Port);
            Boot();
            var chars = ProfileMgr.PlaneCharacterProfile;
            var misc = CfgDataCollection.GetPlaneCharacterMiscCfgData();
            // Nothing is researched for a slot not open; slot 1 opens for its price, the plane's own character with it in
            // slot 0; the plane's table names two slots, so there is no slot 2.
            Assert.False(Call("PlaneCharLogic:Development", "C01", 1, false).Success);
            Assert.True(Call("PlaneCharLogic:ActivateSubSlot", "C01", 1).Success);
            Assert.Equal(1000 - misc.GetUnlockCharRequireResList("C01", 1)[0].CostValue, ProfileMgr.GetResAmount("gold"));
            Assert.False(Call("PlaneCharLogic:ActivateSubSlot", "C01", 2).Success);
            Assert.Equal(CharacterSlotState.Developmented, chars.GetPlaneSloatChar("C01", 0).SlotState);
            Assert.Equal(CharacterSlotState.Activated, chars.GetPlaneSloatChar("C01", 1).SlotState);

            // A character found fits every plane, is no plane's own, at its quality's lowest level; given up, it's gone.
            Assert.True(Call("PlaneCharLogic:Development", "C01", 1, false).Success);
            var found = chars.GetPlaneNewSloatChar("C01", 1);
            Assert.Equal(1, found.PlaneCharacter.RequirePlaneNature);
            Assert.NotEqual(CfgDataCollection.GetPlaneCharacterCfgData().GetPlaneExclusiveCharID("C01"), found.CharFullTypeId);
            misc.GetPlaneCharQualityMinMaxLevel(found.PlaneCharacter.CharQuality, out var lowest, out _);
            Assert.Equal(lowest, found.CharLevel);
            Assert.True(Call("PlaneCharLogic:Giveup", "C01", 1).Success);
            Assert.Null(chars.GetPlaneNewSloatChar("C01", 1));
            Assert.False(Call("PlaneCharLogic:Replace", "C01", 1).Success);

            // Kept, the slot holds it, and its value is the table's first for the lowest quality's first level.
            Assert.True(Call("PlaneCharLogic:Development", "C01", 1, false).Success);
            var kept = chars.GetPlaneNewSloatChar("C01", 1).CharFullTypeId;
            Assert.True(Call("PlaneCharLogic:Replace", "C01", 1).Success);
            var slot = chars.GetPlaneSloatChar("C01", 1);
            Assert.Equal((CharacterSlotState.Developmented, kept), (slot.SlotState, slot.CharFullTypeId));
            Assert.Equal(slot.PlaneCharacter.CharValue01List[0], slot.PlaneCharacter.GetValue01(slot.CharLevel, misc));
        }

        [Fact]
        public void TheEquipmentLotteryChargesItsTablePriceAndGivesTheWishedPieceWhenTheCountFills()
        {
            using var server = JobWait.StartServer(Port);
            Boot();
            var lottery = ProfileMgr.EquipLotteryProfile;
            var act = CfgDataCollection.GetEquipLotteryCfgData().GetActiveActivity(TimeManager.Inst.ClientTrustyNowTime);
            // Only a piece the lottery holds can be wished for.
            Assert.False(JobWait.Wait(lottery.SetWishEquip("R_1_4")).Success);
            Assert.True(JobWait.Wait(lottery.SetWishEquip("A_1_4")).Success);
            Assert.Equal("A_1_4", lottery.WishEquip);

            // Ten draws fill the count (ten times "propOnce" is "propTotal"): the tenth piece is the wished one, at level 3.
            var first = JobWait.Wait(lottery.LotteryEquip(1));
            Assert.Equal(5, ((List<object>)first["equips"]).Count);
            Assert.Equal(5, lottery.WishCnt);
            var second = (List<object>)JobWait.Wait(lottery.LotteryEquip(1))["equips"];
            Assert.Equal("A_3_1_1_4", second[4].ToString());
            Assert.Equal(("", 0), (lottery.WishEquip, lottery.WishCnt));
            Assert.Equal(10, ProfileMgr.EquipProfile.GetSpareEquipmentNum());
            Assert.Equal(10, lottery.recordList.Count);
            Assert.Equal(100 - 2 * act.GetOpenCost(5).CostValue, ProfileMgr.GetResAmount("diamond"));
            // The diamonds left don't pay for five more.
            Assert.Equal(RPCCode.AmountValError, JobWait.Wait(lottery.LotteryEquip(1)).Code);
        }

        [Fact]
        public void AWeaponIsSoldInItsPriceTablesBundlesAndTheFreeOneIsNot()
        {
            using var server = JobWait.StartServer(Port);
            Boot();
            var price = CfgDataCollection.GetWeaponPriceCfgData().GetWeaponPrice("M2");
            Assert.True(Call("StoreLogic:PurchaseWeaponV2", "M2", 2).Success);
            Assert.Equal(2 * price.Amount, ProfileMgr.WeaponProfile.GetAmountLeft("M2"));
            Assert.Equal(1000 - 2 * price.Cost.CostValue, ProfileMgr.GetResAmount("gold"));
            Assert.False(Call("StoreLogic:PurchaseWeaponV2", "M1", 1).Success);
            Assert.Equal(RPCCode.AmountValError, Call("StoreLogic:PurchaseWeaponV2", "M2", 9).Code);
            Assert.Equal(2 * price.Amount, ProfileMgr.WeaponProfile.GetAmountLeft("M2"));
        }

        [Fact]
        public void TheEventsDrawTakesItsTablePriceAndItsPlaneIsRentedABlueprintADay()
        {
            using var server = JobWait.StartServer(Port);
            Boot();
            var act = CfgDataCollection.GetEggPlaneCfgData().GetActiveConfig();
            var egg = ProfileMgr.EggPlaneProfile;
            // The draw gives the table's one reward, the event's blueprint, for its price.
            var draw = (Dictionary<string, object>)Call("EggPlaneLogic:Draw", false)["draw"];
            Assert.Equal(new object[] { 0L }, ((List<object>)draw["indexes"]).ToArray());
            Assert.Equal((1, 100 - act.OnePrice), (egg.BlueprintNum, ProfileMgr.GetResAmount("diamond")));

            // Two days need two blueprints, and only the event's plane is rented: refused, nothing taken.
            Assert.Equal(RPCCode.AmountValError, Call("EggPlaneLogic:RentEggPlane", act.EggPlaneCode, 2).Code);
            Assert.False(Call("EggPlaneLogic:RentEggPlane", act.PlaneCode, 1).Success);
            Assert.Equal(1, egg.BlueprintNum);
            Assert.False(egg.IsRentingEggPlane(act.EggPlaneCode));

            // A day for the blueprint; another day, for the next blueprint, runs on from the first's end.
            Assert.True(Call("EggPlaneLogic:RentEggPlane", act.EggPlaneCode, 1).Success);
            Assert.Equal(0, egg.BlueprintNum);
            Assert.InRange(egg.GetRentingEggPlaneLeftTime(act.EggPlaneCode), 86390, 86400);
            Assert.True(Call("EggPlaneLogic:Draw", false).Success);
            Assert.True(Call("EggPlaneLogic:RentEggPlane", act.EggPlaneCode, 1).Success);
            Assert.InRange(egg.GetRentingEggPlaneLeftTime(act.EggPlaneCode), 2 * 86400 - 10, 2 * 86400);
            Assert.True(ProfileMgr.PlaneProfile.IsPlaneUsable(act.PlaneCode, true));
            Assert.False(ProfileMgr.PlaneProfile.IsPlaneOwned(act.PlaneCode));
        }

        // A pushed plane's refresh request that fails (the server gone) does not hold back later refreshes. The plane
        // table ships no pushed plane, so the request for one is sent as the refresh sends it.
        [Fact]
        public void AFailedPushPlaneRefreshDoesNotHoldBackTheNext()
        {
            var server = JobWait.StartServer(Port);
            Boot();
            server.Dispose();
            var push = ProfileMgr.PushPlaneProfile;
            var flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
            typeof(PushPlaneProfile).GetMethod("FreshPushPlaneToServer", flags).Invoke(push, new object[] { "C02", PlaneCategory.C, false, true });
            JobWait.Settle();
            Assert.False((bool)typeof(PushPlaneProfile).GetField("_isFreshing", flags).GetValue(push));
        }

        // The blueprint exchange page, shown and then destroyed, no longer follows the profile's updates.
        [Fact]
        public void TheBlueprintExchangePageStopsRefreshingOnceDestroyed()
        {
            using var server = JobWait.StartServer(Port);
            Boot();
            var page = new GameObject("Blueprint_ExchangePage").AddComponent<Blueprint_ExchangePage>();
            page.scroll = new GameObject("Scroll", typeof(UnityEngine.UI.ScrollRect)).GetComponent<UnityEngine.UI.ScrollRect>();
            page.OnBringIn();
            Assert.True(page.Unlock);
            page.OnDismiss(true);
            page.Unlock = false;
            Messenger.Broadcast(Messenger.UserProfileUpdate);
            Assert.False(page.Unlock);
        }
    }
}
