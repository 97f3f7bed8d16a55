/*
 * Raises Champions League battle reminders and handles the server-day rollover, polled through an
 * Update method that throttles its work to once a second. CheckTBBattle broadcasts
 * MSG_HasNewChampionsLeagueNotice at most once per group for each reminder window. It records the
 * sent keys in a static list shared by every instance. CheckNewDay resets the day's joined-battle
 * index and schedules a profile sync when the day changes in the server's logic zone.
 */
using UnityEngine;
using Dravinix.Realtime;

namespace Dravinix
{
    public class ChampionsLeagueNotifier
    {
        private float _nextCheckTime;
        private static System.Collections.Generic.List<string> _notifiedRecord = new System.Collections.Generic.List<string>();
        public static int NotifyTime_5 { get { return 300; } }

        public static int NotifyTime_2
        {
            get { return 120; }
        }
        
        public void Update()
        {
            if (Time.time > _nextCheckTime)
            {
                // Time.time is game time in seconds, so the checks below run at most about once
                // per second.
                _nextCheckTime = Time.time + 1f;
                CheckTBBattle();
                CheckNewDay();
            }
        }

        private int lastDay = -1;

        private void CheckNewDay()
        {
            var offset = TimeUtil.GetServerLogicZoneOffset();
            var serverTime = TimeManager.Inst.ServerTimestamp;
            var day = TimeUtil.GetDateTimeAtZone(serverTime, offset).Day;
            // The first call only records the current day, so starting up never counts as a day
            // change.
            if (lastDay == -1)
            {
                lastDay = day;
            }
            
            if (day != lastDay)
            {
                ProfileMgr.ChampionsLeagueProfile.TodayJoinedBattleIndex = 0;
                Invoker.Inst.InvokeDelay(delay2SyncUserprofile, 80, 0);
                lastDay = day;
            }
        }

        void delay2SyncUserprofile()
        {
            ProfileUtils.RequestUpdateUserProfile();
        }
        
        private void CheckTBBattle()
        {
            if (!GameEnv.IsInGarage)
            {
                return;
            }
            
            CLGroup group = CLGroupMgr.Inst.GetCurrentPrepareGroup();
            if (group == null)
            {
                return;
            }
            
            if (group.GroupState == ChampionsLeague_GroupState.Indeterminacy)
            {
                return;
            }

            if (group.Attacker == 0 || group.Defender == 0)
            {
                return;
            }
            
            // Seconds left until the battle. Below 120 this branch wins; for example, at 200
            // seconds only the five-minute branch below fires.
            if (group.BattleTime - TimeManager.Inst.ServerTimestamp < NotifyTime_2)
            {
                string key = group.Id + "_2";
                if (!_notifiedRecord.Contains(key))
                {
                    // The five-minute key is recorded too, so a group first seen inside two
                    // minutes never gets a late five-minute notice.
                    _notifiedRecord.Add(group.Id + "_5");
                    _notifiedRecord.Add(key);
                    Messenger.Broadcast("MSG_HasNewChampionsLeagueNotice");
                }
            }
            else if (group.BattleTime - TimeManager.Inst.ServerTimestamp < NotifyTime_5)
            {
                string key = group.Id + "_5";
                if (!_notifiedRecord.Contains(key))
                {
                    _notifiedRecord.Add(key);
                    Messenger.Broadcast("MSG_HasNewChampionsLeagueNotice");
                }
            }
        }
    }
}
