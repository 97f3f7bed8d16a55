/*
 * Tracks the live state of one realtime room from server updates and answers questions about it
 * for the local client. UpdateFrom replaces the raw dictionary and all derived fields, and
 * rebuilds the per-client actor property map from "aps". Counts, readiness, camp, master and
 * restriction checks are computed on demand from that map, keyed by client id. The local client is
 * identified through RealtimeMgr's ClientId. Property changes and kicks are forwarded to GroupMgr,
 * and the map is refreshed when the next update arrives.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using JetBrains.Annotations;
using Dravinix.Base.EF5;
using Dravinix.Realtime;
using UnityEngine;
using VelviVo;

namespace Dravinix.Realtime
{
    /// <summary>
    /// Integer room phases stored in Group.GroupState; they are plain constants, so any integer the
    /// server sends is kept as is.
    /// </summary>
    public class GroupState
    {
        public const int Waiting = 0;
        public const int Match = 1;
        public const int Room = 2;
        public const int Done = 3;
        // Named by the game's files; not listed above.
        public const int Ending = Done;
    }

    /// <summary>
    /// Throughout, PlayerType 0 marks a player and 1 a spectator; an actor with any other type is
    /// counted in neither group.
    /// </summary>
    public class Group : IGroup, ISpectatedGroup
    {
        // 一个房间可被找到，但不一定对玩家可见，Waiting状态的房间会显示为准备中的房间，在这里不管谁进都不算
        public bool Visible;

        /// <summary>
        /// Taken from the "state" key; 0 (Waiting) when absent.
        /// </summary>
        public int GroupState { get; private set; }
        public bool MatchBegin;
        public bool MatchWillBegin;
        public bool MatchSuccess;
        public string Id { get; private set; }

        public GameMode GameMode { get; private set; }

        public ActMode ActMode { get; private set; }

        public string MasterAlias { get; private set; }

        public bool IsFriendlyBattle { get; private set; }

        public bool AllowSpectator => MaxSpectatorCount != 0;

        public string MasterCid { get; private set; }

        public bool IsRematch { get; private set; }

        public List<int> Restriction { get; private set; }

        /// <summary>
        /// Per-client property maps keyed by client id; rebuilt from scratch on every UpdateFrom,
        /// empty when "aps" is missing and null only before the first update.
        /// </summary>
        public Dictionary<string, Dictionary<string, object>> ActorProperties { get; private set; }

        /// <summary>
        /// Counts only actors of PlayerType 0; for example, three players and one spectator give 3
        /// here, while ToString prints 4 as the raw actor count.
        /// </summary>
        public int PlayerCount
        {
            get
            {
                if (ActorProperties != null)
                {
                    var count = 0;

                    foreach (var pair in ActorProperties)
                    {
                        if (pair.Value.Get(DeclarationField.PlayerType, 0) == 0)
                        {
                            count++;
                        }
                    }

                    return count;
                }

                return 0;
            }
        }

        /// <summary>
        /// Same player filter as PlayerCount, further restricted to the given camp by comparing the
        /// stored integer with the enum's integer value.
        /// </summary>
        public int GetSameCampPlayerCount(Camp camp)
        {
            if (ActorProperties != null)
            {
                var count = 0;

                var intCamp = (int)camp;
                foreach (var pair in ActorProperties)
                {
                    if (pair.Value.Get(DeclarationField.PlayerType, 0) == 0 &&
                        pair.Value.Get(DeclarationField.Camp, 0) == intCamp)
                    {
                        count++;
                    }
                }

                return count;
            }

            return 0;
        }

        public int SpectatorCount
        {
            get
            {
                if (ActorProperties != null)
                {
                    var count = 0;

                    foreach (var pair in ActorProperties)
                    {
                        if (pair.Value.Get(DeclarationField.PlayerType, 0) == 1)
                        {
                            count++;
                        }
                    }

                    return count;
                }

                return 0;
            }
        }

        public int MaxPlayerCount { get; private set; }

        public int MaxSpectatorCount { get; private set; }

        /// <summary>
        /// Falls back to Camp.None when the map is null or the local client has no entry; the
        /// stored camp is narrowed through byte before the cast.
        /// </summary>
        public Camp GetMyCamp()
        {
            Dictionary<string, object> myDict = null;
            if (ActorProperties?.TryGetValue(MonoSingleton<RealtimeMgr>.Inst.ClientId, out myDict) ?? false)
            {
                return (Camp)(byte)myDict.Get(DeclarationField.Camp, 0);
            }

            return Dravinix.Camp.None;
        }

        /// <summary>
        /// Returns null for a null dictionary. The id is set first so the ownership check in
        /// UpdateFrom passes; a dictionary without "id" throws.
        /// </summary>
        public static Group FromDictionary(Dictionary<string, object> dict)
        {
            if (dict != null)
            {
                var group = new Group
                {
                    Id = (string)dict["id"]
                };

                group.UpdateFrom(dict);
                return group;
            }

            return null;
        }

        /// <summary>
        ///     RawDict会保留最新的房间信息内容
        ///     比如gameM等，例如：
        ///     {
        ///     "aps":{...保留各个玩家ActorProperties},
        ///     "mid":"JH9Xss9PWmDU0nAgKqzU47SZm1KENfoQ",
        ///     "id":"5d605156-c1c5-420c-ae64-663a25536069",
        ///     "gameMode":1,
        ///     "rcv":1624419212215
        ///     }
        /// </summary>
        public Dictionary<string, object> RawDict { get; private set; }

        [CanBeNull]
        public T Get<T>(string key)
        {
            // Gives default(T) both before any update and when the key is absent.
            return RawDict == null ? default(T) : RawDict.Get(key, default(T));
        }

        [CanBeNull]
        public object this[string key] => RawDict == null || !RawDict.TryGetValue(key, out var value)
            ? null
            : value;

        public bool IsMaster()
        {
            return MonoSingleton<RealtimeMgr>.Inst.ClientId == MasterCid;
        }

        /// <summary>
        /// False when the map is missing, empty or lacks the local client; otherwise true only for
        /// PlayerType 1.
        /// </summary>
        public bool IsSpectator()
        {
            if (ActorProperties != null && ActorProperties.Count > 0)
            {
                var self = MonoSingleton<RealtimeMgr>.Inst.ClientId;
                if (ActorProperties.TryGetValue(self, out var dict))
                {
                    return dict.Get(DeclarationField.PlayerType, 0) == 1;
                }
            }
            return false;
        }
        
        public bool IsMaster(string clientId)
        {
            return MasterCid == clientId;
        }

        //根据角色ID判断玩家是否在房间中
        public bool ContainPlayer(int playerId)
        {
            if (ActorProperties != null)
            {
                // Linear scan comparing each actor's owner id; with ActorProperties null, or with
                // no actor matching, the answer is false.
                foreach (var pair in ActorProperties)
                {
                    if (pair.Value.Get(DeclarationField.OwnerId, 0) == playerId)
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
            // The master is never reported as ready, since the master does not have to ready up.
            if (clientId == MasterCid) // 房主不需要准备
            {
                return false;
            }

            return ActorProperties != null &&
                   ActorProperties.ContainsKey(clientId) &&
                   ActorProperties[clientId].Get(DeclarationField.Ready, false);
        }

        public bool IsReady()
        {
            var clientId = MonoSingleton<RealtimeMgr>.Inst.ClientId;
            return IsReady(clientId);
        }

        /// <summary>
        /// Only players other than the master are checked; spectators are ignored. A null or empty
        /// map, or a room holding only the master, counts as all ready.
        /// </summary>
        public bool IsAllReady()
        {
            if (ActorProperties != null)
            {
                foreach (var pair in ActorProperties)
                {
                    if (pair.Value.Get(DeclarationField.PlayerType, 0) == 0) // 必须玩家
                    {
                        if (pair.Key != MasterCid && !pair.Value.Get(DeclarationField.Ready, false))
                        {
                            return false;
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Exact equality: a player count above the maximum also reports not full.
        /// </summary>
        public bool IsRoomFull()
        {
            return MaxPlayerCount == PlayerCount;
        }

        public bool IsSpectatorFull()
        {
            // The limit comes from GroupUtils for the game mode, not from MaxSpectatorCount, and
            // the check is exact equality.
            var spectatorCount = GroupUtils.GetGroupSpectatorCountLimit(GameMode);
            return spectatorCount == SpectatorCount;
        }

        // 战机、导弹、火炮限制模式
        public bool CheckRestriction(out string reason)
        {
            // Checks plane, then missile, then cannon, and stops at the first failure; reason
            // holds the localized text of that category and stays empty on success.
            reason = string.Empty;
            // Restriction is only assigned for friendly battles, so testing IsFriendlyBattle first
            // keeps Restriction from being read when it may be null.
            if (!IsFriendlyBattle || Restriction.Count == 0)
            {
                return true;
            }

            // Throws if the local client has no entry in the actor map.
            var map = ActorProperties[MonoSingleton<RealtimeMgr>.Inst.ClientId];
            var planeString = map.Get<string>(DeclarationField.CurrentPlane, null);
            if (!CheckPlaneRestriction(planeString))
            {
                reason = LanguageManager.GetValue("Plane");
                return false;
            }

            var missileString = map.Get<string>(DeclarationField.CurrentSidewinderBullet, null);
            if (!CheckMissileRestriction(missileString))
            {
                reason = LanguageManager.GetValue("Missile");
                return false;
            }

            var cannonString = map.Get<string>(DeclarationField.CurrentBullet, null);
            if (!CheckCannonRestriction(cannonString))
            {
                reason = LanguageManager.GetValue("Cannon");
                return false;
            }

            return true;
        }

        public bool CheckPlaneRestriction(string planeCode)
        {
            // Restriction holds one slot per category: index 0 plane tier, 1 missile, 2 cannon.
            if (IsFriendlyBattle && Restriction.Count > 0)
            {
                var type = Restriction[0];
                // Maps the plane slot to a plane category; a value outside the listed cases makes
                // the switch expression throw.
                var category = type switch
                {
                    RestrictionLimit.NoLimitation => PlaneCategory.None,
                    RestrictionLimit.Normal => PlaneCategory.Normal,
                    RestrictionLimit.Elite => PlaneCategory.Elite,
                    RestrictionLimit.Flagship => PlaneCategory.Flagship,
                    RestrictionLimit.Ace => PlaneCategory.Ace,
                };

                // 判断飞机品阶是否匹配
                return category == PlaneCategory.None || CfgDataCollection.GetPlaneEtcInfoCfgData().GetPlaneCategory(planeCode) == category;
            }

            return true;
        }

        public bool CheckMissileRestriction(string missileCode)
        {
            if (IsFriendlyBattle && Restriction.Count > 0)
            {
                // A restricted value is a 1-based position in the configured Sidewinder code list;
                // for example, a value of 2 requires the missile code at index 1.
                var missileType = Restriction[1];
                return missileType == RestrictionLimit.NoLimitation ||
                       missileCode == CfgDataCollection.GetWeaponPropertyCfgData().GetWeaponCodeList(WeaponType.Sidewinder)[missileType - 1];
            }

            return true;
        }

        public bool CheckCannonRestriction(string cannonCode)
        {
            if (IsFriendlyBattle && Restriction.Count > 0)
            {
                // Same 1-based lookup as the missile check, against the configured cannon code
                // list.
                var cannonType = Restriction[2];
                return cannonType == RestrictionLimit.NoLimitation ||
                       cannonCode == CfgDataCollection.GetWeaponPropertyCfgData().GetWeaponCodeList(WeaponType.Cannon)[cannonType - 1];
            }

            return true;
        }

        public void UpdateFrom(Dictionary<string, object> dict)
        {
            // A null dictionary is ignored, leaving the current state unchanged.
            if (dict == null) return;
            // 检查一下，保证这个id是属于我的
            if (Id == (string)dict["id"])
            {
                RawDict = dict;
                GroupState = dict.Get("state", 0);
                Visible = dict.Get("visible", false);
                GameMode = (GameMode)dict.Get("gameMode", 0);
                ActMode = (ActMode)dict.Get("actMode", 0);
                MasterCid = dict.Get("mid", (string)null);
                MatchBegin = dict.Get("matchBegin", false);
                MatchWillBegin = dict.Get("matchWillBegin", false);
                IsRematch = dict.Get("rematch", false);
                MaxPlayerCount = dict.Get("maxPlayerCount", 0);
                MaxSpectatorCount = dict.Get("maxSpectatorCount", 0);
                IsFriendlyBattle = dict.Get("friendlyBattle", false);
                // Restriction is only replaced in friendly battles; otherwise it keeps whatever
                // value it had before.
                if (IsFriendlyBattle) //好友模式才有
                {
                    Restriction = dict.TryGetIntList("restriction");
                }

                // 有些信息只有部分玩家收得到，其他玩家收不到，但是
                // 客户端自行保留了已经收到过的信息，这样后来刷新的时候信息还能跟上
                if (dict.TryGetValue("aps", out var aps))
                {
                    var apsDict = (Dictionary<string, object>)aps;
                    // The map is rebuilt from scratch, so actors missing from this update
                    // disappear; entries whose value is not a dictionary are stored as null.
                    ActorProperties = new Dictionary<string, Dictionary<string, object>>(apsDict.Count);
                    foreach (var pair in apsDict)
                    {
                        ActorProperties.Add(pair.Key, pair.Value as Dictionary<string, object>);
                    }
                }
                else
                {
                    // With no "aps" the map becomes empty rather than null, so later counts return
                    // 0 and the lookups below stay valid.
                    ActorProperties = new Dictionary<string, Dictionary<string, object>>(0);
                }

                // Reset before the lookup, so the alias is null whenever the master id is absent
                // or has no actor entry.
                MasterAlias = null;

                // 房主信息
                if (MasterCid != null && ActorProperties.ContainsKey(MasterCid))
                {
                    MasterAlias = ActorProperties[MasterCid].Get(DeclarationField.PlayerName, (string)null);
                }
            }
            else
            {
                // A mismatched id only logs, and the existing state is kept.
                RichDebug.Debug.LogError($"错误的群组更新信息 {dict.ToStringExt()}");
            }
        }

        public Task<CommandResult> UpdateActorProperty(Dictionary<string, object> actorProperty)
        {
            // Property changes go through GroupMgr; the local fields change only when a later
            // server update reaches UpdateFrom.
            return MonoSingleton<GroupMgr>.Inst.UpdateActorProperty(actorProperty);
        }

        public Task<CommandResult> SetGroupAllowSpectator(bool allow)
        {
            // Sent as a group property under "allowSpectator"; MaxSpectatorCount reflects it only
            // after the next update.
            var actorProperty = new Dictionary<string, object> { { "allowSpectator", allow } };
            return MonoSingleton<GroupMgr>.Inst.UpdateGroupProperty(actorProperty);
        }

        public async Task<CommandResult> RemovePlayer(string kickClientId)
        {
            return await MonoSingleton<GroupMgr>.Inst.RemovePlayer(kickClientId);
        }

        public bool Cancelable = true;
        /// <summary>
        /// Defaults to -1; it is not touched by UpdateFrom and appears only in the ToString output.
        /// </summary>
        public int Camp = -1;

        public override string ToString()
        {
            var actorPropertiesSb = new StringBuilder();
            foreach (var pair in ActorProperties)
            {
                var value = pair.Value;
                var alias = value.Get(DeclarationField.PlayerName, (string)null);
                // The raw camp value is printed, or null when the actor has no camp key.
                var camp = value.ContainsKey(DeclarationField.Camp.ToString())
                    ? value[DeclarationField.Camp.ToString()]
                    : null;
                var ready = value.Get(DeclarationField.Ready, false);
                var pos = value.Get(DeclarationField.Pos, 0);
                var playerType = value.Get(DeclarationField.PlayerType, 0);
                actorPropertiesSb.AppendFormat(
                    "Name: {4} Cid :{2} Pos:{1} Camp:{0}, Ready:{3}, PlayerType:{5}\n", camp, pos, pair.Key, ready, alias, playerType);
            }

            // Debug text: the PlayerCount line shows the raw actor count, spectators included.
            return
                $"id:{Id}\nmid:{MasterCid}\nGameMode:{GameMode}\nActMode:{ActMode}\nPlayerCount:{ActorProperties.Count}\nMatchBegin:{MatchBegin}\nMatchWillBegin:{MatchWillBegin}\nGroupState:{GroupState}\nCamp:{Camp}\n{actorPropertiesSb}";
        }
    }
}
