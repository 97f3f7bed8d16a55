/*
 * Holds the client-side state of one team battle group, rebuilt from server dictionaries.
 * FromDictionary sets the Id and then calls UpdateFrom, which refuses any dictionary whose "id"
 * differs and otherwise overwrites every field, falling back to defaults for missing keys. Actor
 * properties are kept twice: in ActorProperties keyed by client id, and in a per-team index keyed
 * by each actor's TeamId, which the team-specific counts, avatars and full checks read. A status
 * of Normal marks a fighter and Spectator a watcher, and a missing status counts as Normal.
 * Commands that change the group are passed on to TBGroupMgr.
 */
using System;
using System.Collections.Generic;
using Dravinix.Base.EF5;

namespace Dravinix.Realtime
{
    /// <summary>
    /// TB群组属性
    /// </summary>
    public class TBGroup : IGroup, ISpectatedGroup
    {
        /// <summary>
        /// 是否允许攻击者观战
        /// </summary>
        private bool AttackerAllowSpectator;

        /// <summary>
        /// 是否允许防守者观战
        /// </summary>
        private bool DefenderAllowSpectator;
        
        /// <summary>
        /// 每个阵营下面的客户端属性集合,用于获取参与人数和观战人数
        /// </summary>
        private Dictionary<int, Dictionary<string, Dictionary<string, object>>> _campActorProperties;

        /// <summary>
        /// id 号
        /// </summary>
        public string Id { get; private set; }

        /// <summary>
        /// 强制为战场模式
        /// </summary>
        public GameMode GameMode => GameMode.BattleMode;

        public ActMode ActMode => ActMode.Normal;

        /// <summary>
        /// 战局状态
        /// </summary>
        public int GroupState { get; private set; }
        
        public int CurSeq { get; private set; }

        /// <summary>
        /// 战场每方最大人数，默认为4
        /// </summary>
        public int SingleCampMaxCount { get; private set; }

        /// <summary>
        /// 攻击者
        /// </summary>
        public int Attacker { get; private set; }

        /// <summary>
        /// 攻击者战队名
        /// </summary>
        public string AttackerTeamName { get; private set; }

        /// <summary>
        /// 攻击者战队头像
        /// </summary>
        public string AttackerTeamAvatar { get; private set; }

        /// <summary>
        /// 占领者
        /// </summary>
        public int Owner { get; private set; }

        /// <summary>
        /// 防守者
        /// </summary>
        public int Defender { get; private set; }

        /// <summary>
        /// 防守者方战队名
        /// </summary>
        public string DefenderTeamName { get; private set; }

        /// <summary>
        /// 防守者战队头像
        /// </summary>
        public string DefenderTeamAvatar { get; private set; }

        /// <summary>
        /// 领地 ID
        /// </summary>
        public int TerritoryId { get; private set; }

        /// <summary>
        /// 战斗开始时间
        /// </summary>
        public long BattleTime { get; private set; }

        /// <summary>
        /// 战斗详情，结算赋值使用
        /// </summary>
        public string BattleDetail { get; private set; }

        /// <summary>
        /// 不是友谊赛
        /// </summary>
        public bool IsFriendlyBattle => false;

        /// <summary>
        /// 是否允许观战
        /// </summary>
        public bool AllowSpectator => Attacker == ProfileMgr.TeamProfile.TeamId ? AttackerAllowSpectator : Defender == ProfileMgr.TeamProfile.TeamId && DefenderAllowSpectator;

        /// <summary>
        /// 参与人数
        /// </summary>
        public int PlayerCount
        {
            get
            {
                if (ActorProperties != null)
                {
                    int pC = 0;
                    // Counts fighters across all teams; an actor with no status entry is counted
                    // as Normal.
                    foreach (KeyValuePair<string, Dictionary<string, object>> pair in ActorProperties)
                    {
                        if (pair.Value.Get(Property.Status, NetPlayerStatus.Normal) == NetPlayerStatus.Normal)
                        {
                            pC++;
                        }
                    }

                    return pC;
                }

                return 0;
            }
        }

        /// <summary>
        /// 指定阵营参与人数
        /// </summary>
        /// <param name="camp"></param>
        /// <returns></returns>
        public int GetSameCampPlayerCount(Camp camp)
        {
            if (ActorProperties != null)
            {
                int pC = 0;
                int campV = (int)camp;
                foreach (KeyValuePair<string, Dictionary<string, object>> pair in ActorProperties)
                {
                    // Filters on the actor's Camp property, not on the TeamId used by the per-team
                    // index, so this can differ from GetPlayerCount for the same side.
                    if (pair.Value.Get(Property.Status, NetPlayerStatus.Normal) == NetPlayerStatus.Normal &&
                        pair.Value.Get(Property.Camp, (int)Camp.None) == campV)
                    {
                        pC++;
                    }
                }

                return pC;
            }

            return 0;
        }
        
