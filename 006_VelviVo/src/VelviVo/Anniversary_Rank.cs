/*
 * A ranking event page split into tabs, each with its own activity config, score, rank reward list
 * and task list. TopTabIndex switches between the rank list (0) and the task list (1). OnBringIn
 * picks the active tab on first show, subscribes Refresh to "UserProfileUpdate" and starts
 * RefreshTime once per second; OnDismiss undoes both. OnTapTab sets every tab-dependent bound
 * field and stores _actInfo, which RefreshTime, OnTapGift and OnTapEgg read. It then awaits the
 * player's rank before calling Refresh. Refresh copies medal, score and free-gift state for the
 * current tab and rebuilds only the selected list.
 */
using DG.Tweening;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Dravinix;
using static VelviVo.PopPage_AnniversaryRank;

namespace VelviVo
{
    public partial class Anniversary_Rank : AbstractPage
    {
        //主Tab
        [BindProperty(typeof(UI_Int))] public int TabIndex { get; set; }
        [BindProperty(typeof(UI_Int))] public int TopTabIndex { get; set; }
        [BindProperty(typeof(UI_String))] public string LevelIcon { get; set; }
        [BindProperty(typeof(UI_String))] public string IconTitle { get; set; }
        [BindProperty(typeof(UI_String))] public string Time { get; set; }       
        [BindProperty(typeof(UI_String))] public string MyRank { get; set; }
        [BindProperty(typeof(UI_Int))] public int Score { get; set; }

        
        [BindProperty(typeof(UI_Int))] public int Medal { get; set; }
        [BindProperty(typeof(UI_String))] public string RemainTime { get; set; }
        [BindProperty(typeof(UI_Bool))] public bool IsOpen { get; set; }
        [BindProperty(typeof(UI_Bool))] public bool HasFreeGift { get; set; }
        [BindProperty(typeof(UI_String))] public string TaskMarkKey { get; set; }
        [BindProperty(typeof(UI_String))] public string LevelParticle { get; set; }

        /// <summary>
        /// Items are reused by index through GetItem, and entries left over from a longer previous
        /// list are removed with RemoveMoreoutItem.
        /// </summary>
        public UIBinding.Collection<AnniversaryRankDescItem> RankList { get; } = new UIBinding.Collection<AnniversaryRankDescItem>();
        public UIBinding.Collection<AnniversaryRankTaskItem> TaskList { get; } = new UIBinding.Collection<AnniversaryRankTaskItem>();
        /// <summary>
        /// Indexed by TabIndex in OnTapTab; "_EN" is appended to the chosen name when the language
        /// is not Chinese.
        /// </summary>
        private readonly string[] _iconTitles = { "8th_Challenge_Title_CS", "8th_Challenge_Title_B", "8th_Challenge_Title_A", "8th_Challenge_Title_CS" };

        public DOTweenAnimation planeAnimation;
        public ScrollRect[] scrollRects;
        /// <summary>
        /// Stays null until the first OnTapTab, and RefreshTime does nothing while it is null.
        /// OnTapGift and OnTapEgg read it without a null check.
        /// </summary>
        private AnniversaryRankActConfig _actInfo;
        private string _timeDesc;

        public override void OnCreate()
        {
            // Runs before any tab is chosen, so it uses the default TabIndex of 0.
            Refresh();
        }

        public override void OnBringIn()
        {
            Messenger.AddListener("UserProfileUpdate", Refresh);

            // When the page is returning, the previously chosen tab and its data are kept.
            if (!IsReturning)
            {
                var activeIndex = CfgDataCollection.GetAnniversaryRankCfgData().GetActiveActIndex();
                // A negative index means no activity is currently active, so the first tab is
                // shown.
                if (activeIndex < 0)
                {
                    activeIndex = 0;
                }

                OnTapTab(activeIndex);
            }

            // The first call runs at once, and later calls follow every second until OnDismiss
            // cancels them.
            InvokeRepeating(nameof(RefreshTime), 0, 1);
        }

        public override void OnDismiss(bool destroyed)
        {
            base.OnDismiss(destroyed);
            CancelInvoke(nameof(RefreshTime));
            Messenger.RemoveListener("UserProfileUpdate", Refresh);
        }

