/*
 * Drives a level-up fund page. It is a purchasable offer whose configured tasks each carry two
 * rewards, shown as a horizontal chain of NewFundationItem entries, and the second reward is gated
 * by the fund profile's IsLock flag. OnBringIn subscribes Refresh to the "UserProfileUpdate"
 * message and, on a first entry, fills the offer texts. It then rebuilds the list from config and
 * the fund profile and scrolls to the first task with a claimable reward. Refresh is the only
 * method that writes item state, so any profile update message re-renders the list while the page
 * is shown. Items hold their own tap handlers, which read the cached State1 and State2 and either
 * claim through the profile or show a tip.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Dravinix;

namespace VelviVo
{
    public class Activity_NewFundation : AbstractPage
    {
        private readonly UIBinding.Property<bool> _privateIsLockProperty = new UIBinding.Property<bool>();
        public bool IsLock { get => _privateIsLockProperty.GetValue(); set=> _privateIsLockProperty.SetValue(value); }
        private readonly UIBinding.Property<string> _privateDesProperty = new UIBinding.Property<string>();
        public string Des { get => _privateDesProperty.GetValue(); set=> _privateDesProperty.SetValue(value); }
        private readonly UIBinding.Property<string> _privateOfferStrProperty = new UIBinding.Property<string>();
        public string OfferStr { get => _privateOfferStrProperty.GetValue(); set=> _privateOfferStrProperty.SetValue(value); }
        private readonly UIBinding.Property<string> _privatePriceProperty = new UIBinding.Property<string>();
        public string Price { get => _privatePriceProperty.GetValue(); set=> _privatePriceProperty.SetValue(value); }
        /// <summary>
        /// One item per configured task, in task order. Refresh reuses entries by index and trims
        /// the extras, so a position matches the task index used by GetTaskState and by FocusTween.
        /// </summary>
        public UIBinding.Collection<NewFundationItem> TargetList { get; } = new UIBinding.Collection<NewFundationItem>();
        /// <summary>
        /// False while the initial focus scroll is pending or running, and true once the tween's
        /// completion callback has fired.
        /// </summary>
        public bool IsMoveEnd { get; private set; }
        /// <summary>
        /// Scrolled by FocusTween to an item index. It is not assigned in the shown code.
        /// </summary>
        public ScrollRect scrollRect;
        public override void OnCreate()
        {
        }
        public override void OnBringIn()
        {
            // Added on every bring-in, including returns, and removed in OnDismiss, so profile
            // changes refresh the list only while the page is shown.
            Messenger.AddListener("UserProfileUpdate", Refresh);
            // A returning page keeps its previous texts, list and scroll position; only the
            // listener is re-added.
            if (IsReturning) return;
            var productId = CfgDataCollection.GetNewFundationCfgData().IAP;
            var product =
                CfgDataCollection.GetIAPProductCfgData().GetProductByPrimaryKey(productId);
            float bonus = CfgDataCollection.GetNewFundationCfgData().Bonus;
            // Bonus is a fraction shown as a whole percentage by the P0 format. For example, 1.5
            // formats as 150 %, with spacing and symbol following the current culture.
            OfferStr = LanguageManager.GetValue("Profit", string.Format("{0:P0}", bonus));
            Price = product.Price;
            Des = LanguageManager.GetValue("ActDes_Fundation");
            // Must run before the search below, because that search reads the states Refresh
            // writes into TargetList.
            Refresh();

            // Picks the first task whose first-track or second-track reward is Receivable. The
            // index == -1 guard keeps the earliest match even though the loop runs to the end. For
            // example, states Received, Receivable, Receivable give index 1. With no claimable
            // task, the focus falls back to entry 0.
            int index = -1;
            for (int i = 0;i< TargetList.Count;i++)
            {
                NewFundationItem item = TargetList.GetItem(i);
                if (index == -1)
                {
                    if (item.State1 == (int)Dravinix.RewardTaskState.Receivable ||
                       item.State2 == (int)Dravinix.RewardTaskState.Receivable)
                    {
                        index = i;
                    }
                }
            }
            if(index == -1) index = 0;
            StartCoroutine(FocusTween(index));
        }
        public override void OnDismiss(bool destroyed)
        {
            Messenger.RemoveListener("UserProfileUpdate", Refresh);
            base.OnDismiss(destroyed);
        }
        /// <summary>
        /// Rebuilds every item from config and the fund profile: reward icons and amounts for both
        /// tracks, both states as ints, connector flags and the lock flag. GetItem reuses or
        /// creates the entry at i, and RemoveMoreoutItem drops entries past TaskCnt, so the list
        /// length ends equal to TaskCnt.
        /// </summary>
        void Refresh()
        {
            IsLock = Dravinix.ProfileMgr.NewFundationProfile.IsLock;
            var config = CfgDataCollection.GetNewFundationCfgData();
            for (int i = 0; i < config.TaskCnt; i++)
            {
                var item = UIBinding.UIBindingHelper.GetItem<NewFundationItem>(i, TargetList);
                var reward1 = config.GetRwd(i, false);
                var reward2 = config.GetRwd(i, true);
                item.Icon1 = UIDataUtils.GetRewardIcon(reward1, false);
                item.Icon2 = UIDataUtils.GetRewardIcon(reward2, false);
                item.Amount1 = reward1.amount;
                item.Amount2 = reward2.amount;
                item.State1 = (int)Dravinix.ProfileMgr.NewFundationProfile.GetTaskState(i, false);
                item.State2 = (int)Dravinix.ProfileMgr.NewFundationProfile.GetTaskState(i, true);
                // The first entry has no left connector and the last has no right one; with a
                // TaskCnt of 1, both are hidden.
                item.ShowLeftProgress = i > 0;
                item.ShowRightProgress = i < config.TaskCnt-1;
                bool isConnectRight = false;
                if (item.ShowRightProgress)
                {
                    // The right connector counts as reached when the next task's first-track state
                    // is anything but UnReceivable. It is checked only when a next task exists,
                    // which keeps i + 1 within range.
                    if (Dravinix.ProfileMgr.NewFundationProfile.GetTaskState(i + 1, false) != Dravinix.RewardTaskState.UnReceivable)
                    {
                       isConnectRight = true;
                    }
                }
                item.Level = config.GetTaskTarget(i);
                // IsValid follows only the first track's state.
                item.IsValid = item.State1 != (int)Dravinix.RewardTaskState.UnReceivable;
                item.IsLock = IsLock;
                item.IsConnectRight = isConnectRight;
                // Keeps the second-track reward so that a claim blocked by the lock can preview it
                // in a bubble.
                item.Rwd = reward2;
            }
            PageHepler.RemoveMoreoutItem(config.TaskCnt, TargetList);
        }
        /// <summary>
        /// Waits 0.1 s, then scrolls to idx over 0.2 s with linear easing. IsMoveEnd stays false
        /// for that whole span and is set true only from the tween's completion callback.
        /// </summary>
        IEnumerator FocusTween(int idx)
        {
            IsMoveEnd = false;
            yield return Yielders.GetWaitForSeconds(0.1f);
            scrollRect.Move2TargetPosition(idx, 0.2f, Vector2.zero, DG.Tweening.Ease.Linear,() =>
            {
                IsMoveEnd = true;
            });
        }
        /// <summary>
        /// Resolves the store product id from the string form of the fund's configured IAP key and
        /// starts the purchase; no result is handled here.
        /// </summary>
        void OnTapRecharge()
        {
            var productIdConfig = CfgDataCollection.GetProductIdCfgData();
            var productId = productIdConfig.FindProductID(CfgDataCollection.GetNewFundationCfgData().IAP.ToString());
            IAPManager.PurchaseProduct(productId);
        }
    }
    /// <summary>
    /// Bound view state for one fund task. The fields ending in 1 describe the reward from
    /// GetRwd(i, false), and those ending in 2 describe the reward from GetRwd(i, true). Its tap
    /// handlers act on the states last written by the page's Refresh.
    /// </summary>
    public class NewFundationItem : UIBinding.ItemContext{
        private readonly UIBinding.Property<bool> _privateShowRightLineProperty = new UIBinding.Property<bool>();
        public bool ShowRightLine { get => _privateShowRightLineProperty.GetValue(); set=> _privateShowRightLineProperty.SetValue(value); }
        private readonly UIBinding.Property<bool> _privateIsValidProperty = new UIBinding.Property<bool>();
        public bool IsValid { get => _privateIsValidProperty.GetValue(); set=> _privateIsValidProperty.SetValue(value); }
        private readonly UIBinding.Property<int> _privateLevelProperty = new UIBinding.Property<int>();
        public int Level { get => _privateLevelProperty.GetValue(); set=> _privateLevelProperty.SetValue(value); }

        private readonly UIBinding.Property<bool> _privateShowLeftProgressProperty = new UIBinding.Property<bool>();
        public bool ShowLeftProgress { get => _privateShowLeftProgressProperty.GetValue(); set=> _privateShowLeftProgressProperty.SetValue(value); }
        private readonly UIBinding.Property<bool> _privateShowRightProgressProperty = new UIBinding.Property<bool>();
        public bool ShowRightProgress { get => _privateShowRightProgressProperty.GetValue(); set=> _privateShowRightProgressProperty.SetValue(value); }

        private readonly UIBinding.Property<string> _privateIcon1Property = new UIBinding.Property<string>();
        public string Icon1 { get => _privateIcon1Property.GetValue(); set=> _privateIcon1Property.SetValue(value); }
        private readonly UIBinding.Property<int> _privateAmount1Property = new UIBinding.Property<int>();
        public int Amount1 { get => _privateAmount1Property.GetValue(); set=> _privateAmount1Property.SetValue(value); }
        private readonly UIBinding.Property<int> _privateState1Property = new UIBinding.Property<int>();
        /// <summary>
        /// Holds a RewardTaskState as an int; Receive casts the enum values back to int for its
        /// switch.
        /// </summary>
        public int State1 { get => _privateState1Property.GetValue(); set=> _privateState1Property.SetValue(value); }

        private readonly UIBinding.Property<string> _privateIcon2Property = new UIBinding.Property<string>();
        public string Icon2 { get => _privateIcon2Property.GetValue(); set=> _privateIcon2Property.SetValue(value); }
        private readonly UIBinding.Property<int> _privateAmount2Property = new UIBinding.Property<int>();
        public int Amount2 { get => _privateAmount2Property.GetValue(); set=> _privateAmount2Property.SetValue(value); }
        private readonly UIBinding.Property<int> _privateState2Property = new UIBinding.Property<int>();
        public int State2 { get => _privateState2Property.GetValue(); set=> _privateState2Property.SetValue(value); }

        private readonly UIBinding.Property<bool> _privateIsLockProperty = new UIBinding.Property<bool>();
        public bool IsLock { get => _privateIsLockProperty.GetValue(); set=> _privateIsLockProperty.SetValue(value); }

        private readonly UIBinding.Property<bool> _privateIsConnectRightProperty = new UIBinding.Property<bool>();
        public bool IsConnectRight { get => _privateIsConnectRightProperty.GetValue(); set=> _privateIsConnectRightProperty.SetValue(value); }

        public Dravinix.RewardContentItem Rwd;

        public void OnTapReceive1()
        {
            Receive(0);
        }
        public void OnTapReceive2()
        {
            Receive(1);
        }
        /// <summary>
        /// rewardIndex 0 checks State1 and 1 checks State2. A Receivable second-track reward while
        /// the fund profile is locked only shows the not-unlocked tip and a bubble previewing Rwd.
        /// Otherwise ReceiveReward is called with no argument, so the profile decides what is
        /// granted. UnReceivable and LevelLock show tips, and other states do nothing beyond hiding
        /// the guide.
        /// </summary>
        void Receive(int rewardIndex)
        {
            // Runs on every tap, before the state is checked.
            NewbieTaskUtils.HideNewFundationGuide();
            switch(rewardIndex == 0 ? State1 : State2)
            {
                case (int)Dravinix.RewardTaskState.Receivable:
                    if(rewardIndex == 1 && Dravinix.ProfileMgr.NewFundationProfile.IsLock)
                    {
                        MonoSingletonAC<TipsMgr>.Inst.Create("LevelUpFundNotUnlockTip");
                        MonoSingletonAC<Dravinix.ActivityManager>.Inst.ShowOARewardBubble(Rwd, BubbleDirection.Down);
                        break;
                    }
                    Dravinix.ProfileMgr.NewFundationProfile.ReceiveReward();
                    break;
                case (int)Dravinix.RewardTaskState.UnReceivable:
                    MonoSingletonAC<TipsMgr>.Inst.Create(LanguageManager.GetValue("LevelUpFundTip2"),Color.white);
                    break;
                case (int)Dravinix.RewardTaskState.LevelLock:
                    MonoSingletonAC<TipsMgr>.Inst.Create(LanguageManager.GetValue("LevelUpFundNotUnlockTip"));
                    break;
            }
        }
        /// <summary>
        /// Opens the bubble keyed "ExpBubble", pointing down, when the level marker is tapped.
        /// </summary>
        public void OnTapLevel()
        {
            MonoSingletonAC<BubbleManager>.Inst.Show("ExpBubble",BubbleDirection.Down);
        }
    }   
}
