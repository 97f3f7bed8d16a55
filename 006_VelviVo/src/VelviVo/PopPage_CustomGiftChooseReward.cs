/*
 * Lets the player pick one optional reward for a slot of a custom gift box. OnBringIn reads the
 * box and slot indices from Param, fills one list item per optional reward in the box's config and
 * trims the rest. Picking an item sends the choice to the server and closes the page.
 */
using UGUIBinding;
using UIBinding;
using UnityEngine;
using Dravinix;

namespace VelviVo
{
    public class PopPage_CustomGiftChooseReward : AbstractPage
    {
        private CustomGiftCfgItem _customGiftCfgItem;
        private int _boxIdx;
        private int _slotIdx;
        public string Title { get { return _privateTitleProperty.GetValue(); } set { _privateTitleProperty.SetValue(value); } }
        public Collection<CustomGiftChooseItem> ItemList { get { return _privateItemList; } }

        private readonly Property<string> _privateTitleProperty = new Property<string>();
        private readonly Collection<CustomGiftChooseItem> _privateItemList = new Collection<CustomGiftChooseItem>();

        public override void OnCreate()
        {
            Title = LanguageManager.GetValue("SelectableReward");
            // Subscribed once in OnCreate, so repeated showings do not add handlers.
            ItemList.OnItemSelect += OnItemSelected;
        }

        public override void OnBringIn()
        {
            _boxIdx = Param.GetInt("boxIdx");
            _slotIdx = Param.GetInt("slotIdx");
            _customGiftCfgItem = CfgDataCollection.GetCustomGiftCfgData().GetItem(_boxIdx);
            // Reuses existing list items by index; RemoveMoreoutItem then drops any left over from
            // a box with more rewards.
            for (int i = 0; i < _customGiftCfgItem.OptionalRewardList.Count; i++)
            {
                var item = UIBindingHelper.GetItem(i, ItemList);
                item.SetUp(_customGiftCfgItem.OptionalRewardList[i]);
            }
            PageHepler.RemoveMoreoutItem(_customGiftCfgItem.OptionalRewardList.Count, ItemList);
            // Clears the previous pick so the list opens with nothing selected.
            ItemList.SelectedItem = null;
        }

        private async void OnItemSelected(ItemContext itemcontext)
        {
            // The chosen item's zero-based position is sent as the reward index; the analytics
            // call below adds 1.
            var response = await Client.BlockedRequest("OALogic:ChooseReward", _boxIdx, _slotIdx, itemcontext.PositionIndex);
            if (response.Success)
            {
                GA.GameAnalysis.GA_ExclusiveCustomGiftPack_Displayed(_boxIdx, itemcontext.PositionIndex + 1);
            }

            // Closes the page whether or not the request succeeded.
            Hide();
        }
    }

    
    public class CustomGiftChooseItem : ItemContext
    {
        public string Icon { get { return _privateIconProperty.GetValue(); } set { _privateIconProperty.SetValue(value); } }
        public int Amount { get { return _privateAmountProperty.GetValue(); } set { _privateAmountProperty.SetValue(value);} }

        private RewardContentItem _item;

        private readonly Property<string> _privateIconProperty = new Property<string>();
        private readonly Property<int> _privateAmountProperty = new Property<int>();

        public void SetUp(RewardContentItem item)
        {
            Icon = UIDataUtils.GetRewardIcon(item);
            Amount = item.amount;
            _item = item;
        }
    }
}
