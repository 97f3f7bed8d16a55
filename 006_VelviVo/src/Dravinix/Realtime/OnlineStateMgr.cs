/*
 * Caches other players' online states by player id, filled from server replies and pushed "OSC"
 * commands. Subs follows the ids of friends, recent matches and team members. A later lookup of an
 * id that was never followed queues it in _cachedIds through GetState or Online, and the next
 * Update sends the whole queue as one appended follow. The local player never comes from the
 * cache: GetState derives its state from group membership, and Online returns true for it.
 * ChangeOnlineState reports this client's own state to the server.
 */
using System.Collections.Generic;
using Photon.Pun;
using UnityEngine;
using VelviVo;

namespace Dravinix.Realtime
{
    [DisallowMultipleComponent]
    public class OnlineStateMgr : MonoSingleton<OnlineStateMgr>
    {
        /// <summary>
        /// Maps player id to a state number. Online treats values above 0 as online, and
        /// UpdateOnlineState writes 0 for requested ids missing from a reply.
        /// </summary>
        [ShowInInspector] private Dictionary<int, int> _onlineState = new Dictionary<int, int>();

        /// <summary>
        /// Ids already followed. GetState and Online do not queue these again; the list is null
        /// until Subs or Update creates it.
        /// </summary>
        List<int> _listenerIds;
        /// <summary>
        /// Ids waiting to be followed on the next Update; null when nothing is queued.
        /// </summary>
        List<int> _cachedIds;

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

        /// <summary>
        /// A copy is passed because UpdateOnlineState removes reply ids from the list it is given,
        /// and passing the original would strip them from _listenerIds. append is false, so this
        /// follow request replaces the set being followed.
        /// </summary>
        public void Subs()
        {
            _listenerIds = GetListenerIds();
            FollowOnlineState(new List<int>(_listenerIds),false);
        }

        public static int GetOnlineIntState(int playerId)
        {
            return (int) GetOnlineState(playerId);
        }
        static OnlineState GetOnlineState(int playerId)
        {
            if (!MonoSingleton<OnlineStateMgr>.Exist())
                return OnlineState.Offline;
            return MonoSingleton<OnlineStateMgr>.Inst.GetState(playerId);
        }

        /// <summary>
        /// A stored state of 0 is returned as 4, and any other value is returned unchanged; for
        /// example, 2 gives 2 and 0 gives 4.
        /// </summary>
        public static int OrderByOnline(int playerId)
        {
            int xOnline = GetOnlineIntState(playerId);
            if (xOnline != 0)
                return xOnline;
            return 4;
        }
        OnlineState GetState(int playerId)
        {
            // The local player's state comes from GroupUtils.InGroup rather than from the cache.
            if (playerId == UserProfile.Inst.id)
            {
                if (GroupUtils.InGroup())
                {
                    return OnlineState.Group;
                }
                else
                {
                    return OnlineState.Idle;
                }
            }

            if (_onlineState.ContainsKey(playerId))
            {
                return (OnlineState) _onlineState[playerId];
            }

            // Followed but not yet answered: the id reports Offline and is not queued a second
            // time.
            if (_listenerIds != null && _listenerIds.Contains(playerId))
            {
                return OnlineState.Offline;
            }

            // An unknown id reports Offline for now; its real state arrives after Update sends
            // FollowOS.
            AddToListener(playerId);
            return OnlineState.Offline;
        }

        /// <summary>
        /// Duplicate ids within the queue are dropped.
        /// </summary>
        void AddToListener(int playerId)
        {
            if (_cachedIds == null)
            {
                _cachedIds = new List<int>();
            }
            if (!_cachedIds.Contains(playerId))
            {
                _cachedIds.Add(playerId);
            }
        }
        
        /// <summary>
        /// Returns false when the singleton does not exist, without creating it.
        /// </summary>
        public static bool IsOnline(int playerId)
        {
            return MonoSingleton<OnlineStateMgr>.Exist() && MonoSingleton<OnlineStateMgr>.Inst.Online(playerId);
        }

        private bool Online(int playerId)
        {
            if (playerId == UserProfile.Inst.id)
                return true;
            if (_onlineState.ContainsKey(playerId))
            {
                return _onlineState[playerId] > 0;
            }

            if (_listenerIds != null && _listenerIds.Contains(playerId))
            {
                return false;
            }

            AddToListener(playerId);
            return false;
        }

