/*
 * Loads the season rank reward table from a JSON object and stores each reward string under the
 * integer value of its numeric key.
 */
using System.Collections.Generic;
using Dravinix;
using Dravinix.MiniJSON;

namespace Dravinix
{
    /// <summary>
    /// 机场竞赛段位对应奖励表
    /// </summary>
    public class AirBaseSeasonRankRewardCfgData : TextCfgData
    {
        private readonly Dictionary<int, string> _dataDic = new Dictionary<int, string>();

        /// <summary>
        /// 配置文件名。
        /// </summary>
        public override string ConfigFileName
        {
            get { return "airBaseSeasonRankReward"; }
        }

        protected override void Load(string data)
        {
            _dataDic.Clear();
            var rewardByRank = Json.Deserialize<Dictionary<string, object>>(data);
            foreach (var pair in rewardByRank)
            {
                var key = int.Parse(pair.Key);
                // int.Parse throws on a non-numeric key, and Add throws when two keys parse to the
                // same number, such as "1" and "01".
                _dataDic.Add(key, pair.Value.ToString());
            }
        }

        public Dictionary<int, string> GetAllSeasonRanks()
        {
            // Returns the live dictionary, so a later Load clears and refills what callers already
            // hold.
            return _dataDic;
        }
    }
}
