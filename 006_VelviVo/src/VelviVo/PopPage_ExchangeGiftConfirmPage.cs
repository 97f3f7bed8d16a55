/*
 * Confirmation popup for buying an exchange gift with diamonds. OnBringIn takes the IAPProduct
 * from the "product" param and fills one row per reward, along with the remaining stock, the cost
 * and whether the player has enough diamonds. Tapping purchase passes the diamond cost to
 * PurchaseWorkflow, whose callback sends the purchase request. On success the popup hides, shows
 * the rewards in PopPage_ChestBalance and logs an analytics event.
 */
using GA;
using Dravinix;

namespace VelviVo
{
    public class PopPage_ExchangeGiftConfirmPage : AbstractPage
    {
        readonly UIBinding.Property<string> _privateTitleProperty = new UIBinding.Property<string>();
        public string Title
        {
            get => _privateTitleProperty.GetValue();
            set => _privateTitleProperty.SetValue(value);
        }

        readonly UIBinding.IntProperty _privateLeftStockProperty = new UIBinding.IntProperty();
        public int LeftStock
        {
            get => _privateLeftStockProperty.GetValue();
            set => _privateLeftStockProperty.SetValue(value);
        }

        readonly UIBinding.IntProperty _privateCostValueProperty = new UIBinding.IntProperty();
        public int CostValue
        {
            get => _privateCostValueProperty.GetValue();
            set => _privateCostValueProperty.SetValue(value);
        }

        readonly UIBinding.BoolProperty _privateMoneyEnoughProperty = new UIBinding.BoolProperty();
        public bool MoneyEnough
        {
            get => _privateMoneyEnoughProperty.GetValue();
            set => _privateMoneyEnoughProperty.SetValue(value);
        }

        readonly UIBinding.Collection<ExchangeGiftConfirmContext> _privateItemList = new UIBinding.Collection<ExchangeGiftConfirmContext>();
        public UIBinding.Collection<ExchangeGiftConfirmContext> ItemList
        {
            get => _privateItemList;
        }

        private IAPProduct product;

        public override void OnCreate() {
        }

        public override void OnBringIn() {
            product = Param.TryPopGet("product", (IAPProduct)null);
            // Without a product nothing is updated, so the bound fields keep their values from the
            // previous bring-in.
            if (product != null) {
                Title = LocalizeUtils.ToTitleUpper(LocalizeUtils.GetIAPName(product.PrimaryKey));
                for (int i = 0; i < product.Res.Count; i++)
                {
                    // GetItem reuses or adds row i, and RemoveMoreoutItem then trims rows past the
                    // reward count. Example: showing a 2-reward product after a 4-reward one
                    // leaves 2 rows.
                    var item = UIBinding.UIBindingHelper.GetItem<ExchangeGiftConfirmContext>(i, ItemList);
                    var reward = product.Res[i];
                    item.Icon = UIDataUtils.GetRewardIcon(reward);
                    item.Time = reward.amount;
                }
                PageHepler.RemoveMoreoutItem(product.Res.Count, ItemList);

                var gift = ProfileMgr.ExchangeGiftProfile.GetGift(product.PrimaryKey);
                // Example: LimitCnt 5 with boughtCnt 3 gives 2, and boughtCnt 7 is clamped to 0. A
                // missing gift record or a LimitCnt of 0 also shows 0.
                if(gift != null && product.LimitCnt > 0)
                    LeftStock = UnityEngine.Mathf.Max(0, product.LimitCnt - gift.boughtCnt);
                else
                    LeftStock = 0;
                CostValue = product.CostDiamond;
                // Affordability is checked only at bring-in and is not updated while the popup
                // stays open.
                MoneyEnough = ResHelper.IsResEnough("diamond", CostValue);
            }
        }

        private void OnTapPurchase()
        {
            if (product == null)
                return;
            ResCost resCost = new ResCost("diamond", product.CostDiamond);
            // The request is sent only from the workflow's callback, never directly from this tap.
            Singleton<PurchaseWorkflow>.Inst.StartPurchase(resCost, () => DoRequest());
        }

        private void DoRequest() {
            // The success handler reads the product field when it runs, not a copy taken when the
            // request was sent.
            Client.BlockedRequest("StoreLogic:PurchaseExchangeGift", product.PrimaryKey)
                .OnRequestSuccess(t => {
                    Hide(false);
                    PageMgr.ShowTipPage("PopPage_ChestBalance", PageParam.Hash("rewardContent", product.Res));
                    GA.GameAnalysis.GA_ExchangeGift(product.PrimaryKey, product.CostDiamond);
                });
        }

    }
}
