/*
 * Popup that lists the rewards of an IAP product. Show packs a title and the product's reward list
 * into page params, OnBringIn reads them back, and ShowRewards fills one bound RewardDetailItem
 * row per reward.
 */
using System.Collections.Generic;
using UnityEngine;
using Dravinix;
using UIBinding;

namespace VelviVo
{
    public class IAPGiftRewardsPage : AbstractPage
    {
        private readonly Property<string> _privateTitleProperty = new Property<string>();
        public string Title {
            get => _privateTitleProperty.GetValue();
            set => _privateTitleProperty.SetValue(value, false);
        }


        private readonly Collection<RewardDetailItem> _privateRewardList = new Collection<RewardDetailItem>();
        public Collection<RewardDetailItem> RewardList {
            get => _privateRewardList;
        }

        public override void OnCreate()
        {
            
        }

        public override void OnBringIn()
        {
            // Each param is read with a fallback: an empty title, or a null reward list.
            Title = LocalizeUtils.ToTitleUpper(Param.TryPopGet("title", string.Empty));
            var rewards = Param.TryPopGet("rewards", default(List<RewardContentItem>));
            ShowRewards(rewards);
        }

        private void ShowRewards(List<RewardContentItem> list)
        {
            int currCnt = 0;
            if (list != null)
            {
                for (int i = 0; i < list.Count; i++)
                {
                    // The row at index i of RewardList is paired with the reward at the same
                    // index.
                    var item = UIBindingHelper.GetItem<RewardDetailItem>(i, RewardList);
                    var reward = list[i];
                    item.ItemIcon = UIDataUtils.GetRewardIcon(reward, true);
                    item.ItemName = LocalizeUtils.GetRewardResName(reward);
                    item.NameColor = Color.white;
                    item.ItemAmount = (reward.amount);
                    currCnt++;
                }
            }
            // Receives the number of rows filled as the bound for RewardList; that number is 0
            // when the list is null.
            PageHepler.RemoveMoreoutItem(currCnt, RewardList);
        }

        public static void Show(string title, IAPProduct product)
        {
            PageMgr.ShowPopPage("IAPGiftRewardsPage", PageParam.Hash("title", title, "rewards", product.Res));
        }
    }
}
