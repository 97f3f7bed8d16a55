/*
 * Lists every daily time window of the period reward activity, not only the current one, with each
 * window's start and end time and its claim state. Refresh builds all rows and their reward lists
 * from GetAllPeriod. RefreshState runs on "UserProfileUpdate" while the page is shown and only
 * recomputes tips and states. Each row keeps its config id in periodIdx, which both the state
 * lookup and the claim call use.
 */
using UIBinding;
using Dravinix;
	
namespace VelviVo
{
	public class Activity_DailyPeriod : AbstractPage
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
		
		public UIBinding.Collection<DailyPeriodModel> TargetList { get { return _privateTargetList; } }
		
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
		
		private void Refresh()
		{
			var cfgData = CfgDataCollection.GetDailyPeriodRwdCfgData();
			var infoList = cfgData.GetAllPeriod();
			if (infoList != null)
			{
				Time = MonoSingletonAC<ActivityManager>.Inst.GetActivityTime(ActivityType.DailyPeriod);
				Des = LocalizeUtils.GetActivityDes("DailyPeriod");
				int count = infoList.Length;
				for (int i = 0; i < count; i++)
				{
					var model = UIBindingHelper.GetItem<DailyPeriodModel>(i, TargetList);
					DailyPeriodRwdCfgItem info = infoList[i];
					// The config id, not the row index, identifies the window for state lookups
					// and claims.
					model.periodIdx = info.id;

					MonoSingletonAC<ActivityManager>.Inst.GetActivityRewardModel(info.reward, model.RewardList);
					GetState(model, info);
				}
				PageHepler.RemoveMoreoutItem(count, TargetList);
			}
		}
		
		private void RefreshState()
		{
			var cfgData = CfgDataCollection.GetDailyPeriodRwdCfgData();
			var infoList = cfgData.GetAllPeriod();
			if (infoList != null)
			{
				int count = infoList.Length;
				for (int i = 0; i < count; i++)
				{
					var model = UIBindingHelper.GetItem<DailyPeriodModel>(i, TargetList);
					DailyPeriodRwdCfgItem info = infoList[i];
					GetState(model, info);
				}
			}
		}
		
		private void GetState(DailyPeriodModel model, DailyPeriodRwdCfgItem info)
		{
			// startOffset and sustain are in seconds: a start of 43200 with a sustain of 7200
			// gives the tip 12:00~14:00.
			float startTime = info.startOffset;
			float endTime = startTime + info.sustain;
			model.Tip = string.Format("{0}~{1}", ConvertSecOffsetToHM(startTime), ConvertSecOffsetToHM(endTime));
			model.State = (int)ProfileMgr.DailyPeriodRwdProfile.GetPeriodState(model.periodIdx);
		}
		
		string ConvertSecOffsetToHM(float sec)
		{
			// The float is truncated to whole seconds first: 5430.5 gives 1 hour and 30 minutes,
			// formatted 01:30. Hours are not reduced modulo 24, so 90000 gives 25.
			var d = (int)sec / 60 / 60;
			var m = (int)sec % 3600 / 60;
			return string.Format("{0:D2}:{1:D2}", d, m);
		}
		
		private readonly UIBinding.Property<string> _privateTimeProperty = new UIBinding.Property<string>();
		private readonly UIBinding.Property<string> _privateDesProperty = new UIBinding.Property<string>();
		private readonly UIBinding.Collection<DailyPeriodModel> _privateTargetList = new UIBinding.Collection<DailyPeriodModel>();
	}
	
	public class DailyPeriodModel : ItemContext
	{
		public int periodIdx;
		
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

		public UIBinding.Collection<ActivityRewardModel> RewardList { get { return _privateRewardList; } }
		
		public void OnTapBtn()
		{
			// Only State 1 does anything: it claims the reward for this row's window.
			if (State == 1)
			{
				ProfileMgr.DailyPeriodRwdProfile.ReceiveDailyPeriodRwd(periodIdx);
			}
		}

		private readonly UIBinding.Property<string> _privateTipProperty = new UIBinding.Property<string>();
		private readonly UIBinding.IntProperty _privateStateProperty = new UIBinding.IntProperty();
        private readonly UIBinding.Collection<ActivityRewardModel> _privateRewardList = new UIBinding.Collection<ActivityRewardModel>();
	}
}
