/*
 * Shows the festival fight reward tasks of the active period, each of which can be tied to a plane
 * category or a specific plane. The list scrolls to the first task whose reward is ready to
 * collect. Refresh rebuilds the rows when the active period id changes, copying each task's limit
 * type and value into its row, and otherwise calls RefreshState. OnUserProfileUpdate forwards
 * "UserProfileUpdate" messages to RefreshState while the page is shown. DailyFightModel's button
 * either sends the player to a plane or the store, or claims the reward.
 */
using UIBinding;
using UnityEngine.UI;
using Dravinix;

namespace VelviVo
{
	public class Activity_DailyFight : AbstractPage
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
		
		public UIBinding.Collection<DailyFightModel> TargetList { get { return _privateTargetList; } }
		
		/// <summary>
		/// MoveTo scrolls this rect, so it must be assigned before any task becomes ReadyToReceive.
		/// </summary>
		public ScrollRect scrollRect;
		
		public override void OnCreate()
		{
		}

		public override void OnBringIn()
		{
			Refresh();
			
			Messenger.AddListener("UserProfileUpdate", OnUserProfileUpdate);
		}

		public override void OnDismiss(bool destroyed)
		{
			base.OnDismiss(destroyed);
			Messenger.RemoveListener("UserProfileUpdate", OnUserProfileUpdate);
		}
		
		private int _lastId;
		private void Refresh()
		{
			var cfgData = CfgDataCollection.GetDailyFestivalFightRwdCfgData();
			var period = cfgData.GetActivePeriod(ActivityManager.Now);
			if (period != null)
			{
				if (_lastId != period.id)
				{
					Time = MonoSingletonAC<ActivityManager>.Inst.GetActivityTime(ActivityType.DailyFight);
					Des = LocalizeUtils.GetActivityDes(period.tag);
					
					int count = period.taskList.Count;
					int firstStateIndex = -1;
					for (int i = 0; i < count; i++)
					{
						// Every task in this period must be a FightRewardTaskCfgItem: the as-cast
						// gives null for any other type, and the next lines read its fields.
						var info = period.taskList[i] as FightRewardTaskCfgItem;
						var model = UIBindingHelper.GetItem<DailyFightModel>(i, TargetList);
						model.limitType = info.limitType;
						// The value is stored as text so OnTapBtn can parse it as a category name
						// or use it as a plane id.
						model.limitVal = info.limitValue.ToString();

						MonoSingletonAC<ActivityManager>.Inst.GetActivityRewardModel(info.reward, model.RewardList);
						var state = GetState(model, info);
						if (firstStateIndex < 0 && state == RewardTaskState.ReadyToReceive)
						{
							firstStateIndex = i;
						}
					}
					PageHepler.RemoveMoreoutItem(count, TargetList);
					// The id is recorded before scrolling starts, so a later Refresh for the same
					// period takes the RefreshState path.
					_lastId = period.id;
					if (firstStateIndex >= 0)
					{
						StopCoroutine("MoveTo");
						// The coroutine is started by name, so the by-name StopCoroutine just
						// above cancels any scroll still waiting for the end of its frame.
						StartCoroutine("MoveTo", firstStateIndex);
					}
				}
				else
				{
					RefreshState();
				}
			}
		}

		private void RefreshState()
		{
			// Rows are matched by index to the tasks of the period recorded in _lastId.
			var period = CfgDataCollection.GetDailyFestivalFightRwdCfgData().GetPeriod(_lastId);
			int count = TargetList.Count;
			int firstStateIndex = -1;
			for (int i = 0; i < count; i++)
			{
				var model = UIBindingHelper.GetItem<DailyFightModel>(i, TargetList);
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
				StartCoroutine("MoveTo", firstStateIndex);
			}
		}
		private System.Collections.IEnumerator MoveTo(int index)
		{
			// Scrolls after the frame ends so the row updates made this frame are in place first.
			yield return Yielders.EndOfFrame;
			scrollRect.MoveTo(index, 25, true);
		}
		private RewardTaskState GetState(DailyFightModel model, RewardTaskCfgItem item)
		{
			var state = ProfileMgr.DailyFestivalFightRwdProfile.GetActivePeriodTaskState(model.PositionIndex);
			model.State = (int)state;
			int completeAmount = ProfileMgr.DailyFestivalFightRwdProfile.GetActivePeriodTaskCompletedAmount(item.targetType);
			completeAmount = UnityEngine.Mathf.Clamp(completeAmount, 0, item.targetAmount);
			// The task's targetType is the title key, so each fight task can have its own wording.
			model.Tip = MonoSingletonAC<ActivityManager>.Inst.GetActivityTaskTitle(ActivityType.DailyFight, item.targetType, completeAmount, item.targetAmount);
			model.Progress = UnityEngine.Mathf.Clamp01((float)completeAmount / item.targetAmount);
			model.ProgressStr = completeAmount + "/" + item.targetAmount;
			return state;
		}
		private void OnUserProfileUpdate()
		{
			RefreshState();
		}
		
		private readonly UIBinding.Property<string> _privateTimeProperty = new UIBinding.Property<string>();
		private readonly UIBinding.Property<string> _privateDesProperty = new UIBinding.Property<string>();
		private readonly UIBinding.Collection<DailyFightModel> _privateTargetList = new UIBinding.Collection<DailyFightModel>();
	}

	public class DailyFightModel : ItemContext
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
		
		public string limitType;
		public string limitVal;

        public UIBinding.Collection<ActivityRewardModel> RewardList { get { return _privateRewardList; } }

		public void OnTapBtn()
		{
			if (State == 0)
			{
				// FJ-CA rows name a PlaneCategory in limitVal, and Enum.Parse throws if the text
				// matches no member.
				if (limitType == "FJ-CA")
				{
					var category = (PlaneCategory)System.Enum.Parse(typeof(PlaneCategory), limitVal);
					var planeName = ProfileMgr.PlaneProfile.GetCurrentCategoryPlane(category);
					if (string.IsNullOrEmpty(planeName))
					{
						// Falls back to the category's basic plane when the profile has no current
						// plane in that category.
						planeName = CfgDataCollection.GetPlaneEtcInfoCfgData().GetBasicPlaneByPlaneCategory(category);
					}
					PageHepler.ToMainPage(planeName, "");
					
				}
				else if (limitType == "FJ-ID")
				{
					var id = limitVal;
					// FJ-ID rows hold a plane id. An owned plane opens the main page with that id;
					// otherwise the plane store opens.
					if (ProfileMgr.PlaneProfile.IsPlaneOwned(id))
					{
						PageHepler.ToMainPage(id, "");
					}
					else
					{
						PageHepler.ToStore(PageHepler.StoreType.PushPlane);
					}
				}

				// Every State 0 tap reaches this line, including limit types other than the two
				// above, which only close the page.
				MonoSingletonAC<ActivityManager>.Inst.CloseOAPage(true);
			}
			else if (State == 1)
			{
				ProfileMgr.DailyFestivalFightRwdProfile.ReceiveActivePeriodReward(this.PositionIndex);
			}
		}
		

		private readonly UIBinding.Property<string> _privateTipProperty = new UIBinding.Property<string>();
		private readonly UIBinding.IntProperty _privateStateProperty = new UIBinding.IntProperty();
		private readonly UIBinding.FloatProperty _privateProgressProperty = new UIBinding.FloatProperty();
        private readonly UIBinding.Property<string> _privateProgressStrProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Collection<ActivityRewardModel> _privateRewardList = new UIBinding.Collection<ActivityRewardModel>();
	}
}
