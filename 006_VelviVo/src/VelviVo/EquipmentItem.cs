/*
 * Models one tile of the equipment creation grid. Refresh(type) derives the tile's rarity from
 * PositionIndex, then sets its icon, localised level text, cost icon and value, cost colour,
 * background name and Ability flag from the synthesis config. OnTapCreateEquipItem first checks
 * equipment storage, warning through Equipment_Create when it is full. Otherwise it opens a
 * confirm popup carrying the price, type and rarity. Refresh must run before a tap, because
 * equipmentType and equipmentRarity stay None until then.
 */
using UIBinding;
using UnityEngine;
using Dravinix;

namespace VelviVo
{
    public class EquipmentItem : ItemContext
    {
        /// <summary>
        /// The price is looked up again at tap time rather than cached from Refresh.
        /// </summary>
        public void OnTapCreateEquipItem()
        {
            if (ProfileMgr.EquipProfile.IsStorageFull(0))
            {
                Equipment_Create.WarnEquipmentStorageFull();
                // Returns before any price lookup, so no popup opens while storage is full.
                return;
            }
            var cfgData = CfgDataCollection.GetEquipmentSynthesizeCfgData();
            var price = cfgData.GetPrice(equipmentType, (int)equipmentRarity);
            // The popup receives the price and the current type and rarity under the keys "Price",
            // "Type" and "Rarity".
            PageMgr.ShowPopPage("PopPage_BatchCreateEquipConfirmPage", PageParam.Hash("Price", price, "Type", equipmentType, "Rarity", equipmentRarity));
        }

        /// <summary>
        /// True only when the tile's rarity is Mythitem.
        /// </summary>
        private readonly BoolProperty _privateAbilityProperty = new BoolProperty();

        public bool Ability
        {
            get
            {
                return this._privateAbilityProperty.GetValue();
            }

            set
            {
                this._privateAbilityProperty.SetValue(value);
            }
        }


        private readonly Property<string> _privateEquipmentLevelProperty = new Property<string>();

        public string EquipmentLevel
        {
            get
            {
                return this._privateEquipmentLevelProperty.GetValue();
            }

            set
            {
                this._privateEquipmentLevelProperty.SetValue(value);
            }
        }

        private readonly Property<string> _privateEquipmentPriceIconProperty = new Property<string>();

        public string EquipmentPriceIcon
        {
            get
            {
                return this._privateEquipmentPriceIconProperty.GetValue();
            }

            set
            {
                this._privateEquipmentPriceIconProperty.SetValue(value);
            }
        }


        private readonly IntProperty _privateEquipmentPriceValueProperty = new IntProperty();

        public int EquipmentPriceValue
        {
            get
            {
                return this._privateEquipmentPriceValueProperty.GetValue();
            }

            set
            {
                this._privateEquipmentPriceValueProperty.SetValue(value);
            }
        }


        /// <summary>
        /// White when ResHelper.IsResEnough reports the price as affordable, and the red text
        /// colour otherwise.
        /// </summary>
        private readonly ColorProperty _privateEquipmentPriceColorProperty = new ColorProperty();

        public Color EquipmentPriceColor
        {
            get
            {
                return this._privateEquipmentPriceColorProperty.GetValue();
            }

            set
            {
                this._privateEquipmentPriceColorProperty.SetValue(value);
            }
        }

        private readonly Property<string> _privateEquipmentIconProperty = new Property<string>();

        public string EquipmentIcon
        {
            get
            {
                return this._privateEquipmentIconProperty.GetValue();
            }

            set
            {
                this._privateEquipmentIconProperty.SetValue(value);
            }
        }


        private readonly Property<string> _privateBKGProperty = new Property<string>();

        public string BKG
        {
            get
            {
                return this._privateBKGProperty.GetValue();
            }

            set
            {
                this._privateBKGProperty.SetValue(value);
            }
        }

        #region DataFunction
        /// <summary>
        /// Both stay None until Refresh sets them. OnTapCreateEquipItem passes them on as they are.
        /// </summary>
        public EquipmentType equipmentType = EquipmentType.None;
        public EquipmentRarity equipmentRarity = EquipmentRarity.None;

        public void Refresh(EquipmentType type)
        {
            equipmentType = type;
            // Rarity comes from the tile position: position 0 gives rarity value 1, position 1
            // gives 2, and position 2 gives 3. The cast does not check the range.
            equipmentRarity = (EquipmentRarity)(PositionIndex + 1);
            var equipRarityID = (int)equipmentRarity;
            EquipmentIcon = UIDataUtils.GetEquipmentIcon(type, equipRarityID, 0);
            // Localisation key is type name plus rarity, for example "armor_2".
            EquipmentLevel = LanguageManager.GetValue(type.ToString() + "_" + equipRarityID);

            var cfgData = CfgDataCollection.GetEquipmentSynthesizeCfgData();
            var price = cfgData.GetPrice(type, equipRarityID);

            EquipmentPriceIcon = UIDataUtils.GetCostSprite(price.CostType);
            EquipmentPriceValue = price.CostValue;
            EquipmentPriceColor = ResHelper.IsResEnough(price) ? Color.white : UIDataUtils.RED_TXT_COLOR;
            // The rarity number is appended after "Tab_Bg_0", so rarity 2 gives "Tab_Bg_02".
            BKG = "Tab_Bg_0" + equipRarityID;
            Ability = equipmentRarity == EquipmentRarity.Mythitem;
        }
        #endregion
    }
}
