// Hangar part of the game-server stand-in, the lab's equipment: created, installed on a plane and strengthened, kept in
// the player's JSON strings as the client imports them: "SpareEquipment" (["A_1_1_1_4",…]), "Equipment"
// ({"C01":["A_1_1_1_4"]}) and the strengthening timers in "Timing" ({"Equip_C01_A_1_1_1_4":{"s":<start s>,"t":<s>}}).
// An equipment's id is "<code>_<level>_<idxInLevel>_<effectIdx>_<nature>", as the client dissects it.
using System;
using System.Collections.Generic;
using System.Net;
using System.Text.Json.Nodes;

namespace GameServerStandIn
{
    public sealed partial class GameServer
    {
        private JsonObject EquipmentRpc(string method, JsonArray args, HttpListenerRequest request) => method switch
        {
            "PlaneLogic:CreateEquipment" or "PlaneLogic:CreateEquipmentInTutorial" => CreateEquipment(args, request, 1, "NewCreatedEquipment"),
            "PlaneLogic:BatchCreateEquipment" or "PlaneLogic:BatchCreateEquipmentInTutorial" => CreateEquipment(args, request, Math.Max(1, IntArg(args, 2)), "BatchCreatedEquipment"),
            "PlaneLogic:InstallEquipment" => InstallEquipment(args, request),
            "PlaneLogic:StrengthenEquipment" => StrengthenEquipment(args, request),
            _ => null,
        };

        // A new player's lab: no equipment.
        private static void NewEquipment(JsonObject player)
        {
            player["SpareEquipment"] = "[]";
            player["Equipment"] = "{}";
        }

        // PlaneLogic:(Batch)CreateEquipment(code, level[, count]): the price equipmentSynthesize names for "<code>_<level>"
        // ("from") times the count is taken, and the storage (miscCfg's EquipRepInitVolume) must hold the new pieces.
        // Each piece takes the first effect equipmentAttr's "attrValue" lists for "<code>_<level>" ("<idxInLevel>_<effectIdx>")
        // and a nature drawn by the weights equipmentData_svr's "natureProb" gives for "<code>_<level>" (a seeded draw).
        private JsonObject CreateEquipment(JsonArray args, HttpListenerRequest request, int count, string key)
        {
            var player = CurrentPlayer(request);
            if (player == null) return Error(UserNotExistCode, "user not exist");
            var kind = Arg(args, 0) + "_" + IntArg(args, 1);
            var row = Config("equipmentSynthesize")?[kind];
            string effect = null;
            foreach (var entry in Config("equipmentAttr")?["attrValue"]?[kind] as JsonObject ?? new JsonObject()) { effect = entry.Key; break; }
            var natures = Config("equipmentData_svr")?["natureProb"]?[kind] as JsonObject;
            if (row == null || effect == null || natures == null) return Error(CfgDataErrorCode, "no such equipment: " + kind);
            var spare = JsonList(player, "SpareEquipment");
            var room = (int?)Config("miscCfg")?["EquipRepInitVolume"] ?? 0;
            if (spare.Count + count > room) return Error(AmountValErrorCode, "equipment storage full");
            var price = row["from"]?.ToString().Split(':');
            if (price?.Length != 2 || !Pay(player, price[0] + ":" + int.Parse(price[1]) * count)) return Error(AmountValErrorCode, "not enough " + row["from"]);
            var made = new JsonArray();
            for (int i = 0; i < count; i++)
            {
                var weights = new List<(string, int)>();
                foreach (var nature in natures) weights.Add((nature.Key, (int?)nature.Value ?? 0));
                var id = $"{kind}_{effect}_{Draw(player, weights)}";
                spare.Add(id);
                made.Add(id);
            }
            player["SpareEquipment"] = ToJson(spare);
            var answer = Answer(player, "SpareEquipment", "Gold", "Diamond");
            answer[key] = count == 1 && key == "NewCreatedEquipment" ? made[0]?.DeepClone() : made;
            return answer;
        }

