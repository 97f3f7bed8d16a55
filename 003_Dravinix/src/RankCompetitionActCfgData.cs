/*
 * Parses the ranked-competition JSON into one RankCompetitionActCfgItem per activity key. Each
 * item is paired with its level-reward block and its temporary rank-reward block. The class then
 * reports which activity is currently open. Load must run before either lookup, because both read
 * the list that Load fills.
 */
using System.Collections.Generic;
using UnityEngine;
namespace Dravinix
{
    /// <summary>
    /// 排位赛配置表
    /// </summary>
    public class RankCompetitionActCfgData : TextCfgData
    {
        public override string ConfigFileName => "rankCompetitionActData";

        private List<RankCompetitionActCfgItem> ActCfgItems =
            new List<RankCompetitionActCfgItem>();

        protected override void Load(string cfgDataContent)
        {
            var dict = MiniJSON.Json.Deserialize(cfgDataContent) as Dictionary<string, object>;
            var actListDict = dict["actList"] as Dictionary<string, object>;
            var actRwdDict = dict["levelRwdList"] as Dictionary<string, object>;
            var tmpRankRwdDict = dict["rankRwdList"] as Dictionary<string, object>;
            // Clearing first makes a reload replace the previous activities instead of appending
            // to them.
            ActCfgItems.Clear();
            foreach (var keyValuePair in actListDict)
            {
                var actId = int.Parse(keyValuePair.Key);
                var actCfgArr = keyValuePair.Value as Dictionary<string, object>;
                // An activity without its own level-reward entry falls back to the block under key
                // "0"; e.g. activity "7" missing from levelRwdList reuses levelRwdList["0"].
                var actualRwdCfgKey = actRwdDict.ContainsKey(keyValuePair.Key) ? keyValuePair.Key : "0";
                var subRankRewards = actRwdDict[actualRwdCfgKey] as Dictionary<string, object>;
                //tmp的必定有，默认有个0
                var actualTmpRankRwdKey = tmpRankRwdDict.ContainsKey(keyValuePair.Key) ? keyValuePair.Key : "0";
                var tmpRankRewards = tmpRankRwdDict[actualTmpRankRwdKey] as Dictionary<string, object>;
                ActCfgItems.Add(new RankCompetitionActCfgItem(actId, actCfgArr, subRankRewards, tmpRankRewards));
            }
        }

        /// <summary>
        /// 仅可能同时有一个在时间上开启
        /// </summary>
        /// <returns></returns>
        public RankCompetitionActCfgItem GetActiveActivity()
        {
            // Returns the first open activity in list order, which follows the JSON key order;
            // null when none is open.
            foreach (var cfgItem in ActCfgItems)
            {
                if (cfgItem.IsOpen()) return cfgItem;
            }

            return null;
        }

        public RankCompetitionSubRankCfgItem GetFirstCfgItem()
        {
            // Requires at least one loaded activity and returns that activity's first tier, which
            // is C.
            return ActCfgItems[0].GetFirstCfgItem();
        }
    }
}
