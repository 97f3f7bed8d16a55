/*
 * Runs the season-gift page, which has two tabs chosen by PageIndex: 0 shows tasks and 1 shows
 * exchange items. Bring-in fills the text, rebuilds the task list with received tasks last,
 * selects carousel reward 0, subscribes to profile updates and starts a per-second timer. Profile
 * updates refresh only the current tab. RefreshPerSec updates both countdowns, steps the four-slot
 * reward carousel every fifth tick, and after the activity ends requests a profile update every
 * third tick.
 */
using VelviVo;
using Dravinix;
using System.Linq;
using UIBinding;

namespace VelviVo {
    public class Activity_SeasonGift : AbstractPage {

        [FieldBinding] public string Des { get { return _privateDesProperty.GetValue(); } set { _privateDesProperty.SetValue(value); } }
        private readonly Property<string> _privateDesProperty = new Property<string>();

        [FieldBinding] public string Time { get { return _privateTimeProperty.GetValue(); } set { _privateTimeProperty.SetValue(value); } }
        private readonly Property<string> _privateTimeProperty = new Property<string>();

        [FieldBinding] public string RewardIcon { get { return _privateRewardIconProperty.GetValue(); } set { _privateRewardIconProperty.SetValue(value); } }
        private readonly Property<string> _privateRewardIconProperty = new Property<string>();

        [FieldBinding] public string RewardAmount { get { return _privateRewardAmountProperty.GetValue(); } set { _privateRewardAmountProperty.SetValue(value); } }
        private readonly Property<string> _privateRewardAmountProperty = new Property<string>();

        [FieldBinding] public string RewardName { get { return _privateRewardNameProperty.GetValue(); } set { _privateRewardNameProperty.SetValue(value); } }
        private readonly Property<string> _privateRewardNameProperty = new Property<string>();

        [FieldBinding] public int RewardIndex { get { return _privateRewardIndexProperty.GetValue(); } set { _privateRewardIndexProperty.SetValue(value); } }
        private readonly Property<int> _privateRewardIndexProperty = new Property<int>();

        [FieldBinding] public float Progress { get { return _privateProgressProperty.GetValue(); } set { _privateProgressProperty.SetValue(value); } }
        private readonly Property<float> _privateProgressProperty = new Property<float>();

        [FieldBinding] public string ProgressStr { get { return _privateProgressStrProperty.GetValue(); } set { _privateProgressStrProperty.SetValue(value); } }
        private readonly Property<string> _privateProgressStrProperty = new Property<string>();

        [CollectionBinding] public Collection<SeasonGiftTaskItem> TaskList { get { return _privateTaskList; } }
        private readonly Collection<SeasonGiftTaskItem> _privateTaskList = new Collection<SeasonGiftTaskItem>();

        [FieldBinding] public int PageIndex { get { return _privatePageIndexProperty.GetValue(); } set { _privatePageIndexProperty.SetValue(value); } }
        private readonly Property<int> _privatePageIndexProperty = new Property<int>();

        [FieldBinding] public string LeftTime { get { return _privateLeftTimeProperty.GetValue(); } set { _privateLeftTimeProperty.SetValue(value); } }
        private readonly Property<string> _privateLeftTimeProperty = new Property<string>();

        [FieldBinding] public string RefreshTime { get { return _privateRefreshTimeProperty.GetValue(); } set { _privateRefreshTimeProperty.SetValue(value); } }
        private readonly Property<string> _privateRefreshTimeProperty = new Property<string>();

        [CollectionBinding] public Collection<SeasonGiftExchangeItem> ItemList { get { return _privateItemList; } }
        private readonly Collection<SeasonGiftExchangeItem> _privateItemList = new Collection<SeasonGiftExchangeItem>();

        [FieldBinding] public int MyScore { get { return _privateMyScoreProperty.GetValue(); } set { _privateMyScoreProperty.SetValue(value); } }
        private readonly Property<int> _privateMyScoreProperty = new Property<int>();

