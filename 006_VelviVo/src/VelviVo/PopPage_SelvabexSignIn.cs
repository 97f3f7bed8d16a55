/*
 * Drives a seven-day sign-in reward popup. Days 1 to 6 are shown as ReturnLoginItem rows in
 * ItemList, and day 7 is shown through the page's own properties. OnBringIn subscribes
 * DisplayItems to "UserProfileUpdate" and runs it once, so every profile update redraws the rows
 * and states. DisplayItems also sets NeedLogin, which OnBringIn then reads to decide whether to
 * sign in for today. Taps use the same state codes throughout: 1 claims the reward, 0 shows a
 * reward bubble preview, and any other value shows the "RewardsReceived" tip. Update rewrites the
 * game-center visibility and the tip text every frame.
 */
using UnityEngine;
using System;
using VelviVo;
using Messegers;

namespace VelviVo
{
    public class PopPage_SelvabexSignIn : AbstractPage
    {
        /// <summary>
        /// Day 7 reward, built from the first comma-separated entry of the day 7 reward string. It
        /// is kept so OnTapLastReward can show the bubble without reading the config again.
        /// </summary>
        private Dravinix.RewardContentItem lastRewardItem;
        /// <summary>
        /// Rows for days 1 to 6, where a day is stored at index day - 1. Day 7 is never placed in
        /// this list.
        /// </summary>
        private readonly UIBinding.Collection<ReturnLoginItem> _privateItemList = new UIBinding.Collection<ReturnLoginItem>();
        /// <summary>
        /// Day 7 state as an int code: 1 means claimable, 0 means show a preview, and any other
        /// value means already received.
        /// </summary>
        private readonly UIBinding.IntProperty _privateItemStateProperty = new UIBinding.IntProperty();
        /// <summary>
        /// True when the current day has not been signed yet. DisplayItems computes it, and
        /// OnBringIn reads it right after that call.
        /// </summary>
        private readonly UIBinding.BoolProperty _privateNeedLoginProperty = new UIBinding.BoolProperty();
        /// <summary>
        /// The inverse of FromGameCenter, recomputed in every Update call.
        /// </summary>
        private readonly UIBinding.BoolProperty _privateOpenGameCenterVisibleProperty = new UIBinding.BoolProperty();
        private readonly UIBinding.Property<string> _privateTipsProperty = new UIBinding.Property<string>();
        private readonly UIBinding.IntProperty _privateDayNumProperty = new UIBinding.IntProperty();
        private readonly UIBinding.Property<string> _privateRewardNameProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Property<string> _privateRewardIconProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Property<Vector3> _privateRewardScaleProperty = new UIBinding.Property<Vector3>();
        private readonly UIBinding.IntProperty _privateRewardNumProperty = new UIBinding.IntProperty();
        private readonly UIBinding.Property<string> _privateAnotherNameProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Property<string> _privateAnotherIconProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Property<int> _privateAnotherNumProperty = new UIBinding.Property<int>();

        public UIBinding.Collection<ReturnLoginItem> ItemList
        {
            get { return _privateItemList; }
        }
        public int ItemState
        {
            get { return _privateItemStateProperty.GetValue(); }
            set { _privateItemStateProperty.SetValue(value, false); }
        }
        public bool NeedLogin
        {
            get { return _privateNeedLoginProperty.GetValue(); }
            set { _privateNeedLoginProperty.SetValue(value, false); }
        }
        public bool OpenGameCenterVisible
        {
            get { return _privateOpenGameCenterVisibleProperty.GetValue(); }
            set { _privateOpenGameCenterVisibleProperty.SetValue(value, false); }
        }
        public string Tips
        {
            get { return _privateTipsProperty.GetValue(); }
            set { _privateTipsProperty.SetValue(value, false); }
        }
        public int DayNum
        {
            get { return _privateDayNumProperty.GetValue(); }
            set { _privateDayNumProperty.SetValue(value, false); }
        }
        public string RewardName
        {
            get { return _privateRewardNameProperty.GetValue(); }
            set { _privateRewardNameProperty.SetValue(value, false); }
        }
        public string RewardIcon
        {
            get { return _privateRewardIconProperty.GetValue(); }
            set { _privateRewardIconProperty.SetValue(value, false); }
        }
        public Vector3 RewardScale
        {
            get { return _privateRewardScaleProperty.GetValue(); }
            set { _privateRewardScaleProperty.SetValue(value, false); }
        }
        public int RewardNum
        {
            get { return _privateRewardNumProperty.GetValue(); }
            set { _privateRewardNumProperty.SetValue(value, false); }
        }
        public string AnotherName
        {
            get { return _privateAnotherNameProperty.GetValue(); }
            set { _privateAnotherNameProperty.SetValue(value, false); }
        }
        public string AnotherIcon
        {
            get { return _privateAnotherIconProperty.GetValue(); }
            set { _privateAnotherIconProperty.SetValue(value, false); }
        }
        public int AnotherNum
        {
            get { return _privateAnotherNumProperty.GetValue(); }
            set { _privateAnotherNumProperty.SetValue(value, false); }
        }

