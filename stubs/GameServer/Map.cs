// Map part of the game-server stand-in (MapLogic:RefreshMap): each player's map of missions, kept in the player's
// "MapStatus" JSON string ({"pos":{"<posId>":{"bt":<building type>,"code":"<mode>_<level>"}}}). A new player's map
// holds level 1 of each mission mode, mode k at position pk (defence at p1, the boss building at p9).
using System.Net;
using System.Text.Json.Nodes;

namespace GameServerStandIn
{
    public sealed partial class GameServer
    {
        private const int NormalBuilding = 2, BossBuilding = 3;

        private JsonObject RefreshMap(HttpListenerRequest request)
        {
            var player = CurrentPlayer(request);
            if (player == null) return Error(UserNotExistCode, "user not exist");
            if (player["MapStatus"] == null)
            {
                var pos = new JsonObject();
                for (int mode = 1; mode <= 9; mode++)
                    pos["p" + mode] = new JsonObject { ["bt"] = mode == 9 ? BossBuilding : NormalBuilding, ["code"] = mode + "_1" };
                player["MapStatus"] = new JsonObject { ["pos"] = pos }.ToJsonString();
            }
            return new JsonObject { ["ServerTime"] = NowMs, ["MapStatus"] = player["MapStatus"].DeepClone() };
        }
    }
}
