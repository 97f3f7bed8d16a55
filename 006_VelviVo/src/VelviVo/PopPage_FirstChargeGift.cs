/*
 * Shows a one-time gift offer and keeps its countdown text updated once a second until the page is
 * dismissed. On each bring-in it picks one of two IAP product keys, then fills the bound title
 * index, price, scale, countdown and reward list from that product's config. The key comes from
 * the "code" page parameter when one is given, otherwise from the first first-purchase plane code
 * that the player owns or has sold. Buying checks the purchase record for that key, and a purchase
 * starts only when the profile conditions in OnTapBuy hold. PopGiftResItem is the per-reward list
 * entry: it formats an icon and amount and shows a reward bubble when clicked.
 */
using UnityEngine;
using UnityEngine.UI;
using Dravinix;
using DarkTonic.MasterAudio;
using UIBinding;

namespace VelviVo
{
    public class PopPage_FirstChargeGift : AbstractPage
    {

        public int TitleIndex
        {
            get { return _privateTitleIndexProperty.GetValue(); }
            set { _privateTitleIndexProperty.SetValue(value, false); }
        }
        public string Scale
        {
            get { return _privateScaleProperty.GetValue(); }
            set { _privateScaleProperty.SetValue(value, false); }
        }
        public string TimeTip
        {
            get { return _privateTimeTipProperty.GetValue(); }
            set { _privateTimeTipProperty.SetValue(value, false); }
        }
        public string Price
        {
            get { return _privatePriceProperty.GetValue(); }
            set { _privatePriceProperty.SetValue(value, false); }
        }
        public Collection<PopGiftResItem> ResList
        {
            get { return _privateResList; }
        }

        private readonly Property<int> _privateTitleIndexProperty = new Property<int>();
        private readonly Property<string> _privateScaleProperty = new Property<string>();
        private readonly Property<string> _privateTimeTipProperty = new Property<string>();
        private readonly Property<string> _privatePriceProperty = new Property<string>();
        private readonly Collection<PopGiftResItem> _privateResList = new Collection<PopGiftResItem>();

        private string _productId;
        private int _primaryKey;
        private bool _inReview;
        /// <summary>
        /// Product primary keys: index 0 is used when the chosen code is "A301", and index 1 for
        /// every other code, including null. TitleIndex below compares against the literal 328, so
        /// these two must be kept in step.
        /// </summary>
        private readonly int[] _firstChargeGiftKeys = new int[] { 328, 329 };
        public override void OnCreate()
        {
            
        }
        public override void OnBringIn()
        {
            
            string code = null;
            string loginCode = Param.TryGet<string>("code", null);
            // A non-empty "code" parameter puts the page into _inReview mode, where that code is
            // used directly and the countdown shows a fixed value.
            _inReview = !string.IsNullOrEmpty(loginCode);
            if (_inReview)
            {
                code = loginCode;
            }
            else
            {
                string[] firstPurchasePlaneCode = PlaneProfile.FirstPurchasePlaneCode;
                // Takes the first code in FirstPurchasePlaneCode order that is owned or marked as
                // sold. If none matches, code stays null and the second key is chosen.
                for (int i = 0; i < firstPurchasePlaneCode.Length; i++)
                {
                    string s = firstPurchasePlaneCode[i];
                    if (ProfileMgr.PlaneProfile.IsPlaneOwned(s) || ProfileMgr.GameEtcProfile.IsSelledPlane(s))
                    {
                        code = s;
                        break;
                    }
                }
            }
            
            int key = code == "A301" ? _firstChargeGiftKeys[0] : _firstChargeGiftKeys[1];
            _primaryKey = key;
            // Combines two choices: key 328 gives 0 and the other key gives 2, plus 1 when the
            // language is not Simplified Chinese. For example, key 329 in English yields 3, and
            // the range is 0 to 3.
            TitleIndex = (key == 328 ? 0 : 2) + (LanguageManager.IsChineseSimplified() ? 0 : 1);
            var product = CfgDataCollection.GetIAPProductCfgData().GetProductByPrimaryKey(key);
            _productId = product.ProductId;
            Scale = product.Scale.ToString();
            // In _inReview mode a constant 86400 is formatted instead of the profile's remaining
            // offer time computed from OfferDuringTime.
            double time = _inReview? 86400 : ProfileMgr.IAPRecordProfile.GetFirstChargeGiftLeftTime(product.OfferDuringTime);
            TimeTip = LanguageManager.GetValue("EndsIn") + TimeFormatter.FormatTime(time, TimeFormatter.TimeUnitType.DHMS_Long);
            Price = product.Price;
            for (int i = 0; i < product.Res.Count; i++)
            {
                RewardContentItem Res = product.Res[i];
                // Entries are taken by index so that existing items are set up again.
                // RemoveMoreoutItem then drops entries past product.Res.Count, which matters when
                // an earlier showing had more rewards.
                var item = UIBindingHelper.GetItem(i, ResList);
                item.Setup(Res);
            }
            UIBindingHelper.RemoveMoreoutItem(ResList, product.Res.Count);
            // Starts at once and repeats every second. The method is named by a string, so
            // renaming InvokePerSec also means changing the CancelInvoke call in OnDismiss.
            InvokeRepeating("InvokePerSec", 0, 1);
        }
        public override void OnDismiss(bool destroyed)
        {
            CancelInvoke("InvokePerSec");
        }

