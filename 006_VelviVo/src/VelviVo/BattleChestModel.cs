/*
 * Backs one battle-chest slot in the UI with bindable properties and turns a tap on the slot into
 * an action. Each public property delegates to a private property object, so reads and writes go
 * through the binding layer rather than a plain field. Click clears the animation flag and then
 * branches on Own: an owned slot either opens its chest or shows the unlock popup, depending on
 * ChestState. An unowned slot starts the diamond purchase flow in OnTapPurchaseSlot. slotId is the
 * key passed to every downstream call, so it has to be set before the slot can be clicked.
 */
namespace VelviVo
{
    using Dravinix;
    using UIBinding;

    public class BattleChestModel : ItemContext
    {
        /// <summary>
        /// Identifier of this slot. It is passed to the open-chest workflow, the unlock popup
        /// parameters and the profile's UnlockSlot, so it must be assigned before Click runs.
        /// </summary>
        public string slotId;

        public BattleChest chest;

        public bool Own
        {
            get => this._privateOwnProperty.GetValue();
            set => this._privateOwnProperty.SetValue(value);
        }

        public string BgIcon
        {
            get => this._privateBgIconProperty.GetValue();
            set => this._privateBgIconProperty.SetValue(value);
        }

        public string ChestIcon
        {
            get => this._privateChestIconProperty.GetValue();
            set => this._privateChestIconProperty.SetValue(value);
        }

        public int SlotPrice
        {
            get => this._privateSlotPriceProperty.GetValue();
            set => this._privateSlotPriceProperty.SetValue(value);
        }

        public int ChestState
        {
            get => this._privateChestStateProperty.GetValue();
            set => this._privateChestStateProperty.SetValue(value);
        }

        public bool AnyCountdown
        {
            get => this._privateAnyCountdownProperty.GetValue();
            set => this._privateAnyCountdownProperty.SetValue(value);
        }

        public string LeftTime
        {
            get => this._privateLeftTimeProperty.GetValue();
            set => this._privateLeftTimeProperty.SetValue(value);
        }

        public string LeagueStr
        {
            get => this._privateLeagueStrProperty.GetValue();
            set => this._privateLeagueStrProperty.SetValue(value);
        }

        public int AdvancePrice
        {
            get => this._privateAdvancePriceProperty.GetValue();
            set => this._privateAdvancePriceProperty.SetValue(value);
        }

        public bool AnimEnable
        {
            get => this._privateAnimEnableProperty.GetValue();
            set => this._privateAnimEnableProperty.SetValue(value);
        }

        public bool MoneyEnough
        {
            get => this._privateMoneyEnoughProperty.GetValue();
            set => this._privateMoneyEnoughProperty.SetValue(value);
        }

        public bool CanQueue
        {
            get => this._privateCanQueueProperty.GetValue();
            set => this._privateCanQueueProperty.SetValue(value);
        }

        public bool IsCounting
        {
            get => this._privateIsCountingProperty.GetValue();
            set => this._privateIsCountingProperty.SetValue(value);
        }

        public int WaitingIndex
        {
            get => this._privateWaitingIndexProperty.GetValue();
            set => this._privateWaitingIndexProperty.SetValue(value);
        }

        /// <summary>
        /// Backing stores for the bindable properties above. They are readonly, so each property
        /// keeps the same backing object for the model's lifetime and only its value changes.
        /// </summary>
        private readonly BoolProperty _privateOwnProperty = new BoolProperty();
        private readonly Property<string> _privateBgIconProperty = new Property<string>();

        private readonly Property<string> _privateChestIconProperty = new Property<string>();

        private readonly IntProperty _privateSlotPriceProperty = new IntProperty();

        private readonly IntProperty _privateChestStateProperty = new IntProperty();

        private readonly BoolProperty _privateAnyCountdownProperty = new BoolProperty();

        private readonly Property<string> _privateLeftTimeProperty = new Property<string>();

        private readonly Property<string> _privateLeagueStrProperty = new Property<string>();

        private readonly IntProperty _privateAdvancePriceProperty = new IntProperty();

        private readonly BoolProperty _privateAnimEnableProperty = new BoolProperty();

        private readonly BoolProperty _privateMoneyEnoughProperty = new BoolProperty();

        private readonly BoolProperty _privateCanQueueProperty = new BoolProperty();

        private readonly BoolProperty _privateIsCountingProperty = new BoolProperty();

        private readonly IntProperty _privateWaitingIndexProperty = new IntProperty();

        public override void Click()
        {
            base.Click();
            // Any tap clears AnimEnable before branching, so the flag is off whichever action
            // follows.
            if (AnimEnable)
            {
                AnimEnable = false;
            }
            if (Own)
            {
                // State value 3 goes straight to the open workflow. Every other state of an owned
                // slot shows the unlock popup, with the slotId passed as a hashed page parameter.
                if (ChestState == 3)
                {
                    PageHepler.Workflow_OpenBattleChest(this.slotId);
                }
                else
                {
                    PageMgr.ShowPopPage("PopPage_UnlockChest", PageParam.Hash(new object[]{ "slotId", slotId }));
                }
            }
            else
            {
                OnTapPurchaseSlot();
            }
            // The button sound plays after the action has been dispatched, in every branch.
            Dravinix.UnitsAudioHelper.PlayUIClip("BtnClip01");
        }

        /// <summary>
        /// Costs SlotPrice diamonds. If the player lacks them, StartPurchase is called with no
        /// callback and the method returns, so that tap never unlocks anything. Otherwise a confirm
        /// page is shown, and only its confirm callback runs StartPurchase; that call's callback
        /// then calls UnlockSlot. For example, with SlotPrice 50 the message is built from
        /// UnlockChestSeatMsg with 50, and the slot unlocks only after the confirm and purchase
        /// callbacks have both run.
        /// </summary>
        void OnTapPurchaseSlot()
        {
            ResCost cost = new ResCost("diamond", SlotPrice);
            if(!ResHelper.IsResEnough(cost))
            {
                PurchaseWorkflow.Inst.StartPurchase(cost, null);
                return;
            }
            string title = LanguageManager.GetValue("UnlockSlot");
            string content = LanguageManager.GetValue("UnlockChestSeatMsg", SlotPrice);
            PayConfirmPage.ShowPayPage(title, content, string.Empty, "Cancel", null, cost,  () =>
            {
                PurchaseWorkflow.Inst.StartPurchase(cost, () =>
                {
                    ProfileMgr.BattleChestProfile.UnlockSlot(slotId);
                });
            }, string.Empty);
        }
    }
}
