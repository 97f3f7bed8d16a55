/*
 * Shows and manages the anniversary manual's task list. The page reads tasks from the event
 * profile, sorts them once on opening, and then keeps that row order when rows are refreshed after
 * a reward is claimed. A timer started in OnBringIn and cancelled in OnDismiss checks every second
 * whether the event has ended or a new day needs a server-side task refresh. Each row item sends
 * the claim request for its task and calls back into the page so the list and the opener's
 * "refresh" callback update.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Dravinix;
using System.Linq;
using UGUIBinding;

namespace VelviVo
{
	/// <summary>
	/// One task row. SetData fills every display field from the task's config entry and its current
	/// count, and the Pos_L and Pos_R positions must be set by the view before a claim so the
	/// reward tips appear in the right place.
	/// </summary>
	public class AnniversaryManualTaskItem : UIBinding.ItemContext
	{
		private readonly UIBinding.Property<string> _privateIconProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Property<string> _privateScoreIconProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Property<bool> _privateIsMapTskProperty = new UIBinding.Property<bool>();
		private readonly UIBinding.Property<string> _privateTaskNameProperty = new UIBinding.Property<string>();
		private readonly UIBinding.Property<bool> _privateCanReceiveProperty = new UIBinding.Property<bool>();
		private readonly UIBinding.Property<bool> _privateReceivedProperty = new UIBinding.Property<bool>();
		private readonly UIBinding.Property<string> _privateDescProperty = new UIBinding.Property<string>();
		private readonly UIBinding.Property<int> _privateScoreProperty = new UIBinding.Property<int>();
		private readonly UIBinding.Property<string> _privateRewardIconProperty = new UIBinding.Property<string>();
		private readonly UIBinding.Property<int> _privateRewardAmountProperty = new UIBinding.Property<int>();
		private readonly UIBinding.Property<float> _privateProgressProperty = new UIBinding.Property<float>();
		private readonly UIBinding.Property<string> _privateStatusProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Vector3Property _privatePos_LProperty = new UIBinding.Vector3Property();
        private readonly UIBinding.Vector3Property _privatePos_RProperty = new UIBinding.Vector3Property();
		public string Icon { get { return _privateIconProperty.GetValue(); } set { _privateIconProperty.SetValue(value); } }
        public string ScoreIcon { get { return _privateScoreIconProperty.GetValue(); } set { _privateScoreIconProperty.SetValue(value); } }
        public bool IsMapTsk { get { return _privateIsMapTskProperty.GetValue(); } set { _privateIsMapTskProperty.SetValue(value); } }
		public string TaskName { get { return _privateTaskNameProperty.GetValue(); } set { _privateTaskNameProperty.SetValue(value); } }
		public bool CanReceive { get { return _privateCanReceiveProperty.GetValue(); } set { _privateCanReceiveProperty.SetValue(value); } }
		public bool Received { get { return _privateReceivedProperty.GetValue(); } set { _privateReceivedProperty.SetValue(value); } }
		public string Desc { get { return _privateDescProperty.GetValue(); } set { _privateDescProperty.SetValue(value); } }
		public int Score { get { return _privateScoreProperty.GetValue(); } set { _privateScoreProperty.SetValue(value); } }
		public string RewardIcon { get { return _privateRewardIconProperty.GetValue(); } set { _privateRewardIconProperty.SetValue(value); } }
		public int RewardAmount { get { return _privateRewardAmountProperty.GetValue(); } set { _privateRewardAmountProperty.SetValue(value); } }
		public float Progress { get { return _privateProgressProperty.GetValue(); } set { _privateProgressProperty.SetValue(value); } }
		public string Status { get { return _privateStatusProperty.GetValue(); } set { _privateStatusProperty.SetValue(value); } }
        public Vector3 Pos_L { get { return _privatePos_LProperty.GetValue(); } set { _privatePos_LProperty.SetValue(value); } }
        public Vector3 Pos_R { get { return _privatePos_RProperty.GetValue(); } set { _privatePos_RProperty.SetValue(value); } }
        public System.Action Callback;
        /// <summary>
        /// Entry 0 is used only for tasks whose config TaskId is 4301. Other tasks index this array
        /// by config Group, so Group must stay between 0 and 7.
        /// </summary>
        private static string[] _icons = new string[] {
            "Bottom_Icon_Map",
            "Icon_CauseDamage",
            "Icon_KillFlight",
            "Icon_TeamUp",
            "Icon_RedBag",
            "Icon_BossInfinite",
            "Icon_AsStone",
            "Icon_MuchMoney"
        };
        private int _taskId;
        private RewardContentItem _res;

        public void SetData(AnniversaryManualTask task)
        {
            _taskId = task.Id;
            var data = CfgDataCollection.GetAnniversaryManualCfgData().GetTaskData(_taskId);
            IsMapTsk = data.TaskId == 4301;
            Icon = IsMapTsk ? _icons[0] : _icons[data.Group];
            // The icon name is derived from the activity id plus 7. For example, ActId 3 gives
            // "10th_Icon_Experience_02".
            ScoreIcon = string.Format("{0}th_Icon_Experience_02", (CfgDataCollection.GetAnniversaryManualCfgData().ActId + 7));
            TaskName = LanguageManager.GetValue($"AnniversaryTask_{_taskId}", data.Condition);
            var count = task.Count;
            // A task can be claimed once its count reaches the condition and it is not yet
            // completed. Completed tasks show as received instead.
            CanReceive = count >= data.Condition && !task.Completed;
            Received = task.Completed;
            Desc = LocalizeUtils.GetTaskDesc(data.TaskId, data.Condition);
            Score = data.Exp;
            RewardIcon = UIDataUtils.GetRewardIcon(data.Res);
            RewardAmount = data.Res.amount;
            // For example, a count of 5 against a condition of 3 gives progress clamped to 1 and
            // the status "3/3", so over-counting never shows more than the goal.
            Progress = Mathf.Clamp01((float)count / (float)data.Condition);
            Status = $"{Mathf.Min(count, data.Condition)}/{data.Condition}";
            _res = data.Res;
        }

        /// <summary>
        /// The callback runs first, so the page refreshes its rows before the reward and score tips
        /// appear at the positions captured for this row. The analytics event follows for the same
        /// task id.
        /// </summary>
        private void OnTapReceive()
        {
            Client.BlockedRequest("AnniversaryEventLogic:CompleteManualTask", _taskId).OnRequestCompleted((result) =>
            {
                Callback?.Invoke();
                MonoSingletonAC<TipsMgr>.Inst.CreateRewardTip(UIDataUtils.GetCostSprite(_res.k2, true), _res.amount.ToString(), Pos_L);
                MonoSingletonAC<TipsMgr>.Inst.CreateRewardTip(ScoreIcon, Score.ToString(), Pos_R);
                GA.GameAnalysis.GA_ManualTask(_taskId);
            });
        }
    }

    public class PopPage_AnniversaryManualTask : AbstractPage
	{
		private readonly UIBinding.Property<string> _privateTitleProperty = new UIBinding.Property<string>();
		public string Title { get { return _privateTitleProperty.GetValue(); } set { _privateTitleProperty.SetValue(value); } }

        private readonly UIBinding.Collection<AnniversaryManualTaskItem> _privateTaskList = new UIBinding.Collection<AnniversaryManualTaskItem>();
        public UIBinding.Collection<AnniversaryManualTaskItem> TaskList { get { return _privateTaskList; } }
        /// <summary>
        /// This is the optional "refresh" callback from the opener, called with false after each
        /// claim. It stays null when the caller passed none.
        /// </summary>
        private System.Action<bool> _callback;
        /// <summary>
        /// _tasks keeps the displayed order after sorting, while _taskIds keeps the profile's order
        /// from the same snapshot. Refresh(false) uses _taskIds to map a displayed task back to its
        /// profile position.
        /// </summary>
        private List<AnniversaryManualTask> _tasks;
        private List<int> _taskIds;

        public override void OnCreate()
        {
        }

        public override void OnBringIn()
        {
            Title = LocalizeUtils.ToTitleUpper(LanguageManager.GetValue("GuideBookMission"));
            // TryGet does not remove the parameter, unlike the TryPopGet calls on other pages.
            _callback = Param.TryGet("refresh", (System.Action<bool>)null);
            Refresh(true);
            // The first check runs immediately and then repeats every second until OnDismiss
            // cancels it.
            InvokeRepeating("RefreshPerSec", 0, 1);
        }

        public override void OnDismiss(bool destroyed)
        {
            base.OnDismiss(destroyed);
            CancelInvoke();
        }

        private void Refresh(bool sort = false)
        {
            // Nothing is shown until the profile reports its tasks as initialized. In that case
            // _tasks stays unset, which is why RefreshPerSec asks for a sorted refresh if tasks
            // were not yet initialized.
            if (!ProfileMgr.AnniversaryEventProfile.ManualTaskInited)
                return;

            if (sort)
            {
                // The profile's ids are recorded before sorting, so _taskIds keeps the profile
                // order while _tasks is reordered for display.
                var manualTasks = ProfileMgr.AnniversaryEventProfile.GetMannualTasks();
                _tasks = manualTasks.ToList();
                _taskIds = _tasks.Select(p => p.Id).ToList();
                _tasks.Sort(TaskCompare);
                for (int i = 0; i < _tasks.Count; i++)
                {
                    var item = _tasks[i];
                    var listItem = UIBinding.UIBindingHelper.GetItem(i, TaskList);
                    listItem.Callback = OnItemRefresh;
                    listItem.SetData(item);
                }
            }
            else
            {
                // Rows keep their current order so a claimed task does not jump. Each displayed id
                // is looked up in _taskIds to get its profile position, and that position is
                // passed to GetManualTask to fetch fresh data. This requires a sorted refresh to
                // have filled both lists first.
                for (int i = 0; i < _tasks.Count; i++)
                {
                    var id = _taskIds.IndexOf(_tasks[i].Id);
                    var item = ProfileMgr.AnniversaryEventProfile.GetManualTask(id);
                    var listItem = UIBinding.UIBindingHelper.GetItem(i, TaskList);
                    listItem.Callback = OnItemRefresh;
                    listItem.SetData(item);
                }
            }
        }

        private void RefreshPerSec()
        {
            // Once the activity closes, the popup hides and shows an "ActivityEnds" tip. The
            // return skips the daily refresh check.
            if (!CfgDataCollection.GetAnniversaryManualCfgData().IsOpen())
            {
                Hide(true);
                MonoSingletonAC<TipsMgr>.Inst.Create("ActivityEnds");
                return;
            }

            // The time and inited flag are captured before the request, so the completion handler
            // can tell whether the server actually moved the refresh time. The list only reloads
            // when it did.
            if (!TimeUtil.IsSameDay(ProfileMgr.AnniversaryEventProfile.TaskRefreshTime, MonoSingleton<TimeManager>.Inst.ServerNowTime))
            {
                var lastTime = ProfileMgr.AnniversaryEventProfile.TaskRefreshTime;
                var inited = ProfileMgr.AnniversaryEventProfile.ManualTaskInited;
                Client.BlockedRequest("AnniversaryEventLogic:TryRefreshManualTask").OnRequestCompleted((result) =>
                {
                    if (lastTime != ProfileMgr.AnniversaryEventProfile.TaskRefreshTime)
                    {
                        MonoSingletonAC<TipsMgr>.Inst.Create("RefreshUsedUp");
                        // The list is re-sorted only if tasks were not initialized before the
                        // request, because in that case there was no earlier order to keep.
                        Refresh(!inited);
                    }
                });
            }
        }

        /// <summary>
        /// Reached from a row's Callback after a claim. It refreshes in place without re-sorting,
        /// then passes false to the opener's callback.
        /// </summary>
        private void OnItemRefresh()
        {
            Refresh(false);
            _callback?.Invoke(false);
        }

        /// <summary>
        /// Ordering: unfinished tasks come before completed ones. Among tasks with the same
        /// completion state, claimable tasks (count at or above condition) come first, then lower
        /// Id. For example, with neither task completed, A at 3 of 3 sorts ahead of B at 1 of 5
        /// whatever their ids are.
        /// </summary>
        private int TaskCompare(AnniversaryManualTask left, AnniversaryManualTask right)
        {
            if (left.Completed && !right.Completed)
                return 1;
            else if (!left.Completed && right.Completed)
                return -1;
            else
            {
                var taskA = CfgDataCollection.GetAnniversaryManualCfgData().GetTaskData(left.Id);
                var taskB = CfgDataCollection.GetAnniversaryManualCfgData().GetTaskData(right.Id);
                if (left.Count >= taskA.Condition && right.Count < taskB.Condition)
                    return -1;
                else if (left.Count < taskA.Condition && right.Count >= taskB.Condition)
                    return 1;
                else
                    return left.Id - right.Id;
            }
        }
    }
}
