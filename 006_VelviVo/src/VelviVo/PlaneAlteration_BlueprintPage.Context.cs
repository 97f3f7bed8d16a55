/*
 * BlueprintItem holds the bindable display state for one plane entry on a blueprint page, and
 * SetUp fills it from profile and config lookups. SetUp branches on the template: AcePlane shows
 * either task stars or a win-count progress bar, while other templates show blueprint progress
 * toward the next upgrade, tinted by whether the plane is usable and has enough blueprints. The
 * non-ace path ends in SetExchangeState, which reads static exchange settings from
 * Alteration_BlueprintPage, so those must be set before SetUp runs. OnTapTheme uses PlaneCode, so
 * it depends on SetUp having been called first.
 */
using UnityEngine;
using UnityEngine.UI;
using UIBinding;
using Dravinix;

namespace VelviVo
{
    public class BlueprintItem : ItemContext
    {
    
        [Property] public bool Active { get; set; }
        
        [Property] public string PlaneSprite { get; set; }

        [Property] public string PlaneName { get; set; }

        [Property] public string FillIcon { get; set; }

        [Property] public float ProgressSlider { get; set; }

        [Property] public string ProgressDesc { get; set; }

        [Property] public string HandleIcon { get; set; }

        [Property] public bool HandleActive { get; set; }

        [Property] public string LevelSprite { get; set; }

        [Property] public string PlaneLevelHint { get; set; }

        [Property] public Color CategoryColor { get; set; }

        [Property] public string CategorySprite { get; set; }

        [Property] public bool IsBpEnough { get; set; }

        [Property] public bool CanUpgrade { get; set; }
        
        [Property] public Color ProgressColor { get; set; }

        [Property] public bool IsOwned { get; set; }
        
        [Property] public bool IsSelled { get; set; }
        
        [Property] public bool IsThemePlane { get; set; }
        
        [Property] public bool CanExchange { get; set; }
        
        [Property] public bool IsForSelect { get; set; }
        
        /// <summary>
        /// IsLevelMax has no [Property] and is assigned only in SetExchangeState, so it is
        /// refreshed only on the non-AcePlane path.
        /// </summary>
        public bool IsLevelMax { get; set; }
        
        /// <summary>
        /// Stores the BlueprintTemplate enum cast to int.
        /// </summary>
        [Property] public int Template { get; set; }
        
        // ACE飞机
        [Property] public bool ShowStar { get; set; }
        
        [Property] public bool ShowStar1 { get; set; }
        
        [Property] public bool ShowStar2 { get; set; }
        
        [Property] public bool ShowStar3 { get; set; }
        
        [Property] public int AcePlaneTaskState { get; set; }
        
        [Property] public Vector3 IconStateScale { get; set; }
        
        [Property] public bool ShowProgressEffect { get; set; }
        
        public string PlaneCode { get; set; }

        public PlaneCategory PlaneCategory { get; set; }
        
        public string BindPlaneCode => PlaneCode;
        
