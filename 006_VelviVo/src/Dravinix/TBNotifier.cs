/*
 * Checks once a second whether any territory battle for the user's team is about to start, and
 * broadcasts MSG_HasNewTerritoryNotice the first time each territory qualifies. It only checks
 * while the user is in the garage and belongs to a team. The list of territories already announced
 * is static, so it is shared by all instances, and nothing here clears it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Dravinix
{
	public class TBNotifier
    {
        private static List<int> _notifiedRecord = new List<int>();

        /// <summary>
        /// Starts at 0, so the first Update after game time passes zero runs a check.
        /// </summary>
        private float _nextCheckTime;

        /// <summary>
        /// The threshold in seconds that the battle-status time is compared against.
        /// </summary>
        public static int NotifyTime { get { return 180; } } // 3分钟

        public void Update()
        {
            if (Time.time > _nextCheckTime)
            {
                // The next check is scheduled before this one runs, so checks stay about one
                // second apart however long this one takes.
                _nextCheckTime = Time.time + 1f; // 1秒检测一次
                CheckTBBattle();
            }
        }

        private void CheckTBBattle()
		{
			if (!GameEnv.IsInGarage)
            {
                return;
            }
            var teamId = Singleton<UserProfile>.Inst.TeamId;
            if (teamId <= 0)
            {
                return;
            }
			var cfgList = CfgDataCollection.GetTerritoryCfgData().GetAllTerritoryId();
			foreach (var id in cfgList)
			{
                double serverTime;
                if (ProfileMgr.TerritoryProfile.GetTerritoryBattleStatusDetail(teamId, id, out serverTime) == TerritoryBattleStatus.WaitBattle)
                {
                    // A territory qualifies when its status is WaitBattle and the time value
                    // returned is below 180. Once added to the record, it never triggers the
                    // broadcast again.
                    if (serverTime < NotifyTime && !_notifiedRecord.Contains(id))
                    {
                        _notifiedRecord.Add(id);
                        Messenger.Broadcast("MSG_HasNewTerritoryNotice");
                    }
                }
			}
			
		}
	}
}
