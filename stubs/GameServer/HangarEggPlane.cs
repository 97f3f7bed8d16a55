// Hangar part of the game-server stand-in, the special-plane event (eggPlane): its draw paid for by the price the active
// event's row names, each draw taken from its "draw" rewards by their weights (the seeded draw of HangarEquipment.cs),
// and the event's plane rented for its blueprints, the price a day eggPlaneAttrAdd names. The player's event state is
// the "EggPlane" part of the player's "OAProfile" ({"id":…, "res":{"<res id>":n}, "rent":{"<egg plane>":<end, s>},
// "drawCnt":n}), as the client imports it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Text.Json.Nodes;

namespace GameServerStandIn
{
    public sealed partial class GameServer
    {
        private JsonObject EggPlaneRpc(string method, JsonArray args, HttpListenerRequest request) => method switch
        {
            "EggPlaneLogic:Draw" => EggPlaneDraw(args, request),
            "EggPlaneLogic:RentEggPlane" => RentEggPlane(args, request),
            _ => null,
        };

        // The row of eggPlane running now, or null.
        private static JsonObject ActiveEggPlane()
        {
            foreach (var row in Config("eggPlane") as JsonArray ?? new JsonArray())
            {
                var start = DateTime.Parse(row?["st"]?.ToString() ?? "", CultureInfo.InvariantCulture);
                var end = DateTime.Parse(row?["et"]?.ToString() ?? "", CultureInfo.InvariantCulture);
                var now = DateTime.UtcNow.AddHours(8);
                if (now >= start && now < end) return (JsonObject)row;
            }
            return null;
        }

        // The player's state in the event running now (a new one when the player has none for this event).
        private static JsonObject EggPlaneState(JsonObject oa, JsonObject act)
        {
            var state = oa["EggPlane"] as JsonObject;
            if (state == null || (int?)state["id"] != (int?)act["id"])
                state = new JsonObject { ["id"] = (int?)act["id"], ["res"] = new JsonObject(), ["rent"] = new JsonObject(), ["drawCnt"] = 0 };
            return state;
        }

        // EggPlaneLogic:Draw(isTen): ten draws or one, for the row's "tenPrice" or "onePrice" in diamonds; each takes one of
        // the row's "draw" rewards by its weight. The event's resources ("res") are kept in the event's state, gold and
        // diamonds in the player's. The answer's "draw" holds the rewards' "indexes" and the "rewards" given.
        private JsonObject EggPlaneDraw(JsonArray args, HttpListenerRequest request)
        {
            var player = CurrentPlayer(request);
            if (player == null) return Error(UserNotExistCode, "user not exist");
            var act = ActiveEggPlane();
            if (act == null) return Error(CfgDataErrorCode, "no special-plane event now");
            var ten = IntArg(args, 0) == 1;
            if (!Pay(player, "diamond:" + (int?)act[ten ? "tenPrice" : "onePrice"])) return Error(AmountValErrorCode, "not enough diamond");
            var rewards = (act["draw"]?["rewards"]?.ToString() ?? "").Split(',');
            var weights = new List<(string, int)>();
            var drawWeights = (act["draw"]?["weights"]?.ToString() ?? "").Split(',');
            for (int i = 0; i < rewards.Length; i++)
                weights.Add((i.ToString(), i < drawWeights.Length && int.TryParse(drawWeights[i], out var w) ? w : 0));
            var oa = Doc(player, "OAProfile");
            var state = EggPlaneState(oa, act);
            var res = state["res"] as JsonObject ?? new JsonObject();
            var eventRes = (act["res"]?.ToString() ?? "").Split(',');
            var indexes = new JsonArray();
            var given = new JsonObject();
            var keys = new List<string> { "OAProfile", "Diamond" };
            for (int i = 0; i < (ten ? 10 : 1); i++)
            {
                var index = int.Parse(Draw(player, weights));
                indexes.Add(index);
                var pair = rewards[index].Split(':');
                var amount = pair.Length > 1 && int.TryParse(pair[1], out var a) ? a : 1;
                given[pair[0]] = ((int?)given[pair[0]] ?? 0) + amount;
                var id = pair[0].StartsWith("_R-") ? pair[0].Substring(3) : null;
                if (id != null && Array.IndexOf(eventRes, id) >= 0) res[id] = ((int?)res[id] ?? 0) + amount;
                else foreach (var key in AddRewards(player, rewards[index])) if (!keys.Contains(key)) keys.Add(key);
            }
            state["res"] = res;
            state["drawCnt"] = ((int?)state["drawCnt"] ?? 0) + (ten ? 10 : 1);
            oa["EggPlane"] = state;
            Save(player, "OAProfile", oa);
            var answer = Answer(player, keys.ToArray());
            answer["draw"] = new JsonObject { ["indexes"] = indexes, ["rewards"] = given };
            return answer;
        }

        // EggPlaneLogic:RentEggPlane(eggPlaneCode, days): the event's plane rented for that many days, for the event's
        // blueprints (the first of its "res"), the plane's "bpPrice" in eggPlaneAttrAdd a day; a rental still running is
        // lengthened from its end. The end is kept in the event's "rent" ({"B0211":<end, s>}).
        private JsonObject RentEggPlane(JsonArray args, HttpListenerRequest request)
        {
            var player = CurrentPlayer(request);
            if (player == null) return Error(UserNotExistCode, "user not exist");
            var act = ActiveEggPlane();
            var code = Arg(args, 0);
            if (act == null || code != act["eggPlaneCode"]?.ToString()) return Error(CfgDataErrorCode, "not the event's plane: " + code);
            var days = Math.Max(1, IntArg(args, 1));
            var oa = Doc(player, "OAProfile");
            var state = EggPlaneState(oa, act);
            var res = state["res"] as JsonObject ?? new JsonObject();
            var blueprint = (act["res"]?.ToString() ?? "").Split(',')[0];
            var have = (int?)res[blueprint] ?? 0;
            var price = IntOf(Config("eggPlaneAttrAdd")?[code]?["bpPrice"]) * days;
            if (have < price) return Error(AmountValErrorCode, $"not enough blueprints: {have} for {days} day(s)");
            res[blueprint] = have - price;
            var rent = state["rent"] as JsonObject ?? new JsonObject();
            rent[code] = Math.Max(Now, (long?)rent[code] ?? 0) + days * 86400L;
            state["res"] = res;
            state["rent"] = rent;
            oa["EggPlane"] = state;
            Save(player, "OAProfile", oa);
            return Answer(player, "OAProfile");
        }
    }
}