        /// <summary>
        /// Reads every value up front, then assigns the display properties. PlaneCode is set early
        /// because later steps such as the ace reward check and SetExchangeState read the property
        /// rather than the parameter.
        /// </summary>
        public void SetUp(string planeCode, bool isOwned, BlueprintTemplate template = BlueprintTemplate.Blueprint)
        {
            var curLevel = ProfileMgr.PlaneLevelProfile.GetPlaneLevel(planeCode);
            var nextLevel = ProfileMgr.PlaneLevelProfile.GetDisplayPlaneLevel(planeCode);
            var category = CfgDataCollection.GetPlaneEtcInfoCfgData().GetPlaneCategory(planeCode);
            var ownBpCount = ProfileMgr.BlueprintProfile.GetOwnBlueprint(planeCode);

            PlaneCode = planeCode;
            IsThemePlane = CfgDataCollection.GetSeasonManualCfgData().IsSeasonThemePlane(planeCode);
            IsOwned = isOwned;
            Active = true;
            PlaneName = LocalizeUtils.GetPlaneShortName(planeCode);
            // A plane counts as sold here only while it is not owned.
            IsSelled = ProfileMgr.GameEtcProfile.IsSelledPlane(planeCode) && !isOwned;
            PlaneCategory = category;
            Template = (int)template;
            CategorySprite = UIDataUtils.GetBlueprintCategoryIcon(category);
            PlaneSprite = UIDataUtils.GetBlueprintPlaneTexturePath(planeCode);            
            // When the plane is not at full level, the hint shows the display level from
            // GetDisplayPlaneLevel, not curLevel.
            PlaneLevelHint = ProfileMgr.PlaneLevelProfile.IsLevelFull(planeCode) ? LanguageManager.GetValue("MaxLevel") :
                LanguageManager.GetValue("Lev", nextLevel);
            // Theme planes always use green, overriding the category color.
            CategoryColor = IsThemePlane ? Color.green : UIDataUtils.GetBlueprintCategoryIconColor(category);
            LevelSprite = UIDataUtils.GetBlueprintLevelBgSprite(category);

            if (template == BlueprintTemplate.AcePlane)
            {
                HandleActive = false;
                var count = ProfileMgr.BattleRecordProfile.GetPvpPlaneWinCnt(planeCode);
                // PvP wins are capped at 5, so 7 wins shows as 5/5 with a full bar.
                if (count > 5) count = 5;
                
                // AcePlane 任务状态显示
                var state = ProfileMgr.AcePlaneProfile.GetState(planeCode);
                var isReceived = ProfileMgr.AcePlaneProfile.IsReceiveOpenReward(PlaneCode);
                // ShowStar and ShowProgressEffect never both hold; with state None both are false,
                // and the win-count bar is shown instead.
                ShowStar = state != AcePlaneState.None && isReceived;
                ShowProgressEffect = state != AcePlaneState.None && !isReceived;
                if (ShowStar)
                {
                    // Each of the three task slots lights its star when its received value is
                    // positive.
                    var taskRcv0 = ProfileMgr.AcePlaneProfile.GetTaskRcv(planeCode, 0);
                    var taskRcv1 = ProfileMgr.AcePlaneProfile.GetTaskRcv(planeCode, 1);
                    var taskRcv2 = ProfileMgr.AcePlaneProfile.GetTaskRcv(planeCode, 2);
                    ShowStar1 = taskRcv0 > 0;
                    ShowStar2 = taskRcv1 > 0;
                    ShowStar3 = taskRcv2 > 0;
                }
                // 进度条显示
                else
                {
                    FillIcon = "Progress_Bar_Green";
                    // For example, 3 wins gives 3 / 5f = 0.6 and the text "3/5".
                    ProgressSlider = count / 5f;
                    ProgressColor = Color.white;
                    ProgressDesc = $"{count}/{5}";
                }
                AcePlaneTaskState = (int)state;
                IconStateScale = Vector3.one;
            }
            else
            {
                ShowStar = false;
                ShowProgressEffect = false;
                int upgradeBp;
                if (ProfileMgr.PlaneLevelProfile.IsLevelFull(planeCode))
                {
                    // At full level the denominator is the category's max blueprint count for the
                    // current level, and the slider is clamped. For example, 30 owned against 20
                    // gives a full bar, while the text still reads "30/20".
                    upgradeBp = CfgDataCollection.GetPlaneUpgradeCfgData()
                        .GetMaxBlueprint(CfgDataCollection.GetPlaneEtcInfoCfgData().GetPlaneCategory(planeCode), curLevel);
                    HandleActive = false;
                    ProgressSlider = Mathf.Clamp(ownBpCount / (float)upgradeBp, 0f, 1f);
                    // Forcing IsBpEnough false at full level keeps CanUpgrade false and gives gray
                    // or blue styling.
                    IsBpEnough = false;
                }
                else
                {
                    upgradeBp = CfgDataCollection.GetPlaneUpgradeCfgData().GetUpgradeBlueprint(planeCode, curLevel);
                    HandleActive = true;
                    // The slider comes from the profile's own progress value, while IsBpEnough
                    // compares the raw counts.
                    ProgressSlider = ProfileMgr.PlaneLevelProfile.GetUpgradeBlueprintProgress(planeCode);
                    IsBpEnough = ownBpCount >= upgradeBp;
                }
            
                // Upgrade styling applies when the plane is owned, is a theme plane or has a
                // usable egg plane. Otherwise it is grayed out and CanUpgrade is false.
                if (isOwned || IsThemePlane || ProfileMgr.EggPlaneProfile.HasUsableEggPlane(planeCode))
                {
                    FillIcon = IsBpEnough ? "Progress_Bar_Green" : "Progress_Bar_Blue";
                    HandleIcon = IsBpEnough ? "Arrow_Up_Green" : "Arrow_Up_Blue";
                    var html = IsBpEnough ? "#ffffffff" : "#8cd2e0ff";
                    CanUpgrade = IsBpEnough;
                    // The HTML strings are fixed. Black is only the fallback if parsing fails.
                    ProgressColor = ColorUtility.TryParseHtmlString(html, out var parsedColor) ? parsedColor : Color.black;
                }
                else
                {
                    CanUpgrade = false;
                    FillIcon = "Progress_Bar_Gray";
                    HandleIcon = "Arrow_Up_Gray";
                    var html = "#b0b0b0ff";
                    ProgressColor = ColorUtility.TryParseHtmlString(html, out var parsedColor) ? parsedColor : Color.black;
                }
                // The text always shows the raw owned and required counts, whichever slider
                // formula was used.
                ProgressDesc = $"{ownBpCount}/{upgradeBp}";
                SetExchangeState();
            }
        }

        public void OnTapTheme()
        {
            PageHepler.ShowThemePlaneBubble(PlaneCode);
        }
    
        private void SetExchangeState()
        {
            IsForSelect = Alteration_BlueprintPage.IsForExchanging;
            IsLevelMax = ProfileMgr.PlaneLevelProfile.IsLevelFull(PlaneCode);
            // Exchange is offered only in selection mode, for planes below max level that lack
            // enough blueprints. Their category must match the target, or the target must be
            // Unknown, which accepts any category.
            CanExchange = IsForSelect &&
                          !IsBpEnough &&
                          (PlaneCategory == Alteration_BlueprintPage.ExchangeTargetPlaneCategory ||
                           Alteration_BlueprintPage.ExchangeTargetPlaneCategory == PlaneCategory.Unknown) &&
                          !IsLevelMax;
        }
    }
}