        // PlaneLogic:InstallEquipment(planeCode, equipIdx): a spare piece goes onto the owned plane for the install price
        // equipmentSynthesize names ("ins", scaled by the plane's "eps"); the piece of its kind the plane had goes back
        // to the spare ones.
        private JsonObject InstallEquipment(JsonArray args, HttpListenerRequest request)
        {
            var player = CurrentPlayer(request);
            if (player == null) return Error(UserNotExistCode, "user not exist");
            var plane = Arg(args, 0);
            var id = Arg(args, 1) ?? "";
            var spare = JsonList(player, "SpareEquipment");
            var planeRow = ConfigRow("planeEtcInfo", plane, "id");
            if (planeRow == null || !JsonList(player, "OwnerPlanes").Contains(plane)) return Error(CfgDataErrorCode, "plane not owned: " + plane);
            if (!spare.Contains(id)) return Error(CfgDataErrorCode, "no such spare equipment: " + id);
            var parts = id.Split('_');
            var row = Config("equipmentSynthesize")?[parts[0] + "_" + (parts.Length > 1 ? parts[1] : "")];
            var price = row?["ins"]?.ToString().Split(':');
            var scale = float.TryParse(planeRow["eps"], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var eps) ? eps : 1f;
            if (price?.Length != 2 || !Pay(player, price[0] + ":" + (int)Math.Ceiling(int.Parse(price[1]) * scale))) return Error(AmountValErrorCode, "not enough " + row?["ins"]);
            var installed = Doc(player, "Equipment");
            var onPlane = installed[plane] as JsonArray ?? new JsonArray();
            for (int i = onPlane.Count - 1; i >= 0; i--)
                if (onPlane[i]?.ToString().Split('_')[0] == parts[0]) { spare.Add(onPlane[i].ToString()); onPlane.RemoveAt(i); }
            onPlane.Add(id);
            spare.Remove(id);
            installed[plane] = onPlane;
            Save(player, "Equipment", installed);
            player["SpareEquipment"] = ToJson(spare);
            return Answer(player, "Equipment", "SpareEquipment", "Gold", "Diamond");
        }

        // PlaneLogic:StrengthenEquipment(planeCode, equipIdx, clientTime): a piece installed on the plane is strengthened
        // for the time equipmentSynthesize names ("tm", minutes) at its price ("sth"); not again while it lasts.
        private JsonObject StrengthenEquipment(JsonArray args, HttpListenerRequest request)
        {
            var player = CurrentPlayer(request);
            if (player == null) return Error(UserNotExistCode, "user not exist");
            var plane = Arg(args, 0);
            var id = Arg(args, 1) ?? "";
            if (!((Doc(player, "Equipment")[plane] as JsonArray)?.ToJsonString().Contains("\"" + id + "\"") ?? false)) return Error(CfgDataErrorCode, "equipment not installed: " + id);
            var parts = id.Split('_');
            var row = Config("equipmentSynthesize")?[parts[0] + "_" + (parts.Length > 1 ? parts[1] : "")];
            var minutes = row?["tm"]?.ToString().Split(':');
            var timing = Doc(player, "Timing");
            var key = "Equip_" + plane + "_" + id;
            if (timing[key] is JsonObject running && (double?)running["s"] + (int?)running["t"] > Now) return Error(AmountValErrorCode, "equipment strengthening already: " + id);
            if (minutes?.Length != 2 || !Pay(player, row["sth"]?.ToString())) return Error(AmountValErrorCode, "not enough " + row?["sth"]);
            timing[key] = new JsonObject { ["s"] = Now, ["t"] = int.Parse(minutes[1]) * 60 };
            Save(player, "Timing", timing);
            return Answer(player, "Timing", "Gold", "Diamond");
        }

        // The server's draws (an equipment's nature, a lottery's prize): a choice by the table's weights, from a random
        // sequence seeded by the player's id and the number of draws the player had, so a run repeats its outcomes.
        private readonly Dictionary<int, int> _draws = new Dictionary<int, int>();
        private string Draw(JsonObject player, List<(string key, int weight)> weights)
        {
            var id = (int?)player["id"] ?? 0;
            _draws.TryGetValue(id, out var n);
            _draws[id] = n + 1;
            var total = 0;
            foreach (var (_, weight) in weights) total += Math.Max(0, weight);
            if (total == 0) return weights.Count > 0 ? weights[0].key : null;
            var roll = new Random(id * 7919 + n).Next(total);
            foreach (var (key, weight) in weights)
                if ((roll -= Math.Max(0, weight)) < 0) return key;
            return weights[weights.Count - 1].key;
        }
    }
}
