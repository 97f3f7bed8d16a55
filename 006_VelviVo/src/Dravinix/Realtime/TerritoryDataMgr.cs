/*
 * Keeps the territory profile current from realtime pushes, with a sequence number deciding which
 * data applies. SyncTerritoryMisc pushes reload the territory misc config, but only when syncing
 * is enabled and the push names this player's host hash. UpdateTerritoryData pushes and replies
 * are loaded only when their sequence number is newer. Subs subscribes on the server and fetches
 * the full data through GetTerritoryData if the reply's sequence number is ahead of the stored
 * one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Dravinix;
using Dravinix.Base.EF5;

namespace Dravinix.Realtime
{
    public class TerritoryDataMgr : MonoSingleton<TerritoryDataMgr>
    {
        /// <summary>
        /// Inspector toggle: when false, SyncTerritoryMisc pushes are ignored, but territory data
        /// updates still apply.
        /// </summary>
        [Header("允许长连接实时更新TerritoryMisc数据")]
        public bool EnableSyncTerritoryMisc = true;

        protected override void Construct()
        {
            RealtimeMgr.OnCommandReceived += ProcessCmdInMainThread;
            RealtimeMgr.OnDisconnectedEvent += OnDisconnected;
        }

        protected override void Release()
        {
            RealtimeMgr.OnCommandReceived -= ProcessCmdInMainThread;
            RealtimeMgr.OnDisconnectedEvent -= OnDisconnected;
        }

        private void ProcessCmdInMainThread(Dictionary<string, object> dict, String rawMsg)
        {
            String cmdName = (String)dict["cmd"];
            if (cmdName.Equals("SyncTerritoryMisc", StringComparison.OrdinalIgnoreCase))
            {
                if (EnableSyncTerritoryMisc && (String)dict["host"] == Singleton<UserProfile>.Inst.HostNameMd5)
                {
                    CfgDataCollection.GetTerritoryCfgData().LoaddTerritoryMisc((String)dict["content"]);
                }
            }
            else if (cmdName.Equals("UpdateTerritoryData", StringComparison.OrdinalIgnoreCase))
            {
                UpdateTerritoryData(dict);
            }
        }

        public void Subs()
        {
            MonoSingleton<RealtimeMgr>.Inst.Realtime.RunCommandAsync(
                "SubsTerritoryData",
                new Dictionary<string, object>(1) { { "host", Singleton<UserProfile>.Inst.HostNameMd5 } }
             ).OnCommandSuccess(t =>
            {
                if (RealtimeMgr.GetSN(t) > ProfileMgr.TerritoryProfile.sn)
                {
                    GetTerritoryData();
                }
            });
        }

        private void GetTerritoryData()
        {
            MonoSingleton<RealtimeMgr>.Inst.Realtime.RunCommandAsync(
                "GetTerritoryData",
                new Dictionary<string, object>(1) { { "host", Singleton<UserProfile>.Inst.HostNameMd5 } }
            ).OnCommandSuccess(UpdateTerritoryData);
        }

        private static void UpdateTerritoryData(IDictionary<string, object> dict)
        {
            long newSN = RealtimeMgr.GetSN(dict);
            // Older or equal sequence numbers are dropped, so a late reply cannot overwrite newer
            // data. For example, with 5 stored, an incoming 6 loads and stores 6, and a repeated 6
            // is then ignored.
            if (newSN > ProfileMgr.TerritoryProfile.sn)
            {
                ProfileMgr.TerritoryProfile.LoadTerritoryData(dict["data"] as List<object>);
                ProfileMgr.TerritoryProfile.sn = newSN;
            }
        }

        /// <summary>
        /// Subscribed to disconnects but does nothing, so the loaded territory data and its
        /// sequence number survive a disconnect.
        /// </summary>
        private void OnDisconnected()
        {
        }
    }
}
