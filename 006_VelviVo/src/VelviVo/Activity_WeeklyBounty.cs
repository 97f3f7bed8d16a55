/*
 * Drives the weekly bounty activity panel. On each bring-in it sets the description from the
 * active period's reward type, lays out that period's tasks with received ones moved to the end,
 * and starts a once-per-second countdown. While the page is shown, a "UserProfileUpdate" message
 * refreshes each task item in place without reordering. OnDismiss removes that listener and
 * cancels the countdown, so bring-in and dismiss must stay paired.
 */
using System.Linq;

namespace VelviVo {
    public class Activity_WeeklyBounty : AbstractPage {
        public string Des { get => _privateDesProperty.GetValue(); set => _privateDesProperty.SetValue(value, false); }
		private readonly UIBinding.Property<string> _privateDesProperty = new UIBinding.Property<string>();
		public string Time { get => _privateTimeProperty.GetValue(); set => _privateTimeProperty.SetValue(value, false); }
		private readonly UIBinding.Property<string> _privateTimeProperty = new UIBinding.Property<string>();
       
        public UIBinding.Collection<WeeklyBountyTaskItem> TaskList => _privateTaskList;
		private readonly UIBinding.Collection<WeeklyBountyTaskItem> _privateTaskList = new UIBinding.Collection<WeeklyBountyTaskItem>();
		public override void OnCreate() {
		}
        public override void OnBringIn() {
            var cfg = Dravinix.CfgDataCollection.GetWeeklyBountyCfgData();
            var currentPeriod = cfg.GetActivePeriod();
            if (currentPeriod != null) {
                Des = LanguageManager.GetValue("ActDes_WeeklyBounty", $"<color=#E5D076>{currentPeriod.RewardType}</color>");
			}
            // Resorting happens only here, so a task that becomes received while the page is open
            // keeps its slot until the next bring-in.
            RefreshTask(true);
            Messenger.AddListener("UserProfileUpdate", Refresh);
            // A zero delay fills Time at once, then again every second.
            InvokeRepeating("RefreshPerSec", 0, 1);
		}
		public override void OnDismiss(bool destroyed) {
            Messenger.RemoveListener("UserProfileUpdate", Refresh);
			CancelInvoke();
		}
        private void Refresh() {
			RefreshTask(false);
        }
        private void RefreshTask(bool resort) {
			if (resort) {
				var cfg = Dravinix.CfgDataCollection.GetWeeklyBountyCfgData();
				var activePeriod = cfg.GetActivePeriod();
				var taskList = activePeriod != null ? cfg.GetTasks(activePeriod.id) : null;
				if (taskList != null) {
                    // OrderBy on a bool key puts false before true and is stable, so unreceived
                    // tasks keep their config order ahead of received ones.
                    taskList = taskList.OrderBy(data => Dravinix.ProfileMgr.WeeklyBountyProfile.GetTaskState(data) == Dravinix.RewardTaskState.Received).ToList();
					for (var i = 0; i < taskList.Count; i++) {
						var taskData = taskList[i];
                        // Slot i is bound to the task at that sorted position.
                        TaskList.GetOrAddItem(i).SetUp(taskData);
					}
				}
			} else {
				// The non-resort path only makes existing items re-read their state and progress.
				for (var i = 0; i < TaskList.Count; i++) {
					TaskList.GetItem(i).Refresh();
				}
			}
        }

		private void RefreshPerSec() {
            Time = LanguageManager.GetValue("LeftIn") + Dravinix.TimeFormatter.FormatTime(Dravinix.CfgDataCollection.GetWeeklyBountyCfgData().GetLeftTime());
		}

        public void OnTapGo() {
            // The go button opens the same base page whatever the task list holds.
            PageMgr.ShowBasePage("SpringFestActPage", null);
        }
    }
}
