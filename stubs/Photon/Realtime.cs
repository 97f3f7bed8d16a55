// Replacement for Photon Realtime (rooms, players, options, callbacks): own code written from the game's calls.
using System;
using System.Collections.Generic;
using ExitGames.Client.Photon;

namespace Photon.Realtime
{
    public enum ClientState
    {
        PeerCreated, Authenticating, Authenticated, JoiningLobby, JoinedLobby, DisconnectingFromMasterServer,
        ConnectingToGameServer, ConnectedToGameServer, Joining, Joined, Leaving, DisconnectingFromGameServer,
        ConnectingToMasterServer, Disconnecting, Disconnected, ConnectedToMasterServer, ConnectingToNameServer,
        ConnectedToNameServer, DisconnectingFromNameServer, ConnectWithFallbackProtocol
    }

    public enum DisconnectCause
    {
        None, ExceptionOnConnect, DnsExceptionOnConnect, ServerAddressInvalid, Exception, ServerTimeout, ClientTimeout,
        DisconnectByServerLogic, DisconnectByServerReasonUnknown, InvalidAuthentication, CustomAuthenticationFailed,
        AuthenticationTicketExpired, MaxCcuReached, InvalidRegion, OperationNotAllowedInCurrentState, DisconnectByClientLogic,
        DisconnectByOperationLimit, DisconnectByDisconnectMessage, ApplicationQuit
    }

    public enum ServerConnection { MasterServer, GameServer, NameServer }

    public enum ReceiverGroup : byte { Others = 0, All = 1, MasterClient = 2 }

    public enum MatchmakingMode : byte { FillRoom = 0, SerialMatching = 1, RandomMatching = 2 }

    public enum CustomAuthenticationType : byte { Custom = 0, Steam = 1, Facebook = 2, None = byte.MaxValue }

    public class RaiseEventOptions
    {
        public static readonly RaiseEventOptions Default = new RaiseEventOptions();
        public ReceiverGroup Receivers;
        public byte SequenceChannel;
    }

    public class TypedLobby
    {
        public static readonly TypedLobby Default = new TypedLobby();
        public string Name;
    }

    public class RoomOptions
    {
        public bool IsVisible = true;
        public bool IsOpen = true;
        public int MaxPlayers;
        public int PlayerTtl;
        public int EmptyRoomTtl;
        public Hashtable CustomRoomProperties;
        public string[] CustomRoomPropertiesForLobby = new string[0];
        public string[] Plugins;
    }

    public class AuthenticationValues
    {
        public CustomAuthenticationType AuthType = CustomAuthenticationType.None;
        public string AuthGetParameters { get; set; }
        public string UserId { get; set; }
        public virtual void AddAuthParameter(string key, string value)
        {
            string amp = string.IsNullOrEmpty(AuthGetParameters) ? "" : "&";
            AuthGetParameters = string.Format("{0}{1}{2}={3}", AuthGetParameters, amp, Uri.EscapeDataString(key ?? ""), Uri.EscapeDataString(value ?? ""));
        }
    }

    public class FriendInfo { }

    /// <summary>Region list of the name server; there is none in-process.</summary>
    public class RegionHandler { }

    public class Player
    {
        internal Room RoomReference;
        public int ActorNumber { get; internal set; }
        public bool IsLocal { get; internal set; }
        public bool IsInactive { get; internal set; }
        public string UserId { get; internal set; }
        public string NickName { get; set; } = string.Empty;
        public Hashtable CustomProperties { get; set; } = new Hashtable();
        public bool IsMasterClient { get { return RoomReference != null && RoomReference.MasterClientId == ActorNumber; } }

        internal Player(string nickName, int actorNumber, bool isLocal) { NickName = nickName; ActorNumber = actorNumber; IsLocal = isLocal; }

        /// <summary>Merges the properties (null values remove keys); in a room the change is announced to the callback targets.</summary>
        public bool SetCustomProperties(Hashtable propertiesToSet, Hashtable expectedValues = null)
        {
            // expectedValues is ignored here. In Photon it makes the change conditional on the
            // server's current values, so a set that would be refused there always succeeds here.
            if (propertiesToSet == null || propertiesToSet.Count == 0) return false;
            LocalRoomService.Merge(CustomProperties, Protocol.RoundTrip(propertiesToSet, "SetCustomProperties of a player"));
            return true;
        }

        public override string ToString() { return "#" + ActorNumber.ToString("00") + " '" + NickName + "'" + (IsInactive ? " (inactive)" : ""); }
    }