        /// <summary>
        /// Always counts spectators of this player's own team.
        /// </summary>
        public int SpectatorCount => GetSpectatorCount(ProfileMgr.TeamProfile.TeamId);

        /// <summary>
        /// States 2 and 3 both count as finished, but CheckBattleResult reports a winner only for
        /// state 2.
        /// </summary>
        public bool IsFinish() => GroupState == 2 || GroupState == 3;

        /// <summary>
        ///  photon address
        /// </summary>
        public string PhotonAddress => RawDict?.Get("photonServer", (string)null);

        /// <summary>
        ///  photon 房间 ID
        /// </summary>
        public string RoomId => RawDict?.Get("roomId", (string)null);

        /// <summary>
        /// photon room data
        /// </summary>
        public string RoomData => RawDict?.Get("roomData", (string)null);

        /// <summary>
        /// actor properties
        /// </summary>
        public Dictionary<string, Dictionary<string, object>> ActorProperties { get; private set; }

        /// <summary>
        /// 解析成群组对象
        /// </summary>
        /// <param name="dict"></param>
        /// <returns></returns>
        public static TBGroup FromDictionary(Dictionary<string, object> dict)
        {
            if (dict != null)
            {
                // Id is set before UpdateFrom because UpdateFrom ignores any dictionary whose "id"
                // does not equal the current Id.
                var group = new TBGroup {Id = (string) dict["id"]};
                group.UpdateFrom(dict);
                return group;
            }

            return null;
        }

        public IList<string> GetAvatars(int teamId, bool needSpectator = false)
        {
            // Returns null, not an empty list, when the team has no actors; an avatar entry is
            // null if that actor has no Avatar property.
            if (_campActorProperties.TryGetValue(teamId, out var actorProperties))
            {
                var playerAvatars = new List<string>();
                int aP = needSpectator ? 1 : 0; // actor property 值为 1 则是旁观者
                foreach (KeyValuePair<string, Dictionary<string, object>> pair in actorProperties)
                {
                    if (pair.Value.Get(Property.Status, NetPlayerStatus.Normal) == aP)
                    {
                        playerAvatars.Add(pair.Value.Get(Property.Avatar, (string)null));
                    }
                }
                return playerAvatars;
            }

            return null;
        }

        /// <summary>
        /// Counts fighters of one team through the per-team index, returning 0 before any update or
        /// for an unknown team.
        /// </summary>
        public int GetPlayerCount(int teamId)
        {
            if (_campActorProperties != null)
            {
                if (_campActorProperties.TryGetValue(teamId, out var actorProperties))
                {
                    int pC = 0;
                    foreach (KeyValuePair<string, Dictionary<string, object>> pair in actorProperties)
                    {
                        if (pair.Value.Get(Property.Status, NetPlayerStatus.Normal) == NetPlayerStatus.Normal)
                        {
                            pC++;
                        }
                    }

                    return pC;
                }
            }

            return 0;
        }

        public int GetSpectatorCount(int teamId)
        {
            if (_campActorProperties != null)
            {
                if (_campActorProperties.TryGetValue(teamId, out var actorProperties))
                {
                    int pC = 0;
                    foreach (KeyValuePair<string, Dictionary<string, object>> pair in actorProperties)
                    {
                        if (pair.Value.Get(Property.Status, NetPlayerStatus.Normal) == NetPlayerStatus.Spectator)
                        {
                            pC++;
                        }
                    }

                    return pC;
                }
            }

            return 0;
        }

        /// <summary>
        /// 原字典
        /// </summary>
        public Dictionary<string, object> RawDict { get; private set; }

