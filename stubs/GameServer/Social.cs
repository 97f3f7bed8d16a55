// Teams, friends and chat part of the game-server stand-in: each player's state kept in memory, answered from it and from the request.
// Teams (TeamLogic:*): a team's members with their titles, its log and its mail; the client reads "TeamId" into the
// player and "Team" into its team profile. Friends (FriendLogic:*): each player's friends, applies both ways and black
// list, answered as the "#…List" keys the friend profile reads. Chat (ChatLogic:*): world messages go to the realtime
// stand-in's chat room, team messages to the team's conversation there. Another player exists only as data: the
// stand-in holds one other account, with a team of its own and a friend apply to the first player who asks.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.Json.Nodes;
using RealtimeServerStandIn;

namespace GameServerStandIn
{
    public sealed partial class GameServer
    {
        // The client's RPCCode values for the errors it checks.
        private const int NotInTeamCode = -50101, AlreadyInTeamCode = -50102, TeamAlreadyUpgradeCode = -50103, NoEditTeamPermissionCode = -50105,
            TeamNameAlreadyExistCode = -50107, TeamFullCode = -50111, DoesNotMeetJoinConditionCode = -50112, AlreadyInPendingListCode = -50114,
            TeamGiftNotExistCode = -50120, JoinTeamNotExistCode = -50136;
        // Team titles as the member's "T" carries them (the client scales 1…3 by ten): member, vice commander, commander.
        private const int TitleMember = 1, TitleVice = 2, TitleCommander = 3;
        // Team types (TeamTypeEnum): anyone may join, the commander verifies, closed.
        private const int TeamAllow = 0, TeamVerify = 1, TeamClosed = 2;
        // A new team's member limit, the smallest size the upgrade page steps from.
        private const int NewTeamCount = 10;

        private sealed class Team
        {
            public int Id, Type, Require, Count = NewTeamCount, ConvId;
            public string Name, Avatar, Desc;
            public long CreateAt;
            public readonly Dictionary<int, int> Titles = new Dictionary<int, int>();
            public readonly Dictionary<int, long> Joined = new Dictionary<int, long>();
            public readonly Dictionary<int, JsonObject> Donations = new Dictionary<int, JsonObject>();
            public readonly Dictionary<int, long> Pending = new Dictionary<int, long>();
            public readonly List<JsonObject> Logs = new List<JsonObject>(), Mails = new List<JsonObject>();
        }

        private sealed class Friends
        {
            public readonly HashSet<int> Mine = new HashSet<int>(), Applied = new HashSet<int>(), AppliedToMe = new HashSet<int>(), Black = new HashSet<int>();
        }

        private readonly Dictionary<int, Team> _teams = new Dictionary<int, Team>();
        private readonly Dictionary<int, Friends> _friends = new Dictionary<int, Friends>();
        private readonly Dictionary<(int, int), int> _friendConvs = new Dictionary<(int, int), int>();
        private int _nextTeamId = 1001, _nextConvId = 1, _nextTeamLogId = 1, _nextTeamMailId = 1, _otherPlayerId;

