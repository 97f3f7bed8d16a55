/*
 * Shows a team gift pack bought with real money. SetUp loads the product by type and index and
 * shows its diamond amount and red packet count, and Click buys it directly with no checks.
 */
using Dravinix;

namespace VelviVo {
    public class TeamGiftItem : BaseIAPItem {
        [UIBinding("Diamond_Text")]
        public int Diamond
        { get => _privateDiamondProperty.GetValue(); set => _privateDiamondProperty.SetValue(value); }
        private readonly UIBinding.IntProperty _privateDiamondProperty = new UIBinding.IntProperty();

        [UIBinding("RedPacket_Text")]
        public int RedPackat
        { get => _privateRedPackatProperty.GetValue(); set => _privateRedPackatProperty.SetValue(value); }
        private readonly UIBinding.IntProperty _privateRedPackatProperty = new UIBinding.IntProperty();

        public override void Click() {
            IAPManager.PurchaseProduct(iapProduct.ProductId);
        }

        public void OnTapInfo() {
            // The info page gets the product index minus one, so product index 1 opens entry 0.
            PageMgr.ShowPopPage("PopPage_TeamGiftInfo", PageParam.Hash(
                "Index", iapProduct.Index - 1));
        }

        public void SetUp(IAPType iapType, int index) {
            var teamGiftIap = CfgDataCollection.GetIAPProductCfgData().GetIAPProduct(iapType, index);
            var diamondGift = teamGiftIap.GetIAPRes("R", "diamond");
            RedPackat = Dravinix.IAP.IAPProductHelper.GetRedPacketCount(teamGiftIap);
            // The product must contain a diamond reward, since its amount is read with no null
            // check.
            Diamond = diamondGift.amount;
            SetUp(teamGiftIap);
            Icon = UIDataUtils.GetTeamGiftIcon(teamGiftIap.Index);
        }
    }
} //namespace VelviVo
