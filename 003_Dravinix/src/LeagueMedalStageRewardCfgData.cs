/*
 * Loads medal-stage rewards from a JSON object. Its "medal" entry lists field names, and every
 * other entry is keyed by a medal count and holds slash-separated values in that field order. The
 * items keep the order in which the JSON was enumerated. Every query scans that list linearly, and
 * GetStageByMedal and GetDisplayRewardItemInStage take meaning from its order.
 */
using AOT;
using System.Collections.Generic;
using Dravinix.MiniJSON;

namespace Dravinix
{
    public class LeagueMedalStageRewardCfgData : TextCfgData
    {
        private int maxStage;
        public int MaxStage => maxStage;

        private List<LeagueMedalStageRewardItem> dataList = new List<LeagueMedalStageRewardItem>();

        public override string ConfigFileName => "leagueMedalStageReward";

        protected override void Load(string cfgDataContent)
        {
            var allValue = Json.Deserialize(cfgDataContent) as Dictionary<string, object>;
            if (allValue != null)
            {
                dataList.Clear();
                maxStage = 0;
                var keyList = new List<string>();
                // The "medal" entry must be enumerated before any data entry; otherwise IndexOf
                // returns -1 and the array index throws.
                foreach (var elem in allValue)
                {
                    // Example: with "medal" = "stage/node/rwd", an entry "150": "3/2/R" yields
                    // needMedal 150, stage 3, node 2 and reward "R".
                    var valueList = elem.Value.ToString().Split('/');
                    if (elem.Key == "medal")
                    {
                        keyList.AddRange(valueList);
                    }
                    else
                    {
                        var item = new LeagueMedalStageRewardItem();
                        item.needMedal = int.Parse(elem.Key);
                        item.stage = int.Parse(valueList[keyList.IndexOf("stage")]);
                        item.node = int.Parse(valueList[keyList.IndexOf("node")]);
                        item.reward = valueList[keyList.IndexOf("rwd")];
                        dataList.Add(item);
                        // maxStage ends as the highest stage seen, or 0 when there are no data
                        // entries.
                        if (item.stage > maxStage)
                        {
                            maxStage = item.stage;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the internal list itself, so a caller that changes it changes the config.
        /// </summary>
        public List<LeagueMedalStageRewardItem> GetAllRewardItem()
        {
            return dataList;
        }

        public List<LeagueMedalStageRewardItem> GetRewardItemInStage(int stage)
        {
            var result = new List<LeagueMedalStageRewardItem>();
            foreach (var cfgData in dataList)
            {
                if (cfgData.stage == stage)
                {
                    result.Add(cfgData);
                }
            }
            return result;
        }

        /// <summary>
        /// Collects the stage's items. Once at least one has matched, the first item of the next
        /// stage adds a closing marker with node -1 and needMedal one below that item's. Example:
        /// stage 3 items at 150 and 200, followed by a stage 4 item at 300, give 150, 200 and a
        /// marker at 299.
        /// </summary>
        public List<LeagueMedalStageRewardItem> GetDisplayRewardItemInStage(int stage)
        {
            var result = new List<LeagueMedalStageRewardItem>();
            foreach (var cfgData in dataList)
            {
                if (result.Count > 0 && cfgData.stage == (stage + 1))
                {
                    result.Add(new LeagueMedalStageRewardItem { needMedal = cfgData.needMedal - 1, node = -1, stage = stage, reward = string.Empty });
                    break;
                }
                else if (cfgData.stage == stage)
                {
                    result.Add(cfgData);
                }
            }

            // Stage 2 also gets a leading marker at 100 medals.
            if (stage == 2)
            {
                result.Insert(0, new LeagueMedalStageRewardItem() { needMedal = 100, node = -1, stage = 2, reward = string.Empty });
            }

            return result;
        }

        public LeagueMedalStageRewardItem GetRewardItem(int stage, int node)
        {
            // This local dataList shadows the field and holds only the requested stage's items;
            // the method returns null when no node matches.
            var dataList = GetRewardItemInStage(stage);
            foreach (var cfgData in dataList)
            {
                if (cfgData.node == node)
                {
                    return cfgData;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the stage of the last item in list order whose needMedal is at most medal, or 2
        /// if no item qualifies. Example: items 100→2, 150→3 and 300→4 with medal 200 give 3.
        /// </summary>
        public int GetStageByMedal(int medal)
        {
            var stage = 2;

            foreach (var cfgData in dataList)
            {
                if (cfgData.needMedal <= medal)
                {
                    stage = cfgData.stage;
                }
            }

            return stage;
        }
    }
}
