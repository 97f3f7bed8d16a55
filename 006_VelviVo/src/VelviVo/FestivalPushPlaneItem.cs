/*
 * Shows a festival plane pack bought with real money. SetUp loads the festival gift product by
 * index, reads its blueprint, plane and diamond or gold rewards, and fills the plane name,
 * textures and amounts. Click then refuses a pack already bought or a plane already owned, and
 * otherwise starts the purchase through the base iapProduct. planeCode is set only in SetUp, so
 * SetUp must run before Click.
 */
using UnityEngine;
using Dravinix;

namespace VelviVo {
    public class FestivalPushPlaneItem : BaseIAPItem {
        [UIBinding("PlaneBKG_Texture")]
        public string PlaneBKG
        { get => _privatePlaneBKGProperty.GetValue(); set => _privatePlaneBKGProperty.SetValue(value); }
        private readonly UIBinding.Property<string> _privatePlaneBKGProperty = new UIBinding.Property<string>();

        [UIBinding("ShortName_Text")]
        public string ShortName
        { get => _privateShortNameProperty.GetValue(); set => _privateShortNameProperty.SetValue(value); }
        private readonly UIBinding.Property<string> _privateShortNameProperty = new UIBinding.Property<string>();

        [UIBinding("AdditionResAmount_Text")]
        public int AdditionResAmount
        { get => _privateAdditionResAmountProperty.GetValue(); set => _privateAdditionResAmountProperty.SetValue(value); }
        private readonly UIBinding.IntProperty _privateAdditionResAmountProperty = new UIBinding.IntProperty();

        [UIBinding("AdditionResIcon_Texture")]
        public string AdditionResIcon
        { get => _privateAdditionResIconProperty.GetValue(); set => _privateAdditionResIconProperty.SetValue(value); }
        private readonly UIBinding.Property<string> _privateAdditionResIconProperty = new UIBinding.Property<string>();

        [UIBinding("Blueprint_Text")]
        public int Blueprint
        { get => _privateBlueprintProperty.GetValue(); set => _privateBlueprintProperty.SetValue(value); }
        private readonly UIBinding.IntProperty _privateBlueprintProperty = new UIBinding.IntProperty();

        [UIBinding("BlueprintIcon_Texture")]
        public string BlueprintIcon
        { get => _privateBlueprintIconProperty.GetValue(); set => _privateBlueprintIconProperty.SetValue(value); }
        private readonly UIBinding.Property<string> _privateBlueprintIconProperty = new UIBinding.Property<string>();

        [UIBinding("Scale_Float")]
        public float Scale
        { get => _privateScaleProperty.GetValue(); set => _privateScaleProperty.SetValue(value); }
        private readonly UIBinding.FloatProperty _privateScaleProperty = new UIBinding.FloatProperty();

        /// <summary>
        /// True only when the plane is owned and this product has at least one recorded buy.
        /// </summary>
        [UIBinding("IsBuy_Root")]
        public bool IsBuy
        { get => _privateIsBuyProperty.GetValue(); set => _privateIsBuyProperty.SetValue(value); }
        private readonly UIBinding.BoolProperty _privateIsBuyProperty = new UIBinding.BoolProperty();
        
        [UIBinding("DiamondcolorGroup_Root")]
        public bool DiamondColorVisible
        { get => _privateDiamondColorVisibleProperty.GetValue(); set => _privateDiamondColorVisibleProperty.SetValue(value); }
        private readonly UIBinding.BoolProperty _privateDiamondColorVisibleProperty = new UIBinding.BoolProperty();

        private Dravinix.FestivalPlaneIapPackItem iapPack;
        private string planeCode;
        
        public override void Click() {
            // Bought packs show Purchased; an owned plane without a recorded buy of this pack is
            // caught by the next check instead.
            if (IsBuy) {
                MonoSingletonAC<TipsMgr>.Inst.Create(LanguageManager.GetValue("Purchased"), Color.white);
                return;
            }

            // Ownership is checked again at click time, so a plane gained after SetUp still blocks
            // the purchase.
            if (ProfileMgr.PlaneProfile.IsPlaneOwned(planeCode)) {
                MonoSingletonAC<TipsMgr>.Inst.Create(LanguageManager.GetValue("AlreadyOwnedPlane"), Color.white);
                return;
            }
            IAPManager.PurchaseProduct(iapProduct.ProductId);
        }

        public void OnTapInfo() {
            PageMgr.ShowPopPage("PopPage_StoreGiftInfo", PageParam.Hash(
                "GoodsItem", this.iapProduct.GetIAPResAsList()));
        }

        public void SetUp(int index, Dravinix.FestivalPlaneIapPackItem iapPack) {
            this.iapPack = iapPack;
            // The festival product is fetched by type and index; its LT reward is the blueprint
            // gift and its FJ reward carries the plane code in k2.
            var pushPlaneIap = CfgDataCollection.GetIAPProductCfgData().GetIAPProduct(IAPType.FestivalGift, index);
            var blueprintGift = pushPlaneIap.GetIAPRes("LT", string.Empty);
            var planeCodeItem = pushPlaneIap.GetIAPRes("FJ", string.Empty);
            var diamond = pushPlaneIap.GetIAPRes("R", "diamond");
            // Diamond is preferred as the extra reward. Without it gold is shown, and with neither
            // the amount is 0 under the gold icon.
            if (diamond != null) {
                AdditionResIcon = "Bottom_Diamond";
                AdditionResAmount = diamond.amount;
                DiamondColorVisible = true;
            }
            else {
                AdditionResIcon = "Bottom_Gold";
                var gold = pushPlaneIap.GetIAPRes("R", "gold");
                AdditionResAmount = gold?.amount ?? 0;
                DiamondColorVisible = false;
            }
            planeCode = planeCodeItem.k2;
            // Ownership alone does not mark the pack bought; the buy count for this product's
            // primary key must also be above 0.
            IsBuy = ProfileMgr.PlaneProfile.IsPlaneOwned(planeCode) && ProfileMgr.IAPRecordProfile.GetBuyCount(pushPlaneIap.PrimaryKey) > 0;
            SetUp(pushPlaneIap);
            // Name and Icon are written after SetUp(pushPlaneIap), so these plane values are the
            // last ones this method sets.
            this.Name = LocalizeUtils.GetPlaneName(planeCode, "");
            this.ShortName = LocalizeUtils.GetPlaneShortName(planeCode);
            this.PlaneBKG = UIDataUtils.GetPushPlaneTextureName(planeCode);
            this.Icon = UIDataUtils.GetPlaneTexturePath(planeCode, "");
            // blueprintGift is used without a null check, so the product must contain an LT
            // reward.
            this.Blueprint = blueprintGift.amount;
            this.BlueprintIcon = UIDataUtils.GetRewardIcon(blueprintGift, false);
            this.Scale = pushPlaneIap.Scale;
            // Purchased is written to Price after the base setup, replacing whatever value Price
            // held.
            if (IsBuy) {
                Price = LanguageManager.GetValue("Purchased");
            }
        }
    }
} //namespace VelviVo
