/*
 * Holds the client's list of map logs, which only Sync2Server fills; Load ignores the stored
 * record. Sync2Server requests the logs, clears the list, adds one AirbaseLog per "Airbase" entry,
 * then adds one MapLog per entry in the "MapLog" section's "LogList". Along the way it drops
 * enemy-found logs unless the airbase season is ongoing and the log is newer than its start. It
 * finally passes "NameInfos" to the name cache. GetMapLogList returns the live list, so callers
 * see later syncs' changes.
 */
using System;
using System.Collections.Generic;

namespace Dravinix
{
    public class MapLogProfile : JsonProfile, IProfile
    {
        List<MapLog> _mapLogs = new List<MapLog>();

        protected override void Load(string jsonRecord)
        {
        }

        public List<MapLog> GetMapLogList()
        {
            return _mapLogs;
        }

        public async Cysharp.Threading.Tasks.UniTask Sync2Server()
        {
            var dic = await Client.BlockedRequest("MapLogic:GetMapLog");
            var airbaseLogObj = DataUtil.TryGetList(dic, "Airbase");
            // Cleared only after the request returns, so the old list stays readable while
            // waiting.
            _mapLogs.Clear();
            if (airbaseLogObj != null && airbaseLogObj is List<object> airBaseLogList)
            {
                foreach (var dicObj in airBaseLogList)
                {
                    var airBaseLog = new AirbaseLog((Dictionary<string, object>)dicObj);
                    _mapLogs.Add(airBaseLog);
                }
            }

            var mapLogOut = DataUtil.TryGetDictionary(dic, "MapLog");
            if (mapLogOut != null)
            {
                // Once "MapLog" exists, the indexer needs both "LogList" and "NameInfos" to be
                // present.
                var logListObj = mapLogOut["LogList"] as List<object>;
                if (logListObj != null)
                {
                    foreach (var dicObj in logListObj)
                    {
                        var mapLog = new MapLog((Dictionary<string, object>)dicObj);

                        if (mapLog.LogType == MapLogType.FindAirBaseEnemy)
                        {
                            if (ProfileMgr.AirbaseSeasonProfile.CheckSeasonState(out var seasonId) !=
                                AirBaseSeasonState.OngoIng) //未开启或者已经结束
                            {
                                continue;
                            }


                            DateTime start = TimeUtil.GetDateTimeAtZone(ProfileMgr.AirbaseSeasonProfile.SeasonStartTime,
                                Singleton<UserProfile>.Inst.Zoom);
                            // A log created exactly at the season start is also dropped.
                            if (mapLog.CreateAt <= start) //重点：只筛选当前赛季
                            {
                                continue;
                            }
                        }

                        _mapLogs.Add(mapLog);
                    }
                }

                var nameInfoList = mapLogOut["NameInfos"] as List<object>;
                if (nameInfoList != null)
                    UserNameCacheUtils.LoadNames(nameInfoList);
            }
        }
    }
}
