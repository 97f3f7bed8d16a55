/*
 * Runs the return activity store, with two tabs selected by BtnIndex. Tab 0 lists the
 * diamond-store goods ids held in the return profile, resolved against store config 0. Tab 1 lists
 * the goods of store config 1. DisplayItems fills one ReturnStoreItem per good with name, icon,
 * discount, prices and remaining purchases, and also sets the page's refresh button state. It
 * reruns on tab change and on each "UserProfileUpdate" message. Buying opens a market confirmation
 * popup whose success callback sends the purchase to the profile. Refreshing the diamond store is
 * free the first time, costs diamonds afterwards and is capped by a config count.
 */
using System;
using System.Collections.Generic;
using UIBinding;
using Dravinix;
using Dravinix.GameFramework;
using Dravinix.ICFG;
using static Dravinix.ProfileMgr;

namespace VelviVo
{
    /// <summary>
    /// 回归活动：商城
    /// Auto-generated binding code by PageGenerator on 2023-11-09 12:55:57
    /// </summary>
    public class ReturnStoreItem : ItemContext
    {
        [AutoBinding] public string RewardName;
        [AutoBinding] public string RewardIcon;
        [AutoBinding] public string Discount;
        [AutoBinding] public int RewardNum;
        [AutoBinding] public string LimitCnt;
        [AutoBinding] public bool CanBuy;
        [AutoBinding] public int CostNum;
        [AutoBinding] public int BtnIndex;
        [AutoBinding] public bool IsEnough;
        [AutoBinding] public int OriCostNum;

        /// <summary>
        /// Set by ReturnActivity_Store.DisplayItems and read by Click.
        /// </summary>
        public int itemId;
        public ResCost cost;
        public MarketRecItem marketItem;
        public override void Click()
        {
            if (CanBuy)
            {
                // The local function Callback is passed as OnSuccess, so it reads this item's
                // BtnIndex and itemId at the moment it runs.
                var param = PageParam.Hash("Item", marketItem, "Cost", cost, "OnSuccess",
                    (Action)Callback);
                PageMgr.ShowPopPage("PopPage_MarketConfirmPage", param);
                void Callback()
                {
                    ProfileMgr.ReturnProfile.BuyStoreItem(BtnIndex, itemId).OnRequestSuccess(t =>
                    {
                        // The analytics event is sent only after the buy request succeeds.
                        GA.GameAnalysis.GA_ReturnStoreBuy(BtnIndex, itemId);
                    });
                }
            }
            else
            {
                // CanBuy is false once the recorded buys reach the config times limit.
                MonoSingletonAC<TipsMgr>.Inst.Create("PurchaseLimitReachedTip");
            }
        }
    }

    /// <summary>
    /// 回归活动：商城
    /// Auto-generated binding code by PageGenerator on 2023-11-09 12:55:57
    /// </summary>
    public class ReturnActivity_Store : AbstractPage
    {
        /// <summary>
        /// Copied from the profile on each display and read by OnTapRefresh to choose which dialog
        /// to show.
        /// </summary>
        private int curRefreshCnt;
        [AutoBinding] public int BtnIndex;
        [AutoBinding] public bool CanRefresh;
        [AutoBinding] public string RefreshText;
        [AutoBinding] public int CostNum;
        [AutoBinding] public bool IsEnough;
        [AutoBinding] public Collection<ReturnStoreItem> ItemList { get; } = new Collection<ReturnStoreItem>();

        public override void OnCreate()
        {
        }

        public override void OnBringIn()
        {
            curRefreshCnt = 0;
            // Opens tab 0 with a boxed int, the same shape as a tap parameter, and performs the
            // first display before the listener is added.
            OnTapTopBtn(new object[] { 0 });
            Messenger.AddListener("UserProfileUpdate", DisplayItems);
        }

        public override void OnDismiss(bool destroyed)
        {
            Messenger.RemoveListener("UserProfileUpdate", DisplayItems);
        }

        public void OnTapTopBtn(object[] param)
        {
            if (param.Length > 0)
            {
                // param[0] must be a boxed int.
                BtnIndex = (int)param[0];
                DisplayItems();
            }
        }

