/*
 * Shows details of one team store purchase. OnBringIn takes the int "Index" from Param and looks
 * up the matching IAP product of type TeamStore. From it, the page fills the model's diamond
 * amount (from the product's "R"/"diamond" resource), the localized title and a text giving
 * diamonds per red packet and the number of packets. PopPage_TeamGiftInfoModel holds the bound
 * properties. Its GiftIcon and Icon properties are not set in this page.
 */
using System;
using UIBinding;
using UnityEngine;
using Dravinix;
using Dravinix.IAP;

namespace VelviVo
{
    public class PopPage_TeamGiftInfo : AbstractPage<PopPage_TeamGiftInfoModel>
    {
        public override void OnCreate()
        {
            
        }

        public override void OnBringIn()
        {
            // "Index" must be in Param and stored as a boxed int, because it is cast straight to
            // int.
            int index = (int)Param["Index"];
            var product = Dravinix.CfgDataCollection.GetIAPProductCfgData().GetIAPProduct(Dravinix.IAPType.TeamStore, index);
            var diamond = product.GetIAPRes("R", "diamond");

            StandardModel.Diamond = diamond.amount;
            StandardModel.Title = LocalizeUtils.ToTitleUpper(LocalizeUtils.GetIAPName(product.PrimaryKey));
            // The format arguments, in order, are the diamonds in each red packet and then the
            // number of red packets.
            StandardModel.GiftInfo = LanguageManager.GetValue("ContainsDiamonds", IAPProductHelper.GetDiamondsInRedPacket(product) , IAPProductHelper.GetRedPacketCount(product));
        }
        
    }
    
    public class PopPage_TeamGiftInfoModel : AbstractModel
    {
        /// <summary>
        /// The model is built with the page that owns it and passes that page to AbstractModel.
        /// </summary>
        public PopPage_TeamGiftInfoModel(AbstractPage basePage) : base(basePage)
        {
        }

        readonly Property<string> _privateTitleProperty = new Property<string>();
        public string Title
        {
            get { return _privateTitleProperty.GetValue(); }
            set { _privateTitleProperty.SetValue(value); }
        }
        
        private readonly IntProperty _privateDiamondProperty = new IntProperty();
        public int Diamond
        {
            get {
                return _privateDiamondProperty.GetValue();
            }
            set {
                _privateDiamondProperty.SetValue(value);
            }
        }
        
        private readonly Property<string> _privateGiftIconProperty = new Property<string>();
        public string GiftIcon
        {
            get { return _privateGiftIconProperty.GetValue(); }
            set { _privateGiftIconProperty.SetValue(value); }
        }
        
        private readonly Property<string> _privateIconProperty = new Property<string>();
        public string Icon
        {
            get { return _privateIconProperty.GetValue(); }
            set { _privateIconProperty.SetValue(value); }
        }
        
        private readonly Property<string> _privateGiftInfoProperty = new Property<string>();
        public string GiftInfo
        {
            get { return _privateGiftInfoProperty.GetValue(); }
            set { _privateGiftInfoProperty.SetValue(value); }
        }
    }
}
