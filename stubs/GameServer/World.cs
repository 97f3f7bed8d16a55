// Leaderboards, profile, pilot academy and world war part of the game-server stand-in: each player's state kept in memory, answered from it and from the request.
// Where the real server decides an outcome (a reward, a price), the rule is the one the client's own config tables
// (data/config, read here as the client reads them) name.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.Json.Nodes;

namespace GameServerStandIn
{
    public sealed partial class GameServer
    {
        private const int TaskNotSatisfiedCode = -60103, NeedMoreMoneyCode = -90103, AchievementReceivedCode = -70102;

        // The area's methods; null for another area's.
        private JsonObject WorldRpc(string method, JsonArray args, HttpListenerRequest request) => method switch
        {
            "LeaderboardLogic:GetTopPlayersLeaderboard" => TopPlayers(),
            "LeaderboardLogic:GetTopTeamsLeaderboard" => TopTeams(args, request),
            "ProfileLogic:ChangeAlias" => ChangeAlias(args, request),
            "ProfileLogic:ChangeAvatar" => ChangeAvatar(args, request),
            "PilotAcademyLogic:ReceiveCheckpoint" => ReceiveAcademyTask(args, request, "checkpoint", "Checkpoint"),
            "PilotAcademyLogic:ReceiveTask" => ReceiveAcademyTask(args, request, "task", "Task"),
            "PilotAcademyLogic:ReceiveBenefits" => ReceiveAcademyTask(args, request, "benefits", "Benefits"),
            "PilotAcademyLogic:ReceiveSumTask" => ReceiveAcademySum(args, request),
            "PilotAcademyLogic:ReceiveConsumption" => ReceiveAcademyConsumption(args, request),
            "PilotAcademyLogic:FreezePilotAcademy" => SetAcademyFlag(request, "Frozen", 1),
            "PilotAcademyLogic:DisablePilotAcademy" => SetAcademyFlag(request, "Valid", 0),
            "TerritoryLogic:BidTerritory" => BidTerritory(args, request),
            "TerritoryLogic:SyncWarLog" => SyncWarLog(args),
            // Teams are the social area's (SocialRpc answers these first); until it does, the world war's team is kept here.
            _ => null,
        };

        private static int NumArg(JsonArray args, int index) => args.Count > index ? IntOf(args[index]) : 0;

        // A JSON string field of the player's (the client parses these itself), as an object or list.
        private static JsonNode JsonField(JsonObject owner, string key)
        {
            try { return JsonNode.Parse(owner[key]?.ToString() ?? ""); }
            catch (System.Text.Json.JsonException) { return null; }
        }
        private static JsonObject ObjectField(JsonObject owner, string key) => JsonField(owner, key) as JsonObject ?? new JsonObject();
        private static JsonArray ListField(JsonObject owner, string key) => JsonField(owner, key) as JsonArray ?? new JsonArray();

        // The player's medals this season (MedalRecord's "cur"), as the leaderboard ranks them.
        private static int MedalOf(JsonObject player) => IntOf(ObjectField(player, "MedalRecord")["cur"]?["T"]);

        // LeaderboardLogic:GetTopPlayersLeaderboard: the server's players by medals, then experience, as rows
        // [Exp, HasAirbase, Medal, PlayerId, HasSMPrivilege, TeamId, UserAlias, VipTime]; no season has ended here, so no last season.
        private JsonObject TopPlayers()
        {
            var rows = new JsonArray();
            foreach (var p in _players.Values.OrderByDescending(MedalOf).ThenByDescending(p => IntOf(p["Exp"])).Take(200))
                rows.Add(new JsonArray(IntOf(p["Exp"]), 0, MedalOf(p), IntOf(p["id"]), 0, IntOf(p["TeamId"]), p["UserAlias"]?.ToString(), 0));
            return new JsonObject { ["ServerTime"] = NowMs, ["TopPlayers"] = rows, ["LastTopPlayers"] = new JsonArray() };
        }

