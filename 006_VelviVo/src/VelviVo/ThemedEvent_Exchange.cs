/*
 * Lists the themed event's exchanges: each row trades up to three held resources for one reward,
 * within a per-entry limit checked against exchange times stored in the event profile. The page
 * builds rows from the active period's exchange configs and hands each row its own Refresh as a
 * callback, so a successful exchange request re-renders every row. A once-per-second tick updates
 * the end countdown and lets the profile roll over to a new day. A reminder toggle stores the
 * current period id in the local profile, or 0 when cleared.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UIBinding;
using UnityEngine;
using Dravinix;

namespace VelviVo
{
    public class ThemedEvent_Exchange : AbstractPage
    {
        readonly Property<string> _privateTimeProperty = new Property<string>();
        readonly Property<string> _privateTipProperty = new Property<string>();
        readonly Property<bool> _privateDisableRemindExchangeProperty = new Property<bool>();
        readonly Collection<ThemedEventExchangeItem> _privateExchangeList = new Collection<ThemedEventExchangeItem>();
        public string Time
        {
            get
            {
                return _privateTimeProperty.GetValue();
            }
            set
            {
                _privateTimeProperty.SetValue(value, false);
            }
        }
        public string Tip
        {
            get
            {
                return _privateTipProperty.GetValue();
            }
            set
            {
                _privateTipProperty.SetValue(value, false);
            }
        }
        public bool DisableRemindExchange
        {
            get
            {
                return _privateDisableRemindExchangeProperty.GetValue();
            }
            set
            {
                _privateDisableRemindExchangeProperty.SetValue(value, false);
            }
        }
        public Collection<ThemedEventExchangeItem> ExchangeList => _privateExchangeList;
        
        public override void OnCreate()
        {

        }

        public override void OnBringIn()
        {
            // Rows are built only here and in the exchange callback, so other changes show only
            // after an exchange or the next entry.
            Refresh();

            // RefreshPerSec is invoked by name, at once and then every second, until CancelInvoke
            // in OnDismiss.
            InvokeRepeating("RefreshPerSec", 0f, 1.0f);
        }

        public override void OnDismiss(bool destroyed)
        {
            CancelInvoke();
        }

        void Refresh()
        {
            var period = CfgDataCollection.GetThemedEventCfgData().GetActivePeriod();
            // Without an active period nothing is updated, and rows keep their previous content.
            if (period == null)
            {
                return;
            }

            // True only when the stored reminder id matches the active period, so a period with a
            // different id starts with the toggle off.
            DisableRemindExchange = ProfileMgr.LocalUserProfile.GetThemedEventExchangeRemindId() == period.id;
            var exchangeCfgs = period.Exchanges;
            for (int i = 0; i < exchangeCfgs.Count; i++)
            {
                // Rows are fetched or created by index and reused across refreshes. Refresh itself
                // is the callback, so an exchange re-renders the whole list.
                UIBindingHelper.GetItem<ThemedEventExchangeItem>(i, ExchangeList).SetData(i, exchangeCfgs[i], Refresh);
            }

            Tip = LanguageManager.GetValue("NewVersionExchangeTip");
        }

        void RefreshPerSec()
        {
            var period = CfgDataCollection.GetThemedEventCfgData().GetActivePeriod();
            if (period == null)
            {
                return;
            }
            // Seconds left until the period ends, measured against server time rather than the
            // device clock.
            var secs = (period.endTime - MonoSingleton<TimeManager>.Inst.ServerNowTime).TotalSeconds;
            Time = LanguageManager.GetValue("ExchangeEndsIn") + ": " + TimeFormatter.FormatTime(secs);

            // Called every tick so a day change is picked up while the page stays open.
            ProfileMgr.ThemedEventProfile.TryRefreshNewDay();
        }

        public void OnTapExchangeRemind()
        {
            DisableRemindExchange = !DisableRemindExchange;
            // Stores the active period id when the toggle is on and 0 when it is off, matching the
            // comparison in Refresh.
            ProfileMgr.LocalUserProfile.SetThemedEventExchangeRemindId(DisableRemindExchange ? CfgDataCollection.GetThemedEventCfgData().GetActivePeriod().id : 0);
        }
    }

    /// <summary>
    /// One exchange row: shows the required items with held/needed counts, the reward and the
    /// exchange progress, and handles taps on the button, the reward and each required item.
    /// </summary>
    public class ThemedEventExchangeItem : ItemContext
    {
        readonly Property<int> _privateItemCntProperty = new Property<int>();
        readonly Property<string> _privateItem1Property = new Property<string>();
        readonly Property<string> _privateItem2Property = new Property<string>();
        readonly Property<string> _privateItem3Property = new Property<string>();
        readonly Property<string> _privateAmount1Property = new Property<string>();
        readonly Property<string> _privateAmount2Property = new Property<string>();
        readonly Property<string> _privateAmount3Property = new Property<string>();
        readonly Property<string> _privateRewardIconProperty = new Property<string>();
        readonly Property<string> _privateRewardAmountProperty = new Property<string>();
        readonly Property<string> _privateExchangeInfoProperty = new Property<string>();
        readonly Property<bool> _privateExchangableProperty = new Property<bool>();
        readonly Property<string> _privateProgressTextProperty = new Property<string>();
        readonly Property<Vector3> _privateProgressScaleProperty = new Property<Vector3>();
        readonly Property<string> _privateBtnTextProperty = new Property<string>();
        /// <summary>
        /// Reward from the last SetData, used for the overflow check, the analytics after a request
        /// and the reward bubble.
        /// </summary>
        private RewardContentItem _res;
        /// <summary>
        /// Position in the period's exchange list, sent as the request argument and used to read
        /// exchange times from the profile.
        /// </summary>
        private int _index;
        public Action Callback;
        /// <summary>
        /// Chosen in SetData and read by OnTapExchange only to pick which tip to show when the
        /// button is disabled.
        /// </summary>
        private int _state = 0;//0normal,1notenough,2max
        private List<RewardContentItem> _exchangeItems = new List<RewardContentItem>();

        public int ItemCnt { get { return _privateItemCntProperty.GetValue(); } set { _privateItemCntProperty.SetValue(value, false); } }
        public string Item1 { get { return _privateItem1Property.GetValue(); } set { _privateItem1Property.SetValue(value, false); } }
        public string Item2 { get { return _privateItem2Property.GetValue(); } set { _privateItem2Property.SetValue(value, false); } }
        public string Item3 { get { return _privateItem3Property.GetValue(); } set { _privateItem3Property.SetValue(value, false); } }
        public string Amount1 { get { return _privateAmount1Property.GetValue(); } set { _privateAmount1Property.SetValue(value, false); } }
        public string Amount2 { get { return _privateAmount2Property.GetValue(); } set { _privateAmount2Property.SetValue(value, false); } }
        public string Amount3 { get { return _privateAmount3Property.GetValue(); } set { _privateAmount3Property.SetValue(value, false); } }
        public string RewardIcon
        {
            get
            {
                return _privateRewardIconProperty.GetValue();
            }
            set
            {
                _privateRewardIconProperty.SetValue(value, false);
            }
        }
        public string RewardAmount
        {
            get
            {
                return _privateRewardAmountProperty.GetValue();
            }
            set
            {
                _privateRewardAmountProperty.SetValue(value, false);
            }
        }
        public string ExchangeInfo
        {
            get
            {
                return _privateExchangeInfoProperty.GetValue();
            }
            set
            {
                _privateExchangeInfoProperty.SetValue(value, false);
            }
        }
        public bool Exchangable
        {
            get
            {
                return _privateExchangableProperty.GetValue();
            }
            set
            {
                _privateExchangableProperty.SetValue(value, false);
            }
        }
        public string ProgressText
        {
            get
            {
                return _privateProgressTextProperty.GetValue();
            }
            set
            {
                _privateProgressTextProperty.SetValue(value, false);
            }
        }
        public Vector3 ProgressScale
        {
            get
            {
                return _privateProgressScaleProperty.GetValue();
            }
            set
            {
                _privateProgressScaleProperty.SetValue(value, false);
            }
        }
        public string BtnText
        {
            get
            {
                return _privateBtnTextProperty.GetValue();
            }
            set
            {
                _privateBtnTextProperty.SetValue(value, false);
            }
        }

        /// <summary>
        /// Fills the row from one exchange config. The state first comes from the limit alone, then
        /// required items can only clear canExchange, and state 1 is set only if the limit was not
        /// reached. A used-up entry therefore shows state 2 even when items are also short.
        /// Example: 1 exchanged of limit 3, needing 10 of an item with 4 held, gives state 1,
        /// Amount1 "4/10", button text "Exchange" and Exchangable false.
        /// </summary>
        public void SetData(int index, ThemedEventExchangeData exdata, Action callback)
        {
            _index = index;
            ItemCnt = exdata.NeedItems.Count;
            var exchanged = ProfileMgr.ThemedEventProfile.GetExchangeTimes(index);
            bool canExchange = exchanged < exdata.Limit;
            _state = canExchange ? 0 : 2;
            BtnText = LanguageManager.GetValue(canExchange ? "Exchange" : "AllExchanged");
            for (int i = 0; i < exdata.NeedItems.Count; i++)
            {
                var currAmount = ProfileMgr.MiscResProfile.GetResAmount(exdata.NeedItems[i].resId);
                if (currAmount < exdata.NeedItems[i].amount)
                {
                    canExchange = false;
                }

                // Requirements 0 and 1 fill the first two slots, and every later index writes the
                // third slot.
                if (i == 0)
                {
                    Item1 = UIDataUtils.GetRewardIcon(exdata.NeedItems[i], false);
                    Amount1 = $"{currAmount}/{exdata.NeedItems[i].amount}";
                }
                else if (i == 1)
                {
                    Item2 = UIDataUtils.GetRewardIcon(exdata.NeedItems[i], false);
                    Amount2 = $"{currAmount}/{exdata.NeedItems[i].amount}";
                }
                else
                {
                    Item3 = UIDataUtils.GetRewardIcon(exdata.NeedItems[i], false);
                    Amount3 = $"{currAmount}/{exdata.NeedItems[i].amount}";
                }
            }
            // Kept so OnTapItem can map a tapped slot index back to its requirement.
            _exchangeItems = exdata.NeedItems;
           
            if (!canExchange && _state == 0)
            {
                _state = 1;
            }
            RewardIcon = UIDataUtils.GetRewardIcon(exdata.Reward, false);
            RewardAmount = "x" + exdata.Reward.amount.ToString();
            _res = exdata.Reward;
            ExchangeInfo = LanguageManager.GetValue("DailyExchangeAmount", exchanged, exdata.Limit);
            Exchangable = canExchange;
            ProgressText = $"{exchanged}/{exdata.Limit}";
            // The float cast keeps the ratio fractional. For example, 1 of 3 gives a bar width of
            // about 0.33 instead of 0.
            ProgressScale = new Vector3((float)exchanged / exdata.Limit, 1f, 1f);
            // Stored for OnTapExchange, which calls it after a successful request.
            Callback = callback;
        }

        void OnTapExchange()
        {
            // Exchangable is false both when the limit is reached and when items are short, and
            // _state tells the two apart for the tip.
            if (Exchangable)
            {
                // The request is sent only from the continuation passed to CheckExceedBeforeAdd,
                // which is given the reward id and amount first.
                PageHepler.CheckExceedBeforeAdd(_res.resId, _res.amount, () =>
                {
                    Client.BlockedRequest("ThemedEventLogic:Exchange", _index).OnRequestSuccess(result =>
                    {
                        // This is the page's Refresh, which rebuilds every row with the new
                        // counts.
                        Callback();
                        GA.GameAnalysis.GA_ThemedEvent_Exchange(_res);
                    });
                }, ResAddType.Exchange, false, false, false);
            }
            else
            {
                if(_state == 2)
                {
                    MonoSingletonAC<TipsMgr>.Inst.Create("DailyMaxExchangeLimitTip");
                }
                else
                {
                    MonoSingletonAC<TipsMgr>.Inst.Create("NotEnoughItems");
                }
            }
        }

        void OnTapReward()
        {
            MonoSingletonAC<ActivityManager>.Inst.ShowOARewardBubble(_res, BubbleDirection.Right);
        }

        void OnTapItem(params object[] args)
        {
            // The first argument is the slot index, which indexes the NeedItems list stored by
            // SetData.
            int index = (int)args[0];
            MonoSingletonAC<ActivityManager>.Inst.ShowOARewardBubble(_exchangeItems[index], BubbleDirection.Right);
        }
    }
}
