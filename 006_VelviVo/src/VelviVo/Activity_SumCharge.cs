/*
 * Shows the cumulative-recharge tasks of the recharge-reward period that is active at
 * ActivityManager.Now, one SumChargeModel per task in TargetList. Refresh rebuilds the list only
 * when the active period id differs from _lastId. Otherwise it only recomputes task states. While
 * the page is shown it listens for "UserProfileUpdate" and recomputes states, and it stops
 * listening on dismiss. GetState takes progress from the recharge profile and clamps it for
 * display.
 */
using Cysharp.Threading.Tasks;
using System;
using UIBinding;
using UnityEngine;
using Dravinix;
using Dravinix.BW;

namespace VelviVo
{
    [Continent(GameContinent.Prefeture)][ActivityType(ActivityType.SumCharge)]
    public class Activity_SumCharge : AbstractPage
    {
        private readonly Property<string> _privateTimeProperty = new Property<string>();
        private readonly Property<string> _privateDesProperty = new Property<string>();
        private readonly Collection<SumChargeModel> _privateTargetList = new Collection<SumChargeModel>();
        /// <summary>
        /// Id of the period TargetList was last built from. It starts at 0, so the first Refresh
        /// builds the list for any period with a non-zero id.
        /// </summary>
        private int _lastId;

        public string Time
        {
            get
            {
                return _privateTimeProperty.GetValue();
            }
            set
            {
                _privateTimeProperty.SetValue(value, false);
            }
        }

        public string Des
        {
            get
            {
                return _privateDesProperty.GetValue();
            }
            set
            {
                _privateDesProperty.SetValue(value, false);
            }
        }

        public Collection<SumChargeModel> TargetList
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
            // The listener is added after the first Refresh and removed in OnDismiss. Without that
            // pairing a dismissed page would keep recomputing states.
            Messenger.AddListener("UserProfileUpdate", RefreshState);
        }

        public override void OnDismiss(bool destroyed)
        {
            Messenger.RemoveListener("UserProfileUpdate", RefreshState);
            base.OnDismiss(destroyed);
        }

        private void Refresh()
        {
            // When no period is active, nothing is updated and the previous contents stay.
            var period = CfgDataCollection.GetSumRechargeRwdCfgData().GetActivePeriod(ActivityManager.Now);
            if (period != null)
            {
                if (_lastId != period.id)
                {
                    this.Time = MonoSingletonAC<ActivityManager>.Inst.GetActivityTime(ActivityType.SumCharge);
                    this.Des = LocalizeUtils.GetActivityDes(period.tag);
                    int itemCount = period.taskList.Count;
                    for (int i = 0; i < itemCount; ++i)
                    {
                        var item = period.taskList[i];
                        // The model for slot i is obtained from TargetList. Its reward list is
                        // refilled from the task's reward config before its state is computed.
                        var model = UIBindingHelper.GetItem<SumChargeModel>(i, TargetList);
                        MonoSingletonAC<ActivityManager>.Inst.GetActivityRewardModel(item.reward, model.RewardList);
                        GetState(model, item);
                    }
                    PageHepler.RemoveMoreoutItem(itemCount, TargetList);
                    _lastId = period.id;
                }
                else
                {
                    RefreshState();
                }
            }
        }

        /// <summary>
        /// Recomputes states for the period recorded in _lastId, pairing each existing model with
        /// the task at the same index. This relies on TargetList having been built from that same
        /// period's taskList.
        /// </summary>
        private void RefreshState()
        {
            var period = CfgDataCollection.GetSumRechargeRwdCfgData().GetPeriod(_lastId);
            int itemCount = TargetList.Count;
            for (int i = 0; i < itemCount; ++i)
            {
                var model = UIBindingHelper.GetItem<SumChargeModel>(i, TargetList);
                var item = period.taskList[i];
                GetState(model, item);
            }
        }

        /// <summary>
        /// State comes from the profile by the model's PositionIndex. The completed amount is
        /// clamped to 0..targetAmount before it is shown. For example, target 100 with 150 done
        /// gives Progress 1 and "100/100", and 30 done gives Progress 0.3 and "30/100".
        /// </summary>
        private void GetState(SumChargeModel model, RewardTaskCfgItem item)
        {
            model.State = (int)ProfileMgr.SumRechargeRwdProfile.GetActivePeriodTaskState(model.PositionIndex);

            int completedAmount = ProfileMgr.SumRechargeRwdProfile.GetActivePeriodTaskCompletedAmount(item.targetType);
            completedAmount = Mathf.Clamp(completedAmount, 0, item.targetAmount);
            model.Tip = MonoSingletonAC<ActivityManager>.Inst.GetActivityTaskTitle(ActivityType.SumCharge, "SumCharge", completedAmount, item.targetAmount);
            model.Progress = Mathf.Clamp01((float)completedAmount / item.targetAmount);
            model.ProgressStr = completedAmount.ToString() + "/" + item.targetAmount.ToString();
        }
    }
}