        private JsonObject SocialRpc(string method, JsonArray args, HttpListenerRequest request)
        {
            if (!method.StartsWith("TeamLogic:", StringComparison.Ordinal) && !method.StartsWith("FriendLogic:", StringComparison.Ordinal)
                && !method.StartsWith("ChatLogic:", StringComparison.Ordinal) && method != "MailLogic:SendTeamMail" && method != "MailLogic:SyncTeamMail")
                return null;
            var player = CurrentPlayer(request);
            if (player == null) return Error(UserNotExistCode, "user not exist");
            HoldOtherPlayer(player);
            return method switch
            {
                "TeamLogic:CreateTeam" => CreateTeam(player, args),
                "TeamLogic:GetTeam" or "TeamLogic:SyncTeam" => TeamResult(player),
                "TeamLogic:GetTeamInfo" => new JsonObject { ["ServerTime"] = NowMs, ["#result"] = _teams.TryGetValue(IntArg(args, 0), out var shown) ? TeamDict(shown) : null },
                "TeamLogic:EditTeam" => EditTeam(player, args),
                "TeamLogic:ChangeTeamName" => ChangeTeamName(player, Arg(args, 0)),
                "TeamLogic:UpdateTeamScaleWithNum" => UpgradeTeam(player, IntArg(args, 0)),
                "TeamLogic:LeftTeam" => LeaveTeam(player),
                "TeamLogic:SearchTeam" => SearchTeams(player, args),
                "TeamLogic:GetCanJoinedTeams" => new JsonObject { ["ServerTime"] = NowMs, ["CanJoinTeams"] = TeamRows(_teams.Values.Where(t => CanJoin(t, player))) },
                "TeamLogic:RequestJoinTeam" => JoinTeam(player, IntArg(args, 0)),
                "TeamLogic:HandleRequestJoinTeam" => HandleJoinRequest(player, IntArg(args, 0) == 1, IntArg(args, 1)),
                "TeamLogic:SyncTeamLog" => SyncTeamLog(player, IntArg(args, 0)),
                "TeamLogic:DonationRequest" => RequestDonation(player, Arg(args, 0)),
                "TeamLogic:ReceiveTeamGift" => Error(TeamGiftNotExistCode, "team gift not exist"),
                "MailLogic:SendTeamMail" => SendTeamMail(player, Arg(args, 0), Arg(args, 1)),
                "MailLogic:SyncTeamMail" => WithTeamMails(new JsonObject { ["ServerTime"] = NowMs }, args.Count > 0 ? args[0] : null, request),
                "FriendLogic:RequestUpdateFriendSys" => FriendLists(player, new JsonObject { ["ServerTime"] = NowMs }),
                "FriendLogic:SearchFriends" => FriendLists(player, new JsonObject { ["ServerTime"] = NowMs, ["#searchFriends"] = FriendRows(OtherPlayers(player).Where(p => Alias(p).Contains(Arg(args, 0) ?? "\0", StringComparison.OrdinalIgnoreCase)), player) }),
                "FriendLogic:GetRecommendFriends" => FriendLists(player, new JsonObject { ["ServerTime"] = NowMs, ["#recommendFriends"] = FriendRows(OtherPlayers(player).Where(p => !FriendsOf(player).Mine.Contains(PlayerId(p))).Take(10), player) }),
                "FriendLogic:GetRecentMatchList" => new JsonObject { ["ServerTime"] = NowMs, ["#recentMatchList"] = new JsonArray() },
                "FriendLogic:ApplyForFriend" => ApplyForFriends(player, new[] { IntArg(args, 0) }),
                "FriendLogic:ApplyForFriendBatch" => ApplyForFriends(player, (JsonNode.Parse(Arg(args, 0) ?? "[]") as JsonArray ?? new JsonArray()).Select(n => (int)n)),
                "FriendLogic:HandleFriendApply" => HandleFriendApply(player, IntArg(args, 0), IntArg(args, 1) == 1),
                "FriendLogic:DissolveFriend" => DissolveFriend(player, IntArg(args, 0)),
                "FriendLogic:AddToBlackList" => BlackList(player, IntArg(args, 0), true),
                "FriendLogic:RemoveFromBlackList" => BlackList(player, IntArg(args, 0), false),
                "ChatLogic:SendWorldMsg" => SendWorldMsg(player, Arg(args, 0)),
                "ChatLogic:SendTeamMsg" => SendTeamMsg(player, Arg(args, 0), IntArg(args, 1)),
                "ChatLogic:SendBattleInviteMsg" => SendBattleInvite(player, args),
                _ => new JsonObject { ["ServerTime"] = NowMs },
            };
        }

        private static int PlayerId(JsonObject player) => (int)player["id"];
        private static string Alias(JsonObject player) => (string)player["UserAlias"];

        // ---------- the other account ----------

        // The other player the stand-in holds as data: an account of its own, commander of an open team, with a friend
        // apply standing to the first player who asks the stand-in about teams, friends or chat.
        private void HoldOtherPlayer(JsonObject asking)
        {
            if (_otherPlayerId != 0) return;
            _otherPlayerId = _nextPlayerId++;
            var other = GetOrCreatePlayer(_otherPlayerId, "Wingman");
            var team = NewTeam(other, "Sky Wolves", "12", TeamAllow, 0, "Open to every pilot.");
            other["TeamId"] = team.Id;
            FriendsOf(other).Applied.Add(PlayerId(asking));
            FriendsOf(asking).AppliedToMe.Add(_otherPlayerId);
            RealtimeServer.PushToPlayer(PlayerId(asking), new JsonObject { ["cmd"] = "UpdateFriendSys" });
        }

        private IEnumerable<JsonObject> OtherPlayers(JsonObject player) => _players.Values.Where(p => PlayerId(p) != PlayerId(player));

