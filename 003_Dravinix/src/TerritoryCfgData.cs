/*
 * Loads territory settings from two config files, the "territoryMisc" JSON object and the
 * "mapRegionColor" JSON array, and answers bid-timing questions from them. Load ignores the text
 * it is given and reads both files itself through ConfigDataHelper. The misc file fills the bid
 * limits, the bid prices per region level and the bid periods per server region and area tag. The
 * time checks turn a Unix timestamp into clock time shifted by the PRC zone offset and find that
 * week's Monday 00:00. They add the configured start offset in hours and compare the current time
 * against the resulting window. Lookups of single territories, ids, levels and adjacency are
 * passed on to CfgDataCollection.GetRealTerritoryCfgData().
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Dravinix.GameFramework;
using Dravinix.MiniJSON;

namespace Dravinix
{
    public class TerritoryCfgData : TextCfgData
    {
        public int BidCntLimit { get; private set; }
        public int MaxOwnTerritoryCount { get; private set; }
        public float WeeklyRwdTimeOffsetHours { get; private set; }
        public int MemberCntPerGroup { get; private set; }

        /// <summary>
        /// Keyed first by server region, then by area tag. Only GlobalRegion and ChinaRegion are
        /// filled, and each is rebuilt whole on every reload.
        /// </summary>
        private Dictionary<ServerRegion, Dictionary<int, BidPeriodCfgItem>> bidPeriodDic = new Dictionary<ServerRegion, Dictionary<int, BidPeriodCfgItem>>();
        private Dictionary<int, BidPriceCfgItem> bidPriceDic = new Dictionary<int, BidPriceCfgItem>();
        /// <summary>
        /// Color strings kept in file order; GetTerritoryCLR reads this list with a 1-based index.
        /// </summary>
        private List<string> territoryColor = new List<string>();

        private void LoadConfig()
        {
            LoadMisc();
            LoadTerritoryRegionColor();
        }

        public override string ConfigFileName
        {
            get { return "empty"; }
        }

        /// <summary>
        /// The txt argument is unused; both files are read by name inside LoadConfig.
        /// </summary>
        protected override void Load(string txt)
        {
            LoadConfig();
        }

        /// <summary>
        /// Matches exactly the two file names that LoadConfig reads.
        /// </summary>
        public override bool IsRelativeToFile(string fileName)
        {
            return fileName == "territoryMisc" || fileName == "mapRegionColor";
        }

        void LoadMisc()
        {
            string region = ConfigDataHelper.ReadFileContent("territoryMisc", true);
            LoaddTerritoryMisc(region);
        }

        /// <summary>
        /// Public, so JSON text can be passed in directly. Each key under "bidPrice" is a region
        /// level written as a decimal string, and int.Parse throws if a key is not numeric.
        /// </summary>
        public void LoaddTerritoryMisc(string content)
        {
            bidPriceDic.Clear();
            var dict = Json.Deserialize(content) as Dictionary<string, object>;
            var bidPriceDicObj = DataUtil.TryGetDictionary(dict, "bidPrice");
            foreach (var t in bidPriceDicObj)
            {
                int regionLev = int.Parse(t.Key);
                BidPriceCfgItem bidPriceCfgItem = new BidPriceCfgItem();
                var priceDic = t.Value as Dictionary<string, object>;
                bidPriceCfgItem.basePrice = DataUtil.TryGetInt(priceDic, "base");
                bidPriceCfgItem.addPrice = DataUtil.TryGetInt(priceDic, "add");
                bidPriceCfgItem.maxPrice = DataUtil.TryGetInt(priceDic, "max");
                bidPriceDic[regionLev] = bidPriceCfgItem;
            }

            BidCntLimit = DataUtil.TryGetInt(dict, "bidCntLimit");
            MaxOwnTerritoryCount = DataUtil.TryGetInt(dict, "maxOwnTerritoryCount");
            // The hours value is read as a float, so fractional hours are kept.
            WeeklyRwdTimeOffsetHours = DataUtil.TryGetFloat(dict, "weeklyRwdTimeOffsetHours");//属于第二周的下注领取奖励，需等到第二周时间偏移小时后才能领取
            MemberCntPerGroup = DataUtil.TryGetInt(dict, "memberCntPerGroup");
            // Periods come from dict[regionName]["bidPeriod"], where regionName is the enum's
            // ToString() text, for example "GlobalRegion".
            bidPeriodDic.Clear();
            ServerRegion[] regionArray = new ServerRegion[] {ServerRegion.GlobalRegion, ServerRegion.ChinaRegion};
            foreach (var region in regionArray)
            {
                var bidPeriodDictTemp = DataUtil.TryGetDictionary(DataUtil.TryGetDictionary(dict, region.ToString()), "bidPeriod");

                var bidPeriodDic2 = new Dictionary<int, BidPeriodCfgItem>();
                foreach (var t in bidPeriodDictTemp)
                {
                    int areaTag = int.Parse(t.Key);
                    var areaPeriod = t.Value as Dictionary<string, object>;
                    BidPeriodCfgItem bidPeriodCfgItem = new BidPeriodCfgItem();
                    // "start" and "duration" are hours, since callers multiply them by 3600.
                    // "delay" is whole seconds that are added after the duration.
                    bidPeriodCfgItem.startTimeOffset = DataUtil.TryGetFloat(areaPeriod, "start");
                    bidPeriodCfgItem.duration = DataUtil.TryGetFloat(areaPeriod, "duration");
                    bidPeriodCfgItem.bidCloseDelay = DataUtil.TryGetInt(areaPeriod, "delay");
                    bidPeriodDic2[areaTag] = bidPeriodCfgItem;
                }

                bidPeriodDic[region] = bidPeriodDic2;
            }
        }

        void LoadTerritoryRegionColor()
        {
            territoryColor.Clear();
            var regionColorStr = ConfigDataHelper.ReadFileContent("mapRegionColor", true);
            var list = Json.Deserialize(regionColorStr) as List<object>;
            foreach (var obj in list)
                territoryColor.Add(Convert.ToString(obj));
        }

        /// <summary>
        /// The index is 1-based and values below 1 return null. Values above the count are clamped
        /// to the last color: with 3 colors, clrIdx 5 clamps to 3 and reads element 2.
        /// </summary>
        public string GetTerritoryCLR(int clrIdx)
        {
            if (clrIdx < 1)
                return null;
            int idx = Mathf.Clamp(clrIdx, 1, territoryColor.Count) - 1;
            return territoryColor[idx];
        }

        /// <summary>
        /// This class holds no per-territory items of its own; this and the other forwarders return
        /// the results of the real territory config.
        /// </summary>
        public TerritoryCfgItem GetTerritoryCfgItem(int id)
        {
            return CfgDataCollection.GetRealTerritoryCfgData().GetTerritoryCfgItem(id);
        }

        public Dictionary<int, TerritoryCfgItem> GetAllTerritoryCfg()
        {
            return CfgDataCollection.GetRealTerritoryCfgData().GetAllTerritoryCfg();
        }

        /// <summary>
        /// The server region must be present in bidPeriodDic. When the area tag has no entry, the
        /// entry under tag 0 acts as the default.
        /// </summary>
        public BidPeriodCfgItem GetBidPeriodCfgItem(ServerRegion serverRegion, int areaTag)
        {
            var dict = bidPeriodDic[serverRegion];
            BidPeriodCfgItem bidPeriodCfgItem = null;
            if (!dict.TryGetValue(areaTag, out bidPeriodCfgItem))
                return dict[0];
            return bidPeriodCfgItem;
        }

        /// <summary>
        /// Returns null for a region level that has no configured price.
        /// </summary>
        public BidPriceCfgItem GetBidPriceCfgItem(int regionLev)
        {
            BidPriceCfgItem bidPriceCfgItem = null;
            bidPriceDic.TryGetValue(regionLev, out bidPriceCfgItem);
            return bidPriceCfgItem;
        }

        public Dictionary<int, TerritoryCfgItem>.KeyCollection GetAllTerritoryId()
        {
            return CfgDataCollection.GetRealTerritoryCfgData().GetAllTerritoryId();
        }

        public List<int> GetAllTerritoryIdByLev(int regionLev)
        {
            return CfgDataCollection.GetRealTerritoryCfgData().GetAllTerritoryIdByLev(regionLev);
        }

        public List<int> GetAllAdjacentId(List<int> territoryId)
        {
            return CfgDataCollection.GetRealTerritoryCfgData().GetAllAdjacentId(territoryId);
        }

        /// <summary>
        /// The window runs from start to start plus duration hours plus delay seconds, and both
        /// ends count as inside. time2 is the seconds until start when the time is before the
        /// window (false), the negative seconds past the end when after it (false), and the seconds
        /// left when inside (true). Example: start 24, duration 2, delay 300 gives Tuesday 00:00 to
        /// 02:05:00; at Tuesday 01:00, time2 is 3900.
        /// </summary>
        public bool IsAreaInBidPeriod(int areaTag, double timestamp, out double time2)
        {
            var bidPeriodCfgItem = GetBidPeriodCfgItem(GameConfig.Region, areaTag);
            if (bidPeriodCfgItem == null)
            {
                time2 = -1;
                return false;
            }

            // Adding the PRC offset before taking Monday 00:00 puts the week boundary at midnight
            // in that zone. The window is always the one in the current week.
            DateTime trustyNowTime = TimeUtil.UNIX_START.AddSeconds(timestamp + TimeManager.PRCZoneOffsetSeconds);
            DateTime monday = TimeUtil.GetMonday00(trustyNowTime);

            DateTime startTime = monday.AddSeconds(bidPeriodCfgItem.startTimeOffset * 3600);
            DateTime endTime = startTime.AddSeconds(bidPeriodCfgItem.duration * 3600 + bidPeriodCfgItem.bidCloseDelay);

            if (trustyNowTime < startTime)
            {
                time2 = (startTime - trustyNowTime).TotalSeconds;
                return false;
            }
            else if (trustyNowTime > endTime)
            {
                time2 = -(trustyNowTime - endTime).TotalSeconds;
                return false;
            }
            time2 = (endTime - trustyNowTime).TotalSeconds;
            return true;
        }

        /// <summary>
        /// Works like IsAreaInBidPeriod, but a bid made in the last minute can move the close. By
        /// default the close is the base end (start plus duration). Being past the base end but
        /// before the delay ends still returns false. The check before start uses "&lt;", while at
        /// or after the delayed end counts as closed.
        /// </summary>
        public bool IsTerritoryInBidPeriod(double bTime, int areaTag, double timestamp, out double time2, out bool isDelay)
        {
            isDelay = false;
            var bidPeriodCfgItem = GetBidPeriodCfgItem(GameConfig.Region, areaTag);
            if (bidPeriodCfgItem == null)
            {
                time2 = -1;
                return false;
            }

            DateTime trustyNowTime = TimeUtil.UNIX_START.AddSeconds(timestamp + TimeManager.PRCZoneOffsetSeconds);
            DateTime monday = TimeUtil.GetMonday00(trustyNowTime);
            DateTime startTime = monday.AddSeconds(bidPeriodCfgItem.startTimeOffset * 3600);
            if (trustyNowTime < startTime)
            {
                time2 = (startTime - trustyNowTime).TotalSeconds;
                return false;
            }

            DateTime endTime = startTime.AddSeconds(bidPeriodCfgItem.duration * 3600);
            DateTime realEndTime = endTime.AddSeconds(bidPeriodCfgItem.bidCloseDelay);
            if (trustyNowTime >= realEndTime)
            {
                time2 = -(trustyNowTime - realEndTime).TotalSeconds;
                return false;
            }

            // Only bids whose time bTime falls within 60 seconds before the base end and before
            // realEndTime extend the close. In that case isDelay is set to true.
            DateTime compareTime = endTime.AddSeconds(-60);
            DateTime arrangeTime = endTime;
            if (trustyNowTime > compareTime)
            {
                DateTime bidEndTime = TimeUtil.UNIX_START.AddSeconds(bTime + TimeManager.PRCZoneOffsetSeconds);
                if (bidEndTime > compareTime && bidEndTime < realEndTime)
                {
                    isDelay = true;
                    // Subtracting the Second field rounds the bid time down to its minute, then 2
                    // minutes are added, capped at realEndTime. Example: base end 02:00:00, delay
                    // 300 gives realEnd 02:05:00. A bid at 01:59:45 gives a close of 01:59:00 +
                    // 120 = 02:01:00, so at 01:59:30 time2 is 90.
                    arrangeTime = bidEndTime.AddSeconds(-bidEndTime.Second + 120);
                    if (arrangeTime > realEndTime)
                        arrangeTime = realEndTime;
                }
            }

            if (trustyNowTime > arrangeTime)
            {
                time2 = -(trustyNowTime - arrangeTime).TotalSeconds;
                return false;
            }
            time2 = (arrangeTime - trustyNowTime).TotalSeconds;
            return true;
        }

        /// <summary>
        /// Gives the seconds from nowTimestamp to this week's start + duration + delay. The result
        /// is negative once that moment has passed. Unlike the two checks above, it does not
        /// compare against null.
        /// </summary>
        public double GetSecondToArrange(int areaTag, double nowTimestamp)
        {
            var bidPeriodCfgItem = GetBidPeriodCfgItem(GameConfig.Region, areaTag);
            DateTime nowTime = TimeUtil.UNIX_START.AddSeconds(nowTimestamp + TimeManager.PRCZoneOffsetSeconds);
            DateTime monday = TimeUtil.GetMonday00(nowTime);
            DateTime startTime = monday.AddSeconds(bidPeriodCfgItem.startTimeOffset * 3600);
            DateTime endTime = startTime.AddSeconds(bidPeriodCfgItem.duration * 3600);
            return (endTime.AddSeconds(bidPeriodCfgItem.bidCloseDelay) - nowTime).TotalSeconds;
        }

        public Dictionary<int, int> GetAllTerritoryLev()
        {
            return CfgDataCollection.GetRealTerritoryCfgData().GetAllTerritoryLev();
        }
    }
}
