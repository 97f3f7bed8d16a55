/*
 * Binds one entry of the season gift exchange list, showing its reward, its medal cost, the
 * remaining exchange count and a state read from SeasonGiftProfile. SetUp must run before any tap
 * because both tap handlers read the config entry it stores. OnTapBtn refuses after the activity
 * has ended. Otherwise it branches on State: 0 shows a not-enough tip, 1 starts the exchange, and
 * any other value shows sold out. An exchange first goes through an over-limit check and then a
 * blocked server request, and it is logged to analytics on success.
 */
using Cysharp.Threading.Tasks;
using UIBinding;
using Dravinix;
using Dravinix.BW;

namespace VelviVo
{
    [Continent(GameContinent.Prefeture)]
    public class SeasonGiftExchangeItem : ItemContext
    {
        private readonly Property<string> _privateNameProperty = new Property<string>();
        private readonly Property<string> _privateIconProperty = new Property<string>();
        private readonly Property<string> _privateAmountProperty = new Property<string>();
        private readonly Property<string> _privateLimitProperty = new Property<string>();
        private readonly Property<int> _privateCostProperty = new Property<int>();
        private readonly Property<int> _privateStateProperty = new Property<int>();

        public string Name
        {
            get
            {
                return _privateNameProperty.GetValue();
            }
            set
            {
                _privateNameProperty.SetValue(value, false);
            }
        }

        public string Icon
        {
            get
            {
                return _privateIconProperty.GetValue();
            }
            set
            {
                _privateIconProperty.SetValue(value, false);
            }
        }

        public string Amount
        {
            get
            {
                return _privateAmountProperty.GetValue();
            }
            set
            {
                _privateAmountProperty.SetValue(value, false);
            }
        }

        public string Limit
        {
            get
            {
                return _privateLimitProperty.GetValue();
            }
            set
            {
                _privateLimitProperty.SetValue(value, false);
            }
        }

        public int Cost
        {
            get
            {
                return _privateCostProperty.GetValue();
            }
            set
            {
                _privateCostProperty.SetValue(value, false);
            }
        }

        public int State
        {
            get
            {
                return _privateStateProperty.GetValue();
            }
            set
            {
                _privateStateProperty.SetValue(value, false);
            }
        }

        private SeasonGiftExchangeItemData _cfgItem;

        public void SetUp(SeasonGiftExchangeItemData cfgItem)
        {
            Name = LocalizeUtils.GetRewardResName(cfgItem.Reward.resId);
            Icon = UIDataUtils.GetRewardIcon(cfgItem.Reward.resId);
            // For example, a reward amount of 20 is shown as "x20".
            Amount = $"x{cfgItem.Reward.amount}";
            Cost = cfgItem.Medal;
            int count = ProfileMgr.SeasonGiftProfile.GetExchangeCount(cfgItem.Index);
            // The remaining count is Limit minus the exchanges made so far. For example, limit 5
            // with 2 exchanged passes 3 and 5 to the "PackagePurchaseLimit" text.
            Limit = LanguageManager.GetValue("PackagePurchaseLimit", cfgItem.Limit - count, cfgItem.Limit);
            State = (int)ProfileMgr.SeasonGiftProfile.GetExchangeState(cfgItem);
            _cfgItem = cfgItem;
        }

        private void OnTapBtn()
        {
            if (ProfileMgr.SeasonGiftProfile.IsActEnd())
            {
                MonoSingletonAC<TipsMgr>.Inst.Create("ActivityEnds");
                return;
            }

            if (State == 0)
            {
                MonoSingletonAC<TipsMgr>.Inst.Create("NotEnoughPin");
            }
            else if (State == 1)
            {
                // The exchange request is sent only from inside the callback given to
                // CheckExceedBeforeAdd, together with the reward's resource id, amount and
                // ResAddType.Exchange.
                PageHepler.CheckExceedBeforeAdd(_cfgItem.Reward.resId, _cfgItem.Reward.amount, () =>
                {
                    // The request carries the entry's Index. Analytics is recorded only in the
                    // success handler.
                    Client.BlockedRequest("OALogic:ExchangeSeasonGiftItem", _cfgItem.Index).OnRequestSuccess((result) =>
                    {
                        GA.GameAnalysis.GA_SeasonGiftExchange(_cfgItem);
                    });
                }, ResAddType.Exchange);
            }
            else
            {
                MonoSingletonAC<TipsMgr>.Inst.Create("ItemsSoldOut");
            }
        }

        private void OnTapReward()
        {
            // Shows a bubble for the entry's reward anchored LeftDown and uses _cfgItem, so it
            // depends on SetUp having run.
            MonoSingletonAC<ActivityManager>.Inst.ShowOARewardBubble(_cfgItem.Reward, BubbleDirection.LeftDown);
        }
    }
}
