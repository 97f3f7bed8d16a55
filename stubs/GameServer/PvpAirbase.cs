// The airbase part of the game-server stand-in (AirbaseLogic, and the map's enemy airbases): each player's airbase kept
// in the player's "Airbase" JSON string ({"SeasonId":…}).
// The airbase season is the season table's (seasonManualMisc) open now; in it the map's free airbase clouds (config_map's
// k… rows) are open to the player, each holding an enemy airbase: the game's airbase robots (config_airBaseAIPlayer) in
// turn, kept in the player's map ("MapStatus": "cloud", "airbase":{"pos":{"k1":{"AiId":…,"tm":…}}}).
using System;
using System.Linq;
using System.Net;
using System.Text.Json.Nodes;

namespace GameServerStandIn
{
    public sealed partial class GameServer
    {
        // The area's airbase methods; null for another area's.
        private JsonObject AirbaseRpc(string method, JsonArray args, HttpListenerRequest request) => method switch
        {
            "AirbaseLogic:RefreshAllFacilities" => WithPlayer(request, RefreshAirbase),
            "MapLogic:ViewAirbaseEnemy" => WithPlayer(request, p => ViewAirbaseEnemy(p, Arg(args, 0))),
            _ => null,
        };

        // The airbase season open now: the season table's, in seconds.
        private static JsonObject AirbaseSeason()
        {
            var season = ActiveSznMan();
            if (season == null) return new JsonObject { ["SeasonId"] = 0 };
            long start = (long)ZoneTime(season["s"]), end = (long)ZoneTime(season["e"]);
            return new JsonObject { ["SeasonId"] = (int)season["id"], ["StartTime"] = start, ["EndTime"] = end, ["NextStartTime"] = end };
        }

        // RefreshAllFacilities(calcAIAttack): the season, the player's airbase, and the player's map with the season's enemy
        // airbases.
        private JsonObject RefreshAirbase(JsonObject player)
        {
            var season = AirbaseSeason();
            var airbase = Doc(player, "Airbase");
            airbase["SeasonId"] = season["SeasonId"]?.DeepClone();
            Save(player, "Airbase", airbase);
            if ((int)season["SeasonId"] > 0) PlaceAirbaseEnemies(player);
            var result = Answer(player, "MapStatus");
            result["AirBaseSeasonInfo"] = season;
            result["Airbase"] = airbase;
            return result;
        }

        // The map's free airbase clouds open to the player, each empty one given the next of the game's airbase robots.
        private static void PlaceAirbaseEnemies(JsonObject player)
        {
            var map = Doc(player, "MapStatus");
            var clouds = map["cloud"] as JsonArray ?? new JsonArray();
            var enemies = map["airbase"]?["pos"] as JsonObject ?? new JsonObject();
            var robots = Config("airBaseAIPlayer") as JsonArray ?? new JsonArray();
            int n = enemies.Count;
            foreach (var kv in Config("map") as JsonObject ?? new JsonObject())
            {
                if (!kv.Key.StartsWith("k") || !kv.Value.ToString().StartsWith("gold:0/")) continue;
                if (!clouds.Any(c => c?.ToString() == kv.Key)) clouds.Add(kv.Key);
                if (enemies[kv.Key] == null && robots.Count > 0)
                    enemies[kv.Key] = new JsonObject { ["AiId"] = robots[n++ % robots.Count]["AiId"]?.DeepClone(), ["tm"] = Now };
            }
            map["cloud"] = clouds;
            map["airbase"] = new JsonObject { ["pos"] = enemies, ["tm"] = Now + 24 * 3600 };
            Save(player, "MapStatus", map);
        }

        // ViewAirbaseEnemy(posId): the enemy airbase on the player's map is marked viewed; a robot's airbase is the game's
        // own table's, so only the map changes.
        private JsonObject ViewAirbaseEnemy(JsonObject player, string posId)
        {
            var map = Doc(player, "MapStatus");
            if (map["airbase"]?["pos"]?[posId ?? ""] is not JsonObject enemy) return Error(BadActivityCode, "no enemy airbase there");
            enemy["View"] = 1;
            Save(player, "MapStatus", map);
            return Answer(player, "MapStatus");
        }
    }
}
