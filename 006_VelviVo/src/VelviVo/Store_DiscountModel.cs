/*
 * Holds the data behind the discount store page: bound collections for market, gold and diamond
 * entries, the market countdown text and last refresh value, plus the visibility flags and icon of
 * the two recommend entries. The page fills all of these. The model itself only opens the
 * recommend popup when one of those entries is tapped.
 */
using UIBinding;
using Dravinix;
using UnityEngine;

namespace VelviVo
{
    public class Store_DiscountModel : AbstractModel
    {
        public Store_DiscountModel(AbstractPage basePage) : base(basePage)
        {
        }

        /// <summary>
        /// The readonly collections are created once and refilled in place by the page, which
        /// reuses entries by index.
        /// </summary>
        private readonly Collection<MarketItem> _privateMarketItemList = new Collection<MarketItem>();

        public Collection<MarketItem> MarketItemList => _privateMarketItemList;


        private readonly Property<string> _privateMarketTimeProperty = new Property<string>();

        public string MarketTime
        {
            get { return _privateMarketTimeProperty.GetValue(); }
            set { _privateMarketTimeProperty.SetValue(value); }
        }


        private readonly DoubleProperty _privateMerketLastFreshSecondsProperty = new DoubleProperty();

        /// <summary>
        /// Set from MarketProfile.MarketCurID each time the page refills the market list.
        /// </summary>
        public double MerketLastFreshSeconds
        {
            get { return _privateMerketLastFreshSecondsProperty.GetValue(); }
            set { _privateMerketLastFreshSecondsProperty.SetValue(value); }
        }

        private readonly Collection<GoldItem> _privateGoldItemList = new Collection<GoldItem>();

        public Collection<GoldItem> GoldItemList => _privateGoldItemList;

        private readonly Collection<DiamondItem> _privateDiamondItemList = new Collection<DiamondItem>();

        public Collection<DiamondItem> DiamondItemList => _privateDiamondItemList;

        private readonly Property<bool> _privateVGRecommendEnableProperty = new Property<bool>();

        public bool VGRecommendEnable
        {
            get { return _privateVGRecommendEnableProperty.GetValue(); }
            set { _privateVGRecommendEnableProperty.SetValue(value); }
        }

        private readonly BoolProperty _privateVGRecommendRTSEnableProperty = new BoolProperty();

        public bool VGRecommendRTSEnable
        {
            get { return _privateVGRecommendRTSEnableProperty.GetValue(); }
            set { _privateVGRecommendRTSEnableProperty.SetValue(value); }
        }

        /// <summary>
        /// The page fills this only while the RTS entry is enabled, with one of two sprite names
        /// chosen by channel.
        /// </summary>
        private readonly Property<string> _privateVGRecommendRTSIconProperty = new Property<string>();

        public string VGRecommendRTSIcon
        {
            get { return _privateVGRecommendRTSIconProperty.GetValue(); }
            set { _privateVGRecommendRTSIconProperty.SetValue(value); }
        }

        /// <summary>
        /// Both tap handlers open the same popup and differ only in the type parameter, TK2 or RTS.
        /// </summary>
        public void OnTapVGRecommend()
        {
            PageMgr.ShowPopPage("PopPage_VGRecommend",
                PageParam.Hash("type", "TK2"));
        }
        
        public void OnTapVGRecommendRTS()
        {
            PageMgr.ShowPopPage("PopPage_VGRecommend",
                PageParam.Hash("type", "RTS"));
        }
    }
}
