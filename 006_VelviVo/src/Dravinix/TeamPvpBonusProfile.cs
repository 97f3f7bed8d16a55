/*
 * Tracks the team PvP kill-bonus state and the territory season reward for the current player.
 * Personal progress comes through Load; team-wide state is pushed in by TeamProfile.LoadTeam
 * through LoadPvpBonusFieldInTeamTable and LoadTerritorySeasonReward, each of which resets its
 * fields before parsing. IsPlayerCanReceive chains the bonus, already-received, participation and
 * kill checks, and RecieveBonus relies on it before sending the claim request. Daily kill counting
 * is keyed by the server month and day.
 */
using Cysharp.Threading.Tasks;

namespace Dravinix
{
    /// 战队PVP奖励时间相关数据
    public class TeamPvpBonusProfile : JsonProfile, IProfile
    {
        /// <summary>
        /// Values for the team bonus tag read from "tag2"; the closing value is the one that makes
        /// a boxed bonus claimable.
        /// </summary>
        public const int TEAM_PVP_BONUS_TAG_INIT = 0;
        public const int TEAM_PVP_BONUS_TAG_OPENING = 1;
        public const int TEAM_PVP_BONUS_TAG_CLOSING = 2;

        string monthDayFlag = string.Empty;
        int killsThisDay = 0;

        // 开始赛季当天的时间戳，
        double joinTeamTime = 0;

        double realJoinTeamTime = 0;

        // 当前赛季领取过几个箱子
        int currentBonusId;

        public string TeamDateFlag { get; private set; }

        //-------------------战队-------------------
        string teamDateFlag = string.Empty;

        /// <summary>
        /// 战队是否有兑换券，需要服务端验证
        /// </summary>
        int teamStatusTag = TEAM_PVP_BONUS_TAG_INIT;

        //战队可领取奖励
        int teamBonusId = 0;

        //战队击杀数量
        System.Collections.Generic.Dictionary<int, int> teamMemberKills
            = new System.Collections.Generic.Dictionary<int, int>();

        public int BoxId { get; private set; }
        public int BoxLevel { get; private set; }

        /// <summary>
        /// Resets all team bonus fields first, so a payload that is not an object leaves them at
        /// their defaults. "bonus2" has the form "boxId:level", e.g. "5:2" gives BoxId 5 and
        /// BoxLevel 2; with fewer than two parts both stay 0. A malformed "bonus2" is logged by the
        /// inner catch and parsing still continues with "players".
        /// </summary>
        public void LoadPvpBonusFieldInTeamTable(string json)
        {
            BoxId = 0;
            BoxLevel = 0;
            teamMemberKills.Clear();
            teamDateFlag = string.Empty;
            TeamDateFlag = teamDateFlag;
            teamStatusTag = TEAM_PVP_BONUS_TAG_INIT;
            teamBonusId = 0;

            try
            {
                var data = MiniJSON.Json.Deserialize(json) as System.Collections.Generic.Dictionary<string, object>;
                if (data == null)
                {
                    return;
                }

                teamDateFlag = data.TryGetString("dateFlag");
                TeamDateFlag = teamDateFlag;
                teamStatusTag = data.TryGetInt("tag2");
                teamBonusId = data.TryGetInt("bId2");

                try
                {
                    var ss = data.TryGetString("bonus2");
                    if (!string.IsNullOrEmpty(ss))
                    {
                        string[] sArray = ss.Split(':');
                        if (sArray.Length > 1)
                        {
                            BoxId = int.Parse(sArray[0]);
                            BoxLevel = int.Parse(sArray[1]);
                        }
                    }
                }
                catch (System.Exception e)
                {
                    UnityEngine.Debug.LogWarning(data["bonus2"].ToString());
                    UnityEngine.Debug.LogWarning(" 奖励数据格式不对" + e);
                }

                var players = data.TryGetDictionary("players");
                if (players != null)
                {
                    foreach (System.Collections.Generic.KeyValuePair<string, object> playerKills in players)
                    {
                        // Maps member id to kill count; a repeated id overwrites the earlier value
                        // instead of throwing.
                        teamMemberKills[int.Parse(playerKills.Key)] = int.Parse(playerKills.Value.ToString());
                    }
                }
            }
            catch (System.Exception e)
            {
                UnityEngine.Debug.LogError(json);
                UnityEngine.Debug.LogError(e.StackTrace);
            }
        }

