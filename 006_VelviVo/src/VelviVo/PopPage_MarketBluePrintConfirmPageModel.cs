/*
 * Backs the blueprint purchase confirmation popup. Twelve bindable values, covering title, stock,
 * sprites, progress and upgrade flags, are exposed as plain properties, and OnTapPurchase runs the
 * purchase. The public cost, k1 and planeCode fields must be filled before a tap, because the
 * purchase call and its completion delegate read them. A tap first runs a pre-purchase check for
 * the plane, then hands cost to the shared purchase workflow. The completion delegate closes the
 * popup when the last unit is bought, records the market purchase, shows a tip and reports
 * analytics.
 */
using UIBinding;
using Dravinix;

namespace VelviVo
{
    public class PopPage_MarketBluePrintConfirmPageModel : BaseCostModel
    {
        /// <summary>
        /// Each private binding property below holds the value behind the public property with the
        /// same stem. The getters and setters only forward to GetValue and SetValue, so the bound
        /// UI follows whatever is assigned to the public property.
        /// </summary>
        private readonly Property<string> _privateTitleProperty = new Property<string>();
        private readonly IntProperty _privateTimeProperty = new IntProperty();
        private readonly IntProperty _privateLeftStockProperty = new IntProperty();
        private readonly Property<string> _privateCategorySpriteProperty = new Property<string>();
        private readonly Property<string> _privatePlaneSpriteProperty = new Property<string>();
        private readonly Property<string> _privatePlaneNameProperty = new Property<string>();
        private readonly FloatProperty _privateProgressSliderProperty = new FloatProperty();
        private readonly Property<string> _privateFillIconProperty = new Property<string>();
        private readonly Property<string> _privateUpgradeBlueprintProgressHintProperty = new Property<string>();
        private readonly BoolProperty _privateHandleActiveProperty = new BoolProperty();
        private readonly Property<string> _privateHandleIconProperty = new Property<string>();
        private readonly BoolProperty _privateCanUpgradeProperty = new BoolProperty();
        /// <summary>
        /// Purchase price handed to the purchase workflow and to the analytics call. It is read at
        /// tap time, so it must be set before OnTapPurchase runs.
        /// </summary>
        public ResCost cost;
        /// <summary>
        /// Passed with planeCode to MarketPurchase so the market profile can identify the bought
        /// entry.
        /// </summary>
        public string k1;
        public string planeCode;

        public PopPage_MarketBluePrintConfirmPageModel(AbstractPage basePage) : base(basePage)
        {
        }

        public string Title
        {
            get
            {
                return _privateTitleProperty.GetValue();
            }
            set
            {
                _privateTitleProperty.SetValue(value);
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

        public string CategorySprite
        {
            get
            {
                return _privateCategorySpriteProperty.GetValue();
            }
            set
            {
                _privateCategorySpriteProperty.SetValue(value);
            }
        }

        public string PlaneSprite
        {
            get
            {
                return _privatePlaneSpriteProperty.GetValue();
            }
            set
            {
                _privatePlaneSpriteProperty.SetValue(value);
            }
        }

        public string PlaneName
        {
            get
            {
                return _privatePlaneNameProperty.GetValue();
            }
            set
            {
                _privatePlaneNameProperty.SetValue(value);
            }
        }

        public float ProgressSlider
        {
            get
            {
                return _privateProgressSliderProperty.GetValue();
            }
            set
            {
                _privateProgressSliderProperty.SetValue(value);
            }
        }

        public string FillIcon
        {
            get
            {
                return _privateFillIconProperty.GetValue();
            }
            set
            {
                _privateFillIconProperty.SetValue(value);
            }
        }

        public string UpgradeBlueprintProgressHint
        {
            get
            {
                return _privateUpgradeBlueprintProgressHintProperty.GetValue();
            }
            set
            {
                _privateUpgradeBlueprintProgressHintProperty.SetValue(value);
            }
        }

        public bool HandleActive
        {
            get
            {
                return _privateHandleActiveProperty.GetValue();
            }
            set
            {
                _privateHandleActiveProperty.SetValue(value);
            }
        }

        public string HandleIcon
        {
            get
            {
                return _privateHandleIconProperty.GetValue();
            }
            set
            {
                _privateHandleIconProperty.SetValue(value);
            }
        }

        public bool CanUpgrade
        {
            get
            {
                return _privateCanUpgradeProperty.GetValue();
            }
            set
            {
                _privateCanUpgradeProperty.SetValue(value);
            }
        }

        /// <summary>
        /// Needs cost, k1, planeCode and PlaneName set beforehand, since the completion delegate
        /// uses all of them.
        /// </summary>
        public void OnTapPurchase()
        {
            // A false check ends the tap before any purchase starts, so nothing is charged or
            // recorded.
            if (!PageHepler.CheckBeforePurchaseBlueprint(planeCode))
            {
                return;
            }
            Singleton<PurchaseWorkflow>.Inst.StartPurchase(cost, delegate ()
            {
                // LeftStock still holds the stock from before this purchase, so 1 or less means
                // this buy empties it. For example, 1 closes the popup while 3 leaves it open.
                // Closing does not end the delegate, which still records the purchase below.
                if (LeftStock <= 1)
                {
                    OnTapClose();
                }
                ProfileMgr.MarketProfile.MarketPurchase(k1, planeCode);
                // The tip text is the localized YouGotBlueprint entry formatted with PlaneName, so
                // PlaneName must already be set on the model.
                MonoSingletonAC<TipsMgr>.Inst.Create(LanguageManager.GetValue("YouGotBlueprint", PlaneName), UIDataUtils.GREEN_TXT_COLOR);
                GA.GameAnalysis.GA_PurchaseBlueprint(cost, planeCode);
            }, null, null);
        }
    }
}
