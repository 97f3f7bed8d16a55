/*
 * Drives a return-activity investment page that lists three days of rewards with one action
 * button, plus the bindable item used for each reward entry. On bring-in it totals all three days'
 * rewards into a localized tip, picks the day to show, and listens for UserProfileUpdate to
 * redraw. DisplayItems fills the list for DayIdx and then has ButtonState derive the button state
 * from the return profile; OnTapBtn acts on that state. Before the investment opens, a
 * three-second timer cycles the shown day. Dismissal or a manual day tap cancels it, and so does
 * ButtonState once the investment is open.
 */
using UnityEngine;
using UIBinding;
using Dravinix;

namespace VelviVo
{
    /// <summary>
    /// One reward entry in the list. DisplayItems sets its bound fields and rewardItem, which
    /// OnTapReward needs in order to show a detail bubble pointing down.
    /// </summary>
    public class ReturnFortuneItem : ItemContext
    {
        public RewardContentItem rewardItem;

        private readonly UIBinding.Property<string> _privateRewardIconProperty = new UIBinding.Property<string>();

        public string RewardIcon
        {
            get { return _privateRewardIconProperty.GetValue(); }
            set { _privateRewardIconProperty.SetValue(value, false); }
        }

        private readonly UIBinding.IntProperty _privateRewardNumProperty = new UIBinding.IntProperty();

        public int RewardNum
        {
            get { return _privateRewardNumProperty.GetValue(); }
            set { _privateRewardNumProperty.SetValue(value, false); }
        }

        private readonly UIBinding.Property<string> _privateRewardNameProperty = new UIBinding.Property<string>();

        public string RewardName
        {
            get { return _privateRewardNameProperty.GetValue(); }
            set { _privateRewardNameProperty.SetValue(value, false); }
        }

        private readonly UIBinding.Property<bool> _privateIsReceivedProperty = new UIBinding.Property<bool>();

        public bool IsReceived
        {
            get { return _privateIsReceivedProperty.GetValue(); }
            set { _privateIsReceivedProperty.SetValue(value, false); }
        }

        public void OnTapReward()
        {
            if (rewardItem != null)
            {
                MonoSingletonAC<ActivityManager>.Inst.ShowOARewardBubble(rewardItem, BubbleDirection.Down);
            }
        }
    }

    public class ReturnActivity_GoodFortune : AbstractPage
    {
        /// <summary>
        /// Cast to int when stored in BtnState, so the member order fixes the values 0 to 4 the
        /// binding sees.
        /// </summary>
        private enum BtnStateEnum
        {
            CanReceive,
            AllReceived,
            TomorrowCanReceive,
            Passed,
            NowInvestment
        }

        private readonly UIBinding.Property<string> _privateBtnTipProperty = new UIBinding.Property<string>();

        public string BtnTip
        {
            get { return _privateBtnTipProperty.GetValue(); }
            set { _privateBtnTipProperty.SetValue(value, false); }
        }

        private readonly UIBinding.IntProperty _privateBtnStateProperty = new UIBinding.IntProperty();

        public int BtnState
        {
            get { return _privateBtnStateProperty.GetValue(); }
            set { _privateBtnStateProperty.SetValue(value, false); }
        }

        private readonly UIBinding.IntProperty _privateSumValueTipProperty = new UIBinding.IntProperty();

        public int SumValueTip
        {
            get { return _privateSumValueTipProperty.GetValue(); }
            set { _privateSumValueTipProperty.SetValue(value, false); }
        }

        private readonly UIBinding.Property<string> _privateReceiveTipProperty = new UIBinding.Property<string>();

        public string ReceiveTip
        {
            get { return _privateReceiveTipProperty.GetValue(); }
            set { _privateReceiveTipProperty.SetValue(value, false); }
        }

        private readonly UIBinding.Property<string> _privateInvestmentCostProperty = new UIBinding.Property<string>();

        public string InvestmentCost
        {
            get { return _privateInvestmentCostProperty.GetValue(); }
            set { _privateInvestmentCostProperty.SetValue(value, false); }
        }

        private readonly UIBinding.Property<string> _privateTipTextProperty = new UIBinding.Property<string>();

        public string TipText
        {
            get { return _privateTipTextProperty.GetValue(); }
            set { _privateTipTextProperty.SetValue(value, false); }
        }

        private readonly UIBinding.Property<int> _privateDayIdxProperty = new UIBinding.Property<int>();

        public int DayIdx
        {
            get { return _privateDayIdxProperty.GetValue(); }
            set { _privateDayIdxProperty.SetValue(value, false); }
        }

        private readonly UIBinding.Collection<ReturnFortuneItem> _privateItemList =
            new UIBinding.Collection<ReturnFortuneItem>();

        public UIBinding.Collection<ReturnFortuneItem> ItemList
        {
            get { return _privateItemList; }
        }

