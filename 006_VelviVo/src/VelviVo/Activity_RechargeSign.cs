/*
 * Implements a paid sign-in reward page and its reward cells. Refresh reads the active period and
 * lays out its rewards in two collections: the first four go to RewardList01 and the rest to
 * RewardList02, with an index offset of 4. It sets each cell's state from the profile, counts the
 * claimable cells, and then RefreshState picks the button text, colour and tips and starts or
 * stops a per-second countdown. While the page is shown, Refresh runs again on every
 * "UserProfileUpdate" message. A cell click claims one day by its combined index, and OnTapGo
 * either buys the product or claims all claimable days.
 */
using UnityEngine;
using UnityEngine.UI;
using Dravinix;
using System.Collections.Generic;
using UIBinding;

namespace VelviVo {
    public class RechargeSignItem : ItemContext {

        /// <summary>
        /// Added to PositionIndex so that a cell in the second list claims the right overall day.
        /// Refresh sets it to 4 for RewardList02 cells; first-row cells keep the default of 0.
        /// </summary>
        public int PosIndexOffset;
        /// <summary>
        /// Null until the page's Refresh assigns it. While it is null, Click ignores taps beyond
        /// the base handling.
        /// </summary>
        public RewardContentItem rewardItem;

        [FieldBinding] public string RewardIcon { get { return _privateRewardIconProperty.GetValue(); } set { _privateRewardIconProperty.SetValue(value); } }
        private readonly Property<string> _privateRewardIconProperty = new Property<string>();

        [FieldBinding] public string Amount { get { return _privateAmountProperty.GetValue(); } set { _privateAmountProperty.SetValue(value); } }
        private readonly Property<string> _privateAmountProperty = new Property<string>();

        [FieldBinding] public string DayStr { get { return _privateDayStrProperty.GetValue(); } set { _privateDayStrProperty.SetValue(value); } }
        private readonly Property<string> _privateDayStrProperty = new Property<string>();

        [FieldBinding] public string RewardName { get { return _privateRewardNameProperty.GetValue(); } set { _privateRewardNameProperty.SetValue(value); } }
        private readonly Property<string> _privateRewardNameProperty = new Property<string>();

        /// <summary>
        /// Holds a RewardTaskState cast to int. Click treats the value 1 as "claim this day" and
        /// any other value as "show reward details".
        /// </summary>
        [FieldBinding] public int State { get { return _privateStateProperty.GetValue(); } set { _privateStateProperty.SetValue(value); } }
        private readonly Property<int> _privateStateProperty = new Property<int>();

        public override void Click() {       
            base.Click();

            if (rewardItem == null) {
                return;
            }

            //领取
            if (this.State == 1) {
                // Sends the combined day index. A cell with PositionIndex 2 and an offset of 4
                // sends index 6.
                ProfileMgr.RechargeSignProfile.ReceiveRechargeSign(PositionIndex + PosIndexOffset);
            }
            //点击奖励
            else {
                // Reward ids whose k1 starts with "chest" open a chest bubble keyed by k2 parsed
                // as an int. int.Parse throws if k2 is not a number.
                if (rewardItem.k1.StartsWith("chest")) {
                    PageHepler.CallChestBubble(int.Parse(rewardItem.k2), -1, BubbleDirection.Down);
                }
                else {
                    // Every other reward type opens the generic reward bubble to the right.
                    MonoSingletonAC<ActivityManager>.Inst.ShowOARewardBubble(rewardItem, BubbleDirection.Right);
                }
            }
        }

    }

    public class Activity_RechargeSign : AbstractPage {

        [FieldBinding] public string BtnImg { get { return _privateBtnImgProperty.GetValue(); } set { _privateBtnImgProperty.SetValue(value); } }
        private readonly Property<string> _privateBtnImgProperty = new Property<string>();

        [FieldBinding] public string BtnText { get { return _privateBtnTextProperty.GetValue(); } set { _privateBtnTextProperty.SetValue(value); } }
        private readonly Property<string> _privateBtnTextProperty = new Property<string>();

        [FieldBinding] public string Tip2 { get { return _privateTip2Property.GetValue(); } set { _privateTip2Property.SetValue(value); } }
        private readonly Property<string> _privateTip2Property = new Property<string>();

        [FieldBinding] public string Tip3 { get { return _privateTip3Property.GetValue(); } set { _privateTip3Property.SetValue(value); } }
        private readonly Property<string> _privateTip3Property = new Property<string>();

        [FieldBinding] public string Tip1 { get { return _privateTip1Property.GetValue(); } set { _privateTip1Property.SetValue(value); } }
        private readonly Property<string> _privateTip1Property = new Property<string>();

        [FieldBinding] public string Title { get { return _privateTitleProperty.GetValue(); } set { _privateTitleProperty.SetValue(value); } }
        private readonly Property<string> _privateTitleProperty = new Property<string>();

