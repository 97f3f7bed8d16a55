// In-process stand-in for the Photon servers: one local client, rooms kept in memory, replies delivered by the frame loop.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using ExitGames.Client.Photon;
using Photon.Pun;

namespace Photon.Realtime
{
    internal static class LocalRoomService
    {
        const short GameIdAlreadyExists = 32766, GameDoesNotExist = 32758, GameFull = 32765, GameClosed = 32764,
            NoRandomMatchFound = 32760, JoinFailedWithRejoinerNotFound = 32748;
        const byte SenderKey = 254, DataKey = 245;
        /// <summary>A reply goes out this many frames after its request, so pollers of the client state see the transit state.</summary>
        const int ReplyFrames = 2;

        sealed class Pending { public int Due; public Action Run; }

        internal static readonly Dictionary<string, Room> Rooms = new Dictionary<string, Room>();
        static readonly List<Pending> s_Queue = new List<Pending>();
        static readonly Stopwatch s_Clock = Stopwatch.StartNew();
        static bool s_Hooked;
        static string s_LastRoomName;

        static LoadBalancingClient Client { get { return PhotonNetwork.NetworkingClient; } }
        internal static long NowMs { get { return s_Clock.ElapsedMilliseconds; } }

        internal static void Hook()
        {
            if (s_Hooked) return;
            s_Hooked = true;
            UnityEngine.EngineLoop.OnUpdate += Service;
        }

        internal static void Later(Action a)
        {
            Hook();
            s_Queue.Add(new Pending { Due = UnityEngine.Time.frameCount + ReplyFrames, Run = a });
        }

        /// <summary>Runs the replies that are due, unless the message queue is paused; drops rooms whose empty-room time ran out.</summary>
        internal static void Service()
        {
            List<string> expired = null;
            foreach (KeyValuePair<string, Room> kv in Rooms)
                if (kv.Value.RemoveAtMs >= 0 && NowMs >= kv.Value.RemoveAtMs) (expired ??= new List<string>()).Add(kv.Key);
            if (expired != null) foreach (string k in expired) { RoomBattle.Forget(Rooms[k]); Rooms.Remove(k); }
            RoomBattle.Tick();

            if (!PhotonNetwork.IsMessageQueueRunning) return;
            int frame = UnityEngine.Time.frameCount;
            while (true)
            {
                int i = s_Queue.FindIndex(p => p.Due <= frame || p.Due > frame + ReplyFrames);
                if (i < 0) break;
                Pending p = s_Queue[i];
                s_Queue.RemoveAt(i);
                try { p.Run(); }
                catch (Exception e) { UnityEngine.Debug.LogException(e); }
                if (!PhotonNetwork.IsMessageQueueRunning) break;
            }
        }

        internal static void Reset() { s_Queue.Clear(); }

        internal static void Merge(Hashtable target, Hashtable changes)
        {
            foreach (KeyValuePair<object, object> kv in changes)
            {
                if (kv.Value == null) target.Remove(kv.Key);
                else target[kv.Key] = kv.Value;
            }
        }

        static bool OnMaster()
        {
            ClientState s = Client.State;
            return s == ClientState.ConnectedToMasterServer || s == ClientState.JoinedLobby;
        }

        static bool CheckMaster(string op)
        {
            if (OnMaster()) return true;
            UnityEngine.Debug.LogError(op + " failed. Client is in state " + Client.State + "; it must be connected to the master server.");
            return false;
        }

