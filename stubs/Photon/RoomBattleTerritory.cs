// The battle plugin stand-in's part for a territory battle's room (the realtime stand-in's StartGame data names its
// territory): the room's properties carry the territory's id, and at GameOver its status names the territory and the
// winning side as the game's territory result reads them, and the realtime stand-in learns the result.
using System.Text.Json.Nodes;

namespace Photon.Realtime
{
    internal static partial class RoomBattle
    {
        // The game's CustomParameterCode.TerritoryId.
        const byte KeyTerritoryId = 183;

        // The winning camp: the side with lives left when the other has none, else (time up) the side with more kills; none
        // on a tie.
        static void TerritoryOver(Battle b, JsonObject status)
        {
            bool redAlive = b.Fighters.Exists(x => x.Camp == CampRed && x.Lives > 0), blueAlive = b.Fighters.Exists(x => x.Camp == CampBlue && x.Lives > 0);
            int red = Score(b, CampRed), blue = Score(b, CampBlue);
            int win = redAlive != blueAlive ? (redAlive ? CampRed : CampBlue) : red != blue ? (red > blue ? CampRed : CampBlue) : 0;
            var battle = (JsonObject)status["Battle"];
            battle["Territory"] = Int(b.Data["territoryId"]);
            battle["Win"] = win;
            RealtimeServerStandIn.RealtimeServer.TerritoryBattleFought(Int(b.Data["territoryId"]), status);
        }
    }
}
