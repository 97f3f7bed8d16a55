// Store purchases (StoreLogic) and the account's game-side part of the game-server stand-in: each player's state kept in memory, answered from it and from the request.
using System.Net;
using System.Text.Json.Nodes;

namespace GameServerStandIn
{
    public sealed partial class GameServer
    {
        // The area's methods; null for another area's.
        private JsonObject AccountRpc(string method, JsonArray args, HttpListenerRequest request) => method switch
        {
            _ => null,
        };
    }
}
