/*
 * Drives the senior store page: VIP offers, two monthly cards, four weekly gifts plus a BP weekly
 * entry, and an airbase worker offer, all written into the page model for binding. OnCreate builds
 * the VIP rows once. OnBringIn runs Refresh, starts monthly-card polling, subscribes Refresh to
 * profile updates and resets the scroll to the top; OnDismiss removes that subscription. Refresh
 * rebuilds every section from config and the IAP purchase record, and may start a coroutine that
 * scrolls to a gift waiting to be received. Update throttles itself to about once a second to tick
 * the worker countdown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Dravinix;
using Dravinix.IAP;
using UIBinding;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.TextCore;

namespace VelviVo
{
    public class Store_Senior: AbstractPage<Store_SeniorModel> {
        public ScrollRect scrollRect;
        public RectTransform bpWeeklyItem;
        /// <summary>
        /// Primary keys of the weekly key gift and the weekly parts gift. RefreshWeeklyList
        /// compares each weekly product against them to pick icons and tips.
        /// </summary>
        public static int WEEKLY_CKEY_GFIT_IAPID = 204;
        public static int WEEKLY_PART_GFIT_IAPID = 205;

        /// <summary>
        /// The primary key that ScrollMove treats as the BP weekly gift, scrolling to bpWeeklyItem
        /// instead of a list child.
        /// </summary>
        public const int BpIAPPrimaryKey = 206;
        /// <summary>
        /// Margin used by ScrollMove: twice this value is taken off the free viewport height before
        /// centering.
        /// </summary>
        private float offsetY = 40;
        
        public override void OnBringIn()
        {
            Refresh();
            CheckMonthlyCardStatePerSec();
            // Paired with the removal in OnDismiss. Without that removal, Refresh would keep
            // running on profile updates after the page is dismissed.
            Messenger.AddListener("UserProfileUpdate", Refresh);
            if (scrollRect != null)
            {
                // Starts at the top; a ScrollMove started by Refresh may move it later, after
                // waiting for frame ends.
                scrollRect.verticalNormalizedPosition = 1;
            }
        }

        public override void OnDismiss(bool destroyed)
        {
            base.OnDismiss(destroyed);
            Messenger.RemoveListener("UserProfileUpdate", Refresh);
        }

        private float _lastUpdateTime = 0;
        private void Update()
        {
            var curTime = Time.realtimeSinceStartup;
            // Real time ignores timeScale. With the last tick at 10.0 s, the next one runs on the
            // first frame past 11.0 s. The field starts at 0, so the first tick comes just over
            // one second after startup.
            if (_lastUpdateTime + 1 < curTime)
            {
                UpdatePerSecond();
                _lastUpdateTime = curTime;
            }
        }

        private void UpdatePerSecond()
        {
            UpdateWorkerTime();
        }

        /// <summary>
        /// 刷新
        /// </summary>
        private void Refresh()
        {
            RefreshVipItemList();
            RefreshMonthlyCardList();
            RefreshWeeklyList();
            RefreshAirbaseWorker();
            
            var markCount = ProfileMgr.IAPRecordProfile.SeniorStore_MarkCnt();
            // The auto-scroll starts only while the page is still bringing in and something is
            // marked, so refreshes after IsFinishedBringIn leave the scroll alone.
            if (markCount > 0 && !IsFinishedBringIn)
            {
                StartCoroutine(ScrollMove());
            }
        }
        
        public override void OnCreate()
        {
            CreateVipItemList();
        }
        
        #region VIP

        /// <summary>
        /// Called once from OnCreate; later refreshes only recompute MoneyEnough for these rows.
        /// </summary>
        private void CreateVipItemList()
        {
           var vipCfgData = CfgDataCollection.GetVipCfgData();
           var vipInfos = vipCfgData.GetAll();
           for (int i = 0, j = vipInfos.Count; i < j; i++)
           {
               var info = vipInfos[i];
               var itemContext = UIBindingHelper.GetItem<StoreVipItem>(i, StandardModel.VipList);
               itemContext.id = info.id;
               itemContext.Icon = UIDataUtils.GetVipIcon(info.id);
               // sustain is divided by 86400 seconds per day, so 259200 gives 3 and 43200 gives
               // 0.5.
               double day = info.sustain / 86400d;
               // The DAYS form is picked for any id above 1, and DAY otherwise.
               itemContext.Day =  day + LanguageManager.GetLanguageSpace() + (info.id > 1 ? LanguageManager.GetValue("DAYS") : LanguageManager.GetValue("DAY")) ;
               itemContext.CostVal = info.price.CostValue;
               itemContext.MoneyEnough = ResHelper.IsResEnough(info.price, false);
           }
        }

        private void RefreshVipItemList()
        {
            for (int i = 0, j = StandardModel.VipList.Count; i < j; i++)
            {
                var itemContext = StandardModel.VipList.GetItem(i);
                // Rechecks affordability against diamonds with the stored CostVal, not against the
                // full price object used at creation.
                itemContext.MoneyEnough = ResHelper.IsResEnough("diamond", itemContext.CostVal, false);
            }
        }

        #endregion

        #region 月卡
        private void RefreshMonthlyCardList()
        {
            var monthlyCardList = StandardModel.MonthlyCardList;
            // Exactly two monthly cards, at index 0 and 1, are looked up by type and index.
            for (int i = 0; i < 2; i++)
            {
                var card = UIBindingHelper.GetItem<MonthlyCardItem>(i, monthlyCardList);
                
                var iapProduct = CfgDataCollection.GetIAPProductCfgData().GetIAPProduct(IAPType.MonthlyCard, i);
                IAPStatus monthState = ProfileMgr.IAPRecordProfile.MonthlyStatus(iapProduct.PrimaryKey);
                card.CardIdx = i;
                card.PrimaryKey = iapProduct.PrimaryKey;
                card.Name = LocalizeUtils.GetIAPName(iapProduct.PrimaryKey);
                card.MonthlyCanReceive = monthState == IAPStatus.CanReceive;
                // A buyable card shows its price; any other state shows the highlighted
                // ClickToReceive prompt.
                card.Details = monthState == IAPStatus.CanBuy ? iapProduct.Price 
                    : ("<color=#FFEC56FF>" + LanguageManager.GetValue("ClickToReceive") + "</color>");
                card.CardIcon = UIDataUtils.GetMonthlyCardIcon(i);
                card.Received = monthState == IAPStatus.AlreadyReceived;
                card.MonthlyTip = LanguageManager.GetValue("MonthlyTip", iapProduct.GetIAPRes("R", "diamond").amount);
                // The remaining days appear only once the card is no longer in the CanBuy state.
                card.MonthlyLeftDays = monthState == IAPStatus.CanBuy ? string.Empty : LanguageManager.GetValue("LeftReceiveDays") + ProfileMgr.IAPRecordProfile.MonthlyRemainingTimes(iapProduct.PrimaryKey).ToString();
            }
        }
        #endregion

        private void RefreshWeeklyList()
        {
            // Weekly index 4 feeds the BP fields; indexes 0 to 3 fill the list further down.
            var iapProduct = CfgDataCollection.GetIAPProductCfgData().GetIAPProduct(IAPType.Week, 4);

            IAPStatus weekState = ProfileMgr.IAPRecordProfile.WeeklyStatus(iapProduct.PrimaryKey);
            StandardModel.BPName = LocalizeUtils.GetIAPName(iapProduct.PrimaryKey);
            StandardModel.BPPrice = weekState == IAPStatus.CanBuy ? iapProduct.Price 
                : "<color=#FFEC56FF>" + LanguageManager.GetValue("SupplyBoxTapTip") + "</color>";
            StandardModel.BPStatus = (int) weekState;

            var resList2 = iapProduct.GetIAPResAsList()[0];
            StandardModel.BPIcon1 = UIDataUtils.GetIAPResIcon(resList2, out var bigIconScale1, out var smallIconScale1);
            StandardModel.BPIconScale1 = bigIconScale1;
            StandardModel.BPAmt1 = iapProduct.GetIAPRes("R", "diamond").amount;
            StandardModel.BPScale = iapProduct.Scale;
            StandardModel.BPLeftTime =  weekState == IAPStatus.CanBuy ? string.Empty : LanguageManager.GetValue("LeftReceiveDays") + ProfileMgr.IAPRecordProfile.WeeklyRemainsTimes(iapProduct.PrimaryKey).ToString();
            
            StandardModel.BPReduceTm = CfgDataCollection.GetMiscCfgData().N5 + "%";

            StandardModel.BPReceiveCnt = CfgDataCollection.GetMiscCfgData().WeeklyBPGiftContentCnt;
            var full = CfgDataCollection.GetMiscCfgData().WeeklyBPGiftContent;
            // WeeklyBPGiftContent must hold at least four colon-separated fields, read in order as
            // gold, res, sumup and rare. For example, "a:b:c:d" sets BPSCnt to a through BPCCnt to
            // d. Fewer fields make an index throw.
            var gold =  full.Split(':')[0];
            var res = full.Split(':')[1];
            var sumup = full.Split(':')[2];
            var rare = full.Split(':')[3];
            
            StandardModel.BPSCnt = gold;
            StandardModel.BPACnt = res;
            StandardModel.BPBCnt = sumup;
            StandardModel.BPCCnt = rare;
        
            var resWeeklyList = StandardModel.WeeklyGiftList;
            string[] weeklyBaseNames = 
            {
                "ResourceBase_Gold", "ResourceBase_Com","","ResourceBase_Rare"
            };
            for (int i = 0; i < 4; i++)
            {
                var weeklyGiftItem = UIBindingHelper.GetItem<WeeklyGiftItem>(i, resWeeklyList);
                var iapWktProduct = CfgDataCollection.GetIAPProductCfgData().GetIAPProduct(IAPType.Week, i);

                IAPStatus wMonthState = ProfileMgr.IAPRecordProfile.WeeklyStatus(iapWktProduct.PrimaryKey);
                weeklyGiftItem.weeklyIdx = i;
                weeklyGiftItem.primaryKey = iapWktProduct.PrimaryKey;
                weeklyGiftItem.Name = LocalizeUtils.GetIAPName(iapWktProduct.PrimaryKey);
                weeklyGiftItem.Price = wMonthState == IAPStatus.CanBuy ? iapWktProduct.Price : "<color=#FFEC56FF>" + LanguageManager.GetValue("SupplyBoxTapTip") + "</color>";
                weeklyGiftItem.Status = (int) wMonthState;
                weeklyGiftItem.Scale = LanguageManager.GetValue(iapWktProduct.Scale.ToString());
                // resList2 is reused: first it holds the product's first reward, then the first
                // daily reward. resBase keeps the first reward for the tip.
                resList2 = iapWktProduct.GetIAPResAsList()[0];
                weeklyGiftItem.Icon1 = UIDataUtils.GetIAPResIcon(resList2, out var bigIconScale, out var smallIconScale);
                weeklyGiftItem.Icon1Scale = bigIconScale;
                weeklyGiftItem.Amt1 = UIDataUtils.GetIAPResAmount(resList2.k2, resList2.amount);
                var resBase = resList2;
                // A failed daily-reward lookup logs the product key and stack trace, then rethrows
                // the same exception, so the refresh still stops.
                try
                {
                    resList2 = iapWktProduct.GetDailyIAPResAsArray()[0];
                }
                catch (Exception e)
                {
                    Debug.LogError(iapWktProduct.PrimaryKey);
                    Debug.LogError(e.StackTrace);
                    throw;
                }
                var icon = UIDataUtils.GetIAPResIcon(resList2, out var bigIconScale2, out var smallIconScale2);
                // The parts gift always shows the random-parts icon, and the parts cost name in
                // its tip, instead of the daily reward's own.
                bool isParts = weeklyGiftItem.primaryKey == WEEKLY_PART_GFIT_IAPID;
                if (isParts) icon = "Store_Icon_Parts_Random";
                weeklyGiftItem.Icon2 = icon;
                weeklyGiftItem.Icon2Scale = bigIconScale2;
                var reList = iapWktProduct.GetDailyIAPResAsArray();
                // The amount uses the first daily reward's type but the sum of all daily amounts;
                // for example, daily amounts 10 and 20 show 30.
                weeklyGiftItem.Amt2 = UIDataUtils.GetIAPResAmount(resList2.k2, GetReListAmt(reList));
                // Icon3 and the extra texts are chosen from the first daily reward only.
                weeklyGiftItem.Icon3 = GetWeeklyExtraInfo(resList2, out var extraTitle, out var extraAmt);
                weeklyGiftItem.ExtraAmt = extraAmt;
                weeklyGiftItem.ExtraTitle = extraTitle;
                weeklyGiftItem.IsKey = weeklyGiftItem.primaryKey == WEEKLY_CKEY_GFIT_IAPID;
                weeklyGiftItem.BaseName = LanguageManager.GetValue(weeklyBaseNames[i]);
                weeklyGiftItem.LeftTime = wMonthState == IAPStatus.CanBuy ? string.Empty : LanguageManager.GetValue("LeftReceiveDays") + ProfileMgr.IAPRecordProfile.WeeklyRemainsTimes(iapWktProduct.PrimaryKey).ToString();
                // Tip arguments in order: first reward amount, first reward name, daily total,
                // daily reward name or parts name, then base name.
                weeklyGiftItem.tip = LanguageManager.GetValue("PurchaseSuperSupplyConfirmMsg", resBase.amount, LocalizeUtils.GetRewardResName(resBase), GetReListAmt(reList), isParts ? LanguageManager.GetValue("CostName_Parts") : LocalizeUtils.GetRewardResName(resList2), weeklyGiftItem.BaseName);
                // The extra tip shows only for the parts gift, and only while the lab is closed.
                weeklyGiftItem.subTip = isParts && !GameFuncMgr.IsLabOpened() ? LanguageManager.GetValue("PurchaseSuperSupplyTip") : string.Empty;
            }
        }

        #region 任务
        private void RefreshAirbaseWorker()
        {
            // The worker offer shows only after the AirbaseColProduce tutorial is complete and
            // while the airbase season is ongoing.
            StandardModel.ShowAirbaseWorker = ProfileMgr.TutorialProfile.IsComplete(TutorialStage.AirbaseColProduce) &&
                                              ProfileMgr.AirbaseSeasonProfile.CheckSeasonState(
                                                  out var sesCnt) == AirBaseSeasonState.OngoIng;
            if (StandardModel.ShowAirbaseWorker)
            {
                var product = CfgDataCollection.GetIAPProductCfgData().GetIAPProduct(IAPType.AirbaseWorker, 1);
                // Without a product, the worker fields keep whatever they held from an earlier
                // refresh.
                if (product != null)
                {
                    // The first reward's amount serves as the day value for both the icon and the
                    // ExtendDay text.
                    var day = product.GetIAPResAsList()[0].amount;
                    var expireTime = ProfileMgr.AirbaseProfile.WorkerExpireTime;
                    // Seconds left until expiry, clamped so a past expiry gives 0 rather than a
                    // negative value; for example, expiry 1000 at server time 940 gives 60.
                    var time = Mathf.Max(0, (int) (expireTime - MonoSingleton<TimeManager>.Inst.ServerTimestamp));
                    StandardModel.WorkerTime = time > 0 ? LanguageManager.GetValue("Validity", TimeFormatter.FormatTime(time)): null;
                    StandardModel.WorkerIcon = UIDataUtils.GetAirbaseIapWorkerIcon(day);
                    StandardModel.WorkerTimeTip = LanguageManager.GetValue("ExtendDay", day);
                    StandardModel.WorkerPrice = product.Price;
                }
            }
            
        }

        /// <summary>
        /// Per-second version of the countdown in RefreshAirbaseWorker, using the same clamp; it
        /// runs even when the worker offer is not shown.
        /// </summary>
        private void UpdateWorkerTime()
        {
            var expireTime = ProfileMgr.AirbaseProfile.WorkerExpireTime;
            var time = Mathf.Max(0, (int) (expireTime - MonoSingleton<TimeManager>.Inst.ServerTimestamp));
            if (time <= 0)
            {
                StandardModel.WorkerTime = null;
                return;
                
            }
            StandardModel.WorkerTime = LanguageManager.GetValue("Validity", TimeFormatter.FormatTime(time));
        }
        #endregion

        #region tools
        /// <summary>
        /// Sums every entry's amount; an empty list gives 0.
        /// </summary>
        private static int GetReListAmt(IList<RewardContentItem> resList)
        {
            var amt = 0;
            foreach (var res in resList)
            {
                amt += res.amount;
            }
            return amt;
        }

        /// <summary>
        /// Checks in order: k1 "LJ", then k2 "T1", then k2 "CKey", and the first match wins. A null
        /// item or no match falls back to the gold base icon with N1. extraAmt stays empty except
        /// for CKey, which shows N3 as a percentage.
        /// </summary>
        private static string GetWeeklyExtraInfo(RewardContentItem resItem, out string extraTitle, out string extraAmt)
        {
            extraAmt = string.Empty;
            if (resItem != null)
            {
                if (resItem.k1 == "LJ")
                {
                    extraTitle = LanguageManager.GetValue("ProductionAmount", CfgDataCollection.GetMiscCfgData().N4);
                    return "Store_Icon_Parts_Base";
                }
                if (resItem.k2 == "T1")
                {
                    extraTitle = LanguageManager.GetValue("ProductionAmount", CfgDataCollection.GetMiscCfgData().N2);
                    return "Store_Icon_Chip_Base";
                }

                if (resItem.k2 == "CKey")
                {
                    extraTitle = LanguageManager.GetValue("DecreaseChestOpenTime");
                    extraAmt = CfgDataCollection.GetMiscCfgData().N3 + "%";
                    return "Store_Icon_Acceleration";
                }
            }

            extraTitle = LanguageManager.GetValue("ProductionAmount",
                CfgDataCollection.GetMiscCfgData().N1);

            return "Store_Icon_Gold_Base";
        }

        /// <summary>
        /// 向上滑动到礼包可领取处
        /// </summary>
        /// <returns></returns>
        IEnumerator ScrollMove()
        {
            // Waits for a frame end so the refreshed list layout exists before its children are
            // looked up.
            yield return Yielders.EndOfFrame;
            // A "To" page parameter, read through TryPopGet, is the content child index to scroll
            // to; -1 means no target.
            var to = Param.TryPopGet("To", -1);
            var weeklyList =  ProfileMgr.IAPRecordProfile.GetCanReceiveWeeklyPrimaryKey();
            // Without an explicit target, a receivable monthly card takes priority and sends the
            // scroll to child 0.
            if (to == -1 && ProfileMgr.IAPRecordProfile.AnyMonthlyCardCanReceive())
            {
                to = 0;
            }

            if (to == -1)
            {
                // With no target and no receivable weekly gift, the page stays at the top.
                if (weeklyList == null || weeklyList.Count == 0)
                {
                    scrollRect.verticalNormalizedPosition = 1;
                    yield break;
                }
            }
                
            RectTransform element;
            if (to != -1)
            {
                element = scrollRect.content.GetChild(to).transform as RectTransform;
            }
            else
            {
                // The BP weekly gift scrolls to its own item; any other receivable weekly gift
                // scrolls to content child 2.
                if (weeklyList.First() == BpIAPPrimaryKey)
                {
                    element = bpWeeklyItem;
                }
                else
                {
                    var weeklyIdx = 2;
                    element = scrollRect.content.GetChild(weeklyIdx).transform as RectTransform;
                }
            }
            
            yield return Yielders.EndOfFrame;
            // The offset is half the space left around the element after a margin of offsetY on
            // each side: viewport 1000, element 200 and offsetY 40 give (1000 - 200 - 80) * 0.5 =
            // 360.
            var pos = new Vector2(0, scrollRect.viewport.Height() - element.Height() - offsetY * 2) * 0.5f;
            scrollRect.Move2TargetPosition(element, 0.5f, pos);
        }

        /// <summary>
        /// Tracks the monthly card keys 200 and 201 that are not currently buyable and, if there
        /// are any, polls them every second starting now.
        /// </summary>
        private void CheckMonthlyCardStatePerSec()
        {
            monthlyCardList = new List<int>();
            if (ProfileMgr.IAPRecordProfile.MonthlyStatus(200) != IAPStatus.CanBuy)
            {
                monthlyCardList.Add(200);
            }
            if (ProfileMgr.IAPRecordProfile.MonthlyStatus(201) != IAPStatus.CanBuy)
            {
                monthlyCardList.Add(201);
            }

            if (monthlyCardList.Count > 0)
            {
                // The method is found by its name string, so renaming CheckMontylyCardState
                // without updating both strings stops the polling.
                InvokeRepeating("CheckMontylyCardState", 0, 1.0f);
            }
        }
        
        private List<int> monthlyCardList; 

        /// <summary>
        /// Stops polling and refreshes the monthly cards as soon as any tracked card is back to
        /// CanBuy; the break keeps this to one refresh per tick.
        /// </summary>
        private void CheckMontylyCardState()
        {
            for (int i = 0; i < monthlyCardList.Count; i++)
            {
                if (ProfileMgr.IAPRecordProfile.MonthlyStatus(monthlyCardList[i]) == IAPStatus.CanBuy)
                {
                    CancelInvoke("CheckMontylyCardState");
                    RefreshMonthlyCardList();
                    break;
                }
            }
        }
        #endregion
    }
}
