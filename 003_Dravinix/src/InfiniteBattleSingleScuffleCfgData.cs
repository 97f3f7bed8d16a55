/*
 * Reads the single-scuffle mode's JSON config into numeric settings and a list of rank-ranged
 * reward bands, then maps a final rank to its band. Load has to run before
 * CheckBattlePlayerReward, which iterates the list that Load creates.
 */
using System.Collections.Generic;
using Dravinix.MiniJSON;

namespace Dravinix
{
    public class InfiniteBattleSingleScuffleCfgData : TextCfgData
    {
        public override string ConfigFileName { get { return "infiniteBattleSingleScuffle"; } }
        /// <summary>
        /// Load overwrites each of these, so the initial values only apply before a load.
        /// </summary>
        public int MinSelectPlaneCnt = 2;
        public int MaxSelectPlaneCnt = 6;
        public float Damage2BattleScore = 0.1f;
        public int KillScore;
        public int KillGold;
        public int AliveInBattleEndAddScore = 3;
        /// <summary>
        /// Filled in JSON order by Load, and each band covers StartRank through EndRank inclusive.
        /// </summary>
        private List<InfiniteReward> InfiniteBattlePlayerRewardList;

        protected override void Load(string cfgDataContent)
        {
            var allValue = Json.Deserialize(cfgDataContent) as Dictionary<string, object>;

            MinSelectPlaneCnt = allValue.GetInt("minPlaneCnt");
            MaxSelectPlaneCnt = allValue.GetInt("maxPlaneCnt");
            Damage2BattleScore = allValue.GetFloat("damage2Score");
            KillScore = allValue.GetInt("killScore");
            KillGold = allValue.GetInt("killGold");
            AliveInBattleEndAddScore = allValue.GetInt("aliveScore");

            InfiniteBattlePlayerRewardList = new List<InfiniteReward>();
            // "battlePlayerRewards" must be an array of objects; the "rwd" string in each is split
            // on commas into RewardContentItem entries, and an empty string means no items.
            foreach (var value in allValue["battlePlayerRewards"] as List<object>)
            {
                var rewardVal = value as Dictionary<string, object>;
                var rewardData = new InfiniteReward();
                rewardData.StartRank = rewardVal.GetInt("s");
                rewardData.EndRank = rewardVal.GetInt("e");
                rewardData.RewardScore = rewardVal.GetInt("sc");
                rewardData.RewardContentItems = new List<RewardContentItem>();
                var rewardItemList = rewardVal["rwd"].ToString();
                if (!string.IsNullOrEmpty(rewardItemList))
                {
                    foreach (var item in rewardItemList.Split(','))
                    {
                        var rewardContentItem = new RewardContentItem(item);
                        rewardData.RewardContentItems.Add(rewardContentItem);
                    }
                }

                InfiniteBattlePlayerRewardList.Add(rewardData);
            }
        }

        /// <summary>
        /// Example: with bands 1-1 and 2-5, rank 3 gets the second band; the first match in file
        /// order wins, and a rank outside every band returns null.
        /// </summary>
        public InfiniteReward CheckBattlePlayerReward(int rank)
        {
            foreach (var item in InfiniteBattlePlayerRewardList)
            {
                if (item.StartRank <= rank && rank <= item.EndRank)
                {
                    return item;
                }
            }
            return null;
        }
    }
}