        // ---------- connection ----------
        internal static bool ConnectToMaster(string address, int port)
        {
            ClientState s = Client.State;
            if (s != ClientState.PeerCreated && s != ClientState.Disconnected)
            {
                UnityEngine.Debug.LogWarning("ConnectToMaster() failed. Can only connect while in state 'Disconnected'. Current state: " + s);
                return false;
            }
            string full = port > 0 ? address + ":" + port : address;
            Client.MasterServerAddress = full;
            if (Client.AddressRewriter != null)
            {
                try { Client.AddressRewriter(full, ServerConnection.MasterServer); }
                catch (Exception e) { UnityEngine.Debug.LogException(e); }
            }
            Client.LocalPlayer.UserId = Client.AuthValues != null && !string.IsNullOrEmpty(Client.AuthValues.UserId) ? Client.AuthValues.UserId : Client.LocalPlayer.UserId ?? Guid.NewGuid().ToString();
            Client.State = ClientState.ConnectingToMasterServer;
            Later(() =>
            {
                if (Client.State != ClientState.ConnectingToMasterServer) return;
                Client.State = ClientState.ConnectedToMasterServer;
                Client.Each<IConnectionCallbacks>(t => t.OnConnected());
                Client.Each<IConnectionCallbacks>(t => t.OnConnectedToMaster());
            });
            return true;
        }

        internal static void Disconnect()
        {
            if (PhotonNetwork.OfflineModeFlag)
            {
                PhotonNetwork.OfflineModeFlag = false;
                Client.CurrentRoom = null;
                Client.LocalPlayer.ActorNumber = -1;
                Client.LocalPlayer.RoomReference = null;
                Reset();
                Client.State = ClientState.Disconnected;
                Client.Each<IConnectionCallbacks>(t => t.OnDisconnected(DisconnectCause.DisconnectByClientLogic));
                return;
            }
            if (!Client.IsConnected || Client.State == ClientState.Disconnecting) return;
            Client.State = ClientState.Disconnecting;
            Reset();
            Later(() =>
            {
                bool wasInRoom = Client.CurrentRoom != null;
                LeaveCurrent(true);
                Client.State = ClientState.Disconnected;
                if (wasInRoom) Client.Each<IMatchmakingCallbacks>(t => t.OnLeftRoom());
                Client.Each<IConnectionCallbacks>(t => t.OnDisconnected(DisconnectCause.DisconnectByClientLogic));
            });
        }

        internal static void EnterOfflineMode()
        {
            Client.State = ClientState.ConnectedToMasterServer;
            Client.Each<IConnectionCallbacks>(t => t.OnConnectedToMaster());
        }

        internal static bool ReconnectAndRejoin()
        {
            if (Client.State != ClientState.Disconnected || s_LastRoomName == null || Client.MasterServerAddress == null) return false;
            Client.State = ClientState.ConnectingToGameServer;
            string name = s_LastRoomName;
            Later(() =>
            {
                if (Client.State != ClientState.ConnectingToGameServer) return;
                Client.Each<IConnectionCallbacks>(t => t.OnConnected());
                Client.State = ClientState.Joining;
                Resolve(() => Rejoin(name, true));
            });
            return true;
        }

        // ---------- rooms ----------
        static Room NewRoom(string name, RoomOptions o, TypedLobby lobby, bool offline)
        {
            o = o ?? new RoomOptions();
            Room r = new Room
            {
                Name = name ?? Guid.NewGuid().ToString(), MaxPlayers = o.MaxPlayers, IsOpen = o.IsOpen, IsVisible = o.IsVisible,
                PlayerTtl = o.PlayerTtl, EmptyRoomTtl = o.EmptyRoomTtl, Lobby = lobby ?? TypedLobby.Default, Offline = offline,
                LobbyProps = o.CustomRoomPropertiesForLobby ?? new string[0]
            };
            if (o.CustomRoomProperties != null) Merge(r.CustomProperties, Protocol.RoundTrip(o.CustomRoomProperties, "CreateRoom's room properties"));
            return r;
        }

