/*
 * Runs the general market confirmation popup on the page itself, without a separate model. The
 * item and price arrive through Param, RefreshPage turns the market entry into bindable display
 * values, and OnTapPurchase hands Cost to the purchase workflow. While the page is shown, a
 * UserProfileUpdate listener re-reads the entry's stock and redraws the page. RefreshPage sets
 * shared defaults, lets a switch on k1 override title, attribute text, tab background and current
 * amount per item kind, and then refreshes the Price row from Cost.
 */
using System;
using System.Collections.Generic;
using Dravinix;
using VelviVo;
using UIBinding;
using UnityEngine;

namespace VelviVo
{
    public class PopPage_MarketConfirmPage : AbstractPage
    {
        /// <summary>
        /// Each private binding property holds the value behind the public property of the same
        /// stem; the public setters forward to SetValue so the bound UI updates.
        /// </summary>
        private readonly Property<string> _privateTitleProperty = new Property<string>();
        private readonly BoolProperty _privateIsAttrTypeProperty = new BoolProperty();
        private readonly Property<string> _privateAttrProperty = new Property<string>();
        private readonly IntProperty _privateTimeProperty = new IntProperty();
        private readonly IntProperty _privateLeftStockProperty = new IntProperty();
        private readonly BoolProperty _privateShowNatureIconProperty = new BoolProperty();
        private readonly Property<string> _privateNatureIconProperty = new Property<string>();
        private readonly Property<string> _privateTabIconProperty = new Property<string>();
        private readonly Property<string> _privateIconProperty = new Property<string>();
        private readonly Property<string> _privateIconPlaneProperty = new Property<string>();
        private readonly BoolProperty _privateIsPlaneProperty = new BoolProperty();
        private readonly Property<string> _privateNameProperty = new Property<string>();
        private readonly Vector3Property _privatePriceScaleProperty = new Vector3Property();
        private readonly IntProperty _privateCurrentAmountProperty = new IntProperty();
        private readonly Property<string> _privateCurrentAmountHintProperty = new Property<string>();
        private readonly BoolProperty _privateIsLimitProperty = new BoolProperty();
        /// <summary>
        /// Price row shown with the item. SetUp refreshes it in place while it is non-null rather
        /// than replacing it.
        /// </summary>
        public CostItem Price { get; set; } = new CostItem();
        /// <summary>
        /// Read from Param in OnBringIn. RefreshPage and OnTapPurchase dereference it, so it must
        /// be set before either runs.
        /// </summary>
        public ResCost Cost { get; set; }
        public string K1 { get; set; }
        public string ObjectId { get; set; }
        public string PlaneCode { get; set; }
        /// <summary>
        /// Optional caller callbacks taken from Param. OnSuccess runs from the purchase completion
        /// delegate, and OnFail is passed straight to the workflow.
        /// </summary>
        public event Action OnSuccess;
        public event Action OnFail;
        /// <summary>
        /// Market entry being confirmed, kept so RefreshMarketItem can refresh it and recompute
        /// stock.
        /// </summary>
        private MarketRecItem _marketRecItem;

