// The territories' commands of the realtime server stand-in, in memory.
// The territory rows are the game-server stand-in's (TerritoryLogic changes them); a client that subscribed gets each change pushed.
// A territory battle's group (_TB) opens when the game server sets the battle and ends at its time.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;

namespace RealtimeServerStandIn
{
    public sealed partial class RealtimeServer
    {
        // The sessions subscribed to the territory data, across the stand-ins (the game server pushes to them).
        private static readonly List<Session> s_TerritorySubscribers = new List<Session>();
        // The running stand-in (the one clients subscribe on), and the battles' end timers.
        private static RealtimeServer s_World;
        private readonly List<Timer> _battleTimers = new List<Timer>();

        // The area's commands; null for another area's.
        private JsonObject WorldRun(Session s, string cmd, JsonObject data) => cmd.ToLowerInvariant() switch
        {
            "substerritorydata" => SubsTerritoryData(s),
            "getterritorydata" => GetTerritoryData(),
            _ => null,
        };

        // SubsTerritoryData(host): the session gets each change from now on; the answer's serial number tells the client
        // whether to fetch the rows.
        private JsonObject SubsTerritoryData(Session s)
        {
            s_World = this;
            lock (s_TerritorySubscribers)
            {
                s_TerritorySubscribers.RemoveAll(o => o.Ws.State != System.Net.WebSockets.WebSocketState.Open);
                if (!s_TerritorySubscribers.Contains(s)) s_TerritorySubscribers.Add(s);
            }
            return new JsonObject { ["_sn"] = GameServerStandIn.GameServer.TerritoryData().Sn };
        }

        // GetTerritoryData(host): every territory's row, with the serial number.
        private static JsonObject GetTerritoryData()
        {
            var (sn, rows) = GameServerStandIn.GameServer.TerritoryData();
            return new JsonObject { ["_sn"] = sn, ["data"] = rows };
        }

        // UpdateTerritoryData: the changed rows, pushed to each subscribed session.
        public static void PushTerritoryUpdate(long sn, JsonArray rows)
        {
            List<Session> subscribers;
            lock (s_TerritorySubscribers) subscribers = new List<Session>(s_TerritorySubscribers);
            foreach (var s in subscribers)
                Push(s, new JsonObject { ["cmd"] = "UpdateTerritoryData", ["_sn"] = sn, ["data"] = rows.DeepClone() });
        }

        // A territory battle set by the game server: its group ("TerritoryBattle_<seq>_<territory>", the sides, the battle's
        // time) opens for the sides' members to join (UpdateGroups_TB to the subscribed), and ends at the battle's time.
        public static void OpenTerritoryBattle(JsonObject props)
        {
            var server = s_World;
            if (server != null && server._listener.IsListening) Task.Run(() => server.OpenBattle(props));
        }

        private void OpenBattle(JsonObject props)
        {
            var id = props["id"].ToString();
            lock (_gate)
            {
                var g = new Group { Id = id, Kind = Kind.TB, CreateAt = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() };
                foreach (var kv in props) if (kv.Key != "id") g.Props[kv.Key] = kv.Value?.DeepClone();
                _groups[id] = g;
                Console.WriteLine($"realtime:   territory battle {id} opens: {props["ATN"]} attacks territory {props["territoryId"]} at {props["battleTime"]}");
                foreach (var o in Watchers(g)) Push(o, new JsonObject { ["cmd"] = "UpdateGroups_TB", ["groups"] = new JsonObject { [id] = Dict(g) } });
                var due = Math.Max(0, Int(props["battleTime"]) * 1000L - DateTimeOffset.UtcNow.ToUnixTimeMilliseconds());
                _battleTimers.Add(new Timer(_ => EndBattle(id), null, due, Timeout.Infinite));
            }
        }

        // At the battle's time: an attacking side with no one in the group loses without a fight, and the territory's holder
        // keeps it (the group ends with the holder as its owner: UpdateGroup_TB; the game server logs it and sets the row).
        // Members who joined would fight in the battle's Photon room, which is the online battle stand-in's.
        private void EndBattle(string id)
        {
            int territory, attacker;
            string attackerName;
            lock (_gate)
            {
                if (!_listener.IsListening || !_groups.TryGetValue(id, out var g)) return;
                territory = Int(g.Props["territoryId"]);
                attacker = Int(g.Props["attackerId"]);
                attackerName = g.Props["ATN"]?.ToString();
                foreach (var kv in g.Aps)
                    if (Int(kv.Value?[KeyTeamId]) == attacker && Int(kv.Value?[KeyPlayerType]) != 1)
                    {
                        Console.WriteLine($"realtime:   territory battle {id} starts with {g.Aps.Count} member(s): its room is the online battle stand-in's");
                        return;
                    }
                g.Props["state"] = 2;
                g.Props["owner"] = g.Props["defenderId"]?.DeepClone();
                Console.WriteLine($"realtime:   territory battle {id} ends: no attacker joined, the holder keeps territory {territory}");
                Changed(g, null);
            }
            GameServerStandIn.GameServer.TerritoryBattleOver(territory, attacker, attackerName);
        }
    }
}
