/*
 * Runs a purchase check over a list of resource costs. If the player has enough, the success
 * callback runs at once. If not, and the first cost's resource is exchangeable, a tip page listing
 * the shortfall is shown, and its action calls OnTapTryToUseDiamond to retry with diamonds.
 * Callbacks and prices are kept in singleton fields, so a new StartPurchase replaces those of any
 * pending one. The success and diamond-shortage callbacks are cleared after firing.
 */
using System;
using System.Collections.Generic;
using VelviVo;

namespace Dravinix
{
    public class PurchaseWorkflow : Singleton<PurchaseWorkflow>
    {
        private Action _onPurchaseSuccess;
        private Action _onDiamondNotEnough;
        private IList<ResCost> _priceList;

        /// <summary>
        /// 发起一个单项目的购买流程
        /// </summary>
        /// <param name="price">需要购买的商品价格</param>
        /// <param name="purchaseSuccessHandle">购买成功后需要执行的回调</param>
        public AbstractPage StartPurchase(ResCost price, Action purchaseSuccessHandle, Action diamondNotEnough = null, Action cancel = null)
        {
            // Wraps the single cost in a list so both overloads share one path.
            return StartPurchase(new List<ResCost>() {price}, purchaseSuccessHandle, diamondNotEnough, cancel);
        }

        /// <summary>
        /// 发起一个多项目的购买流程
        /// </summary>
        /// <param name="priceList">需要购买的商品价格</param>
        /// <param name="purchaseSuccessHandle">购买成功后需要执行的回调</param>
        /// <returns></returns>
        public AbstractPage StartPurchase(IList<ResCost> priceList, Action purchaseSuccessHandle,
            Action resNotEnough = null, Action cancel = null)
        {
            _onPurchaseSuccess = purchaseSuccessHandle;
            _onDiamondNotEnough = resNotEnough;
            _priceList = priceList;

            // When resources are enough, success runs immediately and null is returned, so callers
            // must accept a null page.
            if (ResHelper.IsResEnough(priceList))
            {
                CallPurchaseSuccessHandle();
                return null;
            }

            // Resources in this set cannot be made up by exchange; only the type of priceList[0]
            // is tested.
            bool CanExchangeRes(string resId)
            {
                return resId != DConstant.R_ARMedal
                       && resId != DConstant.R_ARKeel
                       && resId != DConstant.R_ChallengeCoin
                       && resId != DConstant.R_HonorCoin
                       && resId != CfgDataCollection.GetThemedEventCfgData().MedalResId
                       && !CfgDataCollection.GetChristmasActCfgData().LootItemIds.Contains(resId);
            }
            
            if (!CanExchangeRes(priceList[0].CostType))
            {
                // For a non-exchangeable shortage, only the caller's callback runs and no page is
                // shown.
                resNotEnough?.Invoke();
                return null;
            }
            
            // diamond is filled by MissingCost and shown on the tip page alongside the missing
            // items.
            var missingCostList = ResHelper.MissingCost(priceList, out var diamond);

            return ShowResNotEnough(missingCostList, diamond, OnTapTryToUseDiamond, cancel);
        }

        public AbstractPage ShowResNotEnough(List<ResCost> missingCostList, int diamond, Action handle, Action cancel = null)
        {
            // Passes name/value pairs to the page; "handle" is the action the page triggers, and
            // "onTapClose" is the close action.
            var param = PageParam.Hash(new object[]
            {
                "missingList", missingCostList,
                "diamond", diamond,
                "handle", handle,
                "onTapClose", cancel
            });
            return PageMgr.ShowTipPage("PopPage_NeedMoreMoney", param);
        }


        private void OnTapTryToUseDiamond()
        {
            // Rechecks the stored prices with the second flag set; success also reports the
            // shortfall to analytics.
            if (ResHelper.IsResEnough(_priceList, true))
            {
                CallPurchaseSuccessHandle();
                GA.GameAnalysis.GA_TryUseDiamond(ResHelper.MissingCost(_priceList));
            }
            else
            {
                // 宝石消耗不足的回调。可以让商店页面直接弹我们自己的商城而不会弹出资源不足框（红钻不足还要弹资源不足。。。）
                if (_onDiamondNotEnough != null)
                {
                    _onDiamondNotEnough();
                    _onDiamondNotEnough = null;
                }
                
                var missingCostList = ResHelper.MissingCost(_priceList);
                var diamond = ResHelper.CalDiamondForMissing(missingCostList);
                PageMgr.ShowTipPage("PopPage_NeedMoreMoney", PageParam.Hash(new object[]
                {
                    "missingList", new List<ResCost>() {new ResCost("diamond", diamond)}
                }));
            }
        }

        /// <summary>
        /// 触发购买成功的回调
        /// </summary>
        private void CallPurchaseSuccessHandle()
        {
            // Cleared after invoking so repeated taps cannot run the success action twice.
            if (_onPurchaseSuccess != null)
            {
                _onPurchaseSuccess();
                _onPurchaseSuccess = null;
            }
        }
    }
}
