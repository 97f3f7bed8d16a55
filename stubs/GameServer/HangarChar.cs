// Hangar part of the game-server stand-in, the plane characters: a plane's character slots activated, a character
// researched for a slot and kept or given up, in the player's JSON string "OwnerPlaneCharacter" as the client imports it:
// {"C01":[{"id":"0","lv":1},…] (the list index is the slot; slot 0 holds the plane's own character, whose id the client
// takes from its tables), "tmpValue":{"C01":{"t1":{"id":…,"lv":…}}} (a researched character not yet kept),
// "devCnt":{"C01":{"c1":1}} (researches per slot)}.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Text.Json.Nodes;

namespace GameServerStandIn
{
    public sealed partial class GameServer
    {
        private JsonObject CharRpc(string method, JsonArray args, HttpListenerRequest request) => method switch
        {
            "PlaneCharLogic:ActivateSubSlot" => ActivateCharSlot(args, request),
            "PlaneCharLogic:Development" => DevelopChar(args, request),
            "PlaneCharLogic:Replace" => KeepChar(args, request, true),
            "PlaneCharLogic:Giveup" => KeepChar(args, request, false),
            _ => null,
        };

        // The plane's character table and the slot asked for, or an error: the plane owned and the slot among the
        // "planeCharCnt" planeEtcInfo names for it.
        private JsonObject CharSlot(JsonObject player, JsonArray args, out string plane, out int slot, out JsonObject chars, out Dictionary<string, string> planeRow)
        {
            plane = Arg(args, 0);
            slot = IntArg(args, 1);
            chars = Doc(player, "OwnerPlaneCharacter");
            planeRow = ConfigRow("planeEtcInfo", plane, "id");
            if (planeRow == null || !JsonList(player, "OwnerPlanes").Contains(plane)) return Error(CfgDataErrorCode, "plane not owned: " + plane);
            if (slot < 0 || slot >= (int.TryParse(planeRow["planeCharCnt"], out var count) ? count : 0)) return Error(CfgDataErrorCode, $"plane {plane} has no character slot {slot}");
            return null;
        }

        // A price of miscCfg ("gold:100,T1:2") scaled by the plane's "devCharScale", taken whole or not at all.
        private static bool PayScaled(JsonObject player, string prices, Dictionary<string, string> planeRow)
        {
            var scale = int.TryParse(planeRow["devCharScale"], out var s) ? s : 1;
            var gold = (int?)player["Gold"];
            var diamond = (int?)player["Diamond"];
            foreach (var price in (prices ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries))
            {
                var pair = price.Split(':');
                if (pair.Length == 2 && int.TryParse(pair[1], out var amount) && amount * scale == 0) continue;
                if (pair.Length != 2 || !Pay(player, pair[0] + ":" + int.Parse(pair[1]) * scale))
                {
                    player["Gold"] = gold;
                    player["Diamond"] = diamond;
                    return false;
                }
            }
            return true;
        }

        // PlaneCharLogic:ActivateSubSlot(planeCode, slot): the next slot of the plane opens (empty, "id":"0") for the price
        // miscCfg's "UnlockCharRequireSloat<slot>" names; the plane's own character takes slot 0 at level 1 when the first
        // slot opens.
        private JsonObject ActivateCharSlot(JsonArray args, HttpListenerRequest request)
        {
            var player = CurrentPlayer(request);
            if (player == null) return Error(UserNotExistCode, "user not exist");
            var error = CharSlot(player, args, out var plane, out var slot, out var chars, out var planeRow);
            if (error != null) return error;
            var slots = chars[plane] as JsonArray ?? new JsonArray();
            if (slot == 0 || slot != Math.Max(1, slots.Count)) return Error(CfgDataErrorCode, $"slot {slot} of {plane} can't open now");
            if (!PayScaled(player, Config("miscCfg")?["UnlockCharRequireSloat" + slot]?.ToString(), planeRow)) return Error(AmountValErrorCode, "not enough for slot " + slot);
            if (slots.Count == 0) slots.Add(new JsonObject { ["id"] = "0", ["lv"] = 1 });
            slots.Add(new JsonObject { ["id"] = "0", ["lv"] = 1 });
            chars[plane] = slots;
            Save(player, "OwnerPlaneCharacter", chars);
            return Answer(player, "OwnerPlaneCharacter", "Gold", "Diamond");
        }

