/*
 * Builds the season manual configuration from two files read by name rather than from the text
 * passed to Load. One is a misc file with global values and the season list; the other is a
 * treasure file with per-type batch amounts. Season start and close times become Unix-second
 * timestamps so they compare directly with TimeManager's server timestamp. Lookups find the season
 * containing a timestamp, count days within a season at the player's local midnight, and expose
 * the current season's theme planes.
 */
using System.Collections.Generic;
using UnityEngine;
using Dravinix.MiniJSON;

namespace Dravinix
{
    public class SeasonManualCfgData : TextCfgData
    {
        private List<SeasonManualCfgSeason> seasonList = new List<SeasonManualCfgSeason>();
        
        public int DiamondPerLev { get; private set; }
        public int AdvanceLev { get; private set; }
        public int ExpPlaneDuration { get; private set; }
        public int ExpPlaneDay => ExpPlaneDuration / TimeUtil.SECONDS_PER_DAY;
        public List<SeasonManualCfgSeason> SeasonList => seasonList;

        public List<SznManTreItem> TreasureList => treasureList;
        private List<SznManTreItem> treasureList = new List<SznManTreItem>();
        
        /// <summary>
        /// Matches both files this class reads, since ConfigFileName is empty and cannot name them.
        /// </summary>
        public override bool IsRelativeToFile(string fileName)
        {
            return fileName == "seasonManualMisc" || fileName == "sznManTre";
        }
        
        public override string ConfigFileName => "";
        
        protected override void Load(string txt)
        {
            // The txt argument is ignored; both loaders read their own files, misc first, then
            // treasure.
            LoadMiscCfg();
            LoadTreasure();
        }
        
        private void LoadMiscCfg()
        {
            // Cleared before reading, so a missing season section leaves an empty list rather than
            // old seasons.
            seasonList.Clear();
            var text = ConfigDataHelper.ReadFileContent("seasonManualMisc", true);
            var dict = Json.Deserialize(text) as Dictionary<string, object>;
            
            DiamondPerLev = DataUtil.TryGetInt(dict, "diamondPerLev");
            AdvanceLev = DataUtil.TryGetInt(dict, "advLev");
            // The config gives whole days and the value is stored in seconds; ExpPlaneDay turns it
            // back, e.g. 3 becomes 3 * SECONDS_PER_DAY and ExpPlaneDay returns 3.
            ExpPlaneDuration = DataUtil.TryGetInt(dict, "expPlaneDuration") * TimeUtil.SECONDS_PER_DAY;
            
            var tmpList = DataUtil.TryGetList(dict, "season");
            
            if (tmpList != null)
            {
                foreach (var obj in tmpList)
                {
                    var info = obj as Dictionary<string, object>;
                    
                    var item = new SeasonManualCfgSeason();
                    item.id = DataUtil.TryGetInt(info, "id");
                    item.theme = DataUtil.TryGetInt(info, "nb");
                    
                    var startTime = System.DateTime.Parse(DataUtil.TryGetString(info, "s"));
                    var endTime = System.DateTime.Parse(DataUtil.TryGetString(info, "e"));
                    // Seconds since TimeUtil.UNIX_START of the parsed wall-clock time, shifted by
                    // PRCZoneOffsetSeconds so config times are read as local times at that offset.
                    item.startTimestamp = (startTime - TimeUtil.UNIX_START).TotalSeconds - TimeManager.PRCZoneOffsetSeconds;
                    item.closeTimestamp = (endTime - TimeUtil.UNIX_START).TotalSeconds - TimeManager.PRCZoneOffsetSeconds;

                    item.planeList = new List<string>();
                    var planeCodes = DataUtil.TryGetString(info, "pln");
                    if (!string.IsNullOrEmpty(planeCodes))
                    {
                        // Plane codes arrive as one comma-separated string; an empty or missing
                        // value leaves an empty list, not null.
                        item.planeList.AddRange(DataUtil.ParseStringList(planeCodes, ','));
                    }
                    
                    seasonList.Add(item);
                }
            }
        }
        
