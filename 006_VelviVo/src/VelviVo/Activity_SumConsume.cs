/*
 * Shows the cumulative-consumption tasks of the consume-reward period active at
 * ActivityManager.Now as SumConsumeModel rows in TargetList. Refresh rebuilds rows, rewards and
 * description only when the active period id differs from _lastId. Otherwise it recomputes states.
 * A "UserProfileUpdate" listener, added on bring-in and removed on dismiss, also recomputes
 * states. GetState also records each task's consumption type on its row, which the row's Go button
 * uses.
 */
using Cysharp.Threading.Tasks;
using System;
using UIBinding;
using UnityEngine;
using Dravinix;
using Dravinix.BW;

namespace VelviVo
{
    [Continent(GameContinent.Prefeture)][ActivityType(ActivityType.SumConsume)]
    public class Activity_SumConsume : AbstractPage
    {
        private readonly Property<string> _privateTimeProperty = new Property<string>();
        private readonly Property<string> _privateDesProperty = new Property<string>();
        private readonly Collection<SumConsumeModel> _privateTargetList = new Collection<SumConsumeModel>();
        /// <summary>
        /// Id of the period the rows were built from. It starts at 0, so the first Refresh builds
        /// rows for any period with a non-zero id.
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

        public Collection<SumConsumeModel> TargetList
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
            // The subscription lasts from bring-in until OnDismiss removes it.
            Messenger.AddListener("UserProfileUpdate", RefreshState);
        }

        public override void OnDismiss(bool destroyed)
        {
            Messenger.RemoveListener("UserProfileUpdate", RefreshState);
            base.OnDismiss(destroyed);
        }

        private void Refresh()
        {
            // With no active period the page keeps whatever it showed before.
            var period = CfgDataCollection.GetSumConsumeRwdCfgData().GetActivePeriod(ActivityManager.Now);
            if (period != null)
            {
                if (_lastId != period.id)
                {
                    this.Time = MonoSingletonAC<ActivityManager>.Inst.GetActivityTime(ActivityType.SumConsume);
                    this.Des = LocalizeUtils.GetActivityDes(period.tag);
                    int itemCount = period.taskList.Count;
                    for (int i = 0; i < itemCount; ++i)
                    {
                        var model = UIBindingHelper.GetItem<SumConsumeModel>(i, TargetList);
                        var item = period.taskList[i];
                        MonoSingletonAC<ActivityManager>.Inst.GetActivityRewardModel(item.reward, model.RewardList);
                        GetState(model, item);
                    }
                    // Called with the number of tasks after the loop has filled slots
                    // 0..itemCount-1.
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
        /// If the period recorded in _lastId is no longer found, nothing is updated. Otherwise each
        /// existing row is refreshed from the task at the same index.
        /// </summary>
        private void RefreshState()
        {
            var period = CfgDataCollection.GetSumConsumeRwdCfgData().GetPeriod(_lastId);
            if(period != null)
            {
                int itemCount = TargetList.Count;
                for (int i = 0; i < itemCount; ++i)
                {
                    var model = UIBindingHelper.GetItem<SumConsumeModel>(i, TargetList);
                    var item = period.taskList[i];
                    GetState(model, item);
                }
            }
        }

        /// <summary>
        /// The completed amount is clamped to 0..targetAmount. For example, target 50 with 20 done
        /// gives Progress 0.4 and "20/50". The localized consumption name is passed as an extra
        /// argument to the tip text.
        /// </summary>
        private void GetState(SumConsumeModel model, RewardTaskCfgItem item)
        {
            model.State = (int)ProfileMgr.SumConsumeRwdProfile.GetActivePeriodTaskState(model.PositionIndex);

            int completedAmount = ProfileMgr.SumConsumeRwdProfile.GetActivePeriodTaskCompletedAmount(item.targetType);
            string consumeName = LocalizeUtils.GetActivityConsumeCostName(item.targetType);
            completedAmount = Mathf.Clamp(completedAmount, 0, item.targetAmount);
            model.Tip = MonoSingletonAC<ActivityManager>.Inst.GetActivityTaskTitle(ActivityType.SumConsume, "SumConsume", completedAmount, item.targetAmount, consumeName);
            model.Progress = Mathf.Clamp01((float)completedAmount / item.targetAmount);
            // Stored so SumConsumeModel.OnTapBtn can pass it to ToLabPage.
            model.ConsumeType = item.targetType;
            model.ProgressStr = completedAmount.ToString() + "/" + item.targetAmount.ToString();
        }
    }
}
