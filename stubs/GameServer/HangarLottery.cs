// Hangar part of the game-server stand-in, the equipment lottery: draws paid for by the price the active activity of
// equipLotteryCfg names, each drawn from its "equips" block by the weights it gives (the seeded draw of
// HangarEquipment.cs); the pieces go to "SpareEquipment", and the lottery's state to the "EquipLottery" part of the
// player's "OAProfile" ({"wish":…, "wishCnt":…, "rcd":["<equip>:<time s>",…]}), as the client imports it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Text.Json.Nodes;

namespace GameServerStandIn
{
    public sealed partial class GameServer
    {
        private JsonObject LotteryRpc(string method, JsonArray args, HttpListenerRequest request) => method switch
        {
            "EquipLotteryLogic:LotteryEquip" => LotteryEquip(args, request),
            "EquipLotteryLogic:SetWishEquip" => SetWishEquip(args, request),
            _ => null,
        };

        // The activity of equipLotteryCfg running now (its id, its row and its equipment block), or null.
        private static (string id, JsonObject act, JsonObject equips)? ActiveEquipLottery()
        {
            var table = Config("equipLotteryCfg");
            foreach (var act in table?["acts"] as JsonObject ?? new JsonObject())
            {
                var start = DateTime.Parse(act.Value?["startTime"]?.ToString() ?? "", CultureInfo.InvariantCulture);
                var end = DateTime.Parse(act.Value?["endTime"]?.ToString() ?? "", CultureInfo.InvariantCulture);
                var now = DateTime.UtcNow.AddHours(8);
                if (now > start && now < end)
                    return (act.Key, (JsonObject)act.Value, (table["equips"]?[act.Key] ?? table["equips"]?["0"]) as JsonObject);
            }
            return null;
        }

        // EquipLotteryLogic:LotteryEquip(type): type 0 draws once, 1 five times, for the price the activity's "types" name
        // for that count. With a wish set, each draw adds to "wishCnt"; once wishCnt × "propOnce" reaches "propTotal" the
        // last piece drawn is the wished one (its code, effect and nature at level 3) and the wish is cleared.
        private JsonObject LotteryEquip(JsonArray args, HttpListenerRequest request)
        {
            var player = CurrentPlayer(request);
            if (player == null) return Error(UserNotExistCode, "user not exist");
            var lottery = ActiveEquipLottery();
            if (lottery == null || lottery.Value.equips == null) return Error(CfgDataErrorCode, "no equipment lottery now");
            var (_, act, equips) = lottery.Value;
            var count = IntArg(args, 0) == 1 ? 5 : 1;
            string price = null;
            foreach (var type in act["types"] as JsonArray ?? new JsonArray())
                if ((int?)type?["cnt"] == count) price = type["price"]?.ToString();
            var spare = JsonList(player, "SpareEquipment");
            if (spare.Count + count > ((int?)Config("miscCfg")?["EquipRepInitVolume"] ?? 0)) return Error(AmountValErrorCode, "equipment storage full");
            if (price == null || !Pay(player, price)) return Error(AmountValErrorCode, "not enough " + price);
            var oa = Doc(player, "OAProfile");
            var state = oa["EquipLottery"] as JsonObject ?? new JsonObject();
            var records = state["rcd"] as JsonArray ?? new JsonArray();
            var weights = new List<(string, int)>();
            foreach (var equip in equips) weights.Add((equip.Key, (int?)equip.Value ?? 0));
            var wish = state["wish"]?.ToString() ?? "";
            var made = new JsonArray();
            for (int i = 0; i < count; i++)
            {
                var id = Draw(player, weights);
                if (wish != "")
                {
                    state["wishCnt"] = ((int?)state["wishCnt"] ?? 0) + 1;
                    if ((int)state["wishCnt"] * ((int?)act["propOnce"] ?? 0) >= ((int?)act["propTotal"] ?? 0))
                    {
                        var parts = wish.Split('_');
                        id = $"{parts[0]}_3_1_{parts[1]}_{parts[2]}";
                        state["wish"] = "";
                        state["wishCnt"] = 0;
                        wish = "";
                    }
                }
                spare.Add(id);
                made.Add(id);
                records.Add(id + ":" + Now);
            }
            state["rcd"] = records;
            oa["EquipLottery"] = state;
            Save(player, "OAProfile", oa);
            player["SpareEquipment"] = ToJson(spare);
            var answer = Answer(player, "SpareEquipment", "OAProfile", "Gold", "Diamond");
            answer["equips"] = made;
            return answer;
        }

        // EquipLotteryLogic:SetWishEquip(equip): the piece wished for ("<code>_<effectIdx>_<nature>"), one the activity's
        // "equips" block holds; the count starts again.
        private JsonObject SetWishEquip(JsonArray args, HttpListenerRequest request)
        {
            var player = CurrentPlayer(request);
            if (player == null) return Error(UserNotExistCode, "user not exist");
            var wish = Arg(args, 0) ?? "";
            var parts = wish.Split('_');
            var known = false;
            foreach (var equip in ActiveEquipLottery()?.equips ?? new JsonObject())
            {
                var e = equip.Key.Split('_');
                known |= parts.Length == 3 && e.Length == 5 && e[0] == parts[0] && e[3] == parts[1] && e[4] == parts[2];
            }
            if (!known) return Error(CfgDataErrorCode, "no such equipment in the lottery: " + wish);
            var oa = Doc(player, "OAProfile");
            var state = oa["EquipLottery"] as JsonObject ?? new JsonObject();
            state["wish"] = wish;
            state["wishCnt"] = 0;
            oa["EquipLottery"] = state;
            Save(player, "OAProfile", oa);
            return Answer(player, "OAProfile");
        }
    }
}
