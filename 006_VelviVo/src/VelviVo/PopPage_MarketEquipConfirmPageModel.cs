/*
 * Holds the bindable state of the equipment purchase popup and runs its purchase. The owning page
 * writes cost, k1 and objectId in RefreshPage, before any tap. OnTapPurchase starts the shared
 * purchase workflow, whose completion delegate sends the market purchase request. When that
 * request succeeds, the model looks the entry up again and calls the page's RefreshPage with the
 * returned equipment record. That call switches the view from buying to the result and is followed
 * by an analytics report.
 */
using Dravinix;
using UIBinding;
using GA;

namespace VelviVo
{
    public class PopPage_MarketEquipConfirmPageModel : BaseCostModel
    {
        /// <summary>
        /// Rows of effect text; the page reuses row 0 through GetOrAddItem.
        /// </summary>
        private readonly Collection<NameValueItem> _privateAttrItemList = new Collection<NameValueItem>();
        private readonly IntProperty _privateLeftStockProperty = new IntProperty();
        private readonly BoolProperty _privateNatureIconActiveProperty = new BoolProperty();
        private readonly Property<string> _privateIconProperty = new Property<string>();
        private readonly Property<string> _privateNatureIconProperty = new Property<string>();
        private readonly Property<string> _privateNameProperty = new Property<string>();
        private readonly Property<string> _privateTabIconProperty = new Property<string>();
        private readonly Property<string> _privateTitleProperty = new Property<string>();
        /// <summary>
        /// True while confirming a purchase, and false once the page shows a purchase result.
        /// </summary>
        private readonly BoolProperty _privateIsBuyProperty = new BoolProperty();
        private readonly Property<string> _privateRecycleIconProperty = new Property<string>();
        /// <summary>
        /// Amount returned when the bought equipment is reclaimed, paired with RecycleIcon for its
        /// cost type.
        /// </summary>
        private readonly IntProperty _privateRecycleValueProperty = new IntProperty();
        public ResCost cost;
        public string k1;
        public string objectId;
        public PopPage_MarketEquipConfirmPageModel(AbstractPage basePage) : base(basePage)
        {
        }

        public void OnTapPurchase()
        {
            // The market request is sent only after the workflow invokes this delegate, and the
            // page refresh runs only from the request's success callback.
            Singleton<PurchaseWorkflow>.Inst.StartPurchase(cost, delegate ()
             {
                 ProfileMgr.MarketProfile.MarketPurchase(k1, objectId).OnRequestSuccess(delegate (JsonRPCResult t)
                 {
                     // The entry is looked up again by k1 and objectId after the purchase. When
                     // none is found, neither the page refresh nor the analytics call happens.
                     MarketRecItem marketRecItem = ProfileMgr.MarketProfile.GetMarketRecItem(k1, objectId);
                     // Page is cast to PopPage_MarketEquipConfirmPage, so this model only works
                     // under that page. The MarketPurchaseEquip value from the result becomes the
                     // record string that turns on result mode.
                     if (marketRecItem != null)
                     {
                         ((PopPage_MarketEquipConfirmPage)Page).RefreshPage(marketRecItem, cost, (string)t["MarketPurchaseEquip"]);
                         // Analytics uses the cost stored on the model and the refreshed entry's
                         // objectID.
                         GA.GameAnalysis.GA_PurchaseEquipment(cost, marketRecItem.objectID);
                     }
                 });
             }, null, null);
        }

        /// <summary>
        /// Returns the same collection instance each time and has no setter, so rows are changed in
        /// place.
        /// </summary>
        public Collection<NameValueItem> AttrItemList
        {
            get
            {
                return _privateAttrItemList;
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
        public bool NatureIconActive
        {
            get
            {
                return _privateNatureIconActiveProperty.GetValue();
            }
            set
            {
                _privateNatureIconActiveProperty.SetValue(value);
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
        public bool IsBuy
        {
            get
            {
                return _privateIsBuyProperty.GetValue();
            }
            set
            {
                _privateIsBuyProperty.SetValue(value);
            }
        }
        public string RecycleIcon
        {
            get
            {
                return _privateRecycleIconProperty.GetValue();
            }
            set
            {
                _privateRecycleIconProperty.SetValue(value);
            }
        }
        public int RecycleValue
        {
            get
            {
                return _privateRecycleValueProperty.GetValue();
            }
            set
            {
                _privateRecycleValueProperty.SetValue(value);
            }
        }
    }
}
