/*
 * Maps a time within the week to a territory-war phase code, using one phase table for China
 * servers and another for all other regions, and turns that code into localized hint and countdown
 * strings. The other methods walk every configured territory id against TerritoryProfile records
 * for this week's bid sequence. From those records they list the player's team wars, find the
 * nearest waiting battle, and map each attacked territory to the adjacent territory it is attacked
 * from. Phase codes are plain ints: 0, 1, 2, 3, 4 and -1 for China, and three-digit codes whose
 * last digit selects a battle zone for global servers.
 */
using JetBrains.Annotations;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Dravinix {
    /// <summary>
    /// One phase window. Offsets are hours from the start of the week, and state is the phase code
    /// returned by the lookup methods.
    /// </summary>
    public class TerritoryDisplayPeriod
    {
        public float startOffset;
        public float finishOffset;
        public int state;

        public TerritoryDisplayPeriod(float startOffset, float finishOffset, int state)
        {
            this.startOffset = startOffset;
            this.finishOffset = finishOffset;
            this.state = state;
        }
    }

    public static class TerritoryUtils
    {
        /// <summary>
        /// Each pair is a start hour and a length in hours, matching the two battle windows at 116
        /// and 140 in china_info.
        /// </summary>
        public static float[][] China_BattleTime = new float[][]
        {
            new float[]{116, 0.46F}, new float[]{140, 0.46F}
        };
        
        /// <summary>
        /// Keyed by start hour, with a battle length of 0.46 hours (about 27.6 minutes) for each
        /// entry.
        /// </summary>
        public static Dictionary<float, float> Global_BattleTime = new Dictionary<float, float>
        {
            {126, 0.46F},{134, 0.46F},{142, 0.46F}
        };
        
        /// <summary>
        /// Hour offsets from Monday 00:00. For example, 116 is Friday 20:00, and that battle window
        /// ends 0.46 hours later. Adjacent windows share endpoints, and because the lookup uses
        /// inclusive bounds and scans in order, an exact boundary matches the earlier window.
        /// </summary>
        private static List<TerritoryDisplayPeriod> china_info = new List<TerritoryDisplayPeriod> (){
                new TerritoryDisplayPeriod(0, 54, 0),
                new TerritoryDisplayPeriod(54, 68, 1),
                new TerritoryDisplayPeriod(68, 116, 2),
                new TerritoryDisplayPeriod(116, 116+0.46f, 3),
                new TerritoryDisplayPeriod(116+0.46f, 140, 2),
                new TerritoryDisplayPeriod(140, 140+0.46f, 4),
                new TerritoryDisplayPeriod(140+0.46f, 168, -1)
            };
            
        /// <summary>
        /// Three consecutive 8-hour declaration windows (101–103) run from hour 62 to 86, followed
        /// by alternating waiting (20x) and battle (30x) windows. An offset past the last finish
        /// falls through to state 0.
        /// </summary>
        private static List<TerritoryDisplayPeriod> global_info = new List<TerritoryDisplayPeriod> (){
                new TerritoryDisplayPeriod(0, 62, 0),
                new TerritoryDisplayPeriod(62, 70, 101),
                new TerritoryDisplayPeriod(70, 78, 102),
                new TerritoryDisplayPeriod(78, 86, 103),
                new TerritoryDisplayPeriod(86, 134, 201),
                new TerritoryDisplayPeriod(134, 134+0.46f, 301),
                new TerritoryDisplayPeriod(134+0.46f, 142, 202),
                new TerritoryDisplayPeriod(142, 142+0.46f, 302),
                new TerritoryDisplayPeriod(142+0.46f, 150, 203),
                new TerritoryDisplayPeriod(150, 150+0.46f, 303),
                new TerritoryDisplayPeriod(150+0.46f, 176, -1),
            };

        /// <summary>
        /// Offset is seconds since Monday 00:00 in the PRC zone. Tuesday 01:00 gives 90000 s (25
        /// h), which on China servers lands in the 0–54 h window with 104400 s left.
        /// </summary>
        public static int GetTerritoryDisplayState(out float time2Finish, out bool defer)
        {
            var ts = MonoSingleton<TimeManager>.Inst.ServerTimestamp;
            var serverRegion = ProfileUtils.GetServerRegion();
            var weekDayZeroZoneTime = TimeUtil.GetMondayTimestamp(ts, TimeManager.PRCZoneOffsetSeconds);
            var dayTime = (float) (ts - weekDayZeroZoneTime);
            return GetTerritoryDisplayState(serverRegion, dayTime, out time2Finish, out defer);
        }

        /// <summary>
        /// Declaration states are checked for a bid deferral before the time range. Because of that
        /// order, a deferral in an earlier declaration window returns that state with defer true
        /// and time2Finish set to lastSec, even when secOffset lies elsewhere. When nothing
        /// matches, it returns 0 with time2Finish 0.
        /// </summary>
        private static int GetTerritoryDisplayState(Dravinix.GameFramework.ServerRegion serverRegion, float secOffset, out float time2Finish, out bool defer)
        {
            defer = false;
            time2Finish = 0;
            var serverTS = MonoSingleton<TimeManager>.Inst.ServerTimestamp;
            var infoList = serverRegion == Dravinix.GameFramework.ServerRegion.China ? china_info : global_info;
            var cnt = infoList.Count;
            for (var idx = 0; idx < cnt; ++idx)
            {
                var period = infoList[idx];
                var startSec = TimeUtil.Hour2Seconds(period.startOffset);
                var finishSec = TimeUtil.Hour2Seconds(period.finishOffset);
                // Only the declaration states 1, 101, 102 and 103 get a time type, so the other
                // periods are matched by time range alone.
                var timeType = TerritoryTimeType.Invalid;
                if (period.state == 1)
                {
                    timeType = TerritoryTimeType.Declaration;
                }
                else if (period.state == 101)
                {
                    timeType = TerritoryTimeType.England;
                }
                else if (period.state == 102)
                {
                    timeType = TerritoryTimeType.WestEurope;
                }
                else if (period.state == 103)
                {
                    timeType = TerritoryTimeType.EastEurope;
                }

                if (timeType != TerritoryTimeType.Invalid && ProfileMgr.TerritoryProfile.AnyTerritoryInBidDefer((int)timeType, serverTS, out var lastSec))
                {
                    time2Finish = lastSec;
                    defer = true;
                    return period.state;
                }
                else if (secOffset >= startSec && secOffset <= finishSec)
                {
                    // Remaining seconds until this window closes.
                    time2Finish = (float)(finishSec - secOffset);
                    return period.state;
                }
            }
            return 0;
        }

        /// <summary>
        /// Builds the localized hint and countdown for the state found by the private lookup. For
        /// global codes, state % 10 picks the battle zone, so 202 becomes zone 2.
        /// </summary>
        public static int GetTerritoryDisplayState_UI(Dravinix.GameFramework.ServerRegion serverRegion, float secOffset, bool needColor, out string hintStr, out string timeStr, out float time2Finish)
        {
            hintStr = string.Empty;
            timeStr = string.Empty;
            var state = GetTerritoryDisplayState(serverRegion, secOffset, out time2Finish, out var deferConfirm);
            bool deferEnable = false;
            var timestamp = MonoSingleton<TimeManager>.Inst.ServerTimestamp;
            switch (state) {
                case 0:
                    hintStr = LanguageManager.GetAddColonValue("DeclarationStartIn"); break;
                case 1:
                    hintStr = LanguageManager.GetAddColonValue("DeclarationEndsIn");
                    // The extended marker can only be added for declaration states, and only when
                    // the lookup reported a deferral.
                    deferEnable = deferConfirm;
                    break;
                case 101:
                case 102:
                case 103:
                    string battleZone1 = LocalizeUtils.GetBattleZone(state % 10);
                    hintStr = LanguageManager.GetAddColonValue(LanguageManager.GetValue("DeclarationEndsIn_Global", battleZone1));
                    deferEnable = deferConfirm;
                    break;
                case 2:
                    hintStr = LanguageManager.GetAddColonValue("WarStartIn"); break;
                case 201:
                case 202:
                case 203:
                    string battleZone2 = LocalizeUtils.GetBattleZone(state % 10);
                    hintStr = LanguageManager.GetAddColonValue(LanguageManager.GetValue("WarStartIn_Global", battleZone2));
                    break;
                case 3:
                case 4:
                    hintStr = LanguageManager.GetValue("BattleStartInProgress");
                    break;
                case 301:
                case 302:
                case 303:
                    string battleZone3 = LocalizeUtils.GetBattleZone(state % 10);
                    hintStr = LanguageManager.GetValue("BattleStartInProgress_Global", battleZone3);
                    break;
                case -1:
                    hintStr = LanguageManager.GetValue("WeeklyEmpireWarEnds");
                    break;
            }
            // The final state -1 gets no countdown, so timeStr stays empty. needColor switches to
            // the colored formatter.
            if (state != -1)
            {
                timeStr = needColor ? TimeFormatter.FormatTimeByColor(time2Finish, TimeFormatter.TimeUnitType.FullUnitMax, "#a95f00") : TimeFormatter.FormatTime(time2Finish);
                if (deferEnable)
                    timeStr += "(" + LanguageManager.GetValue("DeclarationExtended") + ")";
            }
            
            return state;
        }

        public static string GetNpcTeamName(Dravinix.GameFramework.ServerRegion serverRegion, int territoryId)
        {
            // Joins the territory's region name, a language-specific space and the guard label.
            return LocalizeUtils.GetTerritoryRegionName(territoryId) + LanguageManager.GetLanguageSpace() + LanguageManager.GetValue("TerritoryGuard");
        }

        public static int GetNpcTeamAvatar(int territoryId)
        {
            // The same avatar id is returned for every territory.
            return 11;
        }

        /**
         * 得到距离当前时间最近的处于等待开战的地区及其开启时间
         */
        public static int GetNearestWaitBattleTerritoryBattle(out double time2Open)
        {
            // Without a team (id 0 or below), it returns 0 and time2Open stays 0.
            time2Open = 0;
            var teamId = Singleton<UserProfile>.Inst.TeamId;
            if (teamId <= 0)
            {
                return 0;
            }
            
            var nearestTerId = 0;
            var territoryIds = CfgDataCollection.GetTerritoryCfgData().GetAllTerritoryId();
            var nearestStartTime = double.MaxValue;
            // Keeps the WaitBattle territory with the smallest bidSettle. The strict comparison
            // means the first one seen wins a tie.
            foreach (var territoryId in territoryIds)
            {
                TerritoryBattleStatus status = ProfileMgr.TerritoryProfile.GetTerritoryBattleStatusDetail(teamId, territoryId, out double bidSettle);

                if (status == TerritoryBattleStatus.WaitBattle)
                {
                    if (bidSettle < nearestStartTime)
                    {
                        nearestStartTime = bidSettle;
                        nearestTerId = territoryId;
                    }
                }
            }

            // When no territory is waiting, the id is 0 and time2Open is double.MaxValue.
            time2Open = nearestStartTime;
            return nearestTerId;
        }
        
        /**
         * 获取玩家所属军团的待打的地区
         * 没有返回空数组，有返回地区Id数组
         */
        public static List<int> GetPlayerTeamTerritoryWarList(bool includeArranged)
        {
            // A territory is listed when the team is its current bidder or its owner for this
            // week's sequence. Its state must be Bid, or Bid or Arranged when includeArranged is
            // set.
            var territoryList = new List<int>();
            if (!Singleton<UserProfile>.Inst.InTeam)
            {
                return territoryList;
            }
            var teamId = Singleton<UserProfile>.Inst.TeamId;
            var currentSeq = ProfileMgr.TerritoryProfile.GetThisWeekBidSeq();
            var territoryIds = CfgDataCollection.GetTerritoryCfgData().GetAllTerritoryId();
            foreach (var territoryId in territoryIds)
            {
                var territoryCfgItem = CfgDataCollection.GetTerritoryCfgData().GetTerritoryCfgItem(territoryId);
                if (territoryCfgItem == null)
                {
                    continue;
                }
                
                var regionRecord = ProfileMgr.TerritoryProfile.GetTerritoryRegionRecord(territoryCfgItem.id);
                // Records from a different bid sequence belong to another week and are skipped.
                if (regionRecord == null || currentSeq != regionRecord.btSeq)
                {
                    continue;
                }

                // A territory with no positive bidder id has no war this week and is skipped.
                var bidder = regionRecord.GetCurrentBidder(currentSeq);
                if (bidder <= 0)
                {
                    continue;
                }
                
                if (bidder != teamId && regionRecord.owner != teamId)
                {
                    continue;
                }
                
                if (includeArranged)
                {
                    if (regionRecord.btState == TerritoryBtState.Bid || regionRecord.btState == TerritoryBtState.Arranged)
                    {
                        territoryList.Add(territoryId);
                    }
                }
                else
                {
                    if (regionRecord.btState == TerritoryBtState.Bid)
                    {
                        territoryList.Add(territoryId);
                    }
                }
            }

            return territoryList;
        }

        /// <summary>
        /// 获取当前玩家军团攻打的战区
        /// </summary>
        /// <returns></returns>
        public static List<int> GetPlayerTeamAttackTerritoryWarList()
        {
            // Same filters as GetPlayerTeamTerritoryWarList, but only territories whose current
            // bidder is the team are listed, whatever their btState.
            var territoryList = new List<int>();
            if (!Singleton<UserProfile>.Inst.InTeam)
            {
                return territoryList;
            }
            var teamId = Singleton<UserProfile>.Inst.TeamId;
            var currentSeq = ProfileMgr.TerritoryProfile.GetThisWeekBidSeq();
            var territoryIds = CfgDataCollection.GetTerritoryCfgData().GetAllTerritoryId();
            foreach (var territoryId in territoryIds)
            {
                var territoryCfgItem = CfgDataCollection.GetTerritoryCfgData().GetTerritoryCfgItem(territoryId);
                if (territoryCfgItem == null)
                {
                    continue;
                }
                
                var regionRecord = ProfileMgr.TerritoryProfile.GetTerritoryRegionRecord(territoryCfgItem.id);
                if (regionRecord == null || currentSeq != regionRecord.btSeq)
                {
                    continue;
                }

                var bidder = regionRecord.GetCurrentBidder(currentSeq);
                if (bidder <= 0)
                {
                    continue;
                }
                          
                if (bidder != teamId)
                {
                    continue;
                }
                
                territoryList.Add(territoryId);
            }
            return territoryList;
        }
        
        /**
         * 获取战争路线图
         */
        public static Dictionary<int,int> TerritoryWarPath()
        {
            // Maps each contested territory id to a territory owned by its bidder that links to
            // it, or to 0 when there is none. Records whose bidder is also the owner are left out
            // of the map.
            Dictionary<int,int> dic = new Dictionary<int, int>();
            List<TerritoryRegionRecord> list = new List<TerritoryRegionRecord>();
            int currentSeq = ProfileMgr.TerritoryProfile.GetThisWeekBidSeq();
            var territoryIds = CfgDataCollection.GetTerritoryCfgData().GetAllTerritoryId();
            foreach (var territoryId in territoryIds)
            {
                var territoryCfgItem = CfgDataCollection.GetTerritoryCfgData().GetTerritoryCfgItem(territoryId);
                if (territoryCfgItem == null)
                {
                    continue;
                }
                
                var regionRecord = ProfileMgr.TerritoryProfile.GetTerritoryRegionRecord(territoryCfgItem.id);
                if (regionRecord == null || currentSeq != regionRecord.btSeq)
                {
                    continue;
                }
                           
                if (regionRecord.btState != TerritoryBtState.Bid && regionRecord.btState!=TerritoryBtState.Arranged)
                {
                    continue;
                }

                if (regionRecord.GetCurrentBidder(currentSeq) <= 0)
                {
                    continue;
                }
                
                list.Add(regionRecord);
            }
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i].bidder != list[i].owner)
                {
                    int nearstRegion = GetNearstRegion(list[i].bidder, list[i].id);
                    dic[list[i].id] = nearstRegion;
                }
            }
            return dic;
        }

        /**
         * 距离进攻的地块最近的所处军团的领地
         */
        private static int GetNearstRegion(int teamId, int regionId)
        {
            // Picks the smallest id among the team's territories whose linkOthers contains
            // regionId. For example, if owned 7 and 3 both link, the result is 3. Int32.MaxValue
            // serves as the "none found" marker and becomes 0.
            int nearstRegion = Int32.MaxValue;
            List<int> allTerritoryList = ProfileMgr.TerritoryProfile.GetOwnTerritory(teamId);
            for (int i = 0; i < allTerritoryList.Count; i++)
            {
                if (((ICollection<int>)CfgDataCollection.GetTerritoryCfgData().GetTerritoryCfgItem(allTerritoryList[i])
                        .linkOthers).Contains(regionId) && nearstRegion > allTerritoryList[i])
                {
                    nearstRegion = allTerritoryList[i];
                }
            }

            if (nearstRegion != Int32.MaxValue)
            {
                return nearstRegion;
            }
            return 0;
        }
        
        /// <summary>
        /// 计算参与的人次
        /// </summary>
        /// <param name="record"></param>
        /// <param name="teamId"></param>
        /// <returns></returns>
        public static int GetParticipateMemberCnt(TerritoryRegionRecord record, int teamId)
        {
            // bidCnt packs two counts: the owner's count above the last two digits and the
            // bidder's count in them, so 1205 gives 12 for the owner and 5 for the bidder. The
            // owner check runs first.
            if (record == null)
            {
                return 0;
            }
            int partTime = 0;
            if (record.owner == teamId)
            {
                partTime = Mathf.FloorToInt(record.bidCnt / 100);
            }
            else if (record.bidder == teamId)
            {
                partTime = record.bidCnt % 100;
            }
            return partTime;
        }

        /// <summary>
        /// 获取战区分配的角色
        /// </summary>
        /// <param name="camp"></param>
        /// <returns></returns>
        public static TerritoryWarRole GetWarRole(Camp camp)
        {
            // Any camp other than Defenser or Aggrssor maps to None.
            switch (camp) {
                case Camp.Defenser:
                    return TerritoryWarRole.Defender;
                case Camp.Aggrssor:
                    return TerritoryWarRole.Attacker;
            }
            return TerritoryWarRole.None;
        }
    }
}
