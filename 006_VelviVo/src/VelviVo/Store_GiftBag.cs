/*
 * Runs the store's gift-bag page by writing each gift section's visibility flags, countdown texts
 * and item lists into StandardModel. On bring-in the page subscribes to profile updates, runs a
 * full Refresh and starts a coroutine that calls FreshTimesOnPage once a second until dismissal.
 * Refresh rebuilds every section's item list, while the per-second pass only recomputes open flags
 * and countdown strings. The exception is the festival section: the per-second pass triggers a
 * full FestivalGiftRefresh when the active festival id no longer matches lastIapFestivalGiftId.
 * After bring-in finishes, PreScrollMove pops a navigation parameter and scrolls to the requested
 * section. pageTotalDisplayTime carries across visits and decides whether the content is hidden
 * and revealed again a few frames later.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UIBinding;
using UnityEngine;
using UnityEngine.UI;
using Dravinix;

namespace VelviVo
{
    /// <summary>
    /// The page keeps only scroll targets, timing state and the last festival id itself. Everything
    /// the player sees is written into StandardModel.
    /// </summary>
    public class Store_GiftBag : AbstractPage<Store_GiftBagModel>
    {
        public ScrollRect         scrollRect    ;
        public RectTransform      UpgradeOffer;//升级礼包
        public RectTransform      freeFestivalGift;//免费节日
        public RectTransform      newPlayerGift;//新手礼包
        /// <summary>
        /// This is the scroll target for GiftType.Festival in PreScrollMove, distinct from
        /// freeFestivalGift.
        /// </summary>
        public RectTransform      festivalPushPlane;//节日推送
        public RectTransform      seasonManual;//赛季手册
        public RectTransform      pushPlane;//每日推送
        public RectTransform      blueprint;//设计图
        public RectTransform      supplybox;//物资
        public RectTransform      teamGift;//军团礼包
        public RectTransform      NewbieEquipGift;//初心者自选道具
        public RectTransform      EquipGift;//自选道具
        public RectTransform      triggerBlueprintGift;//自行启动
        public RectTransform      triggerResearchGift;//自行启动
        public RectTransform      anniversaryManualGift;//周5周年探索手册
        
        public CanvasGroup canvasGroup;
        
        /// <summary>
        /// Margin used when centering a scroll target. It is subtracted twice, once for each side,
        /// in ScrollMove.
        /// </summary>
        public float offsetY = 20;

        /// <summary>
        /// Set from Time.time in OnBringIn and read back in OnDismiss to measure how long this
        /// visit lasted.
        /// </summary>
        private float             enterPageTime;
        /// <summary>
        /// Sum of all visit durations in seconds. While it stays under 2, SetInitAlpha hides the
        /// content again on each dismiss.
        /// </summary>
        private float             pageTotalDisplayTime;
        /// <summary>
        /// Kept so OnDismiss can stop the exact coroutine instance that OnBringIn started.
        /// </summary>
        private IEnumerator       secRefreshCoroutine;

        public const int ReviewGiftLeftTime = 86400;
        /// <summary>
        /// Festival id last fully built by FestivalGiftRefresh, or -1 when only review gifts are
        /// shown. FreshTimesOnPage compares against it to decide between a text-only update and a
        /// full rebuild.
        /// </summary>
        private int lastIapFestivalGiftId;

        
        #region MonoBehavior Method
        public override void OnBringIn()
        {
            // Every UserProfileUpdate message triggers a full Refresh of all sections while the
            // page is shown. OnDismiss removes the same delegate.
            Messenger.AddListener(ListenerKey.UserProfileUpdate, Refresh);
            // 分段赛赛季礼包页面特判
            StandardModel.IsSpecialSeason = ProfileMgr.SeasonManualProfile.IsSpecialSeason();
            Refresh();

            secRefreshCoroutine = SecRefresh();
            this.StartCoroutine(secRefreshCoroutine);
            // Alpha is below 1 only when SetInitAlpha hid the content. In that case it is revealed
            // after a few frames. Otherwise it stays visible immediately.
            if (canvasGroup.alpha < 1)
            {
                this.StartCoroutine(DisplayContentAfterFrameRateSmooth());
            }
            // The time stamp is taken after the refresh work, so that work is not counted in
            // pageTotalDisplayTime.
            enterPageTime = Time.time;
        }

        public override void OnFinishBringIn()
        {
            // Scrolling waits for the bring-in to finish, so it starts from the page's final
            // layout.
            PreScrollMove();
        }


        public override void OnDismiss(bool destroyed)
        {
            Messenger.RemoveListener(ListenerKey.UserProfileUpdate, Refresh);
            // This relies on OnBringIn having stored secRefreshCoroutine first. Without that call,
            // the field holds no running coroutine.
            this.StopCoroutine(secRefreshCoroutine);
            // Example: a 1.2 s visit followed by a 0.5 s visit gives 1.7. That is still under 2,
            // so SetInitAlpha hides the content again. A third visit pushes the total past 2 and
            // the content stays visible from then on.
            pageTotalDisplayTime += Time.time - enterPageTime;
            SetInitAlpha();
        }

        public override void OnCreate()
        {
            SetInitAlpha();
        }

        private void SetInitAlpha()
        {
            // Once the total reaches 2 seconds, alpha is left as it is, and OnBringIn no longer
            // schedules the delayed reveal.
            if (pageTotalDisplayTime < 2)
            {
                canvasGroup.alpha = 0;
            }
        }

        private IEnumerator DisplayContentAfterFrameRateSmooth()
        {
            // Waits three end-of-frame yields before showing the content.
            for (int i = 0; i < 3; i++)
            {
                yield return Yielders.EndOfFrame;
            }
            canvasGroup.alpha = 1;
        }
        #endregion

        public void Refresh()
        {
            // Every section builder runs on each refresh, in the order listed here.
            System.Action[] refreshActions =
            {
                RefreshUpgradeOffer,     FestivalGiftRefresh,    SupplyBoxRefresh,
                TeamGiftRefresh,       BlurprintGiftRefresh,   PlaneIapPackRefresh,
                DailyPushPlaneRefresh, NewPlayerGiftRefresh, RefreshSeasonManualPrivilege,
                ExchangeGiftRefresh, BlueprintBookGiftRefresh, RefreshNewbieEquipGift,
                RefreshEquipGift,RefreshTriggerBlueprintGift,RefreshTriggerResearchGift,
                RefreshAnniversaryManualGift
            };

            foreach (var c in refreshActions)
            {
                // Each builder gets its own try/catch, so an exception in one section is logged
                // and the remaining sections still refresh.
                try
                {
                    c();
                }
                catch (System.Exception e)
                {
                    Debug.LogError("Store_GiftBag 代码出错! 请检查逻辑!!!!!!!!");
                    Debug.LogException(e);
                }
            }
        }

        private IEnumerator SecRefresh()
        {
            // Loops without end. It stops only through StopCoroutine in OnDismiss or when Unity
            // halts coroutines on this object.
            while(true)
            {
                FreshTimesOnPage();
                yield return Yielders.GetWaitForSeconds(1f);
            }
        }

        //=====================================
        // ◆ 滚动到指定位置,减少扔给右侧的参数
        //=====================================
        public void PreScrollMove()
        {
            // The parameter is popped, so a later bring-in without a new parameter falls back to
            // -1 and scrolls to the top.
            int index = Param.TryPopGet(CustomParamKey.To, -1);
            if (index <= 0)
            {
                // In a Unity ScrollRect, a vertical normalized position of 1 is the top of the
                // content.
                scrollRect.verticalNormalizedPosition = 1;
                return;
            }

            // Only these nine gift types map to a named RectTransform. Any other positive value
            // falls through and is used as a child index of the scroll content.
            if (index == (int)GiftType.Festival)
            {
                this.StartCoroutine(ScrollMove(index, festivalPushPlane));
                return;
            }
            else if (index == (int)GiftType.SeasonPass)
            {
                this.StartCoroutine(ScrollMove(index, seasonManual));
                return;
            }
            else if (index == (int)GiftType.NewPlayer)
            {
                this.StartCoroutine(ScrollMove(index, newPlayerGift));
                return;
            }
            else if (index == (int)GiftType.NewbieEquip)
            {
                this.StartCoroutine(ScrollMove(index, NewbieEquipGift));
                return;
            }
            else if (index == (int)GiftType.Equip)
            {
                this.StartCoroutine(ScrollMove(index, EquipGift));
                return;
            }
            else if (index == (int)GiftType.SupplyBox)
            {
                this.StartCoroutine(ScrollMove(index, supplybox));
                return;
            }
            else if (index == (int)GiftType.AnniversaryManual)
            {
                this.StartCoroutine(ScrollMove(index, anniversaryManualGift));
                return;
            }
            else if (index == (int)GiftType.TriggerResearch)
            {
                this.StartCoroutine(ScrollMove(index, triggerResearchGift));
                return;
            }
            else if (index == (int)GiftType.PushPlane)
            {
                this.StartCoroutine(ScrollMove(index, pushPlane));
                return;
            }
            this.StartCoroutine(ScrollMove(index));
        }

        private IEnumerator ScrollMove(int index,RectTransform rect = null)
        {
            // Yields once before resolving the target and again before measuring heights.
            yield return Yielders.EndOfFrame;
            // 需要移动过去而非滚过去
            RectTransform target = rect == null ? scrollRect.content.GetChild(index).transform as RectTransform : rect;
            yield return Yielders.EndOfFrame;
            // Half the space left after removing the target height and both margins. Example:
            // viewport 1000, target 300, offsetY 20 gives (1000 - 300 - 40) * 0.5 = 330.
            Vector2 centerOffset = new Vector2(0, scrollRect.viewport.Height() - target.Height() - offsetY * 2) * 0.5f;
            // The offset goes to the Move2TargetPosition extension together with a duration of
            // 0.5.
            scrollRect.Move2TargetPosition(target, 0.5f, centerOffset);
        }

        private void FreshTimesOnPage()
        {
            var t = CfgDataCollection.GetIAPFestivalGiftCfgData();
            // The festival section is open when a festival is on time, or when the review list for
            // IAPType.FestivalGift is non-empty.
            var festivalOnTime = t.IsFestival();

            var reviewOpen = (ProfileMgr.GameFunctionProfile.GetReviewGiftsByType(IAPType.FestivalGift)?.Count ?? 0) > 0;
            StandardModel.FestivalGiftOpen = festivalOnTime || reviewOpen;
            if (StandardModel.FestivalGiftOpen)
            {
                var festivalGift = t.GetActiveFestivalGift();
                // A review-only display is tracked as id -1, the same value FestivalGiftRefresh
                // stores in that case, so both sides compare equal.
                var currIapFestivalGiftId = festivalOnTime? festivalGift.id : -1;
                // 计算时间, 避免冗余计算
                if (lastIapFestivalGiftId == currIapFestivalGiftId)
                {
                    if (festivalOnTime)
                    {
                        // Countdown to the end of the active period of the current festival.
                        double festivalLeftTime      = CfgDataCollection.GetIAPFestivalGiftCfgData().GetActiveFestivalPeriodLeftTime(currIapFestivalGiftId);
                        StandardModel.FestivalGiftTime = LanguageManager.GetValue("NextFreshTime") + TimeFormatter.FormatTime(festivalLeftTime);
                        }
                    else
                    {
                        // In review-only mode the countdown always shows
                        // CustomConstValue.SecondsADay.
                        StandardModel.FestivalGiftTime = LanguageManager.GetValue("NextFreshTime") + TimeFormatter.FormatTime(CustomConstValue.SecondsADay);
                    }
                }
                // 隔天了, 也许美术资源改变了, 完整刷下
                else
                {
                    // FestivalGiftRefresh stores the new id in lastIapFestivalGiftId, so later
                    // ticks go back to the cheaper text-only branch.
                    FestivalGiftRefresh();
                }
            }

			var bpGift = ProfileMgr.BlueprintGiftProfile;
			// The profile's own IsOpen result is narrowed further by the remaining time. A gift
			// past EndTime is closed here even if IsOpen returned true.
			StandardModel.BlueprintGiftOpen = bpGift.IsOpen();
            if (StandardModel.BlueprintGiftOpen)
			{
                var leftTimeSpan = bpGift.EndTime - TimeManager.Inst.ClientTrustyNowTime;
                var bpGiftOpen = leftTimeSpan.TotalSeconds > 0;
                StandardModel.BlueprintGiftOpen = bpGiftOpen;
                if (bpGiftOpen)
                {
				    var bpLeftTime = leftTimeSpan.TotalSeconds;
                    StandardModel.BlueprintGiftTime = LanguageManager.GetValue("ExpireIn") + TimeFormatter.FormatTime(bpLeftTime);
                }
            }

			var festivalPlaneIapPack = CfgDataCollection.GetFestivalPlaneIapPackData();
			var pushItem = festivalPlaneIapPack.GetCurrentPushPack();
			reviewOpen = (ProfileMgr.GameFunctionProfile.GetReviewGiftsByType(IAPType.PushGift)?.Count ?? 0) > 0;
			// && binds tighter than ||, so the section opens when both the config and a current
			// push pack exist, or when there are review gifts.
			if (festivalPlaneIapPack != null && pushItem != null || reviewOpen)
			{
				var currentTime = TimeManager.Inst.ClientTrustyNowTime;
				// Without a current pack, which means review-only mode, the time falls back to
				// CustomConstValue.SecondsADay, so the section stays open.
				double totalSeconds = pushItem != null ? (pushItem.endTime - currentTime).TotalSeconds : CustomConstValue.SecondsADay; 
				StandardModel.FestivalPushPlaneOpen = totalSeconds > 0;
				if (StandardModel.FestivalPushPlaneOpen)
				{
					StandardModel.FestivalPushPlaneTime = LanguageManager.GetValue("ExpireIn") + TimeFormatter.FormatTime(totalSeconds);
				}
			}
			else
			{
				StandardModel.FestivalPushPlaneOpen = false;
			}

			var planeProfile = ProfileMgr.PushPlaneProfile;
			// Status is updated before HasPushPlane is read, matching what DailyPushPlaneRefresh
			// does.
			planeProfile.UpdatePushPlaneStatus();
			StandardModel.PushPlaneOpen = planeProfile.HasPushPlane;
			// 每日推送SaleGift中显示道具
			if (StandardModel.PushPlaneOpen)
			{
				var planeLeftTime = planeProfile.GetPushPlaneLeftTime();
				var openTime = planeLeftTime > 0;
				StandardModel.PushPlaneOpen = openTime;
				if (openTime)
				{
					StandardModel.PushPlaneTime = LanguageManager.GetValue("ExpireIn") + TimeFormatter.FormatTime(planeLeftTime);
				}
			}

            // This only re-checks the section while it is already open. Once it closes here, it
            // reopens only through NewPlayerGiftRefresh during a full Refresh.
            if (StandardModel.NewPlayerGiftOpen)
            {
                var playerGiftLeftTime = ProfileMgr.IAPRecordProfile.GetNewPlayerGiftLeftTime();
                // Same three-part condition as NewPlayerGiftRefresh: time left, no purchase under
                // OncePurchasedNewPlayerBefore280, and either a buyable gift or the gift time
                // falls on today.
                var open = playerGiftLeftTime > 0.0 && 
                           !ProfileMgr.IAPRecordProfile.OncePurchasedNewPlayerBefore280 &&
                           (ProfileMgr.IAPRecordProfile.HasNewPlayerGiftCanBuy() || 
                            TimeUtil.IsSameDay(ProfileMgr.IAPRecordProfile.NewPlayerGiftTime, TimeManager.Inst.ClientTrustyNowTime));
                reviewOpen = (ProfileMgr.GameFunctionProfile.GetReviewGiftsByType(IAPType.NewPlayerGift)?.Count ?? 0) > 0;
                StandardModel.NewPlayerGiftOpen = open || reviewOpen;
                if (StandardModel.NewPlayerGiftOpen)
                {
                    // The real remaining time is shown only when the live gift is open.
                    // Review-only mode shows CustomConstValue.SecondsADay.
                    StandardModel.NewPlayerGiftTime = LanguageManager.GetValue("ExpireIn") + TimeFormatter.FormatTime(open ? playerGiftLeftTime : CustomConstValue.SecondsADay);
                }
            }

            // Mirrors BlueprintBookGiftRefresh for the flag and text, without rebuilding the list.
            double leftTime = (ProfileMgr.ExchangeGiftProfile.bpEndTime - TimeManager.Inst.ClientTrustyNowTime).TotalSeconds;
            StandardModel.BlueprintBookGiftOpen = leftTime > 0;
            if (StandardModel.BlueprintBookGiftOpen)
            {
                StandardModel.BlueprintBookGiftTime = LanguageManager.GetValue("ExpireIn") + TimeFormatter.FormatTime(leftTime);
            }
            leftTime = (ProfileMgr.ExchangeGiftProfile.EndTime - TimeManager.Inst.ClientTrustyNowTime).TotalSeconds;
            // Both conditions must hold: the profile must report the gift as open, and EndTime
            // must still lie ahead of the trusted client time.
            bool exchangeOpen = ProfileMgr.ExchangeGiftProfile.IsOpen() && leftTime > 0;
            reviewOpen = (ProfileMgr.GameFunctionProfile.GetReviewGiftsByType(IAPType.ExchangeGift)?.Count ?? 0) > 0;
            StandardModel.ExchangeGiftOpen = exchangeOpen || reviewOpen;
            if (StandardModel.ExchangeGiftOpen)
            {
                StandardModel.ExchangeGiftTime = LanguageManager.GetValue("ExpireIn") + TimeFormatter.FormatTime(exchangeOpen ? leftTime : CustomConstValue.SecondsADay);
            }

            // true selects the newbie equip gift and false the regular equip gift, matching
            // RefreshNewbieEquipGift and RefreshEquipGift.
            leftTime = ProfileMgr.IAPRecordProfile.GetEquipGiftLeftTime(true);
            StandardModel.NewbieEquipGiftOpen = leftTime > 0;
            if (StandardModel.NewbieEquipGiftOpen)
            {
                StandardModel.NewbieEquipGiftTime = LanguageManager.GetValue("ExpireIn") + TimeFormatter.FormatTime(leftTime);
            }
            leftTime = ProfileMgr.IAPRecordProfile.GetEquipGiftLeftTime(false);
            bool equipOpen = leftTime > 0;
            reviewOpen = (ProfileMgr.GameFunctionProfile.GetReviewEquipGifts()?.Count ?? 0) > 0;
            StandardModel.EquipGiftOpen = equipOpen || reviewOpen;
            if (StandardModel.EquipGiftOpen)
            {
                StandardModel.EquipGiftTime = LanguageManager.GetValue("ExpireIn") + TimeFormatter.FormatTime(equipOpen ? leftTime : CustomConstValue.SecondsADay);
            }
            int activeGiftKey = ProfileMgr.IAPRecordProfile.GetActiveTriggerBlueprintGiftKey();
            reviewOpen = (ProfileMgr.GameFunctionProfile.GetReviewGiftsByType(IAPType.TriggerBlueprintGift)?.Count ?? 0) > 0;
            // A key of 0 means no active trigger gift. Review gifts alone still open the section,
            // with the fallback countdown.
            StandardModel.TriggerBlueprintGiftOpen = activeGiftKey != 0 || reviewOpen;
            if (StandardModel.TriggerBlueprintGiftOpen)
            {
                var leftS = activeGiftKey != 0?ProfileMgr.IAPRecordProfile.GetTriggerBlueprintGiftLeftTime(activeGiftKey) : CustomConstValue.SecondsADay;
                StandardModel.TriggerBlueprintGiftTime = LanguageManager.GetValue("ExpireIn") + TimeFormatter.FormatTime(leftS);
            }
            activeGiftKey = ProfileMgr.IAPRecordProfile.GetActiveTriggerResearchGiftKey(true);
            reviewOpen = (ProfileMgr.GameFunctionProfile.GetReviewGiftsByType(IAPType.TriggerResearchGift)?.Count ?? 0) > 0;
            StandardModel.TriggerResearchGiftOpen = activeGiftKey != 0 || reviewOpen;
            if (StandardModel.TriggerResearchGiftOpen)
            {
                var leftS = activeGiftKey != 0?ProfileMgr.IAPRecordProfile.GetTriggerResearchGiftLeftTime(activeGiftKey) : CustomConstValue.SecondsADay;
                StandardModel.TriggerResearchGiftTime = LanguageManager.GetValue("ExpireIn") + TimeFormatter.FormatTime(leftS);
            }
            bool isOpen = CfgDataCollection.GetAnniversaryManualCfgData().IsOpen();
            // 804 must stay equal to the iapId constant in RefreshAnniversaryManualGift, or the
            // two passes could disagree on whether the section is open.
            reviewOpen = ProfileMgr.GameFunctionProfile.ShowOfferSetInReview(804);
            // Once AnniversaryEventProfile.Advanced is true, the section stays hidden whether or
            // not it is open or under review.
            StandardModel.AnniversaryManualOpen = (isOpen || reviewOpen) && !ProfileMgr.AnniversaryEventProfile.Advanced;
            if (StandardModel.AnniversaryManualOpen)
            {
                double leftS = isOpen? CfgDataCollection.GetAnniversaryManualCfgData().GetLeftTime() : CustomConstValue.SecondsADay;
                StandardModel.AnniversaryManualTime = LanguageManager.GetValue("ExpireIn") + TimeFormatter.FormatTime(leftS);
            }
        }

        public void NewPlayerGiftRefresh()
        {
            // Open only if time remains, no purchase is recorded under
            // OncePurchasedNewPlayerBefore280, and either a gift can still be bought or
            // NewPlayerGiftTime falls on today.
            bool newPlayerGiftOpen = ProfileMgr.IAPRecordProfile.GetNewPlayerGiftLeftTime() > 0.0&& 
                                     !ProfileMgr.IAPRecordProfile.OncePurchasedNewPlayerBefore280 &&
                                     (ProfileMgr.IAPRecordProfile.HasNewPlayerGiftCanBuy() || 
                                      TimeUtil.IsSameDay(ProfileMgr.IAPRecordProfile.NewPlayerGiftTime, TimeManager.Inst.ClientTrustyNowTime));
			var reviewGiftIds = ProfileMgr.GameFunctionProfile.GetReviewGiftsByType(IAPType.NewPlayerGift);
			bool reviewOpen = (reviewGiftIds?.Count ?? 0) > 0;
			StandardModel.NewPlayerGiftOpen = newPlayerGiftOpen || reviewOpen;
			if (StandardModel.NewPlayerGiftOpen)
			{
				int index = 0;

				var iapProducts = CfgDataCollection.GetIAPProductCfgData().GetIAPProductList(IAPType.NewPlayerGift);
				// Orders the config products by Index with the project's BubbleSort, so the
				// positions used below follow that order.
				iapProducts.BubbleSort((x, y) => x.Index > y.Index);
				if (newPlayerGiftOpen)
				{
					// Fills two slots. Each slot reads list positions altIndex and altIndex + 2,
					// so the sorted list is expected to hold at least four products.
					for (int altIndex = 0; altIndex < 2; altIndex++)
					{
						// The first product of a pair is shown until it has been bought. Example:
						// if the product at position 0 has a buy count of 1, slot 0 shows the
						// product at position 2 instead.
						bool firstOne = ProfileMgr.IAPRecordProfile.GetBuyCount(iapProducts[altIndex].PrimaryKey) <= 0;
						var item = UIBindingHelper.GetItem<NewPlayerGiftItem>(index++, StandardModel.NewPlayerGiftList);
						int primaryKey = iapProducts[firstOne? altIndex : altIndex + 2].PrimaryKey;
						// 控制回顾掉首发
						reviewGiftIds?.Remove(primaryKey);
						item.SetUp(primaryKey);
					}
				}

				// reviewOpen was computed before the removals above, so this loop may run zero
				// times when every review id was already shown.
				if (reviewOpen)
				{
					for (int i = 0; i < reviewGiftIds!.Count; i++)
					{
						var item = UIBindingHelper.GetItem<NewPlayerGiftItem>(index++, StandardModel.NewPlayerGiftList);
						item.SetUp(reviewGiftIds[i]);
					}
				}

				// Called with the count of slots filled in this pass, shared by the live and
				// review parts.
				PageHepler.RemoveMoreoutItem(index, StandardModel.NewPlayerGiftList);
			}
        }

        public void FestivalGiftRefresh()
        {
			// 设置上半部分内容
			var festivalCfg = CfgDataCollection.GetIAPFestivalGiftCfgData();
			var isFestival = festivalCfg.IsFestival();
			var reviewGiftIds = ProfileMgr.GameFunctionProfile.GetReviewGiftsByType(IAPType.FestivalGift);
			bool hasReviewGift = (reviewGiftIds?.Count ?? 0) > 0;
			// FestivalGiftOpen covers the whole section, including review gifts, while
			// FestivalSaleOpen is true only during a real festival.
			StandardModel.FestivalGiftOpen = isFestival || hasReviewGift;
			StandardModel.FestivalSaleOpen = isFestival;
			if (isFestival)
			{
				var festivalGift = festivalCfg.GetActiveFestivalGift();
				// Recording the id here lets FreshTimesOnPage skip full rebuilds until the active
				// festival changes.
				lastIapFestivalGiftId = festivalGift.id;
				var activePeriod = festivalGift.GetActivePeriod();
				int count = activePeriod.IAPGift.Count;
				bool more = count > 2;
				bool canBuyFreeGift = ProfileMgr.IAPRecordProfile.CanBuyFreeHolidayGift(festivalGift.id);
				// With more than two gifts, the free gift counts only while the player can still
				// claim it. With two or fewer, it follows the period's hasFreeGift flag alone.
				StandardModel.HasFreeFestivalGift = more? activePeriod.hasFreeGift && canBuyFreeGift : activePeriod.hasFreeGift;
				StandardModel.FestivalGiftTitle = festivalGift.tag.GetFestivalGiftTitle();

				if (StandardModel.HasFreeFestivalGift)
				{
					StandardModel.FreeFestivalGiftCanBuy = canBuyFreeGift;
					StandardModel.FreeFestivalGiftDiamond = CfgDataCollection.GetMiscCfgData().FreeFestivalGiftDiamond;
					StandardModel.FreeFestivalGiftGold = CfgDataCollection.GetMiscCfgData().FreeFestivalGiftGold;
				}
				
				Vector3 aScale = Vector3.one;
				string aIcon = UIDataUtils.GetFestivalGiftBagBannerIcon(festivalGift.tag, out aScale);
				StandardModel.ActIcon = aIcon;
				StandardModel.ActIconScale = aScale;

				var iapGifts = activePeriod.IAPGift;
				var iapListModel = StandardModel.FestivalGiftItemList;
				// When the free gift is shown, entry 0 of IAPGift is treated as the free one and
				// left out of the paid list. Example: 4 gifts with a claimable free gift give paid
				// items from entries 1 to 3; if the free gift is already claimed, all 4 entries
				// are listed.
				int freeOnePos = StandardModel.HasFreeFestivalGift ? 1 : 0;
				int giftItemIndex = 0;
				for (var i = freeOnePos; i < count; i++)
				{
					iapListModel.GetOrAddItem<FestivalGiftItem>(giftItemIndex++).SetUp(iapGifts[i], activePeriod.hasFreeGift || more);
				}

				PageHepler.RemoveMoreoutItem(giftItemIndex, StandardModel.FestivalGiftItemList);
			}

			StandardModel.ReviewFestivalOpen = hasReviewGift;
			if (hasReviewGift)
			{
				if (!isFestival)
				{
					// Using -1 makes FreshTimesOnPage see no change while only review gifts are
					// shown, so it does not rebuild every second.
					lastIapFestivalGiftId = -1;
					StandardModel.FestivalGiftTime = LanguageManager.GetValue("NextFreshTime") + TimeFormatter.FormatTime(CustomConstValue.SecondsADay);
					StandardModel.HasFreeFestivalGift = false;
					StandardModel.FestivalGiftTitle = LanguageManager.GetValue("FestivalGiftTitle");
					StandardModel.ActIcon = "ActIcon_劳动节修理箱";
				}

				var reviewIapListModel = StandardModel.ReviewFestivalGiftItemList;
				int tempIndex = 0;
				// Review gifts are set up with true as the second argument, whatever the period's
				// settings are.
				for (var i = 0; i < reviewGiftIds!.Count; i++)
				{
					reviewIapListModel.GetOrAddItem<FestivalGiftItem>(tempIndex++).SetUp(reviewGiftIds[i], true);
				}

				PageHepler.RemoveMoreoutItem(tempIndex, StandardModel.ReviewFestivalGiftItemList);
			}
        }

        public void SupplyBoxRefresh()
        {
            var context = StandardModel.SupplyBoxItemList;
            var chests = CfgDataCollection.GetChestCfgData().GetChestBasicCfgInfoByTag("iap");
            // One item per chest tagged "iap", filled by position. This builder does not trim the
            // list afterwards.
            for (int i = 0; i < chests.Count; i++)
            {
                context.GetOrAddItem<SupplyBoxItem>(i).SetUp(chests[i].id);
            }
        }

        public void TeamGiftRefresh()
        {
            // The visibility flag depends only on team membership. The item list is filled whether
            // or not the player has a team.
            StandardModel.TeamGiftOpen = Singleton<UserProfile>.Inst.TeamId != 0;
			var itemListModel = StandardModel.TeamGiftItemList;
			for (int i = 0, iEnd = CfgDataCollection.GetIAPProductCfgData().Count(IAPType.TeamGift); i < iEnd; i++)
			{
				itemListModel.GetOrAddItem<TeamGiftItem>(i).SetUp(IAPType.TeamGift, i);
			}
        }

        public void BlurprintGiftRefresh()
        {
            var bpGift = ProfileMgr.BlueprintGiftProfile;
            var count = bpGift.Count;
            var gifts = bpGift.GetGiftData();
            StandardModel.BlueprintGiftOpen = bpGift.IsOpen();
            var itemListModel = StandardModel.BlueprintGiftItemList;
            // Iterates over the larger of the gift count and the existing list size, so surplus
            // items are hidden rather than removed. Example: count 2 with 4 existing items sets up
            // items 0 and 1 and deactivates items 2 and 3.
            for (int i = 0, iEnd = Mathf.Max(count, itemListModel.Count); i < iEnd; i++)
            {
                var item =  itemListModel.GetOrAddItem<BlueprintGiftItem>(i);
                if (i >= count)
                {
                    item.SetActive(false);
                    continue;
                }
				item.SetUp(gifts[i], i);
            }
        }

		private void PlaneIapPackRefresh()
		{
			var festivalPlaneSaleCfg = CfgDataCollection.GetFestivalPlaneIapPackData();
			var pushItem = festivalPlaneSaleCfg.GetCurrentPushPack();
			var reviewGiftIds = ProfileMgr.GameFunctionProfile.GetReviewGiftsByType(IAPType.PushGift);
			bool reviewOpen = (reviewGiftIds?.Count ?? 0) > 0;
			var configOpen = festivalPlaneSaleCfg != null && pushItem != null;
			if (configOpen || reviewOpen)
			{
				var currentTime = TimeManager.Inst.ClientTrustyNowTime;
				// Review-only mode has no pack end time, so it uses CustomConstValue.SecondsADay.
				double totalSeconds = configOpen ? (pushItem.endTime - currentTime).TotalSeconds : CustomConstValue.SecondsADay; 
				if (!configOpen)
				{
					// In review-only mode, the first review id selects the pack whose product id
					// drives the title below.
					pushItem = festivalPlaneSaleCfg.GetFirstPackContainsKey(reviewGiftIds[0]);
				}
				StandardModel.FestivalPushPlaneOpen = totalSeconds > 0;
				if (StandardModel.FestivalPushPlaneOpen)
				{
					int iapId = pushItem.productId;
					// Keeps the last two decimal digits of the product id. For example, 1203 % 100
					// = 3.
					int planGiftId = iapId % 100;
					StandardModel.FestivalPushPlaneTitle = iapId.GetFestivalPushPlaneTitle();
					StandardModel.FestivalPushPlaneTime = LanguageManager.GetValue("ExpireIn") + TimeFormatter.FormatTime(totalSeconds);
					int index = 0;
					var festivalPlaneItemList = StandardModel.FestivalPushPlaneItemList;
					if (configOpen)
					{
						// The live pack takes slot 0, and review packs follow in the order of
						// reviewGiftIds.
						festivalPlaneItemList.GetOrAddItem<FestivalPushPlaneItem>(index++).SetUp(planGiftId, pushItem);
					}
					if (reviewOpen)
					{
						foreach (int reviewGiftId in reviewGiftIds)
						{
							// The pack is looked up per review id, reusing the pushItem variable.
							pushItem = festivalPlaneSaleCfg.GetFirstPackContainsKey(reviewGiftId);
							planGiftId = pushItem.productId % 100;
							festivalPlaneItemList.GetOrAddItem<FestivalPushPlaneItem>(index++).SetUp(planGiftId, pushItem);
						}
					}

					PageHepler.RemoveMoreoutItem(index, StandardModel.FestivalPushPlaneItemList);
				}
			}
		}
		

		private void RefreshSeasonManualPrivilege()
		{
			// Unlike the other sections, which use ClientTrustyNowTime, this one uses the server
			// timestamp, both to pick the season and to compute its remaining time.
			var currTime = TimeManager.Inst.ServerTimestamp;
			var cfg = CfgDataCollection.GetSeasonManualCfgData().GetSeasonAtGivenTime(currTime);
			// Shown only when a season covers the current time, the player lacks the privilege,
			// and the season-manual feature is unlocked.
			StandardModel.SeasonManualOpen = cfg != null && !ProfileMgr.SeasonManualProfile.HasPrivilege() && GameFuncMgr.IsSeasonManualUnlock();
			if (StandardModel.SeasonManualOpen)
			{
				StandardModel.SMId = cfg.id;
				StandardModel.SeasonManualTime = LanguageManager.GetValue("LeftIn") + TimeFormatter.FormatTime(cfg.closeTimestamp - currTime);
				var iapProcudct = CfgDataCollection.GetIAPProductCfgData().GetProductByPrimaryKey((int) ProductType.SeasonPass);
				StandardModel.SMScale = iapProcudct.Scale.ToString();
				StandardModel.SMPrice = iapProcudct.Price;
				var avatarId = CfgDataCollection.GetSeasonManualOverviewCfgData().GetAvatarId(cfg.id);
				// The sprite name for the season's avatar is prefixed with "RW_".
				StandardModel.SMAvatar = $"RW_{UIDataUtils.GetAvatarSprite(avatarId.ToString())}";
			}
		}

		private void RefreshUpgradeOffer()
		{
			int index = 0;
			#region 付费礼包

			var itemListModel = StandardModel.UpgradeOfferList;
			var availableIaps = ProfileMgr.IAPRecordProfile.GetUpgradeOffer().ToList();
			// Sorts the offer keys by each product's Price_CNY through the project's BubbleSort.
			availableIaps.BubbleSort((x, y) =>
			{
				var pX = CfgDataCollection.GetIAPProductCfgData().GetProductByPrimaryKey(x);
				var pY = CfgDataCollection.GetIAPProductCfgData().GetProductByPrimaryKey(y);
				return pX.Price_CNY > pY.Price_CNY;
			});
			var reviewGiftIds = ProfileMgr.GameFunctionProfile.GetReviewGiftsByType(IAPType.UpgradeRecommendGift);
			for (int i = 0; i < availableIaps.Count; i++)
			{
				UIBindingHelper.GetItem<UpgradeOfferItem>(index++, itemListModel).SetUp(availableIaps[i]);
				// 发现回顾有已购买的也要掉了
				reviewGiftIds?.Remove(availableIaps[i]);
			}

			// The ?. comparison is false when the list is null, so a missing review list skips
			// this block.
			if (reviewGiftIds?.Count > 0)
			{
				for (int i = 0; i < reviewGiftIds.Count; i++)
				{
					UIBindingHelper.GetItem<UpgradeOfferItem>(index++, itemListModel).SetUp(reviewGiftIds[i]);
				}
			}

			PageHepler.RemoveMoreoutItem(index, itemListModel);
			#endregion
		}

		private void DailyPushPlaneRefresh()
		{
			var pushPlaneCfg = CfgDataCollection.GetPlaneEtcInfoCfgData();
			var pushPlaneData = ProfileMgr.PushPlaneProfile;
			// Status is updated before HasPushPlane is read, so the open flag reflects the current
			// state.
			pushPlaneData.UpdatePushPlaneStatus();
			StandardModel.PushPlaneOpen = pushPlaneData.HasPushPlane;
			// 每日推送SaleGift中显示道具
			if (pushPlaneData.HasPushPlane)
			{
				string planeCode = pushPlaneData.PushPlaneCode;
				var planeItemCfg = pushPlaneCfg.GetPlaneEtcInfo(planeCode);
				// The daily push plane always uses slot 0. This builder does not trim the list.
				StandardModel.PushPlaneItemList.GetOrAddItem<PushPlaneItem>(0).SetUp(planeItemCfg, true);
			}
		}

		private void ExchangeGiftRefresh()
		{
			//是否开启兑换礼包
			double leftTime = (ProfileMgr.ExchangeGiftProfile.EndTime - TimeManager.Inst.ClientTrustyNowTime).TotalSeconds;
			bool open = ProfileMgr.ExchangeGiftProfile.IsOpen() && leftTime > 0;
			var reviewGiftIds = ProfileMgr.GameFunctionProfile.GetReviewGiftsByType(IAPType.ExchangeGift);
			bool hasReviewGift = (reviewGiftIds?.Count ?? 0) > 0;
			StandardModel.ExchangeGiftOpen = open || hasReviewGift;
			if (StandardModel.ExchangeGiftOpen)
			{
				StandardModel.ExchangeGiftTime = LanguageManager.GetValue("ExpireIn") + TimeFormatter.FormatTime(open? leftTime : CustomConstValue.SecondsADay);
				if (open)
				{
					// true selects the exchange gifts. BlueprintBookGiftRefresh passes false for
					// its own set.
					var giftDatas = ProfileMgr.ExchangeGiftProfile.GetAllGift(true);
					var productCfg = CfgDataCollection.GetIAPProductCfgData();
					// Products missing from the config sort as Index 0.
					giftDatas.QuikSort((l, r) =>
					{
						var lProduct = productCfg.GetProductByPrimaryKey(l.primaryKey);
						int lIndex = lProduct?.Index ?? 0;
						var rProduct = productCfg.GetProductByPrimaryKey(r.primaryKey);
						int rIndex = rProduct?.Index ?? 0;
						return lIndex > rIndex;
					});
					var exchangeItemList = StandardModel.ExchangeGiftItemList;
					int count = 0;
					for (int i = 0; i < giftDatas.Count; i++)
					{
						// Gifts that are also under review are skipped here, so they appear only
						// in the review list.
						if (reviewGiftIds != null && reviewGiftIds.Contains(giftDatas[i].primaryKey))
						{
							continue;
						}

						var item = UIBindingHelper.GetItem<ExchangeGiftContext>(count++, exchangeItemList);
						item.SetUp(giftDatas[i], giftDatas.Count);
						// The check uses the full gift count, including skipped gifts, not the
						// number of items actually shown.
						item.IsTwoItem = giftDatas.Count <= 2;
						item.needLevelRequire = true;
					}

					PageHepler.RemoveMoreoutItem(count, StandardModel.ExchangeGiftItemList);
				}

				StandardModel.ReviewExchangeOpen =  hasReviewGift;
				if (hasReviewGift)
				{
					for (int i = 0; i < reviewGiftIds.Count; i++)
					{
						// Review items use slot i directly, because every review id gets a slot.
						var item = UIBindingHelper.GetItem<ExchangeGiftContext>(i, StandardModel.ReviewExchangeGiftItemList);
						var gift = ProfileMgr.ExchangeGiftProfile.GetGift(reviewGiftIds[i]);
						if (gift == null)
						{
							// When the profile has no record for a review id, a stand-alone
							// ExchangeGift is built from the key and its recorded count, so the
							// item can still be shown.
							gift = new ExchangeGift()
							{
								primaryKey = reviewGiftIds[i],
								boughtCnt  = ProfileMgr.ExchangeGiftProfile.GetGiftCount(reviewGiftIds[i])
							};
						}

						item.SetUp(gift, reviewGiftIds.Count);
					}

					PageHepler.RemoveMoreoutItem(reviewGiftIds.Count, StandardModel.ReviewExchangeGiftItemList);
				}
			}
		}

		private void BlueprintBookGiftRefresh()
		{
			double leftTime = (ProfileMgr.ExchangeGiftProfile.bpEndTime - TimeManager.Inst.ClientTrustyNowTime).TotalSeconds;
			StandardModel.BlueprintBookGiftOpen = leftTime > 0;
			if (StandardModel.BlueprintBookGiftOpen)
			{
				StandardModel.BlueprintBookGiftTime = LanguageManager.GetValue("ExpireIn") + TimeFormatter.FormatTime(leftTime);
				var giftDatas = ProfileMgr.ExchangeGiftProfile.GetAllGift(false);
				var productCfg = CfgDataCollection.GetIAPProductCfgData();
				giftDatas.QuikSort((l, r) =>
				{
					var lProduct = productCfg.GetProductByPrimaryKey(l.primaryKey);
					int lIndex = lProduct?.Index ?? 0;
					var rProduct = productCfg.GetProductByPrimaryKey(r.primaryKey);
					int rIndex = rProduct?.Index ?? 0;
					return lIndex > rIndex;
				});
				var exchangeItemList = StandardModel.BlueprintBookGiftItemList;
				for (int i = 0; i < giftDatas.Count; i++)
				{
					var item = UIBindingHelper.GetItem<ExchangeGiftContext>(i, exchangeItemList);
					item.SetUp(giftDatas[i], giftDatas.Count);
					item.IsTwoItem = giftDatas.Count <= 2;
					// This flag is false for blueprint book items, while ExchangeGiftRefresh sets
					// it to true for exchange items.
					item.needLevelRequire = false;
				}
				PageHepler.RemoveMoreoutItem(giftDatas.Count, StandardModel.BlueprintBookGiftItemList);
			}

		}

		private void RefreshNewbieEquipGift()
		{
			double leftTime = ProfileMgr.IAPRecordProfile.GetEquipGiftLeftTime(true);
			StandardModel.NewbieEquipGiftOpen = leftTime > 0;
			if (StandardModel.NewbieEquipGiftOpen)
			{
				StandardModel.NewbieEquipGiftTime = LanguageManager.GetValue("ExpireIn") + TimeFormatter.FormatTime(leftTime);
				// The newbie gift always occupies slot 0 and shows the profile's
				// newbieEquipPrimaryKey.
				var item = UIBindingHelper.GetItem<NewbieEquipGiftItem>(0, StandardModel.NewbieEquipGiftList);
				item.SetUp(ProfileMgr.IAPRecordProfile.newbieEquipPrimaryKey);
			}
		}

		private void RefreshEquipGift()
		{
			double leftTime = ProfileMgr.IAPRecordProfile.GetEquipGiftLeftTime(false);
			bool open = leftTime > 0.0f;
			var reviewGiftIds = ProfileMgr.GameFunctionProfile.GetReviewEquipGifts();
			bool hasReviewGift = (reviewGiftIds?.Count ?? 0) > 0;
			StandardModel.EquipGiftOpen = open || hasReviewGift;
			if (StandardModel.EquipGiftOpen)
			{
				StandardModel.EquipGiftTime = LanguageManager.GetValue("ExpireIn") + TimeFormatter.FormatTime(open? leftTime : CustomConstValue.SecondsADay);
				
				int itemIndex = 0;
				if (open)
				{
					int posIndex = 0;
					int primaryKey = 0;
					// Fills three position slots. GetEquipIapByPosIdx returns each slot's product
					// key and writes its position index through the out parameter.
					for (int i = 0; i < 3; i++)
					{
						primaryKey = ProfileMgr.IAPRecordProfile.GetEquipIapByPosIdx(i, out posIndex);
						var item = UIBindingHelper.GetItem<EquipGiftItem>(itemIndex++, StandardModel.EquipGiftList);
						item.SetUp(primaryKey, posIndex);
					}
				}

				if (hasReviewGift)
				{
					for (int i = 0; i < reviewGiftIds!.Count; i++)
					{
						var item = UIBindingHelper.GetItem<EquipGiftItem>(itemIndex++, StandardModel.EquipGiftList);
						// Review gifts are all set up with position index 1.
						item.SetUp(reviewGiftIds[i], 1);
					}
				}

				PageHepler.RemoveMoreoutItem(itemIndex, StandardModel.EquipGiftList);
			}
		}

		private void RefreshTriggerBlueprintGift()
		{
			int activeGiftKey = ProfileMgr.IAPRecordProfile.GetActiveTriggerBlueprintGiftKey();
			bool hasActiveGift = activeGiftKey != 0;
			var reviewGiftIds = ProfileMgr.GameFunctionProfile.GetReviewGiftsByType(IAPType.TriggerBlueprintGift);
			bool hasReviewGift = (reviewGiftIds?.Count ?? 0) > 0;
			StandardModel.TriggerBlueprintGiftOpen = hasActiveGift || hasReviewGift;
			if (StandardModel.TriggerBlueprintGiftOpen)
			{
				double leftTime = hasActiveGift? ProfileMgr.IAPRecordProfile.GetTriggerBlueprintGiftLeftTime(activeGiftKey) : CustomConstValue.SecondsADay;
				StandardModel.TriggerBlueprintGiftTime = LanguageManager.GetValue("ExpireIn") + TimeFormatter.FormatTime(leftTime);
				int itemIndex = 0;
				if (hasActiveGift)
				{
					// The active gift takes the first slot. Review gifts follow, skipping the
					// active key so it is not listed twice.
					var item = UIBindingHelper.GetItem<TriggerBlueprintGiftItem>(itemIndex++, StandardModel.TriggerBlueprintGiftList);
					item.SetUp(activeGiftKey);
				}

				if (hasReviewGift)
				{
					foreach (int reviewGiftId in reviewGiftIds)
					{
						if (reviewGiftId != activeGiftKey)
						{
							var item = UIBindingHelper.GetItem<TriggerBlueprintGiftItem>(itemIndex++, StandardModel.TriggerBlueprintGiftList);
							item.SetUp(reviewGiftId);
						}
					}
				}

				PageHepler.RemoveMoreoutItem(itemIndex, StandardModel.TriggerBlueprintGiftList);
			}
		}

		private void RefreshTriggerResearchGift()
		{
			// Same flow as RefreshTriggerBlueprintGift, but the active key comes from
			// GetActiveTriggerResearchGiftKey(true).
			int activeGiftKey = ProfileMgr.IAPRecordProfile.GetActiveTriggerResearchGiftKey(true);
			bool hasActiveGift = activeGiftKey != 0;
			var reviewGiftIds = ProfileMgr.GameFunctionProfile.GetReviewGiftsByType(IAPType.TriggerResearchGift);
			bool hasReviewGift = (reviewGiftIds?.Count ?? 0) > 0;
			StandardModel.TriggerResearchGiftOpen = hasActiveGift || hasReviewGift;
			if (StandardModel.TriggerResearchGiftOpen)
			{
				double leftTime = hasActiveGift? ProfileMgr.IAPRecordProfile.GetTriggerResearchGiftLeftTime(activeGiftKey) : CustomConstValue.SecondsADay;
				StandardModel.TriggerResearchGiftTime = LanguageManager.GetValue("ExpireIn") + TimeFormatter.FormatTime(leftTime);
				int itemIndex = 0;
				if (hasActiveGift)
				{
					var item = UIBindingHelper.GetItem<TriggerResearchGiftItem>(itemIndex++, StandardModel.TriggerResearchGiftList);
					item.SetUp(activeGiftKey);
				}

				if (hasReviewGift)
				{
					foreach (int reviewGiftId in reviewGiftIds)
					{
						if (reviewGiftId != activeGiftKey)
						{
							var item = UIBindingHelper.GetItem<TriggerResearchGiftItem>(itemIndex++, StandardModel.TriggerResearchGiftList);
							item.SetUp(reviewGiftId);
						}
					}
				}

				PageHepler.RemoveMoreoutItem(itemIndex, StandardModel.TriggerResearchGiftList);
			}
		}

		private void RefreshAnniversaryManualGift()
		{
			const int iapId = 804;
			bool isOpen = CfgDataCollection.GetAnniversaryManualCfgData().IsOpen();
			bool reviewOpen = ProfileMgr.GameFunctionProfile.ShowOfferSetInReview(iapId);
			// Same open rule as the per-second pass. Once AnniversaryEventProfile.Advanced is set,
			// the manual is hidden.
			StandardModel.AnniversaryManualOpen = (isOpen || reviewOpen) && !ProfileMgr.AnniversaryEventProfile.Advanced;
			if (StandardModel.AnniversaryManualOpen)
			{
				double leftS = isOpen? CfgDataCollection.GetAnniversaryManualCfgData().GetLeftTime() : CustomConstValue.SecondsADay;
				StandardModel.AnniversaryManualTime = LanguageManager.GetValue("ExpireIn") + TimeFormatter.FormatTime(leftS);
				// The product keyed by iapId supplies the price shown in AMPrice.
				var prod = CfgDataCollection.GetIAPProductCfgData().GetProductByPrimaryKey(iapId);
				StandardModel.AMPrice = prod.Price;
				StandardModel.FrameAnim = "BQ_209|24";
			}
		}

		/// <summary>
		/// 仅查看用, 不影响盈利, 所以可以放在这里
		/// </summary>
		public static int NewPlayerGiftDuration         = 604800; //新手礼包开启时间（基础购买时间）
    }
}
