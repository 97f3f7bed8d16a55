/*
 * Binds one team-score reward tier. SetData reads the claim state from the activity profile and
 * compares the team's shared holiday score with the tier's target to build a progress bar and
 * counter. It then fills the reward models. OnTapBtn sends a claim only when the state is
 * receivable, using the tier index that SetData stored, and logs analytics once the request
 * completes.
 */
using System;
using UIBinding;
using UnityEngine;
using Dravinix;

namespace VelviVo
{
    public class ChristmasActContributionTeamRewardItem : ItemContext
    {
        ChristmasActContributionTeamRewardItemData _data;

        public int State { get { return _privateStateProperty.GetValue(); } set { _privateStateProperty.SetValue(value); } }

        public string Desc { get { return _privateDescProperty.GetValue(); } set { _privateDescProperty.SetValue(value); } }

        public float Progress { get { return _privateProgressProperty.GetValue(); } set { _privateProgressProperty.SetValue(value); } }

        public string ProgressStr { get { return _privateProgressStrProperty.GetValue(); } set { _privateProgressStrProperty.SetValue(value); } }

        public Collection<ActivityRewardModel> RewardList => _privateRewardList;

        public void SetData(ChristmasActContributionTeamRewardItemData data)
        {
            // The state is stored as an int for binding, and OnTapBtn compares it against
            // RewardTaskState.
            State = (int)ProfileMgr.ChristmasActProfile.GetContributionTeamRewardState(data);

            _data = data;
            Desc = LanguageManager.GetValue("TeamScore") + string.Format("<color=#3E5289>{0}</color>", data.Score);

            int amount = ProfileMgr.TeamProfile.ChristmasScore;
            // The float division keeps the fraction, and Clamp01 caps it at 1 once the team passes
            // the target, so 1500 of 1000 gives 1.
            Progress = Mathf.Clamp01(amount / (float)data.Score);
            // The displayed count is capped as well, so 1500 of 1000 shows "1000/1000".
            ProgressStr = string.Format("{0}/{1}", Mathf.Min(amount, data.Score), data.Score);

            for (int i = 0; i < data.Rewards.Count; ++i)
            {
                RewardContentItem reward = data.Rewards[i];
                ActivityRewardModel rewardModel = RewardList.GetOrAddItem(i);
                // The icon is resolved from resId here, while the rank reward row passes the whole
                // reward item.
                rewardModel.Icon = UIDataUtils.GetRewardIcon(reward.resId);
                rewardModel.Amount = string.Format("x{0}", reward.amount);
                rewardModel.rewardItem = reward;
            }
        }

        void OnTapBtn()
        {
            if (State == (int)RewardTaskState.Receivable)
            {
                // The analytics event is logged in the completion callback, with the tier's target
                // score.
                Client.BlockedRequest("ChristmasActLogic:ReceiveContributionTeamReward", _data.Index).OnRequestCompleted((result) =>
                {
                    GA.GameAnalysis.GA_ChristmasAct_ReceiveTeamReward(_data.Score);
                });
            }
        }

        readonly Property<int> _privateStateProperty = new Property<int>();
        readonly Property<string> _privateDescProperty = new Property<string>();
        readonly Property<float> _privateProgressProperty = new Property<float>();
        readonly Property<string> _privateProgressStrProperty = new Property<string>();
        readonly Collection<ActivityRewardModel> _privateRewardList = new Collection<ActivityRewardModel>();
    }
}
