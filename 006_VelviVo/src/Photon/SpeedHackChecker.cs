/*
 * Runs a two-message timing check for SpeedHackV2 and handles a cheat warning. StartCheck reads
 * the duration to measure from ClientTime, replaces it with the current game time, bumps Seq and
 * sends at once. A coroutine then waits until that much game time has passed and sends again with
 * the measured elapsed time and the next Seq. CheatWarn optionally shows a tip, stops disconnect
 * monitoring, clears the remembered room, disconnects and resets the room manager.
 */
using System.Collections;
using Photon;
using UnityEngine;
using Dravinix;
using Dravinix.Photon;
using Dravinix.UnityTimer;
using VelviVo;

using Photon.Pun;

namespace Photon
{
    public class SpeedHackChecker : MonoSingletonAC<SpeedHackChecker>
    {
        public static bool ShowCheatTip = true;

        public void StartCheck(SpeedHackDataV2 speedHackData)
        {
            // ClientTime arrives holding the duration to measure before it is overwritten; for
            // example, 5 means wait until 5 seconds of Time.time have passed.
            var duration = speedHackData.ClientTime;
            speedHackData.ClientTime = Time.time;
            speedHackData.Seq += 1;
            PhotonClient.RaiseEvent( PlaneEventCode.SpeedHackV2, speedHackData, true, _sendOptions);
            // Pushes the queued event out immediately rather than at the next regular send.
            PhotonNetwork.NetworkingClient.LoadBalancingPeer.SendOutgoingCommands();
             StartCoroutine(Check_IEnumerator(speedHackData, duration));
        }
        
        IEnumerator Check_IEnumerator(SpeedHackDataV2 speedHackData, float duration)
        {
            var startTime = Time.time;
            float curDuration = Time.time - startTime;
            // Time.time follows timeScale, so with timeScale 2 a 5-second duration ends after
            // roughly 2.5 real seconds.
            while (curDuration < duration)
            {
                yield return null;
                curDuration = Time.time - startTime;
            }
            // The second message carries the measured game-time span, which is at least the
            // requested duration, and a Seq one higher than the first.
            speedHackData.ClientTime = curDuration;
            speedHackData.Seq += 1;
            PhotonClient.RaiseEvent(PlaneEventCode.SpeedHackV2, speedHackData, true, _sendOptions);
            PhotonNetwork.NetworkingClient.LoadBalancingPeer.SendOutgoingCommands();
        }

        /// <summary>
        /// Both sends of a check use sequence channel 1.
        /// </summary>
        private Realtime.RaiseEventOptions _sendOptions = new Realtime.RaiseEventOptions {SequenceChannel = 1};

        public void CheatWarn()
        {
            if (ShowCheatTip)
            {
                DialogPage.Show("Tip", "CheatSuspectMsg", null, "Ok");
            }
            var disconnectProcessor = FindObjectOfType<DisconnectProcessor>();
            if (disconnectProcessor != null)
            {
                // Disconnect monitoring is switched off before PhotonNetwork.Disconnect is called
                // below.
                disconnectProcessor.NeedMonitorDisconnect = false;
            }
            PhotonHelper.ClearLastPhotonRoom();
            PhotonNetwork.Disconnect();
            GameRoomMgr.Inst.Reset();
        }

        protected override void Construct()
        {
            name = GetType().ToString();
        }

        protected override void Release()
        {
        }
    }
}
