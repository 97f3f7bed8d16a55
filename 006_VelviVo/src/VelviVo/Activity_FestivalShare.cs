/*
 * Shows the festival sharing task for the period active at ActivityManager.Now: its time,
 * description and rewards, today's share progress and the task state. Its single button either
 * leaves the page or claims the reward. Refresh reloads the texts and reward list only when the
 * active period's id differs from _lastId, and it always finishes with RefreshState. RefreshState
 * also runs on each "UserProfileUpdate" while the page is shown and recomputes progress and State
 * from the profile. OnTapGo branches on State, so it relies on RefreshState having run.
 */
using UIBinding;
using UnityEngine;
using Dravinix;

namespace VelviVo
{
    public class Activity_FestivalShare : AbstractPage
    {
        public string Time
        {
            get
            {
                return this._privateTimeProperty.GetValue();
            }
            set
            {
                this._privateTimeProperty.SetValue(value, false);
            }
        }

        public string Des
        {
            get
            {
                return this._privateDesProperty.GetValue();
            }
            set
            {
                this._privateDesProperty.SetValue(value, false);
            }
        }

        public int State
        {
            get
            {
                return this._privateStateProperty.GetValue();
            }
            set
            {
                this._privateStateProperty.SetValue(value, false);
            }
        }

        public float Progress
        {
            get
            {
                return this._privateProgressProperty.GetValue();
            }
            set
            {
                this._privateProgressProperty.SetValue(value, false);
            }
        }

        public string ProgressStr
        {
            get
            {
                return this._privateProgressStrProperty.GetValue();
            }
            set
            {
                this._privateProgressStrProperty.SetValue(value, false);
            }
        }

        public UIBinding.Collection<ActivityRewardModel> RewardList
        {
            get
            {
                return this._privateRewardList;
            }
        }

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
        /// Id of the period whose texts and rewards were last loaded. It starts at 0, so any period
        /// with a different id causes a full load.
        /// </summary>
        private int _lastId = 0;
        private void Refresh()
        {
            RewardSharePeriod item = CfgDataCollection.GetFestivalShareRwdCfgData().GetActivePeriod(ActivityManager.Now);
            if (item != null)
            {
                // While the same period is still active, Time, Des and RewardList are left alone
                // and only the progress and state are updated.
                if (item.id != _lastId)
                {
                    Time = MonoSingletonAC<ActivityManager>.Inst.GetActivityTime(ActivityType.FestivalShare);
                    Des = LocalizeUtils.GetActivityDes(item.tag);
                    MonoSingletonAC<ActivityManager>.Inst.GetActivityRewardModel(item.reward, RewardList);
                    // Runs before _lastId is updated. RefreshState looks up the active period
                    // again on its own.
                    RefreshState();
                    _lastId = item.id;
                }
                else
                    RefreshState();
            }
        }

        private void RefreshState()
        {
            // Looks up the period again instead of keeping it, so a profile update after the
            // period changes reads the new target count.
            RewardSharePeriod item = CfgDataCollection.GetFestivalShareRwdCfgData().GetActivePeriod(ActivityManager.Now);
            if (item != null)
            {
                int target = item.targetCount;
                int cur = ProfileMgr.FestivalShareRwdProfile.GetTodaySharedCount();
                // Caps the shown count at the target. For example, 5 shares against a target of 3
                // shows "3/3" and a full bar.
                cur = Mathf.Min(cur, target);
                // The profile's task state is cast to int. OnTapGo treats 0 as not done and 1 as
                // ready to claim.
                State = (int)ProfileMgr.FestivalShareRwdProfile.GetActivePeriodTaskState();
                // Example: 2 shares against a target of 4 gives 0.5. Clamp01 keeps the bar within
                // 0..1.
                Progress = Mathf.Clamp01((float)cur / target);
                ProgressStr = cur + "/" + target;
            }
        }

        public void OnTapGo()
        {
            // State 0 hides the map page, calls CameraCloseUp.Action(false) and closes the
            // activity page. Any state other than 0 or 1 does nothing.
            if (State == 0)
            {
                PageHepler.HideMapPage();
                MonoSingleton<CameraCloseUp>.Inst.Action(false);
                MonoSingletonAC<ActivityManager>.Inst.CloseOAPage(false);
            }
            else if (State == 1)
            {
                // State is not changed here. It updates only when RefreshState next runs, for
                // example on a "UserProfileUpdate" message.
                ProfileMgr.FestivalShareRwdProfile.ReceiveActivePeriodReward();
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
