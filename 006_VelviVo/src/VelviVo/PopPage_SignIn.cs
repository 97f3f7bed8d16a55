using UIBinding;
using Dravinix;
using RewardContentItem = Dravinix.RewardContentItem;
using GA;

namespace VelviVo
{
    /// <summary>
    /// 签到
    /// </summary>
    public class PopPage_SignIn : AbstractPage
    {
        public Collection<SignInItem> ItemList
        {
            get { return _privateItemList;    }
        }
        private readonly Collection<SignInItem> _privateItemList = new Collection<SignInItem>();

        public string Time {
            get { return _privateTimeProperty.GetValue();    }
            set { _privateTimeProperty.SetValue(value);    }
        }
        private readonly Property<string> _privateTimeProperty = new Property<string>();

        public bool Signed
        {
            get {return _privateSignedProperty.GetValue();}
            set {_privateSignedProperty.SetValue(value);}
        }
        private readonly BoolProperty _privateSignedProperty = new BoolProperty();

        public string Icon
        {
            get {return _privateIconProperty.GetValue();}
            set {_privateIconProperty.SetValue(value);}
        }
        private readonly Property<string> _privateIconProperty = new Property<string>();

        /// <summary>
        /// Fills one cell per configured day of the player's reward scheme. Days are 1-based and
        /// cells 0-based, so day 3 goes into cell 2.
        /// </summary>
        public override void OnCreate()
        {
            int type = ProfileMgr.SignInRewardProfile.RewardScheme;
            var rewardList = CfgDataCollection.GetSignInRewardCfgData().GetWeeklyRewardScheme(type);
            for (int i = 1; i <= rewardList.Count; i++)
            {
                var itemData = new SignInData(type,rewardList[i - 1],i);
                UIBindingHelper.GetItem(i-1,ItemList).SetUp(itemData);
            }
        }

        public override void OnBringIn()
        {
            Reflash();
            Icon = "Sign_Daily_Title_" + (LanguageManager.IsChineseSimplified() ? "CN" : "EN");
            // Reflash runs on every profile update so the cells follow a claim. The listener is
            // removed in OnDismiss so handlers do not pile up across shows.
            Messenger.AddListener("UserProfileUpdate",Reflash);

            ItemList.OnItemSelect += SignClick;

            // While the map is up, finger input to it is ignored. OnDismiss restores it under the
            // same check.
            if (UGUIMapController.Exist() && UGUIMapController.Inst.InMap)
            {
                UGUIMapController.IgnoreFinger(true);
            }
        }

        public override void OnDismiss(bool destroyed)
        {
            Messenger.RemoveListener("UserProfileUpdate", Reflash);
            ItemList.OnItemSelect -= SignClick;

            if (UGUIMapController.Exist() && UGUIMapController.Inst.InMap)
            {
                UGUIMapController.IgnoreFinger(false);
            }
        }

        public void Reflash()
        {
            // A restTime above 0 means today's claim is already taken and the next day is waiting.
            // An active value of -1 means every day is done.
            double restTime;
            int active = ProfileMgr.SignInRewardProfile.GetActiveRewardDayIdx(out restTime);

            foreach (var item in ItemList.Items)
            {

                // During the wait nothing is claimable, and the cell marked as today is the day
                // before active, the one just claimed.
                if (restTime > 0)
                {
                    item.CanReceive = false;
                    item.CanClick = (active - 1) == item.Day;
                }
                else
                {
                    item.CanReceive = active != -1 && active == item.Day;
                    item.CanClick = active == item.Day;
                }
                item.DayStr = item.CanClick ? LanguageManager.GetValue("Today") : LanguageManager.GetValue("OneDay",item.Day);
                // Days before the active one are ticked. Every day is ticked when active is -1.
                item.CheckMark = (active == -1) || item.Day < active;
            }

            Signed = ProfileMgr.SignInRewardProfile.HasReceivedToday();
            Time = ActivityManager.Inst.GetActivityTime(ActivityType.SignReward);
        }

        public void OnTapSign()
        {
            if (!Signed)
            {
                int activeDay = ProfileMgr.SignInRewardProfile.GetActiveRewardDayIdx(out var restTime);
                // The claim goes ahead only when no wait remains. Otherwise the tap does nothing.
                if(restTime <= 0)
                {

                    var item = GetSignDayItem(activeDay);
                    if (item == null)
                        return;
                    // The capacity check runs first, and the claim is sent only from its callback.
                    PageHepler.CheckExceedBeforeAdd(item.data.reward.resId,item.data.reward.amount,
                        () =>
                        {
                            ProfileMgr.SignInRewardProfile.ReceiveSignInRwd(activeDay, () =>
                            {
                                GameAnalysis.GA_DailySignIn(activeDay);
                                // item is null when no cell has activeDay.
                                if (item != null && item.IsFJ)
                                    GameAnalysis.GA_OwnerPlane(item.data.reward.k2);
                            });
                        }, Dravinix.ResAddType.Receive
                        );
                }
            }
            else
            {
                MonoSingletonAC<TipsMgr>.Inst.Create(LanguageManager.GetValue("ReceivedRewardToday"));
            }
        }

        SignInItem GetSignDayItem(int activeDay)
        {
            int count = ItemList.Count;
            for (int i = 0; i < count; i++)
            {
                var item = ItemList.GetItem(i);
                if(item.Day == activeDay)
                {
                    return item;
                }
            }
            return null;
        }
        //显示签到的奖励
        void SignClick(UIBinding.ItemContext context)
        {
            if (context is SignInItem item)
            {
                // The bubble content is looked up in config by the cell's position, not taken from
                // item.data.
                var reward = CfgDataCollection.GetSignInRewardCfgData().GetDailyReward(ProfileMgr.SignInRewardProfile.RewardScheme, item.PositionIndex);
                ActivityManager.Inst.ShowOARewardBubble(new RewardContentItem(reward),
                    BubbleDirection.BottomLeft);
            }

            // Clearing the selection lets the same cell fire again on the next tap.
            ItemList.SelectedItem = null;
        }
    }

}
