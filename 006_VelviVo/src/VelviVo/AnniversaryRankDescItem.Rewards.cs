/*
 * Fills this rank entry's reward collection from a reward list. Each entry gets its icon, amount
 * and a bottom-facing bubble.
 */
using System.Collections.Generic;
using Dravinix;
using UIBinding;
using UnityEngine;

namespace VelviVo
{
	public partial class AnniversaryRankDescItem
	{
		public void SetRewards(List<RewardContentItem> rewards)
		{
			for (var i = 0; i < rewards.Count; i++)
			{
                var reward = UIBindingHelper.GetItem<ActivityRewardModel>(i, this.RewardList);
                reward.rewardItem = rewards[i];
                reward.Dir = BubbleDirection.Bottom;
                reward.Icon = UIDataUtils.GetRewardIcon(reward.rewardItem);
				reward.Amount = reward.rewardItem.amount.ToString();
			}

			// Runs even for an empty list, passing a count of 0.
			PageHepler.RemoveMoreoutItem(rewards.Count, RewardList);
		}
	}
}
