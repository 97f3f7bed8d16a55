// Event-battle part of the game-server stand-in (MapLogic:RecordAttackDrGhost): each player's DrGhost attacks, kept in
// the player's "ActivityMode" JSON string ({"DrGhost":{"tms":<attacks>,"cst":<cooling start time>}}), which the
// player's profile reads at the next login.
using System.Net;
using System.Text.Json.Nodes;

namespace GameServerStandIn
{
    public sealed partial class GameServer
    {
        // RecordAttackDrGhost(coolingStartTime): one more attack, counted from the cooling start the client sends.
        private JsonObject RecordAttackDrGhost(JsonArray args, HttpListenerRequest request)
        {
            var player = CurrentPlayer(request);
            if (player == null) return Error(UserNotExistCode, "user not exist");
            var activity = (JsonObject)JsonNode.Parse(player["ActivityMode"]?.ToString() ?? "{}");
            var drGhost = activity["DrGhost"] as JsonObject ?? new JsonObject();
            drGhost["tms"] = ((int?)drGhost["tms"] ?? 0) + 1;
            drGhost["cst"] = args.Count > 0 ? args[0]?.DeepClone() : null;
            activity["DrGhost"] = drGhost;
            player["ActivityMode"] = activity.ToJsonString();
            return new JsonObject { ["ServerTime"] = NowMs };
        }
    }
}
