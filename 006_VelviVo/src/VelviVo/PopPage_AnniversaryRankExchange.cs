/*
 * Runs the exchange store pop-up, where the player trades an activity currency for listed rewards,
 * for Anniversary8, EggPlane or ThemedEvent. OnBringIn reads the activity type, subscribes Refresh
 * to "UserProfileUpdate" and OnTapItem to item selection, and starts a per-second countdown;
 * OnDismiss undoes all three. Refresh rebuilds each AnniversaryRankExchangeItem cell from the
 * activity's config and calls the cell's Refresh, so its limit and affordability follow the
 * profile. OnTapItem checks the remaining limit and the balance, opens a quantity or confirm page,
 * and after a final dialog performs the exchange through the activity's profile.
 */
using System;
using UIBinding;
using Dravinix;

namespace VelviVo
{
    public class PopPage_AnniversaryRankExchange : AbstractPage
    {
        public  string Title {
            get => _privateTitleProperty.GetValue();
            set => _privateTitleProperty.SetValue(value);
        }

        private readonly Property<string> _privateTitleProperty = new();

        public  string Time {
            get => _privateTimeProperty.GetValue();
            set => _privateTimeProperty.SetValue(value);
        }

        private readonly Property<string> _privateTimeProperty = new();

        public Collection<AnniversaryRankExchangeItem> ItemList { get; } = new Collection<AnniversaryRankExchangeItem>();

        public  int Medal {
            get => _privateMedalProperty.GetValue();
            set => _privateMedalProperty.SetValue(value);
        }

        private readonly IntProperty _privateMedalProperty = new();

        public  string IconRes {
            get => _privateIconResProperty.GetValue();
            set => _privateIconResProperty.SetValue(value);
        }

        private readonly Property<string> _privateIconResProperty = new();

        /// <summary>
        /// Set on every bring-in; all the refresh, countdown and tap logic branches on it.
        /// </summary>
        private ActivityType _activityType;
        public override void OnCreate()
        { 
            // The title depends on no parameter, so it is set once, at creation.
            Title = LanguageManager.GetValue("ExchangeStore").ToTitleUpper();
        }

        public override void OnBringIn()
        {
            _activityType = Param.TryPopGet("activityType", ActivityType.Anniversary8);
            
            Messenger.AddListener("UserProfileUpdate", Refresh);
            ItemList.OnItemSelect += OnTapItem;
            InvokeRepeating("RefreshRemainTime", 0, 1);
            Refresh();
        }
        
        public override void OnDismiss(bool destroyed)
        {
            base.OnDismiss(destroyed);
            Messenger.RemoveListener("UserProfileUpdate", Refresh);
            ItemList.OnItemSelect -= OnTapItem;
            CancelInvoke();
        }

        /// <summary>
        /// Works out the seconds left until the activity's exchange end. time starts at -1, so a
        /// missing EggPlane or ThemedEvent config, or an unlisted activity type, counts as ended:
        /// the "ActivityEnds" tip shows and all pop pages close. Otherwise Time shows the localized
        /// prefix plus the formatted seconds.
        /// </summary>
        private void RefreshRemainTime()
        {
            double time = -1;
            switch (_activityType)
            {
                case ActivityType.Anniversary8:
                    // Anniversary8 counts down to its separate ExchangeEndTime, while the other
                    // activities use their overall end time.
                    time = (CfgDataCollection.GetAnniversaryRankCfgData().ExchangeEndTime - TimeManager.Inst.ServerNowTime).TotalSeconds;
                    break;
                case ActivityType.EggPlane:
                    var rp = CfgDataCollection.GetEggPlaneCfgData().GetActiveConfig();
                    if (rp != null)
                    {
                        time = (rp.EndTime - TimeManager.Inst.ServerNowTime).TotalSeconds;
                    }
                    break;
                case ActivityType.ThemedEvent:
                    var provider = CfgDataCollection.GetThemedEventCfgData().GetActivePeriod();
                    
                    if (provider != null)
                    {
                        time = (provider.endTime - TimeManager.Inst.ServerNowTime).TotalSeconds;
                    }
                    break;
            }
            
            if (time < 0)
            {
                TipsMgr.Inst.Create("ActivityEnds");
                PageMgr.HideAllPopPage(false);
            }
            else
            {
                Time = LanguageManager.GetAddColonValue("ExchangeEndsIn") + TimeFormatter.FormatTime(time);
            }
        }

