/*
 * Shows one blueprint gift in a store list and turns a click into either a purchase confirm popup
 * or a short red tip. SetUp reads the gift's plane, blueprint amount and status, looks up icons
 * from config, and packs the outcome into the integer CanBuy code. Click later switches on that
 * same code, so SetUp must run first. The code is 0 when buyable, 1 when already bought, 2 when
 * the plane is at full level and 3 when blueprints already owned would take it to its max level.
 */
using Dravinix;

namespace VelviVo {
    public class BlueprintGiftItem : BaseStoreItem {

        [UIBinding("active_Root")]
        public bool Active
        { get => _privateActiveProperty.GetValue(); set => _privateActiveProperty.SetValue(value); }
        private readonly UIBinding.BoolProperty _privateActiveProperty = new UIBinding.BoolProperty();

        [UIBinding("Gradelcon_Texture")]
        public string Gradelcon
        { get => _privateGradelconProperty.GetValue(); set => _privateGradelconProperty.SetValue(value); }
        private readonly UIBinding.Property<string> _privateGradelconProperty = new UIBinding.Property<string>();

        [UIBinding("CanBuyTips_Text")]
        public string CanBuyTips
        { get => _privateCanBuyTipsProperty.GetValue(); set => _privateCanBuyTipsProperty.SetValue(value); }
        private readonly UIBinding.Property<string> _privateCanBuyTipsProperty = new UIBinding.Property<string>();

        /// <summary>
        /// Bound integer code shared by SetUp and Click: 0 buyable, 1 bought, 2 plane level full, 3
        /// owned blueprints already reach max level. Values outside 0 to 3 make Click do nothing.
        /// </summary>
        [UIBinding("CanBuy_Int")]
        public int CanBuy
        { get => _privateCanBuyProperty.GetValue(); set => _privateCanBuyProperty.SetValue(value); }
        private readonly UIBinding.IntProperty _privateCanBuyProperty = new UIBinding.IntProperty();

        public override void Click() {
            switch (CanBuy) {
                case 0:
                    // The confirm popup gets the gift index, plane code, blueprint amount and cost
                    // straight from this item.
                    PageMgr.ShowPopPage("PopPage_BlueprintGiftConfirmPage",
                        PageParam.Hash(
                            "Index", Index,
                            "PlaneCode", PlaneCode,
                            "Amount", ItemAmount,
                            "Cost", Price.Cost));
                    break;
                case 1:
                    // These tips pass the text keys straight to TipsMgr, while SetUp looks up the
                    // same keys through LanguageManager.
                    MonoSingletonAC<TipsMgr>.Inst.Create("BpPurchased", UnityEngine.Color.red);
                    break;
                case 2:
                    MonoSingletonAC<TipsMgr>.Inst.Create("PlaneMaxLevel", UnityEngine.Color.red);
                    break;
                case 3:
                    MonoSingletonAC<TipsMgr>.Inst.Create("BpUnlimited", UnityEngine.Color.red);
                    break;
            }
        }

        public int Index { get; private set; }
        public string PlaneCode { get; set; }

        public void SetUp(BlueprintGift blueprintGift, int index) {
            PlaneCode = blueprintGift.PlaneId;
            this.ItemName = LocalizeUtils.GetPlaneShortName(PlaneCode);
            this.ItemAmount = blueprintGift.BlueprintAmount;
            this.ItemIcon = CfgDataCollection.GetPlaneCodeMgr().GetPlaneBlueprintTexture(PlaneCode);
            PlaneEtcInfo planeEtcInfo = CfgDataCollection.GetPlaneEtcInfoCfgData().GetPlaneEtcInfo(PlaneCode);
            Gradelcon = UIDataUtils.GetBlueprintCategoryIcon(planeEtcInfo.Category);
            Index = blueprintGift.Index;
            
            bool canPurchase = true;
            // Only a gift that is not yet purchased is checked against plane level; any other
            // status counts as bought, which is code 1.
            if (blueprintGift.Status == BlueprintGiftStatus.NotPurchased) {
                int maxUpgradeLevel = CfgDataCollection.GetPlaneUpgradeCfgData().GetPlaneMaxLevel(PlaneCode);
                int expectLevelWithBpGift =
                    ProfileMgr.PlaneLevelProfile.GetPlaneUpgradeToLevelWithOwnedBp(PlaneCode);
                // Full level is tested first, so a maxed plane shows code 2 even though its
                // expected level also meets the max. Example: with max level 10, a plane already
                // at 10 gives 2, a plane at 7 whose owned blueprints would reach 10 gives 3, and
                // one whose blueprints reach only 9 gives 0.
                if (ProfileMgr.PlaneLevelProfile.IsLevelFull(PlaneCode)) {
                    CanBuy = 2;
                    CanBuyTips = LanguageManager.GetValue("PlaneMaxLevel");
                    canPurchase = false;
                } else if (expectLevelWithBpGift >= maxUpgradeLevel) {
                    CanBuy = 3;
                    CanBuyTips = LanguageManager.GetValue("BpUnlimited");
                    canPurchase = false;
                } else {
                    // CanBuyTips keeps its previous value in this branch, and only this branch
                    // turns the price icon on.
                    CanBuy = 0;
                    canPurchase = true;
                    Price.SetIconActive(true);
                }
            } else {
                CanBuy = 1;
                canPurchase = false;
                CanBuyTips = LanguageManager.GetValue("Purchased");
            }
            SetActive(true);
            // Hands the gift cost and the purchasability flag to the base item's own SetUp
            // overload.
            this.SetUp(blueprintGift.Cost, canPurchase);
        }

        public void SetActive(bool active = true) {
            Active = active;
        }
    }
} //namespace VelviVo
