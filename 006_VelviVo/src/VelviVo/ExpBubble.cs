/*
 * Fills the role experience tip bubble each time it opens: a localized title and message, plus
 * three list entries, each with a fixed icon sprite name and a localized label.
 */
using UIBinding;
using Dravinix;

namespace VelviVo
{
    public class ExpBubble : AbstractBubble
    {
        protected readonly Property<string> _privateTitleProperty = new();

        [UIProperty]
        public string Title { get => this._privateTitleProperty.GetValue(); set => this._privateTitleProperty.SetValue(value); }
        protected readonly Property<string> _privateMsgProperty = new();

        [UIProperty]
        public string Msg { get => this._privateMsgProperty.GetValue(); set => this._privateMsgProperty.SetValue(value); }


        [UIProperty]
        public Collection<ExpBubbleItem> ItemList { get; } = new Collection<ExpBubbleItem>();
        public override void OnBringIn()
        {
            base.OnBringIn();
            // Texts come from LanguageManager keys, so they are looked up again on each opening.
            this.Title = LanguageManager.GetValue("RoleExp");
            this.Msg = LanguageManager.GetValue("TapTipRoleExp");
            // The loop fills exactly indexes 0 to 2, and the switch pairs each index with one icon
            // and one language key. Adding an entry needs both a higher loop bound and a new case.
            for (int i = 0; i < 3; ++i)
            {
                ExpBubbleItem item = UIBindingHelper.GetItem<ExpBubbleItem>(i, this.ItemList);
                switch (i)
                {
                    case 0:
                        item.Icon = "Bottom_Icon_Blueprint";
                        item.Name = LanguageManager.GetValue("UpgradeBlueprint");
                        break;
                    case 1:
                        item.Icon = "Bottom_Icon_Armory";
                        item.Name = LanguageManager.GetValue("UpgradeTechnology");
                        break;
                    case 2:
                        item.Icon = "Bottom_Icon_Fight";
                        item.Name = LanguageManager.GetValue("Battle");
                        break;
                }
            }
        }
    }

}