        /// <summary>
        /// Fills one cell per config entry at the same index and stamps it with the activity type
        /// and config. It then calls the cell's Refresh so its limit text and Enough flag match the
        /// profile, and afterwards trims the cells past the entry count. Medal shows the balance
        /// that the cells compare against.
        /// </summary>
        private void Refresh()
        {
            switch (_activityType)
            {
                case ActivityType.Anniversary8:
                    Medal = ProfileMgr.AnniversaryRankProfile.Medal;
                    var config = CfgDataCollection.GetAnniversaryRankCfgData();
                    var exchangeItems = config.ExchangeItems;
                    // The currency icon comes from the first entry's cost type, so this branch
                    // expects at least one exchange item.
                    IconRes = UIDataUtils.GetRewardIcon(exchangeItems[0].Price.CostType);

                    int i = 0;
                    foreach (var item in exchangeItems)
                    {
                        var cell = ItemList.GetItem(i++);
                        cell.ActivityType = _activityType;
                        cell.Config = item;
                        cell.Name = item.Reward.GetRewardResName();
                        cell.Amount = item.Reward.amount;
                        cell.RewardIcon = UIDataUtils.GetRewardIcon(item.Reward);
                        // Anniversary8 cells take their price from the entry's Medal value; the
                        // other activities use Price.CostValue.
                        cell.Price = item.Medal;
                        cell.IconPrice = UIDataUtils.GetRewardIcon(item.Price.CostType);
                        cell.LimitCount = item.Limit;
                        cell.Refresh();
                    }
                        
                    ItemList.RemoveMoreoutItem(exchangeItems.Count);
                    break;
                case ActivityType.EggPlane:
                    Medal = ProfileMgr.EggPlaneProfile.Coin;
                    var rp = CfgDataCollection.GetEggPlaneCfgData().GetActiveConfig();
                    // With no active EggPlane config, the method returns after setting Medal and
                    // leaves the cells as they were; ThemedEvent below does the same.
                    if (rp == null)
                        return;
                    var rpList = rp.BattleExchangeList;
                    int k = 0;
                    // As with Anniversary8, reading rpList[0] expects a non-empty list.
                    IconRes = UIDataUtils.GetRewardIcon(rpList[0].Price.CostType);
                    foreach (var item in rpList)
                    {
                        var cell = ItemList.GetItem(k++);
                        cell.ActivityType = _activityType;
                        cell.Config = item;
                        cell.Name = item.Reward.GetRewardResName();
                        cell.Amount = item.Reward.amount;
                        cell.RewardIcon = UIDataUtils.GetRewardIcon(item.Reward);
                        cell.Price = item.Price.CostValue;
                        cell.IconPrice = UIDataUtils.GetRewardIcon(item.Price.CostType);
                        cell.LimitCount = item.Limit;
                        cell.Refresh();
                    }
                        
                    ItemList.RemoveMoreoutItem(rpList.Count);
                    break;
                
                case ActivityType.ThemedEvent:
                    Medal = ProfileMgr.ThemedEventProfile.GetMedalNum();
                    var provider = CfgDataCollection.GetThemedEventCfgData().GetActivePeriod();
                    
                    if (provider == null)
                        return;
                    
                    // ThemedEvent takes its icon from MedalResId, so it does not read a first list
                    // entry.
                    IconRes = UIDataUtils.GetRewardIcon(provider.MedalResId);
                    int l = 0;
                    foreach (var item in provider.Medals)
                    {
                        var cell = ItemList.GetItem(l++);
                        cell.ActivityType = _activityType;
                        cell.Config = item;
                        cell.Name = item.Reward.GetRewardResName();
                        cell.Amount = item.Reward.amount;
                        cell.RewardIcon = UIDataUtils.GetRewardIcon(item.Reward);
                        cell.Price = item.Price.CostValue;
                        cell.IconPrice = UIDataUtils.GetRewardIcon(item.Price.CostType);
                        cell.LimitCount = item.Limit;
                        cell.Refresh();
                    }
                                        
                    ItemList.RemoveMoreoutItem(l);
                    break;
                
            }
        }

