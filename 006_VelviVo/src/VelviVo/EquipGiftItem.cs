/*
 * Shows one equipment gift in the store and starts its purchase. SetUp(primaryKey, cat) loads the
 * product config, fills the bound fields, and marks the gift sold out once the buy count reaches
 * the limit. For a nature other than None, it also rewrites the first reward's key to build a
 * nature-specific icon and amount. Click and OnTapInfo then use the state SetUp left behind:
 * Purchased, the product and the stored nature.
 */
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;
using UIBinding;
using Dravinix;
using DG.Tweening;
using Dravinix.IAP;

namespace VelviVo
{
    public class EquipGiftItem : BaseIAPItem
    {
#region Binding binding
        /// <summary>
        /// Each bound value sits in a Property whose setter pushes the change to the view named in
        /// ViewProperty; the public wrapper only forwards to it.
        /// </summary>
        [AddComponentMenu("")]public readonly Property<string> _privateScaleProperty = new Property<string>();
        [ViewProperty("Scale")]
        public string Scale
        {
            get { return _privateScaleProperty.GetValue(); }
            set { _privateScaleProperty.SetValue(value); }
        }
        [AddComponentMenu("")]public readonly Property<string> _privateSubNameProperty = new Property<string>();
        [ViewProperty("SubName")]
        public string SubName
        {
            get { return _privateSubNameProperty.GetValue(); }
            set { _privateSubNameProperty.SetValue(value); }
        }
        [AddComponentMenu("")]public readonly Property<bool> _privatePurchasedProperty = new Property<bool>();
        [ViewProperty("Purchased")]
        public bool Purchased
        {
            get { return _privatePurchasedProperty.GetValue(); }
            set { _privatePurchasedProperty.SetValue(value); }
        }
        [AddComponentMenu("")]private readonly Property<string> _privateEquipIconProperty = new Property<string>();
        [ViewProperty("EquipIcon")]
        public string EquipIcon
        {
            get { return _privateEquipIconProperty.GetValue(); }
            set { _privateEquipIconProperty.SetValue(value); }
        }
        [AddComponentMenu("")]private readonly Property<int> _privateNumProperty = new Property<int>();
        [ViewProperty("Num")]
        public int Num
        {
            get { return _privateNumProperty.GetValue(); }
            set { _privateNumProperty.SetValue(value); }
        }
        [AddComponentMenu("")]public readonly Property<string> _privateBuyTipProperty = new Property<string>();
        [ViewProperty("BuyTip")]
        public string BuyTip
        {
            get { return _privateBuyTipProperty.GetValue(); }
            set { _privateBuyTipProperty.SetValue(value); }
        }
#endregion
        public override void Click()
        {
            // A sold-out gift shows the SoldOut tip and never reaches the purchase call.
            if (Purchased)
            {
                TipsMgr.Inst.Create("SoldOut");
                return;
            }
            IAPManager.PurchaseProduct(iapProduct.ProductId);

        }

        public void OnTapInfo() {
            PageMgr.ShowPopPage("PopPage_StoreGiftInfo", PageParam.Hash("Title" , Name ,"GoodsItem" , iapProduct.GetIAPResAsList(),"equipNat", _cat));
        }

        /// <summary>
        /// The nature passed to the last SetUp, reused by OnTapInfo; it stays 0 until SetUp runs.
        /// </summary>
        private int _cat;
        public void SetUp(int primaryKey, int cat) {
            this._cat = cat;
            var product = CfgDataCollection.GetIAPProductCfgData().GetProductByPrimaryKey(primaryKey);
            // Invariant culture keeps a decimal point in the lookup key, so a scale of 1.5 always
            // looks up "1.5", whatever the device locale.
            Scale = LanguageManager.GetValue(product.Scale.ToString(CultureInfo.InvariantCulture));
            // The base setup runs before the lines below, which read iapProduct and Name.
            SetUp(product);
            
            //名字
            SubName = LanguageManager.GetValue("IAPAttr_" + primaryKey);
            //礼包购买记录
            
            int leftTime = iapProduct.LimitCnt - ProfileMgr.IAPRecordProfile.GetBuyCount(primaryKey);
            // With LimitCnt 1 and one recorded buy, leftTime is 0 and the gift shows as purchased.
            Purchased = leftTime <= 0;

            if (cat != (int)EquipmentNature.None)
            {
                Name = Name + "(" + LocalizeUtils.GetEquipmentNature((EquipmentNature)cat) + ")";
                // Only the first reward entry is specialised, so the displayed icon and amount
                // come from Res[0] alone.
                // The replaced k1 goes into a copy, so the product's own reward keeps its "X".
                var resBase = product.Res[0];
                // For cat 3, a key "EquipX" becomes "Equip3"; k2, amount and extraTag carry over
                // unchanged.
                resBase = new RewardContentItem(resBase.k1.Replace("X", cat.ToString()), resBase.k2, resBase.amount, resBase.extraTag);

                EquipIcon = UIDataUtils.GetRewardIcon(resBase, false);
                Num = resBase.amount;
            }


            
        }

        
    }
}
