/*
 * Shows a purchase dialog for ammunition of one weapon, picked by a code passed in the page
 * parameters. OnBringIn stores the code and calls Refresh, which loads the price, any discount and
 * the property list, updates the owned amount, then runs RefreshChunk, which recomputes the price
 * through RefreshPrice. The plus and minus buttons move a quantity multiplier between 1 and 10 and
 * rerun the same price path. Buying multiplies the unit cost by that multiplier, and the profile
 * purchase calls Refresh again so the shown amounts follow the new state.
 */
using System;
using GA;
using Photon.Modules;
using UnityEngine;
using UnityEngine.UI;
using Dravinix;
using Dravinix.Base.EF5;

namespace VelviVo
{
    /// <summary>
    /// <p> @Fields code description</p>
    /// <p> @UI path SubScenes/PopScene_0_10|Canvas|PopPage_BuyWeapon</p>
    /// <p> @See <see cref="AbstractPage"/></p>
    /// </summary>
    [AutoAssign]
    public class PopPage_BuyWeapon : AbstractPage
    {
        /// <summary>
        /// Weapon code read in OnBringIn; every lookup below is keyed by it, and Refresh updates
        /// nothing while it is null or empty.
        /// </summary>
        private string _weaponCode;
        /// <summary>
        /// Base price from config; its cost type is used for the currency check and icon even when
        /// a discount supplies the amounts.
        /// </summary>
        private WeaponPrice _wPrice;

        /// <summary>
        /// Discount for the current weapon, or null; when set, RefreshPrice and OnTapPurchase take
        /// the amount and cost value from it instead of _wPrice.
        /// </summary>
        private WeaponDiscountInfo _discountInfo;

        /// <p> VU (cacheable) </p>
        public string Title
        {
            get => _privateTitleProperty.GetValue();
            set => _privateTitleProperty.SetValue(value);
        }
        
        private readonly UIBinding.Property<string> _privateTitleProperty = new UIBinding.Property<string>();


        /// <p> VU (cacheable) </p>
        public string Icon
        {
            get => _privateIconProperty.GetValue();
            set => _privateIconProperty.SetValue(value);
        }

        private readonly UIBinding.Property<string> _privateIconProperty = new UIBinding.Property<string>();

        /// <p> VU (cacheable) </p>
        public string Attr
        {
            get => _privateAttrProperty.GetValue();
            set => _privateAttrProperty.SetValue(value);
        }

        private readonly UIBinding.Property<string> _privateAttrProperty = new UIBinding.Property<string>();

        /// <p> VU (cacheable) </p>
        public int CostVal
        {
            get => _privateCostValProperty.GetValue();
            set => _privateCostValProperty.SetValue(value);
        }
        
        private readonly UIBinding.IntProperty _privateCostValProperty = new UIBinding.IntProperty();

        /// <p> VU (cacheable) </p>
        public bool MoneyEnough
        {
            get => _privateMoneyEnoughProperty.GetValue();
            set => _privateMoneyEnoughProperty.SetValue(value);
        }
        
        private readonly UIBinding.BoolProperty _privateMoneyEnoughProperty = new UIBinding.BoolProperty();


        /// <p> VU (cacheable) </p>
        public string CostIcon
        {
            get => _privateCostIconProperty.GetValue();
            set => _privateCostIconProperty.SetValue(value);
        }

        private readonly UIBinding.Property<string> _privateCostIconProperty = new UIBinding.Property<string>();

        /// <p> VU (cacheable) </p>
        public string PurchaseAmount
        {
            get => _privatePurchaseAmountProperty.GetValue();
            set => _privatePurchaseAmountProperty.SetValue(value);
        }

        private readonly UIBinding.Property<string> _privatePurchaseAmountProperty = new UIBinding.Property<string>();
        
        /// <p> VU (cacheable) </p>
        public int CurrentAmount
        {
            get => _privateCurrentAmountProperty.GetValue();
            set => _privateCurrentAmountProperty.SetValue(value);
        }
        
        private readonly UIBinding.IntProperty _privateCurrentAmountProperty = new UIBinding.IntProperty();

        public string ActiveTag
        {
            get => _privateActiveTagProperty.GetValue();
            set => _privateActiveTagProperty.SetValue(value);
        }

        private readonly UIBinding.Property<string> _privateActiveTagProperty = new UIBinding.Property<string>();

        /// <p> VU (cacheable) </p>
        public bool IsMax
        {
            get => _privateIsMaxProperty.GetValue();
            set => _privateIsMaxProperty.SetValue(value);
        }
        
        private readonly UIBinding.BoolProperty _privateIsMaxProperty = new UIBinding.BoolProperty();

