/*
 * Shows a paid sign-in activity with three sets of rewards: box rewards, rewards unlocked by
 * purchase, and one reward per sign-in day. All of them come from the treasure-sign config period
 * that is active at the trusted client time. Activity_TreasureSign rebuilds the three bound lists
 * on bring-in, and again on every UserProfileUpdate message until the page is dismissed. The two
 * item contexts keep the reward each row was built from, so a tap either shows a reward bubble or,
 * for a claimable day, claims that day through the treasure-sign profile. Buying starts the in-app
 * purchase of the configured product.
 */
using System;

namespace VelviVo
{
    /// <summary>
    /// Row for a box or unlock reward; Refresh sets its reward, and the reward is used only to
    /// choose which bubble a tap shows.
    /// </summary>
    public class TreasureSignBoxRewardItem : UIBinding.ItemContext
    {
        public Dravinix.RewardContentItem rewardItem;

        public string RewardIcon { get => _privateRewardIconProperty.GetValue(); set => _privateRewardIconProperty.SetValue(value, false); }//图片
        public string Amount { get => _privateAmountProperty.GetValue(); set => _privateAmountProperty.SetValue(value, false); }//数量
        public bool Received { get => _privateReceivedProperty.GetValue(); set => _privateReceivedProperty.SetValue(value, false); }//是否已解锁
        
        private readonly UIBinding.Property<string> _privateRewardIconProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Property<string> _privateAmountProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Property<bool> _privateReceivedProperty = new UIBinding.Property<bool>();

        public override void Click()
        {
            base.Click();
            // Rows whose reward was never set ignore taps.
            if (rewardItem == null)
            {
                return;
            }
            // Rewards whose k1 begins with "chest" show a chest bubble keyed by k2, which must
            // parse as an int or int.Parse throws a FormatException; every other reward shows the
            // generic reward bubble.
            if (rewardItem.k1.StartsWith("chest"))
            {
                PageHepler.CallChestBubble(int.Parse(rewardItem.k2), -1, BubbleDirection.Down);
            }
            else
            {
                Dravinix.MonoSingletonAC<Dravinix.ActivityManager>.Inst.ShowOARewardBubble(rewardItem, BubbleDirection.Down, 0);
            }
        }
    }

    /// <summary>
    /// Row for one sign-in day; Refresh sets State to 0 until the pack is bought, and afterwards to
    /// the profile's receive state for that day's position.
    /// </summary>
    public class TreasureSignRewardItem : UIBinding.ItemContext
    {
        public Dravinix.RewardContentItem rewardItem;

        public string RewardIcon { get => _privateRewardIconProperty.GetValue(); set => _privateRewardIconProperty.SetValue(value, false); }//图片
        public string Amount { get => _privateAmountProperty.GetValue(); set => _privateAmountProperty.SetValue(value, false); }//数量
        public string DayStr { get => _privateDayStrProperty.GetValue(); set => _privateDayStrProperty.SetValue(value, false); }//领取条件
        public int State { get => _privateStateProperty.GetValue(); set => _privateStateProperty.SetValue(value, false); }//状态
        
        private readonly UIBinding.Property<string> _privateRewardIconProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Property<string> _privateAmountProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Property<string> _privateDayStrProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Property<int> _privateStateProperty = new UIBinding.Property<int>();

        public override void Click()
        {
            base.Click();
            if (rewardItem == null)
            {
                return;
            }
            // State 1 turns a tap into a claim for the row's position index; any other state,
            // including 0 before purchase, only shows the reward bubble.
            if (State == 1)
            {
                Dravinix.ProfileMgr.TreasureSignProfile.ReceiveRechargeSign(PositionIndex);
                return;
            }
            Dravinix.MonoSingletonAC<Dravinix.ActivityManager>.Inst.ShowOARewardBubble(rewardItem, BubbleDirection.Down, 0);
        }
    }

