/*
 * Shows the daily consumption reward tasks of the active period and scrolls the list to the first
 * task whose reward is ready to collect. Refresh builds the rows when the active period id changes
 * and otherwise falls back to RefreshState. Both recompute every row through GetState and track
 * the lowest index reported as ReadyToReceive. While the page is shown, "UserProfileUpdate"
 * messages re-run RefreshState, so a claim or a new purchase updates states and can scroll again.
 * DailyConsumeModel is the row: it holds the bound texts, progress, state and cost type, and its
 * button either jumps to another page or claims the reward.
 */
using UIBinding;
using UnityEngine.UI;
using Dravinix;
	
namespace VelviVo
{
	public class Activity_DailyConsume : AbstractPage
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
		
		public UIBinding.Collection<DailyConsumeModel> TargetList { get { return _privateTargetList; } }
		
		/// <summary>
		/// MoveTo scrolls this rect. It is assigned outside this code and must be set whenever a
		/// task can be ReadyToReceive.
		/// </summary>
		public ScrollRect scrollRect;
		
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
		
		private int _lastId;
		private void Refresh()
		{
			var cfgData = CfgDataCollection.GetDailyConsumeRwdCfgData();
			var period = cfgData.GetActivePeriod(ActivityManager.Now);
			if (period != null)
			{
				if (_lastId != period.id)
				{
					Time = MonoSingletonAC<ActivityManager>.Inst.GetActivityTime(ActivityType.DailyConsume);
					Des = LocalizeUtils.GetActivityDes(period.tag);
					
					int count = period.taskList.Count;
					// This stays -1 unless some task is ReadyToReceive. Only the first such index
					// is kept, so with tasks 2 and 4 ready the list scrolls to 2.
					int firstStateIndex = -1;
					for (int i = 0; i < count; i++)
					{
						RewardTaskCfgItem item = period.taskList[i];
						var model = UIBindingHelper.GetItem<DailyConsumeModel>(i, TargetList);
						MonoSingletonAC<ActivityManager>.Inst.GetActivityRewardModel(item.reward, model.RewardList);
						var state = GetState(model, item);
						if (firstStateIndex < 0 && state == RewardTaskState.ReadyToReceive)
						{
							firstStateIndex = i;
						}
					}
					PageHepler.RemoveMoreoutItem(count, TargetList);

					if (firstStateIndex >= 0)
					{
						StopCoroutine("MoveTo");
						StartCoroutine(MoveTo(firstStateIndex));
					}
					_lastId = period.id;
				}
				else
				{
					RefreshState();
				}
			}
		}
		
		private System.Collections.IEnumerator MoveTo(int index)
		{
			// Waits for the end of the frame so the scroll happens after this frame's row updates.
			yield return Yielders.EndOfFrame;
			scrollRect.MoveTo(index, 25, true);
		}

		private void RefreshState()
		{
			var cfgData = CfgDataCollection.GetDailyConsumeRwdCfgData();
			// Uses the period recorded at build time, and skips the whole refresh if that period
			// is not found.
			var period = cfgData.GetPeriod(_lastId);
			if (period != null)
			{
				int count = TargetList.Count;
				int firstStateIndex = -1;
				for (int i = 0; i < count; i++)
				{
					var model = UIBindingHelper.GetItem<DailyConsumeModel>(i, TargetList);
					RewardTaskCfgItem item = period.taskList[i];
					var state = GetState(model, item);
					if (firstStateIndex < 0 && state == RewardTaskState.ReadyToReceive)
					{
						firstStateIndex = i;
					}
				}

				if (firstStateIndex >= 0)
				{
					StopCoroutine("MoveTo");
					StartCoroutine(MoveTo(firstStateIndex));
				}
			}
		}
		/// <summary>
		/// Writes state, tip, progress, cost type and the completed/target text into the row. It
		/// returns the raw state so callers can choose the scroll target.
		/// </summary>
		private RewardTaskState GetState(DailyConsumeModel model, RewardTaskCfgItem item)
		{
			var state = ProfileMgr.DailyConsumeRwdProfile.GetActivePeriodTaskState(model.PositionIndex);
			model.State = (int)state;
			int completeAmount = ProfileMgr.DailyConsumeRwdProfile.GetActivePeriodTaskCompletedAmount(item.targetType);
			completeAmount = UnityEngine.Mathf.Clamp(completeAmount, 0, item.targetAmount);
			// The localized cost name for this targetType is passed as an extra argument to the
			// task title.
			string titleParam = LocalizeUtils.GetActivityConsumeCostName(item.targetType);
			model.Tip = MonoSingletonAC<ActivityManager>.Inst.GetActivityTaskTitle(ActivityType.DailyConsume, "DailyConsume", 
			                                                                                                  completeAmount, item.targetAmount, titleParam);
			model.Progress = UnityEngine.Mathf.Clamp01((float)completeAmount / item.targetAmount);
			model.ConsumeType = item.targetType;
			model.ProgressStr = completeAmount + "/" + item.targetAmount;
			return state;
		}
		
		private readonly UIBinding.Property<string> _privateTimeProperty = new UIBinding.Property<string>();
		private readonly UIBinding.Property<string> _privateDesProperty = new UIBinding.Property<string>();
		private readonly UIBinding.Collection<DailyConsumeModel> _privateTargetList = new UIBinding.Collection<DailyConsumeModel>();
	}
	
	public class DailyConsumeModel : ItemContext
	{
		public string Tip
		{
			get { return _privateTipProperty.GetValue(); }
			set { _privateTipProperty.SetValue(value, false); }
		}
		
		public int State
		{
			get { return _privateStateProperty.GetValue(); }
			set { _privateStateProperty.SetValue(value, false); }
		}
		
		public float Progress
		{
			get { return _privateProgressProperty.GetValue(); }
			set { _privateProgressProperty.SetValue(value, false); }
		}
		public string ProgressStr
		{
			get { return _privateProgressStrProperty.GetValue(); }
			set { _privateProgressStrProperty.SetValue(value, false); }
		}
		/// <summary>
		/// GetState sets this from the task's targetType, and OnTapBtn passes it to the lab page
		/// when State is 0.
		/// </summary>
		public string ConsumeType;

        public UIBinding.Collection<ActivityRewardModel> RewardList { get { return _privateRewardList; } }

		/// <summary>
		/// State 0 opens the lab page for ConsumeType and closes the activity page with false.
		/// State 1 claims the reward at this row's PositionIndex. Any other state does nothing.
		/// </summary>
		public void OnTapBtn()
		{
			if (State == 0)
			{
				// jump
				PageHepler.ToLabPage(ConsumeType);
				MonoSingletonAC<ActivityManager>.Inst.CloseOAPage(false);
			}
			else if (State == 1)
			{
				ProfileMgr.DailyConsumeRwdProfile.ReceiveActivePeriodReward(this.PositionIndex);
			}
		}

		private readonly UIBinding.Property<string> _privateTipProperty = new UIBinding.Property<string>();
		private readonly UIBinding.IntProperty _privateStateProperty = new UIBinding.IntProperty();
		private readonly UIBinding.FloatProperty _privateProgressProperty = new UIBinding.FloatProperty();
        private readonly UIBinding.Property<string> _privateProgressStrProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Collection<ActivityRewardModel> _privateRewardList = new UIBinding.Collection<ActivityRewardModel>();
	}
}