        // ---------- teams ----------

        private Team TeamOf(JsonObject player) => player["TeamId"] != null && _teams.TryGetValue((int)player["TeamId"], out var team) ? team : null;

        private Team NewTeam(JsonObject commander, string name, string avatar, int type, int require, string desc)
        {
            var team = new Team { Id = _nextTeamId++, Name = name, Avatar = avatar, Type = type, Require = require, Desc = desc ?? "", CreateAt = Now, ConvId = _nextConvId++ };
            _teams[team.Id] = team;
            AddMember(team, commander, TitleCommander);
            AddTeamLog(team, "CREATE", Alias(commander));
            return team;
        }

        private void AddMember(Team team, JsonObject player, int title)
        {
            team.Titles[PlayerId(player)] = title;
            team.Joined[PlayerId(player)] = Now;
            team.Pending.Remove(PlayerId(player));
            player["TeamId"] = team.Id;
        }

        private void AddTeamLog(Team team, string what, params string[] args)
        {
            var content = new JsonObject { [what] = new JsonArray(args.Select(a => (JsonNode)a).ToArray()) };
            team.Logs.Add(new JsonObject { ["id"] = _nextTeamLogId++, ["Content"] = content.ToJsonString(), ["CreateAt"] = Now });
        }

        private JsonObject TeamDict(Team team)
        {
            var members = new JsonArray();
            foreach (var (id, title) in team.Titles)
            {
                var p = _players[id];
                var member = new JsonObject
                {
                    ["id"] = id, ["UserAlias"] = p["UserAlias"]?.DeepClone(), ["Exp"] = p["Exp"]?.DeepClone(), ["T"] = title,
                    ["TeamEtc"] = new JsonObject { ["jt"] = team.Joined[id], ["rjt"] = team.Joined[id] }.ToJsonString(),
                };
                if (team.Donations.TryGetValue(id, out var request)) member["DR"] = request.ToJsonString();
                members.Add(member);
            }
            var pending = new JsonObject();
            foreach (var (id, time) in team.Pending)
                pending[id.ToString()] = new JsonObject { ["name"] = _players[id]["UserAlias"]?.DeepClone(), ["time"] = time, ["medal"] = 0, ["avatar"] = _players[id]["UserAvatar"]?.DeepClone() };
            return new JsonObject
            {
                ["id"] = team.Id, ["TeamName"] = team.Name, ["TeamAvatar"] = team.Avatar, ["TeamType"] = team.Type, ["TeamPoint"] = 0,
                ["TeamRequire"] = team.Require, ["TeamCount"] = team.Count, ["TeamMemberCount"] = team.Titles.Count, ["TeamDesc"] = team.Desc,
                ["Status"] = 1, ["ConvId"] = team.ConvId, ["Money"] = 0, ["CreateAt"] = team.CreateAt, ["TeamGift"] = new JsonArray(),
                ["PendingList"] = pending.ToJsonString(), ["BlackList"] = "{}", ["TeamMembers"] = members,
            };
        }

        // The player's team id and team, as the client imports them after each team request.
        private JsonObject TeamResult(JsonObject player)
        {
            var team = TeamOf(player);
            return new JsonObject { ["ServerTime"] = NowMs, ["TeamId"] = team?.Id ?? 0, ["Team"] = team == null ? new JsonObject { ["id"] = 0 } : TeamDict(team) };
        }

        // A search row: point, status, avatar, member limit, id, member count, name, medal requirement, type.
        private static JsonArray TeamRows(IEnumerable<Team> teams) =>
            new JsonArray(teams.Select(t => (JsonNode)new JsonArray(0, 1, t.Avatar, t.Count, t.Id, t.Titles.Count, t.Name, t.Require, t.Type)).ToArray());

        private bool CanJoin(Team team, JsonObject player) => TeamOf(player) == null && team.Type != TeamClosed && team.Titles.Count < team.Count && team.Require <= 0;

        private bool NameTaken(string name, Team except) => _teams.Values.Any(t => t != except && string.Equals(t.Name, name, StringComparison.OrdinalIgnoreCase));

        private bool CanEdit(Team team, JsonObject player) => team.Titles.TryGetValue(PlayerId(player), out var title) && title >= TitleVice;

