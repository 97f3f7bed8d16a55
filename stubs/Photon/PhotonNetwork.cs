// Replacement for PUN's PhotonNetwork: own code written from the game's calls; one local client on the in-process room service.
using System;
using ExitGames.Client.Photon;
using Photon.Realtime;

namespace Photon.Pun
{
    public enum PunLogLevel { ErrorsOnly, Informational, Full }

    public static class PhotonNetwork
    {
        public static readonly LoadBalancingClient NetworkingClient = new LoadBalancingClient();
        internal static bool OfflineModeFlag;

        public static PunLogLevel LogLevel = PunLogLevel.ErrorsOnly;
        public static bool CrcCheckEnabled { get; set; }
        public static float MinimalTimeScaleToDispatchInFixedUpdate = -1f;
        public static bool IsMessageQueueRunning { get; set; } = true;
        public static int SendRate { get; set; } = 30;

        public static AuthenticationValues AuthValues
        {
            get { return NetworkingClient.AuthValues; }
            set { NetworkingClient.AuthValues = value; }
        }

        public static bool OfflineMode
        {
            get { return OfflineModeFlag; }
            set
            {
                if (value == OfflineModeFlag) return;
                if (value && NetworkingClient.IsConnected)
                {
                    UnityEngine.Debug.LogError("Can't start OFFLINE mode while connected!");
                    return;
                }
                OfflineModeFlag = value;
                if (value) LocalRoomService.EnterOfflineMode();
                else
                {
                    NetworkingClient.CurrentRoom = null;
                    NetworkingClient.LocalPlayer.ActorNumber = -1;
                    NetworkingClient.State = ClientState.Disconnected;
                }
            }
        }

        public static ClientState NetworkClientState { get { return NetworkingClient.State; } }
        public static bool IsConnected { get { return OfflineModeFlag || NetworkingClient.IsConnected; } }
        public static bool InRoom { get { return NetworkClientState == ClientState.Joined && NetworkingClient.CurrentRoom != null; } }
        public static Room CurrentRoom { get { return NetworkingClient.CurrentRoom; } }
        public static Player LocalPlayer { get { return NetworkingClient.LocalPlayer; } }

        public static bool IsMasterClient
        {
            get { return OfflineModeFlag || (InRoom && CurrentRoom.MasterClientId == LocalPlayer.ActorNumber); }
        }

        public static Player[] PlayerList
        {
            get
            {
                Room r = CurrentRoom;
                if (r == null) return new Player[0];
                Player[] l = new Player[r.PlayersById.Count];
                r.PlayersById.Values.CopyTo(l, 0);
                Array.Sort(l, (a, b) => a.ActorNumber.CompareTo(b.ActorNumber));
                return l;
            }
        }

        /// <summary>The server's millisecond tick; the in-process server shares the local Environment.TickCount.</summary>
        public static int ServerTimestamp { get { return Environment.TickCount; } }
        public static double Time { get { return (uint)ServerTimestamp / 1000.0; } }
        /// <summary>
        /// Always 0 in this stub, unlike PUN, which reports the measured round-trip time in
        /// milliseconds.
        /// </summary>
        public static int GetPing() { return 0; }
        public static void FetchServerTimestamp() { }
        public static void SendAllOutgoingCommands() { }

        public static void AddCallbackTarget(object target) { LocalRoomService.Hook(); NetworkingClient.AddCallbackTarget(target); }
        public static void RemoveCallbackTarget(object target) { NetworkingClient.RemoveCallbackTarget(target); }

        /// <summary>
        /// appID is ignored in this stub, unlike PUN, which uses it to connect and authenticate.
        /// </summary>
        public static bool ConnectToMaster(string masterServerAddress, int port, string appID)
        {
            if (OfflineModeFlag)
            {
                OfflineMode = false;
                UnityEngine.Debug.LogWarning("ConnectToMaster() disabled the offline mode. No longer offline.");
            }
            return LocalRoomService.ConnectToMaster(masterServerAddress, port);
        }

        public static void Disconnect() { LocalRoomService.Disconnect(); }
        public static bool ReconnectAndRejoin() { return LocalRoomService.ReconnectAndRejoin(); }

        /// <summary>
        /// expectedUsers is ignored here and in JoinRoom, so no slots are held for those users,
        /// unlike PUN.
        /// </summary>
        public static bool CreateRoom(string roomName, RoomOptions roomOptions = null, TypedLobby typedLobby = null, string[] expectedUsers = null)
        {
            return LocalRoomService.CreateRoom(roomName, roomOptions, typedLobby);
        }

        public static bool JoinRoom(string roomName, string[] expectedUsers = null) { return LocalRoomService.JoinRoom(roomName); }

        public static bool JoinOrCreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby, string[] expectedUsers = null)
        {
            return LocalRoomService.JoinOrCreateRoom(roomName, roomOptions, typedLobby);
        }

        public static bool RejoinRoom(string roomName, bool rejoinOnly = true) { return LocalRoomService.RejoinRoom(roomName, rejoinOnly); }

        /// <summary>The SQL lobby filter is not evaluated by the in-process service.</summary>
        public static bool JoinRandomRoom(Hashtable expectedCustomRoomProperties, int expectedMaxPlayers, MatchmakingMode matchingType, TypedLobby typedLobby, string sqlLobbyFilter, string[] expectedUsers = null)
        {
            return LocalRoomService.JoinRandomRoom(expectedCustomRoomProperties, expectedMaxPlayers, typedLobby);
        }

        public static bool LeaveRoom(bool becomeInactive = true) { return LocalRoomService.LeaveRoom(becomeInactive); }
        public static bool SetMasterClient(Player masterClientPlayer) { return LocalRoomService.SetMasterClient(masterClientPlayer); }

        public static bool RaiseEvent(byte eventCode, object eventContent, RaiseEventOptions raiseEventOptions, SendOptions sendOptions)
        {
            // sendOptions is ignored: reliability, channel and encryption make no difference to
            // delivery here.
            return LocalRoomService.RaiseEvent(eventCode, eventContent, raiseEventOptions ?? RaiseEventOptions.Default);
        }
    }
}
