/*
 * Shows a popup where the player picks how many event levels to buy with diamonds and previews
 * what those levels unlock. OnBringIn works out the current level from event experience, sets how
 * many levels can be bought and starts the choice at one level. The minus and plus taps and the
 * slider all pass the new count to SetProgress, which recomputes the price, whether the player can
 * afford it, the texts and the two reward lists. OnTapBuy charges the price, sends the chosen
 * count to the server, then runs the caller's refresh callback and closes the page. Each reward
 * row is an AnniversaryManualUpgradeRewardItem, and tapping one shows a bubble for its reward.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Dravinix;
using GA;

namespace VelviVo
{
    public class PopPage_AnniversaryManualUpgrade : AbstractPage
    {
        [SerializeField] private ScrollRect scroll;
        [SerializeField] private Slider slider;

        private readonly UIBinding.Property<string> _titleProperty = new();
        private readonly UIBinding.Property<int> _progressProperty = new();
        private readonly UIBinding.Property<int> _maxProgressProperty = new();
        private readonly UIBinding.Property<string> _textUpgradeProperty = new();
        private readonly UIBinding.Property<string> _textInfoProperty = new();
        private readonly UIBinding.Property<int> _priceProperty = new();
        private readonly UIBinding.Collection<AnniversaryManualUpgradeRewardItem> _rewardList = new();
        private readonly UIBinding.Collection<AnniversaryManualUpgradeRewardItem> _adRewardList = new();

        private readonly UIBinding.Property<bool> _advancedVisibleProperty = new();
        private readonly UIBinding.Property<bool> _lackOfMoneyProperty = new();
        private readonly UIBinding.Property<bool> _sliderInteractableProperty = new();
        private readonly UIBinding.Property<bool> _canLevelDownProperty = new();
        private readonly UIBinding.Property<bool> _canLevelUpProperty = new();

        public string Title
        {
            get => _titleProperty.GetValue();
            set => _titleProperty.SetValue(value, false);
        }

        public int Progress
        {
            get => _progressProperty.GetValue();
            set => _progressProperty.SetValue(value, false);
        }

        public int MaxProgress
        {
            get => _maxProgressProperty.GetValue();
            set => _maxProgressProperty.SetValue(value, false);
        }

        public string TextUpgrade
        {
            get => _textUpgradeProperty.GetValue();
            set => _textUpgradeProperty.SetValue(value, false);
        }

        public string TextInfo
        {
            get => _textInfoProperty.GetValue();
            set => _textInfoProperty.SetValue(value, false);
        }

        public int Price
        {
            get => _priceProperty.GetValue();
            set => _priceProperty.SetValue(value, false);
        }

        public UIBinding.Collection<AnniversaryManualUpgradeRewardItem> RewardList => _rewardList;
        public UIBinding.Collection<AnniversaryManualUpgradeRewardItem> AdRewardList => _adRewardList;

        public bool AdvancedVisible
        {
            get => _advancedVisibleProperty.GetValue();
            set => _advancedVisibleProperty.SetValue(value, false);
        }

        public bool LackOfMoney
        {
            get => _lackOfMoneyProperty.GetValue();
            set => _lackOfMoneyProperty.SetValue(value, false);
        }

        public bool SliderInteractable
        {
            get => _sliderInteractableProperty.GetValue();
            set => _sliderInteractableProperty.SetValue(value, false);
        }

        public bool CanLevelDown
        {
            get => _canLevelDownProperty.GetValue();
            set => _canLevelDownProperty.SetValue(value, false);
        }

        public bool CanLevelUp
        {
            get => _canLevelUpProperty.GetValue();
            set => _canLevelUpProperty.SetValue(value, false);
        }

        /// <summary>
        /// Refresh callback read from the page parameters under "refresh". It stays null when that
        /// key is absent, and the null-conditional call in OnTapBuy then does nothing.
        /// </summary>
        private Action<bool> _callback;

        /// <summary>
        /// Level the player already has, set in OnBringIn. Chosen levels are counted on top of it,
        /// so the first level bought is _curLevel + 1.
        /// </summary>
        private int _curLevel;

        /// <summary>
        /// The listener is added here and removed in OnDestroy, so the slider calls
        /// OnSliderValueChanged only while the page exists.
        /// </summary>
        public override void OnCreate()
        {
            slider.onValueChanged.AddListener(OnSliderValueChanged);
        }

        public override void OnDestroy()
        {
            slider.onValueChanged.RemoveListener(OnSliderValueChanged);
        }

        public override void OnBringIn()
        {
            Title = LocalizeUtils.ToTitleUpper(LanguageManager.GetValue("PurchaseLevel"));

            // Integer division rounds the experience down to whole levels, and the +1 makes zero
            // experience level 1. With ExpPerLv 100, 250 experience gives 250 / 100 + 1 = 3.
            _curLevel = ProfileMgr.AnniversaryEventProfile.Exp / CfgDataCollection.GetAnniversaryManualCfgData().ExpPerLv + 1;

            bool advanced = ProfileMgr.AnniversaryEventProfile.Advanced;

            _callback = Param.TryGet("refresh", (Action<bool>)null);
            // The number of levels that can be bought is 30 minus the current level, so a player
            // at level 25 can buy at most 5. SetProgress(1) then fills every binding for a
            // one-level purchase.
            MaxProgress = 30 - _curLevel;
            SetProgress(1);
            AdvancedVisible = !advanced;
            // The slider is enabled only when more than one level can be bought.
            SliderInteractable = MaxProgress > 1;
        }

        /// <summary>
        /// Steps down one level and never goes below 1.
        /// </summary>
        private void OnTapMinus()
        {
            if (Progress > 1)
            {
                SetProgress(Progress - 1);
            }
        }

        /// <summary>
        /// Steps up one level and never goes past MaxProgress.
        /// </summary>
        private void OnTapPlus()
        {
            if (Progress < MaxProgress)
            {
                SetProgress(Progress + 1);
            }
        }

        private void OnTapAdvanced()
        {
            PageHepler.ToStore(PageHepler.StoreType.AnniversaryManual);
        }

        /// <summary>
        /// Maps the slider's 0 to 1 value onto 1 to MaxProgress, dropping any fraction. With
        /// MaxProgress 5, a value of 0.6 gives (int)(0.6 * 4) + 1 = 3, and a value of 1 gives 5.
        /// When MaxProgress is 1 the product is always 0, so the result stays 1.
        /// </summary>
        private void OnSliderValueChanged(float progress)
        {
            int level = (int)(progress * (MaxProgress - 1)) + 1;

            SetProgress(level);
        }

        /// <summary>
        /// The purchase workflow charges Price in diamonds and only then runs the lambda. The
        /// server request carries Progress as the number of levels. On completion the refresh
        /// callback receives false before the page hides, and the analytics event records the
        /// count.
        /// </summary>
        private void OnTapBuy()
        {
            PurchaseWorkflow.Inst.StartPurchase(new ResCost("diamond", Price), () =>
            {
                Client.BlockedRequest("AnniversaryEventLogic:BuyManualLevel", Progress).OnRequestCompleted((result) =>
                {
                    _callback?.Invoke(false);

                    Hide(true);

                    // 埋点
                    GameAnalysis.GA_BuyManualLevel(Progress);
                });
            }, null, null);
        }

        /// <summary>
        /// Every input path applies a chosen level count through this method. It keeps the price,
        /// the affordability flag, the info text, both reward lists and the step buttons' enabled
        /// flags in line with Progress.
        /// </summary>
        private void SetProgress(int value)
        {
            Progress = value;
            int finalLevel = _curLevel + Progress;

            // The cost grows linearly with the count: 3 levels at a CostPerLv of 50 cost 150.
            // LackOfMoney is true only when the price is greater than the diamond balance, so a
            // balance exactly equal to the price is enough.
            Price = Progress * CfgDataCollection.GetAnniversaryManualCfgData().CostPerLv;
            LackOfMoney = Price > UserProfile.Inst.Diamond;

            TextInfo = LanguageManager.GetValue("PurchaseLevelTip", Progress, finalLevel);

            SetTextUpgrade(finalLevel);

            // 滑动重回起点，确保顺序信息
            scroll.horizontalNormalizedPosition = 0;

            // Each list has its own counter so it can reuse its own items by index. A level goes
            // into the ad list when its ResType is 2 and into the regular list otherwise.
            int rewardCount = 0;
            int adRewardCount = 0;
            for (int i = 0; i < Progress; ++i)
            {
                // The previewed levels run from _curLevel + 1 up to _curLevel + Progress, the same
                // range that SetTextUpgrade counts.
                int lv = _curLevel + i + 1;

                AnniversaryManualRewardItemData rwdData = CfgDataCollection.GetAnniversaryManualCfgData().GetRewardData(lv);

                bool isAd = rwdData.ResType == 2;

                AnniversaryManualUpgradeRewardItem item = isAd
                    ? UIBinding.UIBindingHelper.GetItem<AnniversaryManualUpgradeRewardItem>(adRewardCount++, AdRewardList)
                    : UIBinding.UIBindingHelper.GetItem<AnniversaryManualUpgradeRewardItem>(rewardCount++, RewardList);

                item.RwdAmount = $"x{rwdData.Res.amount}";
                item.Advanced = isAd;
                // Ad-type rewards show as locked until the event profile is Advanced.
                item.Locked = !ProfileMgr.AnniversaryEventProfile.Advanced && item.Advanced;
                item.Res = rwdData.Res;
                // RwdType is 1 when k1 is "FJ", 2 when it is "BQ" and 0 otherwise. Type 1 rows get
                // their icon in RawIconRwd, and every other type gets it in IconRwd.
                item.RwdType = rwdData.Res.k1 == "FJ" ? 1 : rwdData.Res.k1 == "BQ" ? 2 : 0;
                if (item.RwdType == 1)
                {
                    item.RawIconRwd = UIDataUtils.GetRewardIcon(rwdData.Res, false);
                }
                else
                {
                    item.IconRwd = UIDataUtils.GetRewardIcon(rwdData.Res, false);
                }

            }

            // Removes items left over from an earlier, larger selection, so each list holds
            // exactly the rows just counted.
            PageHepler.RemoveMoreoutItem(rewardCount, RewardList);

            PageHepler.RemoveMoreoutItem(adRewardCount, AdRewardList);

            CanLevelDown = Progress > 1;
            CanLevelUp = Progress < MaxProgress;
        }

        /// <summary>
        /// Counts the rewards of the levels being bought. ResType 1 counts as free, and every other
        /// type, including 2, goes into the second count. When the profile is Advanced the text
        /// shows both counts; otherwise it shows only the free count.
        /// </summary>
        private void SetTextUpgrade(int finalLevel)
        {
            int freeCount = 0;
            int loadCount = 0;

            for (int i = _curLevel + 1; i <= finalLevel; ++i)
            {
                int rtype = CfgDataCollection.GetAnniversaryManualCfgData().GetRewardData(i).ResType;

                if (rtype == 1)
                {
                    ++freeCount;
                }
                else
                {
                    ++loadCount;
                }
            }

            TextUpgrade = ProfileMgr.AnniversaryEventProfile.Advanced ?
                LanguageManager.GetValue("UpgradeGetBundleRewardTip", finalLevel, freeCount, loadCount) :
                LanguageManager.GetValue("UpgradeGetFreeRewardTip", finalLevel, freeCount);
        }
    }

    /// <summary>
    /// Binding context for one reward row. Res is kept so that a tap can show the bubble for that
    /// reward.
    /// </summary>
    public class AnniversaryManualUpgradeRewardItem : UIBinding.ItemContext
    {
        public RewardContentItem Res;

        private readonly UIBinding.Property<string> _iconRwdProperty = new();

        private readonly UIBinding.Property<string> _rwdAmountProperty = new();

        private readonly UIBinding.Property<bool> _advancedProperty = new();

        private readonly UIBinding.Property<bool> _lockedProperty = new();

        private readonly UIBinding.Property<int> _rwdTypeProperty = new();

        private readonly UIBinding.Property<string> _rawIconRwdProperty = new();

        public string IconRwd
        {
            get => _iconRwdProperty.GetValue();
            set => _iconRwdProperty.SetValue(value, false);
        }

        public string RwdAmount
        {
            get => _rwdAmountProperty.GetValue();
            set => _rwdAmountProperty.SetValue(value, false);
        }

        public bool Advanced
        {
            get => _advancedProperty.GetValue();
            set => _advancedProperty.SetValue(value, false);
        }

        public bool Locked
        {
            get => _lockedProperty.GetValue();
            set => _lockedProperty.SetValue(value, false);
        }

        public int RwdType
        {
            get => _rwdTypeProperty.GetValue();
            set => _rwdTypeProperty.SetValue(value, false);
        }

        public string RawIconRwd
        {
            get => _rawIconRwdProperty.GetValue();
            set => _rawIconRwdProperty.SetValue(value, false);
        }

        /// <summary>
        /// Shows the reward bubble for Res, pointing down, with zero offsets.
        /// </summary>
        private void OnClickRwd()
        {
            MonoSingletonAC<ActivityManager>.Inst.ShowOARewardBubble(Res, BubbleDirection.Down, 0, 0);
        }
    }
}
