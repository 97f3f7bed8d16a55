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
            Assert.Equal("B1", weapons.GetWeaponCode(WeaponType.bomb, 1));
            Assert.Equal(new[] { "C1" }, weapons.GetWeaponCodeList(WeaponType.cannon));
            Assert.Null(weapons.GetWeaponProperty("M99"));
            Assert.Equal("", weapons.GetWeaponCode(WeaponType.missile, 99));
            Assert.Equal("gold", CfgDataCollection.GetWeaponPriceCfgData().GetWeaponPrice("C1").Cost.CostType);
            Assert.True(CfgDataCollection.GetWeaponPriceCfgData().GetWeaponPrice("C1").IsFree);
            Assert.Null(CfgDataCollection.GetWeaponPriceCfgData().GetWeaponPrice("C99"));

            var ai = CfgDataCollection.GetAIPlaneAttrCfgData();
            Assert.Same(ai.GetAttr(1), ai.GetAttr(-5));  // an unknown AI id takes the first record
        }
    }
}
