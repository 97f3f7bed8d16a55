/*
 * Holds the bindable list of language rows that Setting_Language fills on creation and refreshes
 * on each entry.
 */
namespace VelviVo
{
    /// <summary>
    /// 设置-语言Model。
    /// </summary>
    public class Setting_LanguageModel : AbstractModel
    {
        public Setting_LanguageModel(AbstractPage basePage) : base(basePage)
        {
        }

        /// <summary>
        /// 语言选择列表。
        /// </summary>
        public UIBinding.Collection<LanguageItem> LanguageItemList => _privateLanguageItemList;
        private readonly UIBinding.Collection<LanguageItem> _privateLanguageItemList = new UIBinding.Collection<LanguageItem>();
    }
}
