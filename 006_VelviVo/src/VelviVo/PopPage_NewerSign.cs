/*
 * Shows a seven-day sign-in reward popup. OnCreate fills up to seven SignInItem slots from the
 * register-reward config and stops at the first day with no reward string. Each time the page is
 * brought in, Refresh works out which day can be claimed or clicked from the profile's next reward
 * day and its delta. Refresh runs again on every "UserProfileUpdate" message until OnDismiss
 * removes the listener. OnTapSign claims the current day after a capacity check, and tapping an
 * item opens either a plane info page or a reward bubble.
 */
using System;
using System.Linq;

namespace VelviVo
{
    public class PopPage_NewerSign : AbstractPage
    {
        /// <summary>
        /// Slot i-1 holds day i, as OnCreate fills it; GetSignDayItem and SignClick rely on that
        /// order.
        /// </summary>
        private readonly UIBinding.Collection<SignInItem> _privateItemList = new UIBinding.Collection<SignInItem>();
        public UIBinding.Collection<SignInItem> ItemList => _privateItemList;
        private readonly UIBinding.Property<string> _privateTimeProperty = new UIBinding.Property<string>();
        public string Time
        {
            get { return _privateTimeProperty.GetValue(); }
            set { _privateTimeProperty.SetValue(value); }
        }
        private readonly UIBinding.BoolProperty _privateSignedProperty = new UIBinding.BoolProperty();
        public bool Signed
        {
            get { return _privateSignedProperty.GetValue(); }
            set { _privateSignedProperty.SetValue(value); }
        }

        private readonly UIBinding.Property<string> _privateIconProperty = new UIBinding.Property<string>();
        public string Icon
        {
            get { return _privateIconProperty.GetValue(); }
            set { _privateIconProperty.SetValue(value); }
        }


        public override void OnCreate()
        {
            // Days are 1-based and capped at seven. If day 4's string is empty the loop breaks, so
            // days 5 to 7 get no slots even when configured.
            for (int i = 1; i <= 7; i++)
            {
                string rewardInfo = Dravinix.CfgDataCollection.GetRegisterRewardCfgData().GetRewardStr(i);
                if (string.IsNullOrEmpty(rewardInfo))
                {
                    break;
                }
                SignInData data;
                // Only the first two comma parts are used. "a,b" becomes SignInData(0, "a", i,
                // "b"), and a string with no comma is passed whole with "" as the fourth argument.
                var arr = rewardInfo.Split(',');
                if (arr.Length > 1)
                {
                    data = new SignInData(0, arr[0], i, arr[1]);
                }
                else
                {
                    data = new SignInData(0, rewardInfo, i, "");
                }
                UIBinding.UIBindingHelper.GetItem<SignInItem>(i - 1, ItemList).SetUp(data);
            }
        }

        public override void OnBringIn()
        {
            // Refreshing before the listener is added makes the page show the current profile
            // state at once, not only after the next update message.
            Refresh();
            // Only Simplified Chinese gets the CN suffix; every other language uses EN.
            Icon = "Sign_NewPlayer_Title_" + (LanguageManager.IsChineseSimplified() ? "CN" : "EN");
            Messenger.AddListener("UserProfileUpdate", Refresh);
            ItemList.OnItemSelect += SignClick;
            // Map finger input is ignored while the page is up; OnDismiss turns it back on under
            // the same condition.
            if (UGUIMapController.Exist() && UGUIMapController.Inst.InMap)
            {
                UGUIMapController.IgnoreFinger(true);
            }
        }


        public override void OnDismiss(bool destroyed)
        {
            // Removing what OnBringIn added keeps a dismissed page from refreshing and stops a
            // second bring-in from subscribing twice.
            Messenger.RemoveListener("UserProfileUpdate", Refresh);
            ItemList.OnItemSelect -= SignClick;
            base.OnDismiss(destroyed);
            if (UGUIMapController.Exist() && UGUIMapController.Inst.InMap)
            {
                UGUIMapController.IgnoreFinger(false);
            }
        }

