/*
 * Popup listing the returning-player rewards and linking to the return activity popup.
 * DisplayItems splits the ReturnPopReward config string on commas and fills one ReturnRechargeItem
 * per segment, so "a,b" gives items at indexes 0 and 1.
 */
using System;
using Dravinix;
using UIBinding;

namespace VelviVo
{
    public class PopPage_ReunionAirBattle : AbstractPage
    {
        public Collection<ReturnRechargeItem> ItemList
        {
            get => _privateItemList;
        }

        private readonly Collection<ReturnRechargeItem> _privateItemList = new Collection<ReturnRechargeItem>();

        public override void OnCreate()
        {
        }

        public override void OnBringIn()
        {
            DisplayItems();
        }

        private void DisplayItems()
        {
            var contents = CfgDataCollection.GetMiscCfgData().ReturnPopReward.Split(',');
            for (int i = 0; i < contents.Length; i++)
            {
                var item = UIBindingHelper.GetItem<ReturnRechargeItem>(i, ItemList);
                // Each segment is parsed into a RewardContentItem that supplies the icon, amount
                // and localized name.
                var content = new RewardContentItem(contents[i]);
                item.RewardIcon = UIDataUtils.GetRewardIcon(content);
                item.RewardNum = content.amount;
                item.rewardItem = content;
                item.Name = LocalizeUtils.GetRewardResName(content);
            }
        }
        

        public void OnTapReutnBtn()
        {
            // The activity popup is opened before this one closes.
            PageMgr.ShowPopPage("PopPage_ReturnActivity");
            OnTapClose();
        }
    }
}