    public class Room
    {
        public string Name { get; internal set; }
        public Hashtable CustomProperties { get; internal set; } = new Hashtable();
        /// <summary>
        /// In Photon, setting MaxPlayers, IsOpen or IsVisible on a joined room sends the change to
        /// the server. Here they are plain properties of this object.
        /// </summary>
        public int MaxPlayers { get; set; }
        public bool IsOpen { get; set; } = true;
        public bool IsVisible { get; set; } = true;
        internal readonly Dictionary<int, Player> PlayersById = new Dictionary<int, Player>();
        internal int NextActorNumber = 1;
        internal string[] LobbyProps = new string[0];
        internal TypedLobby Lobby;
        internal bool Offline;
        internal long RemoveAtMs = -1;

        public int MasterClientId { get; internal set; }
        public int PlayerTtl { get; set; }
        public int EmptyRoomTtl { get; set; }
        public Dictionary<int, Player> Players { get { return PlayersById; } }

        public int PlayerCount
        {
            get { int n = 0; foreach (Player p in PlayersById.Values) if (!p.IsInactive) n++; return n; }
        }

        public Player GetPlayer(int id, bool findMaster = false)
        {
            int wanted = findMaster && id == 0 ? MasterClientId : id;
            Player p;
            return PlayersById.TryGetValue(wanted, out p) ? p : null;
        }

        public bool SetCustomProperties(Hashtable propertiesToSet, Hashtable expectedProperties = null)
        {
            if (propertiesToSet == null || propertiesToSet.Count == 0) return false;
            if (expectedProperties != null)
                foreach (KeyValuePair<object, object> kv in expectedProperties)
                    if (!Equals(CustomProperties[kv.Key], kv.Value)) return false;
            LocalRoomService.Merge(CustomProperties, Protocol.RoundTrip(propertiesToSet, "SetCustomProperties of the room"));
            return true;
        }

        public override string ToString() { return "Room: '" + Name + "' " + (IsVisible ? "visible" : "hidden") + "," + (IsOpen ? "open" : "closed") + " " + MaxPlayers + " players."; }
    }

    public interface IConnectionCallbacks
    {
        void OnConnected();
        void OnConnectedToMaster();
        void OnDisconnected(DisconnectCause cause);
        void OnRegionListReceived(RegionHandler regionHandler);
        void OnCustomAuthenticationResponse(Dictionary<string, object> data);
        void OnCustomAuthenticationFailed(string debugMessage);
    }

    public interface IMatchmakingCallbacks
    {
        void OnFriendListUpdate(List<FriendInfo> friendList);
        void OnCreatedRoom();
        void OnCreateRoomFailed(short returnCode, string message);
        void OnJoinedRoom();
        void OnJoinRoomFailed(short returnCode, string message);
        void OnJoinRandomFailed(short returnCode, string message);
        void OnLeftRoom();
    }

    public interface IOnEventCallback
    {
        void OnEvent(EventData photonEvent);
    }

    public class LoadBalancingPeer : PhotonPeer { }

    /// <summary>The client's view of the connection; state and callbacks are driven by the in-process room service.</summary>
    public class LoadBalancingClient
    {
        public LoadBalancingPeer LoadBalancingPeer { get; } = new LoadBalancingPeer();
        public ClientState State { get; internal set; } = ClientState.PeerCreated;
        public string MasterServerAddress { get; internal set; }
        public Player LocalPlayer { get; internal set; }
        public Room CurrentRoom { get; internal set; }
        public AuthenticationValues AuthValues { get; set; }
        public Func<string, ServerConnection, string> AddressRewriter;
        public bool IsConnected { get { return State != ClientState.PeerCreated && State != ClientState.Disconnected; } }
        public event Action<EventData> EventReceived;

        internal readonly List<object> Targets = new List<object>();

        public LoadBalancingClient() { LocalPlayer = new Player(string.Empty, -1, true); }

        public void AddCallbackTarget(object target) { if (target != null && !Targets.Contains(target)) Targets.Add(target); }
        public void RemoveCallbackTarget(object target) { Targets.Remove(target); }

        internal void Each<T>(Action<T> call) where T : class
        {
            foreach (object o in Targets.ToArray())
            {
                T t = o as T;
                if (t == null || !Targets.Contains(o)) continue;
                try { call(t); }
                catch (Exception e) { UnityEngine.Debug.LogException(e); }
            }
        }

        internal void DeliverEvent(EventData ev)
        {
            EventReceived?.Invoke(ev);
            Each<IOnEventCallback>(t => t.OnEvent(ev));
        }

        public virtual bool OpRaiseEvent(byte eventCode, object customEventContent, RaiseEventOptions raiseEventOptions, SendOptions sendOptions)
        {
            // sendOptions is ignored here, while Photon uses it for the event's reliability and
            // encryption.
            return LocalRoomService.RaiseEvent(eventCode, customEventContent, raiseEventOptions ?? RaiseEventOptions.Default);
        }
    }
}
