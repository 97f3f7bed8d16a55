/*
 * Tracks the invite relationship: who invited this player, which players they invited, and which
 * invite and league task rewards were claimed. LoadProfile turns the Invite section into the
 * inviter id and two claimed-reward bit masks. It turns the InviteData section into a player list
 * sorted by medal. GetTaskState combines a task's progress from GetTaskAmount with the mask bit
 * for its index, and GetRewardCount tallies claimable tasks over one or both lists. Bind and
 * RefreshPlayers only return the server request.
 */
using Cysharp.Threading.Tasks;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dravinix
{
    public class InvitePlayer
    {
        public int Id { get; set; }
        public int TeamId { get; set; }
        public string UserAlias { get; set; }
        public int Vip { get; set; }
        public int Level { get; set; }
        public int Medal { get; set; }
        public int PlaneCnt { get; set; }
        public int SMTicket { get; set; }
    }

    public class InviteProfile : IProfile
    {
        public void LoadProfile(IDictionary<string, object> dict)
        {
            var n = DataUtil.TryGetDictionary(dict, "Invite");
            if (n != null)
            {
                InviterId = DataUtil.TryGetInt(n, "Inviter", 0);
                // A zero inviter id, the default when the value is missing, means no binding.
                IsBound = InviterId != 0;
                var json = DataUtil.TryGetString(n, "Receive");
                // Receive holds JSON text; if it does not parse to an object, both masks fall back
                // to 0 and every task reads as unclaimed.
                var m = MiniJSON.Json.Deserialize(json) as Dictionary<string, object>;
                if (m != null)
                {
                    InviteRcv = DataUtil.TryGetInt(m, "iRcv", 0);
                    LeagueRcv = DataUtil.TryGetInt(m, "lRcv", 0);
                }
                else
                {
                    InviteRcv = LeagueRcv = 0;
                }
            }
            n = DataUtil.TryGetDictionary(dict, "InviteData");
            if (n != null)
            {
                InviterAvatar = DataUtil.TryGetString(n, "InviterAvatar", "");
                var playerList = DataUtil.TryGetList(n, "Players");
                // The list is cleared even when Players is missing, which leaves it empty rather
                // than stale.
                InvitePlayers.Clear();
                if (playerList != null)
                {
                    foreach (Dictionary<string, object> item in playerList)
                    {
                        // Level is derived from the raw Exp through the experience config at load
                        // time, so level tasks compare levels, not experience.
                        InvitePlayers.Add(new InvitePlayer
                        {
                            Id = DataUtil.TryGetInt(item, "id"),
                            UserAlias = DataUtil.TryGetString(item, "UserAlias"),
                            Level = CfgDataCollection.GetExpCfgData().GetLevel(DataUtil.TryGetInt(item, "Exp")),
                            Medal = DataUtil.TryGetInt(item, "Medal"),
                            Vip = DataUtil.TryGetInt(item, "Vip"),
                            PlaneCnt = DataUtil.TryGetInt(item, "PlaneCnt"),
                            SMTicket = DataUtil.TryGetInt(item, "SMT")
                        });
                    }
                }
                // Highest medal first; InviteCnt then equals the number of players loaded.
                InvitePlayers.Sort((a, b) => b.Medal.CompareTo(a.Medal));
                InviteCnt = InvitePlayers.Count;
            }
        }
        public readonly List<InvitePlayer> InvitePlayers = new List<InvitePlayer>();
        public string InviterAvatar { get; private set; }
        private List<int> InvitePlayerIdArr { get; set; }
        public int InviteCnt { get; private set; }
        public int InviterId { get; private set; }
        public int InviteRcv { get;private set; }
        public int LeagueRcv { get; private set; }

        public bool IsBound { get; set; }
        public string GetInviteCode()
        {
            // The player's own id is scrambled by CalcConfusePlayerId before it is passed to
            // TagUtils.Encode with 9.
            return TagUtils.Encode(CalcConfusePlayerId(Singleton<UserProfile>.Inst.id), 9);
        }

        public int GetTaskAmount(InviteTask task)
        {
            // InviteFriend counts all invited players. The other types count the players whose
            // level, plane count or medal-derived rank reaches task.Data. Any other type gives 0.
            switch (task.Type)
            {
                case InviteTaskType.InviteFriend:
                    return InviteCnt;
                case InviteTaskType.Level:
                    return InvitePlayers.Count(player => player.Level >= task.Data);
                case InviteTaskType.PlaneCnt:
                    return InvitePlayers.Count(player => player.PlaneCnt >= task.Data);
                case InviteTaskType.Rank:
                    return InvitePlayers.Count(player => CfgDataCollection.GetRankEtcCfgData().GetRank(player.Medal) >= task.Data);
            }
            return 0;
        }

        public int GetRewardCount(bool? isInvite = null)
        {
            // With no argument, the result is the league count plus the invite count.
            if (!isInvite.HasValue)
                return GetRewardCount(false) + GetRewardCount(true);

            var n = isInvite.Value ? CfgDataCollection.GetInviteCfgData().InviteTaskList : CfgDataCollection.GetInviteCfgData().LeagueTaskList;
            var cnt = 0;
            for (var i = 0; i < n.Count; i++)
            {
                int rcv;
                var state = GetTaskState(isInvite.Value, i, out rcv);
                if (state == RewardTaskState.CanReceive)
                    cnt++;
            }

            return cnt;
        }

        public RewardTaskState GetTaskState(bool isInvite, int index, out int amt)
        {
            var task = isInvite ? CfgDataCollection.GetInviteCfgData().InviteTaskList[index] : CfgDataCollection.GetInviteCfgData().LeagueTaskList[index];
            amt = GetTaskAmount(task);
            // Each task's claim flag is the bit at its index in the mask. With InviteRcv 5 (binary
            // 101), tasks 0 and 2 read Received, while task 1 is judged by its amount against
            // TargetAmount.
            var rcv=(isInvite ? InviteRcv : LeagueRcv) & (1 << index);
            if (rcv > 0)
                return RewardTaskState.Received;
            return amt < task.TargetAmount ? RewardTaskState.Unfinish : RewardTaskState.CanReceive;
        }

        public UniTask<JsonRPCResult> Bind(string inviterCode)
        {
            return Client.BlockedRequest("InviteLogic:Bind", inviterCode);
        }

        public UniTask<JsonRPCResult> RefreshPlayers()
        {
            return Client.BlockedRequest("InviteLogic:RefreshPlayers");
        }

        public static int CalcConfusePlayerId(int playerId)
        {
            // Integer division drops the last digit first, so 123 gives 12 * 20 + 10 - 123 = 127.
            return playerId / 10 * 20 + 10 - playerId;
        }
    }
}
