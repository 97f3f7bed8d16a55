/*
 * Reads a column table from JSON. The "id" entry is a pipe-separated header that names the
 * columns, and every other entry maps a territory level to a pipe-separated row of ints.
 * GetCfgValue finds a value by level and column name, and returns 0 when the level, the column or
 * the row position is missing.
 */
using System.Collections.Generic;
using Dravinix.MiniJSON;

namespace Dravinix {
    public class TerritoryBattleRwdCfgData : TextCfgData {
        private Dictionary<int, IList<int>> rawDataDic = new Dictionary<int, IList<int>>();
        private Dictionary<string, int> keyIdxDic = new Dictionary<string, int>();
        public override string ConfigFileName {
            get {
                return "territoryBattleRwd";
            }
        }

        protected override void Load(string txt) {
            keyIdxDic.Clear();
            rawDataDic.Clear();
            var rewardTable = (Json.Deserialize(txt) as Dictionary<string, object>);
            // "id" is required and must be a string. For example, "gold|chip" maps gold to index 0
            // and chip to index 1; a repeated name keeps its last index.
            var keys = ((string)rewardTable["id"]).Split('|');
            for (int i = 0; i < keys.Length; i++) {
                keyIdxDic[keys[i]] = i;
            }
            foreach (KeyValuePair<string, object> entry in rewardTable) {
                if (entry.Key == "id") {
                    continue;
                }
                // Every key other than "id" must parse as an int level.
                int territoryLevel = int.Parse(entry.Key);
                var values = DataUtil.ParseIntList(entry.Value.ToString(), '|');
                rawDataDic [territoryLevel] = values;
            }
        }

        public int GetCfgValue(int territoryLevel, string key) {
            IList<int> dataList;
            int idx;
            if (rawDataDic.TryGetValue(territoryLevel, out dataList)
                && keyIdxDic.TryGetValue(key, out idx)
                && idx < dataList.Count) {
                return dataList[idx];
            }
            return 0;
        }

    }
}
