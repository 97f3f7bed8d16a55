/*
 * Binds one exchange gift card shown among several gifts. SetUp takes the gift record and the
 * number of gifts on screen, then reads the IAP product for the gift's primary key. From it SetUp
 * fills the name, price, limit text, layout sizes and a sorted list of ExchangeGiftRewardContext
 * entries, switching to a compact layout once more than two gifts are shown. Click uses the
 * product and CanBuy stored by SetUp. It starts a real-money purchase through IAPManager or, for
 * diamond-priced gifts, opens the exchange confirm page.
 */
using System;
using Dravinix;
using System.Collections.Generic;
using UnityEngine;

namespace VelviVo
{
    public class ExchangeGiftContext : UIBinding.ItemContext
    {
        public readonly UIBinding.Property<string> _privateItemNameProperty = new UIBinding.Property<string>();
        public readonly UIBinding.Property<string> _privatePriceProperty = new UIBinding.Property<string>();
        public readonly UIBinding.BoolProperty _privateIsForMoneyProperty = new UIBinding.BoolProperty();
        public readonly UIBinding.BoolProperty _privateCanBuyProperty = new UIBinding.BoolProperty();
        public readonly UIBinding.Vector2Property _privateGridSizeProperty = new UIBinding.Vector2Property();
        public readonly UIBinding.Property<string> _privateBuyTipProperty = new UIBinding.Property<string>();
        public readonly UIBinding.Property<string> _privateScaleProperty = new UIBinding.Property<string>();
        public readonly UIBinding.Vector2Property _privateGridSpaceProperty = new UIBinding.Vector2Property();
        private readonly UIBinding.Property<bool> _privateIsTwoItemProperty = new UIBinding.Property<bool>();

        private readonly UIBinding.Collection<ExchangeGiftRewardContext> _privateRewardList = new UIBinding.Collection<ExchangeGiftRewardContext>();

        /// <summary>
        /// Set 1 is the default layout. Set 2 gives the compact grid, spacing and amount offset
        /// used when more than two gifts are shown; its grid and amount offset also need more than
        /// three rewards.
        /// </summary>
        Vector2 gridSize_1 = new Vector2(696, 273);
        Vector2 spacing_1 = new Vector2(60, 20);
        Vector2 amtPos_1 = new Vector2(0, -80);
        Vector2 gridSize_2 = new Vector2(350, 273);
        Vector2 spacing_2 = new Vector2(35, 20);
        Vector2 amtPos_2 = new Vector2(0, -60);

        /// <summary>
        /// Order used to rank a gift's rewards by their k2 resource id. A k2 missing from this list
        /// gets IndexOf -1, the lowest position in the comparison.
        /// </summary>
        readonly List<string> sortIndexList = new List<string>()
        {
            "LTZHK_C",
            "LTZHK_B",
            "LTZHK_A",
            "LTZHK_S",
            "LTJZ_C",
            "LTJZ_B",
            "LTJZ_A",
            "LTJZ_S",
            "LTJZ_RY",
            "CJJB",
            "gold",
            "diamond",
        };


        public IAPProduct product;

        /// <summary>
        /// When true, Click does nothing unless ProfileMgr.ExchangeGiftProfile reports the exchange
        /// as open.
        /// </summary>
        public bool needLevelRequire;

        public string ItemName
        {
            get { return _privateItemNameProperty.GetValue(); }
            set { _privateItemNameProperty.SetValue(value); }
        }



        public string Price
        {
            get { return _privatePriceProperty.GetValue(); }
            set { _privatePriceProperty.SetValue(value); }
        }

        public bool IsForMoney
        {
            get { return _privateIsForMoneyProperty.GetValue(); }
            set { _privateIsForMoneyProperty.SetValue(value); }
        }

        public bool CanBuy
        {
            get { return _privateCanBuyProperty.GetValue(); }
            set { _privateCanBuyProperty.SetValue(value); }
        }

        public Vector2 GridSize
        {
            get { return _privateGridSizeProperty.GetValue(); }
            set { _privateGridSizeProperty.SetValue(value); }
        }

        public string BuyTip
        {
			get { return _privateBuyTipProperty.GetValue(); }
            set { _privateBuyTipProperty.SetValue(value);}
        }

        public string Scale
        {
            get { return _privateScaleProperty.GetValue(); }
            set { _privateScaleProperty.SetValue(value);}
        }

		public Vector2 GridSpace
		{
			get { return _privateGridSpaceProperty.GetValue(); }
			set {_privateGridSpaceProperty.SetValue(value); }
		}
        public bool IsTwoItem
        {
            get { return _privateIsTwoItemProperty.GetValue(); }
            set { _privateIsTwoItemProperty.SetValue(value); }
        }