        static void Enter(Room r, Player existing)
        {
            Player me = Client.LocalPlayer;
            if (existing != null) { me.ActorNumber = existing.ActorNumber; r.PlayersById.Remove(existing.ActorNumber); }
            else me.ActorNumber = r.NextActorNumber++;
            me.IsInactive = false;
            me.RoomReference = r;
            r.PlayersById[me.ActorNumber] = me;
            r.RemoveAtMs = -1;
            if (r.GetPlayer(r.MasterClientId) == null || r.GetPlayer(r.MasterClientId).IsInactive) r.MasterClientId = me.ActorNumber;
            Client.CurrentRoom = r;
            if (!r.Offline) s_LastRoomName = r.Name;
            Client.State = ClientState.Joined;
        }

        /// <summary>Takes the local player out of the current room; with a player TTL the actor stays as inactive.</summary>
        static void LeaveCurrent(bool becomeInactive)
        {
            Room r = Client.CurrentRoom;
            Player me = Client.LocalPlayer;
            Client.CurrentRoom = null;
            if (r != null && !r.Offline)
            {
                if (becomeInactive && r.PlayerTtl != 0)
                {
                    Player ghost = new Player(me.NickName, me.ActorNumber, false) { UserId = me.UserId, IsInactive = true, RoomReference = r };
                    ghost.CustomProperties = new Hashtable();
                    Merge(ghost.CustomProperties, me.CustomProperties);
                    r.PlayersById[me.ActorNumber] = ghost;
                }
                else r.PlayersById.Remove(me.ActorNumber);
                if (r.PlayerCount == 0) r.RemoveAtMs = NowMs + Math.Max(0, r.EmptyRoomTtl);
                if (!becomeInactive || r.PlayerTtl == 0) s_LastRoomName = null;
            }
            me.ActorNumber = -1;
            me.RoomReference = null;
        }

        static Player FindInactiveMe(Room r)
        {
            string uid = Client.LocalPlayer.UserId;
            foreach (Player p in r.PlayersById.Values) if (p.IsInactive && uid != null && p.UserId == uid) return p;
            return null;
        }

        static void Fail(short code, string msg, Action<IMatchmakingCallbacks, short, string> cb)
        {
            Client.State = ClientState.ConnectedToMasterServer;
            Client.Each<IMatchmakingCallbacks>(t => cb(t, code, msg));
        }

        static void Joined(bool created)
        {
            if (created) Client.Each<IMatchmakingCallbacks>(t => t.OnCreatedRoom());
            Client.Each<IMatchmakingCallbacks>(t => t.OnJoinedRoom());
            if (!Client.CurrentRoom.Offline) RoomBattle.OnJoined(Client.CurrentRoom);
        }

        static void Resolve(Action a)
        {
            if (PhotonNetwork.OfflineModeFlag) a();
            else Later(() => { if (Client.State == ClientState.Joining) a(); });
        }

        internal static bool CreateRoom(string name, RoomOptions options, TypedLobby lobby)
        {
            if (PhotonNetwork.OfflineModeFlag)
            {
                if (Client.CurrentRoom != null) { UnityEngine.Debug.LogError("CreateRoom failed. In offline mode you still have to leave a room to enter another."); return false; }
                Enter(NewRoom(name ?? "offline room", options, lobby, true), null);
                Joined(true);
                return true;
            }
            if (!CheckMaster("CreateRoom")) return false;
            Client.State = ClientState.Joining;
            Resolve(() =>
            {
                if (name != null && Rooms.ContainsKey(name)) { Fail(GameIdAlreadyExists, "A game with the specified id already exist.", (t, c, m) => t.OnCreateRoomFailed(c, m)); return; }
                Room r = NewRoom(name, options, lobby, false);
                Rooms[r.Name] = r;
                Enter(r, null);
                Joined(true);
            });
            return true;
        }

        static bool TryJoin(Room r, Action<IMatchmakingCallbacks, short, string> failCb)
        {
            Player ghost = FindInactiveMe(r);
            if (ghost == null)
            {
                if (!r.IsOpen) { Fail(GameClosed, "Game closed", failCb); return false; }
                if (r.MaxPlayers > 0 && r.PlayersById.Count >= r.MaxPlayers) { Fail(GameFull, "Game full", failCb); return false; }
            }
            Enter(r, ghost);
            return true;
        }

