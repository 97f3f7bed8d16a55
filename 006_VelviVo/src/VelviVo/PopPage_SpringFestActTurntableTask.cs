/*
 * Shows the spring festival turntable task list and a countdown to the daily reset that updates
 * once per second. OnCreate caches the activity config. OnBringIn fills the list, starts the
 * per-second timer and subscribes Refresh to "UserProfileUpdate". OnDismiss cancels both, so the
 * two have to stay paired. Refresh sorts the config tasks with TaskCompare once and afterwards
 * only re-binds the rows in that order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UIBinding;
using Dravinix;

namespace VelviVo
{
    public class PopPage_SpringFestActTurntableTask : AbstractPage
    {
        /// <summary>
        /// 需要显示的任务
        /// </summary>
        private List<SpringFestActTurntableTaskItemData> _tasks;

        /// <summary>
        /// 春节活动配置表
        /// </summary>
        private SpringFestActCfgData _cfgData;

        #region UI Bindings
        private readonly UIBinding.Property<string> _privateTitleProperty = new UIBinding.Property<string>();
        public string Title
        {
            get { return _privateTitleProperty.GetValue(); }
            set { _privateTitleProperty.SetValue(value); }
        }
        private readonly UIBinding.Property<string> _privateTimeProperty = new UIBinding.Property<string>();
        public string Time
        {
            get { return _privateTimeProperty.GetValue(); }
            set { _privateTimeProperty.SetValue(value); }
        }
        private readonly UIBinding.Collection<SpringFestActTurntableTaskItem> _privateTaskList = new UIBinding.Collection<SpringFestActTurntableTaskItem>();
        public UIBinding.Collection<SpringFestActTurntableTaskItem> TaskList
        {
            get { return _privateTaskList; }
        }
        #endregion

        public override void OnCreate()
        {
            _cfgData = CfgDataCollection.GetSpringFestActCfgData();
        }

        public override void OnBringIn()
        {
            Title = LocalizeUtils.ToTitleUpper(LanguageManager.GetValue("DailyTaskTitle"));
            Refresh();
            InvokeRepeating(nameof(RefreshPerSec), 0, 1.0f);
            Messenger.AddListener("UserProfileUpdate", Refresh);
        }

        public override void OnDismiss(bool destroyed)
        {
            base.OnDismiss(destroyed);
            CancelInvoke();
            Messenger.RemoveListener("UserProfileUpdate", Refresh);
        }

        private void Refresh()
        {
            // Nothing is rebound once the config reports the activity inactive. RefreshPerSec
            // hides the page in that case.
            if (!_cfgData.IsActive())
            {
                return;
            }
            // Before IsFinishedBringIn is set, the list is copied from config and sorted. After
            // that, profile updates only push fresh state into the rows already in place, so rows
            // don't move while the page stays open.
            if (!IsFinishedBringIn)
            {
                var list = _cfgData.TurntableTasks;
                _tasks = list.ToList();
                _tasks.Sort(TaskCompare);
                for (int i = 0; i < _tasks.Count; i++)
                {
                    var taskData = _tasks[i];
                    UIBindingHelper.GetItem<SpringFestActTurntableTaskItem>(i, TaskList)
                        .SetData(taskData);
                }
            }
            else
            {
                for (int i = 0; i < _tasks.Count; i++)
                {
                    var taskData = _tasks[i];
                    UIBindingHelper.GetItem<SpringFestActTurntableTaskItem>(i, TaskList)
                        .SetData(taskData);
                }
            }
        }

        /// <summary>
        /// The countdown is the number of seconds to the next day, taken from the trusted client
        /// clock. For example, 3600 is passed to TimeFormatter and appended after the "TaskReset"
        /// label. If the activity has ended, the page is hidden and an ActivityEnds tip is shown.
        /// </summary>
        private void RefreshPerSec()
        {
            // 实时倒计时
            var now = MonoSingleton<TimeManager>.Inst.ClientTrustyNowTime;
            var secondsToNextDay = TimeUtil.CalcSecondsToNextDay(now);
            if (!CfgDataCollection.GetSpringFestActCfgData().IsActive())
            {
                Hide(true);
                MonoSingletonAC<TipsMgr>.Inst.Create("ActivityEnds");
            }
            Time = LanguageManager.GetAddColonValue("TaskReset", AppendPos.Suffix) +
                   TimeFormatter.FormatTime(secondsToNextDay);
        }

        /// <summary>
        /// Completed tasks sort first, received tasks last and any other state in between, with
        /// ties broken by Index. For example, A (Index 2, Received), B (Index 5, Completed) and C
        /// (Index 1, other) sort as B, C, A.
        /// </summary>
        private int TaskCompare(SpringFestActTurntableTaskItemData a, SpringFestActTurntableTaskItemData b)
        {
            var aState = ProfileMgr.SpringFestActProfile.GetTurntableTaskState(a);
            var bState = ProfileMgr.SpringFestActProfile.GetTurntableTaskState(b);
            if (aState != bState)
            {
                if (aState == RewardTaskState.Received) return 1;
                if (bState == RewardTaskState.Received) return -1;
                if (aState == RewardTaskState.Completed) return -1;
                if (bState == RewardTaskState.Completed) return 1;
            }

            return a.Index - b.Index;
        }
    }
}
