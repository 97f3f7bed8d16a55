/*
 * A bindable entry of the exchange store that carries display fields plus the
 * AirbaseExchangeItemData config it was built from. The page copies config values into the bound
 * properties and then calls Refresh, which asks the profile for the exchange state of CfgItem. The
 * page reads State when the entry is tapped, and a State of 0 blocks the purchase.
 */
using System;
using Dravinix;
using UIBinding;

namespace VelviVo
{
    public class AirbaseExchangeItem : ItemContext
    {
        private readonly Property<string> _privateNameProperty = new Property<string>();
        private readonly Property<string> _privateIconProperty = new Property<string>();
        private readonly Property<int> _privateAmountProperty = new Property<int>();
        private readonly Property<int> _privateQualityProperty = new Property<int>();
        private readonly Property<int> _privateCostProperty = new Property<int>();
        private readonly Property<int> _privateStateProperty = new Property<int>();
        public string Name { get => _privateNameProperty.GetValue(); set => _privateNameProperty.SetValue(value); }
        public string Icon { get => _privateIconProperty.GetValue(); set => _privateIconProperty.SetValue(value); }
        public int Amount { get => _privateAmountProperty.GetValue(); set => _privateAmountProperty.SetValue(value); }
        public int Quality { get => _privateQualityProperty.GetValue(); set => _privateQualityProperty.SetValue(value); }
        public int Cost { get => _privateCostProperty.GetValue(); set => _privateCostProperty.SetValue(value); }
        public int State { get => _privateStateProperty.GetValue(); set => _privateStateProperty.SetValue(value); }
        public AirbaseExchangeItemData CfgItem;
        /// <summary>
        /// CfgItem must be set before this runs, since the state is looked up from it. Call it
        /// again after profile changes so that State stays current.
        /// </summary>
        public void Refresh()
        {
            State = ProfileMgr.AirbaseProfile.GetExchangeState(CfgItem);
        }

        /// <summary>
        /// Three specific resource ids get the generic resource bubble keyed by id. Every other
        /// reward opens the reward bubble with the whole reward item.
        /// </summary>
        void OnTapReward()
        {
            string resId = CfgItem.Reward.resId;
            if (resId == "SY-OL" || resId == "GC-OL" || resId == "JS-OL")
            {
                PageHepler.ShowResBubble(CfgItem.Reward.resId, BubbleDirection.Default);
            }
            else
            {
                MonoSingletonAC<ActivityManager>.Inst.ShowOARewardBubble(CfgItem.Reward, BubbleDirection.Default);
            }
        }
    }
}
