/*
 * Binds two in-app purchase offers to UI properties: a one-time newbie gift and a limited upgrade
 * offer. GiftResItem is the icon-and-amount entry both offers use in their reward lists. Each
 * SetUp loads the product by primary key from CfgDataCollection, works out the sold-out state from
 * ProfileMgr.IAPRecordProfile and fills the list. Click then reads that state and the inherited
 * iapProduct, so SetUp must run before Click. A sold-out offer only raises a SoldOut tip;
 * otherwise Click starts the purchase through IAPManager, after a confirm dialog when isLJ is set.
 */
using System;
using System.Globalization;
using UnityEngine;
using Dravinix;

using UnityEngine.UI;

using System.Linq;

namespace VelviVo
{
	/// <summary>
	/// 新手礼包
	/// </summary>
	public class NewPlayerGiftItem : BaseIAPItem
	{
		private readonly UIBinding.Property<string> _privateScaleProperty = new UIBinding.Property<string>();
		private readonly UIBinding.Collection<GiftResItem> _privateNewbieGiftRwdList = new UIBinding.Collection<GiftResItem>();
		private readonly UIBinding.Property<bool> _privatePurchasedProperty = new UIBinding.Property<bool>();

		public string Scale
		{
			get { return _privateScaleProperty.GetValue(); }
			set { _privateScaleProperty.SetValue(value); }
		}

		public UIBinding.Collection<GiftResItem> NewbieGiftRwdList
		{
			get { return _privateNewbieGiftRwdList; }
		}

		public bool Purchased
		{
			get { return _privatePurchasedProperty.GetValue(); }
			set { _privatePurchasedProperty.SetValue(value); }
		}

		public override void Click()
		{
			if (Purchased)
			{
				MonoSingletonAC<TipsMgr>.Inst.Create("SoldOut");
			}
			else
			{
                IAPManager.PurchaseProduct(iapProduct.ProductId);
			}
		}

        public void SetUp(int primaryKey)
        {
            var iapCfgData = CfgDataCollection.GetIAPProductCfgData();
            var product = iapCfgData.GetProductByPrimaryKey(primaryKey);

            // The product's Scale number becomes text with the invariant culture, so the decimal
            // separator does not follow the device locale, and that text is then used as a
            // LanguageManager key.
            Scale = LanguageManager.GetValue(product.Scale.ToString(CultureInfo.InvariantCulture));
            SetUp(product);

            // Any recorded buy of this primary key marks the gift as purchased, so a single
            // purchase is enough to sell it out.
            Purchased = ProfileMgr.IAPRecordProfile.GetBuyCount(primaryKey) > 0; //新手礼包默认限制1次

            int dataCnt = product.Res.Count;

            for (int i = 0; i < dataCnt; i++)
            {
                RewardContentItem item = product.Res[i];

                // Each reward at index i is written into the binding item that GetItem returns for
                // slot i of NewbieGiftRwdList, and the amount text is formatted from the reward's
                // k2 and amount.
                GiftResItem giftItem = UIBinding.UIBindingHelper.GetItem<GiftResItem>(i, NewbieGiftRwdList);
                giftItem.Icon = UIDataUtils.GetRewardIcon(item);
                giftItem.Amt = UIDataUtils.GetIAPResAmount(item.k2, item.amount);
            }

            PageHepler.RemoveMoreoutItem(dataCnt, NewbieGiftRwdList);
        }
	}

	public class GiftResItem : UIBinding.ItemContext
	{
		private readonly UIBinding.Property<string> _privateIconProperty = new UIBinding.Property<string>();
		private readonly UIBinding.Property<string> _privateAmtProperty = new UIBinding.Property<string>();

		public string Icon
		{
			get { return _privateIconProperty.GetValue(); }
			set { _privateIconProperty.SetValue(value); }
		}

		public string Amt
		{
			get { return _privateAmtProperty.GetValue(); }
			set { _privateAmtProperty.SetValue(value); }
		}

	}

	public class UpgradeOfferItem : BaseIAPItem
	{
		private readonly UIBinding.BoolProperty _privatePurchasedProperty = new UIBinding.BoolProperty();
		private readonly UIBinding.Collection<GiftResItem> _privateResList = new UIBinding.Collection<GiftResItem>();
        private readonly UIBinding.Property<string> _privateScaleProperty = new UIBinding.Property<string>();

