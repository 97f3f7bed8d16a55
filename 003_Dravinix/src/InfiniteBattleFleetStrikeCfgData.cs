/*
 * Reads the fleet-strike mode's JSON config into plain fields, a list of rank-ranged reward bands
 * and a two-level kill score table, then answers lookups from them. Load must run before
 * CheckBattlePlayerReward, because the reward list is only created there. The kill score table is
 * keyed first by a category string and then by a key built by GetShipUnitKey from two SpecificType
 * values. GetKillShipUnitScore falls back to 0 when either level is missing.
 */
using System.Collections.Generic;
using Dravinix.MiniJSON;

namespace Dravinix
{
    public class InfiniteBattleFleetStrikeCfgData : TextCfgData
    {
        public override string ConfigFileName { get { return "infiniteBattleFleetStrike"; } }
        /// <summary>
        /// Load assigns every one of these settings from the JSON, so these initial values only
        /// hold until a load runs.
        /// </summary>
        public int MinSelectPlaneCnt = 2;
        public int MaxSelectPlaneCnt = 6;
        public float Damage2BattleScore = 0.1f;
        public int KillScore;
        public int KillGold;
        public int AutoRepairWaitingTime { get; private set; }
        public int AutoRepairNeedTime { get; private set; }
        public int AutoRepairInterruptTime { get; private set; }
        public int AircraftScore { get; private set; }
        public int DestroyerScore { get; private set; }
        public int ExtraWinnerGold { get; private set; }
        public int ExtraWinnerScore { get; private set; }
        public int ExtraLoserGold { get; private set; }
        public int ExtraLoserScore { get; private set; }

        /// <summary>
        /// Holds reward bands in file order, each covering StartRank through EndRank inclusive.
        /// </summary>
        private List<InfiniteReward> InfiniteBattlePlayerRewardList;
        /// <summary>
        /// Outer key is the category passed to GetKillShipUnitScore; the inner key is a ship unit
        /// key such as "A-C".
        /// </summary>
        private readonly Dictionary<string, Dictionary<string, int>> _killShipUnitScoreDict = new Dictionary<string, Dictionary<string, int>>();

        protected override void Load(string cfgDataContent)
        {
            var allValue = Json.Deserialize(cfgDataContent) as Dictionary<string, object>;

            MinSelectPlaneCnt = allValue.GetInt("minPlaneCnt");
            MaxSelectPlaneCnt = allValue.GetInt("maxPlaneCnt");
            Damage2BattleScore = allValue.GetFloat("damage2Score");
            KillScore = allValue.GetInt("killScore");
            KillGold = allValue.GetInt("killGold");
            AutoRepairWaitingTime = allValue.GetInt("fixWaitTime");
            AutoRepairNeedTime = allValue.GetInt("fixTime");
            AutoRepairInterruptTime = allValue.GetInt("fixInterruptTime");
            AircraftScore = allValue.GetInt("acs");
            DestroyerScore = allValue.GetInt("ds");
            ExtraWinnerGold = allValue.GetInt("winGold");
            ExtraWinnerScore = allValue.GetInt("winScore");
            ExtraLoserGold = allValue.GetInt("loseGold");
            ExtraLoserScore = allValue.GetInt("loseScore");

            InfiniteBattlePlayerRewardList = new List<InfiniteReward>();
            // The "battlePlayerRewards" entry must be a JSON array of objects, and each object
            // becomes one reward band.
            foreach (var value in allValue["battlePlayerRewards"] as List<object>)
            {
                var rewardVal = value as Dictionary<string, object>;
                var rewardData = new InfiniteReward();
                rewardData.StartRank = rewardVal.GetInt("s");
                rewardData.EndRank = rewardVal.GetInt("e");
                rewardData.RewardScore = rewardVal.GetInt("sc");
                rewardData.RewardContentItems = new List<RewardContentItem>();
                // "rwd" holds comma-separated entries, and each one is passed to
                // RewardContentItem's constructor; an empty string leaves the band with no items.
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

            // "sc" is cast with as, so a missing or non-object value reaches LoadScoreDict as null
            // and the previous table stays in place.
            LoadScoreDict(allValue["sc"] as Dictionary<string, object>);
            var shipAttr = new ShipIslandAttr();
        }

        private void LoadScoreDict(Dictionary<string, object> scoreData)
        {
            // Null input keeps the existing table; any other input rebuilds it from scratch.
            if (scoreData != null)
            {
                _killShipUnitScoreDict.Clear();
                foreach (var kvp in scoreData)
                {
                    // Entries whose value is not a JSON object are skipped.
                    if (kvp.Value is Dictionary<string, object> valueDict)
                    {
                        var typeDict = new Dictionary<string, int>();
                        foreach (var valuePair in valueDict)
                        {
                            // Convert.ToInt32 rounds fractional JSON numbers to an integer and
                            // throws on non-numeric text.
                            typeDict[valuePair.Key] = System.Convert.ToInt32(valuePair.Value);
                        }
                        _killShipUnitScoreDict[kvp.Key] = typeDict;
                    }
                }
            }
        }

        /// <summary>
        /// Example: shipType Destroyer with specificType Missile builds "D-M", and that key is
        /// looked up under cat; an unknown category or key gives 0.
        /// </summary>
        public int GetKillShipUnitScore(string cat, SpecificType specificType, SpecificType shipType)
        {
            if (_killShipUnitScoreDict.TryGetValue(cat, out var typeDict))
            {
                var key = GetShipUnitKey(specificType, shipType);
                if (typeDict.TryGetValue(key, out var score))
                {
                    return score;
                }
            }
            return 0;
        }

        /// <summary>
        /// The ship part comes first and the specific suffix second; values outside the listed
        /// cases add nothing, so Aircraft with an unlisted specific type gives "A", and two
        /// unlisted types give an empty key.
        /// </summary>
        private string GetShipUnitKey(SpecificType specificType, SpecificType shipType)
        {
            string key = string.Empty;
            switch (shipType)
            {
                case SpecificType.Aircraft:
                    key = "A";
                    break;
                case SpecificType.Destroyer:
                    key = "D";
                    break;
            }

            switch (specificType)
            {
                case SpecificType.Cruiser:
                    key += "-C";
                    break;
                case SpecificType.Missile:
                    key += "-M";
                    break;
                case SpecificType.Guider:
                    key += "-I";
                    break;
            }
            return key;
        }

        /// <summary>
        /// Bands are scanned in file order, so where ranges overlap the earlier band wins; a rank
        /// in no band gives null.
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
