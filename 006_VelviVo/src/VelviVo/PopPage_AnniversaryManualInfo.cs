/*
 * Displays the anniversary manual's total rewards. Each configured reward becomes a list item that
 * stores its RewardContentItem, so tapping the item shows a detail bubble to the right. Two
 * private handlers show upward bubbles for fixed reward strings.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UGUIBinding;
using Dravinix;

namespace VelviVo
{
    /// <summary>
    /// One reward cell. Res must be set for Click to show anything, and OnBringIn sets it together
    /// with the display fields.
    /// </summary>
    public class AnniversaryManualInfoItem : UIBinding.ItemContext
    {
        private readonly UIBinding.Property<string> _privateIconProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Property<int> _privateAmountProperty = new UIBinding.Property<int>();
        private readonly UIBinding.Property<string> _privateNameProperty = new UIBinding.Property<string>();
        public RewardContentItem Res;

        public string Icon { get { return _privateIconProperty.GetValue(); } set { _privateIconProperty.SetValue(value); } }
        public int Amount { get { return _privateAmountProperty.GetValue(); } set { _privateAmountProperty.SetValue(value); } }
        public string Name { get { return _privateNameProperty.GetValue(); } set { _privateNameProperty.SetValue(value); } }

        public override void Click()
        {
            MonoSingletonAC<ActivityManager>.Inst.ShowOARewardBubble(Res, BubbleDirection.Right);
        }
    }

    public class PopPage_AnniversaryManualInfo : AbstractPage
	{
        /// <summary>
        /// Unlike the other binding fields, this collection is not readonly, though only the
        /// RewardList getter reads it.
        /// </summary>
        private UIBinding.Collection<AnniversaryManualInfoItem> _privateRewardList = new UIBinding.Collection<AnniversaryManualInfoItem>();
		private readonly UIBinding.Property<string> _privateDynamicProperty = new UIBinding.Property<string>();
        public UIBinding.Collection<AnniversaryManualInfoItem> RewardList { get { return _privateRewardList; } }
        public string Dynamic { get { return _privateDynamicProperty.GetValue(); } set { _privateDynamicProperty.SetValue(value); } }

        public override void OnCreate()
        {
        }

        /// <summary>
        /// Rows are filled in the enumeration order of RewardSumDict, and each reward value fills
        /// the icon, name, amount and the Res used by Click.
        /// </summary>
        public override void OnBringIn()
        {
            Dynamic = "BQ_209|24";
            var i = 0;
            foreach (var reward in CfgDataCollection.GetAnniversaryManualCfgData().RewardSumDict)
            {
                var item = UIBinding.UIBindingHelper.GetItem(i++, RewardList);
                item.Icon = UIDataUtils.GetRewardIcon(reward.Value);
                item.Name = LocalizeUtils.GetRewardResName(reward.Value);
                item.Amount = reward.Value.amount;
                item.Res = reward.Value;
            }
        }

        /// <summary>
        /// These handlers build the reward from a fixed reward string instead of reading config,
        /// and both bubbles point upward.
        /// </summary>
        private void ClickItem()
        {
            MonoSingletonAC<ActivityManager>.Inst.ShowOARewardBubble(new RewardContentItem("BQ-209:1"), BubbleDirection.Up);
        }
        
        private void ClickPlane()
        {
            MonoSingletonAC<ActivityManager>.Inst.ShowOARewardBubble(new RewardContentItem("FJ-ID-S122:1"), BubbleDirection.Up);
        }
    }
}
