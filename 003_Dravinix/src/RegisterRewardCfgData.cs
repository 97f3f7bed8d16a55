/*
 * Loads an open-days value, a max-appear-days value and a day-keyed map of reward strings from
 * JSON, then returns reward strings by day. Load clears the map before refilling it, so a reload
 * replaces the previous days.
 */
using System.Collections.Generic;
using Dravinix.MiniJSON;
using Dravinix;

namespace Dravinix {
    public class RegisterRewardCfgData : TextCfgData {
        public override string ConfigFileName {
            get { return "registerReward"; }
        }

        private Dictionary<int, string> rewardDic = new Dictionary<int, string>();
        protected override void Load(string txt) {
            rewardDic.Clear();
            var json = Json.Deserialize(txt) as Dictionary<string, object>;
            RewardDays = DataUtil.TryGetInt(json, "open");
            MaxAppearDays = DataUtil.TryGetInt(json, "max");
            var rewardItems = DataUtil.TryGetDictionary(json, "reward");
            foreach (var item in rewardItems) {
                var day = int.Parse(item.Key);
                // The indexer assignment makes a later key that parses to the same day, such as
                // "01" after "1", overwrite the earlier one instead of throwing.
                rewardDic[day] = item.Value.ToString();
            }
        }

        public int RewardDays { get; private set; }
        public int MaxAppearDays { get; private set; }

        public string GetRewardStr(int dayIdx) {
            string result = null;
            // A day missing from the map yields an empty string, so callers never get null.
            if (!rewardDic.TryGetValue(dayIdx, out result)) {
                result = string.Empty;
            }

            return result;
        }
    }
}
