/*
 * Binds one task row of the tree-task popup. SetUp takes the state and current count from the
 * activity profile, builds the description with the target highlighted, clamps the progress, and
 * stores the single reward both in the model and in a field. OnTapBtn branches on the state. A
 * receivable task sends a claim and, on success, shows the stored reward and logs analytics, while
 * an unfinished task jumps to where it can be done.
 */
using System;
using System.Collections.Generic;
using UIBinding;
using UnityEngine;
using Dravinix;

namespace VelviVo
{
    public class ChristmasActTreeTaskItem : ItemContext
    {
        ChristmasActTreeTaskItemData _data;
        RewardContentItem _reward;

        public int State { get { return _privateStateProperty.GetValue(); } set { _privateStateProperty.SetValue(value); } }

        public string Desc { get { return _privateDescProperty.GetValue(); } set { _privateDescProperty.SetValue(value); } }

        public float Progress { get { return _privateProgressProperty.GetValue(); } set { _privateProgressProperty.SetValue(value); } }

        public string ProgressStr { get { return _privateProgressStrProperty.GetValue(); } set { _privateProgressStrProperty.SetValue(value); } }

        public Collection<ActivityRewardModel> RewardList => _privateRewardList;


        public void SetUp(ChristmasActTreeTaskItemData data)
        {
            State = (int)ProfileMgr.ChristmasActProfile.GetTreeTaskState(data);

            _data = data;
            // The target amount is passed together with a color, so the description highlights it.
            Desc = LocalizeUtils.GetTaskDesc(data.Id, data.Amount, "#3E5289");

            int amount = ProfileMgr.ChristmasActProfile.GetTreeTaskAmount(data);
            // For example, 3 of 5 gives 0.6 and "3/5", while 7 of 5 gives 1 and "5/5".
            Progress = Mathf.Clamp01(amount / (float)data.Amount);
            ProgressStr = string.Format("{0}/{1}", Mathf.Min(amount, data.Amount), data.Amount);

            // Each task carries one reward, so only slot 0 is used.
            ActivityRewardModel rewardModel = RewardList.GetOrAddItem(0);
            rewardModel.Icon = UIDataUtils.GetRewardIcon(data.Reward.resId);
            rewardModel.Amount = string.Format("x{0}", data.Reward.amount);
            // The reward is kept in a field so the success callback can show the same reward after
            // the request returns.
            _reward = data.Reward;
            rewardModel.rewardItem = _reward;
        }

        void OnTapBtn()
        {
            if (State == (int)RewardTaskState.Receivable)
            {
                // This uses OnRequestSuccess, so the reward popup and analytics appear only when
                // the claim succeeds.
                Client.BlockedRequest("ChristmasActLogic:ReceiveTreeTaskReward", _data.Index).OnRequestSuccess((result) =>
                {
                    PageHepler.Workflow_ShowRewardBalance(new List<RewardContentItem> { _reward }, null, null);
                    GA.GameAnalysis.GA_ChristmasAct_ReceiveTreeTaskReward(_data);
                });
            }
            else if (State == (int)RewardTaskState.Unfinish)
            {
                // On any state other than receivable or unfinished, a tap does nothing.
                PageHepler.TaskJumpTo(_data.Id);
            }
        }

        readonly Property<int> _privateStateProperty = new Property<int>();
        readonly Property<string> _privateDescProperty = new Property<string>();
        readonly Property<float> _privateProgressProperty = new Property<float>();
        readonly Property<string> _privateProgressStrProperty = new Property<string>();
        readonly Collection<ActivityRewardModel> _privateRewardList = new Collection<ActivityRewardModel>();
    }
}
