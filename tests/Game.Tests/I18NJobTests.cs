using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // Part 013 through LanguageManager (019): stored choice, formatted texts and languages without a file.
    public class I18NJobTests
    {
        static LanguageManager Start(string stored)
        {
            EngineLoop.Reset();
            Assert.True(ResourcePackageUtils.InitDefaultPackage().GetAwaiter().GetResult());
            // The choice is stored before the manager is added, because LoadLanguage reads it from
            // the "Language" key.
            PlayerPrefs.SetString("Language", stored);
            var language = new GameObject("LanguageManager").AddComponent<LanguageManager>();
            language.LoadLanguage();
            return language;
        }

        [Fact]
        public void StoredLanguageIsLoadedAndTextsTakeTheirArguments()
        {
            Start("ChineseSimplified");
            Assert.Equal(SystemLanguage.ChineseSimplified, LanguageManager.CurrentLanguage);
            Assert.Equal("雷达已解锁！", LanguageManager.GetValue("FunctionUnlocked", "雷达"));
            // A null argument array returns the text unformatted, with its placeholder kept.
            Assert.Equal("Lv{0}", LanguageManager.GetValue("Lv{0}", (object[])null));
            PlayerPrefs.DeleteKey("Language");
        }

        [Fact]
        public void UnknownStoredLanguageFallsBackAndALanguageWithoutAFileKeepsTheTexts()
        {
            var language = Start("Klingon");
            // An unknown stored name falls back to DefaultLanguage, and the stored key is deleted.
            Assert.Equal(language.DefaultLanguage, LanguageManager.CurrentLanguage);
            Assert.False(PlayerPrefs.HasKey("Language"));

            language.SetLanguage(SystemLanguage.English);
            // German has no file, so the English texts stay in place but the choice is still
            // saved.
            language.SetLanguage(SystemLanguage.German);
            Assert.Equal("Radar unlocked!", LanguageManager.GetValue("FunctionUnlocked", "Radar"));
            Assert.Equal("German", PlayerPrefs.GetString("Language"));
            // PlayerPrefs outlives the test, so the key is deleted for the next one.
            PlayerPrefs.DeleteKey("Language");
        }
    }
}