        [FieldBinding] public bool DisableRemindExchange { get { return _privateDisableRemindExchangeProperty.GetValue(); } set { _privateDisableRemindExchangeProperty.SetValue(value); } }
        private readonly Property<bool> _privateDisableRemindExchangeProperty = new Property<bool>();

        /// <summary>
        /// Ticks since the carousel last changed. OnTapRewardDot resets it, so a manual pick also
        /// restarts the five-second wait.
        /// </summary>
        int _dotSwitchTimer = 0;
        /// <summary>
        /// Counts ticks only after the activity has ended; it throttles profile update requests.
        /// </summary>
        int _lastRequestTimer = 0;

        public override void OnCreate() {
        }

        public override void OnBringIn() {
            this.Time = MonoSingletonAC<ActivityManager>.Inst.GetActivityTime(ActivityType.SeasonGift);
            this.Des = LocalizeUtils.GetActivityDes(ActivityType.SeasonGift.ToString());
            // Bring-in always starts on the task tab, and RefreshTask(true) rebuilds the task
            // order.
            PageIndex = 0;
            RefreshTask(true);
            OnTapRewardDot(0);
            Messenger.AddListener("UserProfileUpdate", this.Refresh);
            InvokeRepeating("RefreshPerSec", 0f, 1f);
            // The exchange reminder counts as disabled when the stored id equals the active period
            // id. OnTapExchangeRemind stores that id, or 0 to re-enable the reminder.
            DisableRemindExchange = ProfileMgr.LocalUserProfile.GetSeasonGiftRemind() == CfgDataCollection.GetSeasonGiftCfgData().GetActivePeriod().id;
        }

        public override void OnDismiss(bool destroyed) {
            Messenger.RemoveListener("UserProfileUpdate", this.Refresh);
            CancelInvoke();
        }

        private void Refresh() {
            if (PageIndex == 0) {
                RefreshTask();
            }
            else {
                // The exchange tab rebuilds its cells from config for the profile's season id and
                // then shows the medal total.
                var datas = CfgDataCollection.GetSeasonGiftCfgData().GetExchangeItems(ProfileMgr.SeasonGiftProfile.Id);
                for (int i = 0;i < datas.Count;i++) {
                    var data = datas[i];

                    var item = ItemList.GetOrAddItem(i);
                    item.SetUp(data);
                }

                this.MyScore = ProfileMgr.SeasonGiftProfile.Medal;
            }
        }

        private void RefreshTask(bool resort = false) {
            // A resort rebuilds the cells from config in a new order. Without one, the existing
            // cells only refresh, so a task claimed while the page is open keeps its position
            // until the next bring-in.
            if (resort) {
                var datas = CfgDataCollection.GetSeasonGiftCfgData().GetTasks(ProfileMgr.SeasonGiftProfile.Id);
                // If the config returns null, the list stays as it was, but the progress below is
                // still updated.
                if (datas != null) {
                    //将完成的任务放在最后面
                    datas = datas.OrderBy((data) => {
                        return ProfileMgr.SeasonGiftProfile.GetTaskState(data) == RewardTaskState.HasBeenReceived;
                    }).ToList();
                    for (int i = 0;i < datas.Count;i++) {
                        var data = datas[i];

                        var item = TaskList.GetOrAddItem(i);
                        item.SetUp(data);
                    }
                }                
            }
            else {
                for (int i = 0;i < TaskList.Count;i++) {
                    var item = TaskList.GetItem(i);
                    item.Refresh();
                }
            }

            //刷新进度
            this.Progress = ProfileMgr.SeasonGiftProfile.TodayEarnMedal / 100f;
            // Progress is measured against a fixed daily total of 100 medals: 35 earned gives 0.35
            // and "35/100".
            this.ProgressStr = string.Format("{0}/100", ProfileMgr.SeasonGiftProfile.TodayEarnMedal); //每日获取勋章
        }

        void OnTapExchange() {
            // After the activity ends, the tab cannot be switched and the page stays where it is.
            if (ProfileMgr.SeasonGiftProfile.IsActEnd()) {
                MonoSingletonAC<TipsMgr>.Inst.Create("ActivityEnds");
                return;
            }
            PageIndex = 1;
            Refresh();
        }