        public string Title
        {
            get
            {
                return _privateTitleProperty.GetValue();
            }
            set
            {
                // Non-null titles are stored upper-cased through ToTitleUpper, while null is
                // stored as is.
                _privateTitleProperty.SetValue((value != null) ? LocalizeUtils.ToTitleUpper(value) : null);
            }
        }
        public bool IsAttrType
        {
            get
            {
                return _privateIsAttrTypeProperty.GetValue();
            }
            set
            {
                _privateIsAttrTypeProperty.SetValue(value);
            }
        }
        public string Attr
        {
            get
            {
                return _privateAttrProperty.GetValue();
            }
            set
            {
                _privateAttrProperty.SetValue(value);
            }
        }
        public int Time
        {
            get
            {
                return _privateTimeProperty.GetValue();
            }
            set
            {
                _privateTimeProperty.SetValue(value);
            }
        }
        public int LeftStock
        {
            get
            {
                return _privateLeftStockProperty.GetValue();
            }
            set
            {
                _privateLeftStockProperty.SetValue(value);
            }
        }
        public bool ShowNatureIcon
        {
            get
            {
                return _privateShowNatureIconProperty.GetValue();
            }
            set
            {
                _privateShowNatureIconProperty.SetValue(value);
            }
        }
        public string NatureIcon
        {
            get
            {
                return _privateNatureIconProperty.GetValue();
            }
            set
            {
                _privateNatureIconProperty.SetValue(value);
            }
        }
        public string TabIcon
        {
            get
            {
                return _privateTabIconProperty.GetValue();
            }
            set
            {
                _privateTabIconProperty.SetValue(value);
            }
        }
        public string Icon
        {
            get
            {
                return _privateIconProperty.GetValue();
            }
            set
            {
                _privateIconProperty.SetValue(value);
            }
        }
        public string IconPlane
        {
            get
            {
                return _privateIconPlaneProperty.GetValue();
            }
            set
            {
                _privateIconPlaneProperty.SetValue(value);
            }
        }
        public bool IsPlane
        {
            get
            {
                return _privateIsPlaneProperty.GetValue();
            }
            set
            {
                _privateIsPlaneProperty.SetValue(value);
            }
        }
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
        public Vector3 PriceScale
        {
            get
            {
                return _privatePriceScaleProperty.GetValue();
            }
            set
            {
                _privatePriceScaleProperty.SetValue(value);
            }
        }
        public int CurrentAmount
        {
            get
            {
                return _privateCurrentAmountProperty.GetValue();
            }
            set
            {
                _privateCurrentAmountProperty.SetValue(value);
            }
        }
        public string CurrentAmountHint
        {
            get
            {
                return _privateCurrentAmountHintProperty.GetValue();
            }
            set
            {
                _privateCurrentAmountHintProperty.SetValue(value);
            }
        }
        public bool IsLimit
        {
            get
            {
                return _privateIsLimitProperty.GetValue();
            }
            set
            {
                _privateIsLimitProperty.SetValue(value);
            }
        }

        public override void OnBringIn()
        {
            // Registered first so that profile updates during display redraw the page; OnDismiss
            // removes the same handler.
            Messenger.AddListener("UserProfileUpdate", new Messegers.Callback(RefreshMarketItem));
            // Cost and Item are required Param keys and are cast directly, while OnSuccess and
            // OnFail fall back to null when absent.
            Cost = (ResCost)Param["Cost"];
            _marketRecItem = (MarketRecItem)Param["Item"];
            OnSuccess = Param.TryGet<Action>("OnSuccess", null);
            OnFail = Param.TryGet<Action>("OnFail", null);
            // A negative stock marks an unlimited item. For a limited item the remaining count is
            // stock minus rec; for example, stock 5 with rec 2 gives LeftStock 3. Unlimited items
            // leave LeftStock untouched here.
            IsLimit = _marketRecItem.stock >= 0;
            if (IsLimit)
            {
                int leftStock = _marketRecItem.stock - _marketRecItem.rec;
                LeftStock = leftStock;
            }
            RefreshPage(_marketRecItem);
        }

        public override void OnCreate()
        {

        }

        public override void OnDismiss(bool destroyed)
        {
            // A new delegate for the same instance method compares equal to the one added in
            // OnBringIn under delegate equality, which is how it names the listener to remove.
            Messenger.RemoveListener("UserProfileUpdate", new Messegers.Callback(RefreshMarketItem));
        }

        public void OnTapPurchase()
        {
            Singleton<PurchaseWorkflow>.Inst.StartPurchase(Cost, delegate()
            {
                // LeftStock still holds the count from before this purchase, so 1 or less means
                // this buy took the last unit and the popup closes. The caller's OnSuccess still
                // runs afterwards.
                if (LeftStock <= 1)
                {
                    OnTapClose();
                }
                // The event is copied to a local before the null check, so the same delegate is
                // both tested and invoked.
                Action onSuccess = OnSuccess;
                if (onSuccess == null)
                {
                    return;
                }
                onSuccess();
            }, OnFail, null);
        }

        public void RefreshMarketItem()
        {
            // Runs on UserProfileUpdate. Unlike OnBringIn, it recomputes LeftStock without looking
            // at IsLimit, then redraws the whole page from the refreshed entry.
            _marketRecItem.Refresh();
            int num = _marketRecItem.stock - _marketRecItem.rec;
            LeftStock = num;
            RefreshPage(_marketRecItem);
        }