        private void LoadTreasure()
        {
            treasureList.Clear();
            var text = ConfigDataHelper.ReadFileContent("sznManTre", true);
            // The treasure file is a bare JSON array; anything else leaves the list empty because
            // it was cleared first.
            var tmpList = Json.Deserialize(text) as List<object>;
            if (tmpList == null) return;
            
            foreach (var obj in tmpList)
            {
                var data = obj as Dictionary<string, object>;
                
                var item = new SznManTreItem();
                item.id = DataUtil.TryGetInt(data, "id");
                item.treType = DataUtil.TryGetString(data, "type");
                item.amount = DataUtil.TryGetInt(data, "amt");
                treasureList.Add(item);
            }
        }

        public SeasonManualCfgSeason GetSeasonAtGivenTime(double timestamp)
        {
            for (int i = 0, len = seasonList.Count; i < len; i++)
            {
                var cfgItem = seasonList[i];
                // Both bounds are exclusive, so a timestamp exactly at a season's start or close
                // matches nothing. The first match in load order wins, and null means no season.
                if (timestamp > cfgItem.startTimestamp
                    && timestamp < cfgItem.closeTimestamp)
                {
                    return cfgItem;
                }
            }
            return null;
        }

        public SeasonManualCfgSeason GetSeasonById(int id)
        {
            for (int i = 0, len = seasonList.Count; i < len; i++)
            {
                var cfgItem = seasonList[i];
                if (id == cfgItem.id)
                {
                    return cfgItem;
                }
            }
            return null;
        }

        public int GetActiveSeasonId()
        {
            // Without a TimeManager the timestamp 0 is used, which matches only a season whose
            // start lies before 0.
            var now = TimeManager.Exist() ? TimeManager.Inst.ServerTimestamp : 0;
            var season = GetSeasonAtGivenTime(now);
            // 0 stands for no active season.
            return season?.id ?? 0;
        }

        /// <summary>
        /// 获取给定时间所在赛季的第几天
        /// </summary>
        public int GetDayIdxAtGivenTime(double timestamp)
        {
            var season = GetSeasonAtGivenTime(timestamp);
            if (season == null)
            {
                return 0;
            }
            var timezone = TimeManager.PlayerTimezone;
            // Both ends are converted to the player's timezone and cut to midnight, so days change
            // at local midnight. A season starting Monday 22:00, queried Tuesday 01:00, gives a
            // one-day difference and day 2.
            var beginTime = TimeUtil.GetOclock00(TimeUtil.GetDateTimeAtZone(season.startTimestamp, timezone));
            var diff = TimeUtil.GetOclock00(TimeUtil.GetDateTimeAtZone(timestamp, timezone)).Subtract(beginTime);
            return 1 + diff.Days;
        }
        
        /// <summary>
        /// 赛季第几天(按玩家时区0点切天)
        /// </summary>
        public int GetDayIdxAtSeason(SeasonManualCfgSeason season)
        {
            if (season == null)
            {
                return 0;
            }
            // Same day counting as GetDayIdxAtGivenTime, but measured at the current server time
            // for the season passed in, which need not be the active one.
            var timestamp = season.startTimestamp;
            var timezone = TimeManager.PlayerTimezone;
            var bossBeginTime = TimeUtil.GetOclock00(TimeUtil.GetDateTimeAtZone(timestamp, timezone));
            var diff = TimeUtil.GetOclock00(TimeUtil.GetDateTimeAtZone(TimeManager.Inst.ServerTimestamp, timezone)).Subtract(bossBeginTime);
            return 1 + diff.Days;
        }
        
        public int GetTreasureBatchAmount(string treasureType)
        {
            foreach (var data in treasureList)
            {
                // The first entry with a matching type wins; unknown types give 0.
                if (data.treType == treasureType)
                {
                    return data.amount;
                }
            }
            return 0;
        }
        
        public bool IsSeasonThemePlane(string planeCode)
        {
            var season = GetSeasonAtGivenTime(TimeManager.Inst.ServerTimestamp);
            // False when no season is active at the current server time.
            return season != null && season.IsExperiencePlane(planeCode);
        }
        
        public List<string> GetThemePlaneList()
        {
            // A new list is returned, so callers can change it without touching the season's own
            // planeList.
            var planeList = new List<string>();
            var season = GetSeasonAtGivenTime(TimeManager.Inst.ServerTimestamp);
            if (season != null)
            {
                planeList.AddRange(season.planeList);
            }
            return planeList;
        }
    }
}
