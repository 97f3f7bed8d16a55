/*
 * Shows the daily recharge reward tasks of the active period as a bound list, with the activity
 * time and description above it. OnBringIn runs Refresh, which rebuilds the rows only when the
 * active period id differs from the last one built and otherwise just recomputes row states. It
 * then subscribes RefreshState to "UserProfileUpdate" until OnDismiss removes it, so states stay
 * current while the page is shown. GetState reads each row's progress, title and state from the
 * recharge profile.
 */
using UIBinding;
using Dravinix;
	
namespace VelviVo
{
	public class Activity_DailyCharge : AbstractPage
	{
		public string Time
		{
			get { return _privateTimeProperty.GetValue(); }
			set { _privateTimeProperty.SetValue(value, false); }
		}
		
		public string Des
		{
			get { return _privateDesProperty.GetValue(); }
			set { _privateDesProperty.SetValue(value, false); }
		}
		
		public UIBinding.Collection<DailyChargeModel> TargetList { get { return _privateTargetList; } }
		
		public override void OnCreate()
		{
		}

		public override void OnBringIn()
		{
			Refresh();

			Messenger.AddListener("UserProfileUpdate", RefreshState);
		}

		public override void OnDismiss(bool destroyed)
		{
			Messenger.RemoveListener("UserProfileUpdate", RefreshState);
			base.OnDismiss(destroyed);
		}
		
		/// <summary>
		/// Id of the period whose tasks are in TargetList. It starts at 0, and it lets a reopen
		/// during the same period skip rebuilding rows and reward lists.
		/// </summary>
		private int _lastId;
		private void Refresh()
		{
			var cfgData = CfgDataCollection.GetDailyRechargeRwdCfgData();
			var period = cfgData.GetActivePeriod(ActivityManager.Now);
			if (period != null)
			{
				if (_lastId != period.id)
				{
					Time = MonoSingletonAC<ActivityManager>.Inst.GetActivityTime(ActivityType.DailyCharge);
					Des = LocalizeUtils.GetActivityDes(period.tag);
					
					int count = period.taskList.Count;
					for (int i = 0; i < count; i++)
					{
						RewardTaskCfgItem item = period.taskList[i];
						// Row i is paired with taskList[i]. RefreshState relies on this same index
						// order when it refreshes rows later.
						var model = UIBindingHelper.GetItem<DailyChargeModel>(i, TargetList);
						MonoSingletonAC<ActivityManager>.Inst.GetActivityRewardModel(item.reward, model.RewardList);
						GetState(model, item);
					}
					PageHepler.RemoveMoreoutItem(count, TargetList);
					_lastId = period.id;
				}
				else
				{
					RefreshState();
				}
			}
		}
		/// <summary>
		/// Recomputes the state of rows already built. It looks up the period by _lastId rather
		/// than by the current time, so each row keeps matching the task it was built from.
		/// </summary>
		private void RefreshState()
		{
			var period = CfgDataCollection.GetDailyRechargeRwdCfgData().GetPeriod(_lastId);
			int count = TargetList.Count;
			for (int i = 0; i < count; i++)
			{
				var model = UIBindingHelper.GetItem<DailyChargeModel>(i, TargetList);
				RewardTaskCfgItem item = period.taskList[i];
				GetState(model, item);
			}
		}
		private void GetState(DailyChargeModel model, RewardTaskCfgItem item)
		{
			// Task state is looked up by the row's PositionIndex, but the completed amount is
			// looked up by the task's targetType.
			model.State = (int)ProfileMgr.DailyRechargeRwdProfile.GetActivePeriodTaskState(model.PositionIndex);
			int completeAmount = ProfileMgr.DailyRechargeRwdProfile.GetActivePeriodTaskCompletedAmount(item.targetType);
			// The amount is clamped to [0, targetAmount]: with 7 done and a target of 5, the row
			// shows 5/5 and progress 1.
			completeAmount = UnityEngine.Mathf.Clamp(completeAmount, 0, item.targetAmount);
			model.Tip = MonoSingletonAC<ActivityManager>.Inst.GetActivityTaskTitle(ActivityType.DailyCharge, "DailyCharge", completeAmount, item.targetAmount);
			model.Progress = UnityEngine.Mathf.Clamp01((float)completeAmount / item.targetAmount);
			model.ProgressStr = completeAmount + "/" + item.targetAmount;
		}
		
		private readonly UIBinding.Property<string> _privateTimeProperty = new UIBinding.Property<string>();
		private readonly UIBinding.Property<string> _privateDesProperty = new UIBinding.Property<string>();
		private readonly UIBinding.Collection<DailyChargeModel> _privateTargetList = new UIBinding.Collection<DailyChargeModel>();
	}
}
