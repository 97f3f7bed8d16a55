/*
 * Parses the anniversary ranking rewards from two JSON arrays, "single" and "squad". Each entry
 * has the form "rank|rewardA/rewardB". For every entry, a tuple of the rank and both rewards is
 * added. A preview list sums each reward key's amount across all ranks.
 */
using System;
using System.Collections.Generic;
using Dravinix.MiniJSON;

namespace Dravinix
{
    /// <summary>
    ///  官匹周年庆活动配置数据
    /// </summary>
    public class AnniversaryEventCfgData : TextCfgData
    {
        public override string ConfigFileName => "anniversarySquad";

        protected override void Load(string txt)
        {
            // If the text is not a JSON object, nothing is cleared and the previous lists are
            // kept.
            var config = Json.Deserialize(txt) as Dictionary<string, object>;
            if (config != null)
            {
                // The dictionary indexer throws if the key is absent. A value that is not an array
                // leaves the list empty after the clear.
                var singleRwdInfoList = config["single"] as List<object>;
                SingleRwdList.Clear();
                PreviewSingleRwdList.Clear();
                if (singleRwdInfoList != null)
                {
                    ParseInfo(singleRwdInfoList, SingleRwdList, PreviewSingleRwdList);
                }

                var squadRwdInfoList = config["squad"] as List<object>;
                SquadRwdList.Clear();
                PreviewSquadRwdList.Clear();
                if (squadRwdInfoList != null)
                {
                    ParseInfo(squadRwdInfoList, SquadRwdList, PreviewSquadRwdList);
                }
            }
        }

        private void ParseInfo(List<object> infoList, List<(int, RewardContentItem, RewardContentItem)> parseList, List<RewardContentItem> previewList)
        {
            var firstRewardTotals = new Dictionary<string, int>();
            var secondRewardTotals = new Dictionary<string, int>();
            for (int i = 0; i < infoList.Count; i++)
            {
                var cur = infoList[i];
                // Example: "1|gold:100/kt:5" gives rank 1, first reward "gold:100" and second
                // reward "kt:5".
                var rankAndRewards = cur.ToString().Split('|');
                var rewards = rankAndRewards[1].Split('/');
                parseList.Add((int.Parse(rankAndRewards[0]), new RewardContentItem(rewards[0]), new RewardContentItem(rewards[1])));
                // Amounts are summed by key. Example: gold:100 at rank 1 and gold:50 at rank 2
                // give a preview entry "gold:150".
                var keyAndCount = rewards[0].Split(':');
                if (firstRewardTotals.ContainsKey(keyAndCount[0]))
                {
                    firstRewardTotals[keyAndCount[0]] += int.Parse(keyAndCount[1]);
                }
                else
                {
                    firstRewardTotals[keyAndCount[0]] = int.Parse(keyAndCount[1]);
                }

                keyAndCount = rewards[1].Split(':');
                if (secondRewardTotals.ContainsKey(keyAndCount[0]))
                {
                    secondRewardTotals[keyAndCount[0]] += int.Parse(keyAndCount[1]);
                }
                else
                {
                    secondRewardTotals[keyAndCount[0]] = int.Parse(keyAndCount[1]);
                }
            }

            // First-reward totals are appended before second-reward totals. A key that appears in
            // both positions yields two separate preview entries.
            foreach (var pair in firstRewardTotals)
            {
                previewList.Add(new RewardContentItem(pair.Key + ":" + pair.Value));
            }

            foreach (var pair in secondRewardTotals)
            {
                previewList.Add(new RewardContentItem(pair.Key + ":" + pair.Value));
            }
        }

        public List<(int, RewardContentItem, RewardContentItem)> SingleRwdList = new List<(int, RewardContentItem, RewardContentItem)>(); //个人排行信息
        public List<(int, RewardContentItem, RewardContentItem)> SquadRwdList = new List<(int, RewardContentItem, RewardContentItem)>(); //战队排行信息
        public List<RewardContentItem> PreviewSingleRwdList = new List<RewardContentItem>(); //个人排名奖励预览
        public List<RewardContentItem> PreviewSquadRwdList = new List<RewardContentItem>(); //战队排名奖励预览
    }
}
