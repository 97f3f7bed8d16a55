/*
 * Recharge-reward activity page that shows the current period's reward list, description and claim
 * state. OnBringIn builds everything through Refresh and then subscribes RefreshState to
 * UserProfileUpdate, so later profile changes update only the state; OnDismiss removes that
 * listener. OnTapGo reads the task state again and claims the reward, sends the player to the
 * diamond store, or does nothing.
 */
using Dravinix;
using UIBinding;

namespace VelviVo
{
    public class Activity_AnyCharge : AbstractPage
    {
        public string Time { get => _privateTimeProperty.GetValue(); set => _privateTimeProperty.SetValue(value, ignoreEvent: false); }

        public string Des { get => _privateDesProperty.GetValue(); set => _privateDesProperty.SetValue(value, ignoreEvent: false); }

        public int State { get => _privateStateProperty.GetValue(); set => _privateStateProperty.SetValue(value, ignoreEvent: false); }

        public Collection<ActivityRewardModel> RewardList { get => _privateRewardList; }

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
        }

        private void Refresh()
        {
            // The active period is chosen by the client's trusted current time; with none active
            // the page hides itself and nothing else is filled.
            var cfg = CfgDataCollection.GetAnyRechargeRwdCfgData()
                .GetActivePeriod(MonoSingleton<TimeManager>.Inst.ClientTrustyNowTime);

            if (cfg == null)
            {
                Hide(false);
                return;
            }

            Time = MonoSingletonAC<ActivityManager>.Inst.GetActivityTime(ActivityType.AnyCharge);


            Des = LocalizeUtils.GetActivityDes(cfg.tag);


            int index = 0;
            // Only the first task's rewards are shown; each reuses or creates a model at its
            // index, and the final index count is then handed to RemoveMoreoutItem with the list.
            foreach (var item in cfg.TaskList[0].RewardList)
            {
                var model = UIBindingHelper.GetItem<ActivityRewardModel>(index++, RewardList);
                RewardContentItem content = new RewardContentItem(item);

                model.Icon = UIDataUtils.GetRewardIcon(content);
                // The x prefix is added here, so 50 becomes "x50"; Init is not called, so each
                // model's Dir stays at its default.
                model.Amount = $"x{content.amount}";
                model.rewardItem = content;
            }
            PageHepler.RemoveMoreoutItem(index, RewardList);

            RefreshState();
        }

        private void RefreshState()
        {
            // Maps the task state to the int bound to State: Expired 0, Received 1, Incompleted 2,
            // Completable 3; any other state leaves State unchanged.
            var state = ProfileMgr.AnyRechargeProfile.GetRewardTaskState();
            if (state == RewardTaskState.Expired)
            {
                State = 0;
            }
            else if (state == RewardTaskState.Received)
            {
                State = 1;
            }
            else if (state == RewardTaskState.Incompleted)
            {
                State = 2;
            }
            else if (state == RewardTaskState.Completable)
            {
                State = 3;
            }
        }

        public void OnTapGo()
        {
            var state = ProfileMgr.AnyRechargeProfile.GetRewardTaskState();
            // Expired and Received do nothing, Completable claims the reward, and every other
            // state, such as Incompleted, opens the diamond store.
            if (state == RewardTaskState.Expired || state == RewardTaskState.Received)
            {
                return;
            }
            else if(state == RewardTaskState.Completable)
            {
                ProfileMgr.AnyRechargeProfile.RcwTaskRwd();
            }
            else
            {
                PageHepler.ToStore(PageHepler.StoreType.Diamond);
            }
        }

        private readonly Property<string> _privateTimeProperty = new Property<string>();
        private readonly Property<string> _privateDesProperty = new Property<string>();
        private readonly Property<int> _privateStateProperty = new Property<int>();
        private readonly Collection<ActivityRewardModel> _privateRewardList = new Collection<ActivityRewardModel>();
    }
}
