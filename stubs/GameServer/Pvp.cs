// PvP, online battles, the map's other buildings and the Champions League part of the game-server stand-in: each player's state kept in memory, answered from it and from the request.
// The mission events (ColSato, LtGenVictor) are kept in the player's "ActivityMode" JSON string ({"ColSato":{"st":1,
// "prd":<period>,"wk":"<week's Monday>","stg":<stages won>,"rcv":0}}): joining records the week and the period open
// now in the event's period table, and each battle result that the game's room reports won adds a stage.
using System;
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
        // mission event's battle that the room reports won ("Battle":{"Win":1}) completes the player's next stage.
        private JsonObject CalcPhotonBattleResult(JsonArray args, HttpListenerRequest request)
        {
            var result = CalcBattleResult(args, request);
            var player = CurrentPlayer(request);
            if (result["code"] != null || player == null) return result;
            var status = JsonNode.Parse(args[0]?.ToString() ?? "{}");
            var mode = status?["GameMode"]?.ToString();
            if ((mode == "ColSato" || mode == "LtGenVictor") && (int?)status["Battle"]?["Win"] > 0)
            {
                var activity = Activity(player);
                if (activity[mode] is JsonObject record)
                {
                    record["stg"] = ((int?)record["stg"] ?? 0) + 1;
                    player["ActivityMode"] = activity.ToJsonString();
                }
            }
            if (player["ActivityMode"] != null) result["ActivityMode"] = player["ActivityMode"].DeepClone();
            return result;
        }
    }
}
