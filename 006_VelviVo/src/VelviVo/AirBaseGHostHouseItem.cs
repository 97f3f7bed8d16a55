/*
 * A bindable list item for one reward slot of the house popup. The page fills Opened, Icon, Name,
 * Num and the reward itself, and the item turns a tap into either a claim or an info bubble.
 */
using UIBinding;
using Dravinix;

namespace VelviVo
{
    public class AirBaseGHostHouseItem : ItemContext
    {
        private readonly Property<bool> _privateOpenedProperty = new Property<bool>();
        private readonly Property<string> _privateIconProperty = new Property<string>();
        private readonly Property<string> _privateNameProperty = new Property<string>();
        private readonly Property<string> _privateNumProperty = new Property<string>();
        public bool Opened { get => _privateOpenedProperty.GetValue(); set => _privateOpenedProperty.SetValue(value); }
        public string Icon { get => _privateIconProperty.GetValue(); set => _privateIconProperty.SetValue(value); }
        public string Name { get => _privateNameProperty.GetValue(); set => _privateNameProperty.SetValue(value); }
        public string Num { get => _privateNumProperty.GetValue(); set => _privateNumProperty.SetValue(value); }
        public RewardContentItem RewardContentItem;
        /// <summary>
        /// Claims this slot's reward by PositionIndex. The claim is passed as a callback to
        /// PageHepler.CheckExceedBeforeAdd together with the reward's resId and amount, so it runs
        /// only if that check calls back. RewardContentItem must be set by the page first.
        /// </summary>
        public void OnTapSelect()
        {
            // 选择领取道具
            PageHepler.CheckExceedBeforeAdd(RewardContentItem.resId, RewardContentItem.amount,
            () => {
                ProfileMgr.AirBaseGHostHouseProfile.ReceiveReward(PositionIndex);
            }, ResAddType.Receive);
        }

        /// <summary>
        /// Shows the reward's detail bubble instead of claiming it.
        /// </summary>
        public override void Click()
        {
            MonoSingletonAC<ActivityManager>.Inst.ShowOARewardBubble(RewardContentItem, BubbleDirection.DownRight);
        }
    }
}