        private void RefreshTaskList()
        {
            var list = CfgDataCollection.GetAnniversaryRankCfgData().GetTaskList(TabIndex);
            // Progress is clamped to the task target. For example, progress 7 against Amount 5
            // becomes 5, which gives ProgressNum 1 and "5/5".
            for (int i = 0; i < list.Count; i++)
            {
                var config = list[i];
                var taskItem = TaskList.GetItem(i);
                taskItem.Amount = config.RewardItem.amount;

                //进度
                var progress = ProfileMgr.AnniversaryRankProfile.GetTaskAmount(TabIndex, i);
                progress = Mathf.Min(progress, config.Amount);
                taskItem.ProgressNum = 1f * progress / config.Amount;
                taskItem.ProgressStr = $"{progress}/{config.Amount}";
                taskItem.Des = LocalizeUtils.GetTaskDesc(config.Id, config.Amount, "#3E5289");
                taskItem.TabIndex = TabIndex;
                taskItem.Config = config;
                taskItem.TaskState = ProfileMgr.AnniversaryRankProfile.GetTaskState(TabIndex, i);
                taskItem.IconScore = "8th_Icon_integral";
            }
            // Drops items beyond this tab's task count that remain from a tab with more tasks.
            PageHepler.RemoveMoreoutItem(list.Count, TaskList);
        }

        private void RefreshRankList()
        {
            var rewards = CfgDataCollection.GetAnniversaryRankCfgData().RankRewards;
            var i = 0;
            var rankLeft = 0;
            var scoreList = ProfileMgr.AnniversaryRankProfile.GetScoreList(TabIndex);
            // Each key is the upper rank of a bracket, and the previous key plus one is its lower
            // rank. For keys 1, 2, 3 and 10, the first three get an empty range and the fourth
            // shows "4-10".
            foreach (var (rankRight, rewardList) in rewards)
            {
                // The score threshold is taken from the same index; it falls back to 0 when the
                // list is null or shorter than the rewards.
                var needScore = scoreList == null || i >= scoreList.Count ? 0 : scoreList[i];
                var rankItem = RankList.GetItem(i);
                // Only the first reward's amount is shown; SetRewards receives the full list.
                rankItem.Amount = rewardList[0].amount;
                rankItem.Rank = rankRight;
                rankItem.RankDesc = LanguageManager.GetValue("RankNumber", rankRight);
                rankItem.RankRange = rankRight > 3 ? $"{rankLeft + 1}-{rankRight}" : string.Empty;
                rankItem.Score = needScore;
                rankItem.IconScore = "Icon_Kill";
                rankItem.SetRewards(rewardList);
                rankLeft = rankRight;
                i++;
            }
            PageHepler.RemoveMoreoutItem(i, RankList);
        }

        private void Refresh()
        {
            Medal = ProfileMgr.AnniversaryRankProfile.Medal;
            // ScoreArr is indexed directly by TabIndex, so it needs an entry for every tab.
            Score = ProfileMgr.AnniversaryRankProfile.ScoreArr[TabIndex];
            HasFreeGift = ProfileMgr.AnniversaryRankProfile.HasFreeGift(TabIndex);

            // Any value other than 1 shows the rank list, matching OnTapTopTab.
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
            var now = TimeManager.Inst.ServerNowTime;
            if (_actInfo != null)
            {
                // IsOpen stays true after the end time; the countdown then switches to the
                // "EventEnd" text.
                IsOpen = now >= _actInfo.StartTime;
                if (IsOpen)
                {
                    var leftSec = (_actInfo.EndTime - now).TotalSeconds;
                    RemainTime = leftSec > 0
                        ? TimeFormatter.FormatTime(leftSec, TimeFormatter.TimeUnitType.Day)
                        : LanguageManager.GetValue("EventEnd");
                }
                else
                {
                    // Before the start time, the countdown shows the time left until the event
                    // opens.
                    var leftSec = (_actInfo.StartTime - now).TotalSeconds;
                    RemainTime = TimeFormatter.FormatTime(leftSec, TimeFormatter.TimeUnitType.Day);
                }
            }
        }

        public void OnTapExchange()
        {
            // Checked against the config's exchange end time, not the current tab's activity, so
            // it does not depend on _actInfo.
            if (TimeManager.Inst.ServerNowTime >= CfgDataCollection.GetAnniversaryRankCfgData().ExchangeEndTime)
            {
                MonoSingletonAC<TipsMgr>.Inst.Create("ActivityEnds");
                return;
            }
            PageMgr.ShowPopPage(nameof(PopPage_AnniversaryRankExchange));
        }

