/*
 * One row of the season lottery exchange shop, bound to a SeasonLotteryExchangeCfgItem. SetUp
 * fills name, icon, amount, limit text, fragment cost and the SoldOut and MoneyEnough flags from
 * the config and the season lottery profile. Click checks in order that the event is open, the
 * item is not sold out and fragments suffice, showing a tip for the first failure, and otherwise
 * asks for confirmation. Confirming runs DoExchange, which reads CfgItem, so SetUp must have run
 * first.
 */
using UIBinding;
using Dravinix;

namespace VelviVo
{
    public class SeasonLotteryExchangeItem : ItemContext
    {
        public string ResIcon { get => _privateResIconProperty.GetValue(); set => _privateResIconProperty.SetValue(value, ignoreEvent: false); }

        public string ResName { get => _privateResNameProperty.GetValue(); set => _privateResNameProperty.SetValue(value, ignoreEvent: false); }

        public int ResAmt { get => _privateResAmtProperty.GetValue(); set => _privateResAmtProperty.SetValue(value, ignoreEvent: false); }

        public string LimitTip { get => _privateLimitTipProperty.GetValue(); set => _privateLimitTipProperty.SetValue(value, ignoreEvent: false); }

        public bool SoldOut { get => _privateSoldOutProperty.GetValue(); set => _privateSoldOutProperty.SetValue(value, ignoreEvent: false); }

        public int CostVal { get => _privateCostValProperty.GetValue(); set => _privateCostValProperty.SetValue(value, ignoreEvent: false); }

        public bool MoneyEnough { get => _privateMoneyEnoughProperty.GetValue(); set => _privateMoneyEnoughProperty.SetValue(value, ignoreEvent: false); }

        public SeasonLotteryExchangeCfgItem CfgItem { get; private set; }

        public void SetUp(SeasonLotteryExchangeCfgItem cfgItem)
        {
            CfgItem = cfgItem;
            ResName = LocalizeUtils.GetRewardResName(cfgItem.rewardItem);
            ResIcon = UIDataUtils.GetRewardIcon(cfgItem.rewardItem);
            ResAmt = cfgItem.rewardItem.amount;
            // Counts are snapshots taken in SetUp; SoldOut and MoneyEnough change only when SetUp
            // runs again. With a limit of 3, an exchanged count of 3 gives SoldOut true and 2
            // gives false.
            var exchangedCount = ProfileMgr.SeasonLotteryProfile.GetExchangedCount(cfgItem.identifier);
            LimitTip = LanguageManager.GetValue("PackagePurchaseLimit", exchangedCount, cfgItem.limit);
            CostVal = cfgItem.costFragment;
            // Equal counts as enough: 100 fragments against a cost of 100 sets MoneyEnough true.
            MoneyEnough = ProfileMgr.SeasonLotteryProfile.Fragment >= CostVal;
            SoldOut = exchangedCount >= cfgItem.limit;
        }

        public override void Click()
        {
            base.Click();
            // Order matters: an expired event shows its tip even when the item is also sold out or
            // unaffordable.
            if (!CfgDataCollection.GetSeasonLotteryCfgData().IsOpen())
                MonoSingletonAC<TipsMgr>.Inst.Create("EventExpired");
            else if (SoldOut)
                MonoSingletonAC<TipsMgr>.Inst.Create("ItemsSoldOut");
            else if (!MoneyEnough)
                MonoSingletonAC<TipsMgr>.Inst.Create("InsufficientFragmentTip");
            else
            {
                PageParam pageParam = new();
                pageParam["ActTypeId"] = 10;
                // DoExchange runs only when the player presses Confirm in this dialog.
                DialogPage.Show("ConfirmExchange", LanguageManager.GetValue("ConfirmExchangeTip", ResName), string.Empty, "Cancel", null, "Confirm", DoExchange, true, true, pageParam, "H_BTN_Red_S");
            }
        }

        private void DoExchange()
        {
            // The exchange and its analytics event run only inside the callback handed to
            // CheckExceedBeforeAdd along with the reward's resId and amount.
            PageHepler.CheckExceedBeforeAdd(CfgItem.rewardItem.resId, CfgItem.rewardItem.amount, () =>
            {
                ProfileMgr.SeasonLotteryProfile.Exchange(CfgItem.identifier);
                GA.GameAnalysis.GA_GoldCoreTreasureActivity_ExchangeStore(CfgItem.rewardItem);
            }, ResAddType.Exchange, true, false, true);
        }

        private readonly Property<string> _privateResIconProperty = new Property<string>();
        private readonly Property<string> _privateResNameProperty = new Property<string>();
        private readonly IntProperty _privateResAmtProperty = new IntProperty();
        private readonly Property<string> _privateLimitTipProperty = new Property<string>();
        private readonly BoolProperty _privateSoldOutProperty = new BoolProperty();
        private readonly IntProperty _privateCostValProperty = new IntProperty();
        private readonly BoolProperty _privateMoneyEnoughProperty = new BoolProperty();
    }
}