        private readonly UIBinding.Property<string> _privateBuyTipProperty = new UIBinding.Property<string>();

		private int giftIdx;

		/// <summary>
		/// These arrays are filled only when isLJ is set. paramsArr holds a name and amount pair
		/// per reward at slots 2i and 2i+1, and subParamsArr holds the names of the rewards at
		/// index 2 and 3. Both become the format arguments of the confirm dialog in Click.
		/// </summary>
		private object[] paramsArr;
		private object[] subParamsArr;
		
        /// <summary>
        /// Set in SetUp for primary keys 301 and 305 while GameFuncMgr reports the lab as not
        /// opened; it routes Click through the confirm dialog.
        /// </summary>
        private bool isLJ=false;

        public bool Purchased
		{
			get { return _privatePurchasedProperty.GetValue(); }
			set { _privatePurchasedProperty.SetValue(value); }
		}

		public UIBinding.Collection<GiftResItem> ResList
		{
			get { return _privateResList; }
		}

		public string Scale
		{
			get { return _privateScaleProperty.GetValue(); }
			set { _privateScaleProperty.SetValue(value); }
		}

		public string BuyTip
		{
			get { return _privateBuyTipProperty.GetValue(); }
			set { _privateBuyTipProperty.SetValue(value); }
		}
        public void SetUp(int primaryKey)
        {
            var iapCfgData = CfgDataCollection.GetIAPProductCfgData();
            isLJ= (primaryKey == 301 || primaryKey == 305) && !GameFuncMgr.IsLabOpened();
            iapProduct = iapCfgData.GetProductByPrimaryKey(primaryKey);

            var totalLimit = iapProduct.LimitCnt;
            // Remaining buys are LimitCnt minus the recorded upgrade-offer buys. For example, a
            // limit of 3 with 1 buy leaves 2, so BuyTip uses PackagePurchaseLimit with 2 and 3.
            // Three buys leave 0, which marks the offer Purchased and picks the SoldOut key. A
            // LimitCnt of 0 gives 0 or less, so the offer also shows as sold out.
            var canBuy = totalLimit - ProfileMgr.IAPRecordProfile.GetUpgradeOfferBuyCnt(primaryKey);
            Purchased = canBuy <= 0;

            BuyTip = LanguageManager.GetValue(Purchased ? "SoldOut" : "PackagePurchaseLimit", canBuy, totalLimit);

            Name = LocalizeUtils.GetIAPName(iapProduct.PrimaryKey);
            Price = iapProduct.Price;

            Scale = LanguageManager.GetValue(iapProduct.Scale.ToString());

            var resList = iapProduct.GetIAPResAsList();
            if(isLJ)
            {
                paramsArr = new object[8];
                subParamsArr = new object[2];
            }
            for (int i = 0, cnt = resList.Count; i < cnt; i++)
            {
                var item = UIBinding.UIBindingHelper.GetItem<GiftResItem>(i, ResList);
                item.Icon = UIDataUtils.GetRewardIcon(resList[i]);
                item.Amt = UIDataUtils.GetIAPResAmount(resList[i].k2, resList[i].amount);
                if(isLJ)
                {
                    var itemName= LocalizeUtils.GetRewardResName(resList[i]);
                    paramsArr[i*2] = itemName;
                    paramsArr[i*2+1] = resList[i].amount;
                    if(i>1)
                    {
                        subParamsArr[i-2] = itemName;
                    }
                }
            }

            PageHepler.RemoveMoreoutItem(resList.Count, ResList);
        }

        public override void Click()
        {
            if (Purchased)
            {
                MonoSingletonAC<TipsMgr>.Inst.Create("SoldOut", Color.white);
                return;
            }

            if (isLJ)
            {
                // The purchase starts only from the Ok callback. Cancel has a null action, so
                // dismissing the dialog leaves the product unbought.
                DialogPage.Show("Tip", LanguageManager.GetValue("PurchasePackageConfirmMsg1", paramsArr),LanguageManager.GetValue("PurchasePackageTip1", subParamsArr),"Cancel",null,"Ok",()=>
                {
                    IAPManager.PurchaseProduct(iapProduct.ProductId);
                },true,true,null,"H_BTN_Red_S");
            }
            else
            {
                IAPManager.PurchaseProduct(iapProduct.ProductId);
            }

        }
	}
}
