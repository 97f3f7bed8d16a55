/*
 * Loads an interval, two count limits and an id-keyed map of resource costs from JSON, and returns
 * a cost per bonus id. Load logs and swallows any exception, so a failed parse keeps whatever
 * entries were added before the throw.
 */
using System.Collections.Generic;
using UnityEngine;
using Dravinix.MiniJSON;
using Dravinix;

namespace Dravinix{
    public class RndBonusPkgCfgData : TextCfgData {

        private int interval;

        private int maxCnt;

        private int limitCnt;

        public int Interval => interval;

        public int MaxCnt => maxCnt;

        public int LimitCnt => limitCnt;

        public override string ConfigFileName {
            get { return "rndBonusPkg"; }
        }

        private Dictionary<int, ResCost> bonusDic = new Dictionary<int, ResCost>();

        protected override void Load(string txt)
        {
            try
            {

                bonusDic.Clear();
                var json = Json.Deserialize(txt) as Dictionary<string, object>;
                // interval falls back to 600 when absent, and both counts fall back to 0.
                interval = DataUtil.TryGetInt(json, "interval", 600);
                maxCnt = DataUtil.TryGetInt(json, "maxCnt", 0);
                limitCnt = DataUtil.TryGetInt(json, "limitCnt", 0);
                // The direct indexer throws KeyNotFoundException when "bonus" is missing. The
                // catch below handles it, and the map stays empty because it was already cleared.
                var bonuses = json["bonus"] as Dictionary<string, object>;
                foreach (var item in bonuses
                )
                {
                    var id = int.Parse(item.Key);
                    var val = item.Value as Dictionary<string, object>;
                    // "t" is the resource id, normalized by ResHelper.UnifyResId, and "v" is the
                    // amount. A repeated id overwrites the earlier entry.
                    var resId = ResHelper.UnifyResId(DataUtil.TryGetString(val, "t"));
                    var cost = DataUtil.TryGetInt(val, "v");
                    var resCost = new ResCost(resId, cost);
                    bonusDic[id] = resCost;
                }

            }
            catch (System.Exception e)
            {
                Debug.LogError(e);
            }
        }

        public ResCost GetBonus(int bonusId)
        {
            // An unknown id returns ResHelper.EmptyRes rather than null.
            if (!bonusDic.TryGetValue(bonusId, out var bonus))
            {
                bonus = ResHelper.EmptyRes;
            }
            return bonus;
        }
    }
}
