using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // Parts 013 and 019: the language files load through the asset package, and switching the language switches the texts.
    public class LanguageTests
    {
        [Fact]
        public void SwitchingLanguageSwitchesTheTextAndUnknownKeysFallBack()
        {
            EngineLoop.Reset();
            Assert.True(ResourcePackageUtils.InitDefaultPackage().GetAwaiter().GetResult());
            var language = new GameObject("LanguageManager").AddComponent<LanguageManager>();

            language.SetLanguage(SystemLanguage.English);
            Assert.Equal("Retry", LanguageManager.GetValue("Retry"));
            language.SetLanguage(SystemLanguage.ChineseSimplified);
            Assert.Equal("重试", LanguageManager.GetValue("Retry"));
            // A key missing from the loaded table comes back as the key itself, so an untranslated
            // text shows its key rather than nothing.
            Assert.Equal("NoSuchKey", LanguageManager.GetValue("NoSuchKey"));
            // The chosen language is kept in PlayerPrefs under "Language", stored by its enum
            // name.
            Assert.Equal("ChineseSimplified", PlayerPrefs.GetString("Language"));
        }
    }
}
