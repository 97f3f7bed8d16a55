/*
 * One entry of the honor coin exchange store. Store_Exchange fills its bindable fields and sets
 * Config, a reward with its honor coin price, and Id. Click refuses an owned aircraft with a tip
 * and otherwise opens the market confirm pop page with an HonorCoin cost. On success that page
 * triggers a blocked HonorExchange request carrying Id; when the request succeeds, analytics are
 * logged and an aircraft's code is saved for the store.
 */
using System;
using UIBinding;
using Dravinix;

namespace VelviVo
{
    public class StoreExchangeItem : ItemContext
    {
        public bool IsRare { get => _privateIsRareProperty.GetValue(); set => _privateIsRareProperty.SetValue(value, ignoreEvent: false); }
        public string Icon { get => _privateIconProperty.GetValue(); set => _privateIconProperty.SetValue(value, ignoreEvent: false); }
        public string ItemName { get => _privateItemNameProperty.GetValue(); set => _privateItemNameProperty.SetValue(value, ignoreEvent: false); }
        public int ItemAmount { get => _privateItemAmountProperty.GetValue(); set => _privateItemAmountProperty.SetValue(value, ignoreEvent: false); }
        public int Price { get => _privatePriceProperty.GetValue(); set => _privatePriceProperty.SetValue(value, ignoreEvent: false); }
        public int Category { get => _privateCategoryProperty.GetValue(); set => _privateCategoryProperty.SetValue(value, ignoreEvent: false); }
        public bool IsOwned
        {
            get => _privateIsOwnedProperty.GetValue();
            set => _privateIsOwnedProperty.SetValue(value, ignoreEvent: false);
        }
        public (RewardContentItem, int) Config { get; set; }
        public int Id { get; set; }

        public override void Click()
        {
            // FJ in k1 is the same test Store_Exchange uses to put an entry into PlaneList.
            if (Config.Item1.k1 == "FJ" && IsOwned)
            {
                MonoSingletonAC<TipsMgr>.Inst.Create("AircraftOwned");
                return;
            }
            // Item2 is the price from the config tuple, so (reward, 300) costs 300 HonorCoin.
            ResCost cost = new ResCost("HonorCoin", Config.Item2);
            MarketRecItem item = new MarketRecItem(cost, Config.Item1);
            // No request is sent until the confirm page calls OnSuccess; OnFail shows the
            // not-enough-honor-coin tip.
            PageMgr.ShowPopPage("PopPage_MarketConfirmPage", PageParam.Hash("Item", item, "Cost", cost, "OnSuccess", (Action)(() => Client.BlockedRequest("StoreLogic:HonorExchange", new object[] { Id }).OnRequestSuccess((t) =>
            {
                GA.GameAnalysis.GA_HonorCoinRewardExchange_Exchange(Config);
                if (Config.Item1.k1 == "FJ")
                {
                    PopPage_Store.SaveShowPlaneCode(Config.Item1.k2);
                }
            })), "OnFail", (Action)(() => MonoSingletonAC<TipsMgr>.Inst.Create("NotEnoughHonorCoin"))));
        }

        private readonly BoolProperty _privateIsRareProperty = new BoolProperty();
        private readonly Property<string> _privateIconProperty = new Property<string>();
        private readonly Property<string> _privateItemNameProperty = new Property<string>();
        private readonly IntProperty _privateItemAmountProperty = new IntProperty();
        private readonly IntProperty _privatePriceProperty = new IntProperty();
        private readonly IntProperty _privateCategoryProperty = new IntProperty();
        private readonly BoolProperty _privateIsOwnedProperty = new BoolProperty();
    }
}