        // LeaderboardLogic:GetTopTeamsLeaderboard(board): the teams the server's players are in (as TeamLogic:GetTeamInfo
        // answers them), by team points, as rows [point, status, avatar, count, id, members, name, require, type]; board 1
        // (newcomers) lists the teams made in the last 180 days (as the client's TeamProfile.IsNewTeam tells them), board 0 the others.
        private JsonObject TopTeams(JsonArray args, HttpListenerRequest request)
        {
            var board = NumArg(args, 0);
            var teams = _players.Values.Select(p => IntOf(p["TeamId"])).Where(id => id != 0).Distinct()
                .Select(id => Call("TeamLogic:GetTeamInfo", new JsonArray(id), request)["#result"] as JsonObject).Where(t => t != null);
            var rows = new JsonArray();
            foreach (var t in teams.Where(t => (Now - IntOf(t["CreateAt"]) < 180 * 86400) == (board == 1)).OrderByDescending(t => IntOf(t["TeamPoint"])))
                rows.Add(new JsonArray(IntOf(t["TeamPoint"]), IntOf(t["Status"]), t["TeamAvatar"]?.ToString() ?? "1", IntOf(t["TeamCount"]), IntOf(t["id"]),
                    IntOf(t["TeamMemberCount"], 1), t["TeamName"]?.ToString(), IntOf(t["TeamRequire"]), IntOf(t["TeamType"])));
            return new JsonObject { ["ServerTime"] = NowMs, ["TopTeams"] = rows, ["LastTopTeams"] = new JsonArray() };
        }

        // ProfileLogic:ChangeAlias(alias): the first change is free, each later one costs the misc table's ChangeNameDiamond;
        // the count of changes goes back in UserAliasData.
        private JsonObject ChangeAlias(JsonArray args, HttpListenerRequest request)
        {
            var player = CurrentPlayer(request);
            var alias = args.Count > 0 ? args[0]?.ToString()?.Trim() : null;
            if (player == null) return Error(UserNotExistCode, "user not exist");
            if (string.IsNullOrEmpty(alias)) return Error(TaskNotSatisfiedCode, "empty alias");
            var data = ObjectField(player, "UserAliasData");
            var changed = IntOf(data["changed"]);
            var price = changed < 1 ? 0 : IntOf(Config("miscCfg")?["ChangeNameDiamond"]);
            if (IntOf(player["Diamond"]) < price) return Error(NeedMoreMoneyCode, "not enough diamond");
            player["Diamond"] = IntOf(player["Diamond"]) - price;
            player["UserAlias"] = alias;
            data["changed"] = changed + 1;
            player["UserAliasData"] = data.ToJsonString();
            return PlayerResult(player);
        }

        // ProfileLogic:ChangeAvatar(id): the avatar the player chose among its own.
        private JsonObject ChangeAvatar(JsonArray args, HttpListenerRequest request)
        {
            var player = CurrentPlayer(request);
            var avatar = args.Count > 0 ? args[0]?.ToString() : null;
            if (player == null) return Error(UserNotExistCode, "user not exist");
            if (string.IsNullOrEmpty(avatar) || Config("avatarData")?[avatar] == null) return Error(TaskNotSatisfiedCode, "no such avatar");
            player["UserAvatar"] = avatar;
            return PlayerResult(player);
        }

        // The pilot academy a new player is enrolled in: registered now, nothing received ("PilotAcademy" as the client reads it).
        private static JsonObject NewPilotAcademy() => new JsonObject
        {
            ["Valid"] = 1, ["Time"] = Now, ["Frozen"] = 0, ["Medal"] = 0, ["Cache"] = "{}",
            ["Benefits"] = "[]", ["Checkpoint"] = "[]", ["Task"] = "[]", ["Consumption"] = "{}", ["SumTask"] = "[]",
        };

        private static JsonObject Academy(JsonObject player) => player["PilotAcademy"] as JsonObject ?? (JsonObject)(player["PilotAcademy"] = NewPilotAcademy());

        private static JsonObject AcademyResult(JsonObject player)
        {
            var result = PlayerResult(player);
            result["PilotAcademy"] = Academy(player).DeepClone();
            return result;
        }

        // PilotAcademyLogic:ReceiveCheckpoint/ReceiveTask/ReceiveBenefits(combineId): the day's task of the academy table
        // (major id × 1000 + day, as the client combines them); its reward is added, the id is kept as received and the
        // academy's medal count (the sum boxes' progress) goes up by one. Progress the server counts itself (the player's
        // level, task type 102) is checked; a task received before is refused.
        private JsonObject ReceiveAcademyTask(JsonArray args, HttpListenerRequest request, string section, string list)
        {
            var player = CurrentPlayer(request);
            if (player == null) return Error(UserNotExistCode, "user not exist");
            var id = NumArg(args, 0);
            var row = Config("pilotAcademyData")?[section]?[(section == "benefits" ? 1 : id / 1000).ToString()] as JsonObject;
            var day = section == "benefits" ? id % 10 : id % 1000;
            var targets = (row?["targetAmount"]?.ToString() ?? "").Split('/');
            if (row == null || day < 1 || day > targets.Length) return Error(TaskNotSatisfiedCode, "no such task");
            var academy = Academy(player);
            var received = ListField(academy, list);
            if (received.Any(n => IntOf(n) == id)) return Error(AchievementReceivedCode, "already received");
            if (IntOf(row["tt"]) == 102 && IntOf(player["Level"]) < int.Parse(targets[day - 1])) return Error(TaskNotSatisfiedCode, "task not done");
            var ids = row["reward"].ToString().Split(',')[day - 1].Split('/');
            var counts = row["rewardNum"].ToString().Split(',')[day - 1].Split('/');
            AddRewards(player, string.Join(",", counts.Select((c, i) => ids[i] + ":" + c)));
            received.Add(id);
            academy[list] = received.ToJsonString();
            academy["Medal"] = IntOf(academy["Medal"]) + 1;
            return AcademyResult(player);
        }

