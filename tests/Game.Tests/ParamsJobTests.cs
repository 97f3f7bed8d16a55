using Dravinix;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // Part 014: the tuning assets load through Loader's ScriptableConfigLoader as the battle and pages ask for them.
    public class ParamsJobTests
    {
        [Fact]
        public void TuningAssetsLoadAndAnswerTheirLookups()
        {
            EngineLoop.Reset();
            Assert.True(ResourcePackageUtils.InitDefaultPackage().GetAwaiter().GetResult());
            Loader.Init();

            var ad = AdParams.GetParams();
            Assert.Equal("config_AdParams_China", ad.name);
            Assert.Equal(1f, ad.TapjoyParam.Multiplier);
            Assert.Equal(15, PhotonParams.GetParams().SendRateSerializeOfPing[300]);

            var fire = Loader.ScriptableConfigLoader<FireCameraTweenParams>("FireCameraTweenParams");
            // B08 has no setting of its own, so the lookup returns the shared default, the very
            // same object.
            Assert.Same(fire.SettingOnMissileFire, fire.GetSettingOnMissileFire("B08"));
            Assert.Equal(0.2f, fire.GetSettingOnMissileFire("B08").offsetX);

            var land = Loader.ScriptableConfigLoader<TakeOffAndLandParams>(nameof(TakeOffAndLandParams));
            // Only C01 gets an entry: B08 keeps the default wheel fold offset and C01 gets 0.5.
            land.SpecialWheelFoldOffsetDict["C01"] = 0.5f;
            Assert.Equal(land.wheelFoldOffset, land.GetWheelFoldOffset("B08"));
            Assert.Equal(0.5f, land.GetWheelFoldOffset("C01"));

            Assert.Equal(new Vector3(10f, 3f, 15f), Loader.ScriptableConfigLoader<AppearanceData>("AppearanceData").PlayerEggPlaneColliderSize);
            Assert.Equal(14f, Loader.ScriptableConfigLoader<FlyControlParams>("FlyControlParams").maxAngleX);

            var company = Loader.ScriptableConfigLoader<CompanyInfos>("CompanyInfos");
            // CurrentLanguage is static and shared with other tests, so it is put back at the end.
            var saved = LanguageManager.CurrentLanguage;
            LanguageManager.CurrentLanguage = SystemLanguage.ChineseSimplified;
            // PolicyInfoUrl follows the current language on each read, so Chinese and English give
            // different values.
            string cn = company.PolicyInfoUrl;
            LanguageManager.CurrentLanguage = SystemLanguage.English;
            Assert.NotEqual(cn, company.PolicyInfoUrl);
            LanguageManager.CurrentLanguage = saved;
        }
    }
}
