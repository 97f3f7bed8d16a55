// Hangar (planes, equipment, techs, characters, lotteries) part of the game-server stand-in: each player's state kept in memory, answered from it and from the request.
// The player's hangar lives in the player's JSON strings as the client imports them: "OwnerPlanes" (["C01",…]), with
// the currencies "Gold" and "Diamond". Prices and rows come from the client's own config tables under data/config.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text.Json.Nodes;

namespace GameServerStandIn
{
    public sealed partial class GameServer
    {
        private const int AmountValErrorCode = -50000, CfgDataErrorCode = -50601;
        // The plane a new player starts with (the client's PlaneProfile.BasePlaneName).
        private const string BasePlane = "C01";

        // The area's methods; null for another area's.
        private JsonObject HangarRpc(string method, JsonArray args, HttpListenerRequest request) => method switch
        {
            "PlaneLogic:PurchasePlane" => PurchasePlane(args, request),
            "PlaneLogic:UpgradeTech" or "PlaneLogic:UpgradeTechInTutorial" => UpgradeTech(args, request),
            "StoreLogic:PurchaseWeaponV2" => PurchaseWeapon(args, request),
            _ => EquipmentRpc(method, args, request) ?? CharRpc(method, args, request) ?? LotteryRpc(method, args, request),
        };

        // A new player's hangar: the base plane.
        private static void NewHangar(JsonObject player)
        {
            player["OwnerPlanes"] = new JsonArray(BasePlane).ToJsonString();
            NewEquipment(player);
        }

        // PlaneLogic:PurchasePlane(planeCode, flag): the plane's price from planeEtcInfo (flag 2, an early purchase, pays
        // "advCost", the others "cost") is taken from the player's currency, and the plane is owned after.
        private JsonObject PurchasePlane(JsonArray args, HttpListenerRequest request)
        {
            var player = CurrentPlayer(request);
            if (player == null) return Error(UserNotExistCode, "user not exist");
            var code = Arg(args, 0);
            var row = ConfigRow("planeEtcInfo", code, "id");
            if (row == null) return Error(CfgDataErrorCode, "no such plane: " + code);
            var owned = JsonList(player, "OwnerPlanes");
            if (owned.Contains(code)) return Error(AmountValErrorCode, "plane already owned: " + code);
            var price = row[Arg(args, 1) == "2" ? "advCost" : "cost"];
            if (!Pay(player, price)) return Error(AmountValErrorCode, "not enough " + price);
            owned.Add(code);
            player["OwnerPlanes"] = ToJson(owned);
            return Answer(player, "OwnerPlanes", "Gold", "Diamond");
        }

        // PlaneLogic:UpgradeTech(planeCode, techPos): the owned plane's tech at that position goes one level up, to at most
        // techMaxLev's level, for the price techPrice names for the plane's nature at the next level ("<pos>_<level>",
        // scaled by the plane's "tps"). The levels are kept in "OwnerTechnology" ({"C01":{"1":2}}).
        private JsonObject UpgradeTech(JsonArray args, HttpListenerRequest request)
        {
            var player = CurrentPlayer(request);
            if (player == null) return Error(UserNotExistCode, "user not exist");
            var code = Arg(args, 0);
            var pos = Arg(args, 1);
            var plane = ConfigRow("planeEtcInfo", code, "id");
            if (plane == null || !JsonList(player, "OwnerPlanes").Contains(code)) return Error(CfgDataErrorCode, "plane not owned: " + code);
            JsonObject techs;
            try { techs = JsonNode.Parse(player["OwnerTechnology"]?.ToString() ?? "{}") as JsonObject ?? new JsonObject(); }
            catch (Exception) { techs = new JsonObject(); }
            var planeTechs = techs[code] as JsonObject ?? new JsonObject();
            var next = ((int?)planeTechs[pos] ?? 0) + 1;
            var max = Config("techMaxLev")?[pos];
            if (max == null || next > (int)max) return Error(CfgDataErrorCode, $"tech {pos} has no level {next}");
            var price = Config("techPrice")?[plane["nat"]]?[$"{pos}_{next}"]?.ToString();
            var scale = float.TryParse(plane["tps"], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var tps) ? tps : 1f;
            var pair = (price ?? "").Split(':');
            if (pair.Length != 2 || !Pay(player, pair[0] + ":" + (int)Math.Ceiling(int.Parse(pair[1]) * scale))) return Error(AmountValErrorCode, "not enough " + price);
            planeTechs[pos] = next;
            techs[code] = planeTechs;
            player["OwnerTechnology"] = techs.ToJsonString();
            return Answer(player, "OwnerTechnology", "Gold", "Diamond");
        }

