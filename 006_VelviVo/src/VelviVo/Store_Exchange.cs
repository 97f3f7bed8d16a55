/*
 * Honor coin exchange store page that splits the honor store config list into two bound
 * collections: FJ entries go to PlaneList and everything else to MarketItemList. Refresh runs on
 * bring-in and again on every UserProfileUpdate until OnDismiss removes the listener, so ownership
 * flags follow profile changes. Each entry gets the config tuple and a 1-based Id that its Click
 * sends with the exchange request.
 */
using System.Collections.Generic;
using UIBinding;
using UnityEngine.UI;
using Dravinix;

namespace VelviVo
{
    public class Store_Exchange : AbstractPage
    {
        public Collection<StoreExchangeItem> MarketItemList { get; } = new Collection<StoreExchangeItem>();
        public Collection<StoreExchangeItem> PlaneList { get; } = new Collection<StoreExchangeItem>();

        public ScrollRect scrollRect;
        public override void OnCreate()
        {
        }

        public override void OnBringIn()
        {
            Messenger.AddListener("UserProfileUpdate", Refresh);
            Refresh();
            // scrollRect is optional; when set, each bring-in scrolls to the top.
            if (scrollRect != null)
            {
                scrollRect.verticalNormalizedPosition = 1f;
            }
        }

        public override void OnDismiss(bool destroyed)
        {
            Messenger.RemoveListener("UserProfileUpdate", Refresh);
        }

        public void Refresh()
        {
            List<(RewardContentItem, int)> list = CfgDataCollection.GetHonorStoreCfgData().ItemList;
            int planeIndex = 0;
            int marketItemIndex = 0;
            // Each collection keeps its own running index, while Id is the 1-based position in the
            // full list: with [plane, item, plane] the planes get Ids 1 and 3 at PlaneList indices
            // 0 and 1, and the item gets Id 2 at index 0.
            for (int i = 0; i < list.Count; i++)
            {
                var (rewardContentItem, price) = list[i];
                if (rewardContentItem.k1 == "FJ")
                {
                    string code = rewardContentItem.k2;
                    var item = PlaneList.GetOrAddItem(planeIndex++);
                    item.Config = list[i];
                    item.Id = i + 1;
                    item.ItemName = LocalizeUtils.GetPlaneFullName(code);
                    // Planes show an amount of 0 and take their category from the plane info
                    // config; IsOwned is set only for them.
                    item.ItemAmount = 0;
                    item.Price = price;
                    item.Icon = UIDataUtils.GetPlaneTexturePath(code);
                    item.Category = (int)CfgDataCollection.GetPlaneEtcInfoCfgData().GetPlaneCategory(code);
                    item.IsOwned = ProfileMgr.PlaneProfile.IsPlaneOwned(code);
                }
                else
                {
                    var item = MarketItemList.GetOrAddItem(marketItemIndex++);
                    item.Config = list[i];
                    item.Id = i + 1;
                    item.ItemName = LocalizeUtils.GetRewardResName(rewardContentItem);
                    item.ItemAmount = rewardContentItem.amount;
                    item.Price = price;
                    item.Icon = UIDataUtils.GetRewardIcon(rewardContentItem);
                    // Market items use -1 as category, and IsRare is set only for them.
                    item.Category = -1;
                    var code = rewardContentItem.k2;
                    var wp = CfgDataCollection.GetWeaponPropertyCfgData().GetWeaponProperty(code);
                    // A code with no weapon property counts as not rare.
                    item.IsRare = wp?.IsRare() ?? false;
                }
            }
        }
    }
}