        /// <p> VU (cacheable) </p>
        public bool IsMin
        {
            get => _privateIsMinProperty.GetValue();
            set => _privateIsMinProperty.SetValue(value);
        }
        
        private readonly UIBinding.BoolProperty _privateIsMinProperty = new UIBinding.BoolProperty();
        
        /// <summary>
        /// Quantity multiplier for one purchase. Refresh lifts it from 0 to 1, the buttons keep it
        /// within 1 to 10, and OnBringIn does not reset it, so a reused instance keeps the last
        /// choice.
        /// </summary>
        private int chunk;


        /// <p> @method code description</p>
        /// <p> @UI path SubScenes/PopScene_0_10|Canvas|PopPage_BuyWeapon </p>
        /// <p> @Timing Called after install to Scene -> Awake |-> stay active </p>
        /// <p> @See <see cref="PageMgr"/></p>
        public override void OnCreate()
        {
        }

        
        /// <p> @method code description</p>
        /// <p> @UI path SubScenes/PopScene_0_10|Canvas|PopPage_BuyWeapon </p>
        /// <p> @Timing Called by PageMgr.ShowBasePage -> : active |-> FadeIn -> OnFinishBringIn </p>
        /// <p> @See <see cref="PageMgr"/></p>
        public override void OnBringIn()
        {
            // Switch-weapon tweens are turned off while the dialog is open; OnDismiss turns them
            // back on.
            MonoSingleton<StatusManager>.Inst.CanPlaySwitchWeaponTween = false;
            
            // The current _weaponCode is the fallback, so a missing "weaponCode" parameter leaves
            // the last weapon in place.
            _weaponCode = Param.TryPopGet("weaponCode", _weaponCode);

            Refresh();
        }

        /// <p> @method code description</p>
        /// <p> @UI path SubScenes/PopScene_0_10|Canvas|PopPage_BuyWeapon </p>
        /// <p> @Timing Called by PageMgr.HidePage -> : active -> (overrided AbstractPage.OnTapClose -> disable) |-> FadeOut -> inactive</p>
        /// <p> @See <see cref="PageMgr"/></p>
        public override void OnDismiss(bool destroyed)
        {
            // Exist() is checked first so the flag is restored only when a StatusManager instance
            // is there, rather than reaching it through Inst.
            if (MonoSingleton<StatusManager>.Exist())
            {
                MonoSingleton<StatusManager>.Inst.CanPlaySwitchWeaponTween = true;              
            }
            
            base.OnDismiss(destroyed);
        }


        /// <summary>
        /// IsMax is set by RefreshChunk, so this guard relies on it having run since the last
        /// change; at 10 the tap is ignored.
        /// </summary>
        public void OnTapPlus()
        {
            if (IsMax)
                return;
            chunk++;
            RefreshChunk();
        }

        /// <summary>
        /// At chunk 1 IsMin is true and the tap does nothing, so the multiplier never drops below 1
        /// through this button.
        /// </summary>
        public void OnTapReduce()
        {
            if (IsMin)
                return;
            chunk--;
            RefreshChunk();
        }

        /// <summary>
        /// Both bounds are recomputed before pricing: chunk 1 sets IsMin, chunk 10 sets IsMax, and
        /// any value between clears both.
        /// </summary>
        private void RefreshChunk()
        {
            IsMin = chunk <= 1;
            IsMax = chunk >= 10;

            RefreshPrice();
        }

        private void Refresh()
        {
            // A multiplier of 0 would price the purchase at nothing, so the first Refresh starts
            // it at 1.
            if (chunk == 0)
                chunk = 1;
            
            if (!string.IsNullOrEmpty(_weaponCode))
            {
                _wPrice = CfgDataCollection.GetWeaponPriceCfgData().GetWeaponPrice(_weaponCode);
                _discountInfo = ProfileMgr.WeaponProfile.IsDiscountWeapon(_weaponCode);
                
                var attrText = "";
                var skillAttrEffect = CfgDataCollection.GetWeaponPropertyCfgData().GetWeaponPropertyShow(_weaponCode);
                // Free weapons list only the plane's base value for each property; paid ones add
                // the weapon's own value, e.g. a base of 100 and a value of 20 shows 120.
                if (_wPrice.IsFree)
                {
                    foreach (var attr in skillAttrEffect)
                    {
                        PlaneAttrType type = PlaneAttrCalc.WeaponPropertyTypeToPlaneAttrType(attr.Key);
                        attrText += $"{LocalizeUtils.GetWeaponPropertyName(attr.Key)}{LanguageManager.GetValue(":")}{CfgDataCollection.GetPlaneBasicAttrCfgData().GetBasicAttr(type)}\n";
                    }
                }
                else
                {
                    foreach (var attr in skillAttrEffect)
                    {
                        PlaneAttrType type = PlaneAttrCalc.WeaponPropertyTypeToPlaneAttrType(attr.Key);
                        attrText += $"{LocalizeUtils.GetWeaponPropertyName(attr.Key)}{LanguageManager.GetValue(":")}{CfgDataCollection.GetPlaneBasicAttrCfgData().GetBasicAttr(type) + attr.Value}\n";
                    }
                }
                // Each property line ends with a newline; the trailing one is removed so the text
                // has no empty last row.
                Attr = attrText.TrimEnd('\n');
                Icon = UIDataUtils.GetWeaponSprite(_weaponCode);
                Title = LocalizeUtils.ToTitleUpper(LocalizeUtils.GetWeaponName(_weaponCode));

                // RefreshChunk runs last, after _wPrice and _discountInfo are loaded above,
                // because RefreshPrice reads both.
                RefreshCurrentAmount();
                RefreshChunk();
            }
        }

