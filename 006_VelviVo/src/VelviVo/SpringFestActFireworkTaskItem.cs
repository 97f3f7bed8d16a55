using UIBinding;
using UnityEngine;
using UnityEngine.UI;
using Dravinix;
using GA;

namespace VelviVo
{
    /// <summary>
    /// 烟火游戏任务
    /// </summary>
    public class SpringFestActFireworkTaskItem : ItemContext
    {
        private SpringFestActFireworkTaskItemData _task = null;
        public int State { get => _privateStateProperty.GetValue(); set => _privateStateProperty.SetValue(value); }
        private readonly Property<int> _privateStateProperty = new Property<int>();

        public string Desc { get => _privateDescProperty.GetValue(); set => _privateDescProperty.SetValue(value); }
        private readonly Property<string> _privateDescProperty = new Property<string>();

        public float Progress { get => _privateProgressProperty.GetValue(); set => _privateProgressProperty.SetValue(value); }
        private readonly Property<float> _privateProgressProperty = new Property<float>();

        public string ProgressStr { get => _privateProgressStrProperty.GetValue(); set => _privateProgressStrProperty.SetValue(value); }
        private readonly Property<string> _privateProgressStrProperty = new Property<string>();

        public Collection<ActivityRewardModel> RewardList => _privateRewardList;
        private readonly Collection<ActivityRewardModel> _privateRewardList = new Collection<ActivityRewardModel>();

        public void SetData(SpringFestActFireworkTaskItemData taskData)
        {
            // State is stored as an int for binding, so compare it against the enum cast to int.
            State = (int)ProfileMgr.SpringFestActProfile.GetFireworkTaskState(taskData);

            _task = taskData;
            Desc = LocalizeUtils.GetTaskDesc(taskData.Id, taskData.Amount, "#3E5289");
            var clickCount = ProfileMgr.SpringFestActProfile.GetFireworkTaskAmount(taskData.Index);
            // Progress is capped at 1 and the text at the goal, so 7 clicks out of 5 shows 1 and
            // "5/5".
            Progress = Mathf.Clamp01((float)clickCount / taskData.Amount);
            ProgressStr = $"{Mathf.Min(clickCount, taskData.Amount)}/{taskData.Amount}";

            // There is a single reward cell at index 0, and it is reused on each refresh.
            var rewardModles = CollectEx.GetOrAddItem(RewardList, 0);
            rewardModles.Icon = UIDataUtils.GetRewardIcon(taskData.Reward, false);
            rewardModles.Amount = $"x{taskData.Reward.amount}";
            rewardModles.rewardItem = taskData.Reward;
        }

        void OnTapBtn()
        {
            // Idle jumps to where the task can be done, and Finish claims from the server. Any
            // other state does nothing.
            if(State == (int)RewardTaskState.Idle)
            {
                PageHepler.TaskJumpTo(_task.Id);
                return;
            }
            if (State == (int)RewardTaskState.Finish)
            {
                // The reward popup and analytics run only when the request succeeds.
                var req = Client.BlockedRequest("SpringFestActLogic:ReceiveFireworkTaskReward", _task.Index);
                req.OnRequestSuccess((JsonRPCResult result) =>
                {
                    PageHepler.Workflow_ShowRewardBalance(new System.Collections.Generic.List<RewardContentItem>() { _task.Reward });
                    GameAnalysis.GA_SpringFest_FireworkTask(_task);
                });
            }
        }
    }
}
