/*
 * Shows a tabbed list of return-activity tasks. The selected tab index picks a task list from
 * configuration, and each row takes its rewards, state and clamped progress from the return
 * profile. Choosing a tab rebuilds the list, trims leftover rows and scrolls to the first
 * unfinished task. Only tab 0 runs a once-per-second countdown to the daily reset, and profile
 * update events rebuild the current tab while the page is shown.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UIBinding;
using System.Collections.Generic;
using Dravinix;

namespace VelviVo
{
    public class ReturnActivity_Task : AbstractPage
    {
        //toggle切换
        public int BtnIndex
        {
            get { return _privateBtnIndexProperty.GetValue(); }
            set { _privateBtnIndexProperty.SetValue(value); }
        }
        /// <summary>
        /// Index of the selected tab; OnTapTopBtn sets it, and DisplayItems reads it to choose the
        /// task list.
        /// </summary>
        private readonly UIBinding.IntProperty _privateBtnIndexProperty = new UIBinding.IntProperty();
        //time
        public string ResetTime
        {
            get { return _privateResetTimeProperty.GetValue(); }
            set { _privateResetTimeProperty.SetValue(value); }
        }
        private readonly UIBinding.Property<string> _privateResetTimeProperty = new UIBinding.Property<string>();
        //滑动框
        public ScrollRect scrollRect;

        //红点相关

        public int MarkKeyDaily
        {
            // Red-dot counts per task type, refreshed by each DisplayItems call whose tab has at
            // least one task.
            get { return _privateMarkKeyDailyProperty.GetValue(); }
            set { _privateMarkKeyDailyProperty.SetValue(value); }
        }
        private readonly UIBinding.IntProperty _privateMarkKeyDailyProperty = new UIBinding.IntProperty();

        public int MarkKeySum
        {
            get { return _privateMarkKeySumProperty.GetValue(); }
            set { _privateMarkKeySumProperty.SetValue(value); }
        }
        private readonly UIBinding.IntProperty _privateMarkKeySumProperty = new UIBinding.IntProperty();

        public int MarkKeyBreakThrough
        {
            get { return _privateMarkKeyBreakThroughProperty.GetValue(); }
            set { _privateMarkKeyBreakThroughProperty.SetValue(value); }
        }
        private readonly UIBinding.IntProperty _privateMarkKeyBreakThroughProperty = new UIBinding.IntProperty();
        //返回活动List
        public UIBinding.Collection<ReturnTaskItem> ItemList
        {
            get { return _privateItemList; }
        }
        private readonly UIBinding.Collection<ReturnTaskItem> _privateItemList = new UIBinding.Collection<ReturnTaskItem>();

        public override void OnCreate()
        {
        }

        /// <summary>
        /// Registers for profile updates first, then opens tab 0, which builds the list and starts
        /// the countdown.
        /// </summary>
        public override void OnBringIn()
        {
            Messenger.AddListener(Messenger.UserProfileUpdate, DisplayItems);
            OnTapTopBtn(new object[] { 0 });
        }

        /// <summary>
        /// Stops the countdown whether or not it is running; Unity's CancelInvoke on a name that is
        /// not invoking does nothing.
        /// </summary>
        public override void OnDismiss(bool destroyed)
        {
            Messenger.RemoveListener(Messenger.UserProfileUpdate, DisplayItems);
            CancelInvoke("RefreshTimePerSec");
        }

        private void RefreshTimePerSec()
        {
            // Seconds until tomorrow, shown in the day-colon style in a fixed colour.
            int leftTime = TimeManager.Inst.SecondsToTomorrow;
            ResetTime = TimeFormatter.FormatTimeByColor(leftTime, TimeFormatter.TimeUnitType.CodedByDayColon, "#E8DA5FFF");
        }

        /// <summary>
        /// Rows are reused by index, so switching tabs overwrites existing rows, and rows beyond
        /// the new tab's task count are removed afterwards.
        /// </summary>
        private void DisplayItems()
        {
            var returnCfgData = CfgDataCollection.GetReturnCfgData();
            List<RewardTaskCfgItem> cfgItems = returnCfgData.GetTaskList(BtnIndex);
            int progress = 0;
            int firstUnfinishedIndex = -1;
            
            for (int i = 0; i < cfgItems.Count; i++)
            {
                ReturnTaskItem item = ItemList.GetItem<ReturnTaskItem>(i);
                var cfg = cfgItems[i];
                MonoSingletonAC<ActivityManager>.Inst.GetActivityRewardModel(cfg.reward, item.RewardList);
                // The profile is queried with BtnIndex + 1 rather than the zero-based tab index,
                // and it returns the task's raw progress through the out parameter.
                item.State = (int)ProfileMgr.ReturnProfile.GetTaskState(BtnIndex + 1, i, out progress);

                // Remembers the first row whose state is UN_FINISH, which becomes the scroll
                // target.
                if (firstUnfinishedIndex == -1 && item.State == (int)ActivityRewardState.UN_FINISH)
                {
                    firstUnfinishedIndex = i;
                }
                
                // Example: progress 7 against a target of 5 is clamped to 5, giving Progress 1 and
                // the text 5/5. Negative progress shows as 0.
                progress = Mathf.Clamp(progress, 0, cfg.targetAmount);
                item.Tip = LanguageManager.GetValue($"R2B_{cfg.targetType}_Des",
                    "<color=#874C11FF>" + cfg.targetAmount + "</color>");
                item.Progress = Mathf.Clamp01((float)progress / (float)cfg.targetAmount);
                item.ProgressStr = progress + "/" + cfg.targetAmount;
                item.btnIdx = BtnIndex;
                item.type = cfg.targetType;

                // These counts do not depend on i, so each pass writes the same values.
                MarkKeyDaily = ProfileMgr.ReturnProfile.GetMarkCntByType(ReturnActivityType.Task, (int)TaskType.Daily);
                MarkKeySum = ProfileMgr.ReturnProfile.GetMarkCntByType(ReturnActivityType.Task, (int)TaskType.Sum);
                MarkKeyBreakThrough = ProfileMgr.ReturnProfile.GetMarkCntByType(ReturnActivityType.Task, (int)TaskType.BreakThrough);
            }
            //去掉多余的item
            PageHepler.RemoveMoreoutItem(cfgItems.Count, ItemList);
            // With no unfinished task, firstUnfinishedIndex stays -1, so the list scrolls to row
            // 0.
            StartCoroutine(MoveTo(Mathf.Max(0, firstUnfinishedIndex)));
        }
        
        
        /// <summary>
        /// Waits until the end of the frame, after this frame's row changes, before scrolling to
        /// the row.
        /// </summary>
        private IEnumerator MoveTo(int index)
        {
            yield return Yielders.EndOfFrame;
            scrollRect.MoveTo(index, 25);
        }

        /// <summary>
        /// param[0] must be a boxed int or the cast throws; an empty array changes nothing. The
        /// countdown runs only on tab 0, and the IsInvoking check keeps it from being started
        /// twice.
        /// </summary>
        public void OnTapTopBtn(object[] param)
        {
            if (param.Length > 0)
            {
                BtnIndex = (int) param[0];
                DisplayItems();
                if (BtnIndex == 0)
                {
                    if (!this.IsInvoking("RefreshTimePerSec"))
                        InvokeRepeating("RefreshTimePerSec", 0f, 1f);
                }
                else
                {
                    CancelInvoke("RefreshTimePerSec");
                }
            }
        }
    }
}