        internal static bool JoinRoom(string name)
        {
            if (PhotonNetwork.OfflineModeFlag) return CreateRoom(name, null, null);
            if (!CheckMaster("JoinRoom")) return false;
            if (string.IsNullOrEmpty(name)) { UnityEngine.Debug.LogError("JoinRoom failed. A roomname is required."); return false; }
            Client.State = ClientState.Joining;
            Resolve(() =>
            {
                Room r;
                if (!Rooms.TryGetValue(name, out r)) { Fail(GameDoesNotExist, "Game does not exist", (t, c, m) => t.OnJoinRoomFailed(c, m)); return; }
                if (TryJoin(r, (t, c, m) => t.OnJoinRoomFailed(c, m))) Joined(false);
            });
            return true;
        }

        internal static bool JoinOrCreateRoom(string name, RoomOptions options, TypedLobby lobby)
        {
            if (PhotonNetwork.OfflineModeFlag) return CreateRoom(name, options, lobby);
            if (!CheckMaster("JoinOrCreateRoom")) return false;
            if (string.IsNullOrEmpty(name)) { UnityEngine.Debug.LogError("JoinOrCreateRoom failed. A roomname is required."); return false; }
            Client.State = ClientState.Joining;
            Resolve(() =>
            {
                Room r;
                if (Rooms.TryGetValue(name, out r)) { if (TryJoin(r, (t, c, m) => t.OnJoinRoomFailed(c, m))) Joined(false); return; }
                r = NewRoom(name, options, lobby, false);
                Rooms[r.Name] = r;
                Enter(r, null);
                Joined(true);
            });
            return true;
        }

        static void Rejoin(string name, bool rejoinOnly)
        {
            Room r;
            if (!Rooms.TryGetValue(name, out r)) { Fail(GameDoesNotExist, "Game does not exist", (t, c, m) => t.OnJoinRoomFailed(c, m)); return; }
            Player ghost = FindInactiveMe(r);
            if (ghost == null && rejoinOnly) { Fail(JoinFailedWithRejoinerNotFound, "Rejoiner not found", (t, c, m) => t.OnJoinRoomFailed(c, m)); return; }
            if (TryJoin(r, (t, c, m) => t.OnJoinRoomFailed(c, m))) Joined(false);
        }

        internal static bool RejoinRoom(string name, bool rejoinOnly)
        {
            if (PhotonNetwork.OfflineModeFlag) { UnityEngine.Debug.LogError("RejoinRoom failed due to offline mode."); return false; }
            if (!CheckMaster("RejoinRoom")) return false;
            if (string.IsNullOrEmpty(name)) { UnityEngine.Debug.LogError("RejoinRoom failed. A roomname is required."); return false; }
            Client.State = ClientState.Joining;
            Resolve(() => Rejoin(name, rejoinOnly));
            return true;
        }

        internal static bool JoinRandomRoom(Hashtable expected, int maxPlayers, TypedLobby lobby)
        {
            if (PhotonNetwork.OfflineModeFlag) return CreateRoom(null, null, lobby);
            if (!CheckMaster("JoinRandomRoom")) return false;
            Client.State = ClientState.Joining;
            string lobbyName = lobby != null ? lobby.Name : null;
            Resolve(() =>
            {
                // Candidate rooms are tried in the dictionary's enumeration order and the first
                // that passes is joined. PUN's matchmaking mode, which has the server choose among
                // rooms, plays no part here.
                foreach (Room r in Rooms.Values)
                {
                    if (!r.IsOpen || !r.IsVisible || r.PlayerCount == 0 || (r.MaxPlayers > 0 && r.PlayersById.Count >= r.MaxPlayers)) continue;
                    if (maxPlayers > 0 && r.MaxPlayers != maxPlayers) continue;
                    if ((r.Lobby.Name ?? "") != (lobbyName ?? "")) continue;
                    bool match = true;
                    if (expected != null) foreach (KeyValuePair<object, object> kv in expected) if (!Equals(r.CustomProperties[kv.Key], kv.Value)) match = false;
                    if (!match) continue;
                    Enter(r, FindInactiveMe(r));
                    Joined(false);
                    return;
                }
                Fail(NoRandomMatchFound, "No match found", (t, c, m) => t.OnJoinRandomFailed(c, m));
            });
            return true;
        }