        /// <summary>
        /// Clears the selection at once, then checks the remaining limit and the cell's Enough flag
        /// in that order, showing a tip and stopping on either failure. Only after both checks pass
        /// does it open a follow-up page.
        /// </summary>
        public void OnTapItem(ItemContext context)
        {
            ItemList.SelectedItem = null;

            if (!(context is AnniversaryRankExchangeItem item))
                return;

            // Remaining exchanges for this slot: a Limit of 5 with 3 already done gives 2. For
            // Anniversary8, this is passed to PopPage_MultiExchange as the maximum quantity.
            var limit = item.LimitCount - GetVal();

            if (limit <= 0)
            {
                TipsMgr.Inst.Create("MaxExchangeLimitTip");
                return;
            }
            
            // item.Enough is the value set by the cell's last Refresh, not a fresh balance check.
            if (!item.Enough)
            {
                TipsMgr.Inst.Create(_activityType == ActivityType.Anniversary8 ? "NotEnoughScoreTip" : "NotEnoughPin");
                return;
            }

            if (_activityType == ActivityType.Anniversary8)
            {
                // Anniversary8 lets the player choose a quantity, and that page hands the chosen
                // count to OnSuccess.
                PageMgr.ShowPopPage("PopPage_MultiExchange", PageParam.Hash("reward", item.Config.Reward, "price", item.Config.Price, "limit", limit, "onSuccess", new Action<int>(OnSuccess), "onFail", new Action(() =>
                {
                    TipsMgr.Inst.Create("NotEnoughScoreTip");
                })));
            }
            else
            {
                // The other activities confirm a single exchange. MarketRecItem receives a
                // delegate to GetVal so it can read the current count, and success calls OnSuccess
                // with a count of 1.
                PageMgr.ShowPopPage("PopPage_MarketConfirmPage", PageParam.Hash("Item", new MarketRecItem(item.Config, () => GetVal()), "Cost", item.Config.Price, "OnSuccess", new Action(() =>
                {
                    OnSuccess(1);
                }), "OnFail", new Action(() =>
                {
                    TipsMgr.Inst.Create(_activityType == ActivityType.EggPlane ? "NotEnoughScoreTip" : "NotEnoughPin");
                })));
            }

            // The return ends the method body before the local functions below, which capture item
            // and _activityType.
            return;

            // Reads the same per-slot count as the cell's own GetVal, looked up by
            // item.PositionIndex.
            int GetVal()
            {
                switch (_activityType)
                {
                    case ActivityType.Anniversary8:
                        return ProfileMgr.AnniversaryRankProfile.GetExchangeNum(item.PositionIndex);
                    case ActivityType.EggPlane:
                        return ProfileMgr.EggPlaneProfile.GetBattleExchangeNum(item.PositionIndex);
                    case ActivityType.ThemedEvent:
                        return ProfileMgr.ThemedEventProfile.GetMedalExchangeTimes(item.PositionIndex);
                }

                return 0;
            }
            
            // Shows a final confirm dialog naming the reward; the exchange runs only from its Ok
            // action.
            void OnSuccess(int count)
            {
                DialogPage.Show(
                    LanguageManager.GetValue("ConfirmExchange"),
                    LanguageManager.GetValue("ConfirmExchangeTip", item.Config.Reward.resId.GetRewardResName()),
                    "", "Cancel", null,
                    "Ok",
                    () =>
                    {
                        switch (_activityType)
                        {
                            case ActivityType.Anniversary8:
                                Action exchangeAction = () =>
                                {
                                    ProfileMgr.AnniversaryRankProfile.Exchange(item.PositionIndex, count);
                                };

                                // CheckExceedBeforeAdd receives the reward resId and the total
                                // amount, together with the action that performs the exchange. For
                                // example, an amount of 10 with a count of 3 gives 30.
                                PageHepler.CheckExceedBeforeAdd(item.Config.Reward.resId,
                                    item.Config.Reward.amount * count, exchangeAction, ResAddType.Exchange, true);
                                break;

                            case ActivityType.EggPlane:
                                var c = item.Config.Reward;
                                // When the reward's k1 is "AV" and AvatarProfile already owns k2,
                                // a second confirm dialog must be accepted before ExchangeBattle
                                // runs; otherwise it runs at once.
                                if (c.k1 == "AV" && ProfileMgr.AvatarProfile.IsOwn(c.k2))
                                {
                                    DialogPage.Show(
                                        LanguageManager.GetValue("ConfirmExchange"),
                                        LanguageManager.GetValue("ExchangeEggBlueprintConfirmMsg", c.GetRewardResName()),
                                        "", "Cancel", null,
                                        "Ok",
                                        () =>
                                        {
                                            ProfileMgr.EggPlaneProfile.ExchangeBattle(item.PositionIndex);
                                        },
                                        true,
                                        true,
                                        null,
                                        "H_BTN_Red_S"
                                    );
                                }
                                else
                                {
                                    ProfileMgr.EggPlaneProfile.ExchangeBattle(item.PositionIndex);
                                }
                                break;
                    
                            case ActivityType.ThemedEvent:
                                Action addAciton = () =>
                                {
                                    // ThemedEvent passes the whole cell to MedalExchange. It
                                    // reaches OnSuccess only through the confirm page, so count is
                                    // 1 in this branch.
                                    ProfileMgr.ThemedEventProfile.MedalExchange(item);
                                };
                        
                                PageHepler.CheckExceedBeforeAdd(item.Config.Reward.resId,
                                    item.Config.Reward.amount * count, addAciton, ResAddType.Exchange, true);
                                break;
                        }
                    },
                    true,
                    true,
                    null,
                    "H_BTN_Red_S"
                );
            }
        }
    }
}
