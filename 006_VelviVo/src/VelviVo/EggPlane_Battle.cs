/*
 * Drives a battle page for an activity. On bring-in it loads the active config, starts a
 * once-a-second timer and subscribes to "UserProfileUpdate"; unless the page is returning it also
 * resets the view, sets icon and text properties, awaits the player's rank and fills the lists.
 * Each public property wraps a UI binding property, so setting it updates the bound view. Refresh
 * reads coin, score, gift and box state from the profile, then rebuilds only the list for the
 * current tab: index 1 is the task list and any other index is the rank list. OnDismiss removes
 * both the timer and the listener.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Dravinix;

namespace VelviVo
{
    public class EggPlane_Battle : AbstractPage
    {
        #region 绑定Property
        public int TopTabIndex { get => _privateTopTabIndexProperty.GetValue(); set => _privateTopTabIndexProperty.SetValue(value, false); }
        public string IconTitle { get => _privateIconTitleProperty.GetValue(); set => _privateIconTitleProperty.SetValue(value, false); }
        public string IconPlane { get => _privateIconPlaneProperty.GetValue(); set => _privateIconPlaneProperty.SetValue(value, false); }
        public string IconCoin { get => _privateIconCoinProperty.GetValue(); set => _privateIconCoinProperty.SetValue(value, false); }
        public string IconChest1 { get => _privateIconChest1Property.GetValue(); set => _privateIconChest1Property.SetValue(value, false); }
        public string IconChest2 { get => _privateIconChest2Property.GetValue(); set => _privateIconChest2Property.SetValue(value, false); }
        public string Time { get => _privateTimeProperty.GetValue(); set => _privateTimeProperty.SetValue(value, false); }
        public string MyRank { get => _privateMyRankProperty.GetValue(); set => _privateMyRankProperty.SetValue(value, false); }
        public int Score { get => _privateScoreProperty.GetValue(); set => _privateScoreProperty.SetValue(value, false); }
        public int Medal { get => _privateMedalProperty.GetValue(); set => _privateMedalProperty.SetValue(value, false); }
        public string RemainTime { get => _privateRemainTimeProperty.GetValue(); set => _privateRemainTimeProperty.SetValue(value, false); }
        public string DailyRefreshTime { get => _privateDailyRefreshTimeProperty.GetValue(); set => _privateDailyRefreshTimeProperty.SetValue(value, false); }
        public bool IsOpen { get => _privateIsOpenProperty.GetValue(); set => _privateIsOpenProperty.SetValue(value, false); }
        public bool HasFreeGift { get => _privateHasFreeGiftProperty.GetValue(); set => _privateHasFreeGiftProperty.SetValue(value, false); }
        public bool HasEgg { get => _privateHasEggProperty.GetValue(); set => _privateHasEggProperty.SetValue(value, false); }
        public string TaskMarkKey { get => _privateTaskMarkKeyProperty.GetValue(); set => _privateTaskMarkKeyProperty.SetValue(value, false); }
        public string BoxName { get => _privateBoxNameProperty.GetValue(); set => _privateBoxNameProperty.SetValue(value, false); }

        public DOTweenAnimation planeAnimation;

        #endregion

        #region Binding变量
        private readonly UIBinding.Property<int> _privateTopTabIndexProperty = new UIBinding.Property<int>();
        private readonly UIBinding.Property<string> _privateIconTitleProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Property<string> _privateIconPlaneProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Property<string> _privateIconCoinProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Property<string> _privateIconChest1Property = new UIBinding.Property<string>();
        private readonly UIBinding.Property<string> _privateIconChest2Property = new UIBinding.Property<string>();
        private readonly UIBinding.Property<string> _privateTimeProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Property<string> _privateMyRankProperty = new UIBinding.Property<string>();
        private readonly UIBinding.IntProperty _privateScoreProperty = new UIBinding.IntProperty();
        private readonly UIBinding.Property<int> _privateMedalProperty = new UIBinding.Property<int>();
        private readonly UIBinding.Property<string> _privateRemainTimeProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Property<string> _privateDailyRefreshTimeProperty = new UIBinding.Property<string>();
        private readonly UIBinding.BoolProperty _privateIsOpenProperty = new UIBinding.BoolProperty();
        private readonly UIBinding.BoolProperty _privateHasFreeGiftProperty = new UIBinding.BoolProperty();
        private readonly UIBinding.BoolProperty _privateHasEggProperty = new UIBinding.BoolProperty();
        private readonly UIBinding.Property<string> _privateTaskMarkKeyProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Property<string> _privateBoxNameProperty = new UIBinding.Property<string>();
        #endregion

        #region 非绑定变量
        private ScrollRect[] _scrollRects;

        public UIBinding.Collection<AnniversaryRankDescItem> RankList { get; } = new ();
        public UIBinding.Collection<EggPlaneTaskItem> TaskList { get; } = new ();
        #endregion

        #region OnCreate //await 之前生命周期调用
        public override void OnCreate()
        {
            // Cached once and reused by every scroll reset and scroll move below; with this
            // overload Unity returns only children that are active at this moment.
            _scrollRects = base.GetComponentsInChildren<ScrollRect>();
        }

        #endregion

        #region OnBringIn //Tween开始
        public override async void OnBringIn()
        {
            // OnDismiss removes the same method, so the page stops refreshing once it is
            // dismissed; the add and the remove must stay paired.
            Messenger.AddListener("UserProfileUpdate", Refresh);
            // Config has to be set before Refresh, RefreshTime and the tap handlers use it.
            Config = CfgDataCollection.GetEggPlaneCfgData().GetActiveConfig();
            BoxName = LanguageManager.GetValue(Config.ImgPrefix + "Gift");
            // The timer starts even when the page is returning, and CancelInvoke in OnDismiss is
            // what stops it.
            InvokeRepeating(nameof(RefreshTime), 0f, 1f);
            // On return the tab, scroll positions, icons and lists keep their earlier state.
            if (!IsReturning)
            {
                planeAnimation.DORestart();
                _scrollRects.ForEach(scoreRect =>
                {
                    scoreRect.verticalNormalizedPosition = 1;
                });
                TaskMarkKey = "176";
                // Tab 0 makes the Refresh call at the end build the rank list.
                TopTabIndex = 0;
                // The suffix goes into the title image name; for example, prefix "P" with a
                // Chinese setting gives "P_Title_CH_03".
                var langStr = LanguageManager.IsChinese() ? "CH" : "EN";
                IconTitle = $"{Config.ImgPrefix}_Title_{langStr}_03";
                IconPlane = $"{Config.ImgPrefix}_Plane";
                IconCoin = UIDataUtils.GetRewardIcon(Config.CoinResId);
                IconChest1 = $"{Config.ImgPrefix}_Battle_Chest_01";
                IconChest2 = $"{Config.ImgPrefix}_Battle_Chest_02";
                Time = ActivityInfo.GetTime(Config.StartTime, Config.EndTime);
                // Called directly so RemainTime and DailyRefreshTime are filled now, before the
                // scheduled calls run.
                RefreshTime();

                // Because of the await, MyRank and the lists are only set after the rank request
                // finishes; a result of -1 shows the "NotListed" text instead of a rank number.
                var myRankInfo = await ProfileMgr.EggPlaneProfile.GetRankInfoAsync(); 
                MyRank = myRankInfo == -1 ? LanguageManager.GetValue("NotListed") : LanguageManager.GetValue("RankNumber", myRankInfo);
                Refresh();
            }
        }

        #endregion

        #region OnDismiss  //Tween结束
        public override void OnDismiss(bool destroyed)
        {
            // The base handler runs first, then the timer and the listener are removed.
            base.OnDismiss(destroyed);
            CancelInvoke(nameof(RefreshTime));
            Messenger.RemoveListener("UserProfileUpdate", Refresh);
        }

        #endregion
      private EggPlaneConfig Config { get; set; }

        private void RefreshTaskList()
        {
            // Each entry is an index into Config.TaskList, so row i shows
            // Config.TaskList[indexList[i]] and not the i-th configured task.
            List<int> indexList = ProfileMgr.EggPlaneProfile.DailyTaskIndexList;
            var directIndex = 0;
            for (var i = 0; i < indexList.Count; ++i)
            {
                int itemIndex = indexList[i];
                EggPlaneTaskConfig taskConfig = Config.TaskList[itemIndex];
                var item = TaskList.GetOrAddItem(i);
                item.Amount = taskConfig.RewardItem.amount;
                var amount = ProfileMgr.EggPlaneProfile.GetDailyTaskAmount(taskConfig.Id);
                // Progress is capped at the target, so 7 done of 5 shows "5/5" with ProgressNum 1,
                // and 3 of 5 shows "3/5" with 0.6; the 1.0f factor makes the division float, since
                // integer 3/5 would give 0.
                amount = Mathf.Min(amount, taskConfig.Amount);
                item.ProgressNum = 1.0f * amount / taskConfig.Amount;
                item.ProgressStr = $"{amount}/{taskConfig.Amount}";
                item.Des = LocalizeUtils.GetTaskDesc(taskConfig.Id, taskConfig.Amount,
                    "#3E5289");
                item.Config = taskConfig;
                // The state is looked up by row position i, not by the task id used for the
                // amount.
                item.TaskState = ProfileMgr.EggPlaneProfile.GetBattleTaskState(i);
                // After the loop directIndex holds the last row in the Normal state, or 0 if there
                // is none; states Normal, Normal, other give 1.
                if (item.TaskState == RewardTaskState.Normal)
                {
                    directIndex = i;
                }

                item.IconScore = UIDataUtils.GetRewardIcon(taskConfig.RewardItem);
            }

            // Receives the number of rows built here, so the collection can be cut back to that
            // count.
            PageHepler.RemoveMoreoutItem(indexList.Count, TaskList);
            _scrollRects.ForEach(scrollRect =>
            {
                // Every cached scroll rect moves to the chosen row over 0.3 with linear easing.
                scrollRect.Move2TargetPosition(directIndex, 0.3f, default, Ease.Linear);
            });
        }

        private void RefreshRankList()
        {
            // Rows follow the order of Config.RankRewards, and each score is matched to a row by
            // position.
            List<((int,int), RewardContentItem)> rankRewards = Config.RankRewards;
            var index = 0;
            List<int> scoreList = ProfileMgr.EggPlaneProfile.GetScoreList();
            foreach (var tuple in rankRewards)
            {
                (int, int) rankRange = tuple.Item1;
                RewardContentItem rewardContentItem = tuple.Item2;
                // Row scores default to 0 when the profile has no score list or the list has fewer
                // entries than there are reward rows.
                var score = scoreList is null || index >= scoreList.Count
                    ? 0 : scoreList[index];
                var item = UIBinding.UIBindingHelper.GetItem(index, RankList);
                item.Amount = rewardContentItem.amount;
                // A row shows the upper bound of its rank range, and the range text appears only
                // when that bound is above 3; (4,10) gives rank 10 and "4-10", while (1,1) gives
                // rank 1 and an empty range.
                item.Rank = rankRange.Item2;
                item.RankDesc = LanguageManager.GetValue("RankNumber", item.Rank);
                item.RankRange = item.Rank > 3
                    ? $"{rankRange.Item1}-{rankRange.Item2}"
                    : string.Empty;
                item.Score = score;
                item.IconScore = "Icon_AceofAce";
                item.SetRewards(new List<RewardContentItem>() { rewardContentItem });
                index++;
            }

            // index now equals the number of reward rows, and it serves as the target row count.
            PageHepler.RemoveMoreoutItem(index, RankList);
        }

        private void Refresh()
        {
            Medal = ProfileMgr.EggPlaneProfile.Coin;
            Score = ProfileMgr.EggPlaneProfile.Score;
            HasFreeGift = ProfileMgr.EggPlaneProfile.HasFreeGift();
            // HasEgg is true while the opened count is below the limit; with a limit of 3, two
            // opens give true and three give false.
            HasEgg = ProfileMgr.EggPlaneProfile.GetBoxOpenCount() < Config.BoxLimit;
            if (TopTabIndex == 1)
            {
                RefreshTaskList();
            }
            else
            {
                RefreshRankList();
            }
        }

        private void RefreshTime()
        {
            DateTime serverTime = TimeManager.Inst.ServerNowTime;
            // Config can be null if this runs before bring-in has loaded a config, in which case
            // the open state and remaining time are left unchanged.
            if (Config != null)
            {
                IsOpen = serverTime >= Config.StartTime;
                if (IsOpen)
                {
                    double remainSeconds = (Config.EndTime - serverTime).TotalSeconds;
                    // Once the event is open, RemainTime counts down to EndTime and switches to
                    // the "EventEnd" text at zero or below; before the start, it counts down to
                    // StartTime.
                    RemainTime = remainSeconds > 0
                        ? TimeFormatter.FormatTime(remainSeconds, TimeFormatter.TimeUnitType.Minute)
                        : LanguageManager.GetValue("EventEnd");
                }
                else
                {
                    double startSeconds = (Config.StartTime - serverTime).TotalSeconds;
                    RemainTime = TimeFormatter.FormatTime(startSeconds, TimeFormatter.TimeUnitType.Minute);
                }
            }

            // DailyRefreshTime is still empty on the first call, so TryRefreshNewDay is skipped
            // that time and runs on every later tick.
            if (!string.IsNullOrEmpty(DailyRefreshTime))
            {
                ProfileMgr.EggPlaneProfile.TryRefreshNewDay();
            }

            // Reset each tick to the seconds from the current server time to the next day,
            // formatted with minute units.
            DailyRefreshTime = TimeFormatter.FormatTime(TimeUtil.CalcSecondsToNextDay(TimeManager.Inst.ServerNowTime), TimeFormatter.TimeUnitType.Minute);
        }

        #region 点击行为
        public void OnTapExchange()
        {
            PageMgr.ShowPopPage("PopPage_AnniversaryRankExchange", PageParam.Hash("activityType", ActivityType.EggPlane));
        }
        
        public void OnTapTopTab(params object[] @params)
        {
            // Lists are scrolled back to the top before the rebuild; on the task tab,
            // RefreshTaskList then moves them to directIndex.
            _scrollRects.ForEach(scrollRect =>
            {
                scrollRect.verticalNormalizedPosition = 1;
            });
            // The first argument must be a boxed int, or the cast throws before the tab changes.
            TopTabIndex = (int)@params[0];
            if(TopTabIndex == 1)
            {
                RefreshTaskList();
            }
            else
            {
                RefreshRankList();
            }
        }

        public void OnTapGift()
        {
            DateTime time = TimeManager.Inst.ServerNowTime;
            // The window includes both ends, so a tap exactly at StartTime or at EndTime still
            // opens the gift page; before the window and after it each show their own tip.
            if (Config.StartTime > time)
            {
                TipsMgr.Inst.Create("PackageNotAvailableTip");
                return;
            }

            if (time > Config.EndTime)
            {
                TipsMgr.Inst.Create("PackageNotAvailableTip2");
                return;
            }
            PageMgr.ShowPopPage("PopPage_AnniversaryRankGift", PageParam.Hash("activityType", ActivityType.EggPlane));
        }

        public void OnTapEgg()
        {
            DateTime time = TimeManager.Inst.ServerNowTime;
            // This uses the same inclusive window and the same two tips as OnTapGift.
            if (Config.StartTime > time)
            {
                TipsMgr.Inst.Create("PackageNotAvailableTip");
                return;
            }

            if (time > Config.EndTime)
            {
                TipsMgr.Inst.Create("PackageNotAvailableTip2");
                return;
            }
            PageMgr.ShowPopPage("PopPage_AnniversaryRankEgg", PageParam.Hash("activityType", ActivityType.EggPlane));
        }
        
        public async void OnTapRank()
        {
            // The rank pop page is shown only when the data request returns true; otherwise
            // nothing happens.
            if (await PopPage_AnniversaryRank.RequestData(0, ActivityType.EggPlane))
            {
                PageMgr.ShowPopPage("PopPage_AnniversaryRank", PageParam.Hash("activityType", ActivityType.EggPlane));
            }
        }

        public void OnTapScore()
        {
            // This reads the active config again instead of using Config, and builds the reward
            // from CoinResId followed by ":1".
            var itemConfig = CfgDataCollection.GetEggPlaneCfgData().GetActiveConfig();
            ActivityManager.Inst.ShowOARewardBubble(new RewardContentItem(itemConfig.CoinResId + ":1"));
        }
        #endregion
    }
}