        private void RefreshPrice()
        {
            // Example with a discount of 50 ammo for 20 per unit and chunk 3: the label reads +150
            // followed by the localized ammo word, and CostVal is 60.
            if (_discountInfo != null)
            {
                PurchaseAmount = "+" + _discountInfo.amount * chunk + " " + LanguageManager.GetValue("AMMO");
                CostVal = _discountInfo.costValue * chunk;
            }
            else
            {
                PurchaseAmount = "+" + _wPrice.Amount * chunk + " " + LanguageManager.GetValue("AMMO");
                CostVal = _wPrice.Cost.CostValue * chunk;
            }

            // The check uses the base price's cost type with the possibly discounted CostVal, so
            // the currency is always that of _wPrice.
            MoneyEnough = ResHelper.IsResEnough(_wPrice.Cost.CostType, CostVal, false);

            CostIcon = UIDataUtils.GetCostSprite(_wPrice.Cost.CostType, false);
        }

        public void OnTapPurchase()
        {
            // Builds the same total as RefreshPrice: base cost times chunk, replaced by the
            // discounted value times chunk when a discount exists.
            var cost = new ResCost(_wPrice.Cost.CostType, _wPrice.Cost.CostValue * chunk);

            if (_discountInfo != null)
            {
                cost.SetValue(_wPrice.Cost.CostType, _discountInfo.costValue * chunk);
            }

            // The callback runs only after the purchase workflow succeeds; the profile update and
            // analytics both use the multiplied cost.
            Singleton<PurchaseWorkflow>.Inst.StartPurchase(cost, delegate
            {
                OnPurchaseSuccess();
                
                GameAnalysis.GA_PurchaseWeapon(cost, _weaponCode);
                
            });
        }

        private void OnPurchaseSuccess()
        {
            // Refresh is passed as the callback so amount, tag and price are reloaded once the
            // profile purchase completes; a non-positive chunk still buys one unit.
            ProfileMgr.WeaponProfile.PurchaseWeapon(_weaponCode, chunk <= 0 ? 1 : chunk, Refresh);

            // The code's first letter picks which newbie guide to hide: "M" for the missile guide,
            // "C" for the cannon guide, none otherwise.
            if (_weaponCode.StartsWith("M"))
            {
                NewbieTaskUtils.HideMissileGuide(_weaponCode);
            }
            else if (_weaponCode.StartsWith("C"))
            {
                NewbieTaskUtils.HideCannonGuide(_weaponCode);
            }
        }

        private void RefreshCurrentAmount()
        {
            CurrentAmount = ProfileMgr.WeaponProfile.GetAmountLeft(_weaponCode);

            if (ProfileMgr.WeaponProfile.IsWeaponActive(_weaponCode))
                ActiveTag = LanguageManager.GetValue("WeaponActive");
            else
                ActiveTag = string.Empty;

            // The main page is refreshed only when it exists and is a MainPage, so its
            // owned-weapon list matches the new amount.
            var mainPage = PageMgr.GetPage("MainPage") as MainPage;
            if (mainPage != null)
            {
                mainPage.RefreshOwnWeapons();
            }
        }
        
        protected override void OnTapClose()
        {
            base.OnTapClose();
            
            // Sent after the base close with DONT_REQUIRE_LISTENER, so the broadcast goes out even
            // when nothing listens for it.
            Messenger.Broadcast("WeaponConfirmPageFinishDismiss", MessengerMode.DONT_REQUIRE_LISTENER);
        }
    }
}
