/*
 * Takes the room server's role in Photon offline mode. After an offline room is joined, it waits
 * half a real-time second, then broadcasts StartLoadBattlefield with the room's "OfflineRoomData"
 * property. OnRaiseEvent answers BattleSceneLoaded by broadcasting the "OfflineUnitData" property
 * as UnitJoinBattlefield, and echoes damage, cannon and missile events back to every receiver.
 * BroadcastEventToAll sends only in offline mode.
 */
using System.Collections.Generic;
using Photon;
using UnityEngine;
using Photon.Realtime;

namespace Photon
{
    public class PhotonPluginServer : Dravinix.MonoSingleton<PhotonPluginServer>
    {
        /// <summary>
        /// Shared options that deliver every raised event to all receivers, the local client
        /// included.
        /// </summary>
        private static RaiseEventOptions _raiseEventOptions = new RaiseEventOptions{Receivers=ReceiverGroup.All};
        public const int RoomActorNr = 0;

        protected override void Construct()
        {
            // This subscription is undone in Release.
            PhotonClientHandler.OnJoinedRoomEvent += OnJoinedRoomEvent;
        }

        void OnJoinedRoomEvent()
        {
            Debug.Log("JoinedRoomEvent");
            // Only offline rooms start the local loading sequence.
            if (Pun.PhotonNetwork.OfflineMode)
            {
                StartCoroutine(OnJoinedRoomEvent_Coroutine());
            }
        }

        System.Collections.IEnumerator OnJoinedRoomEvent_Coroutine()
        {
            // Real-time wait, so it is unaffected by Time.timeScale.
            yield return Yielders.GetWaitForSecondsRealtime(0.5f);
            StartLoadBattlefield();
        }

        static void StartLoadBattlefield()
        {
            Debug.Log(Pun.PhotonNetwork.CurrentRoom.CustomProperties.ToStringExt());
            // The room's custom properties must hold a byte-keyed dictionary under
            // "OfflineRoomData"; it is forwarded unchanged.
            var dict = (Dictionary<byte, object>)Pun.PhotonNetwork.CurrentRoom.CustomProperties["OfflineRoomData"];
            Debug.Log(dict.ToStringExt());
            BroadcastEventToAll(PlaneEventCode.StartLoadBattlefield, dict);
        }

        public static bool BroadcastEventToAll(byte evCode, object data)
        {
            if (Photon.Pun.PhotonNetwork.OfflineMode)
            {
                 return Pun.PhotonNetwork.RaiseEvent(evCode, data, _raiseEventOptions, ExitGames.Client.Photon.SendOptions.SendReliable);
            }

            // In online mode nothing is sent, and false signals that.
            return false;
        }

        public void OnRaiseEvent(byte eventCode, object eventContent)
        {
            switch (eventCode)
            {
                case PlaneEventCode.BattleSceneLoaded:
                {
                    // The unit data comes from the room's "OfflineUnitData" custom property and is
                    // broadcast as is.
                    var unitDatas = (Dictionary<byte, object>)Pun.PhotonNetwork.CurrentRoom.CustomProperties["OfflineUnitData"];
                        
                    BroadcastEventToAll(PlaneEventCode.UnitJoinBattlefield, unitDatas);
                    break;
                }
                case PlaneEventCode.LoadingSceneUnloaded:
                   
                    // Accepted with no action.
                    break;

                case  PlaneEventCode.ApplyDamage:
                case  PlaneEventCode.CannonFire:
                case  PlaneEventCode.MissileFire:
                    // Re-broadcast unchanged under the same code, so every client, sender
                    // included, receives these.
                    BroadcastEventToAll((byte)eventCode, eventContent);
                    break;
            }
        }

        protected override void Release()
        {
            PhotonClientHandler.OnJoinedRoomEvent -= OnJoinedRoomEvent;
        }
    }
}