    public class Activity_TreasureSign : AbstractPage
    {
        /// <summary>
        /// Set by Refresh and read again by OnTapInfo, which relies on an earlier Refresh having
        /// found an active period.
        /// </summary>
        private Dravinix.TreasureSignPeriod ActivePeriod;//当前进行的活动
        public string Title { get => _privateTitleProperty.GetValue(); set => _privateTitleProperty.SetValue(value, false); }//标题
        public string Time { get => _privateTimeProperty.GetValue(); set => _privateTimeProperty.SetValue(value, false); }//时间范围
        public string BtnText { get => _privateBtnTextProperty.GetValue(); set => _privateBtnTextProperty.SetValue(value, false); }//按钮文案
        public bool HasBuy { get => _privateHasBuyProperty.GetValue(); set => _privateHasBuyProperty.SetValue(value, false); }//是否已购买
        /// <summary>
        /// True only when the last sign-in day's State is 2; Refresh decides it while filling the
        /// day rows.
        /// </summary>
        public bool HavRcvBoxRwd { get => _privateHavRcvBoxRwdProperty.GetValue(); set => _privateHavRcvBoxRwdProperty.SetValue(value, false); }//是否领取了箱子奖励
        
        private readonly UIBinding.Property<string> _privateTitleProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Property<string> _privateTimeProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Property<string> _privateBtnTextProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Property<bool> _privateHasBuyProperty = new UIBinding.Property<bool>();
        private readonly UIBinding.Property<bool> _privateHavRcvBoxRwdProperty = new UIBinding.Property<bool>();

        public UIBinding.Collection<TreasureSignBoxRewardItem> UnLockRewardList => _privateUnLockRewardList;
        private readonly UIBinding.Collection<TreasureSignBoxRewardItem> _privateUnLockRewardList = new UIBinding.Collection<TreasureSignBoxRewardItem>();
        public UIBinding.Collection<TreasureSignBoxRewardItem> BoxRewardList => _privateBoxRewardList;
        private readonly UIBinding.Collection<TreasureSignBoxRewardItem> _privateBoxRewardList = new UIBinding.Collection<TreasureSignBoxRewardItem>();
        public UIBinding.Collection<TreasureSignRewardItem> RewardList => _privateRewardList;
        private readonly UIBinding.Collection<TreasureSignRewardItem> _privateRewardList = new UIBinding.Collection<TreasureSignRewardItem>();

        public override void OnCreate()
        {
           
        }

        public override void OnBringIn()
        {
            // Refresh runs once right away and then on each UserProfileUpdate message, so profile
            // changes redraw the page while it is shown.
            Refresh();
            Messenger.AddListener("UserProfileUpdate", Refresh);
        }

        public override void OnDismiss(bool destroyed)
        {
            // Removes the same handler that OnBringIn added, so Refresh stops running once the
            // page is dismissed; the add and the remove must stay paired.
            Messenger.RemoveListener("UserProfileUpdate", Refresh);
        }

        void Refresh()
        {
            // The active period is looked up against the trusted client time; when none matches,
            // the page hides itself and the lists keep whatever they last held.
            ActivePeriod = Dravinix.CfgDataCollection.GetTreasureSignCfgData().GetActivePeriod(Dravinix.MonoSingleton<Dravinix.TimeManager>.Inst.ClientTrustyNowTime);
            if (ActivePeriod == null)
            {
                Hide();
                return;
            }

            Title = LanguageManager.GetValue("TreasureEventTitle");
            // The "yyyy-M-d" format leaves month and day unpadded, and the two ends of the range
            // are joined by "~".
            Time = ActivePeriod.startTime.ToString("yyyy-M-d") + "~" + ActivePeriod.endTime.ToString("yyyy-M-d");
            HasBuy = Dravinix.ProfileMgr.TreasureSignProfile.HasBuy();
           
            //box
            int index = 0;
            // Each list is filled in place: GetItem fetches the row at the running index, and the
            // final index, which equals the number of config entries, goes to RemoveMoreoutItem to
            // drop rows left over from a longer earlier list.
            foreach (var i in ActivePeriod.BoxRewardList)
            {
                var item = UIBindingHelper.GetItem<TreasureSignBoxRewardItem>(index, BoxRewardList);
                var temp = new Dravinix.RewardContentItem(i);
                item.RewardIcon = Dravinix.UIDataUtils.GetRewardIcon(temp);
                item.Amount = "x" + temp.amount;
                item.rewardItem = temp;
                index++;
            }

            PageHepler.RemoveMoreoutItem(index, BoxRewardList);

            //unlock
            index = 0;
            foreach (var i in ActivePeriod.UnLockRewardList)
            {
                var item = UIBindingHelper.GetItem<TreasureSignBoxRewardItem>(index, UnLockRewardList);
                var temp = new Dravinix.RewardContentItem(i);
                item.RewardIcon = Dravinix.UIDataUtils.GetRewardIcon(temp);
                item.Amount = "x" + temp.amount;
                item.rewardItem = temp;
                // Every unlock reward shows as received as soon as the pack is bought, and none
                // does before.
                item.Received = HasBuy;
                index++;
            }

            PageHepler.RemoveMoreoutItem(index, UnLockRewardList);

            //sign
            index = 0;
            foreach (var i in ActivePeriod.RewardList)
            {
                var item = UIBindingHelper.GetItem<TreasureSignRewardItem>(index, RewardList);
                var temp = new Dravinix.RewardContentItem(i);
                item.RewardIcon = Dravinix.UIDataUtils.GetRewardIcon(temp);
                item.Amount = "x" + temp.amount;
                item.rewardItem = temp;
                // Before purchase every day shows State 0; after purchase the profile's receive
                // state is read by zero-based position, before index is incremented.
                item.State = HasBuy ? (int)Dravinix.ProfileMgr.TreasureSignProfile.GetReceiveState(index) : 0;
                index++;
                // index has already been incremented here, so the first day passes 1 to "OneDay",
                // the second passes 2, and so on.
                item.DayStr = LanguageManager.GetValue("OneDay", index);
                //是否领取了最后一天的补充箱
                if (index == ActivePeriod.RewardList.Count)
                {
                    // With seven days, index reaches 7 on the seventh row, so only the last day
                    // sets the flag; an empty reward list leaves HavRcvBoxRwd at its previous
                    // value.
                    HavRcvBoxRwd = item.State == 2;
                }
            }

            PageHepler.RemoveMoreoutItem(index, RewardList);
            // The button text depends on HasBuy, so it is set only after HasBuy has been refreshed
            // above.
            RefreshState();
        }