        public override void OnCreate()
        {
        }
        /// <summary>
        /// The listener is added before the first DisplayItems call, so later profile updates
        /// redraw the page. DisplayItems has to run before the NeedLogin check because it is the
        /// method that sets NeedLogin.
        /// </summary>
        public override void OnBringIn()
        {
            Messenger.AddListener("UserProfileUpdate", new Messegers.Callback(DisplayItems));
            DisplayItems();
            if (NeedLogin)
            {
                // Signs in for today with a null callback. Any UserProfileUpdate message sent
                // after this point redraws the page through the listener.
                Dravinix.ProfileMgr.SelvabexSignInRewardProfile.SelvabexSign(null);
            }
        }
        /// <summary>
        /// Removal passes a new delegate over the same instance method. Such a delegate compares
        /// equal to the one added in OnBringIn.
        /// </summary>
        public override void OnDismiss(bool destroyed)
        {
            Messenger.RemoveListener("UserProfileUpdate", new Messegers.Callback(DisplayItems));
        }
        private void DisplayItems()
        {
            bool fromGameCenter = Dravinix.OneSDK.SelvabexGameCenterPrivilege.FromGameCenter;
            // For example, day 1 maps to index 0 and day 6 maps to index 5.
            for (int day = 1; day <= 6; day++)
            {
                ReturnLoginItem returnLoginItem = UIBinding.UIBindingHelper.GetItem<ReturnLoginItem>(day - 1, ItemList);
                // The state is stored as an int. The onClick handler below compares it against 1
                // and 0.
                returnLoginItem.ItemState = (int)Dravinix.ProfileMgr.SelvabexSignInRewardProfile.GetReceiveDay(day);
                returnLoginItem.DayNum = day;
                string rewardStr = Dravinix.CfgDataCollection.GetSelvabexSignInRewardCfgData().GetRewardStr(day);
                Dravinix.RewardContentItem rewardContent = new Dravinix.RewardContentItem(rewardStr);
                returnLoginItem.RewardName = Dravinix.LocalizeUtils.GetRewardResName(rewardContent);
                returnLoginItem.RewardIcon = Dravinix.UIDataUtils.GetRewardIcon(rewardContent);
                returnLoginItem.RewardNum = rewardContent.amount;
                returnLoginItem.rwdStr = rewardStr;
                // returnLoginItem and rewardStr are declared inside the loop, so each handler
                // captures its own row and reward. ItemState is read when the tap happens, so a
                // redraw between taps changes the branch taken. dayIndex is zero-based, so
                // dayIndex + 1 turns it back into a day number.
                returnLoginItem.onClick = delegate (int dayIndex)
                {
                    if (returnLoginItem.ItemState == 1)
                    {
                        Dravinix.ProfileMgr.SelvabexSignInRewardProfile.ReceiveSelvabexSignInReward(dayIndex + 1, null);
                    }
                    else if (returnLoginItem.ItemState == 0)
                    {
                        // Days 1 to 4 (dayIndex 0 to 3) open the bubble to the right. Days 5 and 6
                        // (dayIndex 4 or 5) open it upward.
                        Dravinix.MonoSingletonAC<Dravinix.ActivityManager>.Inst.ShowOARewardBubble(new Dravinix.RewardContentItem(rewardStr), (dayIndex <= 3) ? BubbleDirection.Right : BubbleDirection.Top, 0.0, 0f);
                    }
                    else
                    {
                        Dravinix.MonoSingletonAC<TipsMgr>.Inst.Create("RewardsReceived", Array.Empty<object>());
                    }
                };
            }
            DayNum = 7;
            // The day 7 string can hold several comma-separated rewards, and only the first is
            // displayed.
            string[] rwds = Dravinix.CfgDataCollection.GetSelvabexSignInRewardCfgData().GetRewardStr(7).Split(',', StringSplitOptions.None);
            lastRewardItem = new Dravinix.RewardContentItem(rwds[0]);
            RewardName = Dravinix.LocalizeUtils.GetRewardResName(lastRewardItem);
            RewardIcon = Dravinix.UIDataUtils.GetRewardIcon(lastRewardItem);
            RewardNum = lastRewardItem.amount;
            ItemState = (int)Dravinix.ProfileMgr.SelvabexSignInRewardProfile.GetReceiveDay(7);
            NeedLogin = !Dravinix.ProfileMgr.SelvabexSignInRewardProfile.GetCurrentDayHasSign();
        }
        /// <summary>
        /// Does nothing when param is empty. Otherwise param[0] must box an int or the cast throws.
        /// The branches use the page-level day 7 ItemState, not the row states.
        /// </summary>
        public void OnTapLastReward(object[] param)
        {
            if (param.Length != 0)
            {
                int dayIndex = (int)param[0];
                if (ItemState == 1)
                {
                    Dravinix.ProfileMgr.SelvabexSignInRewardProfile.ReceiveSelvabexSignInReward(7, null);
                }
                else if (ItemState == 0)
                {
                    Dravinix.MonoSingletonAC<Dravinix.ActivityManager>.Inst.ShowOARewardBubble(lastRewardItem, BubbleDirection.Top, 0.0, 0f);
                }
                else
                {
                    Dravinix.MonoSingletonAC<TipsMgr>.Inst.Create("RewardsReceived", Array.Empty<object>());
                }
            }
        }

        /// <summary>
        /// Claims day 7 only when it is claimable (state 1). Every other state is ignored.
        /// </summary>
        public void OnTapReceive()
        {
            if (ItemState == 1)
            {
                Dravinix.ProfileMgr.SelvabexSignInRewardProfile.ReceiveSelvabexSignInReward(7, null);
            }
        }
        /// <summary>
        /// Unity calls this every frame while the page is active. The tip key depends on whether
        /// the game-center entry point is shown.
        /// </summary>
        void Update()
        {
            OpenGameCenterVisible = !Dravinix.OneSDK.SelvabexGameCenterPrivilege.FromGameCenter;
            Tips = LanguageManager.GetValue(OpenGameCenterVisible ? "selvabexPrivilegeRequirementTip" : "ReceivevivoPrivilegeTip");
        }

        public void OpenGameCenter()
        {
            // The page is hidden before the game center is opened.
            Hide(true);
            Dravinix.OneSDK.SelvabexGameCenterPrivilege.OpenGameCenter();
        }
    }
}
