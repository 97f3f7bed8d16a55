/*
 * One row of the weekly bounty list. SetUp binds a task config and fills its reward icons and
 * amounts, then Refresh derives state and progress from the weekly bounty profile. Refresh reads
 * the stored config, so SetUp must run first; the parent page calls Refresh again on profile
 * updates. The button jumps to the task, sends a blocking claim request or shows an
 * already-received tip, depending on State.
 */
namespace VelviVo {
    public class WeeklyBountyTaskItem : UIBinding.ItemContext {
		public string limitType;
		public string limitVal;
        private Dravinix.WeeklyBountyTaskItemData _cfgItem;
        
        public string Tip { get => _privateTipProperty.GetValue(); set => _privateTipProperty.SetValue(value, false); }
		private readonly UIBinding.Property<string> _privateTipProperty = new UIBinding.Property<string>();
		public int State { get => _privateStateProperty.GetValue(); set => _privateStateProperty.SetValue(value, false); }
		private readonly UIBinding.IntProperty _privateStateProperty = new UIBinding.IntProperty();
		public float Progress { get => _privateProgressProperty.GetValue(); set => _privateProgressProperty.SetValue(value, false); }
		private readonly UIBinding.FloatProperty _privateProgressProperty = new UIBinding.FloatProperty();
		public string ProgressStr { get => _privateProgressStrProperty.GetValue(); set => _privateProgressStrProperty.SetValue(value, false); }
		private readonly UIBinding.Property<string> _privateProgressStrProperty = new UIBinding.Property<string>();
		
        public UIBinding.Collection<ActivityRewardModel> RewardList => _privateRewardList;
		private readonly UIBinding.Collection<ActivityRewardModel> _privateRewardList = new UIBinding.Collection<ActivityRewardModel>();
		
        public void SetUp(Dravinix.WeeklyBountyTaskItemData cfgItem) {
            this._cfgItem = cfgItem;
			
            this.Tip = Dravinix.LocalizeUtils.GetTaskDesc(cfgItem.Id, cfgItem.Amount, null);
            // Reward slots are filled by index, one for each configured reward.
            for (var i = 0; i < cfgItem.Rewards.Count; i++) {
                var data = cfgItem.Rewards[i];
				var rewardModel = this.RewardList.GetOrAddItem(i);
                rewardModel.Icon = Dravinix.UIDataUtils.GetRewardIcon(data.resId);
                rewardModel.Amount = data.amount.ToString();
				rewardModel.rewardItem = data;
			}
			this.Refresh();
        }
		
        public void Refresh() {
            // State holds the enum as an int, so OnTapBtn compares against cast enum values.
            this.State = (int)Dravinix.ProfileMgr.WeeklyBountyProfile.GetTaskState(_cfgItem);
            var amount = Dravinix.ProfileMgr.WeeklyBountyProfile.GetTaskAmount(this._cfgItem.Index);
            // Progress is capped at the target: an amount of 7 against 5 gives 1.0 and "5/5",
            // while 2 against 5 gives 0.4 and "2/5".
            var step = UnityEngine.Mathf.Min(amount, this._cfgItem.Amount);
            Progress = (float)step / this._cfgItem.Amount;
            ProgressStr = $"{step}/{this._cfgItem.Amount}";
        }


        public void OnTapBtn() {
            if (this.State == (int)Dravinix.RewardTaskState.NotComplete) {
                PageHepler.TaskJumpTo(this._cfgItem.Id);
            } else if (this.State == (int)Dravinix.RewardTaskState.Complete) {
                // On success only an analytics event is sent here; State is not changed in this
                // method.
                Client.BlockedRequest("OALogic:ReceiveWeeklyBountyTaskReward", this._cfgItem.Index).OnRequestSuccess(_ => {
					GA.GameAnalysis.GA_WeeklyBountyTask(this._cfgItem);
                });
            } else {
                Dravinix.MonoSingletonAC<TipsMgr>.Inst.Create("RewardsReceived");
            }
        }
	}
}
