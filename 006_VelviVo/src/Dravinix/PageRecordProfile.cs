/*
 * Remembers, per popup page, the latest season id for which the popup has been recorded, so each
 * popup shows at most once per new season. Load fills these ids from the server dictionary under
 * the short keys in pageKeyList. Each NeedShow check compares a stored id with the current season
 * id from SeasonProfile or SeasonManualProfile, usually after checking that the feature is open.
 * The matching Sync method stores the current id and sends that page's key to the server. Load and
 * the SyncToServer indices share the order of pageKeyList, so the two must stay aligned.
 */
using System;
using System.Collections.Generic;
namespace Dravinix
{
    public class PageRecordProfile : IProfile
    {
        public void Load(Dictionary<string, object> dict)
        {
            if (dict != null)
            {
                // Indices 0 to 5 map to EO, ER, WD, EOTM, SMO and SMTO, the same indices the Sync
                // methods pass to SyncToServer.
                _empireStartId = DataUtil.TryGetInt(dict, pageKeyList[0]);
                _empireEndId = DataUtil.TryGetInt(dict, pageKeyList[1]);
                _worldDominatorId = DataUtil.TryGetInt(dict, pageKeyList[2]);
                var viewStr = DataUtil.TryGetString(dict, pageKeyList[3]);
                // Reset first so a missing view string leaves both values at zero instead of
                // keeping older ones.
                _empireStartViewId = 0;
                _empireStartViewTime = 0;
                if (!string.IsNullOrEmpty(viewStr))
                {
                    // The view string holds seasonId_timestamp; a part that fails to parse leaves
                    // 0, because TryParse writes the default on failure.
                    string[] fields = viewStr.Split('_');
                    if (fields.Length > 0) int.TryParse(fields[0], out _empireStartViewId);
                    if (fields.Length > 1) double.TryParse(fields[1], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out _empireStartViewTime);
                }

                _seasonManualId = DataUtil.TryGetInt(dict, pageKeyList[4]);
                _seasonManualTreasureOpenId = DataUtil.TryGetInt(dict, pageKeyList[5]);
            }
        }

        private void SyncToServer(int index)
        {
            // Out-of-range indices are ignored; only the key name is sent, not the stored id.
            if (index >= 0 && index < pageKeyList.Count)
            {
                Client.Request("SyncPageRecord", pageKeyList[index]);
            }
        }

        public bool NeedShowEmpireOpen()
        {
            if (!GameFuncMgr.IsTerritoryModeOpen())
            {
                return false;
            }
            var now = MonoSingleton<TimeManager>.Inst.ServerTimestamp;
            // Only shown while the current territory season is still running.
            if (now < ProfileMgr.SeasonProfile.TerritorySeasonEndAt)
            {
                var sid = ProfileMgr.SeasonProfile.TerritorySeasonId;
                // Once the open record reaches the current season the popup stays hidden; before
                // that it shows if the last view was for an older season or on a different day, by
                // the user's Zoom.
                if (_empireStartId >= sid) return false;
                return !TimeUtil.IsSameDay(now, _empireStartViewTime, Singleton<UserProfile>.Inst.Zoom) ||
                       _empireStartViewId < sid;
            }

            return false;
        }

        public void SyncEmpireOpenRecord()
        {
            _empireStartId = ProfileMgr.SeasonProfile.TerritorySeasonId;
            SyncToServer(0);
        }

        public void SyncEmpireOpenViewTime()
        {
            // Records the view for this season and today, so NeedShowEmpireOpen stays false until
            // the next day; _empireStartId is left unchanged.
            _empireStartViewId = ProfileMgr.SeasonProfile.TerritorySeasonId;
            _empireStartViewTime = MonoSingleton<TimeManager>.Inst.ServerTimestamp;
            SyncToServer(3);
        }

        public bool NeedShowEmpireReview()
        {
            if (!GameFuncMgr.IsTerritoryModeOpen())
            {
                return false;
            }
            //玩家必须要有战队
            if (!Singleton<UserProfile>.Inst.InTeam) return false;
            //从未参与战队的玩家也不弹窗
            if (ProfileMgr.TeamProfile.Myself == null) return false;
            return _empireEndId < ProfileMgr.SeasonProfile.LastEndTerritorySeasonId;
        }

        public void SyncEmpireReviewRecord()
        {
            _empireEndId = ProfileMgr.SeasonProfile.LastEndTerritorySeasonId;
            SyncToServer(1);
        }

        public bool NeedShowLastWorldDominator()
        {
            // Unlike the empire checks, no mode or team condition applies here.
            return _worldDominatorId < ProfileMgr.SeasonProfile.LastEndTerritorySeasonId;
        }

        public void SyncWorldDominatorRecord()
        {
            _worldDominatorId = ProfileMgr.SeasonProfile.LastEndTerritorySeasonId;
            SyncToServer(2);
        }

        public bool NeedShowSeasonManualOpen()
        {
            if (!GameFuncMgr.IsSeasonManualUnlock())
            {
                return false;
            }
            //新的赛季存在了才显示
            var cur = CfgDataCollection.GetSeasonManualCfgData().GetSeasonAtGivenTime(MonoSingleton<TimeManager>.Inst.ServerTimestamp);
            // cur only serves as a gate; the comparison below uses SeasonManualProfile's season
            // id.
            if (cur == null)
            {
                return false;
            }
            return _seasonManualId < ProfileMgr.SeasonManualProfile.GetSeasonId();
        }

        public void SyncSeasonManualOpenRecord()
        {
            _seasonManualId = ProfileMgr.SeasonManualProfile.GetSeasonId();
            SyncToServer(4);
        }

        public bool NeedShowTreasureOpen()
        {
            if (!GameFuncMgr.IsSeasonManualUnlock())
            {
                return false;
            }
            // The treasure popup also needs the treasure to be open, beyond the unlock check
            // above.
            if (!ProfileMgr.SeasonManualProfile.IsTreasureOpen()) return false;
            return _seasonManualTreasureOpenId < ProfileMgr.SeasonManualProfile.GetSeasonId();
        }

        public void SyncTreasureOpenRecord()
        {
            _seasonManualTreasureOpenId = ProfileMgr.SeasonManualProfile.GetSeasonId();
            SyncToServer(5);
        }

        private Dictionary<string, object> _recordDic = new Dictionary<string, object>();
        private readonly List<string> pageKeyList = new List<string> { "EO", "ER", "WD", "EOTM", "SMO", "SMTO" };

        private int _empireStartId;
        private int _empireEndId;
        private int _worldDominatorId;
        private double _empireStartViewTime;
        private int _empireStartViewId;

        private int _seasonManualId;
        private int _seasonManualTreasureOpenId;
    }
}
