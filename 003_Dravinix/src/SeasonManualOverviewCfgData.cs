/*
 * Loads the season manual overview: one entry per season with an id, a tag and a start and end
 * timestamp. Background and privilege card effect names are kept in side dictionaries keyed by
 * season id. The active entry is the one whose open time window contains the server timestamp.
 * Headline rewards for a season are assembled from SeasonManualRewardCfgData on first request and
 * cached in importRewardDict.
 */
using System.Collections.Generic;
using Dravinix.MiniJSON;

namespace Dravinix
{
    public class SeasonManualOverviewCfgData : TextCfgData
    {
        private List<SeasonManualOverviewCfgItem> allFestivalItems = new List<SeasonManualOverviewCfgItem>();

        private readonly Dictionary<int, List<RewardContentItem>> importRewardDict = new Dictionary<int, List<RewardContentItem>>();

        private readonly Dictionary<int, string []> bgEffectDict = new Dictionary<int, string[]>();

        private readonly Dictionary<int, string> privilegeCardEffectDict = new Dictionary<int, string>();

        /// <summary>
        /// Reward keys summed into each season's headline reward list, in the order that list
        /// keeps.
        /// </summary>
        private readonly List<string> importRewardKeyList = new List<string>
        {
            "gold",
            "CJJB",
            "LTJZ_S",
            "chest-306",
            "LTZHK_S",
            "LTZHK_A",
            "LTJZ_B",
            "CKey",
        };

        public override string ConfigFileName => "seasonManualOverview";

        protected override void Load(string txt)
        {
            allFestivalItems.Clear();
            List<object> tmplist = Json.Deserialize(txt) as List<object>;

            foreach (var datas in tmplist)
            {
                var dict = datas as Dictionary<string, object>;
                var cfgData = new SeasonManualOverviewCfgItem();
                cfgData.id = DataUtil.TryGetInt(dict, "id");
                cfgData.tag = DataUtil.TryGetString(dict, "tag");
                var startTime = System.DateTime.Parse(DataUtil.TryGetString(dict, "s"));
                var endTime = System.DateTime.Parse(DataUtil.TryGetString(dict, "e"));
                // Converted as in SeasonManualCfgData: seconds since UNIX_START minus
                // PRCZoneOffsetSeconds.
                cfgData.startTimestamp = (startTime - TimeUtil.UNIX_START).TotalSeconds - TimeManager.PRCZoneOffsetSeconds;
                cfgData.endTimestamp = (endTime - TimeUtil.UNIX_START).TotalSeconds - TimeManager.PRCZoneOffsetSeconds;
                allFestivalItems.Add(cfgData);

                // The comma-separated effect list is split so GetBgEffectName can pick an entry by
                // index. Entries are keyed by season id, so a later row with the same id replaces
                // an earlier one.
                bgEffectDict[cfgData.id] = DataUtil.TryGetString(dict, "efx").Split(',');
                privilegeCardEffectDict[cfgData.id] = DataUtil.TryGetString(dict, "pEfx");
            }
        }

        public SeasonManualOverviewCfgItem GetActiveSeasonManualOverview()
        {
            double serverTimestamp = TimeManager.Inst.ServerTimestamp;
            for (int i = 0; i < allFestivalItems.Count; i++)
            {
                var item = allFestivalItems[i];
                // Both bounds are exclusive; the first matching entry wins, and null means none is
                // active.
                if (serverTimestamp > item.startTimestamp && serverTimestamp < item.endTimestamp)
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// Fixed offset, e.g. season 5 maps to avatar 105.
        /// </summary>
        public int GetAvatarId(int seasonId) => 100 + seasonId;

        public List<RewardContentItem> GetImportRewards(int seasonId)
        {
            // Built once per season, with one entry for every key. Only rare rewards are summed
            // because GetTotalAmount is called without containCommon, so a key absent from every
            // level still appears as key:0.
            if (!importRewardDict.ContainsKey(seasonId))
            {
                var resultList = new List<RewardContentItem>();
                foreach (var key in importRewardKeyList)
                {
                    int amount = CfgDataCollection.GetSeasonManualRewardCfgData().GetTotalAmount(seasonId, key);
                    var reward = new RewardContentItem($"{key}:{amount}");
                    resultList.Add(reward);
                }
                importRewardDict[seasonId] = resultList;
            }
            // After the build above the key is always present, so the empty fallback list is not
            // reached.
            if (importRewardDict.TryGetValue(seasonId, out var list))
            {
                return list;
            }
            return new List<RewardContentItem>();
        }

        public string GetBgEffectName(int seasonId, int index = 0)
        {
            if (!bgEffectDict.ContainsKey(seasonId) || index >= bgEffectDict[seasonId].Length)
            {
                return string.Empty;
            }

            var str = bgEffectDict[seasonId][index];
            // The third effect has a separate English asset: efx "a,b,c" with index 2 gives "cEN"
            // unless the language is Simplified Chinese.
            if (index == 2 && !LanguageManager.IsChineseSimplified())
            {
                str += "EN";
            }
            return str;
        }

        public string GetPrivilegeCardEffectName(int seasonId)
        {
            if (privilegeCardEffectDict.TryGetValue(seasonId, out var str))
            {
                return str;
            }

            return string.Empty;
        }
    }

    /// <summary>
    /// Time window and tag of one season's overview; the timestamps are Unix seconds, comparable
    /// with the server timestamp.
    /// </summary>
    public class SeasonManualOverviewCfgItem
    {
        public int id;
        public string tag;
        public double startTimestamp;
        public double endTimestamp;
    }
}