        private void InvokePerSec()
        {
            // Looks the product up again by the _primaryKey chosen in OnBringIn.
            var product = CfgDataCollection.GetIAPProductCfgData().GetProductByPrimaryKey(_primaryKey);

            double time = _inReview ? 86400 : ProfileMgr.IAPRecordProfile.GetFirstChargeGiftLeftTime(product.OfferDuringTime);
            TimeTip = LanguageManager.GetValue("EndsIn") + TimeFormatter.FormatTime(time, TimeFormatter.TimeUnitType.DHMS_Long);
        }

        private void OnTapBuy()
        {
            // Any recorded purchase of this key ends the tap with the SoldOut tip.
            int buyCount = ProfileMgr.IAPRecordProfile.GetBuyCount(_primaryKey);
            if (buyCount>0)
            {
                MonoSingletonAC<TipsMgr>.Inst.Create("SoldOut");
                return;
            }
            // The purchase starts only if both the version flag and first-purchase-plane ownership
            // hold, or if ShowOfferSetInReview allows this key. Otherwise the tap does nothing and
            // the page stays open.
            if ((ProfileMgr.GameEtcProfile.IsBuyIAPAfterVersion160&&ProfileMgr.PlaneProfile.HaveFirstPurchasePlane)||ProfileMgr.GameFunctionProfile.ShowOfferSetInReview(_primaryKey))
            {
                IAPManager.PurchaseProduct(_productId);
                Hide();
            }

        }
    }

    public class PopGiftResItem : ItemContext
    {
        private RewardContentItem _res;

        public string Icon
        {
            get { return _privateIconProperty.GetValue(); }
            set { _privateIconProperty.SetValue(value, false); }
        }
        public string Icon2
        {
            get { return _privateIcon2Property.GetValue(); }
            set { _privateIcon2Property.SetValue(value, false); }
        }
        public string Icon3
        {
            get { return _privateIcon3Property.GetValue(); }
            set { _privateIcon3Property.SetValue(value, false); }
        }
        public string Amt
        {
            get { return _privateAmtProperty.GetValue(); }
            set { _privateAmtProperty.SetValue(value, false); }
        }
        public bool IsBp
        {
            get { return _privateIsBpProperty.GetValue(); }
            set { _privateIsBpProperty.SetValue(value, false); }
        }

        private readonly Property<string> _privateIconProperty = new Property<string>();
        private readonly Property<string> _privateIcon2Property = new Property<string>();
        private readonly Property<string> _privateIcon3Property = new Property<string>();
        private readonly Property<string> _privateAmtProperty = new Property<string>();
        private readonly Property<bool> _privateIsBpProperty = new Property<bool>();

        public override void Click()
        {
            
            
            MonoSingletonAC<ActivityManager>.Inst.ShowOARewardBubble(_res);
        }
        /// <summary>
        /// Stores the reward for Click. "BP" and "LT" rewards get an "x" prefix on the amount and
        /// have Icon2 and Icon3 copied from Icon; for other rewards those two icons are not touched
        /// here.
        /// </summary>
        public void Setup(RewardContentItem res)
        {
            _res = res;
            IsBp = res.k1=="BP"|| res.k1 == "LT";
            Icon = UIDataUtils.GetRewardIcon(res,true);
            Amt = IsBp ? $"x{res.amount}": res.amount.ToString();
            if (IsBp)
            {
                Icon2 = Icon;
                Icon3 = Icon;
            }
        }
    }
}
