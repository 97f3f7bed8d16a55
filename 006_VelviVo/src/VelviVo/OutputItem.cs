/*
 * A bindable list row for one reward entry: its icon, amount and icon-box values live in UI
 * binding properties, and a tap shows a reward bubble through the activity manager. The caller
 * fills rewardItem and direction when it builds the row, and Click passes both on unchanged.
 */
using System;
using UIBinding;

namespace VelviVo
{
    public class OutputItem : ItemContext
    {
        public Dravinix.RewardContentItem rewardItem;
        public String Icon
        {
            get { return _privateIconProperty.GetValue(); }
            set { _privateIconProperty.SetValue(value); }
        }
        public int Amount
        {
            get { return _privateAmountProperty.GetValue(); }
            set { _privateAmountProperty.SetValue(value); }
        }
        public BubbleDirection direction;
        public String IconBox
        {
            get { return _privateIconBoxProperty.GetValue(); }
            set { _privateIconBoxProperty.SetValue(value); }
        }
        readonly UIBinding.Property<String> _privateIconProperty = new UIBinding.Property<String>();
        readonly UIBinding.IntProperty _privateAmountProperty = new UIBinding.IntProperty();
        readonly UIBinding.Property<string> _privateIconBoxProperty = new UIBinding.Property<string>();

        public override void Click()
        {
            // The base click handling runs first, then the bubble is shown for whatever reward was
            // stored last, so a row reused for another reward must have rewardItem overwritten.
            base.Click();
            Dravinix.MonoSingletonAC<Dravinix.ActivityManager>.Inst.ShowOARewardBubble(rewardItem, direction);
        }
    }
}