        // CreateTeam(name, avatar, type, medal requirement, description).
        private JsonObject CreateTeam(JsonObject player, JsonArray args)
        {
            if (TeamOf(player) != null) return Error(AlreadyInTeamCode, "already in team");
            var name = Arg(args, 0)?.Trim();
            if (string.IsNullOrEmpty(name) || NameTaken(name, null)) return Error(TeamNameAlreadyExistCode, "team name already exist");
            NewTeam(player, name, Arg(args, 1) ?? "11", IntArg(args, 2), IntArg(args, 3), Arg(args, 4));
            return TeamResult(player);
        }

        // EditTeam(avatar, type, medal requirement, description): the commander or vice commander only.
        private JsonObject EditTeam(JsonObject player, JsonArray args)
        {
            var team = TeamOf(player);
            if (team == null) return Error(NotInTeamCode, "not in team");
            if (!CanEdit(team, player)) return Error(NoEditTeamPermissionCode, "no edit team permission");
            team.Avatar = Arg(args, 0) ?? team.Avatar;
            team.Type = IntArg(args, 1);
            team.Require = IntArg(args, 2);
            team.Desc = Arg(args, 3) ?? "";
            AddTeamLog(team, "EDIT", Alias(player));
            return TeamResult(player);
        }

        private JsonObject ChangeTeamName(JsonObject player, string name)
        {
            var team = TeamOf(player);
            if (team == null) return Error(NotInTeamCode, "not in team");
            if (!CanEdit(team, player)) return Error(NoEditTeamPermissionCode, "no edit team permission");
            name = name?.Trim();
            if (string.IsNullOrEmpty(name) || NameTaken(name, team)) return Error(TeamNameAlreadyExistCode, "team name already exist");
            team.Name = name;
            AddTeamLog(team, "EDIT", Alias(player));
            return TeamResult(player);
        }

        // UpdateTeamScaleWithNum(size): a larger member limit, which the commander or vice commander buys.
        private JsonObject UpgradeTeam(JsonObject player, int size)
        {
            var team = TeamOf(player);
            if (team == null) return Error(NotInTeamCode, "not in team");
            if (!CanEdit(team, player)) return Error(NoEditTeamPermissionCode, "no upgrade team permission");
            if (size <= team.Count) return Error(TeamAlreadyUpgradeCode, "team already upgrade");
            team.Count = size;
            AddTeamLog(team, "UPGRADE", Alias(player));
            return TeamResult(player);
        }

        // LeftTeam: the player leaves; the last member's leaving closes the team, a leaving commander hands over to the
        // longest-standing member.
        private JsonObject LeaveTeam(JsonObject player)
        {
            var team = TeamOf(player);
            if (team == null) return Error(NotInTeamCode, "not in team");
            var id = PlayerId(player);
            var wasCommander = team.Titles[id] == TitleCommander;
            team.Titles.Remove(id);
            team.Joined.Remove(id);
            team.Donations.Remove(id);
            player["TeamId"] = 0;
            if (team.Titles.Count == 0) _teams.Remove(team.Id);
            else
            {
                AddTeamLog(team, "LEFT", Alias(player));
                if (wasCommander)
                {
                    var next = team.Joined.OrderBy(kv => kv.Value).First().Key;
                    team.Titles[next] = TitleCommander;
                    AddTeamLog(team, "TRANSFER", Alias(player), Alias(_players[next]));
                }
            }
            return TeamResult(player);
        }

        // SearchTeam(type, text, min medal, min members, max members, join limit): teams whose name holds the text ("Name")
        // or whose tag it is ("Tag": the team's id written in the tag's letters), within the member range; with the join
        // limit set, only those the player may join.
        private JsonObject SearchTeams(JsonObject player, JsonArray args)
        {
            var text = Arg(args, 1) ?? "";
            int minMembers = IntArg(args, 3), maxMembers = IntArg(args, 4);
            var found = _teams.Values.Where(t => (Arg(args, 0) == "Tag" ? TagId(text) == t.Id : t.Name.Contains(text, StringComparison.OrdinalIgnoreCase))
                && t.Titles.Count >= minMembers && t.Titles.Count <= maxMembers && (IntArg(args, 5) == 0 || CanJoin(t, player)));
            return new JsonObject { ["ServerTime"] = NowMs, ["SearchTeams"] = TeamRows(found) };
        }

