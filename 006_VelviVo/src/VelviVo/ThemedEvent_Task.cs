/*
 * Drives the themed event's rank and task tab: a top tab picks either the rank reward list or the
 * task list, and both are rebuilt from the active period config and the event profile. OnBringIn
 * captures the active period into Config and starts a once-per-second countdown. Only on a fresh
 * entry does it reset scrolling, select the rank tab, fetch the player's rank asynchronously and
 * then refresh; a return keeps the previous view. A UserProfileUpdate listener reruns Refresh, and
 * the gift, egg, exchange and rank buttons refuse with a tip once the event is inactive.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using FancyScrollView;
using Newtonsoft.Json;
using RootMotion.FinalIK;
using TMPro;
using UIBinding;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Profiling;
using FancyScrollView.Example04;

namespace VelviVo
{
    // Logic class for Page ThemedEvent_Task of Type AbstractPage.
    public class ThemedEvent_Task : AbstractPage
    {
        // Fields for properties
        private readonly Property<int> _privateTopTabIndexProperty = new Property<int>();
        private readonly Property<string> _privateTimeProperty = new Property<string>();
        private readonly Property<string> _privateMyRankProperty = new Property<string>();
        private readonly IntProperty _privateScoreProperty = new IntProperty();
        private readonly Property<int> _privateMedalProperty = new Property<int>();
        private readonly Property<string> _privateRemainTimeProperty = new Property<string>();
        private readonly Property<string> _privateDailyRefreshTimeProperty = new Property<string>();
        private readonly BoolProperty _privateIsOpenProperty = new BoolProperty();
        private readonly BoolProperty _privateHasFreeGiftProperty = new BoolProperty();
        private readonly BoolProperty _privateHasEggProperty = new BoolProperty();
        private readonly Property<string> _privateTaskMarkKeyProperty = new Property<string>();
        private readonly Property<string> _privateBoxNameProperty = new Property<string>();
        
        // Properties
        public int TopTabIndex
        {
            get { return _privateTopTabIndexProperty.GetValue(); }
            set { _privateTopTabIndexProperty.SetValue(value); }
        }
        
        public string Time
        {
            get { return _privateTimeProperty.GetValue(); }
            set { _privateTimeProperty.SetValue(value); }
        }
        
        public string MyRank
        {
            get { return _privateMyRankProperty.GetValue(); }
            set { _privateMyRankProperty.SetValue(value); }
        }
        
        public int Score
        {
            get { return _privateScoreProperty.GetValue(); }
            set { _privateScoreProperty.SetValue(value); }
        }
        
        public int Medal
        {
            get { return _privateMedalProperty.GetValue(); }
            set { _privateMedalProperty.SetValue(value); }
        }
        
        public string RemainTime
        {
            get { return _privateRemainTimeProperty.GetValue(); }
            set { _privateRemainTimeProperty.SetValue(value); }
        }
        
        public string DailyRefreshTime
        {
            get { return _privateDailyRefreshTimeProperty.GetValue(); }
            set { _privateDailyRefreshTimeProperty.SetValue(value); }
        }
        
        public bool IsOpen
        {
            get { return _privateIsOpenProperty.GetValue(); }
            set { _privateIsOpenProperty.SetValue(value); }
        }
        
        public bool HasFreeGift
        {
            get { return _privateHasFreeGiftProperty.GetValue(); }
            set { _privateHasFreeGiftProperty.SetValue(value); }
        }
        
        public bool HasEgg
        {
            get { return _privateHasEggProperty.GetValue(); }
            set { _privateHasEggProperty.SetValue(value); }
        }
        
        public string TaskMarkKey
        {
            get { return _privateTaskMarkKeyProperty.GetValue(); }
            set { _privateTaskMarkKeyProperty.SetValue(value); }
        }
        
        public string BoxName
        {
            get { return _privateBoxNameProperty.GetValue(); }
            set { _privateBoxNameProperty.SetValue(value); }
        }
        
        public UIBinding.Collection<ThemedEventRankDescItem> RankList { get; } = new UIBinding.Collection<ThemedEventRankDescItem>();
        
        public UIBinding.Collection<ThemedEventTaskItem> TaskList { get; } = new UIBinding.Collection<ThemedEventTaskItem>();
        
        // Fields
        private UnityEngine.UI.ScrollRect[] _scrollRects;
        private float  _lastRefreshTime;
        /// <summary>
        /// Active period captured in OnBringIn. The list builders and the countdown all read from
        /// it, so it must be set before Refresh or RefreshTime run.
        /// </summary>
        private Dravinix.ThemedEventPeriod Config { get; set; }
        
        public override void OnCreate()
        {
            // Collected once, so every ScrollRect under the page is reset or moved together.
            _scrollRects = GetComponentsInChildren<UnityEngine.UI.ScrollRect>();
        }
            
        public override async void OnBringIn()
        {
            Messenger.AddListener("UserProfileUpdate", Refresh);
            // Reread on every entry, including returns, before the timer starts.
            Config = global::Dravinix.CfgDataCollection.GetThemedEventCfgData().GetActivePeriod();
            BoxName = LanguageManager.GetValue("NewVersionGift");
            // RefreshTime is invoked by name every second, starting now, until OnDismiss cancels
            // it.
            InvokeRepeating("RefreshTime", 0, 1);
            if (!IsReturning)
            {
                _scrollRects.ForEach(scrollRect =>
                {
                    // A vertical normalized position of 1 is the top of the scroll.
                    scrollRect.verticalNormalizedPosition = 1;
                });
                TaskMarkKey = "176";
                TopTabIndex = 0; //0:积分排行榜 1:任务
                var isChn = LanguageManager.IsChinese();
                Time = Dravinix.ActivityInfo.GetTime(Config.startTime, Config.endTime, true);
                // Also called directly so the countdown is filled before the awaited rank request.
                RefreshTime();
                // The await lets the page keep running, and MyRank and the lists are filled only
                // after the rank info returns. A rank of -1 shows the unlisted text.
                var rank = await Dravinix.ProfileMgr.ThemedEventProfile.GetRankInfoAsync();
                MyRank = rank == -1 ? LanguageManager.GetValue("NotListed") : LanguageManager.GetValue("RankNumber", rank);
                Refresh();
            }
        }

        public override void OnDismiss(bool destroyed)
        {
            base.OnDismiss(destroyed);
            // Only the RefreshTime invoke is cancelled, and the listener added in OnBringIn is
            // removed to keep the pair balanced.
            CancelInvoke("RefreshTime");
            Messenger.RemoveListener("UserProfileUpdate", Refresh);
        }
        
        private void RefreshTaskList()
        {
            // Profile list of task ids. Each id is a key into Config.Tasks, while the list
            // position i is what the profile uses for progress and state.
            var taskList = Dravinix.ProfileMgr.ThemedEventProfile.TaskList;
            // With no tasks the method returns before trimming, leaving earlier rows and the
            // scroll position as they were.
            if (taskList.Count == 0)
                return;
            
            // Ends as the index of the last Acceptable task, or 0 if there is none, and the scroll
            // views move to it.
            int directIndex = 0;
            //添加任务显示
            for(int i = 0;i < taskList.Count; i++)
            {
                var taskId = taskList[i];
                var taskData = Config.Tasks[taskId];
                var item = TaskList.GetOrAddItem(i);
                item.Amount = taskData.RewardItem.amount;

                var taskCurAmount = Dravinix.ProfileMgr.ThemedEventProfile.GetTaskAmount(i, taskData.Amount, taskData.Id);
                // Clamped so progress never exceeds the target. For example, 12 of 10 shows
                // "10/10" and a full bar.
                taskCurAmount = Mathf.Min(taskCurAmount, taskData.Amount);

                // The 1.0f makes the division floating point, so 3 of 10 gives 0.3 rather than 0.
                item.ProgressNum = 1.0f * taskCurAmount / taskData.Amount;
                item.ProgressStr = $"{taskCurAmount}/{taskData.Amount}";
                item.Des = Dravinix.LocalizeUtils.GetTaskDesc(taskData.Id, taskData.Amount);
                item.Config = taskData;

                var state = Dravinix.ProfileMgr.ThemedEventProfile.GetTaskState(i, taskData.Amount, taskData.Id);
                item.TaskState = state;
                if (state == Dravinix.RewardTaskState.Acceptable)
                    directIndex = i;

                item.IconScore = Dravinix.UIDataUtils.GetRewardIcon(taskData.RewardItem.resId);
            }
            // Removes rows beyond the current task count that are left from an earlier, longer
            // list.
            PageHepler.RemoveMoreoutItem(taskList.Count, TaskList);
            _scrollRects.ForEach(scrollRect =>
            {
                // Scrolls every view toward the chosen task row.
                scrollRect.Move2TargetPosition(directIndex, 0.5f);
            });
        }
	
        private void RefreshRankList()
        {
            var index = 0;
            var rewards = Config.RankRwds;
            // Each entry holds a rank at [0] and a score at [1], matched to the rank rewards by
            // position.
            var curScoreRank = Dravinix.ProfileMgr.ThemedEventProfile.GetScoreList();
            foreach (var reward in rewards)
            {
                var item = UIBindingHelper.GetItem<ThemedEventRankDescItem>(index, RankList);
                item.Amount = reward.Reward.amount;
                //显示排行
                item.Rank = reward.R;
                // Missing or shorter score data shows score 0 and labels the row with the reward's
                // own upper rank R.
                if (curScoreRank == null || index >= curScoreRank.Count)
                {
                    item.Score = 0;
                    item.RankDesc = LanguageManager.GetValue("RankNumber", item.Rank);
                }
                else
                {
                    item.Score = curScoreRank[index][1];
                    item.RankDesc = LanguageManager.GetValue("RankNumber", curScoreRank[index][0]);
                }

                // Ranks above 3 show their L-R span, for example L 4 and R 10 give "4-10". Ranks 1
                // to 3 show no range.
                item.RankRange = item.Rank > 3 ? $"{reward.L}-{reward.R}" : string.Empty;
                
                item.IconScore = "Icon_AceofAce_A";
                item.SetRewards(new List<Dravinix.RewardContentItem>(){reward.Reward });
                index++;
            }
            // Trims rows beyond the number of rank rewards.
            PageHepler.RemoveMoreoutItem(index, RankList);
        }
    
        private void Refresh()
        {
            Medal = Dravinix.ProfileMgr.MiscResProfile.GetResAmount(Config.MedalResId);
            Score = Dravinix.ProfileMgr.ThemedEventProfile.Score;
            HasFreeGift = Dravinix.ProfileMgr.ThemedEventProfile.HasFreeGift();
            // The egg flag stays true while the buy count is below the period's limit, for example
            // 2 bought with a limit of 3.
            HasEgg = Dravinix.ProfileMgr.ThemedEventProfile.EggBuyCnt < Config.EggLimit;
            // Only the visible tab is rebuilt. The other one is rebuilt when its tab is selected.
            if (TopTabIndex == 1)
                RefreshTaskList();
            else
                RefreshRankList();
        }

        private void RefreshTime()
        {
            var now = Dravinix.TimeManager.Inst.ServerNowTime;
            // Without a period, the open flag and remaining time keep their old values, while the
            // daily countdown below still updates.
            if (Config != null)
            {
                // Before the start, RemainTime counts down to the start. Once open, it counts down
                // to the end and switches to the end text at zero or below.
                IsOpen = now >= Config.startTime;
                if (IsOpen)
                {
                    var remainSeconds = (Config.endTime - now).TotalSeconds;
                    RemainTime = remainSeconds <= 0 ? LanguageManager.GetValue("EventEnd") : Dravinix.TimeFormatter.FormatTime(remainSeconds);
                }
                else
                {
                    var remainSeconds = (Config.startTime - now).TotalSeconds;
                    RemainTime = Dravinix.TimeFormatter.FormatTime(remainSeconds);
                }
            }
            
            // Skipped until DailyRefreshTime has been filled once, so the page's first tick only
            // sets the daily countdown. Later ticks let the profile roll over to a new day.
            if (!string.IsNullOrEmpty(DailyRefreshTime))
                Dravinix.ProfileMgr.ThemedEventProfile.TryRefreshNewDay();
            DailyRefreshTime = Dravinix.TimeFormatter.FormatTime(Dravinix.TimeUtil.CalcSecondsToNextDay(Dravinix.TimeManager.Inst.ServerNowTime));
        }
        
        public void OnTapExchange()
        {
            // Checked at tap time because the page can stay open past the event's end.
            if(!Dravinix.CfgDataCollection.GetThemedEventCfgData().IsActive())
            {
                TipsMgr.Inst.Create("ActivityEnds");
                return;
            }
            // The pop page receives the activity type so it serves this event.
            PageMgr.ShowPopPage("PopPage_AnniversaryRankExchange", PageParam.Hash("activityType", Dravinix.ActivityType.ThemedEvent));
        }

        public void OnTapTopTab(params object[] @params)
        {
            _scrollRects.ForEach(scrollRect =>
			{
                scrollRect.verticalNormalizedPosition = 1;
            });
            // The tab index arrives boxed in the first argument. The scrolls are reset before the
            // rebuild.
            TopTabIndex = (int)@params[0];
            if (TopTabIndex == 1)
                RefreshTaskList();
            else
                RefreshRankList();
        }

        public void OnTapGift()
        {
            if(!Dravinix.CfgDataCollection.GetThemedEventCfgData().IsActive())
            {
                TipsMgr.Inst.Create("ActivityEnds");
                return;
            }
            PageMgr.ShowPopPage("PopPage_AnniversaryRankGift", PageParam.Hash("activityType", Dravinix.ActivityType.ThemedEvent));
        }

        public void OnTapEgg()
        {
            if(!Dravinix.CfgDataCollection.GetThemedEventCfgData().IsActive())
            {
                TipsMgr.Inst.Create("ActivityEnds");
                return;
            }
            PageMgr.ShowPopPage("PopPage_AnniversaryRankEgg", PageParam.Hash("activityType", Dravinix.ActivityType.ThemedEvent));
        }

        public async void OnTapRank()
        {
            if(!Dravinix.CfgDataCollection.GetThemedEventCfgData().IsActive())
            {
                TipsMgr.Inst.Create("ActivityEnds");
                return;
            }
            // The rank pop page opens only after its data request reports success, and on failure
            // nothing is shown here.
            var success = await PopPage_AnniversaryRank.RequestData(0, Dravinix.ActivityType.ThemedEvent);
            if (success)
                PageMgr.ShowPopPage("PopPage_AnniversaryRank", PageParam.Hash("activityType", Dravinix.ActivityType.ThemedEvent));
        }
	
        public void OnTapScore()
        {
            var period = Dravinix.CfgDataCollection.GetThemedEventCfgData().GetActivePeriod();
            // Shows the medal resource as a reward bubble, built from its id with ":1" appended.
            Dravinix.MonoSingletonAC<Dravinix.ActivityManager>.Inst.ShowOARewardBubble(new Dravinix.RewardContentItem(period.MedalResId + ":1"));
        }
    }
}
