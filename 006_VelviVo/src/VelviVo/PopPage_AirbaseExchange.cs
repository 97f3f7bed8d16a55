/*
 * Runs the weekly exchange store popup, where challenge coins buy configured rewards. Refresh
 * rebuilds one entry per config row and trims extras; it runs on bring-in and on each
 * UserProfileUpdate message. A one-second timer shows the time until the next weekly reset. Once
 * the stored refresh time falls outside the current week, the timer keeps asking for a profile
 * update and closes any open purchase popup. Tapping an entry checks the remaining limit and
 * State, then opens the quantity purchase popup, whose success callback performs the exchange.
 */
using System;
using System.Collections.Generic;
using UIBinding;
using VelviVo;
using Dravinix;

namespace VelviVo
{
    public class PopPage_AirbaseExchange : AbstractPage
    {
        public Collection<AirbaseExchangeItem> ItemList { get; } = new Collection<AirbaseExchangeItem> ();

        private readonly Property<string> _privateTitleProperty = new Property<string> ();

        private readonly Property<string> _privateTimeProperty = new Property<string> ();

        private readonly Property<int> _privateCoinProperty = new Property<int> ();

        private readonly Property<string> _privateIconResProperty = new Property<string> ();
        public string Title { get => _privateTitleProperty.GetValue (); set => _privateTitleProperty.SetValue (value); }
        public string Time { get => _privateTimeProperty.GetValue (); set => _privateTimeProperty.SetValue (value); }
        public int Coin { get => _privateCoinProperty.GetValue (); set => _privateCoinProperty.SetValue (value); }
        public string IconRes { get => _privateIconResProperty.GetValue (); set => _privateIconResProperty.SetValue (value); }

        /// <summary>
        /// Counts timer ticks spent outside the stored week. It is only ever incremented, so while
        /// out of week a request goes out on every third tick.
        /// </summary>
        int _requestTimer = 0;

        public override void OnCreate()
        {
            Title = LocalizeUtils.ToTitleUpper(LanguageManager.GetValue("ExchangeStore"));
        }

        public override void OnBringIn()
        {
            Messenger.AddListener("UserProfileUpdate", Refresh);
            ItemList.OnItemSelect += OnTapItem;
            InvokeRepeating("RefreshRemainTime", 0f, 1f);
            Refresh();
        }

        public override void OnDismiss(bool destroyed)
        {
            base.OnDismiss(destroyed);
            Messenger.RemoveListener("UserProfileUpdate", Refresh);
            ItemList.OnItemSelect -= OnTapItem;
            // CancelInvoke with no name stops every invoke on this component, including
            // RefreshRemainTime.
            CancelInvoke();
        }

        void RefreshRemainTime()
        {
            // The week is compared on server time using the user's Zoom value. Within the same
            // week, the countdown runs on client trusted time to seven days after GetMonday00 of
            // now: if that Monday value is two days back, about five days remain.
            if (TimeUtil.IsSameWeekByTimestamp(ProfileMgr.AirbaseProfile.ExchangeRefreshTime, MonoSingleton<TimeManager>.Inst.ServerTimestamp, Singleton<UserProfile>.Inst.Zoom))
            {
                double remainSeconds = (TimeUtil.GetMonday00(MonoSingleton<TimeManager>.Inst.ClientTrustyNowTime).AddDays(7) - MonoSingleton<TimeManager>.Inst.ClientTrustyNowTime).TotalSeconds;
                Time = LanguageManager.GetValue("ItemsRefreshIn", TimeFormatter.FormatTime(remainSeconds, TimeFormatter.TimeUnitType.DownToSeconds));
            }
            else
            {
                // Out of week, the text shows 0, a profile update is requested on ticks 3, 6, 9
                // and so on, and the purchase popup is closed so it does not stay open over stale
                // store data.
                Time = LanguageManager.GetValue("ItemsRefreshIn", 0);
                if (++_requestTimer % 3 == 0)
                {
                    ProfileUtils.RequestUpdateUserProfile();
                }
                if (PageMgr.IsPageActive("PopPage_MultiExchangeWithoutOwnAmt"))
                {
                    PageMgr.Hide("PopPage_MultiExchangeWithoutOwnAmt");
                }
            }
        }

