/*
 * Shows a single daily share task: one share fills the progress bar, and then the reward can be
 * claimed. OnCreate fills the reward list once from a fixed reward string. Refresh sets the time
 * and description, and RefreshState reads today's share count and task state from the share
 * profile. RefreshState also runs on every "UserProfileUpdate" while the page is shown. OnTapGo
 * acts on the bound State.
 */
using UIBinding;
using Dravinix;
	
namespace VelviVo
{
	public class Activity_DailyShare : AbstractPage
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

        public UIBinding.Collection<ActivityRewardModel> RewardList { get { return _privateRewardList; } }

		public override void OnCreate()
		{
			MonoSingletonAC<ActivityManager>.Inst.GetActivityRewardModel("R-JB:100", RewardList);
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
		
		private void Refresh()
		{
			Time = MonoSingletonAC<ActivityManager>.Inst.GetActivityTime(ActivityType.DailyShare);
			Des = LocalizeUtils.GetActivityDes("DailyShare");
			RefreshState();
		}
		private void RefreshState()
		{
			// The task needs one share, and the count is capped at 1, so three shares today still
			// show 1/1 with full progress.
			int needShareCount = 1;
			int completeAmount = ProfileMgr.DailyShareRwdProfile.GetTodaySharedCount();
			completeAmount = UnityEngine.Mathf.Min(completeAmount, 1);
			State = (int)ProfileMgr.DailyShareRwdProfile.GetActivePeriodTaskState();
			Progress = UnityEngine.Mathf.Clamp01((float)completeAmount / needShareCount);
			ProgressStr = completeAmount + "/" + needShareCount;
		}

		public void OnTapGo()
		{
			// State 0 hides the map page, calls the camera close-up Action with false and closes
			// the activity page. State 1 claims the reward. Other states do nothing.
			if (State == 0)
			{
				// share
				PageHepler.HideMapPage();
				MonoSingleton<CameraCloseUp>.Inst.Action(false);
				MonoSingletonAC<ActivityManager>.Inst.CloseOAPage(false);
                
			}
			else if (State == 1)
			{
				ProfileMgr.DailyShareRwdProfile.ReceiveActivePeriodReward();
			}
		}
		
		private readonly UIBinding.Property<string> _privateTimeProperty = new UIBinding.Property<string>();
		private readonly UIBinding.Property<string> _privateDesProperty = new UIBinding.Property<string>();
		private readonly UIBinding.IntProperty _privateStateProperty = new UIBinding.IntProperty();
		private readonly UIBinding.FloatProperty _privateProgressProperty = new UIBinding.FloatProperty();
        private readonly UIBinding.Property<string> _privateProgressStrProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Collection<ActivityRewardModel> _privateRewardList = new UIBinding.Collection<ActivityRewardModel>();
	}
}
