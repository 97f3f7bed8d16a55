/*
 * Popup that confirms spending a blueprint scroll on one plane. OnCreate sets the title once.
 * OnBringIn reads the plane code from the page parameters and fills the bound properties with the
 * plane's name, art, category icon and colour, upgrade progress and a confirmation tip. Each
 * property setter writes into a private Property object that AutoBind ties to the UI child at its
 * path. Confirming sends a blocked request with the stored id and plane code. On success it closes
 * this page and the exchange selection page, then shows a reward popup with the blueprint count
 * worked out in OnBringIn.
 */
using System.Collections.Generic;
using UIBinding;
using Dravinix;
using UnityEngine;
using Dravinix.CfgData;

namespace VelviVo
{
    public class PopPage_UseBPScroll : AbstractPage
    {
        /// <summary>
        /// Filled in OnBringIn and read later by OnTapConfirm, so the confirm handler relies on
        /// OnBringIn having run first.
        /// </summary>
        private string resId;
        private string planeCode;
        /// <summary>
        /// Blueprints needed for the plane's next upgrade at its current level, used as the amount
        /// in the reward popup after a successful request.
        /// </summary>
        private int    needBp;

        private Property<string>    _privateTitleProperty = new Property<string>();
        private Property<string>    _privatePlaneSpriteProperty = new Property<string>();
        private Property<string>    _privatePlaneNameProperty = new Property<string>();
        private FloatProperty       _privateProgressSliderProperty = new FloatProperty();
        private ColorProperty       _privateCategoryColorProperty = new ColorProperty();
        private Property<string>    _privateCategorySpriteProperty = new Property<string>();
        private Property<string>    _privateTipProperty = new Property<string>();

        [AutoBind("./Text_Title", BindingComponent.Text_Text)]
        public string Title
        {
            get { return _privateTitleProperty.GetValue(); }
            set { _privateTitleProperty.SetValue(value); }
        }
        
        [AutoBind("./Text_TitleDetail", BindingComponent.Text_Text)]
        public string PlaneSprite
        {
            get { return _privatePlaneSpriteProperty.GetValue(); }
            set { _privatePlaneSpriteProperty.SetValue(value); }
        }
        
        [AutoBind("./Text_PlaneName", BindingComponent.Text_Text)]
        public string PlaneName
        {
            get { return _privatePlaneNameProperty.GetValue(); }
            set { _privatePlaneNameProperty.SetValue(value); }
        }
        
        [AutoBind("./Slider/Image_Slider", BindingComponent.Image_FilledAmount)]
        public float ProgressSlider
        {
            get { return _privateProgressSliderProperty.GetValue(); }
            set { _privateProgressSliderProperty.SetValue(value); }
        }
        
        [AutoBind("./Image_ScrollIcon/Image_CategoryIcon", BindingComponent.Image_Color)]
        public Color CategoryColor
        {
            get { return _privateCategoryColorProperty.GetValue(); }
            set { _privateCategoryColorProperty.SetValue(value); }
        }
        
        [AutoBind("./Image_ScrollIcon/Image_CategoryIcon", BindingComponent.Image_Sprite)]
        public string CategorySprite
        {
            get { return _privateCategorySpriteProperty.GetValue(); }
            set { _privateCategorySpriteProperty.SetValue(value); }
        }

        [AutoBind("./Image_Info/Text_Info", BindingComponent.Text_Text)]
        public string Tip
        {
            get { return _privateTipProperty.GetValue(); }
            set { _privateTipProperty.SetValue(value); }
        }

        public override void OnCreate()
        {
            // Runs once at creation, so the title is not rebuilt each time the page is brought in.
            Title = LanguageManager.GetValue("UseBlueprintScroll").ToTitleUpper();
        }

        public override void OnBringIn()
        {
            // TryPopGet is given an empty string as its fallback, so a missing key leaves empty
            // codes that then reach every lookup below.
            resId     = Param.TryPopGet("resId", string.Empty);
            planeCode = Param.TryPopGet("planeCode", string.Empty);
            var planeLevel   = ProfileMgr.PlaneLevelProfile.GetPlaneLevel(planeCode);
            var curCategory  = CfgDataCollection.GetPlaneEtcInfoCfgData().GetPlaneCategory(planeCode);

            // Replaces the popped value, so the id sent on confirm is the blueprint card id of the
            // plane's category.
            resId = curCategory.GetBlueprintCardId();
            
            PlaneName =                 planeCode.GetPlaneShortName();
            CategorySprite =            curCategory.GetBlueprintCategoryIcon();
            PlaneSprite =               planeCode.GetBlueprintPlaneTexturePath();
            CategoryColor =             curCategory.GetBlueprintCategoryIconColor();
            // Looked up with the plane's current level, so the amount matches the upgrade from
            // that level.
            needBp =                    CfgDataCollection.GetPlaneUpgradeCfgData().GetUpgradeBlueprint(planeCode, planeLevel);
            // The slider fill comes straight from the profile's upgrade progress for this plane,
            // not from needBp.
            ProgressSlider =            ProfileMgr.PlaneLevelProfile.GetUpgradeBlueprintProgress(planeCode);
            Tip =                       LanguageManager.GetValue("UseBlueprintScrollConfirmMsg", curCategory);
        }
        
        [AutoBind("./Right/Button_Confirm", BindingComponent.Button_Event)]
        private void OnTapConfirm()
        {
            // Sends resId and planeCode as request arguments. Only the success path is handled
            // here.
            Client.BlockedRequest("PlaneLogic:UseBpRedeemScroll", resId, planeCode)
                  .OnRequestSuccess(t =>
                                    {
                                        Hide(true);
                                        // Closes the exchange selection page as well, so neither
                                        // popup stays open behind the reward page.
                                        PageMgr.Hide("PopPage_SelectBPExchange", false, true);
                                        // The reward entry carries the plane code and needBp. For
                                        // example, a plane needing 30 blueprints shows 30 in the
                                        // popup.
                                        var content = new RewardContentItem("LT", planeCode, needBp, "");
                                        PageMgr.ShowTipPage("PopPage_ChestInclude", PageParam.Hash("rewardContent" ,new List<RewardContentItem>(){content}));
                                    });
        }
    }
}