        /// <summary>
        /// Chooses the buy button text: the received label after purchase, otherwise a price text
        /// picked by whether the build is the China version.
        /// </summary>
        private void RefreshState()
        {
            if (HasBuy)
            {
                BtnText = LanguageManager.GetValue("Received");
            }
            else
            {
                BtnText = LanguageManager.GetValue
                          (Dravinix.GameConfigExtensions.IsChinaVersion()
                              ? LanguageManager.GetValue("TreasureEventPrice")
                              : LanguageManager.GetValue("TreasureEventPrice_Global"));
            }
        }

        /// <summary>
        /// Before purchase, maps the configured IAP entry to a store product ID and starts the
        /// purchase; after purchase, only shows a rewards-received tip.
        /// </summary>
        public void OnTapBuy()
        {
            if (!HasBuy)
            {
                var payInfo = Dravinix.CfgDataCollection.GetTreasureSignCfgData().IAP;
                var id = Dravinix.CfgDataCollection.GetProductIdCfgData().FindProductID(payInfo);
                Dravinix.IAPManager.PurchaseProduct(id);
            }
            else
            {
                Dravinix.MonoSingletonAC<TipsMgr>.Inst.Create(LanguageManager.GetValue("RewardsReceived"));
            }
        }

        /// <summary>
        /// Builds the unlock part of the rule text from the active period: each reward becomes its
        /// name, then "x" and its amount, followed by a comma, so rewards of 10 and 5 read like
        /// "Ax10,Bx5".
        /// </summary>
        public void OnTapInfo()
        {
            //rewardList
            string unlockRewardsText = "";
            foreach (var i in ActivePeriod.UnLockRewardList)
            {
                var item = new Dravinix.RewardContentItem(i);
                unlockRewardsText += Dravinix.LocalizeUtils.GetRewardResName(item);
                unlockRewardsText += "x" + item.amount + ",";
            }

            // TrimEnd removes the comma left after the last entry; with no unlock rewards the text
            // stays empty.
            unlockRewardsText = unlockRewardsText.TrimEnd(',');
            // The info page shows the same "yyyy-M-d~yyyy-M-d" range as the page, and its rule
            // text is filled with the unlock list and with a box reward description built through
            // the same name lookup.
            PageHepler.ShowInfoPageWithTitle(LanguageManager.GetValue("TreasureEventIntroTitle"),
                LanguageManager.GetValue("ActivityTime"),
                ActivePeriod.startTime.ToString("yyyy-M-d") + "~" + ActivePeriod.endTime.ToString("yyyy-M-d"),
                LanguageManager.GetValue("EventRule"),
                LanguageManager.GetValue("TreasureEventRuleDes", unlockRewardsText, ActivePeriod.GetBoxRewardDes(Dravinix.LocalizeUtils.GetRewardResName))
            );
        }
    }
}
