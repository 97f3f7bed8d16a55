// Map part of the game-server stand-in (MapLogic:RefreshMap): each player's map of missions, kept in the player's
// "MapStatus" JSON string ({"pos":{"<posId>":{"bt":<building type>,"code":"<mode>_<level>"}}}). A new player's map
// holds one mission: defence (mode 1) level 1 at position p1.
using System.Net;
using System.Text.Json.Nodes;

namespace GameServerStandIn
{
    public sealed partial class GameServer
    {
        private const int NormalBuilding = 2;

        private JsonObject RefreshMap(HttpListenerRequest request)
        {
            var player = CurrentPlayer(request);
            if (player == null) return Error(UserNotExistCode, "user not exist");
            player["MapStatus"] ??= new JsonObject { ["pos"] = new JsonObject { ["p1"] = new JsonObject { ["bt"] = NormalBuilding, ["code"] = "1_1" } } }.ToJsonString();
            return new JsonObject { ["ServerTime"] = NowMs, ["MapStatus"] = player["MapStatus"].DeepClone() };
        }
    }
}