        /// <summary>
        /// Colour-tagged "name x amount" strings built by TotalReward and passed as arguments to
        /// the total-reward tip template.
        /// </summary>
        private object[] receiveTipParams;

        public override void OnCreate()
        {
            // Selects the Chinese or the global subtitle key, depending on the current language.
            TipText = LanguageManager.IsChinese()
                ? "ReturnInvestmentSubTitle"
                : "ReturnInvestmentSubTitle_Global";
        }

        public override void OnBringIn()
        {
            // Builds the total-reward tip, then draws the starting day, which also sets the button
            // state.
            TotalReward();
            AutoRefresh(GetShowIdx());
            SumValueTip = CfgDataCollection.GetMiscCfgData().ReturnInvestmentValue;

            Messenger.AddListener("UserProfileUpdate", PageRefresh);

            // Before the investment opens, and while days remain on its countdown, the shown day
            // cycles every three seconds, with the first change after three seconds.
            if (!ProfileMgr.ReturnProfile.IsGoodFortuneOpen &&
                ProfileMgr.ReturnProfile.GoodFortuneOpenRemainDay > 0)
            {
                InvokeRepeating("RefreshPer3Sec", 3f, 3f);
            }
        }

        public override void OnDismiss(bool destroyed)
        {
            Messenger.RemoveListener("UserProfileUpdate", PageRefresh);
            // Cancels every pending Invoke on this component, including the day cycling.
            CancelInvoke();
        }

        /// <summary>
        /// Chooses the day to show first. When the investment is open, this is the count of days
        /// already received, except that once all configured days are received it returns 0. For
        /// example, with a configured count of 3: 1 received gives day 1, and 3 received gives day
        /// 0. When the investment is not open, it is 0.
        /// </summary>
        private int GetShowIdx()
        {
            if (ProfileMgr.ReturnProfile.IsGoodFortuneOpen)
            {
                var rcvedDays = ProfileMgr.ReturnProfile.GoodFortuneRcvTimes;
                var leftDays = CfgDataCollection.GetMiscCfgData().ReturnInvestmentRecCnt - rcvedDays;
                if (ProfileMgr.ReturnProfile.CanReceivegoodFortune)
                {
                    return rcvedDays;
                }

                if (leftDays == 0)
                {
                    return 0;
                }

                return rcvedDays;
            }

            return 0;
        }

        private void RefreshPer3Sec()
        {
            // Steps through days 0, 1 and 2 and wraps around, so DayIdx 2 gives 0.
            AutoRefresh((DayIdx + 1) % 3);
        }

        /// <summary>
        /// Redraws the current day when UserProfileUpdate is broadcast.
        /// </summary>
        private void PageRefresh()
        {
            DisplayItems();
        }

        /// <summary>
        /// Sums the reward amounts of days 0 to 2 by localized resource name, so a resource that
        /// appears on several days is merged into one entry. For example, 100 on day 0 and 50 on
        /// day 2 give a total of 150.
        /// </summary>
        private void TotalReward()
        {
            var total = new System.Collections.Generic.Dictionary<string, int>();
            for (int i = 0; i < 3; ++i)
            {
                var list = CfgDataCollection.GetReturnCfgData().GoodFortuneRwd(i);
                for (int j = 0; j < list.Count; ++j)
                {
                    var resName = LocalizeUtils.GetRewardResName(list[j]);
                    if (total.ContainsKey(resName))
                    {
                        total[resName] += list[j].amount;
                    }
                    else
                    {
                        total[resName] = list[j].amount;
                    }
                }
            }

            int index = 0;
            receiveTipParams = new object[3];
            foreach (var pair in total)
            {
                receiveTipParams[index++] = "<color=#E8DA5FFF>" + pair.Key + "x" + pair.Value + "</color>";
            }

            ReceiveTip = LanguageManager.GetValue("InvestmentSumRewardTip", receiveTipParams);
        }

        private void DisplayItems()
        {
            // Takes the rewards of the shown day, and reuses or fills one list entry per reward by
            // position.
            var rcvRwd = CfgDataCollection.GetReturnCfgData().GoodFortuneRwd(DayIdx);
            int rcvedDays = ProfileMgr.ReturnProfile.GoodFortuneRcvTimes;
            for (int i = 0; i < rcvRwd.Count; ++i)
            {
                var item = rcvRwd[i];
                var rwdItem = UIBindingHelper.GetItem<ReturnFortuneItem>(i, ItemList);
                rwdItem.RewardIcon = UIDataUtils.GetRewardIcon(item);
                rwdItem.RewardNum = item.amount;
                rwdItem.RewardName = LocalizeUtils.GetRewardResName(item);
                rwdItem.rewardItem = item;
                // A day counts as received once the received count passes its index. For example,
                // 2 received marks days 0 and 1 but not day 2.
                rwdItem.IsReceived = rcvedDays > DayIdx;
            }

            // Recomputes the button state after every list redraw.
            ButtonState();
        }

