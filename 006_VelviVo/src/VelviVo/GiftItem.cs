/*
 * Binds store gift cards for triggered offers to their views. ExchangeGiftRewardContext only holds
 * one-way display values for a reward row. The two trigger gift items follow the same path: SetUp
 * loads the product by primary key, runs the base setup, localizes the name, compares a purchase
 * count with LimitCnt to set Purchased, and fills the reward display. Click then either refuses a
 * sold-out gift or stamps the trigger time and starts the purchase. The two items differ in where
 * the count comes from, and in showing one reward versus the full reward list.
 */
using UnityEngine;
using UnityEngine.UI;
using UIBinding;
using Dravinix;
using DG.Tweening;

namespace VelviVo
{
    /// <summary>
    /// Holds only values the view reads: icon, icon scale, amount and its position, and particle
    /// name. Nothing in this class sets them.
    /// </summary>
    public class ExchangeGiftRewardContext : ItemContext
    {
#region Binding binding
        [AddComponentMenu("")]public readonly Property<string> _privateRewardIconProperty = new Property<string>();
        [ViewProperty("RewardIcon", BindingMode.OneWayToView)]
        public string RewardIcon
        {
            get { return _privateRewardIconProperty.GetValue(); }
            set { _privateRewardIconProperty.SetValue(value); }
        }
        [AddComponentMenu("")]public readonly Vector3Property _privateIconScaleProperty = new Vector3Property();
        [ViewProperty("IconScale", BindingMode.OneWayToView)]
        public Vector3 IconScale
        {
            get { return _privateIconScaleProperty.GetValue(); }
            set { _privateIconScaleProperty.SetValue(value); }
        }
        [AddComponentMenu("")]public readonly IntProperty _privateAmtProperty = new IntProperty();
        [ViewProperty("Amt", BindingMode.OneWayToView)]
        public int Amt
        {
            get { return _privateAmtProperty.GetValue(); }
            set { _privateAmtProperty.SetValue(value); }
        }
        [AddComponentMenu("")]public readonly Vector2Property _privateAmtPosProperty = new Vector2Property();
        [ViewProperty("AmtPos", BindingMode.OneWayToView)]
        public Vector2 AmtPos
        {
            get { return _privateAmtPosProperty.GetValue(); }
            set { _privateAmtPosProperty.SetValue(value); }
        }
        [AddComponentMenu("")]private readonly Property<string> _privateParticleNameProperty = new Property<string>();
        [ViewProperty("ParticleName", BindingMode.OneWayToView)]
        public string ParticleName
        {
            get { return _privateParticleNameProperty.GetValue(); }
            set { _privateParticleNameProperty.SetValue(value); }
        }
#endregion

    }
    
    public class TriggerBlueprintGiftItem : BaseIAPItem
    {
#region Binding binding
        [AddComponentMenu("")]private readonly Property<float> _privateScaleProperty = new Property<float>();
        [ViewProperty("Scale")]
        public float Scale
        {
            get { return _privateScaleProperty.GetValue(); }
            set { _privateScaleProperty.SetValue(value); }
        }
        [AddComponentMenu("")]private readonly Property<bool> _privatePurchasedProperty = new Property<bool>();
        [ViewProperty("Purchased")]
        public bool Purchased
        {
            get { return _privatePurchasedProperty.GetValue(); }
            set { _privatePurchasedProperty.SetValue(value); }
        }
        [AddComponentMenu("")]private readonly Property<string> _privateIconProperty = new Property<string>();
        [ViewProperty("Icon")]
        public string Icon
        {
            get { return _privateIconProperty.GetValue(); }
            set { _privateIconProperty.SetValue(value); }
        }
        [AddComponentMenu("")]private readonly Property<string> _privateAmountProperty = new Property<string>();
        [ViewProperty("Amount")]
        public string Amount
        {
            get { return _privateAmountProperty.GetValue(); }
            set { _privateAmountProperty.SetValue(value); }
        }
#endregion

