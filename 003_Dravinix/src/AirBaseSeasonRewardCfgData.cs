using System.Collections.Generic;
using Dravinix;
using Dravinix.MiniJSON;

namespace Dravinix
{
    /// <summary>
    /// 机场竞赛段位对应奖励表
    /// </summary>
    public class AirBaseSeasonRewardCfgData : TextCfgData
    {
        private Dictionary<string, string> dataArr = new Dictionary<string, string>();

        /// <summary>
        /// 配置文件名。
        /// </summary>
        public override string ConfigFileName
        {
            // Reads the same file as AirBaseSeasonRankRewardCfgData but keeps keys as strings.
            get { return "airBaseSeasonRankReward"; }
        }

        protected override void Load(string txt)
        {
            dataArr.Clear();

            // If the text is not a JSON object, rewardByRank is null and the loop throws.
            var rewardByRank = Json.Deserialize(txt) as Dictionary<string, object>;

            foreach (KeyValuePair<string, object> kv in rewardByRank)
            {
                dataArr.Add(kv.Key, kv.Value.ToString());
            }
        }

        public Dictionary<string, string> GetAllRankRewardDict()
        {
            return dataArr;
        }

    }
}
