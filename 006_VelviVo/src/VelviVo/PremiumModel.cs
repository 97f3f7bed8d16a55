/*
 * Bindable list item for one premium offer. The owner fills the display properties, the PriceList
 * of cost entries and the raw data record. A click becomes either a purchase popup or a shortage
 * tip. Id gates the click, and data.Price is what the resource check reads.
 */
using UGUIBinding;
using UnityEngine;
using Dravinix;

namespace VelviVo
{
    public class PremiumModel : UIBinding.ItemContext
    {
        /// <summary>
        /// Raw offer record. It is passed whole to the purchase popup and its Price is checked on
        /// click, so it must be set whenever Id is positive.
        /// </summary>
        public Premium data;
        private readonly UIBinding.Property<string> _privateTitleProperty = new UIBinding.Property<string>();
        public string Title { get { return _privateTitleProperty.GetValue(); } set { _privateTitleProperty.SetValue(value); } }

        private readonly UIBinding.Property<string> _privateLeftTimeProperty = new UIBinding.Property<string>();
        public string LeftTime { get { return _privateLeftTimeProperty.GetValue(); } set { _privateLeftTimeProperty.SetValue(value); } }

        private readonly UIBinding.Property<string> _privatePurchaseTimeProperty = new UIBinding.Property<string>();
        public string PurchaseTime { get { return _privatePurchaseTimeProperty.GetValue(); } set { _privatePurchaseTimeProperty.SetValue(value); } }

        private readonly UIBinding.Property<string> _privateDescProperty = new UIBinding.Property<string>();
        public string Desc { get { return _privateDescProperty.GetValue(); } set { _privateDescProperty.SetValue(value); } }

        private readonly UIBinding.Property<string> _privateIconProperty = new UIBinding.Property<string>();
        public string Icon { get { return _privateIconProperty.GetValue(); } set { _privateIconProperty.SetValue(value); } }

        private readonly UIBinding.IntProperty _privateIdProperty = new UIBinding.IntProperty();
        public int Id { get { return _privateIdProperty.GetValue(); } set { _privateIdProperty.SetValue(value); } }

        private readonly UIBinding.BoolProperty _privateHasTimeProperty = new UIBinding.BoolProperty();
        public bool HasTime { get { return _privateHasTimeProperty.GetValue(); } set { _privateHasTimeProperty.SetValue(value); } }

        /// <summary>
        /// Child cost entries for this offer; the collection instance is fixed and only its
        /// contents change.
        /// </summary>
        private readonly UIBinding.Collection<PremiumCostModel> _privatePriceList = new UIBinding.Collection<PremiumCostModel>();
        public UIBinding.Collection<PremiumCostModel> PriceList { get { return _privatePriceList; } }

        public override void Click()
        {
            // An Id of zero or below makes the click do nothing: no popup and no tip.
            if (Id > 0)
            {
                // The popup opens only if the player can cover data.Price. Otherwise a localized
                // shortage message is shown in red.
                if (ResHelper.IsResEnough(data.Price))
                {
                    PageMgr.ShowPopPage("PopPage_BuyPremium", PageParam.Hash("data", data));
                }
                else
                {
                    string tips = LanguageManager.GetValue("PMNotEnough");
                    TipsMgr.Inst.Create(tips, Color.red);
                }
            }
        }


    }
}