        /// <summary>
        /// Clears the cost and the countdown tip, then picks one state in priority order. When the
        /// investment is open, the order is CanReceive, then AllReceived when no days are left,
        /// otherwise TomorrowCanReceive. When it is not open, the state is Passed once the
        /// remaining days reach 0, otherwise NowInvestment with price and countdown.
        /// </summary>
        private void ButtonState()
        {
            InvestmentCost = string.Empty;
            BtnTip = string.Empty;

            bool goodFortuneOpen = ProfileMgr.ReturnProfile.IsGoodFortuneOpen;
            int remainDays = ProfileMgr.ReturnProfile.GoodFortuneOpenRemainDay;
            if (goodFortuneOpen)
            {
                // Once the investment is open, the day-cycling timer is stopped so the shown day
                // stays put.
                CancelInvoke();
                var leftDays = CfgDataCollection.GetMiscCfgData().ReturnInvestmentRecCnt -
                               ProfileMgr.ReturnProfile.GoodFortuneRcvTimes;
                if (ProfileMgr.ReturnProfile.CanReceivegoodFortune)
                {
                    BtnState = (int)BtnStateEnum.CanReceive;
                    return;
                }

                if (leftDays == 0)
                {
                    BtnState = (int)BtnStateEnum.AllReceived;
                    return;
                }

                BtnState = (int)BtnStateEnum.TomorrowCanReceive;
                return;
            }

            if (remainDays <= 0)
            {
                BtnState = (int)BtnStateEnum.Passed;
                return;
            }

            InvestmentCost = CfgDataCollection.GetIAPProductCfgData().GetProductByPrimaryKey(801).Price;
            // The countdown number is colour-tagged, and the day word is singular only for exactly
            // 1. For example, 1 gives DAY and 2 gives DAYS.
            BtnTip = LanguageManager.GetAddColonValue("InvestmentCountDown", AppendPos.End) +
                     "<color=#E8DA5FFF>" +
                     remainDays + "</color>" + LanguageManager.GetValue(remainDays > 1 ? "DAYS" : "DAY");
            BtnState = (int)BtnStateEnum.NowInvestment;
        }

        /// <summary>
        /// Acts only in the CanReceive, NowInvestment and Passed states; taps in AllReceived or
        /// TomorrowCanReceive do nothing.
        /// </summary>
        public void OnTapBtn()
        {
            if (BtnState == (int)BtnStateEnum.CanReceive)
            {
                ProfileMgr.ReturnProfile.ReceiveGoodFortuneReward();
                return;
            }

            if (BtnState == (int)BtnStateEnum.NowInvestment)
            {
                IAPManager.PurchaseProduct(CfgDataCollection.GetIAPProductCfgData().GetProductByPrimaryKey(801)
                    .ProductId);
                return;
            }

            if (BtnState == (int)BtnStateEnum.Passed)
            {
                MonoSingletonAC<TipsMgr>.Inst.Create("InvestmentOver");
            }
        }

        /// <summary>
        /// Converts the activity start timestamp to client time and formats two ranges for the
        /// intro text: start to start plus GoodFortuneDay, and start to start plus the activity
        /// duration.
        /// </summary>
        public void OnTapInfo()
        {
            var actDays = CfgDataCollection.GetReturnCfgData().GetDuration();
            var goodFortuneDays = CfgDataCollection.GetReturnCfgData().GoodFortuneDay;
            var time = MonoSingleton<TimeManager>.Inst.TimestampToClientTrustyTime(ProfileMgr.ReturnProfile
                .StartTimestamp);
            string tip = LanguageManager.GetValue("ReturnInvestmentIntro",
                ActivityInfo.GetTime(time, time.AddDays(goodFortuneDays), false),
                ActivityInfo.GetTime(time, time.AddDays(actDays), false));
            PageMgr.ShowTipPage("PopPage_Info",
                PageParam.Hash("title", LanguageManager.GetValue("EventRule"), "tipsKey", tip));
        }

        /// <summary>
        /// A manual day tap stops the auto cycling before switching. With an empty param, the
        /// cycling is still cancelled but the shown day stays the same.
        /// </summary>
        private void OnTapDayBtn(object[] param)
        {
            CancelInvoke();
            if (param.Length != 0)
            {
                DayIdx = (int)param[0];
                DisplayItems();
            }
        }

        /// <summary>
        /// DayIdx must be set before DisplayItems, because DisplayItems reads it for both the
        /// reward list and the received flags.
        /// </summary>
        private void AutoRefresh(int dayIdx)
        {
            DayIdx = dayIdx;
            DisplayItems();
        }
    }
}
