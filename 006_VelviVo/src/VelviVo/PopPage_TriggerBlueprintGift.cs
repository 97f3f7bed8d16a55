/*
 * Shows a timed gift offer built from one IAP product. OnBringIn loads the product by the
 * "primaryKey" parameter and binds its scale, price, level, expiry text and first reward, then
 * starts a one-second timer. InvokePerSec rebuilds the expiry text on each tick until OnDismiss
 * cancels it. OnTapBuy records the trigger time, starts the purchase and hides the page, and
 * OnTapRwd shows a bubble for the displayed reward.
 */
using BindingCore;
using Dravinix;
using GA;
using Cfg = Dravinix.CfgDataCollection;

namespace VelviVo
{
    public class PopPage_TriggerBlueprintGift : AbstractPage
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

        private readonly UIBinding.Property<string> _privateIconProperty = new UIBinding.Property<string>();
        public string Icon { get => _privateIconProperty.GetValue(); set => _privateIconProperty.SetValue(value, false); }

        private readonly UIBinding.Property<string> _privateAmountProperty = new UIBinding.Property<string>();
        public string Amount { get => _privateAmountProperty.GetValue(); set => _privateAmountProperty.SetValue(value, false); }


        private string _productId;
        private int _primaryKey;
        /// <summary>
        /// First reward of the product, kept so OnTapRwd can show its bubble.
        /// </summary>
        private Dravinix.RewardContentItem _res;
        public override void OnCreate()
        {
            
        }

        public override void OnBringIn()
        {
            // A missing key reads as 0 and is passed to the product lookup unchanged.
            _primaryKey = Param.GetInt("primaryKey", 0);
            var product = Cfg.GetIAPProductCfgData().GetProductByPrimaryKey(_primaryKey);
            _productId = product.ProductId;
            Scale = product.Scale.ToString();
            var leftTime = ProfileMgr.IAPRecordProfile.GetTriggerBlueprintGiftLeftTime(_primaryKey, product.OfferDuringTime);
            TimeTip = LanguageManager.GetValue("ExpireIn") + Dravinix.TimeFormatter.FormatTime(leftTime);
            Price = product.Price;
            IsChinese = LanguageManager.IsChineseSimplified();
            // Level is the key minus 330, e.g. key 333 binds Level 3.
            Level =  _primaryKey - 330;
            // Only the first entry of product.Res is shown.
            _res = product.Res[0];
            Icon = _res.GetRewardIcon(true);
            Amount = _res.k2.GetIAPResAmount(_res.amount);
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
            // Product and remaining time are looked up again on each tick rather than cached from
            // OnBringIn.
            var product = Cfg.GetIAPProductCfgData().GetProductByPrimaryKey(_primaryKey);
            var leftTime = ProfileMgr.IAPRecordProfile.GetTriggerBlueprintGiftLeftTime(_primaryKey, product.OfferDuringTime);
            TimeTip = LanguageManager.GetValue("ExpireIn") + Dravinix.TimeFormatter.FormatTime(leftTime);
        }
        
        private void OnTapBuy()
        {
            // The trigger time is stored before the purchase starts. The purchase gets a null
            // second argument, and the page hides without waiting for a result.
            ProfileMgr.IAPRecordProfile.SetGiftTriggerTime(_primaryKey);
            IAPManager.PurchaseProduct(_productId, null);
            Hide(true);
        }

        private void OnTapRwd()
        {
            ActivityManager.Inst.ShowOARewardBubble(_res, BubbleDirection.UpToLeft);
        }
       
    }
    
}
