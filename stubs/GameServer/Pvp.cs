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
        // Codes of a refused join: no such activity (or none open now), not enough to pay.
        private const int BadActivityCode = -99601, NotEnoughCode = -99602;

        // The area's methods; null for another area's.
        private JsonObject PvpRpc(string method, JsonArray args, HttpListenerRequest request) => method switch
        {
            "MapLogic:JoinColSato" => JoinMission(request, "ColSato", "colSatoPeriod"),
            "MapLogic:JoinLtGenVictor" => JoinMission(request, "LtGenVictor", "ltGenVictorPeriod"),
            "MapLogic:ResetColSato" => ResetMission(request, "ColSato"),
            "MapLogic:ResetLtGenVictor" => ResetMission(request, "LtGenVictor"),
            "MapLogic:JoinLTAct" => JoinPaidActivity(args, request, true),
            "MapLogic:JoinCommonPayActivity" => JoinPaidActivity(args, request, false),
            "CalcPhotonBattleResult" => CalcPhotonBattleResult(args, request),
            "ChampionsLeagueLogic:Stake" => LeagueStake(args, request),
            "ChampionsLeagueLogic:GetChampionsStake" => CurrentPlayer(request) is JsonObject staker ? LeagueStakes(staker) : Error(UserNotExistCode, "user not exist"),
            _ => AirbaseRpc(method, args, request),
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

        // Joining a paid activity (the limited-time activity of a game mode, JoinLTAct, or the common pay activity of an
        // act mode, JoinCommonPayActivity), by its name: the activity's ticket (config_battleActivityTicket) prices the join,
        // the first of a period (a limited-time activity's period open now) or of a week (a common pay activity) free when
        // the ticket says "ff"; the join is kept in the player's "ActivityMode" under the name with no wins or losses yet.
        private JsonObject JoinPaidActivity(JsonArray args, HttpListenerRequest request, bool limited)
        {
            var player = CurrentPlayer(request);
            if (player == null) return Error(UserNotExistCode, "user not exist");
            var name = Arg(args, 0) ?? "";
            var ticket = Config("battleActivityTicket")?[name] as JsonObject;
            if (ticket == null) return Error(BadActivityCode, "no such activity");
            var activity = Activity(player);
            var record = activity[name] as JsonObject ?? new JsonObject();
            var now = ServerZoneNow();
            long nowS = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            int period = 0, repeat = IntOf(record["rpt"]);
            if (limited)
            {
                foreach (var p in Config("limitedTimeActPeriod")?[name] as JsonArray ?? new JsonArray())
                    if (DateTime.TryParse(p?["s"]?.ToString(), CultureInfo.InvariantCulture, DateTimeStyles.None, out var from) && now >= from && now < from.AddHours((double)p["h"]))
                        period = IntOf(p["id"]);
                if (period == 0) return Error(BadActivityCode, "activity not open");
                if (IntOf(record["prd"]) != period) repeat = 0;
            }
            else if (WeekOf(IntOf(record["fjt"])) != WeekOf(nowS)) repeat = 0;
            var price = (ticket["pri"]?.ToString() ?? "gold:0").Split(':');
            int cost = IntOf(ticket["ff"]) == 1 && repeat < 1 ? 0 : IntOf(JsonValue.Create(price.Length > 1 ? price[1] : "0"));
            var currency = price[0].EndsWith("diamond", StringComparison.OrdinalIgnoreCase) ? "Diamond" : "Gold";
            if (IntOf(player[currency]) < cost) return Error(NotEnoughCode, "not enough " + currency);
            player[currency] = IntOf(player[currency]) - cost;
            record["st"] = 1;
            record["rpt"] = repeat + 1;
            record["suc"] = 0;
            record["fai"] = 0;
            record["rcv"] = 0;
            if (limited) record["prd"] = period;
            else
            {
                record["djc"] = DayOf(IntOf(record["jt"])) == DayOf(nowS) ? IntOf(record["djc"]) + 1 : 1;
                record["jt"] = nowS;
                if (repeat == 0) record["fjt"] = nowS;
            }
            activity[name] = record;
            player["ActivityMode"] = activity.ToJsonString();
            Console.WriteLine($"game-server:   player {player["id"]} joins {name} for {cost} {currency}");
            return Answer(player, "ActivityMode", currency);
        }

        // The server zone's day and week (from Monday) of a unix time.
        private static DateTime DayOf(long seconds) => DateTimeOffset.FromUnixTimeSeconds(seconds).UtcDateTime.AddSeconds((double?)Config("appCfg")?["ServerTimezoneOffsetSeconds"] ?? 0).Date;
        private static DateTime WeekOf(long seconds) { var day = DayOf(seconds); return day.AddDays(-(((int)day.DayOfWeek + 6) % 7)); }

        // A paid activity's battle counts a win or a loss for the player's side in the activity's record (the limited-time
        // activity of the battle's mode, or the common pay activity of the player's act mode).
        private static bool CountActivityBattle(JsonObject player, JsonObject status, string name, string hash)
        {
            var activity = Activity(player);
            if (!(activity[name] is JsonObject record) || IntOf(record["st"]) != 1) return false;
            int camp = IntOf(status["Players"]?[hash]?["c"]), blue = IntOf(status["Battle"]?["Blue"]), red = IntOf(status["Battle"]?["Red"]);
            bool won = blue != red && (blue > red) == (camp == 2);
            record[won ? "suc" : "fai"] = IntOf(record[won ? "suc" : "fai"]) + 1;
            player["ActivityMode"] = activity.ToJsonString();
            Console.WriteLine($"game-server:   {name} of player {player["id"]}: {(won ? "a win" : "a loss")}, {record["suc"]} won, {record["fai"]} lost");
            return true;
        }

        // ChampionsLeagueLogic:Stake(battle id, player staked on, stake type, gold): the player stakes gold on a player of a
        // league round (its battle id names its stage and group: stage * 10 + group, as the realtime stand-in builds the
        // league's groups); once a battle, and only on its two players; the gold is taken; a right guess on a round pays
        // the stake times the round's stake scale (1.5, the game's ChampionsLeagueCfgData.RoundStakeScale).
        private const float LeagueRoundStakeScale = 1.5f;
        private JsonObject LeagueStake(JsonArray args, HttpListenerRequest request)
        {
            var player = CurrentPlayer(request);
            if (player == null) return Error(UserNotExistCode, "user not exist");
            int battle = IntArg(args, 0), on = IntArg(args, 1), type = IntArg(args, 2), gold = IntArg(args, 3);
            var stakes = player["ChampionsStakes"] as JsonArray ?? new JsonArray();
            foreach (var st in stakes) if (IntOf(st?["StakeId"]) == battle && IntOf(st["StakeType"]) == type) return Error(BadActivityCode, "already staked");
            if (gold <= 0 || battle <= 0 || on <= 0) return Error(BadActivityCode, "bad stake");
            if (IntOf(player["Gold"]) < gold) return Error(NotEnoughCode, "not enough Gold");
            player["Gold"] = IntOf(player["Gold"]) - gold;
            stakes.Add(new JsonObject
            {
                ["id"] = stakes.Count + 1, ["StakeId"] = battle, ["StakePlayerId"] = on, ["StakeType"] = type, ["StakeGold"] = gold,
                ["StakeMultiple"] = LeagueRoundStakeScale, ["StakeResult"] = 0, ["RcvState"] = 0, ["GroupId"] = battle % 10, ["Stage"] = battle / 10,
            });
            player["ChampionsStakes"] = stakes;
            Console.WriteLine($"game-server:   player {player["id"]} stakes {gold} gold on player {on} in league battle {battle} (stage {battle / 10}, group {battle % 10})");
            var answer = LeagueStakes(player);
            answer["Gold"] = player["Gold"]?.DeepClone();
            return answer;
        }

        // The player's league stakes, and how many stakes each player of a battle has from the server's players.
        private JsonObject LeagueStakes(JsonObject player)
        {
            var counts = new Dictionary<(int Battle, int On), int>();
            foreach (var p in _players.Values)
                foreach (var st in p["ChampionsStakes"] as JsonArray ?? new JsonArray())
                {
                    var key = (IntOf(st?["StakeId"]), IntOf(st?["StakePlayerId"]));
                    counts[key] = (counts.TryGetValue(key, out var n) ? n : 0) + 1;
                }
            var cnts = new JsonArray();
            foreach (var kv in counts) cnts.Add(new JsonObject { ["BattleId"] = kv.Key.Battle, ["Player01Id"] = kv.Key.On, ["Player01IdCnt"] = kv.Value });
            var stake = new JsonObject { ["ChampionsStakeInfos"] = (player["ChampionsStakes"] as JsonArray ?? new JsonArray()).DeepClone(), ["ChampionsStakeCnts"] = cnts };
            return new JsonObject { ["ServerTime"] = NowMs, ["ChampionsStake"] = stake };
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
            if (mode == "Airbase") changed.AddRange(SettleAirbaseAttack(player, status));
            if (mode == "PHOTON_INFINITE_BATTLE_CAMPFLAG")
                foreach (var kv in status["idMap"] as JsonObject ?? new JsonObject())
                    if (PlayerOfClient(kv.Value?.ToString()) is JsonObject p)
                    {
                        var keys = SettleCampFlag(p, status, kv.Key);
                        if (p == player) changed.AddRange(keys);
                    }
            foreach (var kv in status["idMap"] as JsonObject ?? new JsonObject())
                if (PlayerOfClient(kv.Value?.ToString()) is JsonObject p
                    && CountActivityBattle(p, status, s_VersusKillGold.ContainsKey(mode ?? "") ? status["Players"]?[kv.Key]?["act"]?.ToString() ?? "" : mode ?? "", kv.Key) && p == player)
                    changed.Add("ActivityMode");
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

        // A camp-flag battle settled for one of its players, by the rules its result page shows (the game's infinite battle
        // result calculation and the camp-flag table): each flag the player captured earns the flag gold; while a season of
        // the infinite battle table is on, each kill earns the kill gold, and the camp's place and the player's place in
        // the battle's score lists earn their rewards and season score. The season's score is kept in "InfiniteSeason".
        private static string[] SettleCampFlag(JsonObject player, JsonObject status, string hash)
        {
            var table = Config("infiniteBattleCampFlag");
            var battle = status["Battle"] as JsonObject ?? new JsonObject();
            int camp = IntOf(status["Players"]?[hash]?["c"]), gold = IntOf(battle["CaptureFlagCntDict"]?[hash]) * IntOf(table?["flagGold"]), score = 0;
            var now = ServerZoneNow();
            bool season = false;
            foreach (var kv in Config("infiniteBattle") as JsonObject ?? new JsonObject())
                season |= DateTime.TryParse(kv.Value?["startTime"]?.ToString(), CultureInfo.InvariantCulture, DateTimeStyles.None, out var from)
                    && DateTime.TryParse(kv.Value?["endTime"]?.ToString(), CultureInfo.InvariantCulture, DateTimeStyles.None, out var to) && now >= from && now <= to;
            if (season)
            {
                foreach (var e in status["Events"] as JsonArray ?? new JsonArray())
                    if (IntOf(e?["e"]) == 100 && e["p1"]?.ToString() == hash) gold += IntOf(table?["killGold"]);
                int campRank = Place(battle["CampScoreList"], camp), playerRank = Place(battle["PlayerScoreList"], int.Parse(hash));
                foreach (var row in table?["battleCampRewards"] as JsonArray ?? new JsonArray())
                    if (IntOf(row?["rk"]) == campRank) { score += IntOf(row["sc"]); gold += RewardGold(row["rwd"]?.ToString()); break; }
                foreach (var row in table?["battlePlayerRewards"] as JsonArray ?? new JsonArray())
                    if (IntOf(row?["s"]) <= playerRank && playerRank <= IntOf(row?["e"])) { score += IntOf(row["sc"]); gold += RewardGold(row["rwd"]?.ToString()); break; }
            }
            player["Gold"] = IntOf(player["Gold"]) + gold;
            var seasonRecord = player["InfiniteSeason"] as JsonObject ?? new JsonObject { ["Score"] = 0, ["RcvState"] = 0, ["InfiniteRank"] = 0 };
            seasonRecord["Score"] = IntOf(seasonRecord["Score"]) + score;
            player["InfiniteSeason"] = seasonRecord;
            Console.WriteLine($"game-server:   camp-flag result of player {player["id"]}: camp {camp}, gold +{gold}, season score +{score} (now {seasonRecord["Score"]})");
            return new[] { "Gold", "InfiniteSeason" };
        }

        // A 1-based place in a score list (best first) by its "Owner"; past the end when not listed.
        private static int Place(JsonNode list, int owner)
        {
            int place = 1;
            foreach (var item in list as JsonArray ?? new JsonArray())
            {
                if (IntOf(item?["Owner"]) == owner) break;
                place++;
            }
            return place;
        }

        // The gold of a reward list ("R-gold:60,…").
        private static int RewardGold(string rewards)
        {
            int gold = 0;
            foreach (var item in (rewards ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries))
            {
                var pair = item.Split(':');
                if (pair.Length > 1 && pair[0].EndsWith("gold", StringComparison.OrdinalIgnoreCase)) gold += IntOf(JsonValue.Create(pair[1]));
            }
            return gold;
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