        public async void OnTapTab(params object[] @params)
        {
            // Restarts the plane animation and scrolls every list back to the top before switching
            // data.
            planeAnimation.DORestart();
            scrollRects.ForEach(scoreRect =>
            {
                scoreRect.verticalNormalizedPosition = 1;
            });

            // The first parameter must be a boxed int; any other type makes the cast throw.
            TabIndex = (int)@params[0];
            TaskMarkKey = "176:" + TabIndex;
            // Changing tabs always goes back to the rank-list view.
            TopTabIndex = 0;
            IconTitle = _iconTitles[TabIndex] + (LanguageManager.IsChinese() ? string.Empty : "_EN");
            // The tab index is cast to PlaneCategory, and the enum name forms the icon and
            // particle names, such as "Sp_" plus the name.
            var planeType = (PlaneCategory)TabIndex;
            LevelIcon = $"Sp_{planeType}";
            LevelParticle = $"UIEfx_light{planeType}";
            _actInfo = CfgDataCollection.GetAnniversaryRankCfgData().ActList[TabIndex];
            Time = ActivityInfo.GetTime(_actInfo.StartTime, _actInfo.EndTime, false);
            // Updates the time labels for the new tab right away instead of waiting up to a second
            // for the repeating call.
            RefreshTime();
            var rank = await ProfileMgr.AnniversaryRankProfile.GetRankInfoAsync(TabIndex);
            // A rank of -1 means the player is not listed.
            MyRank = rank == -1 ? LanguageManager.GetValue("NotListed") : LanguageManager.GetValue("RankNumber", rank);
            Refresh();
        }

        public void OnTapTopTab(params object[] @params)
        {
            // Unlike Refresh, this rebuilds only the chosen list and does not update Medal, Score
            // or HasFreeGift.
            TopTabIndex = (int)@params[0];
            if (TopTabIndex == 1)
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
            var now = TimeManager.Inst.ServerNowTime;
            // Taps before the start time or after the end time show different tips; taps exactly
            // at either boundary open the page.
            if (_actInfo.StartTime > now)
            {
                MonoSingletonAC<TipsMgr>.Inst.Create("PackageNotAvailableTip");
                return;
            }
            if (now > _actInfo.EndTime)
            {
                MonoSingletonAC<TipsMgr>.Inst.Create("PackageNotAvailableTip2");
                return;
            }
            PageMgr.ShowPopPage("PopPage_AnniversaryRankGift", PageParam.Hash("TabIndex", TabIndex));
        }

        public void OnTapEgg()
        {
            var now = TimeManager.Inst.ServerNowTime;
            if (_actInfo.StartTime > now)
            {
                MonoSingletonAC<TipsMgr>.Inst.Create("PackageNotAvailableTip");
                return;
            }
            if (now > _actInfo.EndTime)
            {
                MonoSingletonAC<TipsMgr>.Inst.Create("PackageNotAvailableTip2");
                return;
            }
            PageMgr.ShowPopPage("PopPage_AnniversaryRankEgg", PageParam.Hash("TabIndex", TabIndex));
        }

        public async void OnTapRank()
        {
            // RequestData comes from the static import of PopPage_AnniversaryRank; the rank page
            // opens only when it returns true.
            var success = await RequestData(TabIndex, ActivityType.Anniversary8);
            if (success)
            {
                PageMgr.ShowPopPage("PopPage_AnniversaryRank", PageParam.Hash("TabIndex", TabIndex));
            }
        }

        public void OnTapInfo()
        {
            var config = CfgDataCollection.GetAnniversaryRankCfgData();
            // ActList entries 0 to 3 are read directly, so at least four activities must be
            // configured. Each period is formatted "yyyy-M-d~yyyy-M-d", and the exchange period is
            // passed last.
            var activityTime = config.ActList;
            // The region picks which mission-time text key formats these dates.
            var isChina = GameConfigExtensions.IsChinaRegion();
            PageHepler.ShowInfoPageWithTitle(LanguageManager.GetValue("9AnniversaryChallengeTitle"),
                LanguageManager.GetValue("ActivityTime"),
                LanguageManager.GetValue(isChina ? "MissionTime" : "MissionTime_Global",
                    activityTime[0].StartTime.ToString("yyyy-M-d") + "~" +
                    activityTime[0].EndTime.ToString("yyyy-M-d"),
                    activityTime[1].StartTime.ToString("yyyy-M-d") + "~" +
                    activityTime[1].EndTime.ToString("yyyy-M-d"),
                    activityTime[2].StartTime.ToString("yyyy-M-d") + "~" +
                    activityTime[2].EndTime.ToString("yyyy-M-d"),
                    activityTime[3].StartTime.ToString("yyyy-M-d") + "~" +
                    activityTime[3].EndTime.ToString("yyyy-M-d"),
                    config.ExchangeStartTime.ToString("yyyy-M-d") + "~" +
                    config.ExchangeEndTime.ToString("yyyy-M-d")),
                LanguageManager.GetValue("LeaderboardEventIntro"),
                LanguageManager.GetValue("LeaderboardEventIntroDes"),
                LanguageManager.GetValue("RewardsIntroTitle"),
                LanguageManager.GetValue("LeaderboardEventRewardsIntroMsg"),
                LanguageManager.GetValue("PackageBonusIntroTitle"),
                LanguageManager.GetValue("PackageBonusIntroMsg"),
                LanguageManager.GetValue("ScoreIntroTitle"),
                LanguageManager.GetValue("ScoreIntroMsg")
            );
        }
    }
}