        public UIBinding.Collection<ExchangeGiftRewardContext> RewardList
        {
            get { return _privateRewardList; }
        }


        public override void Click()
        {
	        
            base.Click();
            if (!CanBuy)
            {
                MonoSingletonAC<TipsMgr>.Inst.Create("SoldOut");
            }
            else
            {
                // The level gate returns silently after base.Click has already run; a null product
                // also leads to no action.
                if (needLevelRequire && !ProfileMgr.ExchangeGiftProfile.IsOpen())
                {
                    return;
                }
                if(product!=null)
                {
                    if (IsForMoney)
                    {
                        IAPManager.PurchaseProduct(product.ProductId);
                    }
                    else
                    {
	                    // Diamond-priced gifts are not bought here; the confirm page receives the
	                    // product under the key "product".
	                    PageMgr.ShowTipPage("PopPage_ExchangeGiftConfirmPage", PageParam.Hash("product", product));
                    }
                }
                
            }
        }


        public void SetUp(ExchangeGift gift, int giftCnt)
        {
            product = CfgDataCollection.GetIAPProductCfgData().GetProductByPrimaryKey(gift.primaryKey);
            ItemName = LocalizeUtils.GetIAPName(gift.primaryKey);

            var totalLimit = product.LimitCnt;
            // A LimitCnt of 0 means no limit, so the gift stays buyable whatever boughtCnt is.
            // Otherwise the gift is buyable while boughtCnt is below the limit.
            CanBuy = totalLimit == 0 || totalLimit > gift.boughtCnt;
            IsForMoney = product.IsPayByMoney;

            Price = IsForMoney ? product.Price : product.CostDiamond.ToString();

            if (totalLimit > 0)
            {
                var canBuy = totalLimit - gift.boughtCnt;
                // For a limit of 5 with 2 bought, canBuy is 3 and the tip reads
                // PackagePurchaseLimit with 3 and 5. At exactly 5 bought, canBuy is 0 and the
                // SoldOut key is used. The clamp keeps the shown remaining count between 0 and the
                // limit.
                BuyTip = LanguageManager.GetValue(canBuy == 0 ? "SoldOut" : "PackagePurchaseLimit", Mathf.Clamp(canBuy, 0,totalLimit),totalLimit);
            }
            
            else
            {
                BuyTip = string.Empty;
            }

            Scale = LanguageManager.GetValue(product.Scale.ToString());

            int dataCnt = product.Res.Count;

            // With 3 gifts and 4 rewards, the compact 350 by 273 grid is used. With 3 gifts and 3
            // rewards, the grid stays 696 by 273, but spacing still switches to 35 by 20, since
            // spacing depends on the gift count alone.
            GridSize = giftCnt > 2 && dataCnt > 3 ? gridSize_2 : gridSize_1;
            GridSpace = giftCnt > 2 ? spacing_2 : spacing_1;

            var rewards = product.Res;
            // The comparer returns true when the left reward's k2 sits later in sortIndexList than
            // the right one's, so rewards are ranked by their position in that list.
            rewards.QuikSort((l, r) => sortIndexList.IndexOf(l.k2) > sortIndexList.IndexOf(r.k2));

            for (int i = 0; i < dataCnt; i++)
            {
                RewardContentItem item = rewards[i];

                ExchangeGiftRewardContext giftItem = UIBinding.UIBindingHelper.GetItem<ExchangeGiftRewardContext>(i, RewardList);
                giftItem.RewardIcon = UIDataUtils.GetRewardIcon(item);
                giftItem.Amt = item.amount;


                giftItem.IconScale = GetRewardIconScale(item.k2, giftCnt, dataCnt);

                giftItem.AmtPos = giftCnt > 2 && dataCnt > 3 ? amtPos_2 : amtPos_1;

                giftItem.ParticleName = UIDataUtils.GetParticleName(item.k2);
            }

            PageHepler.RemoveMoreoutItem(dataCnt, RewardList);
        }

        /// <summary>
        /// Icons use 0.45 unless three or more gifts are shown. In that case more than three
        /// rewards give 0.3 and up to three give 0.4; for example, 3 gifts with 4 rewards yield
        /// (0.3, 0.3, 0.3). The giftCnt &gt;= 3 test matches the giftCnt &gt; 2 test used for the
        /// layout.
        /// </summary>
        Vector3 GetRewardIconScale(string resId, int giftCnt, int rewardCnt)
        {
            float scale = 0.45f;

            if (giftCnt >= 3)
            {
                scale = rewardCnt > 3 ? 0.3f : 0.4f;
            }

            return Vector3.one * scale;
        }
    }
}
