/*
 * Reward entry built from a ResCost that shows its icon and amount and, when clicked, opens the
 * activity manager's reward bubble for it.
 */
using UIBinding;
using Dravinix;

namespace VelviVo
{
    public class WipeOutRewardItem : ItemContext
    {
        public string Icon { get => _privateIconProperty.GetValue(); set => _privateIconProperty.SetValue(value, ignoreEvent: false); }

        public int Amount { get => _privateAmountProperty.GetValue(); set => _privateAmountProperty.SetValue(value, ignoreEvent: false); }

        public void SetUp(ResCost resCost)
        {
            Icon = UIDataUtils.GetRewardIcon(resCost.CostType);
            Amount = resCost.CostValue;
            // The content item is rebuilt from a type:amount string, so cost type X with value 5
            // gives "X:5"; Click passes it on, so SetUp must run first.
            _contentItem = new RewardContentItem($"{resCost.CostType}:{Amount}");
        }

        public override void Click()
        {
            base.Click();
            MonoSingletonAC<ActivityManager>.Inst.ShowOARewardBubble(_contentItem, BubbleDirection.DownEndRight, 0, 0);
        }

        private RewardContentItem _contentItem;

        private readonly Property<string> _privateIconProperty = new Property<string>();
        private readonly IntProperty _privateAmountProperty = new IntProperty();
    }
}
