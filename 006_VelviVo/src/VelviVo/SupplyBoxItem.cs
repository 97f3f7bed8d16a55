/*
 * Shows a store chest bought with in-game currency. SetUp turns the chest config's price type and
 * value into a ResCost and sets the name and icon, and Click opens the buy popup with the stored
 * chest id.
 */
using Dravinix;

namespace VelviVo {
    public class SupplyBoxItem : BaseStoreItem {
        private int chestId;

        [UIBinding("ItemBase_Object")]
        public string ItemBase {
            get => _privateItemBaseProperty.GetValue(); set => _privateItemBaseProperty.SetValue(value); }
        private readonly UIBinding.Property<string> _privateItemBaseProperty = new UIBinding.Property<string>();

        public override void Click() {
            PageMgr.ShowPopPage("PopPage_BuyStoreChestPage",
                PageParam.Hash(
                    "ChestId", chestId));
        }

        public void SetUp(int chestId) {
            this.chestId = chestId;
            ChestBasicCfgInfo basicChestInfo =
                CfgDataCollection.GetChestCfgData().GetChestBasicCfgInfo(chestId);
            ResCost costInfo = new ResCost(string.Empty, 0);

            // Any price type other than gold is charged as diamond, so an unknown type still gets
            // a price.
            switch (basicChestInfo.priceType) {
                case "gold":
                    costInfo.SetValue("gold", basicChestInfo.priceValue);
                    break;
                case "diamond":
                    costInfo.SetValue("diamond", basicChestInfo.priceValue);
                    break;
                default:
                    costInfo.SetValue("diamond", basicChestInfo.priceValue);
                    break;
            }

            this.ItemName = LanguageManager.GetValue("ChestName_" + chestId.ToString());
            this.ItemIcon = UIDataUtils.GetChestIcon(chestId);
            // Chests are always passed to the base setup as purchasable.
            this.SetUp(costInfo, true);
        }
    }
} //namespace VelviVo
