/*
 * Shows a pop-up listing granted rewards, either as an item grid or, for a first purchase, as a
 * list of planes. OnBringIn reads the page's Param dictionary and filters the rewards into the
 * static allChestItems. It then builds the conversion tip strings and fills BalanceList or
 * PlaneList. The fill also starts a coroutine that waits briefly before creating the matching
 * DOTween sequence. Taps are ignored while that coroutine is pending; after that, a tap on the
 * scroll viewport either raises the sequence's timeScale or hides the page and runs the caller's
 * handle. OnFinishBringIn and OnDismiss pair up the tap subscription and the global touch filter.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BindingCore;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Core;
using DG.Tweening.Plugins.Options;
using UGUIBinding;
using UnityEngine;
using Object = System.Object;
using Random = System.Random;
using UI = UnityEngine;
using UnityEngine.UI;
using UnityEngine.Playables;
using UnityEngine.UI.Extensions;
using UnityTimer;
using Dravinix;
using YooAsset;
#pragma warning disable 0109
namespace VelviVo
{
	/// <summary>
	///     宝箱物品清单界面
	/// </summary>
	public class PopPage_ChestBalance : AbstractPage    
	{
		/// <summary>
		/// Callback read from Param "handle". It is invoked at most once on close and set to null
		/// right after, so a later close cannot run it again.
		/// </summary>
		private System.Action lastHandle;
		public DG.Tweening.DOTweenSequence dOTweenSequence;
		public DG.Tweening.DOTweenSequence FirstPurchseDoTweenSequence;
		/// <summary>
		/// Enabled one frame after the first-purchase list is filled, in FirstPurchaseCreate.
		/// </summary>
		public UnityEngine.UI.LayoutElement firstPurchseLayoutElement;
		public UnityEngine.UI.Text tapTxt;
		public UnityEngine.UI.ScrollRect scroll;
		private string rwdTag;
		/// <summary>
		/// Non-null from RefreshData until Create has built the sequence. OnTapClose treats
		/// non-null as not ready and ignores taps in grid mode.
		/// </summary>
		private UnityEngine.Coroutine coroutine;
		/// <summary>
		/// Same role as coroutine, but for the first-purchase list and FirstPurchaseCreate.
		/// </summary>
		private UnityEngine.Coroutine firstPurchaseCoroutine;
		/// <summary>
		/// Static, so every instance shares it. ProcessRewards clears and refills it on each
		/// bring-in, and both refresh methods read from it.
		/// </summary>
		private static System.Collections.Generic.List<Dravinix.RewardContentItem> allChestItems = new System.Collections.Generic.List<Dravinix.RewardContentItem>()
		{};
		private string wishEquip;
		/// <summary>
		/// True whenever Param has a "wishEquip" key, whatever its value. It adds 150 to the view
		/// height, sets list spacing to 0 and forces IsChest on.
		/// </summary>
		private bool isLotteryEquip;
		private UIBinding.Collection<ChestBalanceItemModel> _privateBalanceList = new UIBinding.Collection<ChestBalanceItemModel>();
		private readonly UIBinding.Collection<ChestBalanceItemModel> _privatePlaneList = new UIBinding.Collection<ChestBalanceItemModel>();
		private readonly UIBinding.BoolProperty _privateIsChestProperty = new UIBinding.BoolProperty();
		private readonly UIBinding.BoolProperty _privateShowTipProperty = new UIBinding.BoolProperty();
		private readonly UIBinding.Property<string> _privateTransformTipProperty = new UIBinding.Property<string>();
		private readonly UIBinding.BoolProperty _privateIsFirstPurchaseProperty = new UIBinding.BoolProperty();
		private readonly UIBinding.Vector2Property _privateViewSizeProperty = new UIBinding.Vector2Property();
		private readonly UIBinding.Property<string> _privatePlaneTransTipProperty = new UIBinding.Property<string>();
		private readonly UIBinding.Property<string> _privateLastSeasonRankProperty = new UIBinding.Property<string>();
		private readonly UIBinding.Property<string> _privateAirBaseSeasonRankProperty = new UIBinding.Property<string>();
		public UIBinding.Collection<ChestBalanceItemModel> BalanceList
		{
			get
			{
				return _privateBalanceList;
			}
		}

		public UIBinding.Collection<ChestBalanceItemModel> PlaneList
		{
			get
			{
				return _privatePlaneList;
			}
		}

		public bool IsChest
		{
			get
			{
				return _privateIsChestProperty.GetValue();
			}

			set
			{
				_privateIsChestProperty.SetValue(value, false);
			}
		}

		public bool ShowTip
		{
			get
			{
				return _privateShowTipProperty.GetValue();
			}

			set
			{
				_privateShowTipProperty.SetValue(value, false);
			}
		}

		public string TransformTip
		{
			get
			{
				return _privateTransformTipProperty.GetValue();
			}

			set
			{
				_privateTransformTipProperty.SetValue(value, false);
			}
		}

		/// <summary>
		/// Applied to the running sequence when the player taps while its playedOnce flag is set.
		/// </summary>
		public float timeScale = 2f;
		public bool IsFirstPurchase
		{
			get
			{
				return _privateIsFirstPurchaseProperty.GetValue();
			}

			set
			{
				_privateIsFirstPurchaseProperty.SetValue(value, false);
			}
		}

		public UnityEngine.Vector2 ViewSize
		{
			get
			{
				return _privateViewSizeProperty.GetValue();
			}

			set
			{
				_privateViewSizeProperty.SetValue(value, false);
			}
		}

		/// <summary>
		/// Used for 7 or fewer items; viewSize_2 is used for more than 7.
		/// </summary>
		public UnityEngine.Vector2 viewSize_1 = new UnityEngine.Vector2(1800f, 400f);
		public UnityEngine.Vector2 viewSize_2 = new UnityEngine.Vector2(1800f, 715f);
		public string PlaneTransTip
		{
			get
			{
				return _privatePlaneTransTipProperty.GetValue();
			}

			set
			{
				_privatePlaneTransTipProperty.SetValue(value, false);
			}
		}

		public string LastSeasonRank
		{
			get
			{
				return _privateLastSeasonRankProperty.GetValue();
			}

			set
			{
				_privateLastSeasonRankProperty.SetValue(value, false);
			}
		}

		public string AirBaseSeasonRank
		{
			get
			{
				return _privateAirBaseSeasonRankProperty.GetValue();
			}

			set
			{
				_privateAirBaseSeasonRankProperty.SetValue(value, false);
			}
		}

		[global::InspectorButton(InspectorDiplayMode.Playing, "测试动画")]
		private void RefreshData()
		{
			// With 8 items and lottery equipment the size is (1800,715)+(0,150) = (1800,865). With
			// 3 plain items it stays (1800,400).
			ViewSize = ((allChestItems.Count > 7) ? this.viewSize_2 : this.viewSize_1) + new Vector2(0, isLotteryEquip ? 150 : 0);
			// The list is rebuilt from scratch, so earlier entries never linger.
			BalanceList.Clear();
			for (int i = 0; i < allChestItems.Count; i += 1)
			{
				RewardContentItem item = allChestItems[i];
				ChestBalanceItemModel data = new ChestBalanceItemModel();
				// Items whose k1 is "LT" or "BP" get a category icon.
				data.IsBlueprint = item.k1 == "LT" || item.k1 == "BP";
				if (data.IsBlueprint)
				{
					PlaneCategory category;
					// k2 may name a PlaneCategory directly. If it does not parse, it is treated as
					// a plane id and the category is looked up in config.
					if (!Enum.TryParse(item.k2, out category))
					{
						category = CfgDataCollection.GetPlaneEtcInfoCfgData().GetPlaneCategory(item.k2);
					}
					data.CategorySprite = UIDataUtils.GetBlueprintCategoryIcon(category);
				}
				data.IsFJ = ResHelper.IsPlane(item);
				// Type is 1 for planes and 2 for k1 "BQ", otherwise 0. The plane check wins over
				// "BQ".
				data.Type = data.IsFJ ? 1 : (item.k1 == "BQ" ? 2 : 0);
				if (item.k2 == "JZGR")
				{
					// Chinese text has no space before the days label. Amount 7 gives "+7" plus
					// the label, and "+7 " plus the label in other languages.
					data.Num = LanguageManager.IsChinese() ? string.Format("+{0}{1}", item.amount, LanguageManager.GetValue("DAYS")) : string.Format("+{0} {1}", item.amount, LanguageManager.GetValue("DAYS"));
				}
                else if (item.k2 == "KeyBonusStar")
                {
                    // Only the RewardExtra_BalkenTrigger variant gets the "#00FF00" highlight;
                    // other KeyBonusStar items show a plain "x" count.
                    if (item.ExtraType == RewardExtraType.RewardExtra_BalkenTrigger)
                    {
                        data.Num = LocalizeUtils.FormatStringHighlight(string.Format("x{0}", item.amount), "#00FF00");
                    }
                    else
                    {
                        data.Num = string.Format("x{0}", item.amount);
                    }
                }
				else
				{
					data.Num = "x" + ResHelper.GetAmountDesc(item.resId, item.amount);
				}

				// Planes set FJIcon and leave Icon and ParticleName empty; other items do the
				// reverse. Each entry therefore has exactly one of the two icon paths.
				if (data.IsFJ)
				{
					data.Icon = string.Empty;
					data.FJIcon = UIDataUtils.GetPlaneTexturePath(item.k2, "");
					data.ParticleName = string.Empty;
				}
				else
				{
					data.Icon = UIDataUtils.GetRewardIcon(item, true);
					data.FJIcon = string.Empty;
					data.ParticleName = UIDataUtils.GetParticleName(item.k2);
					data.IsLotteryEquip = isLotteryEquip;
					if (data.IsLotteryEquip)
					{
						// Marks the entry whose k2 equals the wished equipment passed in Param.
						data.IsEquip = wishEquip == item.k2;
						EquipmentRecordIndexDetail detail = EquipmentRecordIndexDetail.DissectToDetail(item.k2);
						data.EquipName = LocalizeUtils.GetEquipmentName(detail, true, true);
						EquipmentType type = EquipmentUtils.GetEquipmentType(detail.code);
						EquipmentEffect effect = CfgDataCollection.GetEquipmentAttrCfgData().GetEquipmentEffect(type, detail.effectIdx);
						float effectValue = CfgDataCollection.GetEquipmentAttrCfgData().GetEquipmentAttrValue(detail.code, detail.level, detail.idxInLevel, detail.effectIdx);
						// The attribute value is shown as a percentage on a second line. An
						// effectValue of 0.5 gives "\n +50%".
						string TempName = "\n +" + (effectValue * 100).ToString() + "%";
						data.EquipAttr = LocalizeUtils.GetEquipmentEffect(effect) + TempName;
					}
					else
					{
						data.IsEquip = false;
						data.EquipName = string.Empty;
						data.EquipAttr = string.Empty;
					}
				}
				BalanceList.Add(data);
			}
			
			// Taps stay blocked until Create finishes and clears this field.
			coroutine = StartCoroutine(Create());
		}

		private void RefreshData_FirstPurchase()
		{	
			PlaneList.Clear();
			
            for (int i = 0; i < allChestItems.Count; i += 1)
            {
                RewardContentItem item = allChestItems[i];
                // Only Num and FJIcon are set here. Num holds the localized plane name instead of
                // an amount.
                ChestBalanceItemModel data = PlaneList.GetOrAddItem(i);
                data.Num = LocalizeUtils.GetPlaneName(item.k2, "");
                data.FJIcon = UIDataUtils.GetPlaneTexturePath(item.k2, "");
			}

			firstPurchaseCoroutine = StartCoroutine(FirstPurchaseCreate());
		}
		public override void OnCreate(){}

		public override void OnBringIn()
			        {
            ShowTip = false;
            rwdTag = Param.ContainsKey("rwdTag") ? (string)Param["rwdTag"] : null;
            // Checked before TryPopGet reads "wishEquip", so the flag reflects the key's presence
            // rather than its value.
            isLotteryEquip = Param.ContainsKey("wishEquip");

            wishEquip = Param.TryPopGet("wishEquip", string.Empty);
            int airBaseSeasonRank = Param.TryPopGet("airBaseSeasonRank", 0);
            // Ranks 1 to 3 show a rank icon with an unformatted label. Higher ranks get no icon
            // and the number goes into the label text; rank 5 gives an empty AirBaseSeasonRank and
            // a label formatted with 5. Zero or less clears both.
            if (airBaseSeasonRank > 0)
            {
                if (airBaseSeasonRank <= 3)
                {
                    LastSeasonRank = LanguageManager.GetValue("LastSeasonRank", "");
                    AirBaseSeasonRank = UIDataUtils.GetRankIcon(airBaseSeasonRank);
                }
                else
                {
                    AirBaseSeasonRank = "";
                    LastSeasonRank = LanguageManager.GetValue("LastSeasonRank", airBaseSeasonRank);
                }
            }
            else
            {
                LastSeasonRank = "";
                AirBaseSeasonRank = "";
            }


            FlowLayoutGroup listLayoutGroup = this.scroll.content.GetComponent<FlowLayoutGroup>();
            if (listLayoutGroup != null)
            {
                // Lottery equipment entries sit with no gap; other items overlap by 60.
                listLayoutGroup.SpacingX = (isLotteryEquip ? 0 : -60);
            }
            // Without "rewardContent" neither list nor tip is rebuilt, but the reward clip below
            // still plays.
            if (Param.ContainsKey("rewardContent"))
            {
                var rewardContents = (List<RewardContentItem>)Param["rewardContent"];
                // Must run before either refresh, since both read allChestItems.
                this.ProcessRewards(rewardContents);
                this.ProcessConvertResTip(rewardContents);

                this.lastHandle = Param.ContainsKey("handle") ? (System.Action)Param["handle"] : null;
                // Because && binds tighter than ||, IsChest is true when Param "isChest" is true
                // or when this is a lottery-equipment page.
                this.IsChest = Param.ContainsKey("isChest") && (bool)Param["isChest"] || this.isLotteryEquip;
                IsFirstPurchase = Param.ContainsKey("isFirstPurchase") && (bool)Param["isFirstPurchase"];

                if (IsFirstPurchase)
                {
					RefreshData_FirstPurchase();
				}
				else
				{
					this.RefreshData();
				}
			}
            
            UnitsAudioHelper.PlayUIClip("GotRewards");
        }
		
		public override void OnFinishBringIn()
		{
			base.OnFinishBringIn();
			AbstractPage mapUiPage = PageMgr.GetExistedPage("MapUIPage");
			// The global touch filter is removed only while MapUIPage is absent or hidden and a
			// Level2 singleton exists. OnDismiss puts IsTouchedGUI back under the same MapUIPage
			// condition.
			if (mapUiPage == null || !mapUiPage.Shown)
			{
				if (MonoSingleton<Level2>.Exist())
				{
					FingerGestures.GlobalTouchFilter = null;
				}
			}

			//监听点击
			ExtFingerGestures.OnTapEvt += OnTapEvt;
		}

		private void OnTapEvt(TapGesture gesture)
		{
			// Only taps that start inside the scroll viewport, measured with the UI camera, count
			// as a close request.
			if (gesture && RectTransformUtility.RectangleContainsScreenPoint(scroll.viewport, gesture.StartPosition, PageMgr.UICam))
			{
				OnTapClose();
			}
		}

		/// <summary>
		/// Sums gold and diamonds from converted rewards with positive amounts, keyed on extraTag,
		/// and writes the tip strings. A later entry overwrites an earlier TransformTip. Two "ExBp"
		/// entries of amount 2 and 1, at 100 gold per category, add 300 gold.
		/// </summary>
		private void ProcessConvertResTip(List<RewardContentItem> tmpRewards)
		{
			this.PlaneTransTip = string.Empty;
			this.TransformTip = string.Empty;

			if (tmpRewards != null)
			{
				int goldCount = 0;
				int diamondCount = 0;
				foreach (var rc in tmpRewards)
				{
					if (rc.amount > 0)
					{
						switch (rc.extraTag)
						{
							case "ExRes":
							{
								if (rc.k2 == "CKey")
								{
									// The per-key gold is the second colon-separated field of the
									// config value. If that field is 30, amount 2 adds 60.
									string reward = CfgDataCollection.GetMiscCfgData().CKeyExchange.Split(':')[1];
									int single = int.Parse(reward);
									goldCount += single * rc.amount;
								}
								else if (CfgDataCollection.GetBpPropMiscCfgData().IsBpProp(rc.k2))
								{
									int gold = rc.amount * CfgDataCollection.GetBpPropMiscCfgData().GetExchangeGoldAmount(rc.k2);
									goldCount += gold;
									// Records each blueprint-to-gold conversion as an analytics
									// reward event.
									GA.GameAnalysis.Reward_BlueprintExchangeToGold(gold, rc);
                                }
								break;
							}
							case "ExBp":
							{
								var id = rc.k2;
								var category = CfgDataCollection.GetPlaneEtcInfoCfgData().GetPlaneCategory(id);
								var singleGold = CfgDataCollection.GetPlaneUpgradeCfgData().GetExchageGold(category);
								goldCount += rc.amount * singleGold;
								break;
							}
							case "ExFJ":
							{
								var id = rc.k2;
								var planeData = CfgDataCollection.GetPlaneEtcInfoCfgData().GetPlaneEtcInfo(id);
								// The entry's amount is not used here; ReCost.CostValue is added
								// once per entry, to diamonds when CostType is "diamond" and to
								// gold otherwise.
								if (planeData.ReCost.CostType == "diamond")
								{
									diamondCount += planeData.ReCost.CostValue;
								}
								else
								{
									goldCount += planeData.ReCost.CostValue;
								}
								break;
							}
							case "ExBZ":
							{
								// Uses 2000 diamonds per unit, both as the format argument and
								// appended before the diamond label; amount 3 gives 6000.
								this.PlaneTransTip = LanguageManager.GetValue("DuplicateEggPlaneExchangeTip", 2000 * rc.amount) +
								                     (2000 * rc.amount) + LanguageManager.GetValue("diamond");
								break;
							}
							case "ExMail":
							{
								var k2 = rc.k2;
								this.TransformTip = LanguageManager.GetValue("EmailDistributionTip",
									LocalizeUtils.GetRewardResName(k2));
								break;
							}
							case "ExEmoji":
							{
								this.TransformTip =
									LanguageManager.GetValue("OwnEmojiReward", 50, LocalizeUtils.GetRewardResName("diamond"));
								break;
							}
							case "ExResult":
							{
								var k2 = rc.k2;
								this.TransformTip = LanguageManager.GetValue("ExtraItemConvert2", rc.amount,
									LocalizeUtils.GetRewardResName(k2));
								// Returns at once, so this tip is final and the gold and diamond
								// totals below are never written.
								return;
							}
						}
					}
				}

				// The diamond total is shown only if no "ExBZ" entry already set PlaneTransTip.
				if (diamondCount > 0 && string.IsNullOrEmpty(this.PlaneTransTip))
				{
					this.PlaneTransTip =
						LanguageManager.GetValue("DuplicatePlaneExchangeTip2") + diamondCount +
						LanguageManager.GetValue("diamond");
				}

				// A positive gold total replaces any tip written earlier by "ExMail" or "ExEmoji".
				if (goldCount > 0)
				{
					this.TransformTip = LanguageManager.GetValue("ExtraItemConvert", goldCount);
				}
			}
		}

		/// <summary>
		/// Keeps rewards with a positive amount whose extraTag is empty, "ExMail" or "ExEmoji".
		/// Other converted items appear only through the tips.
		/// </summary>
		private void ProcessRewards(List<RewardContentItem> tmpRewards)
		{
			allChestItems.Clear();

			if (tmpRewards != null)
			{
				foreach (var rc in tmpRewards)
				{
					if ((rc.extraTag == "ExMail" || rc.extraTag == "ExEmoji" || string.IsNullOrEmpty(rc.extraTag)) && rc.amount > 0 )
					{
						allChestItems.Add(rc);
					}
				}
			}
		}

		public override void OnDismiss(bool destroyed)
		{
			// Param is emptied so the next bring-in reads only its own keys.
			Param.Clear();
			this.TransformTip = string.Empty;

			//摘除点击监听
			ExtFingerGestures.OnTapEvt -= OnTapEvt;
			//玩家已经看过主页,已有“点击UI清除”
			AbstractPage mapUiPage = PageMgr.GetExistedPage("MapUIPage");
			if (mapUiPage == null || !mapUiPage.Shown)
			{
				//玩家还没看过主页,激活	"点击UI清除"
				FingerGestures.GlobalTouchFilter = ExtFingerGestures.IsTouchedGUI;
			}

			base.OnDismiss(destroyed);
			// Completes and removes the fade tween started in OnAminComplete.
			if (tapTxt != null)
			{
				tapTxt.DOKill(true);
			}
		}

		public override void OnFinishDismiss(bool destroyed)
		{
			base.OnFinishDismiss(destroyed);
			// Closing the page moves the listed tutorial steps on. The two broadcasts below fire
			// on every dismissal.
			if (HangarGuider.Exist)
			{
				if (HangarGuider.Inst.Step == TutorialStep.TS_403 ||		//关闭奖励界面走下一步
					HangarGuider.Inst.Step == TutorialStep.TS_1604 ||
					HangarGuider.Inst.Step == TutorialStep.TS_2104)
				{
					HangarGuider.Inst.CompleteCurrentState();
				}
			}
			
			Messenger.Broadcast("ChestBalancePageDismissed");
			Messenger.Broadcast("MSG_EquipLottery");
		}

		protected override void OnTapClose()
		{
			// Taps are ignored while the active mode's create coroutine is still pending.
			if ((!IsFirstPurchase && coroutine != null) || (IsFirstPurchase && firstPurchaseCoroutine != null)) return;

			// In these tutorial states the tap completes the stage and leaves the page open.
			if (HangarGuider.Inst.CurStateIs(TutorialStep.TS_2103) &&
				 !ProfileMgr.TutorialProfile.IsWaitComplete(TutorialStage.TS_21))
			{
				ProfileMgr.TutorialProfile.CompleteStage(TutorialStage.TS_21);
				return;
			}
			if (HangarGuider.Inst.CurStateIs(TutorialStep.TS_1601) && !ProfileMgr.TutorialProfile.IsWaitComplete(TutorialStage.TS_16))
			{
				ProfileMgr.TutorialProfile.CompleteStage(TutorialStage.TS_16);
				return;
			}
			bool doClose = false;
			if (IsFirstPurchase)
			{
				// While the sequence's playedOnce flag is set, a tap only raises its timeScale.
				// The page closes only on a tap when the flag is clear.
				if (FirstPurchseDoTweenSequence.sequence.playedOnce)
				{
					FirstPurchseDoTweenSequence.sequence.timeScale = timeScale;
				}
				else
				{
					Hide();
					doClose = true;
					if (this.lastHandle != null)
					{
						this.lastHandle();
						this.lastHandle = null;
					}
				}
			}
			else if (this.dOTweenSequence.sequence.playedOnce)
			{
				this.dOTweenSequence.sequence.timeScale = timeScale;
			}
			else
			{
				// Set only in grid mode, on the same tap that hides the page.
				BubbleManager.Inst.DisableCheckThisFrame = true;
				Hide();
				doClose = true;
				if (this.lastHandle != null)
				{
					this.lastHandle();
					this.lastHandle = null;
				}
			}
			// Only a tap that actually closed the page advances the tutorial from TS_802 to
			// TS_803.
			if (doClose && HangarGuider.Inst.CurStateIs(TutorialStep.TS_802))
			{
				HangarGuider.Inst.EnterStep(TutorialStep.TS_803);
			}
		}

		public IEnumerator Create()
		{
			// Waits 0.2 seconds, builds the sequence, then clears coroutine so taps are accepted.
			yield return Yielders.GetWaitForSeconds(0.2f);
			dOTweenSequence.Create();
			coroutine = null;
		}

		public IEnumerator FirstPurchaseCreate()
		{
			// Waits until the end of the frame before enabling the layout element, then waits a
			// further 0.2 seconds before building the sequence.
			yield return Yielders.EndOfFrame;
			firstPurchseLayoutElement.enabled = true;
			yield return Yielders.GetWaitForSeconds(0.2f);
			FirstPurchseDoTweenSequence.Create();
			firstPurchaseCoroutine = null;
		}

		/// <summary>
		/// Shows the tip and fades tapTxt in from alpha 0 over one second, since From() plays the
		/// fade in reverse.
		/// </summary>
		public void OnAminComplete()
		{
			ShowTip = true;
			if (tapTxt != null)
			{
				tapTxt.DOFade(0f, 1f).From();
			}
		}
	}
}
