/*
 * A row in the language settings list. SetUp stores the display text and the SystemLanguage, and
 * marks the row selected when that language is LanguageManager.CurrentLanguage. Clicking a row for
 * a different language opens a confirmation dialog. Its OK callback applies the language and
 * switches to a level chosen by whether AirbasePage is active.
 */
namespace VelviVo
{
    using UnityEngine;

    using Dravinix;

    /// <summary>
    /// 设置-语言界面的LanguageItem。
    /// </summary>
    public class LanguageItem : UIBinding.ItemContext
    {
        public override void Click()
        {
            if (LanguageManager.CurrentLanguage != language)
            {
                // The dialog only appears for a language other than the current one. Cancel leaves
                // everything unchanged, and `language` is read when OK is pressed.
                DialogPage.Show("ChangeLanguageTitle", "ChangeLanguageMsg", string.Empty, "Cancel", null, "Ok", () =>
                {
                    MonoSingleton<LanguageManager>.Inst.SetLanguage(language);
                    LevelManager.SwitchLanguage(PageMgr.IsPageActive("AirbasePage") ? "Level2_Airbase" : "Level2_3D");
                },
                true, true, null,
                "H_BTN_Red_S");
            }

            // The click sound plays even when the row is already the current language and no
            // dialog opens.
            UnitsAudioHelper.PlayUIClip("BtnClip01");
        }

        /// <summary>
        /// 选中标记。
        /// </summary>
        public bool Selected
        {
            get => _privateSelectedProperty.GetValue();
            set => _privateSelectedProperty.SetValue(value);
        }
        private readonly UIBinding.BoolProperty _privateSelectedProperty = new UIBinding.BoolProperty();

        /// <summary>
        /// 语言。
        /// </summary>
        public string Language
        {
            get => _privateLanguageProperty.GetValue();
            set => _privateLanguageProperty.SetValue(value);
        }
        private readonly UIBinding.Property<string> _privateLanguageProperty = new UIBinding.Property<string>();

        /// <summary>
        /// 系统语言类型。
        /// </summary>
        public SystemLanguage language { get; set; }

        /// <summary>
        /// 配置当前数据。
        /// </summary>
        public void SetUp(SystemLanguage l, string e)
        {
            Language = e;
            language = l;
            // SetUp only ever sets Selected to true; it never sets it to false.
            if (language == LanguageManager.CurrentLanguage)
            {
                Selected = true;
            }
        }
    }
}