        /// <summary>
        /// Example with activeDay 3: if delta is 0, day 3 can be received and reads "Today", and
        /// days 1 and 2 are checked. If delta is above 0, nothing can be received, day 2 is the
        /// clickable "Today", and days 1 and 2 are still checked. With activeDay -1, every item is
        /// checked and none can be received or clicked.
        /// </summary>
        private void Refresh()
        {
            Time = Dravinix.MonoSingletonAC<Dravinix.ActivityManager>.Inst.GetActivityTime(Dravinix.ActivityType.RegisterReward);

            double delta;
            int activeDay = Dravinix.ProfileMgr.RegisterRewardProfile.GetNextRewardDayIdx(out delta);
            Signed = Dravinix.ProfileMgr.RegisterRewardProfile.HasReceivedToday();

            foreach (var item in ItemList.Items)
            {
                if (delta > 0)
                {
                    item.CanReceive = false;
                    item.CanClick = (activeDay - 1) == item.Day;
                }
                else
                {
                    item.CanReceive = activeDay != -1 && activeDay == item.Day;
                    item.CanClick = (activeDay == item.Day);
                }

                item.DayStr = item.CanClick ? LanguageManager.GetValue("Today") : LanguageManager.GetValue("OneDay", item.Day);
                item.CheckMark = activeDay == -1 || item.Day < activeDay;
            }
        }

        /// <summary>
        /// Nothing happens when delta is above 0. A day outside the loaded slots, including -1,
        /// finds no item and returns without claiming.
        /// </summary>
        public void OnTapSign()
        {
            if (!Signed)
            {
                double delta;
                int activeDay = Dravinix.ProfileMgr.RegisterRewardProfile.GetNextRewardDayIdx(out delta);
                if (delta <= 0)
                {
                    SignInItem item = GetSignDayItem(activeDay);
                    if (item == null)
                    {
                        return;
                    }
                    // The claim runs only inside the capacity-check callback. activeDay and item
                    // are captured, so the success callback logs and shows the plane for the day
                    // that was tapped.
                    PageHepler.CheckExceedBeforeAdd(item.data.reward.resId, item.data.reward.amount, delegate ()
                    {
                        Dravinix.ProfileMgr.RegisterRewardProfile.ReceiveRegisterReward(activeDay, delegate ()
                        {
                            GA.GameAnalysis.GA_NewbieSignIn(activeDay);
                            if (item != null && item.IsFJ)
                            {
                                PageHepler.ShowNewPlane(item.data.reward.k2);
                                GA.GameAnalysis.GA_OwnerPlane(item.data.reward.k2);
                            }
                        });
                    }, Dravinix.ResAddType.Receive);
                }
            }
            else
            {
                Dravinix.MonoSingletonAC<TipsMgr>.Inst.Create(LanguageManager.GetValue("ReceivedRewardToday"));
            }
        }


        /// <summary>
        /// This is a linear search by Day and returns null when no slot has that day.
        /// </summary>
        private SignInItem GetSignDayItem(int activeDay)
        {
            int itemCount = ItemList.Count;
            for (int i = 0; i < itemCount; i++)
            {
                var item = ItemList.GetItem(i);
                if (item.Day == activeDay)
                {
                    return item;
                }
            }
            return null;
        }


        /// <summary>
        /// The config is read again by PositionIndex+1, which assumes that slot order matches day
        /// order. Only the part before the first ':' is used, and for planes only the last '-'
        /// segment is kept, so "x-y-z:..." gives "z".
        /// </summary>
        private void SignClick(UIBinding.ItemContext context)
        {
            SignInItem item = context as SignInItem;
            if (item != null)
            {
                string sRwdInfo = Dravinix.CfgDataCollection.GetRegisterRewardCfgData().GetRewardStr(item.PositionIndex + 1);
                var split = sRwdInfo.Split(':');
                string sFJInfo = split[0];

                if (item.IsFJ)
                {
                    PageMgr.ShowPopPage("PopPage_PlaneInfo", PageParam.Hash(
                        "planeCode", sFJInfo.Split('-').Last(),
                        "IsViewMode", true));
                }
                else
                {
                    Dravinix.MonoSingletonAC<Dravinix.ActivityManager>.Inst.ShowOARewardBubble(new Dravinix.RewardContentItem(sRwdInfo), BubbleDirection.Down, 0, 0);
                }
            }
            // The selection is cleared after every tap, even when the context is not a SignInItem.
            ItemList.SelectedItem = null;
        }
    }
}
