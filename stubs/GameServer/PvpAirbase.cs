// The airbase part of the game-server stand-in (AirbaseLogic, and the map's enemy airbases): each player's airbase kept
// in the player's "Airbase" JSON string ({"SeasonId":…}).
// The airbase season is the season table's (seasonManualMisc) open now; in it the map's free airbase clouds (config_map's
// k… rows) are open to the player, each holding an enemy airbase: the game's airbase robots (config_airBaseAIPlayer) in
// turn, kept in the player's map ("MapStatus": "cloud", "airbase":{"pos":{"k1":{"AiId":…,"tm":…}}}).
// A new airbase holds, at level 1, each facility the slot table places (config_airbaseFacilitySlot "group") that the
// facility table has a level 1 of, its "Facility" a JSON string as the client reads it ({"1010101":{"lev":1,"slot":0}});
// the attack planes and weapons the player configures are kept as its "AttackPlanes" ({"planes":[…],"weapons":[…]}).
// An attack on an enemy airbase of the map answers the Photon room's data: the player's actor flying the first attack
// plane, and the enemy's airbase (its owner, its facilities and their levels from the robot's table, its centre's
// level and its plunder); the room's result of a won attack frees the enemy's place on the map.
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
            "AirbaseLogic:ConfigAttackPlane" => WithPlayer(request, p => ConfigAttackPlane(p, args)),
            "AirbaseLogic:Attack" => WithPlayer(request, p => AttackAirbase(p, args)),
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
            if (airbase["Facility"] == null) airbase["Facility"] = NewAirbaseFacilities().ToJsonString();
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

        // A new airbase's facilities: each the slot table places and the facility table has a level 1 of, at level 1.
        private static JsonObject NewAirbaseFacilities()
        {
            var facilities = new JsonObject();
            var levels = Config("airbaseFacility") as JsonObject ?? new JsonObject();
            foreach (var kv in Config("airbaseFacilitySlot")?["group"] as JsonObject ?? new JsonObject())
                if (levels[kv.Key]?["1"] != null) facilities[(int.Parse(kv.Key) * 100 + 1).ToString()] = new JsonObject { ["lev"] = 1, ["slot"] = 0 };
            return facilities;
        }

        // ConfigAttackPlane(planes, weapons): the player's attack planes and weapons are kept.
        private JsonObject ConfigAttackPlane(JsonObject player, JsonArray args)
        {
            var airbase = Doc(player, "Airbase");
            var config = new JsonObject { ["planes"] = (args.Count > 0 ? args[0] as JsonArray : null)?.DeepClone() ?? new JsonArray(), ["weapons"] = (args.Count > 1 ? args[1] as JsonArray : null)?.DeepClone() ?? new JsonArray() };
            airbase["AttackPlanes"] = config.ToJsonString();
            Save(player, "Airbase", airbase);
            Console.WriteLine($"game-server:   player {player["id"]} attacks airbases with {config.ToJsonString()}");
            return new JsonObject { ["ServerTime"] = NowMs, ["Airbase"] = airbase };
        }

        // Attack(posId, planes, ext, clientData): the enemy airbase at the map's place is attacked by the player's first
        // attack plane, in the room the ext names (its "2"), of the ext's game mode (its "47").
        private JsonObject AttackAirbase(JsonObject player, JsonArray args)
        {
            var posId = Arg(args, 0) ?? "";
            var planes = args.Count > 1 ? args[1] as JsonArray : null;
            JsonObject ext = args.Count > 2 ? args[2] as JsonObject : null, client = args.Count > 3 ? args[3] as JsonObject : null;
            var map = Doc(player, "MapStatus");
            if (map["airbase"]?["pos"]?[posId] is not JsonObject enemy) return Error(BadActivityCode, "no enemy airbase there");
            if (planes == null || planes.Count == 0) return Error(BadActivityCode, "no attack plane");
            JsonObject robot = null;
            foreach (var row in Config("airBaseAIPlayer") as JsonArray ?? new JsonArray())
                if (IntOf(row?["AiId"]) == IntOf(enemy["AiId"])) robot = (JsonObject)row;
            if (robot == null) return Error(BadActivityCode, "no such airbase");
            var facilities = new JsonObject();
            foreach (var kv in robot)
                if (int.TryParse(kv.Key, out var id) && id >= 1000000) facilities[kv.Key] = IntOf(kv.Value);
            var props = new JsonObject
            {
                ["217"] = client?["217"]?.DeepClone(), ["52"] = player["id"]?.DeepClone(), ["7"] = player["UserAlias"]?.DeepClone(), ["191"] = IntOf(player["Level"], 1),
                ["149"] = planes[0]?.DeepClone(), ["161"] = 1, ["189"] = client?["189"]?.DeepClone(), ["190"] = client?["190"]?.DeepClone(), ["223"] = client?["223"]?.DeepClone(),
            };
            var room = new JsonObject
            {
                ["gameMode"] = IntOf(ext?["47"]), ["terrain"] = "AB_Pict_zhonghaiB",
                ["actors"] = new JsonArray(new JsonObject { ["camp"] = "Blue", ["virtual"] = false, ["props"] = props }),
                ["airbase"] = new JsonObject
                {
                    ["posId"] = posId, ["owner"] = robot["GName"]?.DeepClone(), ["isAi"] = 1, ["centerLevel"] = IntOf(facilities["1010101"]),
                    ["rewards"] = enemy["Rewards"]?.ToString() ?? "", ["facilities"] = facilities,
                },
            };
            Console.WriteLine($"game-server:   player {player["id"]} attacks the airbase of {robot["GName"]} at {posId} in room {ext?["2"]}: {facilities.Count} facilities");
            return new JsonObject { ["ServerTime"] = NowMs, ["AttackInfo"] = new JsonObject { ["roomData"] = room.ToJsonString(), ["encrypt"] = false } };
        }

        // A won attack's result: the enemy airbase at its place on the player's map is beaten, and the place is free.
        private static string[] SettleAirbaseAttack(JsonObject player, JsonObject status)
        {
            if (IntOf(status["Battle"]?["Win"]) != 1 || status["Battle"]?["posId"]?.ToString() is not string posId) return Array.Empty<string>();
            var map = Doc(player, "MapStatus");
            if (map["airbase"]?["pos"] is not JsonObject enemies || !enemies.Remove(posId)) return Array.Empty<string>();
            Save(player, "MapStatus", map);
            Console.WriteLine($"game-server:   player {player["id"]} has beaten the enemy airbase at {posId}");
            return new[] { "MapStatus" };
        }
    }
}
