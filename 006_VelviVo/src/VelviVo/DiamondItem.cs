/*
 * A store entry for an in-app diamond pack. SetUp fills the bindable diamond amount, bonus and
 * icon from an IAPProduct and the player's purchase record. Click asks IAPManager to buy that
 * product by its ProductId.
 */
using UIBinding;
using Dravinix;

namespace VelviVo
{
    public class DiamondItem : BaseIAPItem
    {

        private readonly IntProperty _privateAmountProperty = new ();

        public int Amount
        {
            get => _privateAmountProperty.GetValue();
            set => _privateAmountProperty.SetValue(value);
        }

        private readonly IntProperty _privateAddDiamondProperty = new ();

        public int AddDiamond
        {
            get => _privateAddDiamondProperty.GetValue();
            set => _privateAddDiamondProperty.SetValue(value);
        }

        
        public override void Click()
        {
            IAPManager.PurchaseProduct(iapProduct.ProductId);
        }

        public void SetUp(IAPProduct iapProduct)
        {
            // The bonus comes from the purchase record profile, keyed by the product's PrimaryKey,
            // and is set before base.SetUp runs.
            AddDiamond = Dravinix.ProfileMgr.IAPRecordProfile.DiamondPurchaseReward(iapProduct.PrimaryKey);
            base.SetUp(iapProduct);
            
            // Amount is the product's "R"/"diamond" resource entry.
            var iapRes = iapProduct.GetIAPRes("R", "diamond");
            Amount = iapRes.amount;
            Icon = Dravinix.UIDataUtils.GetIAPDiamondSprite(iapProduct.Index);
        }
    }

}
