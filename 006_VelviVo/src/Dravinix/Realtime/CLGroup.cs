/*
 * Holds the client-side state of one arena group fight, parsed from a server dictionary with short
 * keys. FromDictionary sets the id and then hands the dictionary to UpdateFrom, which can later
 * refresh the same instance whenever a dictionary with a matching id arrives, and keeps that
 * dictionary for the room lookups. The outcome checks for winning, giving up, being penalised and
 * losing read the fields UpdateFrom filled and are gated by IsBattleFinished. The round lookups
 * build the ids of the other two rounds from the stage number and fetch them from the CLGroupMgr
 * CLGroups map, so the all-round checks and score totals only see rounds that map already holds.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Dravinix.Base.EF5;

namespace Dravinix.Realtime
{
    public class CLGroup : IGroup
    {
        /// <summary>
        /// Set only by UpdateFrom from GroupState: true for BattleFinish, QuickFinish or
        /// BattleInvalid. Every outcome check except IsGroupBattleJoined returns false while it is
        /// false.
        /// </summary>
        public Boolean IsBattleFinished;
        /// <summary>群ID</summary>
        public string Id { get; private set; }
        /// <summary>战局局ID</summary>
        public int BattleId { get; private set; }
        /// <summary>竞技场群组ID</summary>
        public ChampionsLeague_GroupType GroupId { get; private set; }
        /// <summary>竞技场关卡 1 2 3</summary>
        public int Stage { get; private set; }
        /// <summary>竞技场关卡模式</summary>
        public ChampionsLeague_StageType StageType { get; private set; }
        /// <summary>游戏模式</summary>
        public GameMode GameMode { get; private set; }
        /// <summary>当前群组动作</summary>
        public ActMode ActMode { get { return ActMode.Null; } }
        /// <summary>当前群组状态</summary>
        public ChampionsLeague_GroupState GroupState { get; private set; }
        /// <summary>进攻者 ID</summary>
        public int Attacker { get; private set; }
        /// <summary>进攻者 名称</summary>
        public string AttackerName { get; private set; }
        /// <summary>进攻者 头像</summary>
        public string AttackerAvatar { get; private set; }
        /// <summary>进攻者 国家ID</summary>
        public int AttackerTeamId { get; private set; }
        /// <summary>进攻者 战机代码</summary>
        public string AttackerPlaneCode { get; private set; }
        /// <summary>防守者 ID</summary>
        public int Defender { get; private set; }
        /// <summary>防守者 名称</summary>
        public string DefenderName { get; private set; }
        /// <summary>防守者 头像</summary>
        public string DefenderAvatar { get; private set; }
        /// <summary>防守者 国家ID</summary>
        public int DefenderTeamId { get; private set; }
        /// <summary>防守者 战机代码</summary>
        public string DefenderPlaneCode { get; private set; }
        /// <summary>挑战赢家 赢家ID</summary>
        public int Winner { get; private set; }
        /// <summary>受罚玩家</summary>
        public int Riser { get; private set; }
        /// <summary>战斗时间</summary>
        public long BattleTime { get; private set; }
        /// <summary>参战玩家最新属性</summary>
        public Dictionary<string, Dictionary<string, object>> ActorProperties { get; private set; }
        /// <summary>
        /// Always false for this group type, as ActMode above is always ActMode.Null.
        /// </summary>
        public bool IsFriendlyBattle => false;
        /// <summary>
        /// This and the next two properties read their string values from the last dictionary
        /// passed to UpdateFrom. They yield null before the first update because RawDict is null
        /// then.
        /// </summary>
        public string PhotonAddress => RawDict?.Get<string>("photonServer");
        public string RoomId => RawDict?.Get<string>("roomId");
        public string RoomData => RawDict?.Get<string>("roomData");
        /// <summary>
        /// A null dict gives null. Id must be assigned before UpdateFrom runs, because UpdateFrom
        /// ignores any dictionary whose "id" differs from Id. A dict without an "id" key throws at
        /// the indexer.
        /// </summary>
        public static CLGroup FromDictionary(Dictionary<string, object> dict)
        {
            if (dict != null)
            {
                CLGroup result = new CLGroup
                {
                    Id = (string)dict["id"]
                };
                result.UpdateFrom(dict);
                return result;
            }
            return null;
        }

        /// <summary>
        /// Counts the entries of the "aps" map, keyed by client id. It is 0 when ActorProperties
        /// has never been set.
        /// </summary>
        public int PlayerCount
        {
            get { return ActorProperties?.Count ?? 0; }
        }

        /// <summary>
        /// Compares each actor's stored camp value, read as an int that defaults to 0, with the
        /// numeric value of camp. For example, actors with camps 1, 2 and 1 give a count of 2 for
        /// the camp whose value is 1.
        /// </summary>
        public int GetSameCampPlayerCount(Camp camp)
        {
            if (ActorProperties != null)
            {
                int count = 0;
                int c = (int)camp;
                foreach (var p in ActorProperties)
                {
                    if (p.Value.Get<int>(PlayerAttr.Camp, 0) == c)
                    {
                        ++count;
                    }
                }
                return count;
            }
            return 0;
        }

        /// <summary>
        /// The last accepted update dictionary, kept whole so the room properties can read keys
        /// that UpdateFrom does not copy into fields.
        /// </summary>
        public Dictionary<string, object> RawDict { get; private set; }

        /// <summary>
        /// Refreshes every field from a server dictionary, but only when its "id" equals this
        /// group's Id. A mismatch is logged and leaves all state unchanged, and a null dict does
        /// nothing. The dictionary must contain "id", or the indexer throws.
        /// </summary>
        public void UpdateFrom(Dictionary<string, object> dict)
        {
            if (dict != null)
            {
                if (Id == (string)dict["id"])
                {
                    RawDict = dict;
                    // Missing numeric keys fall back to 0, so Winner, Riser, Attacker and Defender
                    // read 0 when absent. The outcome checks treat 0 as no player, or as no
                    // result.
                    this.GroupState = (ChampionsLeague_GroupState)dict.Get("state", 0);
                    this.BattleTime = dict.Get("btm", 0);
                    this.Defender = dict.Get("dId", 0);
                    this.DefenderName = dict.Get<string>("dNm");
                    this.DefenderAvatar = dict.Get<string>("dAv");
                    this.DefenderTeamId = dict.Get<int>("dTid");
                    this.DefenderPlaneCode = dict.Get<string>("dPl");

                    this.Attacker = dict.Get("aId", 0);
                    this.AttackerName = dict.Get<string>("aNm");
                    this.AttackerAvatar = dict.Get<string>("aAv");
                    this.AttackerTeamId = dict.Get<int>("aTid");
                    this.AttackerPlaneCode = dict.Get<string>("aPl");

                    this.Winner = dict.Get("gW", 0);
                    this.Riser = dict.Get("rs", 0);
                    this.BattleId = dict.Get("bId", 0);
                    this.Stage = dict.Get("stg", 0);
                    this.GameMode = (GameMode)dict.Get("gm", 0);
                    this.GroupId = (ChampionsLeague_GroupType)dict.Get("group", 0);
                    // StageType comes from the hundreds and higher digits of Stage plus a GroupId
                    // of at most 3. For example, Stage 82412 with GroupId 2 gives 82412 / 100 =
                    // 824, which selects GroupCompetition824. A Stage of 42201 selects
                    // GroupCompetition422, and any other combination selects Null.
                    if (this.Stage / 100 == 824 && (int)GroupId <= 3) 
                    {
                        this.StageType = ChampionsLeague_StageType.GroupCompetition824;
                    }
                    else if (this.Stage / 100 == 422 && (int)GroupId <= 3)
                    {
                        this.StageType = ChampionsLeague_StageType.GroupCompetition422;
                    }
                    else
                    {
                        this.StageType = ChampionsLeague_StageType.Null;
                    }

                    // BattleInvalid also counts as finished here, although the score totals count
                    // only BattleFinish and QuickFinish.
                    this.IsBattleFinished = GroupState == ChampionsLeague_GroupState.BattleFinish
                        || this.GroupState == ChampionsLeague_GroupState.QuickFinish
                        || this.GroupState == ChampionsLeague_GroupState.BattleInvalid;

                    object aps;
                    if (dict.TryGetValue("aps", out aps))
                    {
                        // An "aps" value that arrives as a list, not a map, is taken as no actors,
                        // which gives an empty dictionary instead of a failed cast.
                        if (aps is List<object>)
                        {
                            ActorProperties = new Dictionary<string, Dictionary<string, object>>(0);
                        }
                        else
                        {
                            var _aps = (Dictionary<string, object>)aps;
                            ActorProperties = new Dictionary<string, Dictionary<string, object>>(_aps.Count);
                            foreach (KeyValuePair<string, object> aProperty in _aps)
                            {
                                // An entry whose value is not a map is stored with a null value,
                                // because of the as cast, and the key is still counted.
                                Dictionary<string, object> value = aProperty.Value as Dictionary<string, object>;
                                ActorProperties.Add(aProperty.Key, value);
                            }
                        }
                    }
                    else
                    {
                        // A missing "aps" key also replaces any earlier actors with an empty map,
                        // so each update fully defines the actor set.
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
        /// 用户是否已在该群里
        /// </summary>
        /// <param name="clientId">客户端ID</param>
        /// <returns></returns>
        public bool Contain(string clientId)
        {
            // The keys of ActorProperties are client ids, so this checks membership by client id.
            // It is false before any actor data has been loaded.
            return ActorProperties != null && ActorProperties.ContainsKey(clientId);
        }

        public bool Contain()
        {
            // Checks the local client, using the client id from the realtime manager.
            return Contain(RealtimeMgr.Inst.ClientId);
        }

        /// <summary>
        /// A playerId of 0 stands for the logged-in user's profile id. Only the attacker and the
        /// defender of this group can join.
        /// </summary>
        public bool CanJoin(int playerId = 0)
        {
            if (playerId == 0)
            {
                playerId = UserProfile.Inst.id;
            }
            return playerId == Attacker || playerId == Defender;
        }

        /// <summary>
        /// Seconds from the server clock to BattleTime, rounded up. For example, BattleTime 1000
        /// and a server time of 990.4 give Ceiling(9.6) = 10. The result turns negative once
        /// BattleTime has passed.
        /// </summary>
        public int GetLeftTime()
        {
            return (int)Math.Ceiling(BattleTime - TimeManager.Inst.ServerTimestamp);
        }

        public override string ToString()
        {
            return $"id:{Id}";
        }

        /// <summary>
        /// Passes the change to TBGroupMgr and does not use any state of this group.
        /// </summary>
        public Task<CommandResult> UpdateActorProperty(Dictionary<string, object> actorProperty)
        {
            return TBGroupMgr.Inst.UpdateActorProperty(actorProperty);
        }

        public Task<CommandResult> RemovePlayer(string kickClientId)
        {
            return null;
        }

        /// <summary>
        /// The round number is the last digit of Stage. Round 2 steps back 1 and round 3 steps back
        /// 2. For example, Stage 13 gives 11, and Id has the text "13" replaced by "11" before the
        /// lookup. It returns null when CLGroupMgr does not hold that id.
        /// </summary>
        public CLGroup GetGroupBattleRound01Gid()
        {
            if (Stage % 10 == 1)
            {
                return this;
            }
            else
            {
                int stark = Stage - 2;
                if (Stage % 10 == 2)
                {
                    stark = Stage - 1;
                }
                string new_Gid = Id.Replace(Stage.ToString(), stark.ToString());
                if (Dravinix.MonoSingleton<CLGroupMgr>.Inst.CLGroups.ContainsKey(new_Gid))
                {
                    return Dravinix.MonoSingleton<CLGroupMgr>.Inst.CLGroups[new_Gid];
                }
                else
                {
                    return null;
                }
            }
        }

        //第二轮
        public CLGroup GetGroupBattleRound02Gid()
        {
            // Round 1 steps forward 1, and any other last digit steps back 1. For example, Stage
            // 11 gives 12 and Stage 13 gives 12. The id is then built by the same text replacement
            // as in the round-1 lookup.
            if (Stage % 10 == 2)
            {
                return this;
            }
            else
            {
                int stark = Stage - 1;
                if (Stage % 10 == 1)
                {
                    stark = Stage + 1;
                }
                string new_Gid = Id.Replace(Stage.ToString(), stark.ToString());
                if (Dravinix.MonoSingleton<CLGroupMgr>.Inst.CLGroups.ContainsKey(new_Gid))
                {
                    return Dravinix.MonoSingleton<CLGroupMgr>.Inst.CLGroups[new_Gid];
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Round 1 steps forward 2, and any other last digit steps forward 1. For example, Stage 11
        /// gives 13 and Stage 12 gives 13.
        /// </summary>
        public CLGroup GetGroupBattleRound03Gid()
        {
            if (Stage % 10 == 3)
            {
                return this;
            }
            else
            {
                int stark = Stage + 1;
                if (Stage % 10 == 1)
                {
                    stark = Stage + 2;
                }
                string new_Gid = Id.Replace(Stage.ToString(), stark.ToString());
                if (Dravinix.MonoSingleton<CLGroupMgr>.Inst.CLGroups.ContainsKey(new_Gid))
                {
                    return Dravinix.MonoSingleton<CLGroupMgr>.Inst.CLGroups[new_Gid];
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// 挑战者是否放弃
        /// </summary>
        /// <returns></returns>
        public bool IsAttackerGiveUp()
        {
            // A round that has not finished never counts as given up.
            if (!IsBattleFinished)
            {
                return false;
            }
            //说明该群比赛未创建。也不能前置创建。未创建时没有玩家
            if (Attacker == 0 || Defender == 0)
            {
                return false;
            }
            //未加入群战，加入为失败
            return String.IsNullOrEmpty(AttackerPlaneCode);
        }

        /// <summary>
        /// 该群所有小局 挑战者是否放弃
        /// </summary>
        /// <returns></returns>
        public bool IsAttackerGiveUpAllGroup()
        {
            //三局挑战者都放弃才算是放弃
            CLGroup data01 = GetGroupBattleRound01Gid();
            // Rounds missing from CLGroupMgr are skipped, not counted against the result, so it
            // returns true when none of the three rounds can be found.
            if (data01 != null && !data01.IsAttackerGiveUp())
            {
                return false;
            }
            CLGroup data02 = GetGroupBattleRound02Gid();
            if (data02 != null && !data02.IsAttackerGiveUp())
            {
                return false;
            }
            CLGroup data03 = GetGroupBattleRound03Gid();
            if (data03 != null && !data03.IsAttackerGiveUp())
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 防守者是否放弃
        /// </summary>
        /// <returns></returns>
        public bool IsDefenderGiveUp()
        {
            if (!IsBattleFinished)
            {
                return false;
            }
            //说明该群比赛未创建。也不能前置创建。未创建时没有玩家
            if (Defender == 0 || Attacker == 0)
            {
                return false;
            }
            // 未加入群战
            return String.IsNullOrEmpty(DefenderPlaneCode);
        }

        /// <summary>
        /// 该群所有小局 防守者是否放弃
        /// </summary>
        /// <returns></returns>
        public bool IsDefenderGiveUpAllGroup()
        {
            //三局防守者都放弃才算是放弃
            CLGroup data01 = GetGroupBattleRound01Gid();
            // As with the attacker, a missing round does not block a true result. Only a round
            // that was found and not given up returns false.
            if (data01 != null && !data01.IsDefenderGiveUp())
            {
                return false;
            }
            CLGroup data02 = GetGroupBattleRound02Gid();
            if (data02 != null && !data02.IsDefenderGiveUp())
            {
                return false;
            }
            CLGroup data03 = GetGroupBattleRound03Gid();
            if (data03 != null && !data03.IsDefenderGiveUp())
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 挑战者是否已赢得战斗
        /// </summary>
        /// <returns></returns>
        public bool IsAttackerWin()
        {
            if (!IsBattleFinished)
            {
                return false;
            }
            //说明该群比赛未完成。
            if (Winner == 0)
            {
                return false;
            }
            // Winner 0 was ruled out above, so this is true only when a real winner id equals the
            // attacker's id.
            return Winner == Attacker;
        }

        /// <summary>
        ///挑战者是否被惩罚
        /// </summary>
        /// <returns></returns>
        public bool IsAttackerRise()
        {
            if (!IsBattleFinished)
            {
                return false;
            }
            //无胜利者 无惩罚者
            if (Winner == 0 || Riser == 0)
            {
                return false;
            }
            // Needs both a winner and a penalised player. Riser holds the id of the penalised
            // player.
            return Riser == Attacker;
        }
        /// <summary>
        /// 防守者是否已赢得战斗
        /// </summary>
        /// <returns></returns>
        public bool IsDefenderWin()
        {
            if (!IsBattleFinished)
            {
                return false;
            }
            //说明该群比赛未完成
            if (Winner == 0)
            {
                return false;
            }
            // Mirrors IsAttackerWin for the defender.
            return Winner == Defender;
        }
        /// <summary>
        ///防守者是否被惩罚
        /// </summary>
        /// <returns></returns>
        public bool IsDefenderRise()
        {
            if (!IsBattleFinished)
            {
                return false;
            }
            //无胜利者 无惩罚者
            if (Winner == 0 || Riser == 0)
            {
                return false;
            }
            // Mirrors IsAttackerRise for the defender.
            return Riser == Defender;
        }

        /// <summary>
        /// A finished round with no winner counts as a loss for the attacker. Otherwise any winner
        /// other than the attacker also means a loss, so a round whose Winner belongs to neither
        /// side still counts as lost.
        /// </summary>
        public bool IsAttackerBeLose()
        {
            if (!IsBattleFinished)
            {
                return false;
            }
            //说明该群比赛未完成
            if (Winner == 0)//无胜利者 就是平局 就是失败
            {
                return true;
            }
            return Winner != Attacker;
        }

        /// <summary>
        /// 防守者输了 平局和未加入 也算输
        /// </summary>
        /// <returns></returns>
        public bool IsDefenderBeLose()
        {
            // Same rule as IsAttackerBeLose, from the defender's side.
            if (!IsBattleFinished)
            {
                return false;
            }
            //说明该群比赛未完成
            if (Winner == 0)//无胜利者 就是平局 就是失败
            {
                return true;
            }
            return Winner != Defender;
        }

        /// <summary>
        /// 是否已经进入群战了
        /// </summary>
        /// <returns></returns>
        public bool IsGroupBattleJoined()
        {
            // Unlike the other checks, this one does not look at IsBattleFinished. A recorded
            // winner, both players assigned and at least one plane code present are all required.
            if (Winner == 0)
            {
                return false;
            }
            //说明该群比赛未创建。也不能前置创建。未创建时没有玩家
            if (Defender == 0 || Attacker == 0)
            {
                return false;
            }
            //未加入群战，加入为失败
            if (String.IsNullOrEmpty(DefenderPlaneCode) && String.IsNullOrEmpty(AttackerPlaneCode))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Any of the three rounds missing from CLGroupMgr gives false, even if a round that was
        /// found had been joined.
        /// </summary>
        public bool IsAnyGroupBattleJoined()
        {
            CLGroup data01 = GetGroupBattleRound01Gid();
            if (data01 == null)
            {
                return false;
            }
            CLGroup data02 = GetGroupBattleRound02Gid();
            if (data02 == null)
            {
                return false;
            }
            CLGroup data03 = GetGroupBattleRound03Gid();
            if (data03 == null)
            {
                return false;
            }
            return data01.IsGroupBattleJoined() ||
                data02.IsGroupBattleJoined() ||
                data03.IsGroupBattleJoined();
        }

        /// <summary>
        /// Totals the wins of each side over the three rounds. Each finished round (BattleFinish or
        /// QuickFinish, not BattleInvalid) adds 1 to the side that won it. That side must have a
        /// positive id and a plane code. anyGroupInBattle is true if any round found is in the
        /// InBattle state. Missing rounds add nothing.
        /// </summary>
        public void GetDefenderScore2AttackerScoreIn3Group(out int defenderScore, out int attackerScore, out bool anyGroupInBattle)
        {
            defenderScore = 0;
            attackerScore = 0;
            anyGroupInBattle = false;

            //计算第一轮 第二轮 第三轮的得分 
            CLGroup data01 = GetGroupBattleRound01Gid();
            if (data01 != null)
            {
                //说明该 battle 已经完成
                if (data01.GroupState == ChampionsLeague_GroupState.BattleFinish || data01.GroupState == ChampionsLeague_GroupState.QuickFinish)
                {
                    //过滤掉未开启的群战
                    //跳出该局的统计
                    if (data01.Defender != 0 && data01.Attacker != 0)
                    {
                        // A win counts only when the winner's id is positive and they have a plane
                        // code. Because of that, a winner who never entered the round, or a winner
                        // id of 0 matching an empty slot, scores nothing.
                        if (data01.Winner == data01.Defender && data01.Defender > 0 && !String.IsNullOrEmpty(data01.DefenderPlaneCode))//处理脏数据
                        {
                            defenderScore += 1;
                        }
                        if (data01.Winner == data01.Attacker && data01.Attacker > 0 && !String.IsNullOrEmpty(data01.AttackerPlaneCode))//处理脏数据
                        {
                            attackerScore += 1;
                        }
                    }
                }

            }
            if (data01 != null)
            {
                // Assigned directly, not ORed, because round 1 is the first round checked. Later
                // rounds OR their state into this.
                anyGroupInBattle = data01.GroupState == ChampionsLeague_GroupState.InBattle;
            }
            //计算第一轮 第二轮 第三轮的得分 
            CLGroup data02 = GetGroupBattleRound02Gid();
            if (data02 != null)
            {
                //说明该 battle 已经完成
                if (data02.GroupState == ChampionsLeague_GroupState.BattleFinish || data02.GroupState == ChampionsLeague_GroupState.QuickFinish)
                {
                    // Round 2 has no separate check that both ids are nonzero. The positive-id
                    // check on each side keeps empty slots from scoring.
                    if (data02.Winner == data02.Defender && data02.Defender > 0 && !String.IsNullOrEmpty(data02.DefenderPlaneCode))//处理脏数据
                    {
                        defenderScore += 1;
                    }
                    if (data02.Winner == data02.Attacker && data02.Attacker > 0 && !String.IsNullOrEmpty(data02.AttackerPlaneCode))//处理脏数据
                    {
                        attackerScore += 1;
                    }
                }
            }
            if (data02 != null)
            {
                anyGroupInBattle = anyGroupInBattle || data02.GroupState == ChampionsLeague_GroupState.InBattle;
            }

            //计算第一轮 第二轮 第三轮的得分 
            CLGroup data03 = GetGroupBattleRound03Gid();
            if (data03 != null)
            {
                //说明该 battle 已经完成
                if (data03.GroupState == ChampionsLeague_GroupState.BattleFinish || data03.GroupState == ChampionsLeague_GroupState.QuickFinish)
                {
                    if (data03.Winner == data03.Defender && data03.Defender > 0 && !String.IsNullOrEmpty(data03.DefenderPlaneCode))//处理脏数据
                    {
                        defenderScore += 1;
                    }
                    if (data03.Winner == data03.Attacker && data03.Attacker > 0 && !String.IsNullOrEmpty(data03.AttackerPlaneCode))//处理脏数据
                    {
                        attackerScore += 1;
                    }
                }
            }
            if (data03 != null)
            {
                // Round 3 adds its state with OR, so an InBattle state in any earlier round keeps
                // anyGroupInBattle true.
                anyGroupInBattle = anyGroupInBattle || data03.GroupState == ChampionsLeague_GroupState.InBattle;
            }
        }
    }
}
