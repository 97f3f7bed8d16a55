/*
 * A bindable entry for one reward slot in a return login list, whose Click chooses one action from
 * a custom callback or from ItemState.
 */
using UnityEngine;
using UIBinding;
using Dravinix;

namespace VelviVo
{
    public class ReturnLoginItem : ItemContext
    {
        private readonly UIBinding.IntProperty _privateItemStateProperty = new UIBinding.IntProperty();

        public int ItemState
        {
            get { return _privateItemStateProperty.GetValue(); }
            set { _privateItemStateProperty.SetValue(value, false); }
        }

        private readonly UIBinding.IntProperty _privateDayNumProperty = new UIBinding.IntProperty();

        public int DayNum
        {
            get { return _privateDayNumProperty.GetValue(); }
            set { _privateDayNumProperty.SetValue(value, false); }
        }

        private readonly UIBinding.Property<string> _privateRewardNameProperty = new UIBinding.Property<string>();

        public string RewardName
        {
            get { return _privateRewardNameProperty.GetValue(); }
            set { _privateRewardNameProperty.SetValue(value, false); }
        }

        private readonly UIBinding.Property<string> _privateRewardIconProperty = new UIBinding.Property<string>();

        public string RewardIcon
        {
            get { return _privateRewardIconProperty.GetValue(); }
            set { _privateRewardIconProperty.SetValue(value, false); }
        }

        private readonly UIBinding.Property<Vector3> _privateRewardScaleProperty = new UIBinding.Property<Vector3>();

        public Vector3 RewardScale
        {
            get { return _privateRewardScaleProperty.GetValue(); }
            set { _privateRewardScaleProperty.SetValue(value, false); }
        }

        private readonly UIBinding.IntProperty _privateRewardNumProperty = new UIBinding.IntProperty();

        public int RewardNum
        {
            get { return _privateRewardNumProperty.GetValue(); }
            set { _privateRewardNumProperty.SetValue(value, false); }
        }

        /// <summary>
        /// Reward text turned into a RewardContentItem only when the detail bubble is shown.
        /// </summary>
        public string rwdStr;

        /// <summary>
        /// When set, this callback receives the item's PositionIndex and replaces all of the
        /// state-based handling in Click.
        /// </summary>
        public System.Action<int> onClick;

        /// <summary>
        /// Chooses one action by priority. A set onClick is called first. Otherwise ItemState 1
        /// claims the login reward at this position, and ItemState 0 shows a reward bubble that
        /// points right-up for position 0 and right-down for the rest. Any other state shows the
        /// rewards-received tip.
        /// </summary>
        public override void Click()
        {
            if (onClick != null)
            {
                onClick(PositionIndex);
            }
            else if (ItemState == 1)
            {
                ProfileMgr.ReturnProfile.ReceiveLoginReward(PositionIndex);
            }
            else if (ItemState == 0)
            {
                MonoSingletonAC<ActivityManager>.Inst.ShowOARewardBubble(new RewardContentItem(rwdStr),
                    PositionIndex == 0 ? BubbleDirection.RightUp : BubbleDirection.RightDown);
            }
            else
            {
                MonoSingletonAC<TipsMgr>.Inst.Create("RewardsReceived");
            }
        }
    }
}