        // PilotAcademyLogic:ReceiveSumTask(id): a sum box of the academy's sum table, once the medal count reaches its target.
        private JsonObject ReceiveAcademySum(JsonArray args, HttpListenerRequest request)
        {
            var player = CurrentPlayer(request);
            if (player == null) return Error(UserNotExistCode, "user not exist");
            var id = NumArg(args, 0);
            var row = Config("pilotAcademySumData")?[id.ToString()] as JsonObject;
            var academy = Academy(player);
            var received = ListField(academy, "SumTask");
            if (row == null || IntOf(academy["Medal"]) < IntOf(row["targetAmount"])) return Error(TaskNotSatisfiedCode, "box not reached");
            if (received.Any(n => IntOf(n) == id)) return Error(AchievementReceivedCode, "already received");
            AddRewards(player, row["reward"] + ":" + IntOf(row["rewardNum"]));
            received.Add(id);
            academy["SumTask"] = received.ToJsonString();
            return AcademyResult(player);
        }

        // PilotAcademyLogic:ReceiveConsumption(day): the day's exchange of the academy table, for its diamonds, up to its count.
        private JsonObject ReceiveAcademyConsumption(JsonArray args, HttpListenerRequest request)
        {
            var player = CurrentPlayer(request);
            if (player == null) return Error(UserNotExistCode, "user not exist");
            var day = NumArg(args, 0);
            var row = Config("pilotAcademyData")?["consumption"]?[day.ToString()] as JsonObject;
            var academy = Academy(player);
            var counts = ObjectField(academy, "Consumption");
            var done = IntOf(counts[day.ToString()]);
            if (row == null || done >= IntOf(row["count"])) return Error(AchievementReceivedCode, "exchange used up");
            if (IntOf(player["Diamond"]) < IntOf(row["needDiamond"])) return Error(NeedMoreMoneyCode, "not enough diamond");
            player["Diamond"] = IntOf(player["Diamond"]) - IntOf(row["needDiamond"]);
            AddRewards(player, row["reward"]?.ToString());
            counts[day.ToString()] = done + 1;
            academy["Consumption"] = counts.ToJsonString();
            return AcademyResult(player);
        }

        // PilotAcademyLogic:FreezePilotAcademy / DisablePilotAcademy: the client found the academy over.
        private JsonObject SetAcademyFlag(HttpListenerRequest request, string flag, int value)
        {
            var player = CurrentPlayer(request);
            if (player == null) return Error(UserNotExistCode, "user not exist");
            Academy(player)[flag] = value;
            return AcademyResult(player);
        }

        // The world war: the territories of the territory table (data/config, as the client reads it while no new territory
        // season has begun), each with its owner, this week's bid and battle, kept here and sent as the client's rows
        // [id, owner, bidPrice, bidCnt, bidder, defender, btSeq, btState, bTime, tTime, abandon, TeamName, TeamAvatar,
        // ColorId, BidderTeamName, BidderTeamAvatar]; every change raises the serial number the client compares and goes
        // out to the realtime stand-in's subscribers. The war logs every team sees, and the teams' war money.
        private const int BidStateArranged = 2, BidStateCompleted = 4, BattleDelaySeconds = 60, DeclareCfgError = 2, DeclareNotInBid = 3, DeclareNotRepeat = 10, DeclareOutLimitPrice = 13, DeclareHigherPrice = 15, DeclareNotEnoughMoney = 16;
        private readonly Dictionary<int, JsonArray> _territories = new Dictionary<int, JsonArray>();
        private readonly List<JsonObject> _warLogs = new List<JsonObject>();
        private readonly Dictionary<int, int> _teamMoney = new Dictionary<int, int>();
        private long _territorySn = 1;

        private Dictionary<int, JsonArray> Territories()
        {
            if (_territories.Count > 0) return _territories;
            foreach (var (key, _) in Config("territoryOld") as JsonObject ?? new JsonObject())
                if (int.TryParse(key, out var id))
                    _territories[id] = new JsonArray(id, 0, 0, 0, 0, 0, 0, 0, 0, 0, "{}", "", 0, 0, "", 0);
            return _territories;
        }

