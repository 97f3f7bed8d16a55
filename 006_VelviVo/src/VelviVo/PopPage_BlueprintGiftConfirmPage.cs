/*
 * Confirms the purchase of a blueprint gift for one plane. OnBringIn reads Index, PlaneCode, Cost
 * and Amount from the page params, then fills the model with the cost, the plane's art and name,
 * and its current blueprint upgrade progress. The model's OnTapPurchase hands the cost to the
 * shared PurchaseWorkflow with a callback that sends the StoreLogic:PurchaseBlueprintGift request
 * and then calls OnTapClose. The request's success handler shows the granted blueprints as a
 * reward and logs an analytics event. Purchase reads Index, PlaneCode and Amount back from the
 * page, so OnBringIn must have run before a purchase.
 */
using System.Collections.Generic;
using UnityEngine;

namespace VelviVo
{
    public class PopPage_BlueprintGiftConfirmPage : AbstractPage<PopPage_BlueprintGiftConfirmPageModel>
    {
        public override void OnCreate()
        {
            StandardModel.Title = global::Dravinix.LocalizeUtils.ToTitleUpper(LanguageManager.GetValue("MarketBuyCAD"));
        }
        /// <summary>
        /// Filled by OnBringIn and read back by the model's Purchase when it builds the request and
        /// the reward entry.
        /// </summary>
        public int Index;
        public string PlaneCode;
        public int Amount;

        public override void OnBringIn()
        {
            // These are unboxing casts, so each param must be stored as exactly that type; for
            // example, an Index stored as long fails the int cast.
            Index = (int)Param["Index"];
            PlaneCode = (string)Param["PlaneCode"];
            Dravinix.ResCost cost = (Dravinix.ResCost)Param["Cost"];
            Amount = (int)Param["Amount"];
            RefreshBpUpgradeState(PlaneCode, Amount, cost);
        }

        /// <summary>
        /// Fills the cost and plane display, then the blueprint bar. The bar's denominator depends
        /// on the level state: at full level it is the max blueprint for the plane's category and
        /// level, otherwise it is the next upgrade's requirement.
        /// </summary>
        private void RefreshBpUpgradeState(string planeCode, int amount, Dravinix.ResCost cost)
        {
            StandardModel.SetUp(cost);

            // The Time property carries the gift's blueprint amount.
            StandardModel.Time = amount;

            StandardModel.PlaneSprite = Dravinix.CfgDataCollection.GetPlaneCodeMgr().GetPlaneBlueprintTexture(planeCode);
            Dravinix.PlaneEtcInfo planeEtcInfo = Dravinix.CfgDataCollection.GetPlaneEtcInfoCfgData().GetPlaneEtcInfo(planeCode);

            StandardModel.CategorySprite = Dravinix.UIDataUtils.GetBlueprintCategoryIcon(planeEtcInfo.Category);
            StandardModel.PlaneName = Dravinix.LocalizeUtils.GetPlaneShortName(planeCode);
            int level = global::Dravinix.ProfileMgr.PlaneLevelProfile.GetPlaneLevel(planeCode);
            int blueprint = global::Dravinix.ProfileMgr.BlueprintProfile.GetOwnBlueprint(planeCode);
            int can_upgrade_blueprint = 0;
            bool bo = global::Dravinix.ProfileMgr.PlaneProfile.IsPlaneOwned(planeCode);
            bool isLevelFull = global::Dravinix.ProfileMgr.PlaneLevelProfile.IsLevelFull(planeCode);
            if (isLevelFull)
            {
                //蓝图槽
                can_upgrade_blueprint = global::Dravinix.CfgDataCollection.GetPlaneUpgradeCfgData().GetMaxBlueprint(global::Dravinix.CfgDataCollection.GetPlaneEtcInfoCfgData().GetPlaneCategory(planeCode), level);
                // At full level no upgrade is offered, so the handle is hidden and the bar uses
                // the blue style.
                StandardModel.HandleActive = false;
                StandardModel.CanUpgrade = false;
                StandardModel.FillIcon = "Progress_Bar_Blue";
                StandardModel.HandleIcon = "Arrow_Up_Blue";
            }
            else
            {
                can_upgrade_blueprint = global::Dravinix.CfgDataCollection.GetPlaneUpgradeCfgData().GetUpgradeBlueprint(planeCode, level);//下级升级需求

                StandardModel.HandleActive = bo;
                // Needs enough blueprints and an owned plane. With 60 owned against a need of 50
                // on an owned plane, this is true and the bar turns green; with 40, it stays blue.
                StandardModel.CanUpgrade = (blueprint >= can_upgrade_blueprint) && bo;
                if (bo)
                {
                    StandardModel.FillIcon = (StandardModel.CanUpgrade ? "Progress_Bar_Green" : "Progress_Bar_Blue");
                    StandardModel.HandleIcon = (StandardModel.CanUpgrade ? "Arrow_Up_Green" : "Arrow_Up_Blue");
                }
                else
                {
                    // An unowned plane gets a gray bar. HandleIcon is not set here, so it keeps
                    // any earlier value, but the handle itself is hidden.
                    StandardModel.FillIcon = "Progress_Bar_Gray";
                }
            }

            StandardModel.ProgressSlider = global::Dravinix.ProfileMgr.PlaneLevelProfile.GetUpgradeBlueprintProgress(planeCode);
            // Shows owned over required, for example "40/50".
            StandardModel.UpgradeBlueprintProgressHint = blueprint.ToString() + "/" + can_upgrade_blueprint.ToString();
        }
    }


