/*
 * Holds rank reward tables for up to four territory boards and resolves a rank to its reward
 * string. Each board's table maps either a single rank or an inclusive from-to range to a reward.
 * Only RankingType.BattleComPower uses these tables; other types get an empty result.
 */
using System;
using System.Collections.Generic;
using Dravinix.MiniJSON;

namespace Dravinix
{
    public class SeasonRewardCfgData : TextCfgData
    {
        /// <summary>
        /// Index 0 comes from the key territory, and indexes 1 to 3 from territory_1 to
        /// territory_3.
        /// </summary>
        private Dictionary<string,object>[] territoryRwdDicArr = new Dictionary<string, object>[4];

        public override string ConfigFileName => "seasonReward";

        protected override void Load(string text)
        {
            var dict = Json.Deserialize(text) as Dictionary<string, object>;

            for (int i = 0; i < 4; i++)
            {
                string key = i == 0 ? "territory" : $"territory_{i}";
                territoryRwdDicArr[i] = DataUtil.TryGetDictionary(dict, key);
            }
        }
        
        public Dictionary<string, object> GetRankRwds(RankingType type, int boardIdx)
        {
            Dictionary<string, object> dict = new Dictionary<string, object>();
            if (type == RankingType.BattleComPower)
            {
                // Returned as stored, so the caller gets the same dictionary held here.
                dict = territoryRwdDicArr[boardIdx];
            }
            return dict;
        }
        
        public string GetRankRangeRwd(RankingType type, int boardIdx, int rank)
        {
            Dictionary<string, object> dict = new Dictionary<string, object>();
            if (type == RankingType.BattleComPower)
            {
                // A missing table falls back to the empty dictionary, giving an empty string.
                dict = territoryRwdDicArr[boardIdx] ?? dict;
            }
            var rankStr = rank.ToString();
            foreach (var kvp in dict)
            {
                var str = kvp.Key.Split('-');
                // Single-rank keys are compared as text, and range keys like 4-10 include both
                // ends, so rank 7 matches. The first matching entry in enumeration order wins.
                if (str.Length == 1)
                {
                    if (rankStr == str[0])
                    {
                        return kvp.Value.ToString();
                    }
                    continue;
                }
                
                var fromRank = int.Parse(str[0]);
                var toRank = int.Parse(str[1]);
                if (rank >= fromRank && rank <= toRank)
                {
                    return kvp.Value.ToString();
                }
            }
			
            return "";
        }
        
        public string GetRankRwd(RankingType type, int board, int rank)
        {
            return GetRankRangeRwd(type, board, rank);
        }
    }
}