        /// <summary>
        /// Every field is reassigned on each call, so a key missing from a later dictionary resets
        /// that field to its default, such as SingleCampMaxCount to 4 or a spectator flag to false.
        /// </summary>
        public void UpdateFrom(Dictionary<string, object> dict)
        {
            if (dict != null)
            {
                // Reading "id" by index means a dictionary without it throws rather than being
                // logged as a mismatch.
                if (Id == (string) dict["id"])
                {
                    RawDict = dict;
                    GroupState = dict.Get("state", 0);
                    TerritoryId = dict.Get("territoryId", 0);
                    BattleTime = dict.Get("battleTime", 0);
                    CurSeq = dict.Get("seq", 0);
                    Owner = dict.Get("owner", 0);
                    Defender = dict.Get("defenderId", 0);
                    BattleDetail = dict.Get("battleDetail",(string)null);
                    DefenderTeamAvatar = dict.Get("DTV", (string)null);
                    DefenderTeamName = dict.Get("DTN", (string)null);
                    Attacker = dict.Get("attackerId", 0);
                    AttackerTeamAvatar = dict.Get("ATV", (string)null);
                    AttackerTeamName = dict.Get("ATN", (string)null);
                    SingleCampMaxCount = dict.Get("maxPlayerCount", 4);
                    // Spectating is stored only as a flag: a maximum spectator count of 3 gives
                    // true, 0 or a missing key gives false.
                    AttackerAllowSpectator = dict.Get("attackerMaxSpectatorCount", 0) > 0;
                    DefenderAllowSpectator = dict.Get("defenderMaxSpectatorCount", 0) > 0;
                    // The per-team index is replaced before parsing actors, so groupings from the
                    // previous update never survive.
                    _campActorProperties = new Dictionary<int, Dictionary<string, Dictionary<string, object>>>(2);

                    if (dict.ContainsKey("aps"))
                    {
                        // An "aps" value that arrives as a list is treated as no actors:
                        // ActorProperties becomes empty and the method returns with an empty
                        // per-team index.
                        if (dict["aps"] is List<object>)
                        {
                            ActorProperties = new Dictionary<string, Dictionary<string, object>>(0);
                            return;
                        }

                        var aps = (Dictionary<string, object>)dict["aps"];
                        ActorProperties = new Dictionary<string, Dictionary<string, object>>(aps.Count);
                        foreach (KeyValuePair<string, object> pair in aps)
                        {
                            var ap = pair.Value as Dictionary<string, object>;
                            // For example, actors c1 and c2 with TeamId 7 and c3 with TeamId 9
                            // give the index {7: {c1, c2}, 9: {c3}}, while ActorProperties holds
                            // all three.
                            int camp = ap.Get(Property.TeamId, 0);
                            ActorProperties.Add(pair.Key, ap);

                            if (_campActorProperties.ContainsKey(camp))
                            {
                                _campActorProperties[camp].Add(pair.Key, ap);
                            }
                            else
                            {
                                _campActorProperties.Add(camp, new Dictionary<string, Dictionary<string, object>>
                                {
                                    {pair.Key, ap}
                                });
                            }
                        }
                    }
                    else
                    {
                        ActorProperties = new Dictionary<string, Dictionary<string, object>>(0);
                    }
                }
                else
                {
                    Dravinix.RichDebug.Debug.LogError("错误的群组更新信息 " + dict.ToStringExt());
                }
            }
        }

        /// <summary>
        /// 更新属性值，战局开始前，不允许修改任何属性，如 TerritoryId 等，都不允许修改
        /// </summary>
        /// <param name="dict"></param>
        public void UpdateProperty(Dictionary<string, object> dict)
        {
            // Only the two spectator flags can change here; any other keys in the dictionary are
            // ignored, and Convert.ToInt32 accepts any boxed numeric value.
            if (dict != null)
            {
                if (dict.TryGetValue("attackerMaxSpectatorCount", out var v1))
                {
                    AttackerAllowSpectator = Convert.ToInt32(v1) > 0;
                }

                if (dict.TryGetValue("defenderMaxSpectatorCount", out var v2))
                {
                    DefenderAllowSpectator = Convert.ToInt32(v2) > 0;
                }
            }
        }

        /// <summary>
        /// 获取指定阵营玩家属性
        /// </summary>
        /// <param name="teamId"></param>
        /// <returns></returns>
        public Dictionary<string, Dictionary<string, object>> GetActorProperties(int teamId)
        {
            // Returns the same inner dictionary the group uses, not a copy, or null when the team
            // has no actors.
            if (_campActorProperties == null || !_campActorProperties.ContainsKey(teamId))
            {
                return null;
            }

            return _campActorProperties[teamId];
        }

        public bool Contain(string clientId)
        {
            return ActorProperties != null && ActorProperties.ContainsKey(clientId);
        }

        /// <summary>
        /// Checks whether the local client, by RealtimeMgr's ClientId, is in the group as either
        /// fighter or spectator.
        /// </summary>
        public bool Contain()
        {
            return Contain(RealtimeMgr.Inst.ClientId);
        }