        void OnTapTask() {
            if (ProfileMgr.SeasonGiftProfile.IsActEnd()) {
                MonoSingletonAC<TipsMgr>.Inst.Create("ActivityEnds");
                return;
            }
            // Switching tabs refreshes at once, so the newly shown tab has current data.
            PageIndex = 0;
            Refresh();
        }


        void OnTapLeft() {
            // Wraps from 0 back to 3. The carousel assumes exactly four rewards, indexes 0 to 3.
            var index = RewardIndex - 1;
            if (index < 0) {
                index = 3;
            }
            OnTapRewardDot(index);
        }

        void OnTapRight() {
            var index = RewardIndex + 1;
            // Wraps from 3 forward to 0, matching the four-slot range used by OnTapLeft.
            if (index == 4) {
                index = 0;
            }
            OnTapRewardDot(index);
        }

        void OnTapMedal() {
            MonoSingletonAC<ActivityManager>.Inst.ShowOARewardBubble(CfgDataCollection.GetSeasonGiftCfgData().MedalRes, BubbleDirection.Down);
        }

        void OnTapRewardDot(params object[] args) {
            // Parsing args[0] through ToString accepts an int or a numeric string, so code and UI
            // can call it the same way.
            var index = int.Parse(args[0].ToString());

            this.RewardIndex = index;
            this.ShowReward();

            _dotSwitchTimer = 0;
        }

        void ShowReward() {
            // The shown reward is looked up by season id and the current carousel index.
            var data = CfgDataCollection.GetSeasonGiftCfgData().GetShowRewardData(ProfileMgr.SeasonGiftProfile.Id, RewardIndex);

            this.RewardName = LocalizeUtils.GetRewardResName(data.Reward.resId);
            this.RewardIcon = UIDataUtils.GetRewardIcon(data.Reward.resId);
            this.RewardAmount = string.Format("x{0}", data.Reward.amount);
        }

        void RefreshPerSec() {
            if (ProfileMgr.SeasonGiftProfile.IsActEnd()) {
                //剩余时间：已结束
                this.LeftTime = global::LanguageManager.GetValue("ActivityEnds");
                //下次刷新：00：00：00
                this.RefreshTime = global::LanguageManager.GetValue("NextFreshTime") + TimeFormatter.FormatTime(0);
                _lastRequestTimer++;
                // The end state calls for a profile update on ticks 3, 6, 9 and so on, which is
                // once every three seconds.
                if (_lastRequestTimer % 3 == 0) {
                    ProfileUtils.RequestUpdateUserProfile();
                }
            }
            else {

                double leftTime = CfgDataCollection.GetSeasonGiftCfgData().GetLeftTime();
                this.LeftTime = global::LanguageManager.GetAddColonValue("EventEndsIn") + TimeFormatter.FormatTime(leftTime);
                // The refresh countdown is the number of seconds until the next day in server
                // time.
                this.RefreshTime = global::LanguageManager.GetValue("NextFreshTime") + TimeFormatter.FormatTime(TimeUtil.CalcSecondsToNextDay(MonoSingleton<TimeManager>.Inst.ServerDateTimeAtServerTimeZoom));
            }

            _dotSwitchTimer++;
            // The counter starts at 0 and the first tick runs at once, so the first automatic step
            // comes four seconds after bring-in. After that the reset in OnTapRewardDot makes it
            // every five ticks.
            if (_dotSwitchTimer % 5 == 0) {
                OnTapRight();
            }
        }

        public void OnTapExchangeRemind() {
            this.DisableRemindExchange = !this.DisableRemindExchange;
            // Stores the active period id to silence the exchange reminder, or 0 to turn it back
            // on.
            ProfileMgr.LocalUserProfile.SetSeasonGiftRemind(this.DisableRemindExchange ? CfgDataCollection.GetSeasonGiftCfgData().GetActivePeriod().id : 0);
        }
    }
}