        // The id a tag stands for: each of its letters stands for a digit (the letters of each digit as the client's
        // TagUtils writes them).
        private static readonly string[] TagLetters = { "138ZCVU", "BXSQ", "ERT", "KYO", "420", "57", "69", "GDWP", "FNA", "ML" };
        private static int TagId(string tag)
        {
            var id = new string(tag.Select(c => Array.FindIndex(TagLetters, l => l.IndexOf(c) >= 0) is var d && d >= 0 ? (char)('0' + d) : c).ToArray());
            return int.TryParse(id, out var v) ? v : 0;
        }

        // RequestJoinTeam(teamId): an open team takes the player at once; a verifying team puts the request on its pending
        // list (its commander decides) and answers the team as "RequestTeam".
        private JsonObject JoinTeam(JsonObject player, int teamId)
        {
            if (TeamOf(player) != null) return Error(AlreadyInTeamCode, "already in team");
            if (!_teams.TryGetValue(teamId, out var team)) return Error(JoinTeamNotExistCode, "join team not exist");
            if (team.Titles.Count >= team.Count) return Error(TeamFullCode, "team full");
            if (team.Type == TeamClosed || team.Require > 0) return Error(DoesNotMeetJoinConditionCode, "does not meet join condition");
            if (team.Type == TeamVerify)
            {
                if (team.Pending.ContainsKey(PlayerId(player))) return Error(AlreadyInPendingListCode, "already in pending list");
                team.Pending[PlayerId(player)] = Now;
                return new JsonObject { ["ServerTime"] = NowMs, ["RequestTeam"] = TeamDict(team) };
            }
            AddMember(team, player, TitleMember);
            AddTeamLog(team, "JOIN", Alias(player));
            return TeamResult(player);
        }

        // HandleRequestJoinTeam(agree, playerId): the commander or vice commander takes in or turns down a pending player.
        private JsonObject HandleJoinRequest(JsonObject player, bool agree, int requester)
        {
            var team = TeamOf(player);
            if (team == null) return Error(NotInTeamCode, "not in team");
            if (!CanEdit(team, player)) return Error(NoEditTeamPermissionCode, "no handle join request permission");
            if (!team.Pending.Remove(requester) || !_players.TryGetValue(requester, out var other)) return Error(DoesNotMeetJoinConditionCode, "not in pending list");
            if (agree && TeamOf(other) == null && team.Titles.Count < team.Count)
            {
                AddMember(team, other, TitleMember);
                AddTeamLog(team, "AGREE", Alias(player), Alias(other));
            }
            return TeamResult(player);
        }

        // SyncTeamLog(lastId, teamId): the team's log entries after the client's last one.
        private JsonObject SyncTeamLog(JsonObject player, int lastId)
        {
            var team = TeamOf(player);
            var logs = team == null ? new JsonArray() : new JsonArray(team.Logs.Where(l => (int)l["id"] > lastId).Select(l => l.DeepClone()).ToArray());
            return new JsonObject { ["ServerTime"] = NowMs, ["TeamLogs"] = logs };
        }

        // DonationRequest(planeCode): the member asks the team for blueprints of a plane; the request stands in the member's
        // "DR" until the others have given what it asks: as many as the rank table's "bpReq" names for the plane's category
        // (planeEtcInfo's "cat") at the player's rank (the stand-in keeps no medals: the first rank, as the client takes a
        // new player's).
        private JsonObject RequestDonation(JsonObject player, string planeCode)
        {
            var team = TeamOf(player);
            if (team == null) return Error(NotInTeamCode, "not in team");
            var category = ConfigRow("planeEtcInfo", planeCode, "id")?["cat"];
            var limit = category == null ? 0 : (int?)(Config("rankEtcData") as JsonObject)?.OrderBy(r => int.Parse(r.Key)).FirstOrDefault().Value?["bpReq"]?[category] ?? 0;
            team.Donations[PlayerId(player)] = new JsonObject { ["rt"] = Now, ["pcode"] = planeCode, ["rn"] = 0, ["lt"] = limit, ["tmid"] = team.Id };
            return TeamResult(player);
        }

        // ---------- team mail ----------