        /// <summary>
        /// 获取对战剩余时间(秒)，mapper 服务器时间戳来计算
        /// </summary>
        /// <returns></returns>
        public int GetLeftTime()
        {
            // Positive while the battle time is still ahead of the server timestamp; for example,
            // BattleTime 1000 and server time 940 give 60, and any value of 0 or less makes
            // IsBattleStarted true.
            return (int)Math.Ceiling((BattleTime - TimeManager.Inst.ServerTimestamp));
        }

        /// <summary>
        /// 战斗是否已开始
        /// </summary>
        public bool IsBattleStarted => GetLeftTime() <= 0;

        /// <summary>
        /// A team is full when its fighters reach SingleCampMaxCount; with the default of 4, a
        /// fourth fighter fills it, and spectators do not count.
        /// </summary>
        public bool IsFull(int teamId) => GetPlayerCount(teamId) >= SingleCampMaxCount;

        /// <summary>
        /// 观战人数是否已满
        /// </summary>
        /// <returns></returns>
        public bool IsSpectatorFull(int teamId) => GetSpectatorCount(teamId) >= GroupUtils.GetGroupSpectatorCountLimit(GameMode.BattleMode);

        public bool IsSpectator(string clientId)
        {
            var aps = ActorProperties;
            // An actor missing its status entry is not a spectator, because the status falls back
            // to Normal.
            return aps is {Count: > 0} && ActorProperties.TryGetValue(clientId, out var ap) &&
                   ap.Get(Property.Status, NetPlayerStatus.Normal) == NetPlayerStatus.Spectator;
        }

        public bool IsFighter(string clientId)
        {
            var aps = ActorProperties;
            // An actor missing its status entry counts as a fighter, since the status falls back
            // to Normal.
            return aps is {Count: > 0} && ActorProperties.TryGetValue(clientId, out var ap) &&
                   ap.Get(Property.Status, NetPlayerStatus.Normal) == NetPlayerStatus.Normal;
        }

        public override string ToString()
        {
            return $"id:{Id}\nnPlayerCount:{PlayerCount}, SpectatorCount: {SpectatorCount}";
        }

        /// <summary>
        /// 对自己的客户端属性，进行个性化修改，如颜色，队长
        /// </summary>
        /// <param name="actorProperty"></param>
        public System.Threading.Tasks.Task<CommandResult> UpdateActorProperty(Dictionary<string, object> actorProperty)
        {
            return TBGroupMgr.Inst.UpdateActorProperty(actorProperty);
        }

        /// <summary>
        /// 从战局中踢出指定玩家
        /// </summary>
        /// <param name="kickClientId"></param>
        public System.Threading.Tasks.Task<CommandResult> RemovePlayer(string kickClientId)
        {
            return TBGroupMgr.Inst.RemovePlayer(kickClientId);
        }

        /// <summary>
        /// 设置是否允许自己阵营观战
        /// </summary>
        /// <param name="allow"></param>
        public System.Threading.Tasks.Task<CommandResult> SetGroupAllowSpectator(bool allow)
        {
            // Sends this player's own team id, so the request only concerns that team's side; the
            // local spectator flags change only when a later UpdateFrom or UpdateProperty brings
            // new values.
            var dict = new Dictionary<string, object>
            {
                {"allowSpectator", allow},
                {"teamId", ProfileMgr.TeamProfile.TeamId}
            };

            return TBGroupMgr.Inst.UpdateGroupProperty(Id, dict);
        }

        /// <summary>
        /// 假设战局已结束，判断玩家是否是胜利者
        /// </summary>
        /// <returns></returns>
        public int CheckBattleResult(int teamId)
        {
            // Returns -1 unless the state is 2, then 1 when the given team is the Owner and 0
            // otherwise; state 3 also reads as finished in IsFinish yet yields -1 here.
            if (GroupState != 2)
            {
                return -1;
            }
            return Owner == teamId ? 1 : 0;
        }

        /// <summary>
        /// 玩家阵营
        /// </summary>
        /// <returns></returns>
        public Camp GetMyCamp()
        {
            if (!UserProfile.Inst.InTeam)
            {
                return Camp.None;
            }

            // A player in a team that is not the attacker is reported as Defender, even when that
            // team is not this group's Defender.
            return Attacker != ProfileMgr.TeamProfile.TeamId ? Camp.Defender : Camp.Attacker;
        }
    }
}
