// PvP, online battles, the map's other buildings and the Champions League part of the game-server stand-in: each player's state kept in memory, answered from it and from the request.
// The mission events (ColSato, LtGenVictor) are kept in the player's "ActivityMode" JSON string ({"ColSato":{"st":1,
// "prd":<period>,"wk":"<week's Monday>","stg":<stages won>,"rcv":0}}): joining records the week and the period open
// now in the event's period table, and each battle result that the game's room reports won adds a stage.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text.Json.Nodes;

namespace GameServerStandIn
{
    public sealed partial class GameServer
    {
        // The area's methods; null for another area's.
        private JsonObject PvpRpc(string method, JsonArray args, HttpListenerRequest request) => method switch
        {
            "MapLogic:JoinColSato" => JoinMission(request, "ColSato", "colSatoPeriod"),
            "MapLogic:JoinLtGenVictor" => JoinMission(request, "LtGenVictor", "ltGenVictorPeriod"),
            "MapLogic:ResetColSato" => ResetMission(request, "ColSato"),
            "MapLogic:ResetLtGenVictor" => ResetMission(request, "LtGenVictor"),
            "CalcPhotonBattleResult" => CalcPhotonBattleResult(args, request),
            _ => null,
        };

        // The client's dates are the server zone's (the game's appCfg ServerTimezoneOffsetSeconds).
        private static DateTime ServerZoneNow()
        {
            var cfg = Config("appCfg");
            return DateTime.UtcNow.AddSeconds((double?)cfg?["ServerTimezoneOffsetSeconds"] ?? 0);
        }

        // Joining a mission event: the period of its weekly table open now (from days/hours/minutes after Monday 00:00,
        // for "sustain" hours), and this week.
        private JsonObject JoinMission(HttpListenerRequest request, string mode, string periodTable)
        {
            var player = CurrentPlayer(request);
            if (player == null) return Error(UserNotExistCode, "user not exist");
            var now = ServerZoneNow();
            var monday = now.Date.AddDays(-(((int)now.DayOfWeek + 6) % 7));
            int period = 0;
            foreach (var p in Config(periodTable)?["period"] as JsonArray ?? new JsonArray())
            {
                var from = p?["from"];
                var start = monday.AddDays((int)from["days"]).AddHours((int)from["hours"]).AddMinutes((int)from["minutes"]);
                if (now >= start && now < start.AddHours((double)p["sustain"])) { period = (int)p["id"]; break; }
            }
            var activity = Activity(player);
            activity[mode] = new JsonObject { ["st"] = 1, ["prd"] = period, ["wk"] = monday.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture), ["stg"] = 0, ["rcv"] = 0 };
            player["ActivityMode"] = activity.ToJsonString();
            return new JsonObject { ["ServerTime"] = NowMs, ["ActivityMode"] = player["ActivityMode"].DeepClone() };
        }

        private JsonObject ResetMission(HttpListenerRequest request, string mode)
        {
            var player = CurrentPlayer(request);
            if (player == null) return Error(UserNotExistCode, "user not exist");
            var activity = Activity(player);
            activity.Remove(mode);
            player["ActivityMode"] = activity.ToJsonString();
            return new JsonObject { ["ServerTime"] = NowMs, ["ActivityMode"] = player["ActivityMode"].DeepClone() };
        }

        private static JsonObject Activity(JsonObject player) => JsonNode.Parse(player["ActivityMode"]?.ToString() ?? "{}") as JsonObject ?? new JsonObject();

