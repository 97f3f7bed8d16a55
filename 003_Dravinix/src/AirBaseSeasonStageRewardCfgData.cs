/*
 * Loads season stage reward entries from a JSON object keyed by numeric id and stores them by id.
 * It also groups neighbouring entries that share the same SeasonReward value into DataList. Score
 * lookups walk _dataDic in its enumeration order, so their answers depend on entries having been
 * added in ascending RequireScore order. GetProgress combines the entry the score has not yet
 * reached with the last entry it has reached, and turns them into a fraction.
 */
using System.Collections.Generic;
using System.Linq;
using Dravinix.MiniJSON;

namespace Dravinix
{
    public class AirBaseSeasonStageRewardCfgData : TextCfgData
    {
        public override string ConfigFileName => "airBaseSeasonStageReward";

        protected override void Load(string data)
        {
            _dataDic.Clear();
            DataList.Clear();
            var dics = Json.Deserialize<Dictionary<string, object>>(data);
            int index = 0;
            List<AirBaseSeasonRewardCfgItem> curList = null;
            string seasonReward = null;
            foreach (var keyValuePair in dics)
            {
                var id = int.Parse(keyValuePair.Key);
                // The first and last flags come from the entry's position in the JSON object, not
                // from its id.
                var item = new AirBaseSeasonRewardCfgItem(id, keyValuePair.Value as Dictionary<string, object>, index == 0, index == dics.Count - 1);
                _dataDic.Add(id, item);
                // Only adjacent entries are merged: if a SeasonReward value reappears after a
                // different one, it starts a new group in DataList.
                if (item.SeasonReward != seasonReward)
                {
                    curList = new List<AirBaseSeasonRewardCfgItem>();
                    seasonReward = item.SeasonReward;
                    curList.Add(item);
                    DataList.Add(curList);
                }
                else
                {
                    curList.Add(item);
                }

                index++;
            }
        }

        public List<AirBaseSeasonRewardCfgItem> GetAllSeasonRewardCfgItems()
        {
            // A new list is built on every call, in the dictionary's enumeration order.
            return _dataDic.Values.ToList();
        }

        public AirBaseSeasonRewardCfgItem GetConfig(int id)
        {
            // The dictionary indexer throws KeyNotFoundException for an id that is not loaded.
            return _dataDic[id];
        }

        public void GetProgress(int score, out int levelId)
        {
            float progress;
            int curLevelId;
            GetProgress(score, out curLevelId, out levelId, out progress);
        }

        public void GetProgress(int score, out int curLevelId, out int forwardLevelId, out float progress)
        {
            // curItem is the first entry whose RequireScore is above the score. forwardItem is the
            // last entry whose RequireScore is at or below it, or the first entry when none
            // qualifies.
            var curItem = GetConfigByScore(score);
            var forwardItem = GetForwardConfigByScore(score);
            forwardLevelId = forwardItem.SeasonLevelId;
            // When the current entry is flagged as the first level, the baseline is 0, so progress
            // is measured from zero score.
            var forwardRequireScore = curItem.IsFirstLevelId ? 0 : forwardItem.RequireScore;
            var delta = curItem.RequireScore - forwardRequireScore;
            curLevelId = curItem.SeasonLevelId;
            // Example: forward needs 100 and current needs 300, so a score of 150 gives 50/200 =
            // 0.25. If both items are the same level, delta is 0 and progress is reported as
            // full.
            progress = delta == 0 ? 1f : ((float) score - (float) forwardRequireScore)/delta;
        }

        public AirBaseSeasonRewardCfgItem GetConfigByScore(int score)
        {
            // Example: with thresholds 100, 300 and 600, a score of 350 returns the 600 entry. A
            // score of 700 passes every threshold and falls through to the last entry.
            foreach (var curKV in _dataDic)
            {
                var curItem = curKV.Value;
                if (score < curItem.RequireScore)
                {
                    return curItem;
                }
            }

            return _dataDic.Last().Value;
        }

        public AirBaseSeasonRewardCfgItem GetForwardConfigByScore(int score)
        {
            // The search starts from the first entry, so a score below every threshold still gets
            // a non-null item.
            var forward = _dataDic.First();
            var forwardItem = forward.Value;
            foreach (var curKV in _dataDic)
            {
                var curItem = curKV.Value;

                if (score >= curItem.RequireScore)
                {
                    forwardItem = curItem;
                }
            }

            return forwardItem;
        }

        private readonly Dictionary<int, AirBaseSeasonRewardCfgItem> _dataDic = new Dictionary<int, AirBaseSeasonRewardCfgItem>();
        public List<List<AirBaseSeasonRewardCfgItem>> DataList { get; } = new List<List<AirBaseSeasonRewardCfgItem>>();

        /// <summary>
        /// This is the number of loaded entries, not the largest id.
        /// </summary>
        public int MaxLevelId => _dataDic.Count;
    }
}