        // PlaneCharLogic:Development(planeCode, slot, mustSuc): for the price miscCfg's "UpdateCharRequire" names, a character
        // is researched for an open slot and waits in "tmpValue" until kept or given up. Slot 0 gets the plane's own
        // character (planeSpecAttr's "exChar"); another slot a character of planeCharacter that fits every plane
        // ("planeNature" 1), is no plane's own character and is not on the plane's other slots, drawn with equal weights
        // (the seeded draw), at the lowest level of its quality (planeCharMisc's "qualityArea").
        private JsonObject DevelopChar(JsonArray args, HttpListenerRequest request)
        {
            var player = CurrentPlayer(request);
            if (player == null) return Error(UserNotExistCode, "user not exist");
            var error = CharSlot(player, args, out var plane, out var slot, out var chars, out var planeRow);
            if (error != null) return error;
            var slots = chars[plane] as JsonArray;
            if (slots == null || slot >= slots.Count) return Error(CfgDataErrorCode, $"slot {slot} of {plane} is not open");
            var table = Config("planeCharacter") as JsonObject;
            var exclusive = new HashSet<string>();
            foreach (var row in Config("planeSpecAttr") as JsonObject ?? new JsonObject()) exclusive.Add(row.Value?["exChar"]?.ToString());
            var taken = new HashSet<string>();
            for (int i = 1; i < slots.Count; i++)
                if (i != slot && slots[i]?["id"]?.ToString() is string id && id.Length == 9) taken.Add(id.Substring(0, 7));
            var candidates = new List<(string, int)>();
            if (slot == 0) candidates.Add((Config("planeSpecAttr")?[plane]?["exChar"]?.ToString(), 1));
            else
                foreach (var row in table ?? new JsonObject())
                    if (row.Key.Length == 9 && !exclusive.Contains(row.Key) && !taken.Contains(row.Key.Substring(0, 7)) && CharColumn(table, row.Key, "planeNature") == "1")
                        candidates.Add((row.Key, 1));
            var drawn = candidates.Count == 0 ? null : Draw(player, candidates);
            if (drawn == null || table?[drawn] == null) return Error(CfgDataErrorCode, $"no character for slot {slot} of {plane}");
            if (!PayScaled(player, Config("miscCfg")?["UpdateCharRequire"]?.ToString(), planeRow)) return Error(AmountValErrorCode, "not enough to research");
            var pending = chars["tmpValue"] as JsonObject ?? new JsonObject();
            var planePending = pending[plane] as JsonObject ?? new JsonObject();
            planePending["t" + slot] = new JsonObject { ["id"] = drawn, ["lv"] = LowestCharLevel(CharColumn(table, drawn, "quality")) };
            pending[plane] = planePending;
            chars["tmpValue"] = pending;
            var counts = chars["devCnt"] as JsonObject ?? new JsonObject();
            var planeCounts = counts[plane] as JsonObject ?? new JsonObject();
            planeCounts["c" + slot] = ((int?)planeCounts["c" + slot] ?? 0) + 1;
            counts[plane] = planeCounts;
            chars["devCnt"] = counts;
            Save(player, "OwnerPlaneCharacter", chars);
            return Answer(player, "OwnerPlaneCharacter", "Gold", "Diamond");
        }

        // PlaneCharLogic:Replace / Giveup(planeCode, slot): the researched character waiting for the slot takes it, or is dropped.
        private JsonObject KeepChar(JsonArray args, HttpListenerRequest request, bool keep)
        {
            var player = CurrentPlayer(request);
            if (player == null) return Error(UserNotExistCode, "user not exist");
            var error = CharSlot(player, args, out var plane, out var slot, out var chars, out _);
            if (error != null) return error;
            var planePending = chars["tmpValue"]?[plane] as JsonObject;
            var waiting = planePending?["t" + slot] as JsonObject;
            var slots = chars[plane] as JsonArray;
            if (waiting == null || slots == null || slot >= slots.Count) return Error(CfgDataErrorCode, $"no character waits for slot {slot} of {plane}");
            planePending.Remove("t" + slot);
            if (keep) slots[slot] = waiting;
            Save(player, "OwnerPlaneCharacter", chars);
            return Answer(player, "OwnerPlaneCharacter");
        }

        // A column of a planeCharacter row, by the table's "headLine".
        private static string CharColumn(JsonObject table, string id, string column)
        {
            var names = table?["headLine"]?.ToString().Split('|');
            var values = table?[id]?.ToString().Split('|');
            var i = names == null ? -1 : Array.IndexOf(names, column);
            return i < 0 || values == null || i >= values.Length ? null : values[i];
        }

        // The lowest level of a character quality, as the client reads planeCharMisc's "qualityArea": 1 for "C", else
        // one above the highest level of the quality listed before it.
        private static int LowestCharLevel(string quality)
        {
            if (quality == "C") return 1;
            var previous = 0;
            foreach (var area in Config("planeCharMisc")?["qualityArea"] as JsonObject ?? new JsonObject())
            {
                if (area.Key == quality) return previous + 1;
                previous = int.Parse(area.Value?.ToString() ?? "0", CultureInfo.InvariantCulture);
            }
            return 1;
        }
    }
}
