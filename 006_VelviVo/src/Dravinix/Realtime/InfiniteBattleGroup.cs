/*
 * Keeps a client-side snapshot of a battle group built from a server dictionary. FromDictionary
 * sets Id first, then UpdateFrom copies state, game mode, match flags, player limit, battle time
 * and per-client actor property maps, keeping the raw dictionary for Get and the indexer. The
 * membership, ready and joined-time queries all read ActorProperties, which is keyed by client id.
 * UpdateActorProperty hands changes to GroupMgr and does not touch this snapshot.
 */
namespace Dravinix.Realtime
{
    using System.Collections;
    using System.Collections.Generic;
    using System.Text;
    using System.Threading.Tasks;
    using RichDebug;
    using Debug = RichDebug.Debug;
    using System;
    using GameFramework.Core;
    using Base.EF5;

    public class InfiniteBattleGroup
    {
        /// <summary>
        /// Actor properties store this key as its decimal string, so lookups use ToString() and
        /// read the key "207".
        /// </summary>
        private const byte JoinedTimeKey = 207;

        /// <summary>
        /// UpdateFrom overwrites these flags on each update, along with the other fields it reads.
        /// </summary>
        public bool MatchBegin;
        public bool MatchWillBegin;
        public bool MatchSuccess;
        
        public string Id { get; private set; }
        public int GroupState { get; private set; }
        
        public GameMode GameMode { get; private set; }
        public long BattleTime { get; private set; }

        public Dictionary<string, Dictionary<string, object>> ActorProperties { get; private set; }
        /// <summary>
        /// Reports 0 before any update has filled ActorProperties.
        /// </summary>
        public int PlayerCount => ActorProperties?.Count ?? 0;

        public int MaxPlayerCount { get; private set; }

        public static InfiniteBattleGroup FromDictionary(Dictionary<string, object> dict)
        {
            if (dict != null)
            {
                var ret = new InfiniteBattleGroup() { Id = (string)dict["id"] };
                ret.UpdateFrom(dict);
                return ret;
            }
            return null;
        }

        public Dictionary<string, object> RawDict { get; private set; }
        /// <summary>
        /// Falls back to default(T) when no raw dictionary has been stored yet.
        /// </summary>
        public T Get<T>(string key)
        {
            if (RawDict == null)
            {
                return default(T);
            }
            return RawDict.Get(key, default(T));
        }

        public object this[string key]
        {
            get
            {
                return RawDict != null && RawDict.TryGetValue(key, out var value) ? value : null;
            }
        }

        public bool ClientIdJoined(string clientId)
        {
            if (!ActorProperties.ContainsKey(clientId))
            {
                return false;
            }
            // A client counts as joined only when its stored joined time is above 0, so a missing
            // or zero entry reads as not joined.
            return ActorProperties[clientId].Get(JoinedTimeKey.ToString(), 0) > 0;
        }

        public int GetLeftTime()
        {
            // BattleTime minus the server timestamp, rounded up: a difference of 9.6 becomes 10.
            // The result goes negative once BattleTime has passed.
            return (int)Math.Ceiling(this.BattleTime - TimeManager.Inst.ServerTimestamp);
        }

        public bool ContainPlayer(int playerId)
        {
            if (ActorProperties != null)
            {
                // Linear scan over all actors. An actor without a PlayerId property reads as 0, so
                // searching for player 0 matches it.
                foreach (var actorProperty in ActorProperties)
                {
                    var playerIdInGroup = actorProperty.Value.Get(PlayerActorProperty.PlayerId, 0);
                    if (playerIdInGroup == playerId)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public bool ContainPlayer(string clientId)
        {
            return ActorProperties != null && ActorProperties.ContainsKey(clientId);
        }

        public bool IsReady(string clientId)
        {
            return ActorProperties != null && ActorProperties.ContainsKey(clientId) && ActorProperties[clientId].Get(PlayerActorProperty.Ready, false);
        }

        public bool IsReady()
        {
            var clientId = RealtimeMgr.Inst.ClientId;
            return IsReady(clientId);
        }

        public void UpdateFrom(Dictionary<string, object> dict)
        {
            if (dict != null)
            {
                // An update whose "id" differs from this group's Id is logged and dropped, so Id
                // must be set before the first call, as FromDictionary does.
                if (this.Id == (string)dict["id"])
                {
                    RawDict = dict;
                    GroupState = dict.Get("state", 0);
                    GameMode = (GameMode)dict.Get("gameMode", 0);
                    MatchBegin = dict.Get("matchBegin", false);
                    MatchWillBegin = dict.Get("matchWillBegin", false);
                    MaxPlayerCount = dict.Get("maxPlayerCount", 0);
                    BattleTime = dict.Get("battleTime", 0);
                    if (dict.TryGetValue("aps", out var aps))
                    {
                        var apsDict = (Dictionary<string, object>)aps;
                        // The map is rebuilt on every update, so clients absent from the new "aps"
                        // disappear.
                        ActorProperties = new Dictionary<string, Dictionary<string, object>>(apsDict.Count);
                        foreach (var kv in apsDict)
                        {
                            // A value that is not a dictionary is stored as null because of the as
                            // cast.
                            ActorProperties.Add(kv.Key, kv.Value as Dictionary<string, object>);
                        }
                    }
                    else
                    {
                        // With no "aps" entry the group is treated as empty, and PlayerCount
                        // becomes 0.
                        ActorProperties = new Dictionary<string, Dictionary<string, object>>(0);
                    }
                }
                else
                {
                    Debug.LogError("错误的群组更新信息 " + ((IDictionary)dict).ToStringExt());
                }
            }
        }

        public long GetJoinedTime(string clientId)
        {
            if (!ActorProperties.ContainsKey(clientId))
            {
                return 0;
            }
            // A client present without a joined-time entry also yields 0, the same result as an
            // unknown client.
            if (!ActorProperties[clientId].ContainsKey(JoinedTimeKey.ToString()))
            {
                return 0;
            }
            return ActorProperties[clientId].Get(JoinedTimeKey.ToString(), 0);
        }

        public Task<CommandResult> UpdateActorProperty(Dictionary<string, object> actorProperty)
        {
            return GroupMgr.Inst.UpdateActorProperty(actorProperty);
        }

        public override string ToString()
        {
            var actorProperties = new StringBuilder();
            foreach (var actorProperty in this.ActorProperties)
            {
                var cProperties = actorProperty.Value;
                string name = cProperties.Get<string>(PlayerActorProperty.Name, null);
                bool ready = cProperties.Get(PlayerActorProperty.Ready, false);
                int pos = cProperties.Get(PlayerActorProperty.Position, 0);
                // Format slots are numbered out of order: {0} is position, {1} client id, {2}
                // ready and {3} name.
                actorProperties.AppendFormat("Name: {3} Cid :{1} Pos:{0} Ready:{2}\n",
                    pos, actorProperty.Key, ready, name);
            }

            return $@"id:{Id}
GameMode:{GameMode}
PlayerCount:{ActorProperties?.Count}
MatchBegin:{MatchBegin}
MatchWillBegin:{MatchWillBegin}
GroupState:{GroupState}
{actorProperties}";
        }
    }
}
