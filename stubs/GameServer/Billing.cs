// Billing part of the game-server stand-in: POST /onesdkv2_server/iap/<name>; orders stay unpaid until a test calls GameServer.MarkPaid.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace GameServerStandIn
{
    public sealed partial class GameServer
    {
        private const int OrderNotExist = -399960, OrderNotPaid = -399953;

        private sealed class Order
        {
            public string OrderNo, Session, ProductId, ProductName, Price, Currency, RoleId, RoleName, Channel, Version, ServerId, NotifyUrl, Ext, PayWay;
            public int ProductType;
            public bool Paid, Consumed;
            public long CreateAt, PayAt;
        }

        private readonly List<Order> _orders = new List<Order>();

        private Order FindOrder(string orderNoOrToken)
        {
            foreach (var o in _orders) if (o.OrderNo == orderNoOrToken) return o;
            return null;
        }

        private string Billing(string name, Dictionary<string, string> f)
        {
            switch (name)
            {
                case "createorder":
                {
                    var session = Get(f, "sessionToken");
                    if (FindBySession(session) == null) return Fail(TokenInvalid, "token invalid");
                    int.TryParse(Get(f, "productType"), out var productType);
                    var o = new Order
                    {
                        OrderNo = "GS" + (100000 + _orders.Count), Session = session, ProductId = Get(f, "productId"), ProductType = productType,
                        ProductName = Get(f, "productName"), Price = Get(f, "price") ?? "0", Currency = Get(f, "currency"), RoleId = Get(f, "roleId"),
                        RoleName = Get(f, "roleName"), Channel = Get(f, "channel"), Version = Get(f, "version"), ServerId = Get(f, "serverId"),
                        NotifyUrl = Get(f, "notifyUrl"), Ext = Get(f, "ext"), PayWay = Get(f, "payWayString"), CreateAt = Now,
                    };
                    _orders.Add(o);
                    Console.WriteLine($"game-server:   order {o.OrderNo} created for {o.ProductId} (unpaid)");
                    return Ok(new JsonObject
                    {
                        ["OrderNo"] = o.OrderNo, ["ProductId"] = o.ProductId, ["ProductType"] = o.ProductType, ["ProductName"] = o.ProductName,
                        ["OrderPrice"] = Price(o), ["Currency"] = o.Currency, ["Price"] = Price(o), ["RoleId"] = o.RoleId, ["RoleName"] = o.RoleName,
                        ["ServerId"] = o.ServerId, ["Channel"] = o.Channel, ["Version"] = o.Version, ["PayStatus"] = 0, ["NotifyUrl"] = o.NotifyUrl,
                        ["Ext"] = o.Ext, ["PurchaseToken"] = o.OrderNo, ["PayWay"] = o.PayWay,
                    });
                }
                case "queryorder":
                {
                    var o = FindOrder(Get(f, "purchaseToken"));
                    if (o == null) return Fail(OrderNotExist, "order not exist");
                    return Ok(new JsonObject
                    {
                        ["orderNo"] = o.OrderNo, ["roleId"] = o.RoleId, ["productId"] = o.ProductId, ["currency"] = o.Currency, ["price"] = o.Price,
                        ["payStatus"] = o.Paid ? 1 : 0, ["channel"] = o.Channel, ["version"] = o.Version, ["serverId"] = o.ServerId,
                        ["time"] = o.CreateAt.ToString(), ["ext"] = o.Ext, ["purchaseToken"] = o.OrderNo,
                    });
                }
                case "consumeorder":
                {
                    var o = FindOrder(Get(f, "purchaseToken"));
                    if (o == null) return Fail(OrderNotExist, "order not exist");
                    if (!o.Paid) return Fail(OrderNotPaid, "order not paid");
                    o.Consumed = true;
                    return Ok(null);
                }
                case "supplyorder":
                {
                    var o = FindOrder(Get(f, "purchaseToken"));
                    if (o == null) return Fail(OrderNotExist, "order not exist");
                    return o.Paid ? Ok(Supply(o)) : Fail(OrderNotPaid, "order not paid");
                }
                case "supplyorders":
                {
                    var list = new JsonArray();
                    var session = Get(f, "sessionToken");
                    foreach (var o in _orders) if (o.Session == session && o.Paid && !o.Consumed) list.Add(Supply(o));
                    return Ok(list);
                }
                case "verifysdkpaydata": case "verifysdkpaydatawithroleid":
                {
                    var o = FindOrder(Get(f, "orderNo"));
                    if (o == null) return Fail(OrderNotExist, "order not exist");
                    return o.Paid ? Ok(new JsonArray(new JsonObject { ["orderNo"] = o.OrderNo, ["purchaseToken"] = o.OrderNo })) : Fail(OrderNotPaid, "order not paid");
                }
                case "querydisplayorderlist":
                {
                    var list = new JsonArray();
                    var session = Get(f, "sessionToken");
                    foreach (var o in _orders)
                        if (o.Session == session)
                            list.Add(new JsonObject
                            {
                                ["OrderNo"] = o.OrderNo, ["ProductId"] = o.ProductId, ["ProductName"] = o.ProductName, ["Price"] = Price(o),
                                ["PurchaseToken"] = o.OrderNo, ["Currency"] = o.Currency, ["PayStatus"] = o.Paid ? 1 : 0, ["NotifyStatus"] = o.Consumed ? 1 : 0,
                                ["CreateAt"] = o.CreateAt, ["ExpireAt"] = o.CreateAt + 86400, ["PayAt"] = o.PayAt, ["IsTest"] = true, ["PayWay"] = o.PayWay,
                            });
                    return Ok(list);
                }
                case "yybcancelpay": return Ok(null);
                default: return null;
            }
        }

        private static decimal Price(Order o) => decimal.TryParse(o.Price, System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out var p) ? p : 0m;

        private static JsonObject Supply(Order o) => new JsonObject
        {
            ["NotifyUrl"] = o.NotifyUrl, ["PurchaseToken"] = o.OrderNo,
            ["JsonContent"] = new JsonObject { ["orderNo"] = o.OrderNo, ["productId"] = o.ProductId, ["roleId"] = o.RoleId, ["ext"] = o.Ext }.ToJsonString(),
        };
    }
}
