/*
 * Shows a timed gift offer for one IAP product with its full reward list. OnBringIn loads the
 * product by the "primaryKey" parameter, binds scale, price, level and expiry text, and fills
 * ResList with one PopGiftResItem per reward. A one-second timer started there rebuilds the expiry
 * text through InvokePerSec until OnDismiss cancels it. OnTapBuy records the trigger time, starts
 * the purchase and hides the page.
 */
using BindingCore;
using Dravinix;
using GA;
using Cfg = Dravinix.CfgDataCollection;

namespace VelviVo
{
    public class PopPage_TriggerResearchGift : AbstractPage
    {
        private readonly UIBinding.Property<int> _privateLevelProperty = new UIBinding.Property<int>();
        public int Level { get => _privateLevelProperty.GetValue(); set => _privateLevelProperty.SetValue(value, false); }

        private readonly UIBinding.Property<bool> _privateIsChineseProperty = new UIBinding.Property<bool>();
        public bool IsChinese { get => _privateIsChineseProperty.GetValue(); set => _privateIsChineseProperty.SetValue(value, false); }

        private readonly UIBinding.Property<string> _privateScaleProperty = new UIBinding.Property<string>();
        public string Scale { get => _privateScaleProperty.GetValue(); set => _privateScaleProperty.SetValue(value, false); }

        private readonly UIBinding.Property<string> _privateTimeTipProperty = new UIBinding.Property<string>();
        public string TimeTip { get => _privateTimeTipProperty.GetValue(); set => _privateTimeTipProperty.SetValue(value, false); }

        private readonly UIBinding.Property<string> _privatePriceProperty = new UIBinding.Property<string>();
        public string Price { get => _privatePriceProperty.GetValue(); set => _privatePriceProperty.SetValue(value, false); }

        /// <summary>
        /// Reward rows bound to the view, one per entry of product.Res.
        /// </summary>
        private readonly UIBinding.Collection<PopGiftResItem> _privateResList = new UIBinding.Collection<PopGiftResItem>();
        public UIBinding.Collection<PopGiftResItem> ResList => _privateResList;


        private string _productId;
        private int _primaryKey;
        public override void OnCreate()
        {
            
        }

        public override void OnBringIn()
        {
            _primaryKey = Param.GetInt("primaryKey", 0);
            var product = Cfg.GetIAPProductCfgData().GetProductByPrimaryKey(_primaryKey);
            _productId = product.ProductId;
            Scale = product.Scale.ToString();
            var leftTime = ProfileMgr.IAPRecordProfile.GetTriggerResearchGiftLeftTime(_primaryKey, product.OfferDuringTime);
            TimeTip = LanguageManager.GetValue("ExpireIn") + Dravinix.TimeFormatter.FormatTime(leftTime);
            Price = product.Price;
            IsChinese = LanguageManager.IsChineseSimplified();
            // Level is the key minus 334, e.g. key 336 binds Level 2.
            Level =  _primaryKey - 334;
            for (int i = 0; i < product.Res.Count; i++)
            {
                var rewardItem = product.Res[i];
                // Row i is taken from ResList by index and set up from reward i, so the rows
                // follow the order of product.Res.
                UIBinding.UIBindingHelper.GetItem<PopGiftResItem>(i, ResList).Setup(rewardItem);
            }
            // Runs InvokePerSec at once and then every second. The method is named by a string, so
            // renaming it stops the timer.
            InvokeRepeating("InvokePerSec", 0, 1);
        }

        public override void OnDismiss(bool destroyed)
        {
            CancelInvoke("InvokePerSec");
        }

        private void InvokePerSec()
        {
            var product = Cfg.GetIAPProductCfgData().GetProductByPrimaryKey(_primaryKey);
            // Remaining time is recomputed from the product's OfferDuringTime on each tick.
            var leftTime = ProfileMgr.IAPRecordProfile.GetTriggerResearchGiftLeftTime(_primaryKey, product.OfferDuringTime);
            TimeTip = LanguageManager.GetValue("ExpireIn") + Dravinix.TimeFormatter.FormatTime(leftTime);
        }
        
        private void OnTapBuy()
        {
            // Trigger time is stored before the purchase starts, and the page hides right away
            // without waiting for the purchase result.
            ProfileMgr.IAPRecordProfile.SetGiftTriggerTime(_primaryKey);
            IAPManager.PurchaseProduct(_productId, null);
            Hide(true);
        }

        
    }
    
}
