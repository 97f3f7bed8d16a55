using UIBinding;
using Dravinix;

namespace VelviVo
{
    /// <summary>
    /// One key-reward cell. It keeps the reward so a tap can show its bubble.
    /// </summary>
    public class SeasonManualAtLeastRewardContext : ItemContext
    {
        public string Icon
        {
            get { return _privateIconProperty.GetValue(); }
            set { _privateIconProperty.SetValue(value); }
        }
        private readonly Property<string> _privateIconProperty = new Property<string>();

        public int Amt
        {
            get { return _privateAmtProperty.GetValue(); }
            set { _privateAmtProperty.SetValue(value); }
        }
        private readonly IntProperty _privateAmtProperty = new IntProperty();

        public string ItemName
        {
            get { return _privateItemNameProperty.GetValue(); }
            set { _privateItemNameProperty.SetValue(value); }
        }
        private readonly Property<string> _privateItemNameProperty = new Property<string>();

        public RewardContentItem RewardContentItem { get; private set; }

        public void SetItem(RewardContentItem item)
        {
            RewardContentItem = item;

            Icon = UIDataUtils.GetRewardIcon(item, false);
            Amt = item.amount;

            // Blueprint ids name the item by the text after the prefix. "LTJZ_" is 5 characters
            // and "LTZHK_" is 6, so "LTJZ_S1" passes "S1". Each Substring count must match its
            // prefix length.
            if (item.k2.StartsWith("LTJZ_"))
            {
                ItemName = LanguageManager.GetValue("BlueprintScrollTitle", item.k2.Substring(5));
            }
            else if (item.k2.StartsWith("LTZHK_"))
            {
                ItemName = LanguageManager.GetValue("BlueprintCardTitle", item.k2.Substring(6));
            }
            else
            {
                ItemName = LocalizeUtils.GetRewardResName(item);
            }
        }
    }

}