        [FieldBinding] public bool HasBuy { get { return _privateHasBuyProperty.GetValue(); } set { _privateHasBuyProperty.SetValue(value); } }
        private readonly Property<bool> _privateHasBuyProperty = new Property<bool>();

        [FieldBinding] public bool IsAllReceived { get { return _privateIsAllReceivedProperty.GetValue(); } set { _privateIsAllReceivedProperty.SetValue(value); } }
        /// <summary>
        /// True whenever the last Refresh found no claimable cell. This is not the same as the
        /// profile's IsAllReceived, which RefreshState checks separately.
        /// </summary>
        private readonly BoolProperty _privateIsAllReceivedProperty = new BoolProperty();

        [FieldBinding] public string Time { get { return _privateTimeProperty.GetValue(); } set { _privateTimeProperty.SetValue(value); } }
        private readonly Property<string> _privateTimeProperty = new Property<string>();

        [FieldBinding] public bool CanReceive { get { return _privateCanReceiveProperty.GetValue(); } set { _privateCanReceiveProperty.SetValue(value); } }
        private readonly Property<bool> _privateCanReceiveProperty = new Property<bool>();

        [CollectionBinding] public Collection<RechargeSignItem> RewardList01 { get { return _privateRewardList01; } }
        private readonly Collection<RechargeSignItem> _privateRewardList01 = new Collection<RechargeSignItem>();

        [CollectionBinding] public Collection<RechargeSignItem> RewardList02 { get { return _privateRewardList02; } }
        private readonly Collection<RechargeSignItem> _privateRewardList02 = new Collection<RechargeSignItem>();

        /// <summary>
        /// Replaced on every Refresh. OnTapGo reads its tag and OnTapInfo reads its dates.
        /// </summary>
        private RechargeSignPeriod activePeriod;
        /// <summary>
        /// Number of cells whose state was CanBeReceived in the last Refresh. RefreshState derives
        /// IsAllReceived and CanReceive from it.
        /// </summary>
        private int canReceivedCnt;

        public override void OnCreate() {
            this.Title = "有奖签到领好礼";
        }

        public override void OnBringIn() {
            // Populates the page first and then subscribes. OnDismiss removes the same delegate,
            // which keeps repeated bring-ins from stacking listeners.
            Refresh();
            Messenger.AddListener("UserProfileUpdate", this.Refresh);
        }
        public override void OnDismiss(bool destroyed) {
            Messenger.RemoveListener("UserProfileUpdate", this.Refresh);
        }


        private void Refresh() {
            activePeriod = ProfileMgr.RechargeSignProfile.GetActivePeriod();
            if (activePeriod == null) {
                // Without an active period the page hides itself and leaves the lists and bindings
                // untouched.
                Hide();
                return;
            }

            this.Time = activePeriod.duration;
            this.HasBuy = ProfileMgr.RechargeSignProfile.HasBuy();
            // Reset before the loop so the count reflects only this pass.
            canReceivedCnt = 0;
            int cnt = 0;
            foreach (string rewardResId in activePeriod.RewardList) {
                RechargeSignItem item = null;
                // Rewards 0 to 3 fill the first list, and later rewards fill the second at cnt-4.
                // For example, reward 5 lands in slot 1 of RewardList02.
                if (cnt <= 3) {
                    item = UIBindingHelper.GetItem(cnt, RewardList01);
                }
                else { 
                    item = UIBindingHelper.GetItem(cnt-4, RewardList02);
                    item.PosIndexOffset = 4;
                }

                RewardContentItem rewardItem = new RewardContentItem(rewardResId);
                item.RewardIcon = UIDataUtils.GetRewardIcon(rewardItem);
                item.Amount = "x" + rewardItem.amount.ToString();
                item.rewardItem = rewardItem;
                item.RewardName = LocalizeUtils.GetRewardResName(rewardItem);
                
                // Before purchase every cell shows CanNotBeReceived. After purchase the state
                // comes from the profile by overall index cnt.
                item.State = this.HasBuy ? (int)ProfileMgr.RechargeSignProfile.GetReceiveState(cnt) : (int)RewardTaskState.CanNotBeReceived;
                if (item.State == (int)RewardTaskState.CanBeReceived) {
                    canReceivedCnt++;
                }
                // Day labels count from 1, so reward 0 is labelled as day 1.
                item.DayStr = LanguageManager.GetValue("OneDay", cnt+1);

                cnt++;
            }

            int daysCnt = CfgDataCollection.GetRechargeSignCfgData().Day;
            this.Tip3 = LanguageManager.GetValue("SignInEventUnlockTip");

            // Passes the counts that were just filled: seven rewards give 4 for the first list and
            // 3 for the second.
            PageHepler.RemoveMoreoutItem(4, this.RewardList01);
            PageHepler.RemoveMoreoutItem(cnt-4, this.RewardList02);

            // Must come after the loop, because it reads canReceivedCnt and HasBuy.
            RefreshState();
        }

