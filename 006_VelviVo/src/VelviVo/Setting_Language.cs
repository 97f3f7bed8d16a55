/*
 * Language settings tab. OnCreate builds one LanguageItem per entry in
 * LanguageManager.SupportedLanguages. OnBringIn walks the same collection and re-runs SetUp on the
 * items by position to refresh them. It also makes the parent settings page's back action re-enter
 * that parent.
 */
namespace VelviVo
{
    using UnityEngine;

    using Dravinix;

    /// <summary>
    /// 设置页面Language。
    /// </summary>
    public class Setting_Language : AbstractPage<Setting_LanguageModel>
    {
        /// <summary>
        /// 页面进入界面回调。
        /// </summary>
        public override void OnBringIn()
        {
            // 更新LanguageItem的选中状态。
            var languageCfg = LanguageManager.SupportedLanguages;
            int i = 0;
            foreach (var item in languageCfg)
            {
                // Items are matched to languages by position, so the list must hold an item for
                // each supported language, as OnCreate builds it.
                var language = StandardModel.LanguageItemList.GetItem(i);
                language.SetUp(item.Key, item.Value);
                i++;
            }

            // The back action calls the parent's OnBringIn again.
            PopPage_SettingPage parent = ParentPage as PopPage_SettingPage;
            parent.SetFuncBack(() =>
            {
                parent.OnBringIn();
            });
        }

        /// <summary>
        /// 页面创建后回调。
        /// </summary>
        public override void OnCreate()
        {
            foreach (var item in LanguageManager.SupportedLanguages)
            {
                LanguageItem language = new LanguageItem();
                language.SetUp(item.Key, item.Value);
                StandardModel.LanguageItemList.Add(language);
            }
        }
    }
}
