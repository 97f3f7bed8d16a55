/*
 * Provides a reusable name and value row, and the page that shows the equipment purchase popup
 * through its model. The page fills the model from the market entry and price in Param.
 * RefreshPage is also the route back after a successful purchase, when the model passes the bought
 * equipment's record string. That string turns the buy view into a result view with the level
 * background, nature icon, name, first effect row and reclaim value.
 */
using Dravinix;
using UIBinding;
using GA;

namespace VelviVo
{
    /// <summary>
    /// Bindable row holding one name, one value text and an active flag.
    /// </summary>
    public class NameValueItem : ItemContext
    {
        public readonly Property<string> _privateNameProperty = new Property<string>();
        public readonly Property<string> _privateValueProperty = new Property<string>();
        public readonly BoolProperty _privateActiveProperty = new BoolProperty();
        public string Name
        {
            get
            {
                return _privateNameProperty.GetValue();
            }
            set
            {
                _privateNameProperty.SetValue(value);
            }
        }
        public string Value
        {
            get
            {
                return _privateValueProperty.GetValue();
            }
            set
            {
                _privateValueProperty.SetValue(value);
            }
        }
        public bool Active
        {
            get
            {
                return _privateActiveProperty.GetValue();
            }
            set
            {
                _privateActiveProperty.SetValue(value, false);
            }
        }

        /// <summary>
        /// active defaults to true, so a call with two arguments also shows the row.
        /// </summary>
        public void SetUp(string name, string value, bool active = true)
        {
            Name = name;
            Value = value;
            Active = active;
        }
    }
    public class PopPage_MarketEquipConfirmPage : AbstractPage<PopPage_MarketEquipConfirmPageModel>
    {
        public override void OnCreate()
        {
            // The title is set once at creation and upper-cased through ToTitleUpper; RefreshPage
            // never changes it.
            StandardModel.Title = LocalizeUtils.ToTitleUpper(LanguageManager.GetValue("MarketBuyEquip"));
        }

        public override void OnBringIn()
        {
            ResCost cost = (ResCost)Param["Cost"];
            MarketRecItem marketRecItem = (MarketRecItem)Param["Item"];
            // Opening always passes a null record string, which keeps the popup in buy mode.
            RefreshPage(marketRecItem, cost, null);
        }

        public override void OnDismiss(bool destroyed)
        {

        }

        public void RefreshPage(MarketRecItem marketRecItem, ResCost cost, string marketPurchaseEquip = null)
        {
            // IsBuy is true only when there is no record string. cost, k1 and objectId are stored
            // on the model because its OnTapPurchase reads them.
            StandardModel.IsBuy = (marketPurchaseEquip == null);
            StandardModel.cost = cost;
            StandardModel.k1 = marketRecItem.k1;
            StandardModel.objectId = marketRecItem.objectID;
            // Remaining stock is stock minus rec; for example, stock 3 and rec 1 give 2.
            int leftStock = marketRecItem.stock - marketRecItem.rec;
            StandardModel.LeftStock = leftStock;
            StandardModel.Icon = UIDataUtils.GetRewardIcon(marketRecItem.resItem, false);
            if (marketPurchaseEquip != null)
            {
                UnitsAudioHelper.PlayUIClip("EquipCreate", false);
                EquipmentRecordIndexDetail equipmentRecordIndexDetail = EquipmentRecordIndexDetail.DissectToDetail(marketPurchaseEquip);
                StandardModel.TabIcon = UIDataUtils.GetEquipmentBgSprite1(equipmentRecordIndexDetail.level);
                // Only level 3 shows a nature icon. Levels 1 and 2 hide it, and any other level
                // leaves the flag as it was.
                switch (equipmentRecordIndexDetail.level)
                {
                    case 1:
                        StandardModel.NatureIconActive = false;
                        break;
                    case 2:
                        StandardModel.NatureIconActive = false;
                        break;
                    case 3:
                        StandardModel.NatureIconActive = true;
                        StandardModel.NatureIcon = UIDataUtils.GetEquipmentNatureIcon(equipmentRecordIndexDetail.nature);
                        break;
                }
                EquipmentRecordIndexDetail equipmentRecordIndexDetail2 = EquipmentRecordIndexDetail.DissectToDetail(marketPurchaseEquip);
                StandardModel.Name = LocalizeUtils.GetEquipmentName(equipmentRecordIndexDetail2, true, false);
                EquipmentType type = EquipmentUtils.GetEquipmentType(equipmentRecordIndexDetail.code);
                EquipmentEffect equipmentEffect = CfgDataCollection.GetEquipmentAttrCfgData().GetEquipmentEffect(type, equipmentRecordIndexDetail.effectIdx);
                float equipmentAttrValue = CfgDataCollection.GetEquipmentAttrCfgData().GetEquipmentAttrValue(equipmentRecordIndexDetail.code, equipmentRecordIndexDetail.level, equipmentRecordIndexDetail.idxInLevel, equipmentRecordIndexDetail.effectIdx);
                // The attribute value is shown as a percentage, so 0.5 becomes +50%.
                string value = " +" + (equipmentAttrValue * 100f).ToString() + "%";
                // The effect always goes into the first row and reuses it when present, so
                // repeated refreshes do not add rows.
                NameValueItem nameValueItem = StandardModel.AttrItemList.GetOrAddItem(0);
                nameValueItem.SetUp(LocalizeUtils.GetEquipmentEffect(equipmentEffect), value);
                // Reclaim cost depends on the equipment type and level, and feeds the recycle icon
                // and amount.
                ResCost reclaim = CfgDataCollection.GetEquipmentSynthesizeCfgData().GetReclaim(type, equipmentRecordIndexDetail2.level);
                StandardModel.RecycleIcon = UIDataUtils.GetCostSprite(reclaim.CostType, false);
                StandardModel.RecycleValue = reclaim.CostValue;
            }
            // The price row is refreshed in both modes, after the result fields are set.
            StandardModel.SetUp(cost);
        }
    }
}