        public void SetUp(int primaryKey)
        {
            // Kept on the item so Click can later read the primary key and product id.
            iapProduct = CfgDataCollection.GetIAPProductCfgData().GetProductByPrimaryKey(primaryKey);
            SetUp(iapProduct);
            Name = LanguageManager.GetValue("IAP_" + primaryKey);
            var purchaseTime = ProfileMgr.IAPRecordProfile.GetBuyCount(primaryKey);
            // Sold out once the count reaches the limit: LimitCnt 2 with 2 buys gives true, and
            // with 1 buy gives false.
            Purchased = purchaseTime >= iapProduct.LimitCnt;
            Scale = iapProduct.Scale;
            var resList = iapProduct.GetIAPResAsList();
            // Only the first reward is shown; an empty reward list makes this index throw.
            Icon = UIDataUtils.GetRewardIcon(resList[0], true);
            // The amount text gets an "x" prefix, so a formatted amount of 500 shows as "x500".
            Amount = "x" + UIDataUtils.GetIAPResAmount(resList[0].k2, resList[0].amount);
        }

        private void Click()
        {
            if (Purchased)
            {
                TipsMgr.Inst.Create("SoldOut");
                return;
            }
            // The trigger time is stamped before the purchase request starts, so it is recorded
            // even if the purchase does not complete.
            ProfileMgr.IAPRecordProfile.SetGiftTriggerTime(iapProduct.PrimaryKey);

            IAPManager.PurchaseProduct(iapProduct.ProductId);
        }
        
    }
    
    
    public class TriggerResearchGiftItem : BaseIAPItem
    {
#region Binding binding
        [AddComponentMenu("")]private readonly Property<string> _privateBuyTipProperty = new Property<string>();
        [ViewProperty("BuyTip")]
        public string BuyTip
        {
            get { return _privateBuyTipProperty.GetValue(); }
            set { _privateBuyTipProperty.SetValue(value); }
        }
        [AddComponentMenu("")]private readonly Property<float> _privateScaleProperty = new Property<float>();
        [ViewProperty("Scale")]
        public float Scale
        {
            get { return _privateScaleProperty.GetValue(); }
            set { _privateScaleProperty.SetValue(value); }
        }
        /// <summary>
        /// The view gets one entry per reward. The collection instance itself never changes; only
        /// its items are filled.
        /// </summary>
        [ViewProperty("ResList",BindingMode.OneWayToView)]
        [AddComponentMenu("")]private readonly Collection<GiftResItem> _privateResList = new Collection<GiftResItem>();
        public Collection<GiftResItem> ResList
        {
            get { return _privateResList; }
        }
        [AddComponentMenu("")]private readonly Property<bool> _privatePurchasedProperty = new Property<bool>();
        [ViewProperty("Purchased")]
        public bool Purchased
        {
            get { return _privatePurchasedProperty.GetValue(); }
            set { _privatePurchasedProperty.SetValue(value); }
        }
#endregion

        public void SetUp(int primaryKey)
        {
            iapProduct = CfgDataCollection.GetIAPProductCfgData().GetProductByPrimaryKey(primaryKey);
            SetUp(iapProduct);
            Name = LanguageManager.GetValue("IAP_" + primaryKey);
            // This gift counts purchases through the trigger-research record, not the general buy
            // count used by the blueprint gift.
            var purchaseTime = ProfileMgr.IAPRecordProfile.GetTriggerResearchGiftCnt(primaryKey);
            Purchased = purchaseTime >= iapProduct.LimitCnt;
            // The tip gets the remaining buys and the limit: LimitCnt 3 with 1 recorded gives 2
            // and 3.
            BuyTip =  LanguageManager.GetValue("PackagePurchaseLimit",iapProduct.LimitCnt - purchaseTime, iapProduct.LimitCnt);
            Scale = iapProduct.Scale;
            var resList = iapProduct.GetIAPResAsList();
            // Fills slot i of ResList for each reward in order, icon first and then the formatted
            // amount. Slots are looked up by index, so rows line up with the reward list.
            for (int i = 0, len = resList.Count; i < len; i++)
            {
                var item = UIBindingHelper.GetItem<GiftResItem>(i, ResList);
                item.Icon = UIDataUtils.GetRewardIcon(resList[i], true);
                item.Amt = UIDataUtils.GetIAPResAmount(resList[i].k2, resList[i].amount);
            }
        }

        /// <summary>
        /// Same flow as the blueprint gift: show the sold-out tip, or else stamp the trigger time
        /// and then purchase.
        /// </summary>
        private void Click()
        {
            if (Purchased)
            {
                TipsMgr.Inst.Create("SoldOut");
                return;
            }
            ProfileMgr.IAPRecordProfile.SetGiftTriggerTime(iapProduct.PrimaryKey);

            IAPManager.PurchaseProduct(iapProduct.ProductId);
        }
        
    }
}
