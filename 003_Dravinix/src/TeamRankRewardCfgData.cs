/*
 * Parses the teamRankReward JSON into three rank tables, filled from the "elite", "rookie" and
 * "player" sections. Each table is keyed by an int pair taken from a key of the form "a-b", and
 * each value is parsed to an int rank. Load clears all three tables before filling them, so a
 * reload replaces entries rather than merging with them.
 */
using System;
using System.Collections.Generic;
using Dravinix.MiniJSON;

namespace Dravinix
{
    public class TeamRankRewardCfgData : TextCfgData
    {
        protected override void Load(string cfgDataContent)
        {
            var dict = Json.Deserialize(cfgDataContent) as Dictionary<string, object>;
            EliteRankDic.Clear();
            RookieRankDic.Clear();
            TopPlayerRankDic.Clear();
            var nameRankDict = DataUtil.TryGetDictionary(dict, "elite");
            foreach (var item in nameRankDict) {
                // Only the first two dash-separated parts are used, so "3-7" becomes (3, 7). A key
                // without a dash makes nameId[1] throw, and a non-numeric part makes int.Parse
                // throw.
                var nameId = item.Key.Split('-');
                var groupId = int.Parse(nameId[0]);
                var sgameId = int.Parse(nameId[1]);
                // The value goes through ToString before parsing, so a JSON number and a numeric
                // string both work.
                var rank = int.Parse(item.Value.ToString());
                
                EliteRankDic[(groupId, sgameId)] = rank;
            }
            var pvpKillDict = DataUtil.TryGetDictionary(dict, "rookie");
            foreach (var item in pvpKillDict) {
                var nameId = item.Key.Split('-');
                var groupId = int.Parse(nameId[0]);
                var sgameId = int.Parse(nameId[1]);
                var rank = int.Parse(item.Value.ToString());

                RookieRankDic[(groupId, sgameId)] = rank;
            }
            var pvpUnitKillDict = DataUtil.TryGetDictionary(dict, "player");
            foreach (var item in pvpUnitKillDict) {
                var nameId = item.Key.Split('-');
                var groupId = int.Parse(nameId[0]);
                var sgameId = int.Parse(nameId[1]);
                var rank = int.Parse(item.Value.ToString());

                TopPlayerRankDic[(groupId, sgameId)] = rank;
            }
        }

        /// <summary>
        /// The setters are public, so a caller can replace a table. Load clears whatever instance
        /// is current at that time.
        /// </summary>
        public Dictionary<(int,int),int> EliteRankDic { get; set; } = new Dictionary<(int, int), int>();
        public Dictionary<(int,int),int> RookieRankDic { get; set; } = new Dictionary<(int, int), int>();
        public Dictionary<(int,int),int> TopPlayerRankDic { get; set; } = new Dictionary<(int, int), int>();

        public override string ConfigFileName
        {
            get {
                return "teamRankReward";
            }
        }
    }
}
