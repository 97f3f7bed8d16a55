using System;
using System.Collections.Generic;
using System.Linq;
using Dravinix;
using Dravinix.MiniJSON;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // Parts 005 and 007: the helpers the profiles, tables, sign-in and pages rest on.
    public class UtilityJobTests
    {
        [Fact]
        public void ProfileReloadsOnlyOnNewTextOrWhenMarkedDirty()
        {
            var profile = new ExchangeGiftProfile();
            const string json = "{\"sTime\":0,\"bpsTime\":0,\"gift\":{\"3\":1},\"blueprintGift\":{}}";
            profile.LoadProfile(json);
            Assert.Equal(3, profile.GetAllGift()[0].primaryKey);
            profile.GetAllGift().Clear();
            profile.LoadProfile(json);
            Assert.Empty(profile.GetAllGift());  // same text: not parsed again
            profile.SetDirty();
            profile.LoadProfile(json);
            Assert.Single(profile.GetAllGift());
        }

        [Fact]
        public void PartsTableReadsItsPricesThroughDictHelper()
        {
            var parts = new PartsCfgData();
            parts.LoadConfig("{\"buy\":{\"wing\":30},\"sell\":{\"wing\":5},\"repVolume\":{\"1\":20,\"2\":40},\"repPrice\":{\"2\":\"gold:500\"}}");
            Assert.Equal("diamond", parts.GetBuyPartPrice("wing").CostType);
            Assert.Equal(30, parts.GetBuyPartPrice("wing").CostValue);
            Assert.Equal(5, parts.GetSellPartPrice("wing").CostValue);
            Assert.Equal(40, parts.GetRepositoryVolume(2));
            Assert.Equal(500, parts.GetUpgradeRepositoryPrice(2).CostValue);
            Assert.True(parts.IsRelativeToFile("partsEtc"));

            var raw = Json.Deserialize("{\"f\":[1,2.5],\"e\":\"radar\",\"v\":\"(1, 2, 3)\"}") as Dictionary<string, object>;
            Assert.Equal(new List<float> { 1f, 2.5f }, DictHelper.ReadType(raw["f"], typeof(List<float>)));
            Assert.Equal(EquipmentType.radar, DictHelper.ReadType(raw["e"], typeof(EquipmentType)));
            Assert.Equal(new Vector3(1, 2, 3), DictHelper.ReadType(raw["v"], typeof(Vector3)));
            Assert.Null(DictHelper.ReadType(raw["f"], typeof(List<long>)));
        }

        [Fact]
        public void LoginTypeAndOfficialAccountAreRememberedAndForgotten()
        {
            AccountLoginTypeMgr.SetLoginType(AccountLoginType.Official);
            Assert.Equal(AccountLoginType.Official, AccountLoginTypeMgr.GetLoginType());
            AccountLoginTypeMgr.Clear();
            Assert.Equal(AccountLoginType.Guest, AccountLoginTypeMgr.GetLoginType());
            AccountLoginTypeMgr.SetAccountBinded("u1");
            Assert.True(AccountLoginTypeMgr.IsAccoutBinded("u1"));
            Assert.False(AccountLoginTypeMgr.IsAccoutBinded("u2"));

            OfficialAccountRemeber.RememberUserName("pilot");
            OfficialAccountRemeber.RememberSession("tok=en+/");
            OfficialAccountRemeber.RememberSession("");
            Assert.Equal("tok=en+/", OfficialAccountRemeber.GetSession());
            OfficialAccountRemeber.Clear();
            Assert.Null(OfficialAccountRemeber.GetSession());
            Assert.Equal("pilot", OfficialAccountRemeber.GetUserName());
            PlayerPrefs.SetString("OfficialSessionToken", "not base64!");
            Assert.Null(OfficialAccountRemeber.GetSession());
            OfficialAccountRemeber.Clear();
            PlayerPrefs.DeleteKey("OfficialUserName");
            PlayerPrefs.DeleteKey("Binded_u1");
        }

        [Fact]
        public void RandomChoicesFollowTheirWeights()
        {
            var picked = RandomUtils.RandomChoose(new[] { "a", "b", "c" }, new[] { 1f, 1f, 1f }, 5, false);
            Assert.Equal(new[] { "a", "b", "c" }, picked.OrderBy(x => x));
            Assert.All(RandomUtils.RandomChoose(new[] { "a", "b" }, new[] { 0f, 1f }, 10), x => Assert.Equal("b", x));
            Assert.Empty(RandomUtils.RandomChoose(new[] { "a" }, new[] { 1f, 1f }, 1));
            // Without repeat, a pick leaves only the others' weights: a weightless item never comes out.
            for (int i = 0; i < 20; i++)
                Assert.DoesNotContain("b", RandomUtils.RandomChoose(new[] { "a", "b", "c" }, new[] { 1f, 0f, 1f }, 2, false));
            Assert.Equal(2, RandomUtils.Choose(new[] { 0f, 0f, 2f }));
            Assert.True(RandomUtils.Choose(1.5f));
            Assert.False(RandomUtils.Choose(-1f));
        }

        [Fact]
        public void InvokerRunsDelayedAndConditionalCallsOnTheLoopAndCancelsByGroup()
        {
            EngineLoop.Reset();
            var calls = new List<string>();
            bool ready = false;
            var invoker = MonoSingletonAC<Invoker>.Inst;
            invoker.InvokeDelay(() => calls.Add("delay"), 1f);
            invoker.InvokeEventWhile(() => calls.Add("cond"), () => ready, 0);
            invoker.InvokeDelay(() => calls.Add("cancelled"), 0.1f, 7);
            invoker.InvokeEventWhile(() => throw new InvalidOperationException("bad"), () => true, 0);
            int now = invoker.InvokeDelay(() => calls.Add("now"), 100f);
            invoker.InvokeNextFrames(() => calls.Add("frames"), 2);

            Assert.True(invoker.CancelInvokeEventByGroupId(7));
            Assert.True(invoker.ImmediatelyInvokeEvent(now));
            EngineLoop.Run(0.5f);
            Assert.Equal(new[] { "now", "frames" }, calls);
            ready = true;
            EngineLoop.Run(0.6f);
            Assert.Equal(new[] { "now", "frames", "cond", "delay" }, calls);
            Assert.False(invoker.CancelInvokeEvent(now));
        }

        [Fact]
        public void InvokerKeepsACallScheduledAfterACallbackClearedIt()
        {
            // As a logout run from a delayed call does: it clears the pending calls, then the next step schedules one.
            EngineLoop.Reset();
            var calls = new List<string>();
            var invoker = MonoSingletonAC<Invoker>.Inst;
            invoker.InvokeDelay(() =>
            {
                Invoker.Clear();
                invoker.InvokeDelay(() => calls.Add("after"), 0.1f);
            }, 0.1f);
            EngineLoop.Run(0.5f);
            Assert.Equal(new[] { "after" }, calls);
        }

        [Fact]
        public void EquipmentCodesAndNaturesMatchBothWays()
        {
            foreach (EquipmentType t in new[] { EquipmentType.armor, EquipmentType.engine, EquipmentType.crane, EquipmentType.radar })
                Assert.Equal(t, EquipmentUtils.GetEquipmentType(EquipmentUtils.GetEquipmentCode(t)));
            Assert.Equal("", EquipmentUtils.GetEquipmentCode(EquipmentType.none));
            Assert.Equal(EquipmentType.armor, EquipmentUtils.GetEquipmentType("Z"));
            Assert.True(EquipmentUtils.IsNatureMatch(EquipmentNature.All, PlaneNature.Attack));
            Assert.True(EquipmentUtils.IsNatureMatch(EquipmentNature.Defense, PlaneNature.Defense));
            Assert.False(EquipmentUtils.IsNatureMatch(EquipmentNature.Attack, PlaneNature.Agility));
            Assert.Equal("Radar", "radar".ToFirstCharUpper());
            // The hangar asks for a plane's engine as EquipmentType.Engine; the profile keeps it by its code "E".
            var equip = new EquipProfile();
            equip.LoadActiveEquipmentsRecord("{\"B08\":[\"E_1\",\"A_2\"]}");
            Assert.Equal("E_1", equip.GetActiveEquipment("B08", EquipmentType.Engine));
            Assert.Equal("A_2", equip.GetActiveEquipment("B08", EquipmentType.Armor));
        }

        [Fact]
        public void PlaneNamesAreBuiltFromTheLanguageKeys()
        {
            EngineLoop.Reset();
            Assert.True(ResourcePackageUtils.InitDefaultPackage().GetAwaiter().GetResult());
            new GameObject("LanguageManager").AddComponent<LanguageManager>().SetLanguage(SystemLanguage.English);
            Assert.Equal("planeName_E01", LocalizeUtils.GetPlaneName("B08", "E01"));
            Assert.Equal("", LocalizeUtils.GetPlaneName("", "E01"));
            Assert.Equal("planeNameShort_B08 planeName_B08", LocalizeUtils.GetPlaneFullName("B08"));
            Assert.Equal("Unranked", LocalizeUtils.GetMilitaryRank(0));
            Assert.Equal("Rank_3", LocalizeUtils.GetMilitaryRank(3));
        }

        [Fact]
        public void LineKeepsTheZOfItsStart()
        {
            Vector3 start = new Line(new Vector3(1f, 2f, 3f), Vector3.zero).Start;
            Assert.Equal(3f, start.z);
        }

        // PlayerPrefsVL's GetFloat reads back the float its SetFloat stored.
        [Fact]
        public void AFloatStoredIsReadBackAsThatFloat()
        {
            PlayerPrefsVL.SetFloat("JobFloat", 0.75f);
            Assert.Equal(0.75f, PlayerPrefsVL.GetFloat("JobFloat"));
            PlayerPrefsVL.DeleteKey("JobFloat");
        }
    }
}
