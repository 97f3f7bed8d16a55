/*
 * Runs the discount store page, filling three lists in its model (gold packages, diamond products
 * and market slots) and reusing pooled entries by index. OnBringIn subscribes to profile updates
 * and starts a once-per-second coroutine that counts down to the next market refresh. OnDismiss
 * undoes both, so the two must stay paired. After the page has come in, an optional To parameter
 * scrolls to a section once and is then cleared.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UIBinding;
using Dravinix;
using UnityEngine;
using UnityEngine.UI;

namespace VelviVo
{
    public class Store_Discount : AbstractPage<Store_DiscountModel>
    {
        public ScrollRect scrollRect;
        public RectTransform vgRecommendRectTf;
        public RectTransform vgRecommendRTSRectTf;

        public RectTransform DiamondPackage;

        public float offsetY = 20;

        private Coroutine secRefreshCoroutine;

        public override void OnCreate()
        {
        }

        public override void OnBringIn()
        {
            // Every profile update refills all three lists; OnDismiss removes the listener again.
            Messenger.AddListener("UserProfileUpdate", Refresh);
            secRefreshCoroutine = StartCoroutine(SecRefresh());
            MarketReFresh();
            Refresh();

            if (scrollRect != null)
            {
                // A value of 1 is the top of a vertical ScrollRect, so the page opens scrolled to
                // the top.
                scrollRect.verticalNormalizedPosition = 1;
            }
        }

        public override void OnDismiss(bool destroyed)
        {
            Messenger.RemoveListener("UserProfileUpdate", Refresh);
            // Stopped and nulled so that a later OnBringIn runs exactly one countdown.
            if (secRefreshCoroutine != null)
            {
                StopCoroutine(secRefreshCoroutine);
                secRefreshCoroutine = null;
            }
        }

        public override void OnFinishBringIn()
        {
            PreScrollMove();
        }

        public void PreScrollMove()
        {
            if (Param.ContainsKey("To"))
            {
                StoreViewType storeViewType = (StoreViewType) Param["To"];
                if (storeViewType == StoreViewType.DIAMOND)
                {
                    StartCoroutine(ScrollMove((int) storeViewType, DiamondPackage));
                }
                else
                {
                    StartCoroutine(ScrollMove((int) storeViewType));
                }

                // Removed here and cleared from the parent's parameters so the jump happens only
                // on this bring-in.
                Param.Remove("To");
                if (ParentPage != null)
                {
                    ParentPage.Param.Clear();
                }
            }
        }

        public void ScrollInternal(int index)
        {
            // Indices outside the content's children are ignored. DIAMOND scrolls to the
            // DiamondPackage transform instead of the child at that index.
            if (index >= 0 && index < scrollRect.content.childCount)
            {
                if (index == (int) StoreViewType.DIAMOND)
                {
                    StartCoroutine(ScrollMove(index, DiamondPackage));
                }
                else
                {
                    StartCoroutine(ScrollMove(index));
                }
            }
        }

        private IEnumerator ScrollMove(int index, RectTransform rect = null)
        {
            // The target is picked and measured only after end-of-frame waits, not during the call
            // that started the coroutine.
            yield return Yielders.EndOfFrame;
            RectTransform rectTransform = rect == null
                ? scrollRect.content.GetChild(index).transform as RectTransform
                : rect;
            yield return Yielders.EndOfFrame;
            // Y offset is half of (viewport height minus target height minus twice offsetY). With
            // viewport 1000, target 400 and offsetY 20, that is (1000 - 400 - 40) * 0.5 = 280.
            Vector2 targetPos = new Vector2(0, scrollRect.viewport.Height() - rectTransform.Height() - offsetY * 2) *
                                0.5f;
            scrollRect.Move2TargetPosition(rectTransform, 0.5f, targetPos, Ease.Linear);
        }

        public void Refresh()
        {
            // 刷新商品
            RefreshGoldPackage();
            RefreshDiamondPackage();
            MarketReFresh();
        }

        public void RefreshGoldPackage()
        {
            Collection<GoldItem> goldItems = StandardModel.GoldItemList;
            Dictionary<string, GoldExchange> goldExchanges = CfgDataCollection.GetGoldExchangeCfgData().GetExchangeData();
            int index = 0;
            // Entries follow the dictionary's enumeration order, one pooled gold item per exchange
            // entry.
            foreach (var goldExchange in goldExchanges)
            {
                goldItems.GetOrAddItem(index).SetUp(goldExchange.Key, goldExchange.Value);
                index++;
            }
        }

        public void RefreshDiamondPackage()
        {
            // Each recommend entry shows only while its channel is open and its first reward has
            // not been received.
            StandardModel.VGRecommendEnable = ProfileMgr.GameFunctionProfile.VGRecommendTK2ChannelBeOpen() &&
                                              !ProfileMgr.VGRecommendTK2Profile.HasReceiveFirstRwd();
            StandardModel.VGRecommendRTSEnable = ProfileMgr.GameFunctionProfile.VGRecommendRTSChannelBeOpen() &&
                                                 !ProfileMgr.VGRecommendRTSProfile.HasReceiveFirstRwd();
            if (StandardModel.VGRecommendRTSEnable)
            {
                StandardModel.VGRecommendRTSIcon = GameConfigExtensions.IsRustoreChannel()
                    ? "TankLegionxWorldFront_RTSicon_Rustore"
                    : "TankLegionxWorldFront_RTSicon";
            }

            Collection<DiamondItem> itemCollection = StandardModel.DiamondItemList;
            IList<IAPProduct> iapProducts = CfgDataCollection.GetIAPProductCfgData().GetIAPProductList(IAPType.DIAMOND);
            for (int i = 0, l = iapProducts.Count; i < l; i++)
            {
                itemCollection.GetOrAddItem(i).SetUp(iapProducts[i]);
            }

            // After 0.2 seconds the two recommend transforms move to sibling indices 0 and 1,
            // placing them first in their parent.
            MonoSingletonAC<Invoker>.Inst.InvokeDelay(() =>
            {
                vgRecommendRectTf.SetSiblingIndex(0);
                vgRecommendRTSRectTf.SetSiblingIndex(1);
            }, 0.2f);
        }

        public static double FreshGap = 86400d;

        private void MarketReFresh()
        {
            // Copies MarketCurID, which FreshTimesOnPage treats as the timestamp of the last
            // market refresh.
            StandardModel.MerketLastFreshSeconds = ProfileMgr.MarketProfile.MarketCurID;
            // 市场商品
            var items = ProfileMgr.MarketProfile.GetRecItemList();
            Collection<MarketItem> itemCollection = StandardModel.MarketItemList;
            int hasItemCount = 0;
            for (int i = 0, l = items.Count; i < l; i++)
            {
                itemCollection.GetOrAddItem(i).SetUp(items[i]);
                hasItemCount++;
            }

            // Pooled entries past the current list are hidden: with 8 entries and 6 items, entries
            // 6 and 7 are deactivated.
            for (int i = hasItemCount, l = itemCollection.Count; i < l; i++)
            {
                itemCollection.GetItem(i).DeActive();
            }
        }

        private void FreshTimesOnPage()
        {
            double curTime = TimeManager.Inst.ServerTimestamp;
            // Seconds left is MarketCurID plus FreshGap minus server time. With MarketCurID 1000,
            // FreshGap 86400 and server time 50000, that is 37400.
            double timesLeft = ProfileMgr.MarketProfile.MarketCurID + FreshGap - curTime;
            // Once the count goes negative, the market is refreshed, MarketCurID moves to the
            // current server time and both market confirm popups are closed.
            if (timesLeft < 0)
            {
                ProfileMgr.MarketProfile.MarketFresh();
                ProfileMgr.MarketProfile.MarketCurID = curTime;
                PageMgr.Hide("PopPage_MarketConfirmPage", true);
                PageMgr.Hide("PopPage_MarketEquipConfirmPage", true);
            }

            StandardModel.MarketTime = LanguageManager.GetValue("NextFreshTime") +
                                       TimeFormatter.FormatTime(timesLeft, TimeFormatter.TimeUnitType.Day);
        }

        IEnumerator SecRefresh()
        {
            // Loops until OnDismiss stops the coroutine, updating MarketTime every second.
            while (true)
            {
                FreshTimesOnPage();
                yield return Yielders.GetWaitForSeconds(1f);
            }
        }
    }
}