        private void RefreshState() {
            this.IsAllReceived = this.canReceivedCnt == 0;
            this.CanReceive = false;
            if (this.HasBuy) {
                // When the profile reports every day claimed, the button shows the received text
                // and CancelInvoke stops the countdown timer.
                if (ProfileMgr.RechargeSignProfile.IsAllReceived()) {
                    this.Tip2 = string.Empty;
                    this.BtnText = LanguageManager.GetValue("Received");
                    CancelInvoke();
                }
                else {
                    this.BtnText = LanguageManager.GetValue("CollectAll");  //领取所有
                    // Claim-all is enabled only if some cell is claimable. The IsInvoking check
                    // keeps repeated Refresh calls from starting a second countdown timer.
                    this.CanReceive = this.canReceivedCnt > 0;
                    if (!IsInvoking("RefreshPerSec")) {
                        InvokeRepeating("RefreshPerSec", 0f, 1f);
                    }
                }
            }
            else {
                int primaryKey = CfgDataCollection.GetRechargeSignCfgData().PrimaryKey;
                IAPProduct iAPProduct = CfgDataCollection.GetIAPProductCfgData().GetProductByPrimaryKey(primaryKey);
                // Before purchase the button text is the configured product price, looked up
                // through the sign-in config's primary key.
                this.BtnText = iAPProduct.Price;    //购买

                this.Tip2 = LanguageManager.GetValue("SignInEventTip");
                CancelInvoke();
            }

            bool enable = !this.HasBuy || !this.IsAllReceived;
            // Green means not yet bought, orange means bought with something claimable, and gray
            // means bought with nothing claimable. Gray follows the local IsAllReceived flag.
            this.BtnImg = enable ? (this.HasBuy ? "H_BTN_Orange_S": "H_BTN_Green_S") : "H_BTN_Gray_S";
        }

        private void RefreshPerSec() {
            double remainSeconds = ProfileMgr.RechargeSignProfile.GetRemainSeconds();

            // Once the remaining time reaches zero, the timer cancels itself and the tip is
            // cleared.
            if (remainSeconds <= 0) {
                CancelInvoke();
                this.Tip2 = string.Empty;
                return;
            }

            this.Tip2 = LanguageManager.GetValue("Time2Finish") + TimeFormatter.FormatTime(remainSeconds);
        }
        
        public void OnTapGo() {
            //购买物品
            if (!this.HasBuy) {
                int primaryKey = CfgDataCollection.GetRechargeSignCfgData().PrimaryKey;
                // The product id is found by the sign-in config's primary key as a string, and the
                // purchase is started with it.
                IAPManager.PurchaseProduct(CfgDataCollection.GetProductIdCfgData().FindProductID(primaryKey.ToString()));
            }
            //领取所有奖励
            else if (this.IsAllReceived) {
                // Because IsAllReceived mirrors a zero claimable count, this branch covers
                // "nothing to claim right now" as well as "everything claimed".
                MonoSingletonAC<TipsMgr>.Inst.Create(LanguageManager.GetValue("RewardsReceived"));
                return;
            }
            else {
                // Builds combined day indexes: first-list cells keep i, and second-list cells use
                // RewardList01.Count + i. With four first-row cells, second-list cell 1 becomes 5.
                int cnt = 0;
                List<int> receiveList = new List<int>();
                for (int i = 0; i < RewardList01.Count; i++) {
                    if (RewardList01.GetItem(i).State == (int)RewardTaskState.CanBeReceived) {
                        receiveList.Add(i);
                        cnt++;
                    }
                }
                
                for (int i = 0; i < RewardList02.Count; i++) {
                    if (RewardList02.GetItem(i).State == (int)RewardTaskState.CanBeReceived) {
                        receiveList.Add(RewardList01.Count + i);
                        cnt++;
                    }
                }

                // If the scan finds nothing claimable, the tip is shown and no empty claim request
                // is sent.
                if (cnt == 0) {
                    MonoSingletonAC<TipsMgr>.Inst.Create(LanguageManager.GetValue("RewardsReceived"));
                    return;
                }

                // The claim request carries the period tag together with the collected day
                // indexes.
                ProfileMgr.RechargeSignProfile.ReceiveAllRechargeSign(this.activePeriod.tag, receiveList);
            }
        }

        public void OnTapInfo() {
            // Reads the dates from activePeriod, which was set by the most recent successful
            // Refresh.
            PageHepler.ShowInfoPageWithTitle(
               LanguageManager.GetValue("SignInEventIntroTitle"),
               LanguageManager.GetValue("EventUnlockTime"), activePeriod.startTime.ToString("yyyy-M-d") + "~" + activePeriod.endTime.ToString("yyyy-M-d"),
               LanguageManager.GetValue("ReceiveRewardTime"), LanguageManager.GetValue("ReceiveRewardTimeDes"),
               LanguageManager.GetValue("EventRule"), LanguageManager.GetValue("SignInEventRuleDes")
            );
        }
    }
}
