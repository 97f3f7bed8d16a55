/*
 * Shows one festival gift pack bought with real money. SetUp loads the product by primary key,
 * flags which reward kinds it holds (chest, equipment, diamond, gold, XP, parts), and fills the
 * matching names, icons and amounts. It then asks the purchase record whether the active festival
 * gift still allows buying the pack. Click uses those flags: a pack that can't be bought shows a
 * tip, equipment packs first need free equipment storage, and equipment or parts packs open a
 * confirm dialog when the lab is not opened, buying only on Ok. GetTipMsg reads the product from
 * the iap field, so SetUp must run before Click.
 */
using UnityEngine;
using Dravinix;

namespace VelviVo {
    public class FestivalGiftItem : BaseIAPItem
    {
        [UIBinding("ChestName_Text")]
        public string ChestName
        { get => _privateChestNameProperty.GetValue(); set => _privateChestNameProperty.SetValue(value); }
        private readonly UIBinding.Property<string> _privateChestNameProperty = new UIBinding.Property<string>();

        [UIBinding("RankTitle_Text")]
        public string RankName
        {
            get => _privateRankNameProperty.GetValue(); set => _privateRankNameProperty.SetValue(value); }
        private readonly UIBinding.Property<string> _privateRankNameProperty = new UIBinding.Property<string>();

        [UIBinding("Gold_Texture")]
        public int Gold
        { get => _privateGoldProperty.GetValue(); set => _privateGoldProperty.SetValue(value); }
        private readonly UIBinding.IntProperty _privateGoldProperty = new UIBinding.IntProperty();

        [UIBinding("Gold_Object")]
        public bool HasGold
        { get => _privateHasGoldProperty.GetValue(); set => _privateHasGoldProperty.SetValue(value); }
        private readonly UIBinding.BoolProperty _privateHasGoldProperty = new UIBinding.BoolProperty();

        [UIBinding("Parts_Object")]
        public bool HasParts
        { get => _privateHasPartsProperty.GetValue(); set => _privateHasPartsProperty.SetValue(value); }
        private readonly UIBinding.BoolProperty _privateHasPartsProperty = new UIBinding.BoolProperty();

        [UIBinding("HasDiamond_Object")]
        public bool HasDiamond
        { get => _privateHasDiamondProperty.GetValue(); set => _privateHasDiamondProperty.SetValue(value); }
        private readonly UIBinding.Property<bool> _privateHasDiamondProperty = new UIBinding.Property<bool>();

        [UIBinding("HasXP_Object")]
        public bool HasXP
        {
            get => _privateHasXPProperty.GetValue(); set => _privateHasXPProperty.SetValue(value);
        }
        private readonly UIBinding.Property<bool> _privateHasXPProperty = new UIBinding.Property<bool>();

        [UIBinding("XPNum_Text")]
        public int XPNum
        {
            get => _privateXPNumProperty.GetValue(); set => _privateXPNumProperty.SetValue(value);
        }
        private readonly UIBinding.Property<int> _privateXPNumProperty = new UIBinding.Property<int>();

        [UIBinding("PartsIcon_Texture")]
        public string PartsIcon
        { get => _privatePartsIconProperty.GetValue(); set => _privatePartsIconProperty.SetValue(value); }
        private readonly UIBinding.Property<string> _privatePartsIconProperty = new UIBinding.Property<string>();

        [UIBinding("PartsNum_Text")]
        public int PartsNum
        {
            get => _privatePartsNumProperty.GetValue(); set => _privatePartsNumProperty.SetValue(value);
        }
        private readonly UIBinding.IntProperty _privatePartsNumProperty = new UIBinding.IntProperty();

        [UIBinding("HasChest_Object")]
        public bool HasChest
        { get => _privateHasChestProperty.GetValue(); set => _privateHasChestProperty.SetValue(value); }
        private readonly UIBinding.BoolProperty _privateHasChestProperty = new UIBinding.BoolProperty();

        [UIBinding("HasEquipment_Object")]
        public bool HasEquipment
        { get => _privateHasEquipmentProperty.GetValue(); set => _privateHasEquipmentProperty.SetValue(value); }
        private readonly UIBinding.BoolProperty _privateHasEquipmentProperty = new UIBinding.BoolProperty();

        [UIBinding("EquipmentName_Text")]
        public string EquipmentName
        {
            get => _privateEquipmentNameProperty.GetValue(); set => _privateEquipmentNameProperty.SetValue(value);
        }
        private readonly UIBinding.Property<string> _privateEquipmentNameProperty = new UIBinding.Property<string>();

        [UIBinding("EquipIcon_Texture")]
        public string EquipIcon
        { get => _privateEquipIconProperty.GetValue(); set => _privateEquipIconProperty.SetValue(value); }
        private readonly UIBinding.Property<string> _privateEquipIconProperty = new UIBinding.Property<string>();

