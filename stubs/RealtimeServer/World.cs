// The territories' commands of the realtime server stand-in, in memory.
// The territory rows are the game-server stand-in's (TerritoryLogic changes them); a client that subscribed gets each change pushed.
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace RealtimeServerStandIn
{
    public sealed partial class RealtimeServer
    {
        // The sessions subscribed to the territory data, across the stand-ins (the game server pushes to them).
        private static readonly List<Session> s_TerritorySubscribers = new List<Session>();

        // The area's commands; null for another area's.
        private JsonObject WorldRun(Session s, string cmd, JsonObject data) => cmd.ToLowerInvariant() switch
        {
            "substerritorydata" => SubsTerritoryData(s),
            "getterritorydata" => GetTerritoryData(),
            _ => null,
        };

        // SubsTerritoryData(host): the session gets each change from now on; the answer's serial number tells the client
        // whether to fetch the rows.
        private static JsonObject SubsTerritoryData(Session s)
        {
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
    }
}