        internal static bool LeaveRoom(bool becomeInactive)
        {
            if (Client.CurrentRoom == null || Client.State != ClientState.Joined)
            {
                UnityEngine.Debug.LogWarning("LeaveRoom() call is not possible while not in a room. State: " + Client.State);
                return false;
            }
            if (PhotonNetwork.OfflineModeFlag)
            {
                LeaveCurrent(becomeInactive);
                Client.State = ClientState.ConnectedToMasterServer;
                Client.Each<IMatchmakingCallbacks>(t => t.OnLeftRoom());
                return true;
            }
            Client.State = ClientState.Leaving;
            Later(() =>
            {
                if (Client.State != ClientState.Leaving) return;
                LeaveCurrent(becomeInactive);
                Client.State = ClientState.ConnectedToMasterServer;
                Client.Each<IMatchmakingCallbacks>(t => t.OnLeftRoom());
                Client.Each<IConnectionCallbacks>(t => t.OnConnectedToMaster());
            });
            return true;
        }

        /// <summary>
        /// The master client changes at once and no master-client-switched callback is raised. In
        /// PUN the server confirms the change and OnMasterClientSwitched follows.
        /// </summary>
        internal static bool SetMasterClient(Player p)
        {
            Room r = Client.CurrentRoom;
            if (r == null || p == null || r.GetPlayer(p.ActorNumber) != p || p.IsInactive) return false;
            r.MasterClientId = p.ActorNumber;
            return true;
        }

        // ---------- events ----------
        /// <summary>An event the room's server sends to this client (sender 0, the room), after the replies already queued; its content travels through the serializer.</summary>
        internal static void ServerEvent(Room r, byte code, object content)
        {
            Later(() =>
            {
                if (Client.CurrentRoom != r) return;
                EventData ev = new EventData { Code = code };
                ev.Parameters[DataKey] = Protocol.RoundTrip(content, "event " + code);
                ev.Parameters[SenderKey] = 0;
                Client.DeliverEvent(ev);
            });
        }

        /// <summary>Delivers the event to this client's callback targets when it is among the receivers; the content travels through the serializer.</summary>
        internal static bool RaiseEvent(byte code, object content, RaiseEventOptions options)
        {
            Room r = Client.CurrentRoom;
            if (r == null || Client.State != ClientState.Joined)
            {
                UnityEngine.Debug.LogWarning("RaiseEvent(" + code + ") failed. Your event is not being sent! Check if your are in a Room");
                return false;
            }
            // The content is serialized before it leaves, whoever receives it.
            object data = Protocol.RoundTrip(content, "RaiseEvent " + code);
            if (!r.Offline) RoomBattle.OnRaised(r, code, data);
            bool toMe = options.Receivers == ReceiverGroup.All || (options.Receivers == ReceiverGroup.MasterClient && r.MasterClientId == Client.LocalPlayer.ActorNumber);
            if (!toMe) return true;
            EventData ev = new EventData { Code = code };
            ev.Parameters[DataKey] = data;
            ev.Parameters[SenderKey] = Client.LocalPlayer.ActorNumber;
            if (PhotonNetwork.OfflineModeFlag) Client.DeliverEvent(ev);
            else Later(() => { if (Client.CurrentRoom == r) Client.DeliverEvent(ev); });
            return true;
        }
    }
}