        [UIBinding("Diamond_Text")]
        public int Diamond
        { get => _privateDiamondProperty.GetValue(); set => _privateDiamondProperty.SetValue(value); }
        private readonly UIBinding.IntProperty _privateDiamondProperty = new UIBinding.IntProperty();

        [UIBinding("Free_Object")]
        public bool HasFree
        {
            get => _privateHasFreeProperty.GetValue();
            set => _privateHasFreeProperty.SetValue(value);
        }
        private readonly UIBinding.BoolProperty _privateHasFreeProperty = new UIBinding.BoolProperty();

        [UIBinding("Scale_Texture")]
        public string Scale
        { get => _privateScaleProperty.GetValue(); set => _privateScaleProperty.SetValue(value); }
        private readonly UIBinding.Property<string> _privateScaleProperty = new UIBinding.Property<string>();

        /// <summary>
        /// Bound to the mask object; false means the festival purchase record allows no more buys
        /// of this pack.
        /// </summary>
        [UIBinding("Mask_Object")]
        public bool CanBuy
        { get => _privateCanBuyProperty.GetValue(); set => _privateCanBuyProperty.SetValue(value); }
        private readonly UIBinding.BoolProperty _privateCanBuyProperty = new UIBinding.BoolProperty();

        [UIBinding("Tips_Text")]
        public string LimitStr
        { get => _privateLimitStrProperty.GetValue(); set => _privateLimitStrProperty.SetValue(value); }
        private readonly UIBinding.Property<string> _privateLimitStrProperty = new UIBinding.Property<string>();

        /// <summary>
        /// Product found by primary key in SetUp; GetTipMsg reads its reward list, while the
        /// purchase calls use the base class's iapProduct.
        /// </summary>
        private Dravinix.IAPProduct iap;

        public override void Click() {
            if (CanBuy) {
                if (HasEquipment) {
                    // An equipment pack is refused with a storage warning before any lab check or
                    // purchase.
                    if (ProfileMgr.EquipProfile.IsStorageFull(0)) {
                        Equipment_Create.WarnEquipmentStorageFull();
                        return;
                    }

                    // With the lab not opened the player is asked to confirm, and the purchase
                    // happens only from the Ok callback; the early return keeps the direct
                    // purchase below from also running.
                    if (!GameFuncMgr.IsLabOpened()) {
                        string subStr = string.Empty;
                        string tipsMsg = GetTipMsg(true, ref subStr);
                        DialogPage.Show("Tip", tipsMsg, subStr, "Cancel", null, "Ok",
                            () => { IAPManager.PurchaseProduct(iapProduct.ProductId); }, true, true, null,
                            "H_BTN_Red_S");
                        return;
                    }

                    IAPManager.PurchaseProduct(iapProduct.ProductId);
                } else if (HasParts) {
                    // Parts packs skip the storage check and only go through the same lab confirm
                    // as equipment, using the non-equipment tip text.
                    if (!GameFuncMgr.IsLabOpened()) {
                        string subStr = string.Empty;
                        string tipsMsg = GetTipMsg(false, ref subStr);
                        DialogPage.Show("Tip", tipsMsg, subStr, "Cancel", null, "Ok",
                            () => { IAPManager.PurchaseProduct(iapProduct.ProductId); }, true, true, null,
                            "H_BTN_Red_S");
                        return;
                    }

                    IAPManager.PurchaseProduct(iapProduct.ProductId);
                } else {
                    IAPManager.PurchaseProduct(iapProduct.ProductId);
                }
            } else {
                // SetUp leaves LimitStr empty when the pack has no purchase limit, so an unlimited
                // pack reads Purchased and a limited one reads SoldOut; only whether LimitStr is
                // empty matters here.
                var content = LanguageManager.GetValue(string.IsNullOrEmpty(LimitStr) ? "Purchased" : "SoldOut");
                MonoSingletonAC<TipsMgr>.Inst.Create(content, Color.white);
            }
        }

        /// <summary>
        /// Builds the confirm message from the pack contents as name/amount pairs: entry i goes to
        /// slots 2i and 2i+1, so only three entries fit before slot 6 is overwritten, and any
        /// further entries are left out.
        /// </summary>
        private string GetTipMsg(bool isEquipment, ref string subStr) {
            object[] param = new object[7];
            var items = this.iap.Res;
            for (int i = 0; i < items.Count && i < 3; ++i) {
                RewardContentItem content = items[i];
                param[i * 2] = LocalizeUtils.GetRewardResName(content);
                param[i * 2 + 1] = content.amount;
            }

            // Equipment packs take the third entry's name (slot 4), others the second entry's name
            // (slot 2). The chosen value feeds the sub message and is repeated in slot 6 of the
            // main one. With fewer entries that slot is still null.
            var tempParam = isEquipment ? param[4] : param[2];
            param[6] = tempParam;
            subStr = LanguageManager.GetValue("PurchasePackageTip2", tempParam);
            return  LanguageManager.GetValue("PurchasePackageConfirmMsg2", param);
        }

