/*
 * Holds a read-only view of a group as listed for display, built from a server dictionary.
 * FromDictionary sets the id first, then UpdateFrom copies the counters and modes and keeps the
 * whole dictionary plus its "declarInfo" sub-dictionary. The creator properties read from that
 * declaration dictionary by DeclarationField key with fallback defaults, and Get reads any other
 * key from the raw dictionary.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using UnityEngine;
using Dravinix.Base.EF5;

namespace Dravinix.Realtime
{
    public class DisplayGroup
    {
        /// <summary>
        /// Declaration block of the group's creator, taken from "declarInfo"; every creator
        /// accessor reads from it, so they need UpdateFrom to have run.
        /// </summary>
        private Dictionary<string, object> _declarInfo;

        /// <summary>
        ///     RawDict会保留最新的房间信息内容
        ///     比如c_rwd等，例如：
        ///     {
        ///     "rwd":{"1001":1,"8001":5000},
        ///     "id":"5d605156-c1c5-420c-ae64-663a25536069",
        ///     "matchMsg":28,
        ///     "declarInfo":{
        ///     "27":1,
        ///     "28":1624419212000,
        ///     "7":"name",
        ///     "29":"0",
        ///     "6":6
        ///     },
        ///     "gameMode":1,
        ///     "startTime":1624419212000,
        ///     "c_rwd":1624419212213,
        ///     "actMode":1,
        ///     "playerCount":5,
        ///     "rcv":1624419212215
        ///     }
        /// </summary>
        private Dictionary<string, object> _rawDict;

        public string Id { get; private set; }

        public GameMode GameMode { get; private set; }

        public ActMode ActMode { get; private set; }

        public int Stage { get; private set; }

        public bool IsFriendlyBattle { get; private set; }

        public int PlayerCount { get; private set; }

        public int MaxPlayerCount { get; private set; }

        public int SpectatorCount { get; private set; }

        public int MaxSpectatorCount { get; private set; }

        /// <summary>
        /// Spectating counts as allowed for any nonzero maximum, negative values included.
        /// </summary>
        public bool AllowSpectate => MaxSpectatorCount != 0;

        [CanBeNull]
        public T Get<T>(string key)
        {
            // Gives default(T) before any update and when the key is absent, so reference types
            // may come back null.
            return _rawDict == null ? default(T) : _rawDict.Get(key, default(T));
        }

        public bool IsVip => _declarInfo.Get(DeclarationField.Vip, false);

        public bool HasPrivilege => _declarInfo.Get(DeclarationField.Privilege, false);

        /// <summary>
        ///     群主创建时间
        /// </summary>
        public long CreateAt => _declarInfo.Get(DeclarationField.ServerCreateTime, 0L);

        /// <summary>
        ///     群主玩家id
        /// </summary>
        public int Creator => _declarInfo.Get(DeclarationField.OwnerId, 0);

        /// <summary>
        ///     群主军团名称
        /// </summary>
        public string CreatorTeamName => _declarInfo.Get<string>(DeclarationField.TeamName, null);

        /// <summary>
        ///     群主头衔
        /// </summary>
        public int CreateTitle => _declarInfo.Get(DeclarationField.Title, 0);

        /// <summary>
        ///     群主名称
        /// </summary>
        public string CreatorName => _declarInfo.Get<string>(DeclarationField.PlayerName, null);

        /// <summary>
        ///     群主头像
        /// </summary>
        public string CreatorAvatar => _declarInfo.Get<string>(DeclarationField.Avatar, null);

        /// <summary>
        ///     群主阵营
        /// </summary>
        public string CreatorTeamAvatar => _declarInfo.Get<string>(DeclarationField.CurPersonalAvatar, null);

        /// <summary>
        /// 群主军团id
        /// </summary>
        public int CreatorTeamId => _declarInfo.Get(DeclarationField.TeamId, 0);

        /// <summary>
        /// The stored number passes through byte before the enum cast, so only its low 8 bits pick
        /// the camp.
        /// </summary>
        public Camp CreatorCamp => (Camp)(byte)_declarInfo.Get(DeclarationField.Camp, 0);

        /// <summary>
        /// Returns null for a null dictionary. The id is assigned before UpdateFrom so its
        /// ownership check always passes on creation; a missing "id" or "declarInfo" key throws
        /// instead.
        /// </summary>
        public static DisplayGroup FromDictionary(Dictionary<string, object> dict)
        {
            if (dict != null)
            {
                var group = new DisplayGroup
                {
                    Id = (string)dict["id"]
                };

                group.UpdateFrom(dict);
                return group;
            }

            return null;
        }

        /// <summary>
        /// Overwrites every field from the new dictionary when its id matches. On a mismatch it
        /// only logs, keeping the previous state, so callers cannot tell from the return that
        /// nothing changed.
        /// </summary>
        public void UpdateFrom(Dictionary<string, object> dict)
        {
            // 检查一下，保证这个id是属于我的
            if (Id == (string)dict["id"])
            {
                _rawDict = dict;
                GameMode = (GameMode)dict.Get("gameMode", 0);
                ActMode = (ActMode)dict.Get("actMode", 0);
                // Stage falls back to -1, not 0, when the server omits it.
                Stage = dict.Get("stage", -1);
                IsFriendlyBattle = dict.Get("friendlyBattle", false);
                PlayerCount = dict.Get("playerCount", 0);
                MaxPlayerCount = dict.Get("maxPlayerCount", 0);
                SpectatorCount = dict.Get("spectatorCount", 0);
                MaxSpectatorCount = dict.Get("maxSpectatorCount", 0);
                // Direct indexer and cast: unlike the fields above, a missing "declarInfo" throws
                // rather than taking a default.
                _declarInfo = (Dictionary<string, object>)dict["declarInfo"];
            }
            else
            {
                UnityEngine.Debug.LogError($"错误的群组更新信息 {dict.ToStringExt()}");
            }
        }
    }
}
