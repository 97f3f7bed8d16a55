/*
 * Lists the contents of a gift in a fixed type order, with a purchase button when buy data is
 * passed. OnBringIn reads Title, BuyData, GoodsItem and equipNat from Param, sorts the rewards
 * with Compare and fills the model's GoodsItem cells. OnDismiss clears Param.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Dravinix;
using DG.Tweening;
using UIBinding;

namespace VelviVo
{
    public class PopPage_StoreGiftInfo: AbstractPage<PopPage_StoreGiftInfoModel>
    {
        /// <summary>
        /// Lower numbers sort first. A key is either k1 alone or k1 and k2 joined by an underscore.
        /// </summary>
        private readonly Dictionary<string, int> itemSortIndexDict = new Dictionary<string, int>()
        {
            {"FJ", 1},
            {"LT", 2},
            {"DD", 3},
            {"JP", 4},
            {"chest", 5},
            {"R_diamond", 6},
            {"R_gold", 7},
            {"R_CKey", 8},
            {"LJ", 9},
            {"R_T1", 10},
            {"MK", 11},
            {"R_AX", 12},
            {"E", 13},
            
        };


        public override void OnCreate()
        {
            StandardModel.Price = new CostItem();
        }

        /// <summary>
        /// The bare k1 is tried before the k1_k2 form. For example, k1 "R" with k2 "gold" misses on
        /// "R" and finds "R_gold" = 7. A type found under neither key gets 0 and so sorts ahead of
        /// every listed type.
        /// </summary>
        private int GetSortIndex(RewardContentItem item)
        {
            if(itemSortIndexDict.ContainsKey(item.k1))
            {
                return itemSortIndexDict[item.k1];
            }
            var key = item.k1 + "_" + item.k2;
            if (itemSortIndexDict.ContainsKey(key))
            {
                return itemSortIndexDict[key];
            }

            return 0;
        }

        public int Compare(RewardContentItem x, RewardContentItem y)
        {
            int sortX = GetSortIndex(x);
            int sortY = GetSortIndex(y);
            if (sortX > sortY)
            {
                return 1;
            }
            else if (sortX < sortY)
            {
                return -1;
            }
            return 0;
        }

        public override void OnBringIn()
        {
            if (IsReturning)
            {
                // 返回来的时候 不做 任何事情
                return;
            }
            if (Param.ContainsKey("Title"))
            {
                StandardModel.Title = LocalizeUtils.ToTitleUpper(LanguageManager.GetValue(Param["Title"].ToString()));
            }
            else
            {
                // 信息
                StandardModel.Title = LocalizeUtils.ToTitleUpper(LanguageManager.GetValue("GiftContent"));
            }

            if (Param.ContainsKey("BuyData"))
            {
                var buyData = (BuyData) Param["BuyData"];
                StandardModel.Price.Refresh(buyData.Price);
                StandardModel.onTapPurchase = buyData.OnClickBuy;
                StandardModel.IsPurchasePage = true;
            }
            else
            {
                StandardModel.onTapPurchase = null;
                StandardModel.IsPurchasePage = false;
            }

            // The list is sorted in place, so the caller's list is reordered too. List.Sort is not
            // stable, so items with the same sort index may change their relative order.
            List<RewardContentItem> list = Param["GoodsItem"] as List<RewardContentItem>;
            int equipNat = Param.TryPopGet("equipNat", -1);

            list.Sort(Compare);
            // 处理 当前的 GoodsItem
            var iconList = StandardModel.GoodsItemList;
            int currItemCnt = iconList.Count;
            int targetItemCnt = list.Count;
            // Cells are reused by position. With 5 existing cells and 3 rewards, cells 0-2 are set
            // up and shown, and cells 3-4 are set inactive rather than removed.
            int totalItemCnt = Mathf.Max(currItemCnt, targetItemCnt);
            for (int i = 0; i < totalItemCnt; i++)
            {
                var goods = iconList.GetOrAddItem(i);
                if (i < targetItemCnt)
                {
                    goods.SetUp(list[i], equipNat);
                    goods.Active = true;
                }
                else
                {
                    goods.Active = false;
                }
            }
        }

        public override void OnDismiss(bool destroyed)
        {
            Param.Clear();
        }
    }
}
