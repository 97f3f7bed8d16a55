using System.Linq;
using Dravinix;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // Part 003: the lookups the garage and the battle make by code, type and index, and what an unknown one gives.
    public class ConfigLookupJobTests
    {
        [Fact]
        public void WeaponAndAiLookupsAnswerKnownCodesAndFallBackOnUnknownOnes()
        {
            EngineLoop.Reset();
            Assert.True(ResourcePackageUtils.InitDefaultPackage().GetAwaiter().GetResult());
            Loader.Init();
            var weapons = CfgDataCollection.GetWeaponPropertyCfgData();
            Assert.Equal(WeaponType.missile, weapons.GetWeaponProperty("M1").WeaponType);
            // Type and index give the code: bomb 1 is "B1".
            Assert.Equal("B1", weapons.GetWeaponCode(WeaponType.bomb, 1));
            Assert.Equal(new[] { "C1" }, weapons.GetWeaponCodeList(WeaponType.cannon));
            // An unknown code gives null for a property, while an unknown index gives "" for a
            // code.
            Assert.Null(weapons.GetWeaponProperty("M99"));
            Assert.Equal("", weapons.GetWeaponCode(WeaponType.missile, 99));
            Assert.Equal("gold", CfgDataCollection.GetWeaponPriceCfgData().GetWeaponPrice("C1").Cost.CostType);
            Assert.True(CfgDataCollection.GetWeaponPriceCfgData().GetWeaponPrice("C1").IsFree);
            Assert.Null(CfgDataCollection.GetWeaponPriceCfgData().GetWeaponPrice("C99"));

            var ai = CfgDataCollection.GetAIPlaneAttrCfgData();
            Assert.Same(ai.GetAttr(1), ai.GetAttr(-5));  // an unknown AI id takes the first record
        }

        [Fact]
        public void MapLogFindsEachWeeklyPeriodOnItsOwnDay()
        {
            // Monday 0:00 for 20 hours, Thursday 0:00 for 6 hours.
            const string periods = "{\"maxStage\":1,\"period\":[{\"id\":1,\"from\":{\"days\":0,\"hours\":0,\"minutes\":0},\"sustain\":20}," +
                                   "{\"id\":2,\"from\":{\"days\":3,\"hours\":0,\"minutes\":0},\"sustain\":6}]}";
            var monday = new System.DateTime(2024, 1, 1);
            var colSato = new ColSatoCfgData();
            colSato.LoadConfig(periods);
            // 2024-01-01 is a Monday, and days count from Monday: 0 is Monday, 3 is Thursday. Both
            // configs return the start of each period in the six-day range.
            Assert.Equal(new[] { monday, monday.AddDays(3) }, colSato.GetLatelyDayList(monday, monday.AddDays(6)).Select(p => p.Item2));
            var ltGenVictor = new LtGenVictorCfgData();
            ltGenVictor.LoadConfig(periods);
            Assert.Equal(new[] { monday, monday.AddDays(3) }, ltGenVictor.GetLatelyDayList(monday, monday.AddDays(6)).Select(p => p.Item2));
        }

        [Fact]
        public void PayActivityRunningPastTheWeekEndCountsFromItsEndNextWeek()
        {
            // Sunday 0:00 for 48 hours: it ends on Tuesday 0:00, a day before Wednesday.
            var activity = new CommonPayActivityCfgData();
            activity.LoadConfig("{\"C_2v2\":{\"from\":{\"days\":6,\"hours\":0,\"minutes\":0},\"sustain\":48}}");
            // 2024-01-03 is a Wednesday. The period starts Sunday 0:00 (days 6) and runs 48 hours
            // to Tuesday 0:00, so 24 h x 3600 = 86400 s have passed.
            Assert.Equal(86400, activity.SecondsAfterPeriodFinish(Dravinix.Base.EF5.ActMode.C_2v2, new System.DateTime(2024, 1, 3)));
        }

        [Fact]
        public void AcademysTenthDayBenefitIsFoundByItsCombinedId()
        {
            EngineLoop.Reset();
            Assert.True(ResourcePackageUtils.InitDefaultPackage().GetAwaiter().GetResult());
            Loader.Init();
            var days = System.Linq.Enumerable.Range(1, 10);
            var academy = new PilotAcademyCfgData();
            // Builds ten days for benefit 1: targetAmount "1/2/.../10", ten "R-gold" rewards and
            // rewardNum "1,...,10".
            academy.LoadConfig("{\"benefits\":{\"1\":{\"targetAmount\":\"" + string.Join("/", days) + "\",\"tt\":102,\"reward\":\"" +
                               string.Join(",", days.Select(d => "R-gold")) + "\",\"rewardNum\":\"" + string.Join(",", days) + "\"}}}");
            // The combined id 1010 is entry 1 and day 10, i.e. 1 x 1000 + 10.
            var tenth = academy.GetPilotAcademy(1010, (int)PilotAcademyType.Benefits);
            Assert.NotNull(tenth);
            Assert.Equal((10, 10), (tenth.dayIdx, tenth.targetAmount));
        }
    }
}
