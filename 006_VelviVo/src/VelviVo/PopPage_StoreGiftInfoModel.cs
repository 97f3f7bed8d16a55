/*
 * Holds the bound state of the gift info popup: the GoodsItem cells, the title, the purchase-page
 * flag, the price and an optional purchase callback that PopPage_StoreGiftInfo sets from BuyData.
 */
using System;
using UIBinding;

namespace VelviVo
{
    public class PopPage_StoreGiftInfoModel : AbstractModel
    {        
        private readonly UIBinding.Collection<GoodsItem> _privateGoodsItemList = new UIBinding.Collection<GoodsItem>();
        public PopPage_StoreGiftInfoModel(AbstractPage basePage) : base(basePage)
        {
        }

        public UIBinding.Collection<GoodsItem> GoodsItemList => _privateGoodsItemList;

         private readonly UIBinding.Property<string> _privateTitleProperty = new UIBinding.Property<string>();
        public string Title
        {
            get => _privateTitleProperty.GetValue();
            set => _privateTitleProperty.SetValue(value);
        }

        private readonly UIBinding.BoolProperty _privateIsPurchasePageProperty = new UIBinding.BoolProperty();
        public bool IsPurchasePage
        {
            get => _privateIsPurchasePageProperty.GetValue();
            set => _privateIsPurchasePageProperty.SetValue(value);
        }

        /// <summary>
        /// Created in the page's OnCreate and refreshed from BuyData.Price on each bring-in that
        /// passes buy data.
        /// </summary>
        public CostItem Price { get; set; }

        public Action onTapPurchase { get; set; }

        /// <summary>
        /// Runs the purchase callback if one is set, then closes the popup whether or not a
        /// callback ran.
        /// </summary>
        public void OnTapPurchase()
        {
            if (onTapPurchase != null)
            {
                onTapPurchase();
            }
            OnTapClose();
        }
    }
}
