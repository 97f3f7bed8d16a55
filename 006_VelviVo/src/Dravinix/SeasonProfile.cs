/*
 * Keeps the current common season window and the territory season id and window, parsed from the
 * "SeasonInfo" part of a server reply. LoadProfile turns the date strings into Unix timestamps
 * after moving them back by the server's timezone offset. It also tracks whether the territory
 * season is at or past the config's new-season id. On every load after the first, a change in that
 * flag sets NeedRefreshMap and broadcasts a world map reset. GetTerritoryInfo requests fresh data
 * and feeds the reply back through LoadProfile. GetLastStartAt derives the previous half-month
 * start date from StartAt.
 */
using System;
using System.Collections.Generic;

namespace Dravinix
{
    public class SeasonProfile : IProfile
    {
        private const int TerritorySeasonId20 = 20;

        /// <summary>
        /// Counts LoadProfile calls that reach the territory section, so the first such load can be
        /// told apart from later ones.
        /// </summary>
        private int _notified;

        public string StartAt { get; set; }

        public string EndAt { get; set; }

        public float StartAtUnixTime { get; set; }

        public float EndAtUnixTime { get; set; }

        public float TerritorySeasonStartAt { get; private set; }

        public float TerritorySeasonEndAt { get; private set; }
        
        public int TerritorySeasonId { get; private set; }

        public int LastEndTerritorySeasonId
        {
            get { return TerritorySeasonId - 1; }
        }

        public int FirstDivideBoardSeason
        {
            get { return TerritorySeasonId20; }
        }

        public bool IsReachDivideBoardSeason
        {
            // True from territory season 20 onward.
            get { return TerritorySeasonId >= FirstDivideBoardSeason; }
        }

        public bool IsTerritoryNewSeason { get; private set; }

        public bool NeedRefreshMap { get; set; }

        public void LoadProfile(IDictionary<string, object> dict)
        {
            // Without "SeasonInfo" nothing changes, so earlier values stay in place.
            if (!dict.ContainsKey("SeasonInfo"))
                return;

            var seasonInfoDict = dict["SeasonInfo"] as Dictionary<string, object>;
            if (seasonInfoDict != null)
            {
                object common, territory;
                if (seasonInfoDict.TryGetValue("common", out common))
                {
                    var commonInfoDict = common as Dictionary<string, object>;
                    if (commonInfoDict != null)
                    {
                        // The indexers throw KeyNotFoundException if "start" or "to" is absent.
                        StartAt = commonInfoDict["start"].ToString();
                        EndAt = commonInfoDict["to"].ToString();

                        // The parsed time is moved back by the server timezone offset before
                        // conversion. For example, an offset of 28800 seconds puts the stamp 8
                        // hours earlier than the literal clock time.
                        StartAtUnixTime =
                            TimeManager.GetUnixTimeStamp(DateTime.Parse(StartAt).AddSeconds(-TimeManager.ServerTimezoneOffsetSeconds));
                        EndAtUnixTime =
                            TimeManager.GetUnixTimeStamp(DateTime.Parse(EndAt).AddSeconds(-TimeManager.ServerTimezoneOffsetSeconds));
                    }
                }

                if (seasonInfoDict.TryGetValue("territory", out territory))
                {
                    var territoryInfoDict = territory as Dictionary<string, object>;
                    if (territoryInfoDict != null)
                    {
                        TerritorySeasonId = DataUtil.TryGetInt(territoryInfoDict, "id", 0);
                        string start = territoryInfoDict["start"].ToString();
                        string end = territoryInfoDict["to"].ToString();
                        TerritorySeasonStartAt =
                            TimeManager.GetUnixTimeStamp(DateTime.Parse(start).AddSeconds(-TimeManager.ServerTimezoneOffsetSeconds));
                        TerritorySeasonEndAt =
                            TimeManager.GetUnixTimeStamp(DateTime.Parse(end).AddSeconds(-TimeManager.ServerTimezoneOffsetSeconds));
                        bool isNewSeason = TerritorySeasonId >= CfgDataCollection.GetMiscCfgData().TerritoryNewSeasonId;
                        // The post-increment compares the old count, so the first load only
                        // records the flag. Later loads broadcast only when the flag actually
                        // flips.
                        if (_notified++ > 0 && IsTerritoryNewSeason != isNewSeason) {
                            NeedRefreshMap = true;
                            Messenger.Broadcast("MSG_ResetWorldMap");
                        }
                        // The flag is also copied into RealTerritoryCfgData's static IsNewSeason
                        // so territory config readers see the same value.
                        RealTerritoryCfgData.IsNewSeason = IsTerritoryNewSeason = isNewSeason;
                    }
                }
            }
        }

        public string GetLastStartAt()
        {
            string startAt = StartAt;
            if (string.IsNullOrEmpty(startAt))
            {
                return string.Empty;
            }

            // Assumes StartAt begins "yyyy-MM-dd": year at 0..3, month at 5..6 and day at 8..9.
            string year = startAt.Substring(0, 4);
            string month = startAt.Substring(5, 2);
            int yearInt = Convert.ToInt32(year);
            int monthInt = Convert.ToInt32(month);
            int day = Convert.ToInt32(startAt.Substring(8, 2));
            string lastStartAtDay = "01";
            string lastStartAtMonth = month;
            string lastStartAtYear = year;

            // A start on the 16th maps to the 1st of the same month. Any other day maps to the
            // 16th of the previous month, so January wraps to December of the prior year.
            if (day == 16)
            {
                lastStartAtDay = "01";
                lastStartAtMonth = month;
                lastStartAtYear = year;
            }
            else
            {
                lastStartAtDay = "16";
                if (monthInt == 1)
                {
                    lastStartAtMonth = "12";
                    lastStartAtYear = (yearInt - 1).ToString();
                }
                else
                {
                    int newMonth = monthInt - 1;
                    if (newMonth >= 10)
                    {
                        lastStartAtMonth = newMonth.ToString();
                    }
                    else
                    {
                        // Months below 10 are zero-padded to keep the two-digit format.
                        lastStartAtMonth = "0" + newMonth.ToString();
                    }

                    lastStartAtYear = year;
                }
            }

            return lastStartAtYear + '-' + lastStartAtMonth + '-' + lastStartAtDay;
        }

        public void GetTerritoryInfo()
        {
            // The reply goes through LoadProfile, so a refresh here can trigger the world map
            // reset broadcast.
            Client.BlockedRequest("GetTerritoryInfo").OnRequestSuccess(LoadProfile);
        }
    }
}