        public int TerritoryBoardId { get; set; }
        public int TerritorySeasonRank { get; set; }
        private int territorySeasonId;
        private double territorySeasonRwdTimestamp;

        /// <summary>
        /// The reset happens inside the try block before deserializing, so a null or non-object
        /// payload clears the territory reward state.
        /// </summary>
        public void LoadTerritorySeasonReward(string json)
        {
            try
            {
                TerritorySeasonRank = 0;
                territorySeasonId = 0;
                territorySeasonRwdTimestamp = 0;
                TerritoryBoardId = 0;
                var data = MiniJSON.Json.Deserialize(json) as System.Collections.Generic.Dictionary<string, object>;
                if (data == null)
                {
                    return;
                }

                territorySeasonId = data.TryGetInt("id");
                territorySeasonRwdTimestamp = data.TryGetDouble("tm");
                TerritorySeasonRank = data.TryGetInt("rk");
                TerritoryBoardId = data.TryGetInt("board");
            }
            catch (System.Exception e)
            {
                UnityEngine.Debug.LogError(json);
                UnityEngine.Debug.LogError(e.StackTrace);
            }
        }

        //------------------------------------

        protected override void Load(string json)
        {
            try
            {
                var data = MiniJSON.Json.Deserialize(json) as System.Collections.Generic.Dictionary<string, object>;
                if (data == null)
                {
                    return;
                }

                //个人
                currentBonusId = data.TryGetInt("bId");
                joinTeamTime = data.TryGetDouble("jt");
                realJoinTeamTime = data.TryGetDouble("rjt");
                monthDayFlag = data.TryGetString("md");
                killsThisDay = data.TryGetInt("ks");
                rewardTerritorySeason = data.TryGetInt("rts");
            }
            catch (System.Exception e)
            {
                UnityEngine.Debug.LogError(json);
                UnityEngine.Debug.LogError(e.StackTrace);
            }
        }

        private int rewardTerritorySeason;

        /// 返回加入战队的时间
        public double GetJoinTeamTime()
        {
            return joinTeamTime;
        }

        public bool IsPlayerCanParticipate()
        {
            if (!Singleton<UserProfile>.Inst.InTeam)
            {
                return false;
            }

            return IsMemberCanParticipateById(Singleton<UserProfile>.Inst.id);
        }

        public bool IsMemberCanParticipateById(int memberId)
        {
            TeamMember teamMember = ProfileMgr.TeamProfile.GetTeamMember(memberId);
            return IsMemberCanParticipate(teamMember);
        }