        // CalcPhotonBattleResult(content, resultId, sign): the room's battle status is kept as any battle result is; a
        // mission event's battle that the room reports won ("Battle":{"Win":1}) completes the player's next stage; a
        // versus battle is settled for each of its players this server holds. The answer is the fields that changed.
        private JsonObject CalcPhotonBattleResult(JsonArray args, HttpListenerRequest request)
        {
            var kept = CalcBattleResult(args, request);
            var player = CurrentPlayer(request);
            if (kept["code"] != null || player == null) return kept;
            var status = JsonNode.Parse(args[0]?.ToString() ?? "{}") as JsonObject;
            var mode = status["GameMode"]?.ToString();
            var changed = new List<string>();
            if ((mode == "ColSato" || mode == "LtGenVictor") && IntOf(status["Battle"]?["Win"]) > 0)
            {
                var activity = Activity(player);
                if (activity[mode] is JsonObject record)
                {
                    record["stg"] = IntOf(record["stg"]) + 1;
                    player["ActivityMode"] = activity.ToJsonString();
                    changed.Add("ActivityMode");
                }
            }
            if (s_VersusKillGold.ContainsKey(mode ?? ""))
                foreach (var kv in status["idMap"] as JsonObject ?? new JsonObject())
                    if (PlayerOfClient(kv.Value?.ToString()) is JsonObject p)
                    {
                        var keys = SettleVersus(p, status, mode, kv.Key);
                        if (p == player) changed.AddRange(keys);
                    }
            var result = Answer(player, changed.ToArray());
            foreach (var key in new[] { "ResType", "GameMode", "Stage" })
                if (status[key] != null) result[key] = status[key].DeepClone();
            return result;
        }

        // The versus modes and the rank table's kill gold column of each.
        private static readonly Dictionary<string, string> s_VersusKillGold = new Dictionary<string, string>
        {
            ["PHOTON_VER_1V1"] = "1v1Rwd", ["PHOTON_VER_2V2"] = "2v2Rwd", ["PHOTON_VER_4V4"] = "4v4Rwd",
        };

        // A player this server holds by the realtime client id the game gives it ("<prefix>_<host>_<player id>").
        private JsonObject PlayerOfClient(string clientId)
        {
            if (clientId == null || !clientId.StartsWith("local_", StringComparison.Ordinal)) return null;
            return int.TryParse(clientId.Substring(clientId.LastIndexOf('_') + 1), out var id) && _players.TryGetValue(id, out var p) ? p : null;
        }

