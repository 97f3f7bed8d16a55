/*
 * Binds one turntable task row. SetData reads the task's state and progress from the spring
 * festival profile and fills the icon, the texts, the reward and the progress bar. It keeps the
 * task so that OnTapReceive can send a blocked request for that task's index. When the request
 * completes, it shows a reward tip at RewardPos and reports the task through
 * GA_SpringFest_ManualTask.
 */
using UIBinding;
using UnityEngine;
using Dravinix;

namespace VelviVo
{
    public class SpringFestActTurntableTaskItem : ItemContext
    {
        /// <summary>
        /// 图标枚举，为当前用到的任务图标
        /// </summary>
        private static string[] _icons = new[]
        {
            "Icon_GeneralFight", "Icon_PSI", "Icon_Collect",
        };
        /// <summary>
        /// Set by SetData and read by OnTapReceive to choose the task index to send and the reward
        /// shown in the tip.
        /// </summary>
        private SpringFestActTurntableTaskItemData _task;

        #region UI Bindings
        private readonly UIBinding.Property<string> _privateIconProperty = new UIBinding.Property<string>();
        public string Icon
        {
            get { return _privateIconProperty.GetValue(); }
            set { _privateIconProperty.SetValue(value); }
        }
        private readonly UIBinding.Property<string> _privateTaskNameProperty = new UIBinding.Property<string>();
        public string TaskName
        {
            get { return _privateTaskNameProperty.GetValue(); }
            set { _privateTaskNameProperty.SetValue(value); }
        }
        /// <summary>
        /// Holds the RewardTaskState value as an int.
        /// </summary>
        private readonly UIBinding.Property<int> _privateStateProperty = new UIBinding.Property<int>();
        public int State
        {
            get { return _privateStateProperty.GetValue(); }
            set { _privateStateProperty.SetValue(value); }
        }
        private readonly UIBinding.Property<string> _privateDescProperty = new UIBinding.Property<string>();
        public string Desc
        {
            get { return _privateDescProperty.GetValue(); }
            set { _privateDescProperty.SetValue(value); }
        }
        private readonly UIBinding.Property<string> _privateRewardIconProperty = new UIBinding.Property<string>();
        public string RewardIcon
        {
            get { return _privateRewardIconProperty.GetValue(); }
            set { _privateRewardIconProperty.SetValue(value); }
        }
        private readonly UIBinding.Property<int> _privateRewardAmountProperty = new UIBinding.Property<int>();
        public int RewardAmount
        {
            get { return _privateRewardAmountProperty.GetValue(); }
            set { _privateRewardAmountProperty.SetValue(value); }
        }
        private readonly UIBinding.Property<float> _privateProgressProperty = new UIBinding.Property<float>();
        public float Progress
        {
            get { return _privateProgressProperty.GetValue(); }
            set { _privateProgressProperty.SetValue(value); }
        }

        private readonly UIBinding.Property<string> _privateProgressStrProperty = new UIBinding.Property<string>();
        public string ProgressStr
        {
            get { return _privateProgressStrProperty.GetValue(); }
            set { _privateProgressStrProperty.SetValue(value); }
        }
        private readonly UIBinding.Vector3Property _privateRewardPosProperty =
            new UIBinding.Vector3Property();
        public Vector3 RewardPos
        {
            get { return _privateRewardPosProperty.GetValue(); }
            set { _privateRewardPosProperty.SetValue(value); }
        }
        #endregion

        public void SetData(SpringFestActTurntableTaskItemData taskData)
        {
            // The state comes from the profile, not from the config, so calling SetData again
            // after a profile update refreshes it.
            State = (int)ProfileMgr.SpringFestActProfile.GetTurntableTaskState(taskData);
            _task = taskData;
            // _icons has three entries and is indexed directly by the task's Index, so Index has
            // to be 0, 1 or 2.
            Icon = _icons[taskData.Index];
            // The task name key is "DTN_" plus the config Desc. The description text is built from
            // Id and Amount.
            TaskName = LanguageManager.GetValue("DTN_" + taskData.Desc);
            Desc = LocalizeUtils.GetTaskDesc(taskData.Id, taskData.Amount);
            var currentProgress = ProfileMgr.SpringFestActProfile.GetTurntableTaskAmount(taskData.Index);
            RewardIcon = UIDataUtils.GetRewardIcon(taskData.Reward, false);
            RewardAmount = taskData.Reward.amount;
            // Progress is clamped to 0..1, and the text caps the current count at the target. For
            // example, 7 done of 5 gives a full bar and "5/5", and 2 of 5 gives 0.4 and "2/5".
            Progress = Mathf.Clamp01((float)currentProgress / taskData.Amount);
            ProgressStr = $"{Mathf.Min(currentProgress, taskData.Amount)}/{taskData.Amount}";
        }

        /// <summary>
        /// Sends ReceiveTurntableTaskReward as a blocked request with the stored task's Index. The
        /// tip and GA_SpringFest_ManualTask run only in the completion callback.
        /// </summary>
        private void OnTapReceive()
        {
            // 领取
            Client.BlockedRequest("SpringFestActLogic:ReceiveTurntableTaskReward", _task.Index)
                .OnRequestCompleted((result) =>
                {
                    // The tip uses the cost sprite for the reward's k2 and shows its amount,
                    // placed at RewardPos.
                    MonoSingletonAC<TipsMgr>.Inst.CreateRewardTip(UIDataUtils.GetCostSprite(_task.Reward.k2, true),
                        _task.Reward.amount.ToString(), RewardPos);
                    GA.GameAnalysis.GA_SpringFest_ManualTask(_task);
                });
        }
    }
}