        // SendTeamMail(title, content, senderTitle): the commander or vice commander's mail to each member; the realtime
        // stand-in tells the members' clients to sync their mail.
        private JsonObject SendTeamMail(JsonObject player, string title, string content)
        {
            var team = TeamOf(player);
            if (team == null) return Error(NotInTeamCode, "not in team");
            if (!CanEdit(team, player)) return Error(NoEditTeamPermissionCode, "no send team mail permission");
            team.Mails.Add(new JsonObject
            {
                ["id"] = _nextTeamMailId++, ["SenderName"] = Alias(player), ["SenderTitle"] = team.Titles[PlayerId(player)] * 10, ["Title"] = title ?? "",
                ["Content"] = content ?? "", ["CreateAt"] = Now, ["ReceiverId"] = team.Id, ["SenderId"] = PlayerId(player), ["ReadStatus"] = 0,
            });
            foreach (var member in team.Titles.Keys) RealtimeServer.PushToPlayer(member, new JsonObject { ["cmd"] = "SyncTeamMail" });
            return new JsonObject { ["ServerTime"] = NowMs };
        }

        // The team's mails after the client's last id, added to a mail sync's answer as "TeamMails" (MailLogic:SyncMail
        // passes its sixth argument, MailLogic:SyncTeamMail its first).
        private JsonObject WithTeamMails(JsonObject result, JsonNode lastId, HttpListenerRequest request)
        {
            var team = CurrentPlayer(request) is JsonObject player ? TeamOf(player) : null;
            if (team == null || result["code"] != null) return result;
            var after = long.TryParse(lastId?.ToString(), out var v) ? v : 0;
            result["TeamMails"] = new JsonArray(team.Mails.Where(m => (int)m["id"] > after).Select(m => m.DeepClone()).ToArray());
            return result;
        }

        // ---------- friends ----------

        private Friends FriendsOf(JsonObject player)
        {
            if (!_friends.TryGetValue(PlayerId(player), out var f)) _friends[PlayerId(player)] = f = new Friends();
            return f;
        }

        // A player as the friend lists show one: alias, avatar, level's experience, team, the conversation with the player.
        private JsonArray FriendRows(IEnumerable<JsonObject> players, JsonObject viewer) => new JsonArray(players.Select(p =>
        {
            var team = TeamOf(p);
            var row = new JsonObject
            {
                ["id"] = PlayerId(p), ["UserAlias"] = p["UserAlias"]?.DeepClone(), ["UserAvatar"] = p["UserAvatar"]?.DeepClone(), ["Exp"] = p["Exp"]?.DeepClone(),
                ["VSPoint"] = 0, ["TeamId"] = team?.Id ?? 0, ["TeamName"] = team?.Name ?? "", ["TeamAvatar"] = team?.Avatar ?? "", ["#tm"] = Now,
            };
            if (_friendConvs.TryGetValue(Pair(PlayerId(p), PlayerId(viewer)), out var conv)) row["#cid"] = conv;
            return (JsonNode)row;
        }).ToArray());

        private IEnumerable<JsonObject> Players(IEnumerable<int> ids) => ids.Where(_players.ContainsKey).Select(id => _players[id]);
        private static (int, int) Pair(int a, int b) => a < b ? (a, b) : (b, a);

        // The friend profile's lists: friends, the applies the player made and those made to the player, the black list.
        private JsonObject FriendLists(JsonObject player, JsonObject result)
        {
            var f = FriendsOf(player);
            result["#friendList"] = FriendRows(Players(f.Mine), player);
            result["#myApplyList"] = FriendRows(Players(f.Applied), player);
            result["#othersApplyList"] = FriendRows(Players(f.AppliedToMe), player);
            result["#blackList"] = FriendRows(Players(f.Black), player);
            return result;
        }

        // ApplyForFriend(id) and ApplyForFriendBatch("[ids]"): an apply stands on both sides until the other player answers
        // it (another player's answer is theirs to give: the stand-in gives none); the other's client is told to update.
        private JsonObject ApplyForFriends(JsonObject player, IEnumerable<int> ids)
        {
            var mine = FriendsOf(player);
            foreach (var id in ids)
            {
                if (id == PlayerId(player) || !_players.TryGetValue(id, out var other) || mine.Mine.Contains(id)) continue;
                mine.Applied.Add(id);
                FriendsOf(other).AppliedToMe.Add(PlayerId(player));
                RealtimeServer.PushToPlayer(id, new JsonObject { ["cmd"] = "UpdateFriendSys" });
            }
            return FriendLists(player, new JsonObject { ["ServerTime"] = NowMs });
        }