        // A versus battle settled for one of its players (the room's hash for it), by the rules the client's result page
        // shows (its PvP result calculation and the rank and misc tables): in the plain mode (act "None") and not a
        // replay ("FB"), each kill earns the rank table's kill gold for the victim's rank; the side with more score
        // wins; the medals move by the opponents' average against the player's own (at least 4 for a win, a 4v4 win 20%
        // more, at least 2 lost unless a teammate was hit from behind); a win earns the misc table's PvP experience and,
        // up to its daily count of rewarded wins, the rank table's win gold for the player's rank. The battle counts in
        // the player's battle record. The fields changed.
        private static string[] SettleVersus(JsonObject player, JsonObject status, string mode, string hash)
        {
            var players = status["Players"] as JsonObject ?? new JsonObject();
            var me = players[hash] as JsonObject ?? new JsonObject();
            int camp = IntOf(me["c"]), medal = IntOf(me["md"]);
            var record = Doc(player, "BattleRecord");
            var n = mode.Substring(mode.Length - 3, 1);   // PVP1…, PVP2…, PVP4…
            record["PVP" + n + "Count"] = IntOf(record["PVP" + n + "Count"]) + 1;
            int blue = IntOf(status["Battle"]?["Blue"]), red = IntOf(status["Battle"]?["Red"]);
            int result = blue == red ? 0 : (blue > red) == (camp == 2) ? 1 : -1;
            int kills = 0, gold = 0, exp = 0, medals = 0;
            foreach (var e in status["Events"] as JsonArray ?? new JsonArray())
                if (IntOf(e?["e"]) == 100 && e["p1"]?.ToString() == hash) kills++;
            record["PVP" + n + "KillCnt"] = IntOf(record["PVP" + n + "KillCnt"]) + kills;
            if (IntOf(status["FB"]) != 1 && me["act"]?.ToString() == "None" && IntOf(me["_pt"]) == 0)
            {
                foreach (var e in status["Events"] as JsonArray ?? new JsonArray())
                    if (IntOf(e?["e"]) == 100 && e["p1"]?.ToString() == hash)
                        gold += IntOf(RankRow(IntOf(players[e["p2"]?.ToString() ?? ""]?["md"]))?[s_VersusKillGold[mode]]);
                int others = 0, otherMedals = 0;
                bool hitFromBehind = false;
                foreach (var kv in players)
                {
                    if (IntOf(kv.Value?["_pt"]) != 0) continue;
                    if (IntOf(kv.Value["c"]) != camp) { others++; otherMedals += IntOf(kv.Value["md"]); }
                    else if (kv.Key != hash && IntOf(kv.Value["_tit"]) > 120) hitFromBehind = true;
                }
                medals = VersusMedal(result, medal, others > 0 ? otherMedals / others : 0, result > 0 && mode == "PHOTON_VER_4V4" ? 0.2f : 0);
                if (medals < 0 && hitFromBehind) medals = 0;
                if (result > 0)
                {
                    var misc = Config("miscCfg");
                    exp = IntOf(misc?["PvpWinRwdExp"]);
                    var today = ServerZoneNow().ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
                    if (record["DWPvpDay"]?.ToString() != today) { record["DWPvpDay"] = today; record["DWPvp"] = 0; }
                    if (IntOf(record["DWPvp"]) < IntOf(misc?["MaxRwdTimesEveryDay"])) gold += IntOf(RankRow(medal)?["winRwd"]);
                    record["DWPvp"] = IntOf(record["DWPvp"]) + 1;
                }
            }
            if (result > 0) record["PVP" + n + "WinCount"] = IntOf(record["PVP" + n + "WinCount"]) + 1;
            Save(player, "BattleRecord", record);
            player["Gold"] = IntOf(player["Gold"]) + gold;
            player["Exp"] = IntOf(player["Exp"]) + exp;
            var medalRecord = Doc(player, "MedalRecord");
            var cur = medalRecord["cur"] as JsonObject ?? new JsonObject();
            cur["T"] = Math.Max(0, IntOf(cur["T"]) + medals);
            cur["max"] = Math.Max(IntOf(cur["max"]), IntOf(cur["T"]));
            medalRecord["cur"] = cur.DeepClone();
            Save(player, "MedalRecord", medalRecord);
            Console.WriteLine($"game-server:   versus result of player {player["id"]}: {(result > 0 ? "win" : result < 0 ? "loss" : "draw")}, {kills} kill(s), "
                + $"medals {medals:+#;-#;0} (now {cur["T"]}), gold +{gold}, exp +{exp}");
            return new[] { "BattleRecord", "Gold", "Exp", "MedalRecord" };
        }

        // The medal change against the opponents' average, both capped at the table's top (8000): a win earns
        // (1 - (mine - theirs)) * 20 * (1 - mine), at least 4; a loss costs (1 - (mine - theirs) - 2) * 20 * mine, at
        // least 2; a bonus share is added rounded down.
        private static int VersusMedal(int result, int mine, int theirs, float bonus)
        {
            float m = Math.Min(1f, mine / 8000f), t = Math.Min(1f, theirs / 8000f), r = 1 - (m - t), change = 0;
            if (result < 0) change = Math.Min(-2f, (r - 2) * 20 * m);
            else if (result > 0) change = Math.Max(4f, r * 20 * (1 - m));
            int rounded = (int)MathF.Round(change, MidpointRounding.ToEven);
            return (int)MathF.Floor(rounded * (1 + bonus));
        }

        // The rank table's row for a medal count: the highest rank whose minMedal it reaches (rank 1 below them all).
        private static JsonObject RankRow(int medal)
        {
            var table = Config("rankEtcData") as JsonObject;
            if (table == null) return null;
            int best = 1;
            foreach (var kv in table)
                if (int.TryParse(kv.Key, out var rank) && medal > 0 && medal >= IntOf(kv.Value?["minMedal"]) && rank > best) best = rank;
            return table[best.ToString()] as JsonObject;
        }
    }
}