        /// <summary>
        /// Merges friends, recent matches and team members, skipping the local player and any id
        /// already added. Only TeamMembers is checked for null.
        /// </summary>
        static List<int> GetListenerIds()
        {
            var list = new List<int>();
            foreach (var friend in ProfileMgr.FriendSysProfile.GetFriendList())
            {
                if(friend.id==UserProfile.Inst.id)continue;
                var id = friend.id;
                if (!list.Contains(id))
                {
                    list.Add(id);
                }
            }
            
            foreach (var item in ProfileMgr.FriendSysProfile.GetRecentMatchList())
            {
                if(item.id==UserProfile.Inst.id)continue;
                var id = item.id;
                if (!list.Contains(id))
                {
                    list.Add(id);
                }
            }
            if (ProfileMgr.TeamProfile.TeamMembers != null)
            {
                foreach (var item in ProfileMgr.TeamProfile.TeamMembers)
                {
                    if(item.Key==UserProfile.Inst.id)continue;
                    var id = item.Key;
                    if (!list.Contains(id))
                    {
                        list.Add(id);
                    }
                }
            }

            return list;
        }

        /// <summary>
        /// Drains the queue once per frame. Queued ids move into _listenerIds even when
        /// FollowOnlineState sends nothing because the client is not logged in, so they are not
        /// queued again.
        /// </summary>
        void Update()
        {
            if (_cachedIds != null)
            {
                if (_listenerIds == null)
                {
                    _listenerIds = new List<int>();
                }
                for (int i = 0; i < _cachedIds.Count; i++) {
                    _listenerIds.Add (_cachedIds[i]);
                }
               
                FollowOnlineState(_cachedIds,true);
                _cachedIds = null;
            }
        }

        /// <summary>
        /// Pushed change: "p" is the player id and "s" the new state, and the cached value is
        /// overwritten.
        /// </summary>
        void ProcessCmdInMainThread(Dictionary<string, object> dict, string rawMsg)
        {
            var cmd = (string) dict["cmd"];
            if (cmd.Equals("OSC", System.StringComparison.OrdinalIgnoreCase))
            {
                var pid = System.Convert.ToInt32(dict["p"]);
                var os = System.Convert.ToInt32(dict["s"]);
                _onlineState[pid] = os;
            }
        }

        [InspectorButton]
        public void AddFollow(int playerId)
        {
            FollowOnlineState(new List<int>() { playerId },true);
        }
        
        /// <summary>
        /// A one-off query that follows nothing and is not guarded by the login state;
        /// UpdateOnlineState removes the reply's ids from the caller's own list.
        /// </summary>
        public void RequestOnlineState(List<int> playerIds)
        {
            RealtimeMgr.Inst.Realtime.RunCommandAsync("GetOS", new Dictionary<string, object>(3)
            {
                ["pid"] = playerIds,
            }).OnCommandSuccess(t =>
            {
                UpdateOnlineState(playerIds, t);
            });
        }

        /// <summary>
        /// Does nothing while not logged in.
        /// </summary>
        void FollowOnlineState(List<int> playerIds,bool append)
        {
            if (RealtimeMgr.Inst.IsLogin)
            {
                RealtimeMgr.Inst.Realtime.RunCommandAsync("FollowOS", new Dictionary<string, object>(3)
                {
                    ["fid"] = playerIds,
                    ["append"] = append
                }).OnCommandSuccess(t =>
                {
                    UpdateOnlineState(playerIds, t);
                });
            }
        }

        public void ChangeOnlineState(int newState = -1)
        {
            if (RealtimeMgr.Inst.IsLogin)
            {
                if (newState < 0)
                {
                    // The state is 3 while Photon is connected, otherwise 2 in a group, otherwise
                    // 1; for example, not in a room but grouped gives 2.
                    newState = PhotonNetwork.IsConnected ? 3: (GroupUtils.InGroup() ? 2 : 1);
                }

                RealtimeMgr.Inst.Realtime.RunCommandAsync("UpdateOS", new Dictionary<string, object>(1)
                {
                    ["state"] = newState
                });
            }
        }

        /// <summary>
        /// Reply ids are string keys. Each one is stored and removed from playerIds, and any id
        /// still left gets 0; for example, a request for [5,7] answered with {"5":3} stores 5→3 and
        /// 7→0. If "state" is missing or not a dictionary, nothing changes.
        /// </summary>
        private void UpdateOnlineState(List<int> playerIds, IDictionary<string, object> commandResult)
        {
            if (commandResult.ContainsKey("state"))
            {
                var dict = commandResult["state"] as Dictionary<string, object>;
                if (dict != null)
                {
                    foreach (var item in dict)
                    {
                        var id = System.Convert.ToInt32(item.Key);
                        playerIds.Remove(id);
                        var os = System.Convert.ToInt32(item.Value);
                        _onlineState[id] = os;
                    }

                    foreach (var id in playerIds)
                    { 
                        _onlineState[id] = 0;
                    }
                }
            }
        }

        void OnDisconnected()
        {
        }

        /// <summary>
        /// After clearing, the next lookup of any id queues it for following again.
        /// </summary>
        public void Clear()
        {
            _onlineState.Clear();
            _listenerIds = null;
            _cachedIds = null;
        }
    }
}
