/*
 * Shows the rewards of a chest or reward grant one at a time in a popup, then hands off to a
 * summary page or a completion callback. OnBringIn takes the reward list, extra rewards, chest
 * flag and callback from Param, filters the list into the shared display list, resets the index
 * and shows the first item. Each tap advances the index through ShowReward. RefreshContent picks
 * the item at the index, dispatches on its k1 category to a Display method that fills the bound
 * properties the view reads, then plays the entry animation. The lists and index are static, so
 * every instance shares them until OnDismiss clears the lists.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UIBinding;
using DG.Tweening;

namespace VelviVo
{
    /// <summary>
    /// Each public property below wraps a UIBinding property object, and the Display methods write
    /// them per item; a few of them, such as HasTransform, IsOwned, IsBpEnough and Name, are read
    /// back later in the same method after being set.
    /// </summary>
    public class PopPage_ChestInclude : AbstractPage
    {
        /// <summary>
        /// Main reward image path; DisplayPlane clears it because planes are drawn through FJIcon
        /// and rawImg instead.
        /// </summary>
        private readonly Property<string> _privateIconProperty = new();

        public string Icon
        {
            get => _privateIconProperty.GetValue();
            set => _privateIconProperty.SetValue(value);
        }

        /// <summary>
        /// Set in RefreshContent to "x" plus the item amount, e.g. amount 3 gives "x3", and left
        /// empty for FJ items.
        /// </summary>
        private readonly Property<string> _privateNumProperty = new();

        public string Num
        {
            get => _privateNumProperty.GetValue();
            set => _privateNumProperty.SetValue(value);
        }

        private readonly BoolProperty _privateIsBlueprintProperty = new();

        public bool IsBlueprint
        {
            get => _privateIsBlueprintProperty.GetValue();
            set => _privateIsBlueprintProperty.SetValue(value);
        }

        /// <summary>
        /// Only DisplayCommonReward sets this true, and only for k2 other than "exp", so the cost
        /// icon and holding appear for ordinary resources.
        /// </summary>
        private readonly BoolProperty _privateIsCostProperty = new();

        public bool IsCost
        {
            get => _privateIsCostProperty.GetValue();
            set => _privateIsCostProperty.SetValue(value);
        }

        /// <summary>
        /// True when allRewardItems holds exchange-tagged entries with the same k2 as the shown
        /// item; it gates the Transform* properties.
        /// </summary>
        private readonly BoolProperty _privateHasTransformProperty = new();

        public bool HasTransform
        {
            get => _privateHasTransformProperty.GetValue();
            set => _privateHasTransformProperty.SetValue(value);
        }

        private readonly ColorProperty _privateNameColorProperty = new();

        public Color NameColor
        {
            get => _privateNameColorProperty.GetValue();
            set => _privateNameColorProperty.SetValue(value);
        }

        private readonly ColorProperty _privateTransformColorProperty = new();

        public Color TransformColor
        {
            get => _privateTransformColorProperty.GetValue();
            set => _privateTransformColorProperty.SetValue(value);
        }

        private readonly Property<string> _privateNameProperty = new();

        public string Name
        {
            get => _privateNameProperty.GetValue();
            set => _privateNameProperty.SetValue(value);
        }

        private readonly Property<string> _privateMyLabelProperty = new();

        public string MyLabel
        {
            get => _privateMyLabelProperty.GetValue();
            set => _privateMyLabelProperty.SetValue(value);
        }

        private readonly Property<string> _privateCostIconProperty = new();

        public string CostIcon
        {
            get => _privateCostIconProperty.GetValue();
            set => _privateCostIconProperty.SetValue(value);
        }

        /// <summary>
        /// Holds the player's current amount of the resource from ResHelper, not the amount granted
        /// by the reward.
        /// </summary>
        private readonly IntProperty _privateCostValueProperty = new();

        public int CostValue
        {
            get => _privateCostValueProperty.GetValue();
            set => _privateCostValueProperty.SetValue(value);
        }

        /// <summary>
        /// Count of items still to show after the current one, set in RefreshContent.
        /// </summary>
        private readonly IntProperty _privateRemainingNumProperty = new();

        public int RemainingNum
        {
            get => _privateRemainingNumProperty.GetValue();
            set => _privateRemainingNumProperty.SetValue(value);
        }

        private readonly Property<string> _privateBpNameProperty = new();

        public string BpName
        {
            get => _privateBpNameProperty.GetValue();
            set => _privateBpNameProperty.SetValue(value);
        }

        private readonly Property<string> _privateCategorySpriteProperty = new();

        public string CategorySprite
        {
            get => _privateCategorySpriteProperty.GetValue();
            set => _privateCategorySpriteProperty.SetValue(value);
        }

        private readonly Property<string> _privatePlaneLevelProperty = new();

        public string PlaneLevel
        {
            get => _privatePlaneLevelProperty.GetValue();
            set => _privatePlaneLevelProperty.SetValue(value);
        }

        /// <summary>
        /// Kept within 0 to 1, either by clamping a ratio or by taking the profile's upgrade
        /// progress.
        /// </summary>
        private readonly FloatProperty _privateProgressSliderProperty = new();

        public float ProgressSlider
        {
            get => _privateProgressSliderProperty.GetValue();
            set => _privateProgressSliderProperty.SetValue(value);
        }

        private readonly Property<string> _privateFillIconProperty = new();

        public string FillIcon
        {
            get => _privateFillIconProperty.GetValue();
            set => _privateFillIconProperty.SetValue(value);
        }

        private readonly Property<string> _privateUpgradeBlueprintProgressHintProperty = new();

        public string UpgradeBlueprintProgressHint
        {
            get => _privateUpgradeBlueprintProgressHintProperty.GetValue();
            set => _privateUpgradeBlueprintProgressHintProperty.SetValue(value);
        }

        private readonly Property<string> _privateHandleIconProperty = new();

        public string HandleIcon
        {
            get => _privateHandleIconProperty.GetValue();
            set => _privateHandleIconProperty.SetValue(value);
        }

        /// <summary>
        /// Hidden when the plane is at full level, shown otherwise.
        /// </summary>
        private readonly BoolProperty _privateHandleActiveProperty = new();

        public bool HandleActive
        {
            get => _privateHandleActiveProperty.GetValue();
            set => _privateHandleActiveProperty.SetValue(value);
        }

        private readonly BoolProperty _privateIsOwnedProperty = new();

        public bool IsOwned
        {
            get => _privateIsOwnedProperty.GetValue();
            set => _privateIsOwnedProperty.SetValue(value);
        }

        /// <summary>
        /// True only when the plane is not at full level and owned blueprints meet the upgrade
        /// requirement.
        /// </summary>
        private readonly BoolProperty _privateIsBpEnoughProperty = new();

        public bool IsBpEnough
        {
            get => _privateIsBpEnoughProperty.GetValue();
            set => _privateIsBpEnoughProperty.SetValue(value);
        }

        private readonly Property<string> _privateBpTipsProperty = new();

        public string BpTips
        {
            get => _privateBpTipsProperty.GetValue();
            set => _privateBpTipsProperty.SetValue(value);
        }

        private readonly Property<string> _privateTransformTipProperty = new();

        public string TransformTip
        {
            get => _privateTransformTipProperty.GetValue();
            set => _privateTransformTipProperty.SetValue(value);
        }

        private readonly BoolProperty _privateIsFJProperty = new();

        public bool IsFJ
        {
            get => _privateIsFJProperty.GetValue();
            set => _privateIsFJProperty.SetValue(value);
        }

        private readonly BoolProperty _privateIsBpPropProperty = new();

        public bool IsBpProp
        {
            get => _privateIsBpPropProperty.GetValue();
            set => _privateIsBpPropProperty.SetValue(value);
        }

        private readonly Property<string> _privateFJIconProperty = new();

        public string FJIcon
        {
            get => _privateFJIconProperty.GetValue();
            set => _privateFJIconProperty.SetValue(value);
        }

        private readonly Property<string> _privateStockTipProperty = new();

        public string StockTip
        {
            get => _privateStockTipProperty.GetValue();
            set => _privateStockTipProperty.SetValue(value);
        }

        private readonly Property<string> _privateSubTitleProperty = new();

        public string SubTitle
        {
            get => _privateSubTitleProperty.GetValue();
            set => _privateSubTitleProperty.SetValue(value);
        }

        private readonly ColorProperty _privateSubTitleColorProperty = new();

        public Color SubTitleColor
        {
            get => _privateSubTitleColorProperty.GetValue();
            set => _privateSubTitleColorProperty.SetValue(value);
        }

        private readonly Property<string> _privateTransformIconProperty = new();
        public string TransformIcon
        {
            get => _privateTransformIconProperty.GetValue();
            set => _privateTransformIconProperty.SetValue(value);
        }

        /// <summary>
        /// Shows the player's current holding of the exchange resource, not the amount gained by
        /// the exchange.
        /// </summary>
        private readonly IntProperty _privateTransformValueProperty = new();
        public int TransformValue
        {
            get => _privateTransformValueProperty.GetValue();
            set => _privateTransformValueProperty.SetValue(value);
        }

        /// <summary>
        /// Cleared at the start of each RefreshContent; only DisplayBpProp sets a name, so other
        /// item kinds show no particle.
        /// </summary>
        private readonly Property<string> _privateParticleNameProperty = new();
        public string ParticleName
        {
            get => _privateParticleNameProperty.GetValue();
            set => _privateParticleNameProperty.SetValue(value);
        }
        

        /// <summary>
        /// Recomputed by each OnBringIn that carries rewardContent; true means a summary page
        /// follows the last item instead of the callback being run here.
        /// </summary>
        private bool displayBalance = true;

        private readonly BoolProperty _privateShowSkipProperty = new();
        public bool ShowSkip
        {
            get => _privateShowSkipProperty.GetValue();
            set => _privateShowSkipProperty.SetValue(value);
        }
        

        /// <summary>
        /// Start and end anchored positions plus duration for the jump tween in Animation.
        /// </summary>
        [Header("位置动画参数")]
        [SerializeField]
        public DG.Tweening.Vector2DOTweenData position = new DG.Tweening.Vector2DOTweenData();

        /// <summary>
        /// Height of the single jump passed to DOJumpAnchorPos.
        /// </summary>
        [Header("跳跃高度")]
        public float jumpPower = 100;
        

        /// <summary>
        /// Start alpha is written into a copy of img.color, and the fade runs to EndValue over
        /// Duration.
        /// </summary>
        [Header("Alpha参数")]
        [SerializeField]
        public DG.Tweening.FloatDoTweenData alpha = new DG.Tweening.FloatDoTweenData();
        

        /// <summary>
        /// Scale tween runs from StartValue to EndValue regardless of the graphic's current scale.
        /// </summary>
        [Header("Scale参数")]
        [SerializeField]
        public DG.Tweening.Vector3DOTweenData scale = new DG.Tweening.Vector3DOTweenData();

        

        /// <summary>
        /// For non-chest openings, only untagged items whose k1 is in this list are shown one by
        /// one; chest openings skip this check.
        /// </summary>
        private readonly List<string> rewardCategoryFilter = new List<string>() { "R", "LT", "LJ", "MK", "FJ", "E" };

        /// <summary>
        /// Index into displayRewardItems; static, so it persists across page instances and is reset
        /// only when OnBringIn receives rewardContent.
        /// </summary>
        private static int curDisplayItemIdx;
        /// <summary>
        /// Holds the same list object taken from Param, including exchange-tagged entries;
        /// duplicate counts are read from it and it is what the summary page receives.
        /// </summary>
        private static List<Dravinix.RewardContentItem> allRewardItems = new List<Dravinix.RewardContentItem>();
        /// <summary>
        /// Read with TryGet and checked for null before being appended to allRewardItems.
        /// </summary>
        private static List<Dravinix.RewardContentItem> extraRewards = new List<Dravinix.RewardContentItem>();

        /// <summary>
        /// Filtered subset of allRewardItems rebuilt by ProcessRewards; cleared first so entries
        /// from a previous opening do not remain.
        /// </summary>
        private static List<Dravinix.RewardContentItem> displayRewardItems = new List<Dravinix.RewardContentItem>();

        /// <summary>
        /// Advances to the next item or ends the sequence. With 3 display items and index 2, the
        /// increment gives 3, which is out of range, so the else branch runs.
        /// </summary>
        private void ShowReward()
        {
            curDisplayItemIdx++;
            if (curDisplayItemIdx < displayRewardItems.Count)
            {
                OpenChest();
            }
            else
            {
                // With a summary page the callback is passed on instead of being run, so exactly
                // one of the two paths owns lastHandle.
                if (displayBalance)
                {
                    if (extraRewards != null)
                    {
                        // Extras are appended only to the list sent to the summary page; they were
                        // never in displayRewardItems, so they are not shown one by one.
                        allRewardItems.AddRange(extraRewards);
                    }
                    PageMgr.ShowTipPage("PopPage_ChestBalance", PageParam.Hash("rewardContent", allRewardItems, "handle", lastHandle, "isChest", isChest));
                    OnTapClose();
                }
                else
                {
                    // The page is closed before the callback runs, and lastHandle is nulled
                    // afterwards so a repeated tap cannot run it twice.
                    OnTapClose();
                    if (lastHandle != null)
                    {
                        lastHandle();
                        lastHandle = null;
                    }
                }
            }
        }

        public void RefreshContent()
        {
            // Guards against an index outside the list, e.g. after OnDismiss emptied it or when
            // OnBringIn ran without rewardContent on an empty list.
            if(curDisplayItemIdx >= displayRewardItems.Count || curDisplayItemIdx < 0)
            {
                return;
            }

            Dravinix.RewardContentItem item = displayRewardItems[curDisplayItemIdx];

            // With 5 display items at index 0 this gives 4, and at the last index it gives 0.
            RemainingNum = displayRewardItems.Count - curDisplayItemIdx - 1;
            
            ParticleName = string.Empty;
            
            // Each Display method resets the type flags (IsCost, IsBpProp, IsBlueprint, IsFJ,
            // IsEquip) so values from the previous item do not stay visible; an added category
            // needs to do the same.
            switch (item.k1)
            {
                case "R":
                    // Resources of k1 "R" that are blueprint props get the stock progress layout;
                    // every other "R" falls to the common layout.
                    if (Dravinix.ResId.IsBlueprintProp(item.k2))
                    {
                        DisplayBpProp(item);
                    }
                    else
                    {
                        DisplayCommonReward(item);
                    }
                    break;
                case "FJ":
                    DisplayPlane(item);
                    break;
                case "LT":
                    DisplayBlueprint(item);
                    break;
                case "E":
                    DisplayEquipment(item);
                    break;
                default:
                    DisplayCommonReward(item);
                    break;
            }

            Num = item.k1 == "FJ" ? string.Empty : ("x" + item.amount);

            // Runs after every property is set, so the animated graphic already shows the new
            // item.
            Animation();

        }

        /// <summary>
        /// Ordinary resources; the label shows the player's current holding of that resource next
        /// to its name.
        /// </summary>
        private void DisplayCommonReward(Dravinix.RewardContentItem item)
        {
            IsCost = item.k2 != "exp";
            IsBpProp = false;
            IsBlueprint = false;
            IsFJ = false;
            IsEquip = false;
            FJIcon = string.Empty;
            Name = Dravinix.LocalizeUtils.GetRewardResName(item);
            CostIcon = Dravinix.UIDataUtils.GetRewardIcon(item);
            CostValue = Dravinix.ResHelper.GetResAmount(item.k2);
            SubTitle = string.Empty;
            HasTransform = false;
            MyLabel = LanguageManager.GetValue("YourGear", Name);
            StockTip = string.Empty;
            Icon = Dravinix.UIDataUtils.GetRewardIcon(item, true);
            
            // gold is shown yellow and diamond magenta; any other k2 gets white.
            if(item.k2 == "gold")
            {
                NameColor = Color.yellow;
            }
            else if (item.k2 == "diamond")
            {
                NameColor = Color.magenta;
            }
            else
            {
                NameColor = Color.white;
            }
        }

        /// <summary>
        /// Blueprint prop layout: a progress bar of current stock against a level-dependent limit,
        /// an optional class subtitle and an optional gold exchange line.
        /// </summary>
        private void DisplayBpProp(Dravinix.RewardContentItem item)
        {
            IsCost = false;
            IsBpProp = true;
            IsBlueprint = false;
            IsFJ = false;
            IsEquip = false;
            FJIcon = string.Empty;
            Name = Dravinix.LocalizeUtils.GetRewardResName(item);
            CostIcon = Dravinix.UIDataUtils.GetRewardIcon(item);
            int bpPropCount = Dravinix.ResHelper.GetResAmount(item.k2);
            // The limit is looked up per prop for the player's current level, so the same prop can
            // show a different maximum as the player levels up.
            int maxBpPropCount = Dravinix.CfgDataCollection.GetBpPropMiscCfgData().GetLimitAmount(item.k2, Dravinix.Singleton<Dravinix.UserProfile>.Inst.Level);
            UpgradeBlueprintProgressHint = bpPropCount + "/" + maxBpPropCount;
            // For a stock of 7 against a limit of 10 the bar is 0.7; a stock of 12 clamps to 1 and
            // the fill turns green.
            ProgressSlider = Mathf.Clamp01((float)bpPropCount / (float)maxBpPropCount);
            FillIcon = bpPropCount >= maxBpPropCount ? "Progress_Bar_Green" : "Progress_Bar_Blue";
            SubTitle = string.Empty;
            // Counts exchanged duplicates across the whole reward list, not only the displayed
            // items.
            int repeatCount = GetExchangedBlueprintAmount(allRewardItems, item.k2);
            HasTransform = repeatCount > 0;
            if (Dravinix.ResId.IsBlueprintProp(item.k2))
            {
                MyLabel = LanguageManager.GetValue("StockAmount");
                // The full-stock tip appears only when stock is at or over the limit and no
                // exchange line is shown.
                StockTip = bpPropCount >= maxBpPropCount && !HasTransform ? LanguageManager.GetValue("FullStock") : string.Empty;
            }
            Icon = Dravinix.UIDataUtils.GetRewardIcon(item, true);
            ParticleName = Dravinix.UIDataUtils.GetParticleName(item.k2);

            // Only k2 values with these prefixes get a class subtitle; "LTJZ_RY" uses the
            // random-class text instead of a class name.
            if (item.k2.StartsWith("LTZHK_") || item.k2.StartsWith("LTJZ_"))
            {
                var category = Dravinix.ResId.GetRelatedPlaneCategory(item.k2);
                SubTitle = item.k2 == "LTJZ_RY" ? LanguageManager.GetValue("RandomClass") : LanguageManager.GetValue("BlueprintClass", category);
                SubTitleColor = Dravinix.UIDataUtils.GetBlueprintCategoryColor(category, true);
            }

            if (HasTransform)
            {
                TransformIcon = Dravinix.UIDataUtils.GetCostSprite("gold", true);
                TransformColor = Color.yellow;
                TransformValue = Dravinix.ResHelper.GetResAmount("gold");
                // Gold per exchanged prop from config times the duplicate count, e.g. 3 duplicates
                // at 10 gold each gives a tip of 50.
                int goldAmount = Dravinix.CfgDataCollection.GetBpPropMiscCfgData().GetExchangeGoldAmount(item.k2);
                int totalAmount = repeatCount * goldAmount;
                TransformTip = LanguageManager.GetValue("ExtraBlueprintCardExchangeTip", totalAmount, Name);
                // The analytics event fires every time this item is displayed.
                GA.GameAnalysis.Reward_BlueprintExchangeToGold(totalAmount, item);
            }
        }

        /// <summary>
        /// Plane layout: the plane is shown through FJIcon on rawImg, and Num stays empty for this
        /// category.
        /// </summary>
        private void DisplayPlane(Dravinix.RewardContentItem item)
        {
            IsCost = false;
            IsBpProp = false;
            IsEquip = false;
            IsBlueprint = false;
            IsFJ = true;
            Icon = string.Empty;
            NameColor = Color.white;

            string id = item.k2;

            Name = Dravinix.LocalizeUtils.GetPlaneName(id);
            FJIcon = Dravinix.UIDataUtils.GetPlaneTexturePath(id);

            // Exchange entries for planes are matched by plane id, the same k2 used for the name
            // and texture.
            int repeatCount = GetExchangedBlueprintAmount(allRewardItems, id);
            HasTransform = repeatCount > 0;

            if(HasTransform)
            {
                TransformColor = Color.yellow;
                // The exchange currency comes from the plane's configured ReCost rather than being
                // fixed to gold.
                Dravinix.ResCost cost = Dravinix.CfgDataCollection.GetPlaneEtcInfoCfgData().GetPlaneEtcInfo(id).ReCost;
                TransformIcon = Dravinix.UIDataUtils.GetCostSprite(cost.CostType, true);
                TransformValue = Dravinix.ResHelper.GetResAmount(cost.CostType);
                string costTypeName = Dravinix.LocalizeUtils.GetCostTypeName(cost.CostType);
                // The tip quotes the configured cost value and the cost type's name; unlike the
                // blueprint paths it is not multiplied by repeatCount.
                TransformTip = LanguageManager.GetValue("OwnPlaneReward", cost.CostValue, costTypeName);
            }

        }

        /// <summary>
        /// Blueprint layout for a plane: current level, upgrade progress, ownership state and an
        /// optional gold exchange line.
        /// </summary>
        private void DisplayBlueprint(Dravinix.RewardContentItem item)
        {
            IsCost = false;
            IsBpProp = false;
            IsEquip = false;
            IsBlueprint = true;
            IsFJ = false;
            FJIcon = string.Empty;

            string id = item.k2;
            int planeLevel = Dravinix.ProfileMgr.PlaneLevelProfile.GetPlaneLevel(id);
            
            IsOwned = Dravinix.ProfileMgr.PlaneProfile.IsPlaneOwned(id);
            
            Name = Dravinix.LocalizeUtils.GetPlaneName(id);
            Dravinix.PlaneCategory category = Dravinix.CfgDataCollection.GetPlaneEtcInfoCfgData().GetPlaneCategory(id);
            NameColor = Dravinix.UIDataUtils.GetPlaneClassTextColor(category);
            
            int ownBlueprint = Dravinix.ProfileMgr.BlueprintProfile.GetOwnBlueprint(id);
            int maxBlueprint = 0;
            // At full level the bar compares owned blueprints with the category maximum for that
            // level, the upgrade arrow is hidden and the level text shows the max-level label.
            if (Dravinix.ProfileMgr.PlaneLevelProfile.IsLevelFull(id))
            {
                maxBlueprint = Dravinix.CfgDataCollection.GetPlaneUpgradeCfgData().GetMaxBlueprint(Dravinix.CfgDataCollection.GetPlaneEtcInfoCfgData().GetPlaneCategory(id), planeLevel);
                HandleActive = false;
                ProgressSlider = Mathf.Clamp(ownBlueprint / (float)maxBlueprint, 0, 1);
                PlaneLevel = LanguageManager.GetValue("MaxLevel");
                IsBpEnough = false;
            }
            else
            {
                // Below full level the maximum is the blueprint cost of the next upgrade, and the
                // bar uses the profile's own progress value rather than the ratio.
                maxBlueprint = Dravinix.CfgDataCollection.GetPlaneUpgradeCfgData().GetUpgradeBlueprint(id, planeLevel);
                HandleActive = true;
                ProgressSlider = Dravinix.ProfileMgr.PlaneLevelProfile.GetUpgradeBlueprintProgress(id);
                PlaneLevel = LanguageManager.GetValue("Lev", planeLevel);
                IsBpEnough = ownBlueprint >= maxBlueprint;
            }
            
            int repeatCount = GetExchangedBlueprintAmount(allRewardItems, id);
            HasTransform = repeatCount > 0;

            if (HasTransform)
            {
                TransformColor = Color.yellow;
                TransformIcon = Dravinix.UIDataUtils.GetCostSprite("gold", true);
                TransformValue = Dravinix.ResHelper.GetResAmount("gold");
                // Gold per duplicate depends on the plane category, e.g. 2 duplicates at 20 gold
                // each gives 40.
                int goldAmount = Dravinix.CfgDataCollection.GetPlaneUpgradeCfgData().GetExchageGold(category);
                int totalAmount = repeatCount * goldAmount;
                TransformTip = LanguageManager.GetValue("ExtraBpReward", totalAmount, LanguageManager.GetValue("Gold"));
                GA.GameAnalysis.Reward_BlueprintExchangeToGold(totalAmount, item);
            }

            // Unowned planes always get gray bar and arrow art, whatever the blueprint count.
            if (IsOwned)
            {
                FillIcon = IsBpEnough ? "Progress_Bar_Green" : "Progress_Bar_Blue";
                HandleIcon = IsBpEnough ? "Arrow_Up_Green" : "Arrow_Up_Blue";
            }
            else
            {
                FillIcon = "Progress_Bar_Gray";
                HandleIcon = "Arrow_Up_Gray";
            }

            // Owned planes show the can-upgrade tip only when blueprints suffice; unowned planes
            // always show the not-owned tip.
            if (IsOwned)
            {
                if (IsBpEnough)
                {
                    BpTips = LanguageManager.GetValue("CanUpgrade");
                }
                else
                {
                    BpTips = string.Empty;
                }
            }
            else
            {
                BpTips = LanguageManager.GetValue("NotOwnPlane");
            }

            // Shows owned over required, e.g. 30 owned against 50 needed gives "30/50".
            UpgradeBlueprintProgressHint = string.Format("{0}", ownBlueprint + "/" + maxBlueprint);
            CategorySprite = Dravinix.UIDataUtils.GetBlueprintCategoryIcon(category);
            Icon = Dravinix.UIDataUtils.GetRewardIcon(item);
            BpName = Dravinix.LocalizeUtils.GetBpTypeName(category);
        }

        /// <summary>
        /// Equipment layout: the k2 string is parsed into code, level, index and effect index,
        /// which select the effect text and its value.
        /// </summary>
        private void DisplayEquipment(Dravinix.RewardContentItem item)
        {
            IsBpProp = false;
            IsBlueprint = false;
            IsFJ = false;
            NameColor = Color.white;
            HasTransform = false;
            TransformColor = Color.white;
            IsCost = false;
            Icon = Dravinix.UIDataUtils.GetRewardIcon(item);
            FJIcon = string.Empty;
            IsEquip = true;

            Dravinix.EquipmentRecordIndexDetail equipment = Dravinix.EquipmentRecordIndexDetail.DissectToDetail(item.k2);
            Name = Dravinix.LocalizeUtils.GetEquipmentName(equipment, true, false);

            Dravinix.EquipmentType equipType = Dravinix.EquipmentUtils.GetEquipmentType(equipment.code);
            Dravinix.EquipmentEffect effect = Dravinix.CfgDataCollection.GetEquipmentAttrCfgData().GetEquipmentEffect(equipType, equipment.effectIdx);
            float value = Dravinix.CfgDataCollection.GetEquipmentAttrCfgData().GetEquipmentAttrValue(equipment.code, equipment.level, equipment.idxInLevel, equipment.effectIdx);
            // The attribute value is shown as a percent, e.g. 0.5 becomes " +50%".
            string percent = " +" + (value * 100).ToString() + "%";
            EquipInfo = Dravinix.LocalizeUtils.GetEquipmentEffect(effect) + percent;
        }

        /// <summary>
        /// The button attribute lets the animation be run from the inspector as well as from
        /// RefreshContent.
        /// </summary>
        [InspectorButton(InspectorDiplayMode.ReadOnly, "测试动画")]
        public void Animation()
        {
            // Both images must be assigned, even though only one is animated per item.
            if (img == null || rawImg == null)
            {
                return;
            }
            
            var graphic = img as Graphic;
            // Planes use the raw image because their art is a texture path (FJIcon) rather than a
            // sprite.
            if (IsFJ)
            {
                graphic = rawImg;
            }
            
            // Position is snapped to the start before tweening, and each tween is restarted so a
            // new item replays from the beginning.
            graphic.rectTransform.anchoredPosition = position.StartValue;
            graphic.rectTransform.DOJumpAnchorPos(position.EndValue, jumpPower, 1, position.Duration).Restart();
            
            // The fade start colour is built from img's colour even when rawImg is the graphic
            // being faded.
            Color color = img.color;
            color.a = alpha.StartValue;
            graphic.DOFade(alpha.EndValue, alpha.Duration).ChangeStartValue(color).Restart();

            graphic.rectTransform.DOScale(scale.EndValue, scale.Duration).ChangeStartValue(scale.StartValue).Restart();
            
            Dravinix.UnitsAudioHelper.PlayUIClip("BPout");
        }

        /// <summary>
        /// Entry point for showing the current item; ShowReward and OnBringIn both go through it.
        /// </summary>
        public void OpenChest()
        {
            RefreshContent();
        }
        
        /// <summary>
        /// Set per opening from Param; when true, ProcessRewards keeps every untagged item
        /// regardless of category.
        /// </summary>
        private bool isChest;
        /// <summary>
        /// Completion callback from Param; either run here after the last item or passed to the
        /// summary page.
        /// </summary>
        private System.Action lastHandle;
        /// <summary>
        /// Sprite-based reward image; the plane path animates rawImg instead.
        /// </summary>
        public Image img;
        public RawImage rawImg;

        public void OnTap()
        {
            ShowReward();
        }

        /// <summary>
        /// Moves to the last index so the following increment lands past the end; with 6 items at
        /// index 1 the index becomes 5, then 6, and the ending branch runs.
        /// </summary>
        public void OnTapSkip()
        {
            if (curDisplayItemIdx < displayRewardItems.Count)
            {
                curDisplayItemIdx = displayRewardItems.Count - 1;
            }
            
            OnTap();
        }

        public override void OnCreate()
        {
            // Nothing
        }

        /// <summary>
        /// When Param lacks rewardContent, the static lists and index from before are left as they
        /// are, and OpenChest redisplays the current item or returns if the list is empty.
        /// </summary>
        public override void OnBringIn()
        {
            if (Param.ContainsKey("rewardContent"))
            {
                // The list from Param is used directly, so later AddRange and Clear calls act on
                // the caller's list.
                allRewardItems = (List<Dravinix.RewardContentItem>)Param["rewardContent"];
                extraRewards = Param.TryGet<List<Dravinix.RewardContentItem>>("extraRewards");
                
                // isChest is read from Param before filtering, so the filter sees this opening's
                // value.
                isChest = Param.ContainsKey("isChest") && (bool)Param["isChest"];
                ProcessRewards();

                // Counted on the full list, tagged entries included, before extras are added; with
                // a single reward no summary page appears and the callback runs after the tap.
                displayBalance = allRewardItems.Count > 1; 
                lastHandle = Param.ContainsKey("handle") ? (System.Action)Param["handle"] : null;
                // Reset after filtering so the first displayed item is index 0.
                curDisplayItemIdx = 0;
            }
            OpenChest();
        }

        /// <summary>
        /// Rebuilds the display list from allRewardItems, keeping order; a null source leaves it
        /// empty.
        /// </summary>
        private void ProcessRewards()
        {
            displayRewardItems.Clear();

            if (allRewardItems != null)
            {
                foreach (var item in allRewardItems)
                {
                    // Tagged entries, such as exchange duplicates, are never shown one by one;
                    // they only feed the exchange counts and the summary page.
                    if (string.IsNullOrEmpty(item.extraTag))
                    {
                        if (isChest || rewardCategoryFilter.Contains(item.k1))
                        {
                            displayRewardItems.Add(item);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sums the amounts of entries tagged "ExBp", "ExRes" or "ExFJ" whose k2 equals the given
        /// id; e.g. two "ExBp" entries for the same id with amounts 3 and 2 give 5. Untagged
        /// entries and other ids add nothing, and no match gives 0.
        /// </summary>
        private static int GetExchangedBlueprintAmount(List<Dravinix.RewardContentItem> rewardList, string k2)
        {
            int total = 0;
            for(int i = 0; i < rewardList.Count; ++i)
            {
                var reward = rewardList[i];
                if (reward.extraTag == "ExBp" ||
                    reward.extraTag == "ExRes" ||
                    reward.extraTag == "ExFJ")
                {
                    if (rewardList[i].k2 == k2)
                    {
                        total += rewardList[i].amount;
                    }
                }
            }
            return total;
        }

        /// <summary>
        /// Clears Param and both static lists, so a later opening without rewardContent shows
        /// nothing; the index is not reset here.
        /// </summary>
        public override void OnDismiss(bool destroyed)
        {
            base.OnDismiss(destroyed);
            Param.Clear();
            allRewardItems.Clear();
            displayRewardItems.Clear();
        }

        // Update is called once per frame
        void Update()
        {
            // Nothing
        }

        /// <summary>
        /// True only for equipment items; every Display method sets it so it never carries over.
        /// </summary>
        private readonly Property<bool> _privateIsEquipProperty = new();
        public bool IsEquip
        {
            get => _privateIsEquipProperty.GetValue();
            set => _privateIsEquipProperty.SetValue(value);
        }

        /// <summary>
        /// Effect text plus percent built by DisplayEquipment; other layouts leave it unchanged.
        /// </summary>
        private readonly Property<string> _privateEquipInfoProperty = new();
        public string EquipInfo
        {
            get => _privateEquipInfoProperty.GetValue();
            set => _privateEquipInfoProperty.SetValue(value);
        }
        
        private string wishEquip;
    }
}
