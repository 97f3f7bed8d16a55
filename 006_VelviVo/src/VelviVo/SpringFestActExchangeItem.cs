/*
 * Binds one exchange offer row. SetData reads the offer config and the player's profile, then
 * fills up to three cost icons with owned/required counts, the reward icon, daily progress and a
 * button label, and records an internal state. The tap handlers use what SetData stored, so
 * SetData must run first. OnTapExchange sends the exchange request or shows a tip, and OnTapReward
 * and OnTapItem show a bubble for the reward or for one cost item.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Dravinix;
namespace VelviVo
{
    public class SpringFestActExchangeItem : UIBinding.ItemContext
    {
        /// <summary>
        /// Holds a SpringFestActFireworkState value cast to int. SetData sets it and OnTapExchange
        /// reads it to pick which tip to show.
        /// </summary>
        private int _state = 0;
        /// <summary>
        /// After SetData this is the same Cost list object the config holds, so OnTapItem indexes
        /// exactly the cost entries shown in the row. Before SetData it is empty.
        /// </summary>
        private List<RewardContentItem> _exchangeItems = new List<RewardContentItem>();
        /// <summary>
        /// Config of the last SetData. OnTapExchange and OnTapReward read its Index and Reward, so
        /// before SetData they find it null.
        /// </summary>
        private SpringFestActExchangeItemData _cfgItem;

        private readonly UIBinding.Property<int> _privateItemCntProperty = new UIBinding.Property<int>();
        private readonly UIBinding.Property<string> _privateItem1Property = new UIBinding.Property<string>();
        private readonly UIBinding.Property<string> _privateItem2Property = new UIBinding.Property<string>();
        private readonly UIBinding.Property<string> _privateItem3Property = new UIBinding.Property<string>();
        private readonly UIBinding.Property<string> _privateAmount1Property = new UIBinding.Property<string>();
        private readonly UIBinding.Property<string> _privateAmount2Property = new UIBinding.Property<string>();
        private readonly UIBinding.Property<string> _privateAmount3Property = new UIBinding.Property<string>();
        private readonly UIBinding.Property<string> _privateRewardIconProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Property<string> _privateRewardAmountProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Property<string> _privateExchangeInfoProperty = new UIBinding.Property<string>();
        /// <summary>
        /// True only when the daily limit is not yet reached and every cost is covered by owned
        /// resources. OnTapExchange checks it before sending any request.
        /// </summary>
        private readonly UIBinding.Property<bool> _privateExchangableProperty = new UIBinding.Property<bool>();
        private readonly UIBinding.Property<string> _privateProgressTextProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Property<Vector3> _privateProgressScaleProperty = new UIBinding.Property<Vector3>();
        private readonly UIBinding.Property<string> _privateBtnTextProperty = new UIBinding.Property<string>();

        public int ItemCnt
        {
            get { return _privateItemCntProperty.GetValue(); }
            set { _privateItemCntProperty.SetValue(value, false); }
        }

        public string Item1
        {
            get { return _privateItem1Property.GetValue(); }
            set { _privateItem1Property.SetValue(value, false); }
        }

        public string Item2
        {
            get { return _privateItem2Property.GetValue(); }
            set { _privateItem2Property.SetValue(value, false); }
        }

        public string Item3
        {
            get { return _privateItem3Property.GetValue(); }
            set { _privateItem3Property.SetValue(value, false); }
        }

        public string Amount1
        {
            get { return _privateAmount1Property.GetValue(); }
            set { _privateAmount1Property.SetValue(value, false); }
        }

        public string Amount2
        {
            get { return _privateAmount2Property.GetValue(); }
            set { _privateAmount2Property.SetValue(value, false); }
        }

        public string Amount3
        {
            get { return _privateAmount3Property.GetValue(); }
            set { _privateAmount3Property.SetValue(value, false); }
        }

        public string RewardIcon
        {
            get { return _privateRewardIconProperty.GetValue(); }
            set { _privateRewardIconProperty.SetValue(value, false); }
        }

        public string RewardAmount
        {
            get { return _privateRewardAmountProperty.GetValue(); }
            set { _privateRewardAmountProperty.SetValue(value, false); }
        }

        public string ExchangeInfo
        {
            get { return _privateExchangeInfoProperty.GetValue(); }
            set { _privateExchangeInfoProperty.SetValue(value, false); }
        }

        public bool Exchangable
        {
            get { return _privateExchangableProperty.GetValue(); }
            set { _privateExchangableProperty.SetValue(value, false); }
        }

        public string ProgressText
        {
            get { return _privateProgressTextProperty.GetValue(); }
            set { _privateProgressTextProperty.SetValue(value, false); }
        }

        public Vector3 ProgressScale
        {
            get { return _privateProgressScaleProperty.GetValue(); }
            set { _privateProgressScaleProperty.SetValue(value, false); }
        }

        public string BtnText
        {
            get { return _privateBtnTextProperty.GetValue(); }
            set { _privateBtnTextProperty.SetValue(value, false); }
        }

        /// <summary>
        /// exchangable starts as exchangeTimes &lt; Limit; for example, 2 exchanges with Limit 5
        /// gives true. The state and button label are chosen from that alone, before costs are
        /// checked, so a row short of items still shows the "Exchange" label.
        /// </summary>
        public void SetData(SpringFestActExchangeItemData exdata)
        {
            _cfgItem = exdata;
            ItemCnt = exdata.Cost.Count;
            var exchangeTimes = ProfileMgr.SpringFestActProfile.GetExchangeTimes(exdata.Index);
            bool exchangable = exchangeTimes < exdata.Limit;
            _state = exchangable? (int)SpringFestActFireworkState.UnReady : (int)SpringFestActFireworkState.Received;
            this.BtnText = LanguageManager.GetValue(exchangable ? "Exchange" : "AllExchanged");

            // Cost index 0 fills slot 1 and index 1 fills slot 2. Every later index writes slot 3,
            // so with more than three costs only the last one shows. Each amount reads
            // owned/required; for example, 3 owned of 10 gives "3/10" and clears exchangable.
            for (int i = 0; i < exdata.Cost.Count; i++)
            {
                int resCount = ProfileMgr.MiscResProfile.GetResAmount(exdata.Cost[i].resId);
                if (resCount < exdata.Cost[i].amount)
                {
                    exchangable = false;
                }
                if (i == 0)
                {
                    this.Item1 = UIDataUtils.GetRewardIcon(exdata.Cost[i]);
                    this.Amount1 = $"{resCount}/{exdata.Cost[i].amount}";
                }
                else if (i == 1)
                {
                    this.Item2 = UIDataUtils.GetRewardIcon(exdata.Cost[i]);
                    this.Amount2 = $"{resCount}/{exdata.Cost[i].amount}";
                }
                else
                {
                    this.Item3 = UIDataUtils.GetRewardIcon(exdata.Cost[i]);
                    this.Amount3 = $"{resCount}/{exdata.Cost[i].amount}";
                }
            }
            _exchangeItems = exdata.Cost;
            // Only a _state still equal to 0 is moved to ReadyToReceive. Whether the UnReady or
            // Received value assigned above equals 0 depends on the enum's numbering.
            if (!exchangable && _state == 0)
            {
                _state = (int)SpringFestActFireworkState.ReadyToReceive;
            }
            this.RewardIcon = UIDataUtils.GetRewardIcon(exdata.Reward);
            this.RewardAmount = $"x{exdata.Reward.amount}";
            this.ExchangeInfo = LanguageManager.GetValue("DailyExchangeAmount", exchangeTimes, exdata.Limit);
            this.Exchangable = exchangable;
            this.ProgressText = $"{exchangeTimes}/{exdata.Limit}";
            // With 2 of 5 exchanges the bar scale is (0.4, 1, 1). The count is cast to float
            // first, so this is not integer division. A Limit of 0 gives a non-finite x instead of
            // an exception.
            this.ProgressScale = new Vector3((float)exchangeTimes / exdata.Limit, 1, 1);
        }

     /// <summary>
     /// When Exchangable, sends the exchange for the config Index as a blocking request and reports
     /// analytics only on success; the row itself is not updated here. Otherwise the tip depends on
     /// _state: Received gets the daily-limit tip, and any other state gets the not-enough-items
     /// tip.
     /// </summary>
     private void OnTapExchange()
        {
        if (Exchangable)
        {
            Client.BlockedRequest("SpringFestActLogic:Exchange", this._cfgItem.Index).OnRequestSuccess(result =>
            {
            GA.GameAnalysis.GA_SpringFest_Exchange(_cfgItem);
            });
        }
         else
        {
            if (_state == (int)SpringFestActFireworkState.Received)
            {
                MonoSingletonAC<TipsMgr>.Inst.Create("DailyMaxExchangeLimitTip");
                return;
            }
            MonoSingletonAC<TipsMgr>.Inst.Create("NotEnoughItems");
        }
    }

    private void OnTapReward()
    {
        // Shows the offer's reward from the stored config.
        MonoSingletonAC<ActivityManager>.Inst.ShowOARewardBubble(this._cfgItem.Reward);
    }

    /// <summary>
    /// args[0] must be a boxed int giving the cost slot, counted from 0. Any other type fails the
    /// cast, and an index past the list throws.
    /// </summary>
    private void OnTapItem(params object[] args)
    {
        var idx = (int)args[0];
        MonoSingletonAC<ActivityManager>.Inst.ShowOARewardBubble(this._exchangeItems[idx]);
    }

    }
}
