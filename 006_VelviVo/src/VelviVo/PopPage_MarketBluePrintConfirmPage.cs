/*
 * Confirms buying a plane blueprint from the market, with its display state kept on a
 * PopPage_MarketBluePrintConfirmPageModel. OnBringIn takes the item and cost from Param and fills
 * the model via RefreshPage. While the page is shown, each "UserProfileUpdate" message makes it
 * re-read the item from the market profile, using the k1 and planeCode stored on the model. It
 * then recomputes the cost and refreshes the page. RefreshBpUpgradeState adds the plane's upgrade
 * progress from its level and blueprint counts.
 */
using UIBinding;
using UnityEngine;
using Dravinix;

namespace VelviVo
{
    public class PopPage_MarketBluePrintConfirmPage : AbstractPage<PopPage_MarketBluePrintConfirmPageModel>
    {
        public override void OnCreate()
        {

        }

        public override void OnBringIn()
        {
            // Removed again in OnDismiss.
            Messenger.AddListener("UserProfileUpdate", RefreshMarketItem);
            ResCost cost = (ResCost)Param["Cost"];
            MarketRecItem marketRecItem = (MarketRecItem)Param["Item"];
            RefreshPage(marketRecItem, cost);
        }

        public override void OnDismiss(bool destroyed)
        {
            Messenger.RemoveListener("UserProfileUpdate", RefreshMarketItem);
        }

        private void RefreshMarketItem()
        {
            // Looks the item up again by the key pair RefreshPage saved; if it is gone, the page
            // keeps its last values.
            MarketRecItem marketRecItem = ProfileMgr.MarketProfile.GetMarketRecItem(StandardModel.k1, StandardModel.planeCode);
            if (marketRecItem != null)
            {//更新购买个数 以及所需要的CAD
                // The cost scales with rec + 1, so a cost of 50 with rec 2 gives 150.
                ResCost cost = new ResCost(marketRecItem.costType, marketRecItem.cost * (marketRecItem.rec + 1));
                RefreshPage(marketRecItem, cost);
            }
        }

        public void RefreshPage(MarketRecItem marketRecItem,ResCost cost)
        {
            string planeCode = marketRecItem.objectID;

            StandardModel.cost = cost;
            // k1 and planeCode are kept on the model so RefreshMarketItem can fetch this item
            // again later.
            StandardModel.k1 = marketRecItem.k1;
            StandardModel.planeCode = marketRecItem.objectID;
            StandardModel.Title = LocalizeUtils.ToTitleUpper(LanguageManager.GetValue("MarketBuyCAD"));
            StandardModel.planeCode = planeCode;
            StandardModel.Time = marketRecItem.amout;
            // Remaining stock is stock minus rec, so stock 5 with rec 2 leaves 3.
            int leftStock = marketRecItem.stock - marketRecItem.rec;
            StandardModel.LeftStock = leftStock;
            StandardModel.PlaneSprite = UIDataUtils.GetRewardIcon(marketRecItem.resItem);

            var planeETC = CfgDataCollection.GetPlaneEtcInfoCfgData().GetPlaneEtcInfo(planeCode);
            StandardModel.CategorySprite = UIDataUtils.GetBlueprintCategoryIcon(planeETC.Category);
            StandardModel.PlaneName = LocalizeUtils.GetPlaneShortName(planeCode);
            RefreshBpUpgradeState(planeETC.ID);
            StandardModel.SetUp(cost);
        }

        /// <summary>
        /// A full-level plane is measured against the max blueprint amount and never allows an
        /// upgrade. Otherwise the next level's requirement is used, and an upgrade needs both
        /// enough blueprints and ownership of the plane.
        /// </summary>
        private void RefreshBpUpgradeState(string planeCode)
        {
            int planeLevel = ProfileMgr.PlaneLevelProfile.GetPlaneLevel(planeCode);
            int planeBlueprint = ProfileMgr.BlueprintProfile.GetOwnBlueprint(planeCode);
            int needBlueprint = 0;
            bool hasOwn = ProfileMgr.PlaneProfile.IsPlaneOwned(planeCode);
            if (ProfileMgr.PlaneLevelProfile.IsLevelFull(planeCode))
            {
                needBlueprint = CfgDataCollection.GetPlaneUpgradeCfgData().GetMaxBlueprint(CfgDataCollection.GetPlaneEtcInfoCfgData().GetPlaneCategory(planeCode), planeLevel);
                StandardModel.HandleActive = false;
                StandardModel.CanUpgrade = false;
                StandardModel.FillIcon = "Progress_Bar_Blue";
                StandardModel.HandleIcon = "Arrow_Up_Blue";
            }
            else
            {
                needBlueprint = CfgDataCollection.GetPlaneUpgradeCfgData().GetUpgradeBlueprint(planeCode, planeLevel);
                StandardModel.HandleActive = hasOwn;
                StandardModel.CanUpgrade = planeBlueprint >= needBlueprint && hasOwn;
                if (hasOwn)
                {
                    StandardModel.FillIcon = StandardModel.CanUpgrade ? "Progress_Bar_Green" : "Progress_Bar_Blue";
                    StandardModel.HandleIcon = StandardModel.CanUpgrade ? "Arrow_Up_Green" : "Arrow_Up_Blue";
                }
                else
                {
                    // An unowned plane gets a gray bar, and HandleIcon is left unchanged.
                    StandardModel.FillIcon = "Progress_Bar_Gray";
                }
            }

            StandardModel.ProgressSlider = ProfileMgr.PlaneLevelProfile.GetUpgradeBlueprintProgress(planeCode);
            // The hint reads owned/needed, for example 12/20.
            StandardModel.UpgradeBlueprintProgressHint = planeBlueprint.ToString() + "/" + needBlueprint;
        }
    }
}
