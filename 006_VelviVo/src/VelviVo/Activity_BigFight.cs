/*
 * Shows the active period of an activity as a list of targets, each with a tip, a state, a
 * progress bar and rewards. Activity_BigFight looks up the period that is active at
 * ActivityManager.Now. When that period's id differs from the one it last built, it rebuilds every
 * BigFightModel. Otherwise it only recomputes state and progress, which is also what every
 * "UserProfileUpdate" message triggers. Each BigFightModel's button either leads to the main page
 * (state 0) or claims the reward at its position (state 1).
 */
using UIBinding;
using UnityEngine;
using Dravinix;

namespace VelviVo
{
    public class BigFightModel : ItemContext
    {
        private readonly Property<string> _privateTipProperty = new Property<string>();

        public string Tip
        {
            get
            {
                return this._privateTipProperty.GetValue();
            }
            set
            {
                this._privateTipProperty.SetValue(value, false);
            }
        }

        private readonly IntProperty _privateStateProperty = new IntProperty();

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

        private readonly FloatProperty _privateProgressProperty = new FloatProperty();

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

        private readonly Property<string> _privateProgressStrProperty = new Property<string>();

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

        public string limitType;
        public string limitVal;

        private readonly Collection<ActivityRewardModel> _privateRewardList = new Collection<ActivityRewardModel>();

        public Collection<ActivityRewardModel> RewardList
        {
            get
            {
                return _privateRewardList;
            }
        }

        /// <summary>
        /// In state 0, it moves to the main page with "C01" only when a main page exists and its
        /// current plane is owned, and it closes the activity page in every case. In state 1, it
        /// claims the reward for this row's PositionIndex. In any other state, the tap does
        /// nothing.
        /// </summary>
        public void OnTapBtn()
        {
            if (State == 0)
            {
                MainPage mainPage = PageMgr.GetExistedPage("MainPage") as MainPage;
                if (mainPage != null && ProfileMgr.PlaneProfile.IsPlaneOwned(mainPage.CurrentPlane))
                {
                    PageHepler.ToMainPage("C01", "");    
                }
                MonoSingletonAC<ActivityManager>.Inst.CloseOAPage(true);
            }
            else if (State == 1)
            {
                ProfileMgr.BigFightRwdProfile.ReceiveActivePeriodReward(PositionIndex);
            }
        }
    }
    public class Activity_BigFight : AbstractPage
    {
        /// <summary>
        /// Id of the period the list was last built for. It starts at 0, so the first Refresh with
        /// an active period whose id is not 0 builds the full list.
        /// </summary>
        private int _lastId;

        private readonly Property<string> _privateTimeProperty = new Property<string>();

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

        private readonly Property<string> _privateDesProperty = new Property<string>();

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

        private readonly Collection<BigFightModel> _privateTargetList = new Collection<BigFightModel>();

        public Collection<BigFightModel> TargetList
        {
            get
            {
                return _privateTargetList;
            }
        }

        public override void OnCreate()
        {
        }

        public override void OnBringIn()
        {
            Refresh();
            // Profile updates only recompute states for the period already built; they never
            // rebuild the rows.
            Messenger.AddListener("UserProfileUpdate", RefreshState);
        }

        public override void OnDismiss(bool destroyed)
        {
            Messenger.RemoveListener("UserProfileUpdate", RefreshState);
            base.OnDismiss(destroyed);
        }

        /// <summary>
        /// When no period is active, nothing on the page changes.
        /// </summary>
        private void Refresh()
        {
            RewardTaskPeriod activePeriod = CfgDataCollection.GetBigFightRwdCfgData().GetActivePeriod(ActivityManager.Now);
            if (activePeriod != null)
            {
                if (_lastId != activePeriod.id)
                {
                    Time = MonoSingletonAC<ActivityManager>.Inst.GetActivityTime(ActivityType.BigFight);
                    Des = LocalizeUtils.GetActivityDes(activePeriod.tag);
                    int count = activePeriod.taskList.Count;
                    for (int i = 0; i < count; i++)
                    {
                        // Tasks in this period are expected to be FightRewardTaskCfgItem; the
                        // as-cast gives null for any other task type.
                        FightRewardTaskCfgItem fightRewardTaskCfgItem = activePeriod.taskList[i] as FightRewardTaskCfgItem;
                        BigFightModel item = UIBindingHelper.GetItem(i, TargetList);
                        item.limitType = fightRewardTaskCfgItem.limitType;
                        item.limitVal = fightRewardTaskCfgItem.limitValue;

                        MonoSingletonAC<ActivityManager>.Inst.GetActivityRewardModel(fightRewardTaskCfgItem.reward, item.RewardList);
                        GetState(item, fightRewardTaskCfgItem);
                    }
                    // Passes the task count on, so rows left from a period with more tasks do not
                    // stay in the list.
                    PageHepler.RemoveMoreoutItem(count, TargetList);
                    // Recorded only after the build, so later calls for the same period take the
                    // cheaper RefreshState path.
                    _lastId = activePeriod.id;
                }
                else
                {
                    RefreshState();
                }
            }
        }

        /// <summary>
        /// Pairs row i with task i of the period last built. This relies on TargetList and that
        /// period's task list having the same length and order.
        /// </summary>
        private void RefreshState()
        {
            RewardTaskPeriod period = CfgDataCollection.GetBigFightRwdCfgData().GetPeriod(_lastId);
            int count = TargetList.Count;
            for (int i = 0; i < count; i++)
            {
                BigFightModel item = UIBindingHelper.GetItem(i, TargetList);
                RewardTaskCfgItem task = period.taskList[i];
                GetState(item, task);
            }
        }

        private void GetState(BigFightModel model, RewardTaskCfgItem item)
        {
            // The state comes from the profile by row position, while the completed count comes by
            // target type, so rows with the same target type share one count.
            model.State = (int)ProfileMgr.BigFightRwdProfile.GetActivePeriodTaskState(model.PositionIndex);
            int completedAmount = ProfileMgr.BigFightRwdProfile.GetActivePeriodTaskCompletedAmount(item.targetType);
            // Example: 7 completed against a target of 5 is clamped to 5, which gives Progress 1
            // and "5/5"; a negative count becomes 0.
            completedAmount = Mathf.Clamp(completedAmount, 0, item.targetAmount);
            model.Tip = MonoSingletonAC<ActivityManager>.Inst.GetActivityTaskTitle(ActivityType.BigFight, item.targetType, completedAmount, item.targetAmount);
            model.Progress = Mathf.Clamp01((float)completedAmount / (float)item.targetAmount);
            model.ProgressStr = completedAmount + "/" + item.targetAmount;
        }
    }
}