        // The territory rows and their serial number, as the realtime stand-in's GetTerritoryData answers them.
        public static (long Sn, JsonArray Rows) TerritoryData()
        {
            var s = s_Current;
            if (s == null) return (0, new JsonArray());
            lock (s._gate) return (s._territorySn, new JsonArray(s.Territories().Values.Select(r => r.DeepClone()).ToArray()));
        }

        // This week's bid sequence: its Monday in the server's zone (UTC+8) as yymmdd, as the client's TerritoryProfile counts it.
        private static int ThisWeekBidSeq()
        {
            var day = DateTime.UtcNow.AddHours(8).Date;
            var monday = day.AddDays(-(((int)day.DayOfWeek + 6) % 7));
            return monday.Year % 100 * 10000 + monday.Month * 100 + monday.Day;
        }

        // Whether a territory's area is in its bid period now, by the territory misc table's weekly period for the area
        // (tag 0's when the area has none): start hours after Monday 00:00 (UTC+8), lasting duration hours plus delay seconds.
        private static bool InBidPeriod(int area)
        {
            var periods = Config("territoryMisc")?["China"]?["bidPeriod"] as JsonObject;
            var period = periods?[area.ToString()] ?? periods?["0"];
            if (period == null) return false;
            var now = DateTime.UtcNow.AddHours(8);
            var start = now.Date.AddDays(-(((int)now.DayOfWeek + 6) % 7)).AddHours(period["start"]?.GetValue<double>() ?? 0);
            var end = start.AddHours(period["duration"]?.GetValue<double>() ?? 0).AddSeconds(IntOf(period["delay"]));
            return now >= start && now < end;
        }

        private string TeamNameOf(JsonObject team) => team?["TeamName"]?.ToString() ?? "";

        // The player's team as the client's team profile reads it (the social area's TeamLogic:GetTeamInfo answer).
        private JsonObject TeamOfPlayer(JsonObject player, HttpListenerRequest request)
        {
            var teamId = IntOf(player["TeamId"]);
            return teamId == 0 ? null : Call("TeamLogic:GetTeamInfo", new JsonArray(teamId), request)["#result"] as JsonObject;
        }