        public void OnTapInfo() {
            // Title uses the item's Name, and the goods list comes from the base iapProduct, not
            // from the iap field.
            PageMgr.ShowPopPage("PopPage_StoreGiftInfo", PageParam.Hash(
                "Title", Name,
                "GoodsItem", this.iapProduct.GetIAPResAsList()));
        }

        public void SetUp(int iPrimaryKey, bool hasFree) {
            iap = CfgDataCollection.GetIAPProductCfgData().GetProductByPrimaryKey(iPrimaryKey);
            // Gold, diamond and XP are looked up as R rewards with their own keys; a null result
            // means the pack has none.
            RewardContentItem goldItem = iap.GetIAPRes("R", "gold");
            RewardContentItem diamondItem = iap.GetIAPRes("R", "diamond");
            RewardContentItem xpItem = iap.GetIAPRes("R", "T1");

            HasChest = iap.ContainsResType("chest");
            if (HasChest) {
                RewardContentItem chestRes = iap.GetIAPRes("chest", string.Empty);
                // The chest id in k2 goes through int.Parse for the name but through TryParseInt
                // for the icon.
                ChestName = LocalizeUtils.GetChestName(int.Parse(chestRes.k2));
                Icon = Dravinix.UIDataUtils.GetChestIcon(Dravinix.CfgDataUtils.TryParseInt(chestRes.k2));
                // The title shown with a chest is the player's current league title from their
                // military rank, not data from the pack.
                int rank = ProfileMgr.MedalProfile.GetMilitaryRank();
                RankName = LocalizeUtils.GetLeagueTitle(rank);
            }

            HasEquipment = iap.ContainsResType("E");
            if (HasEquipment) {
                RewardContentItem equipment = iap.GetIAPRes("E", string.Empty);
                Dravinix.EquipmentRecordIndexDetail eqRecordDetail =
                    Dravinix.EquipmentRecordIndexDetail.DissectToDetail(equipment.k2);
                // The text key joins equipment type and level with an underscore; a type printing
                // as A at level 2 looks up A_2.
                EquipmentName =
                    LanguageManager.GetValue(eqRecordDetail.equipType.ToString() + '_' +
                                             eqRecordDetail.level.ToString());
                EquipIcon = Dravinix.UIDataUtils.GetEquipmentIcon(eqRecordDetail.equipType, eqRecordDetail.level,
                    eqRecordDetail.effectIdx);
            }

            // Each amount is written only when its reward exists; otherwise only the flag changes
            // and the old number stays bound.
            HasDiamond = diamondItem != null;
            if (HasDiamond) {
                Diamond = diamondItem.amount;
            }
            
            HasGold = goldItem != null;
            if (HasGold) {
                Gold = goldItem.amount;
            }

            HasXP = xpItem != null;
            if (HasXP) {
                XPNum = xpItem.amount;
            }

            RewardContentItem partsItem = iap.GetIAPRes("LJ", string.Empty);
            HasParts = partsItem != null;
            if (HasParts) {
                PartsNum = partsItem.amount;
                PartsIcon = Dravinix.UIDataUtils.GetRewardIcon(partsItem, false);
            }
            // Scale is bound to a texture field as the string form of the product's scale value.
            Scale = iap.Scale.ToString();
            HasFree = hasFree;
            // Base setup runs before the purchase-limit check, so the Purchased text written to
            // Price below comes after it.
            SetUp(iap);

            // 宣传赠礼不能购买的逻辑
            int activeFestivalGift =
                CfgDataCollection.GetIAPFestivalGiftCfgData().GetActiveFestivalGift()?.id ?? -1;
            // With no active festival gift config the id is -1, and that value is still passed to
            // the purchase record check.
            int buyCount, totalCanBuyCount;
            CanBuy = ProfileMgr.IAPRecordProfile.CanBuyHolidayGift(activeFestivalGift,
                iPrimaryKey, out buyCount, out totalCanBuyCount);
            if (!CanBuy) {
               // A product with a limit shows SoldOut; one with no limit gets an empty LimitStr,
               // which Click reads as Purchased. The return skips the remaining-count text.
               LimitStr = totalCanBuyCount > 0 ? LanguageManager.GetValue("SoldOut") : string.Empty;
                Price = LanguageManager.GetValue("Purchased");
                return;
            }

            // Remaining buys are clamped into 0 to total: a total of 3 with 1 bought gives 2, and
            // with 5 bought gives 0.
            int surplusBuyCount = Mathf.Clamp(totalCanBuyCount - buyCount, 0, totalCanBuyCount);
            // A total of 0 means no limit, so no limit text is shown.
            LimitStr = totalCanBuyCount > 0 ? LanguageManager.GetValue("PackagePurchaseLimit", surplusBuyCount, totalCanBuyCount) : string.Empty;
        }
    }
} //namespace VelviVo
