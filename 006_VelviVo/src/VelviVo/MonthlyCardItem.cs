/*
 * Holds the bindable display values for one monthly card entry in a list and handles taps on it.
 * Each public property reads and writes a private UIBinding property, so setting it updates
 * whatever view is bound to the item. ClickMonthly relies on two plain fields filled by whoever
 * builds the item: CardIdx selects the card's product in the IAP config, and PrimaryKey identifies
 * the card in the player's purchase record. Both must refer to the same card before a tap arrives.
 */
namespace VelviVo
{
    using global::UnityEngine;
    using global::Dravinix;

    public class MonthlyCardItem : UIBinding.ItemContext
    {
        public string CardIcon
        {
            get
            {
                return this._privateCardIconProperty.GetValue();
            }
            set
            {
                this._privateCardIconProperty.SetValue(value, false);
            }
        }

        public string Name
        {
            get
            {
                return this._privateNameProperty.GetValue();
            }
            set
            {
                this._privateNameProperty.SetValue(value, false);
            }
        }

        public string Details
        {
            get
            {
                return this._privateDetailsProperty.GetValue();
            }
            set
            {
                this._privateDetailsProperty.SetValue(value, false);
            }
        }

        public string MonthlyTip
        {
            get
            {
                return this._privateMonthlyTipProperty.GetValue();
            }
            set
            {
                this._privateMonthlyTipProperty.SetValue(value, false);
            }
        }

        public string MonthlyLeftDays
        {
            get
            {
                return this._privateMonthlyLeftDaysProperty.GetValue();
            }
            set
            {
                this._privateMonthlyLeftDaysProperty.SetValue(value, false);
            }
        }

        public bool MonthlyCanReceive
        {
            get
            {
                return this._privateMonthlyCanReceiveProperty.GetValue();
            }
            set
            {
                this._privateMonthlyCanReceiveProperty.SetValue(value, false);
            }
        }

        public bool Received
        {
            get
            {
                return this._privateReceivedProperty.GetValue();
            }
            set
            {
                this._privateReceivedProperty.SetValue(value, false);
            }
        }

        /// <summary>
        /// Branches on the card's status in the purchase record, checked in the order can-receive,
        /// already-received, can-buy; if none matches, the tap does nothing. The diamond amount is
        /// read from the config product before the branch so the success callback can capture it,
        /// although only the claim path uses it.
        /// </summary>
        public void ClickMonthly()
        {
            IAPProduct iAPProduct = CfgDataCollection.GetIAPProductCfgData().GetIAPProduct(IAPType.Month, this.CardIdx);
            int amount = iAPProduct.GetIAPRes("R", "diamond").amount;
            if (ProfileMgr.IAPRecordProfile.MonthlyCardIsStatus(this.PrimaryKey, IAPStatus.CanReceive))
            {
                // The claim is a blocking server call keyed by PrimaryKey, and the reward popup
                // appears only after it succeeds. The popup shows one diamond line with the
                // configured amount, e.g. 300 if the product lists 300 diamonds.
                Client.BlockedRequest("StoreLogic:ReceiveMonthlyReward", this.PrimaryKey).OnRequestSuccess(delegate(JsonRPCResult result)
                {
                    PageHepler.Workflow_ShowRewardBalance(new System.Collections.Generic.List<RewardContentItem>
					{
						new RewardContentItem("R", "diamond", amount, string.Empty)
					}, null, null);
                });
            }
            else if (ProfileMgr.IAPRecordProfile.MonthlyCardIsStatus(this.PrimaryKey, IAPStatus.AlreadyReceived))
            {
                MonoSingletonAC<TipsMgr>.Inst.Create(LanguageManager.GetValue("MonthlyReceived"), UIDataUtils.RED_TXT_COLOR);
            }
            else if (ProfileMgr.IAPRecordProfile.MonthlyCardIsStatus(this.PrimaryKey, IAPStatus.CanBuy))
            {
                // Buying starts the store purchase for the config product's id with no result
                // handler passed, so no reward popup is shown from here.
                IAPManager.PurchaseProduct(iAPProduct.ProductId, null);
            }
        }

        /// <summary>
        /// Index of this card among the monthly products in the IAP config; it is paired with
        /// PrimaryKey, which is used for the status checks.
        /// </summary>
        public int CardIdx;

        public int PrimaryKey;

        private readonly UIBinding.Property<string> _privateCardIconProperty = new UIBinding.Property<string>();

        private readonly UIBinding.Property<string> _privateNameProperty = new UIBinding.Property<string>();

        private readonly UIBinding.Property<string> _privateDetailsProperty = new UIBinding.Property<string>();

        private readonly UIBinding.Property<string> _privateMonthlyTipProperty = new UIBinding.Property<string>();

        private readonly UIBinding.Property<string> _privateMonthlyLeftDaysProperty = new UIBinding.Property<string>();

        private readonly UIBinding.BoolProperty _privateMonthlyCanReceiveProperty = new UIBinding.BoolProperty();

        private readonly UIBinding.BoolProperty _privateReceivedProperty = new UIBinding.BoolProperty();
    }
}