        public void RefreshPage(MarketRecItem marketRecItem)
        {
            // Identity fields are copied first. PlaneCode must be set before Name below, because
            // the plane name lookup reads it.
            K1 = marketRecItem.k1;
            ObjectId = marketRecItem.objectID;
            // Only entries whose k1 is FJ count as planes. They take a texture path and PlaneCode
            // from k2, and every other entry takes a reward icon from resItem.
            IsPlane = (marketRecItem.k1 == "FJ");
            if (IsPlane)
            {
                IconPlane = UIDataUtils.GetPlaneTexturePath(marketRecItem.k2, "");
                PlaneCode = marketRecItem.k2;
            }
            else
            {
                Icon = UIDataUtils.GetRewardIcon(marketRecItem.resItem, true);
            }
            Name = (IsPlane ? LocalizeUtils.GetPlaneFullName(PlaneCode) : LocalizeUtils.GetRewardResName(marketRecItem.resItem));
            // Defaults for every kind. The switch cases override them, and branches that do not,
            // such as AV and the default branch, keep them, for example CurrentAmount -1 and the
            // Bg_equipment4 tab.
            IsAttrType = false;
            TabIcon = "Bg_equipment4";
            Time = marketRecItem.amout;
            CurrentAmount = -1;
            string resId;
            string partsId;
            switch (marketRecItem.k1)
            {
                case "JP":
                case "DD":
                case "ZD":
                    {
                        string objectID = marketRecItem.objectID;
                        // The weapon kinds JP, DD and ZD switch the popup to the attribute text
                        // layout.
                        IsAttrType = true;
                        Dictionary<WeaponPropertyType, float> weaponPropertyShow = CfgDataCollection.GetWeaponPropertyCfgData().GetWeaponPropertyShow(objectID);
                        string attrText = "";
                        // One line is written per shown weapon property. A free weapon shows only
                        // the basic value of the matching plane attribute; otherwise the
                        // property's shown value is added, so basic 10 plus 2.5 displays 12.5.
                        if (CfgDataCollection.GetWeaponPriceCfgData().GetWeaponPrice(objectID).IsFree)
                        {
                            foreach (KeyValuePair<WeaponPropertyType, float> keyValuePair in weaponPropertyShow)
                            {
                                WeaponPropertyType key = keyValuePair.Key;
                                PlaneAttrType type = PlaneAttrCalc.WeaponPropertyTypeToPlaneAttrType(key);
                                attrText = attrText + LocalizeUtils.GetWeaponPropertyName(key) + LanguageManager.GetValue(":") + CfgDataCollection.GetPlaneBasicAttrCfgData().GetBasicAttr(type).ToString() + "\n";
                            }
                        }
                        else
                        {
                            foreach (KeyValuePair<WeaponPropertyType, float> keyValuePair in weaponPropertyShow)
                            {
                                WeaponPropertyType key = keyValuePair.Key;
                                PlaneAttrType type = PlaneAttrCalc.WeaponPropertyTypeToPlaneAttrType(key);
                                attrText = attrText + LocalizeUtils.GetWeaponPropertyName(key) + LanguageManager.GetValue(":") + (CfgDataCollection.GetPlaneBasicAttrCfgData().GetBasicAttr(type) + keyValuePair.Value).ToString() + "\n";
                            }
                        }
                        WeaponProperty weaponProperty = CfgDataCollection.GetWeaponPropertyCfgData().GetWeaponProperty(objectID);
                        // Rare weapons get the Tab_Bg_08 background and all others get Tab_Bg_04.
                        TabIcon = (weaponProperty.IsRare() ? "Tab_Bg_08" : "Tab_Bg_04");
                        // Every line was appended with a trailing newline, so trimming removes the
                        // one after the last entry. An empty property set leaves Attr empty.
                        Attr = attrText.TrimEnd(new char[]
                        {
                            '\n'
                        });
                        // A positive price titles the popup as a weapon purchase, and zero or less
                        // shows the FreeGift title.
                        Title = ((Cost.CostValue > 0) ? LanguageManager.GetValue("MarketBuyWeapon") : LanguageManager.GetValue("FreeGift"));
                        Time = marketRecItem.amout;
                        // For weapons the current amount comes from the weapon profile with the
                        // CurrentAmount hint key, while R and MK read ResHelper and use
                        // CurrentAmount2.
                        CurrentAmount = ProfileMgr.WeaponProfile.GetAmountLeft(objectID);
                        CurrentAmountHint = LanguageManager.GetValue("CurrentAmount");
                        break;
                    }
                case "R":
                    IsAttrType = false;
                    resId = marketRecItem.objectID;
                    TabIcon = "Bg_equipment4";
                    // For paid R entries the title key depends on objectID: gold gives BuyGold,
                    // CKey gives BuyKey and anything else gives MarketBuyChip. A price of zero or
                    // less gives FreeGift.
                    Title = ((Cost.CostValue > 0) ? LanguageManager.GetValue((resId == "gold") ? "BuyGold" : ((resId == "CKey") ? "BuyKey" : "MarketBuyChip")) : LanguageManager.GetValue("FreeGift"));
                    Time = marketRecItem.amout;
                    CurrentAmount = ResHelper.GetResAmount(resId);
                    CurrentAmountHint = LanguageManager.GetValue("CurrentAmount2");
                    break;
                case "MK":
                    IsAttrType = false;
                    partsId = marketRecItem.objectID;
                    TabIcon = "Bg_equipment4";
                    Title = ((Cost.CostValue > 0) ? LanguageManager.GetValue("MarketBuyParts") : LanguageManager.GetValue("FreeGift"));
                    Time = marketRecItem.amout;
                    CurrentAmount = ResHelper.GetResAmount(partsId);
                    CurrentAmountHint = LanguageManager.GetValue("CurrentAmount2");
                    break;
                case "LT":
                    IsAttrType = false;
                    TabIcon = "Bg_equipment4";
                    // LT, LJ and chest get fixed titles whatever the price, and keep CurrentAmount
                    // at -1.
                    Title = LanguageManager.GetValue("MarketBuyCAD");
                    Time = marketRecItem.amout;
                    CurrentAmount = -1;
                    break;
                case "LJ":
                    IsAttrType = false;
                    TabIcon = "Bg_equipment4";
                    Title = LanguageManager.GetValue("BuyPart");
                    Time = marketRecItem.amout;
                    CurrentAmount = -1;
                    break;
                case "chest":
                    IsAttrType = false;
                    TabIcon = "Bg_equipment4";
                    Title = LanguageManager.GetValue("PurchaseScore");
                    Time = marketRecItem.amout;
                    CurrentAmount = -1;
                    break;
                case "AV":
                    // AV only changes the title and keeps the defaults set above.
                    Title = LanguageManager.GetValue("BuyAvatar");
                    break;
                default:
                    // Any other kind builds its title key by prefixing MarketBuy to k1.
                    Title = LanguageManager.GetValue("MarketBuy" + marketRecItem.k1);
                    break;
            }
            // The Price row is refreshed after the switch. A zero price hides the cost icon and
            // shows the localized Free text, while any non-zero value, negatives included, is
            // shown as its number.
            SetUp(Cost);
            Price.CostIconActive = (Cost.CostValue != 0);
            Price.CostValue = ((Cost.CostValue != 0) ? Cost.CostValue.ToString() : LanguageManager.GetValue("Free"));
            // Icon scale for the price depends on the entry's costType.
            PriceScale = UIDataUtils.GetCostSpriteScale(marketRecItem.costType);
        }

        public void SetUp(ResCost cost)
        {
            // A null Price is replaced by a new CostItem, built from cost when one is given.
            // Otherwise the existing item is refreshed, with no arguments when cost is null.
            if (Price == null)
            {
                Price = ((cost == null) ? new CostItem() : new CostItem(cost));
                return;
            }
            if (cost == null)
            {
                Price.Refresh();
                return;
            }
            Price.Refresh(cost);
        }

        public void SetUp(string costType, int value)
        {
            // Wraps the type and value in a new ResCost and applies the rules of the overload
            // above.
            SetUp(new ResCost(costType, value));
        }

        public void OnTapInfo()
        {
            // Only plane entries with a non-empty PlaneCode open the plane info popup in view
            // mode; taps on other entries do nothing.
            if (IsPlane && !string.IsNullOrEmpty(PlaneCode))
            {
                PageMgr.ShowPopPage("PopPage_PlaneInfo", PageParam.Hash(new object[]
                {
                    "planeCode",
                    PlaneCode,
                    "IsViewMode",
                    true
                }));
            }
        }
    }
}
