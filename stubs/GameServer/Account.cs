// Store purchases (StoreLogic) and the account's game-side part of the game-server stand-in: each player's state kept in memory, answered from it and from the request.
// Prices and goods come from the client's own config tables (data/config next to the binaries): gold bought with
// diamonds from goldExchangeData, diamond-priced gift bags and money products from iapData.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text.Json.Nodes;

namespace GameServerStandIn
{
    public sealed partial class GameServer
    {
        private const int ResNotEnoughCode = -20001, GoodsNotExistCode = -20002, SoldOutCode = -20003;

        // The area's methods; null for another area's.
        private JsonObject AccountRpc(string method, JsonArray args, HttpListenerRequest request) => method switch
        {
            "IAPLogic:GetOrderSign" => GetOrderSign(args, request),
            "StoreLogic:MarketFresh" => MarketFresh(request),
            "StoreLogic:GoldExchange" => GoldExchange(args, request),
            "StoreLogic:PurchaseExchangeGift" => PurchaseExchangeGift(args, request),
            _ => null,
        };

        // A row of iapData by its primary key, as column name → value ("primaryKey" names the columns); null if absent.
        private static Dictionary<string, string> IapRow(string primaryKey)
        {
            var table = (Config("iapData") as JsonObject ?? new JsonObject());
            if (primaryKey == null || !(table["primaryKey"] is JsonNode head) || !(table[primaryKey] is JsonNode row)) return null;
            var names = head.ToString().Split('/');
            var values = row.ToString().Split('/');
            var result = new Dictionary<string, string>();
            for (int i = 0; i < names.Length; i++) result[names[i]] = i < values.Length ? values[i] : "";
            return result;
        }

        private static int Int(string text) => int.TryParse(text, out var v) ? v : 0;

        // GetOrderSign(serverId, channel, productId, productType, productName, payWay, microPrice, currency, couponId, ext):
        // the signed order the client hands to billing's createorder, for the player who asks, at the price it names.
        private JsonObject GetOrderSign(JsonArray args, HttpListenerRequest request)
        {
            var player = CurrentPlayer(request);
            if (player == null) return Error(UserNotExistCode, "user not exist");
            string Arg(int i) => args.Count > i ? args[i]?.ToString() : null;
            var microPrice = long.TryParse(Arg(6), out var m) ? m : 0;
            var sign = new JsonObject
            {
                ["ProductId"] = Arg(2), ["ProductType"] = Int(Arg(3)), ["ProductName"] = Arg(4), ["PayWay"] = Arg(5),
                ["Price"] = (microPrice / 1000000m).ToString("0.00", System.Globalization.CultureInfo.InvariantCulture), ["Currency"] = Arg(7),
                ["CouponId"] = Int(Arg(8)), ["Ext"] = Arg(9), ["RoleId"] = player["id"].ToString(), ["RoleName"] = player["UserAlias"]?.ToString(),
                ["RoleInfo"] = null, ["ServerId"] = Arg(0), ["Channel"] = Arg(1), ["Version"] = null,
                ["NotifyUrl"] = BaseUrl + "iapnotify", ["Sign"] = "local-signature",
            };
            Console.WriteLine($"game-server:   order sign for {Arg(2)} at {sign["Price"]} {Arg(7)} by {Arg(5)} for player {player["id"]}");
            sign["ServerTime"] = NowMs;
            return sign;
        }

        // The store's daily refresh: the time of it, the market's goods (no table names any), and the exchange gift bags
        // of iapData opened for the player from now, none bought yet (kept as bought once the player buys).
        private JsonObject MarketFresh(HttpListenerRequest request)
        {
            var player = CurrentPlayer(request);
            if (player == null) return Error(UserNotExistCode, "user not exist");
            player["MarketCurID"] = Now;
            player["MarketCurList"] = "{}";
            if (player["ExchangeGift"] == null)
            {
                var gifts = new JsonObject();
                foreach (var row in (Config("iapData") as JsonObject ?? new JsonObject()))
                    if (row.Key != "primaryKey" && row.Value?.ToString().StartsWith("ExchangeGift/", StringComparison.Ordinal) == true) gifts[row.Key] = 0;
                player["ExchangeGift"] = new JsonObject { ["sTime"] = Now, ["bpsTime"] = 0, ["gift"] = gifts, ["blueprintGift"] = new JsonObject() }.ToJsonString();
            }
            return Answer(player, "MarketCurID", "MarketCurList", "ExchangeGift");
        }

        // GoldExchange(id): the diamonds goldExchangeData names for the row are taken and its gold added.
        private JsonObject GoldExchange(JsonArray args, HttpListenerRequest request)
        {
            var player = CurrentPlayer(request);
            if (player == null) return Error(UserNotExistCode, "user not exist");
            var id = args.Count > 0 ? args[0]?.ToString() : null;
            if (id == null || !(Config("goldExchangeData")?[id] is JsonObject row)) return Error(GoodsNotExistCode, "goods not exist");
            int diamond = Int(row["Diamond"]?.ToString()), gold = Int(row["Gold"]?.ToString());
            if ((int)player["Diamond"] < diamond) return Error(ResNotEnoughCode, "diamond not enough");
            player["Diamond"] = (int)player["Diamond"] - diamond;
            player["Gold"] = (int)player["Gold"] + gold;
            Console.WriteLine($"game-server:   gold exchange {id}: -{diamond} diamond, +{gold} gold for player {player["id"]}");
            return Answer(player, "Gold", "Diamond");
        }

        // PurchaseExchangeGift(primaryKey): an open exchange gift bag of iapData, within its limit: its costDiamond is taken,
        // its rewards added and the bag counted as bought once more.
        private JsonObject PurchaseExchangeGift(JsonArray args, HttpListenerRequest request)
        {
            var player = CurrentPlayer(request);
            if (player == null) return Error(UserNotExistCode, "user not exist");
            var key = args.Count > 0 ? args[0]?.ToString() : null;
            var row = IapRow(key);
            var offer = player["ExchangeGift"] == null ? null : JsonNode.Parse(player["ExchangeGift"].ToString()) as JsonObject;
            if (row == null || row["iapType"] != "ExchangeGift" || !(offer?["gift"] is JsonObject gifts) || gifts[key] == null)
                return Error(GoodsNotExistCode, "goods not exist");
            int bought = (int)gifts[key], limit = Int(row["limitCnt"]), cost = Int(row["costDiamond"]);
            if (limit > 0 && bought >= limit) return Error(SoldOutCode, "sold out");
            if ((int)player["Diamond"] < cost) return Error(ResNotEnoughCode, "diamond not enough");
            player["Diamond"] = (int)player["Diamond"] - cost;
            AddRewards(player, row["rwd"]);
            gifts[key] = bought + 1;
            player["ExchangeGift"] = offer.ToJsonString();
            Console.WriteLine($"game-server:   exchange gift {key}: -{cost} diamond, +{row["rwd"]} for player {player["id"]}");
            return Answer(player, "Gold", "Diamond", "ExchangeGift");
        }
    }
}