        /// <summary>
        /// A member who joined after this week's Monday (server timezone) does not count until the
        /// following week.
        /// </summary>
        public bool IsMemberCanParticipate(TeamMember teamMember)
        {
            // 当前玩家不在战队中直接返回false
            if (teamMember == null)
            {
                return false;
            }

            // 如果加入战队在本周一之后，那么也返回false
            var mondayTimeStamp =
                TimeUtil.GetMondayTimestamp(MonoSingleton<TimeManager>.Inst.ServerTimestamp,
                    TimeManager.ServerTimezoneOffsetSeconds);
            if (teamMember.JoinTeamTime > mondayTimeStamp)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// True either when the team tag is closing with a box assigned, or when the configuration
        /// reports the bonus period as closing.
        /// </summary>
        public bool HasTeamPvpBonus()
        {
            if (teamStatusTag == TEAM_PVP_BONUS_TAG_CLOSING && BoxId > 0)
            {
                return true;
            }

            if (CfgDataCollection.GetTeamPvpBonusCfgData().IsClosing())
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Claimed means the player's bonus id has reached the team's and the tag is closing; e.g.
        /// 3 against 3 counts as received, 2 against 3 does not.
        /// </summary>
        public bool IsReceived()
        {
            if (currentBonusId >= teamBonusId && teamStatusTag == TEAM_PVP_BONUS_TAG_CLOSING)
            {
                return true;
            }

            return false;
        }

        public bool IsPlayerCanReceive()
        {
            if (!HasTeamPvpBonus())
            {
                return false;
            }

            if (IsReceived())
            {
                return false;
            }

            if (!IsPlayerCanParticipate())
            {
                return false;
            }

            if (GetTeamMemberKills(Singleton<UserProfile>.Inst.id) <= 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// The local bonus id is advanced before the request is sent, so IsReceived turns true and
        /// repeated taps are rejected. The request itself is not awaited.
        /// </summary>
        public void RecieveBonus()
        {
            // 先调用FrontEnd的方法进行初步验证，
            if (!IsPlayerCanReceive())
            {
                return;
            }

            // 获取之后先更新本地数据，避免反复点击按钮。
            currentBonusId = teamBonusId;

            // 3.服务端请求
            Client.BlockedRequest("MapLogic:ReceiveTeamPvpBonus");
        }

        /// <summary>
        /// Sums kills only for members who pass the participation check, so members who joined this
        /// week add nothing.
        /// </summary>
        public int GetValidTotalKills()
        {
            int totalKills = 0;

            if (!Singleton<UserProfile>.Inst.InTeam)
            {
                return totalKills;
            }

            foreach (System.Collections.Generic.KeyValuePair<int, int> i in teamMemberKills)
            {
                if (!IsMemberCanParticipateById(i.Key))
                {
                    continue;
                }

                int kills = i.Value;

                totalKills += kills;
            }

            return totalKills;
        }

        public int GetTeamMemberKills(int memberId)
        {
            int kills = 0;

            if (teamMemberKills == null)
            {
                return kills;
            }

            teamMemberKills.TryGetValue(memberId, out kills);
            return kills;
        }

        /// <summary>
        /// The counter is reset lazily when the "MMdd" of the trusted clock differs from the stored
        /// flag. Because only month and day are compared, the same day in a different year counts
        /// as unchanged.
        /// </summary>
        public int GetKillsThisDay()
        {
            // 日期变更时清零
            System.DateTime serverTime = MonoSingleton<TimeManager>.Inst.ClientTrustyNowTime;
            string monthDayFlagNow = serverTime.ToString("MMdd");
            if (monthDayFlagNow != monthDayFlag)
            {
                monthDayFlag = monthDayFlagNow;
                killsThisDay = 0;
            }

            return killsThisDay;
        }

        /// <summary>
        /// Adds the kills and clamps the total at the configured daily limit: 8 + 5 with a limit of
        /// 10 stores 10. It does not check for a day change itself.
        /// </summary>
        public void AddKillsThisDay(int kills)
        {
            killsThisDay += kills;
            int limit = CfgDataCollection.GetTeamPvpBonusCfgData().KillsLimitPerDay;
            if (killsThisDay > limit)
            {
                killsThisDay = limit;
            }
        }

        /// <summary>
        /// Returns the rank when a season reward exists, the player joined before the reward
        /// timestamp, and that season is newer than the last one rewarded. Returns -1 when it was
        /// already rewarded, and 0 when there is nothing to claim. For example, season 4 with rank
        /// 7 and rewarded season 3 gives 7; with rewarded season 4 it gives -1.
        /// </summary>
        public int GetTerritorySeasonRewardRank()
        {
            if (territorySeasonId > 0 && TerritorySeasonRank > 0 && realJoinTeamTime < territorySeasonRwdTimestamp)
            {
                if (rewardTerritorySeason < territorySeasonId)
                {
                    return TerritorySeasonRank;
                }
                else
                {
                    return -1;
                }
            }
            else
            {
                return 0;
            }
        }

        public UniTask<JsonRPCResult> ReceiveTerritorySeasonRwd()
        {
            return Client.BlockedRequest("TerritoryLogic:ReceiveTSRwd");
        }
    } // end class TeamPvpBonusProfile
} // end namespace Dravinix