        // StoreLogic:PurchaseWeaponV2(weaponCode, chunk): chunk times the ammo weaponPrice names ("Amt") for chunk times its
        // price ("CostType", "CostValue"); the counts are kept in "Weapon" ({"M2":5}). A free weapon is not sold.
        private JsonObject PurchaseWeapon(JsonArray args, HttpListenerRequest request)
        {
            var player = CurrentPlayer(request);
            if (player == null) return Error(UserNotExistCode, "user not exist");
            var code = Arg(args, 0);
            var chunk = Math.Max(1, IntArg(args, 1));
            var row = code == null ? null : Config("weaponPrice")?[code];
            var amount = (int?)row?["Amt"] ?? 0;
            if (amount <= 0) return Error(CfgDataErrorCode, "no such weapon on sale: " + code);
            if (!Pay(player, row["CostType"] + ":" + (int)row["CostValue"] * chunk)) return Error(AmountValErrorCode, "not enough " + row["CostType"]);
            var weapons = Doc(player, "Weapon");
            weapons[code] = ((int?)weapons[code] ?? 0) + amount * chunk;
            Save(player, "Weapon", weapons);
            return Answer(player, "Weapon", "Gold", "Diamond");
        }

        // Takes a price ("gold:800", "diamond:30") from the player's currency; false, taking nothing, when short.
        private static bool Pay(JsonObject player, string price)
        {
            var pair = (price ?? "").Split(':');
            if (pair.Length != 2 || !int.TryParse(pair[1], out var amount)) return false;
            var key = CurrencyKey(pair[0]);
            if (key == null) return false;
            var have = (int?)player[key] ?? 0;
            if (have < amount) return false;
            player[key] = have - amount;
            return true;
        }

        private static string CurrencyKey(string resId) => resId.ToLowerInvariant() switch
        {
            "gold" or "r-gold" => "Gold",
            "diamond" or "r-diamond" => "Diamond",
            _ => null,
        };

        // A player's JSON string holding a list (["C01","C02"]).
        private static List<string> JsonList(JsonObject player, string key)
        {
            var list = new List<string>();
            try { foreach (var item in JsonNode.Parse(player[key]?.ToString() ?? "[]") as JsonArray ?? new JsonArray()) list.Add(item?.ToString()); }
            catch (Exception) { }
            return list;
        }

        private static string ToJson(List<string> list)
        {
            var array = new JsonArray();
            foreach (var item in list) array.Add(item);
            return array.ToJsonString();
        }

        // A row of one of the client's '|'-separated config tables (data/config/config_<name>.json, a header row under
        // `header`), by its key, as column → value; null when the table or the row is missing.
        private static Dictionary<string, string> ConfigRow(string table, string key, string header)
        {
            var data = key == null ? null : Config(table);
            var names = data?[header]?.ToString().Split('|');
            var values = data?[key]?.ToString().Split('|');
            if (names == null || values == null) return null;
            var row = new Dictionary<string, string>();
            for (int i = 0; i < names.Length && i < values.Length; i++) row[names[i]] = values[i];
            return row;
        }
    }
}