        private void DisplayItems()
        {
            curRefreshCnt = ProfileMgr.ReturnProfile.RefreshCnt;
            var TotalRefreshCnt = CfgDataCollection.GetMiscCfgData().ReturnStoreRefreshCnt;
            // The text is "FreeRefresh" when no refreshes are used, "RefreshUsedUp" when all are
            // used, and empty otherwise.
            RefreshText = curRefreshCnt == 0 ? LanguageManager.GetValue("FreeRefresh") : (curRefreshCnt == TotalRefreshCnt ? LanguageManager.GetValue("RefreshUsedUp") : string.Empty);
            CanRefresh = curRefreshCnt < TotalRefreshCnt;
            // Each used refresh adds 10 diamonds to the cost: 0 used costs 0, and 2 used costs 20.
            CostNum = 10 * curRefreshCnt;
            IsEnough = ResHelper.IsResEnough("diamond", CostNum, false);

            List<ReturnStoreInfo> storeInfo = new List<ReturnStoreInfo>();

            if (BtnIndex == 0)
            {
                // 签到宝石商店，商品是变化的。
                var items = ProfileMgr.ReturnProfile.GetDiamondStoreGoods();
                for (int i = 0; i < items.Count; i++)
                {
                    // The profile supplies goods ids, and each one is resolved against config
                    // store 0.
                    storeInfo.Add(CfgDataCollection.GetReturnCfgData().GetStoreItem(0, items[i]));
                }
            }
            else
            {
                // Replaces the empty list with the fixed goods list of config store 1.
                storeInfo = CfgDataCollection.GetReturnCfgData().GetStoreGoods(1);
            }

            for (int i = 0; i < storeInfo.Count; i++)
            {
                var t = UIBindingHelper.GetItem(i, ItemList);
                var cfg = storeInfo[i];
                // Builds a reward string in the form "resId:resAmt".
                var reward = new RewardContentItem(cfg.resId + ":" + cfg.resAmt);
                t.BtnIndex = BtnIndex;
                t.RewardName = LocalizeUtils.GetRewardResName(reward);
                t.RewardIcon = UIDataUtils.GetRewardIcon(reward, false);
                // The scale is divided by 10 and used as a language key. For example, a scale of 8
                // gives "0.8".
                t.Discount = LanguageManager.GetValue(((float)cfg.scale / 10).ToString());
                t.RewardNum = reward.amount;
                // The profile numbers stores from one (BtnIndex + 1), while config stores are
                // numbered from zero.
                var buyTimes = ProfileMgr.ReturnProfile.GetStoreGoodBuyTime(BtnIndex + 1, cfg.id);
                t.CanBuy = buyTimes < cfg.times;
                // For example, times 5 with 2 bought shows the PurchaseLimit label followed by
                // "3/5". At 5 bought it shows "SoldOut".
                t.LimitCnt = t.CanBuy ? LanguageManager.GetAddColonValue("PurchaseLimit") + (cfg.times - buyTimes) + "/" + cfg.times : LanguageManager.GetValue("SoldOut");
                t.CostNum = cfg.price;
                t.OriCostNum = cfg.originalPrice;
                t.itemId = cfg.id;
                // The cost uses the unified price resource and the current price. OriCostNum is
                // only displayed.
                t.cost = new ResCost(ResHelper.UnifyResId(cfg.priType), cfg.price);
                t.IsEnough = ResHelper.IsResEnough(t.cost, false);
                t.marketItem = new MarketRecItem(cfg, reward, buyTimes);
                // 见配置页签“回归主题优惠商店：DiamondShop,NormalShop” 对应页签
                t.marketItem.Index1 = BtnIndex;
                t.marketItem.Index2 = cfg.id;
            }
            PageHepler.RemoveMoreoutItem(storeInfo.Count, ItemList);
        }

        public void OnTapRefresh()
        {
            if (CanRefresh)
            {
                var price = new ResCost("diamond", CostNum);
                // The first refresh, which costs 0, uses a plain dialog. Later refreshes use the
                // pay page, which shows the price. Both run the purchase workflow and refresh the
                // store only in its success callback.
                if (curRefreshCnt == 0)
                {
                    DialogPage.Show("Tip", "RefreshConfirmMsg", string.Empty, "Cancel", null,
                        "RefreshUp", () => { Singleton<PurchaseWorkflow>.Inst.StartPurchase(price, () =>
                            {
                                ProfileMgr.ReturnProfile.RefreshDiamondStore();
                                MonoSingletonAC<TipsMgr>.Inst.Create("RefreshedSuccessful", UnityEngine.Color.white);
                            }); }, true, true, null, "H_BTN_Red_S");
                }
                else
                {
                    PayConfirmPage.ShowPayPage("Tip", "RefreshConfirmMsg", string.Empty, "Cancel", null,
                        price, () => { Singleton<PurchaseWorkflow>.Inst.StartPurchase(price, () =>
                            {
                                ProfileMgr.ReturnProfile.RefreshDiamondStore();
                                MonoSingletonAC<TipsMgr>.Inst.Create("RefreshedSuccessful", UnityEngine.Color.white);
                            }); }, "RefreshUp", true, true, null);
                }
            }
            else
            {
                // Shown once curRefreshCnt has reached the configured total.
                MonoSingletonAC<TipsMgr>.Inst.Create("RefreshUsedUpTip");
            }
        }
    }
}