        // TerritoryLogic:BidTerritory(regionId, price): the player's team declares war on a territory of the table in its
        // area's bid period, at no less than the bid table's base price (or the current bid plus its step) and no more than
        // its maximum; the fee comes from the team's war money and, for what it lacks, the player's diamonds at the misc
        // table's DM_TeamMoney rate. Refusals come back as "#Error" with the client's DeclareStatus number. The territory's
        // row now names the team as this week's bidder with its battle set, a war log says so, the change goes to the
        // realtime subscribers and the battle's group opens.
        private JsonObject BidTerritory(JsonArray args, HttpListenerRequest request)
        {
            var player = CurrentPlayer(request);
            if (player == null) return Error(UserNotExistCode, "user not exist");
            var team = TeamOfPlayer(player, request);
            var region = NumArg(args, 0);
            var price = NumArg(args, 1);
            var cells = (Config("territoryOld")?[region.ToString()]?.ToString() ?? "").Split('/');
            if (team == null || !Territories().TryGetValue(region, out var row) || cells.Length < 2) return BidRefused(DeclareCfgError);
            var teamId = IntOf(team["id"]);
            var bid = Config("territoryMisc")?["bidPrice"]?[cells[1]];
            var seq = ThisWeekBidSeq();
            var current = IntOf(row[6]) == seq ? IntOf(row[2]) : 0;
            if (!InBidPeriod(int.Parse(cells[0]))) return BidRefused(DeclareNotInBid);
            if (IntOf(row[6]) == seq && IntOf(row[4]) == teamId) return BidRefused(DeclareNotRepeat);
            if (bid == null || price > IntOf(bid["max"])) return BidRefused(DeclareOutLimitPrice);
            if (price < (current > 0 ? current + IntOf(bid["add"]) : IntOf(bid["base"]))) return BidRefused(DeclareHigherPrice);
            _teamMoney.TryGetValue(teamId, out var money);
            var rate = Config("miscCfg")?["DM_TeamMoney"]?.GetValue<double>() ?? 1;
            var diamonds = price > money ? (int)Math.Ceiling((price - money) / rate) : 0;
            if (IntOf(player["Diamond"]) < diamonds) return BidRefused(DeclareNotEnoughMoney);
            player["Diamond"] = IntOf(player["Diamond"]) - diamonds;
            _teamMoney[teamId] = Math.Max(0, money - price);
            var rival = IntOf(row[6]) == seq ? IntOf(row[4]) : 0;
            var ownerName = row[11]?.ToString() ?? "";
            AddWarLog(rival == 0 ? new JsonObject { ["FST_DEC"] = new JsonArray(TeamNameOf(team), region, ownerName, teamId) }
                : new JsonObject { ["AG_DEC"] = new JsonArray(TeamNameOf(team), row[14]?.ToString() ?? "", region, ownerName, teamId) });
            row[2] = price;
            row[3] = (IntOf(row[6]) == seq ? IntOf(row[3]) : 0) + 1;
            row[4] = teamId;
            row[5] = IntOf(row[1]);
            row[6] = seq;
            row[14] = TeamNameOf(team);
            row[15] = IntOf(team["TeamAvatar"]);
            // No rival team can outbid it here (the stand-in holds no other team's play): the battle is set at once, a
            // minute on, and its group opens on the realtime stand-in for the two sides to join.
            row[7] = BidStateArranged;
            row[8] = Now + BattleDelaySeconds;
            _territorySn++;
            RealtimeServerStandIn.RealtimeServer.PushTerritoryUpdate(_territorySn, new JsonArray(row.DeepClone()));
            RealtimeServerStandIn.RealtimeServer.OpenTerritoryBattle(new JsonObject
            {
                ["id"] = $"TerritoryBattle_{seq}_{region}", ["state"] = 0, ["territoryId"] = region, ["battleTime"] = IntOf(row[8]), ["seq"] = seq,
                ["owner"] = IntOf(row[1]), ["defenderId"] = IntOf(row[1]), ["DTN"] = ownerName, ["DTV"] = row[12]?.ToString() ?? "",
                ["attackerId"] = teamId, ["ATN"] = TeamNameOf(team), ["ATV"] = team["TeamAvatar"]?.ToString() ?? "",
                ["maxPlayerCount"] = 4, ["attackerMaxSpectatorCount"] = 0, ["defenderMaxSpectatorCount"] = 0,
            });
            var result = PlayerResult(player);
            result["#Territory"] = new JsonArray(row.DeepClone());
            result["_sn"] = _territorySn;
            result["#mMNY"] = _teamMoney[teamId];
            return result;
        }

        // A territory battle's end, as the realtime stand-in tells it: fought in its room (the attackers won or lost), or not,
        // when the attacking team sent no one into its group and the territory's holder keeps it (the client's war log: "not
        // joined, occupation failed"). Won, the territory's row names the attacking team as its owner from now on.
        public static void TerritoryBattleOver(int region, int attackerId, string attackerName, bool fought = false, bool attackersWon = false)
        {
            var s = s_Current;
            if (s == null) return;
            lock (s._gate)
            {
                if (!s.Territories().TryGetValue(region, out var row)) return;
                row[7] = BidStateCompleted;
                s.AddWarLog(new JsonObject { ["ATK"] = new JsonArray(IntOf(row[6]), attackerName, row[11]?.ToString() ?? "", region, attackersWon ? 1 : 0, fought ? 0 : 1, attackerId) });
                if (attackersWon)
                {
                    row[1] = attackerId;
                    row[11] = row[14]?.DeepClone();
                    row[12] = row[15]?.DeepClone();
                }
                s._territorySn++;
                RealtimeServerStandIn.RealtimeServer.PushTerritoryUpdate(s._territorySn, new JsonArray(row.DeepClone()));
            }
        }

        private static JsonObject BidRefused(int status) => new JsonObject { ["ServerTime"] = NowMs, ["#Error"] = status };

        private void AddWarLog(JsonObject content) =>
            _warLogs.Add(new JsonObject { ["id"] = _warLogs.Count + 1, ["Content"] = content.ToJsonString(), ["CreateAt"] = Now });

        // TerritoryLogic:SyncWarLog(lastId, since): the war logs after the client's last one, from the given time on, newest first.
        private JsonObject SyncWarLog(JsonArray args)
        {
            long lastId = args.Count > 0 && long.TryParse(args[0]?.ToString(), out var v) ? v : 0;
            long since = args.Count > 1 && long.TryParse(args[1]?.ToString(), out var t) ? t : 0;
            var logs = new JsonArray(_warLogs.Where(l => IntOf(l["id"]) > lastId && (long)l["CreateAt"] >= since).Reverse().Select(l => (JsonNode)l.DeepClone()).ToArray());
            return new JsonObject { ["ServerTime"] = NowMs, ["WarLogs"] = logs };
        }
    }
}