        // HandleFriendApply(id, op): op 1 takes the applying player as a friend (with a conversation of their own), any
        // other op turns the apply down.
        private JsonObject HandleFriendApply(JsonObject player, int id, bool accept)
        {
            var mine = FriendsOf(player);
            if (!mine.AppliedToMe.Remove(id) || !_players.TryGetValue(id, out var other)) return FriendLists(player, new JsonObject { ["ServerTime"] = NowMs });
            var theirs = FriendsOf(other);
            theirs.Applied.Remove(PlayerId(player));
            if (accept)
            {
                mine.Mine.Add(id);
                theirs.Mine.Add(PlayerId(player));
                mine.Applied.Remove(id);
                theirs.AppliedToMe.Remove(PlayerId(player));
                if (!_friendConvs.ContainsKey(Pair(id, PlayerId(player)))) _friendConvs[Pair(id, PlayerId(player))] = _nextConvId++;
            }
            RealtimeServer.PushToPlayer(id, new JsonObject { ["cmd"] = "UpdateFriendSys" });
            return FriendLists(player, new JsonObject { ["ServerTime"] = NowMs });
        }

        private JsonObject DissolveFriend(JsonObject player, int id)
        {
            FriendsOf(player).Mine.Remove(id);
            if (_players.TryGetValue(id, out var other)) FriendsOf(other).Mine.Remove(PlayerId(player));
            RealtimeServer.PushToPlayer(id, new JsonObject { ["cmd"] = "UpdateFriendSys" });
            return FriendLists(player, new JsonObject { ["ServerTime"] = NowMs });
        }

        private JsonObject BlackList(JsonObject player, int id, bool add)
        {
            if (add && _players.ContainsKey(id)) FriendsOf(player).Black.Add(id);
            else FriendsOf(player).Black.Remove(id);
            return FriendLists(player, new JsonObject { ["ServerTime"] = NowMs });
        }

        // ---------- chat ----------

        // SendWorldMsg(message JSON): the message goes to the world chat room; the day's free messages are counted in the
        // player's "ChatEtc" (FreeCount, Time), which the client compares with its free count.
        private JsonObject SendWorldMsg(JsonObject player, string data)
        {
            if (string.IsNullOrEmpty(data)) return Error(CannotParseJsonCode, "no message");
            var etc = player["ChatEtc"] as JsonObject ?? new JsonObject { ["FreeCount"] = 0, ["Time"] = Now };
            if (DateTimeOffset.FromUnixTimeSeconds((long)etc["Time"]).UtcDateTime.Date != DateTime.UtcNow.Date) etc["FreeCount"] = 0;
            etc["FreeCount"] = (int)etc["FreeCount"] + 1;
            etc["Time"] = Now;
            player["ChatEtc"] = etc;
            RealtimeServer.PostToChatRoom(PlayerId(player), data);
            return new JsonObject { ["ServerTime"] = NowMs, ["ChatEtc"] = etc.DeepClone() };
        }

        // SendTeamMsg(message JSON, convId): the message goes to the team's conversation, whose members' clients are told
        // to sync it.
        private JsonObject SendTeamMsg(JsonObject player, string data, int convId)
        {
            var team = TeamOf(player);
            if (team == null) return Error(NotInTeamCode, "not in team");
            if (string.IsNullOrEmpty(data) || convId != team.ConvId) return Error(CannotParseJsonCode, "no message for the team's conversation");
            RealtimeServer.PostToConversation(convId, PlayerId(player), data, team.Titles.Keys);
            return new JsonObject { ["ServerTime"] = NowMs };
        }

        // SendBattleInviteMsg(lobby, groupId, gameMode, actMode, friendly, camp, alias, avatar, playerId, playerType, campCount,
        // spectatorCount): the invite goes to the invited player's client as a realtime message.
        private JsonObject SendBattleInvite(JsonObject player, JsonArray args)
        {
            var msg = new JsonObject
            {
                ["type"] = "BattleInvite", ["lobby"] = Arg(args, 0), ["groupId"] = Arg(args, 1), ["gameMode"] = IntArg(args, 2), ["actMode"] = IntArg(args, 3),
                ["friendlyBattle"] = IntArg(args, 4) == 1, ["camp"] = IntArg(args, 5), ["alias"] = Arg(args, 6), ["avatar"] = Arg(args, 7), ["from"] = PlayerId(player),
            };
            RealtimeServer.PushToPlayer(IntArg(args, 8), new JsonObject { ["cmd"] = "RealtimeMsg", ["msg"] = msg });
            return new JsonObject { ["ServerTime"] = NowMs };
        }
    }
}