    /// <summary>
    /// The binding model behind the gift confirm page. It also holds the purchase flow, which
    /// reaches back into the owning page for the gift details.
    /// </summary>
    public class PopPage_BlueprintGiftConfirmPageModel : BaseCostModel
    {
        private readonly UIBinding.Property<string> _privateTitleProperty = new UIBinding.Property<string>();

        private readonly UIBinding.IntProperty _privateTimeProperty = new UIBinding.IntProperty();

        private readonly UIBinding.IntProperty _privateLeftStockProperty = new UIBinding.IntProperty();
        private readonly UIBinding.Property<string> _privateCategorySpriteProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Property<string> _privatePlaneSpriteProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Property<string> _privatePlaneNameProperty = new UIBinding.Property<string>();
        private readonly UIBinding.FloatProperty _privateProgressSliderProperty = new UIBinding.FloatProperty();

        private readonly UIBinding.Property<string> _privateFillIconProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Property<string> _privateUpgradeBlueprintProgressHintProperty = new UIBinding.Property<string>();

        private readonly UIBinding.BoolProperty _privateHandleActiveProperty = new UIBinding.BoolProperty();

        private readonly UIBinding.Property<string> _privateHandleIconProperty = new UIBinding.Property<string>();

        private readonly UIBinding.BoolProperty _privateCanUpgradeProperty = new UIBinding.BoolProperty();


        public string Title
        {
            get
            {
                return this._privateTitleProperty.GetValue();
            }
            set
            {
                this._privateTitleProperty.SetValue(value, false);
            }
        }
        public int Time
        {
            get
            {
                return this._privateTimeProperty.GetValue();
            }
            set
            {
                this._privateTimeProperty.SetValue(value, false);
            }
        }
        public int LeftStock
        {
            get
            {
                return this._privateLeftStockProperty.GetValue();
            }
            set
            {
                this._privateLeftStockProperty.SetValue(value, false);
            }
        }
        public string CategorySprite
        {
            get
            {
                return this._privateCategorySpriteProperty.GetValue();
            }
            set
            {
                this._privateCategorySpriteProperty.SetValue(value, false);
            }
        }
        public string PlaneSprite
        {
            get
            {
                return this._privatePlaneSpriteProperty.GetValue();
            }
            set
            {
                this._privatePlaneSpriteProperty.SetValue(value, false);
            }
        }
        public string PlaneName
        {
            get
            {
                return this._privatePlaneNameProperty.GetValue();
            }
            set
            {
                this._privatePlaneNameProperty.SetValue(value, false);
            }
        }
        public float ProgressSlider
        {
            get
            {
                return this._privateProgressSliderProperty.GetValue();
            }
            set
            {
                this._privateProgressSliderProperty.SetValue(value, false);
            }
        }
        public string FillIcon
        {
            get
            {
                return this._privateFillIconProperty.GetValue();
            }
            set
            {
                this._privateFillIconProperty.SetValue(value, false);
            }
        }
        public string UpgradeBlueprintProgressHint
        {
            get
            {
                return this._privateUpgradeBlueprintProgressHintProperty.GetValue();
            }
            set
            {
                this._privateUpgradeBlueprintProgressHintProperty.SetValue(value, false);
            }
        }
        public bool HandleActive
        {
            get
            {
                return this._privateHandleActiveProperty.GetValue();
            }
            set
            {
                this._privateHandleActiveProperty.SetValue(value, false);
            }
        }
        public string HandleIcon
        {
            get
            {
                return this._privateHandleIconProperty.GetValue();
            }
            set
            {
                this._privateHandleIconProperty.SetValue(value, false);
            }
        }
        public bool CanUpgrade
        {
            get
            {
                return this._privateCanUpgradeProperty.GetValue();
            }
            set
            {
                this._privateCanUpgradeProperty.SetValue(value, false);
            }
        }

        

        public PopPage_BlueprintGiftConfirmPageModel(AbstractPage basePage) : base(basePage)
        {
        }
        
        /// <summary>
        /// The callback runs Purchase first and then closes the page. The two null arguments are
        /// passed through to StartPurchase.
        /// </summary>
        public void OnTapPurchase()
        {
            Dravinix.Singleton<Dravinix.PurchaseWorkflow>.Inst.StartPurchase(Price.Cost, delegate ()
            {
                this.Purchase();
                this.OnTapClose();
            }, null, null);
        }

        /// <summary>
        /// The page is cast to the confirm page to read the values set in OnBringIn; this model
        /// must only be used with that page. The request carries just the gift index.
        /// </summary>
        private void Purchase()
        {            
            PopPage_BlueprintGiftConfirmPage page = (PopPage_BlueprintGiftConfirmPage)this.Page;
            Client.BlockedRequest("StoreLogic:PurchaseBlueprintGift", new object[]
            {
                page.Index
            }).OnRequestSuccess(delegate (Dravinix.JsonRPCResult t)
            {
                // Shows a single reward entry for the plane's blueprints with the amount from the
                // params, then records the same plane and amount with the analytics reward call.
                PageHepler.Workflow_ShowRewardBalance(new List<Dravinix.RewardContentItem>
                {
                    new Dravinix.RewardContentItem("LT", page.PlaneCode, page.Amount, "")
                }, null, null);
                GA.GameAnalysis.RewardBluePrint(page.PlaneCode, page.Amount, "商店蓝图特惠礼包");
            });
        }
    }
}