        /// <summary>
        /// Entries are reused by index in config list order. State is recomputed for each entry so
        /// profile changes show up, and entries beyond list.Count are removed.
        /// </summary>
        void Refresh()
        {
            this.Coin = ProfileMgr.AirbaseProfile.ChallengeCoin;
            List<AirbaseExchangeItemData> list = CfgDataCollection.GetAirbaseExchangeCfgData().ExchangeList;
            int index = 0;
            foreach (var cfgItem in list)
            {
                AirbaseExchangeItem itemContext = UIBindingHelper.GetItem<AirbaseExchangeItem>(index++, this.ItemList);
                itemContext.CfgItem = cfgItem;
                itemContext.Name = LocalizeUtils.GetRewardResName(cfgItem.Reward);
                itemContext.Amount = cfgItem.Reward.amount;
                itemContext.Icon = UIDataUtils.GetRewardIcon(cfgItem.Reward);
                itemContext.Cost = cfgItem.Cost;
                itemContext.Quality = cfgItem.Quality;
                itemContext.Refresh();
            }
            PageHepler.RemoveMoreoutItem(list.Count, ItemList);
        }


        public void OnTapItem(ItemContext context)
        {
            // Selection is reset at once, because the tap is handled as an action and not a
            // lasting choice.
            ItemList.SelectedItem = null;
            var item = context as AirbaseExchangeItem;
            if (item == null)
            {
                return;
            }
            // limit is what remains of the per-config cap: Limit 5 with 2 done gives 3, which is
            // also passed to the purchase popup. The limit check comes first, so an exhausted
            // entry shows the limit tip even when coins are short.
            int limit = item.CfgItem.Limit - ProfileMgr.AirbaseProfile.GetExchangeCnt(item.CfgItem);
            if (limit <= 0)
            {
                MonoSingletonAC<TipsMgr>.Inst.Create("ExchangeLimitReached");
            }
            else if (item.State == 0)
            {
                MonoSingletonAC<TipsMgr>.Inst.Create("NotEnoughChallengeCoin");
            }
            else
            {
                // The price is a "ChallengeCoin:cost" string. The popup calls onSuccess with the
                // chosen count, which goes through the exceed check before the profile exchange
                // runs, and onFail shows the coin tip.
                PageParam args = PageParam.Hash(
                    "reward", item.CfgItem.Reward,
                    "price", new ResCost(string.Format("{0}:{1}", "ChallengeCoin", item.CfgItem.Cost)),
                    "limit", limit,
                    "onSuccess", new Action<int>((count) => {
                        PageHepler.CheckExceedBeforeAdd(item.CfgItem.Reward.resId, count,
                        () => {
                            ProfileMgr.AirbaseProfile.Exchange(item.CfgItem, count);
                        }, ResAddType.Exchange, true);
                    }),
                    "onFail", new Action(() => {
                        MonoSingletonAC<TipsMgr>.Inst.Create("NotEnoughChallengeCoin");
                    }));
                PageMgr.ShowPopPage("PopPage_MultiExchangeWithoutOwnAmt", args);
            }
        }

        public void OnTapInfo()
        {
            MonoSingletonAC<BubbleManager>.Inst.Show("GeneralBubble", BubbleDirection.Left,
                PageParam.Hash(
                    "msg", LanguageManager.GetValue("ChallengeCoinGainWay")
                ));
        }

        public void OnTapCoin()
        {
            // Builds a one-coin reward item only to show the coin's info bubble.
            MonoSingletonAC<ActivityManager>.Inst.ShowOARewardBubble(new RewardContentItem("ChallengeCoin:1"), BubbleDirection.Default);
        }
    }
}
