/*
 * Wraps the in-app purchase server actions as async calls over the IRpcClient given at
 * construction. Every method follows one path. It checks that Client is set, then builds a POST
 * WebApiRequest with appId in the headers (plus channel and payWay for the two verify calls) and
 * no query part. The remaining arguments go in as form pairs. It then awaits Client.InvokeAsync
 * with the key "onesdkv2_server/iap/<action>" and the matching result type. Each call builds its
 * own request object, so the only state an instance keeps is the client.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Dravinix.OneSDK
{
    /// <summary>
    /// IapServer
    /// </summary>
    public class IapServer
    {
        /// <summary>
        /// Literal prefix for every key built here; each method appends "/" and its action, e.g.
        /// "/createorder" gives "onesdkv2_server/iap/createorder". It equals
        /// Constants.InvokeKeyPrefix plus "/iap" but is written out separately, so changing one
        /// leaves the other as it is.
        /// </summary>
        private const string InvokeKeyPrefix = "onesdkv2_server/iap";

        /// <summary>
        /// The client is stored as given with no check; a null client is accepted here and only
        /// fails once a method is called.
        /// </summary>
        public IapServer(IRpcClient client)
        {
            Client = client;
        }

        /// <summary>
        /// The private setter means only this class could replace the client, and none of its
        /// methods do, so the constructor argument stays in place for the object's lifetime.
        /// </summary>
        public IRpcClient Client { get; private set; }

        /// <summary>
        /// ID:onesdkv2_server/iap/createorder<br/>
        /// api描述：作用是通知服务端，客户端准备开始下单
        /// </summary>
        /// <param name="appId">appId</param>
        /// <param name="sessionToken">sessionToken</param>
        /// <param name="productId">productId</param>
        /// <param name="productType">productType try <see cref="ProductType"/></param>
        /// <param name="productName">productName</param>
        /// <param name="price">price</param>
        /// <param name="currency">currency</param>
        /// <param name="couponId">couponId</param>
        /// <param name="roleId">roleId</param>
        /// <param name="roleName">roleName</param>
        /// <param name="roleInfo">roleInfo</param>
        /// <param name="channel">channel</param>
        /// <param name="version">version</param>
        /// <param name="payWayString">payWayString</param>
        /// <param name="serverId">serverId</param>
        /// <param name="deviceInfo">deviceInfo</param>
        /// <param name="sdkPayInfo">sdkPayInfo</param>
        /// <param name="notifyUrl">notifyUrl</param>
        /// <param name="ext">ext</param>
        /// <param name="sign">sign</param>
        /// <param name="invokeOption">invokeOption</param>
        /// <returns></returns>
        public async Task<CreateOrderResult> CreateOrderAsync(string appId, string sessionToken, string productId, int productType, string productName, string price, string currency, int couponId, string roleId, string roleName, string roleInfo, string channel, string version, string payWayString, string serverId, string deviceInfo, string sdkPayInfo, string notifyUrl, string ext, string sign, IInvokeOption invokeOption = null)
        {
            // Because the method is async, this throw does not leave the call directly; it faults
            // the returned Task and surfaces when the caller awaits it, before any request is
            // built or sent.
            if (Client == null)
            {
                throw new RpcException("IRpcClient为空，请先初始化或者进行赋值");
            }
            // A new request per call, so overlapping calls on one IapServer share nothing but
            // Client.
            var webApiRequest = new WebApiRequest();
            // Every action in this class is sent as POST.
            webApiRequest.Method = HttpMethodType.Post;
            // appId travels as a header, not a form field; appId?.ToString() on a string yields
            // the same string, or null when appId is null, so a null header value is passed on
            // rather than rejected.
            webApiRequest.Headers = new KeyValuePair<string, string>[]
            {
                new KeyValuePair<string, string>("appId", appId?.ToString())
            };
            // Set explicitly to null: every argument here goes into headers or forms.
            webApiRequest.Querys = null;
            // Form pairs in a fixed order. String arguments pass through as given, nulls included.
            // productType and couponId are ints and always produce text:
            // (int)ProductType.Subscription sends "2", and a couponId of 0 sends "0".
            // AutoRenewableSubscription shares value 2, so it sends the same "2". price is a
            // string, so its number format is whatever the caller supplies.
            webApiRequest.Forms = new KeyValuePair<string, string>[]
            {
                new KeyValuePair<string, string>("sessionToken", sessionToken?.ToString()),
                new KeyValuePair<string, string>("productId", productId?.ToString()),
                new KeyValuePair<string, string>("productType", productType.ToString()),
                new KeyValuePair<string, string>("productName", productName?.ToString()),
                new KeyValuePair<string, string>("price", price?.ToString()),
                new KeyValuePair<string, string>("currency", currency?.ToString()),
                new KeyValuePair<string, string>("couponId", couponId.ToString()),
                new KeyValuePair<string, string>("roleId", roleId?.ToString()),
                new KeyValuePair<string, string>("roleName", roleName?.ToString()),
                new KeyValuePair<string, string>("roleInfo", roleInfo?.ToString()),
                new KeyValuePair<string, string>("channel", channel?.ToString()),
                new KeyValuePair<string, string>("version", version?.ToString()),
                new KeyValuePair<string, string>("payWayString", payWayString?.ToString()),
                new KeyValuePair<string, string>("serverId", serverId?.ToString()),
                new KeyValuePair<string, string>("deviceInfo", deviceInfo?.ToString()),
                new KeyValuePair<string, string>("sdkPayInfo", sdkPayInfo?.ToString()),
                new KeyValuePair<string, string>("notifyUrl", notifyUrl?.ToString()),
                new KeyValuePair<string, string>("ext", ext?.ToString()),
                new KeyValuePair<string, string>("sign", sign?.ToString())
            };
            // typeof(CreateOrderResult) repeats T because the client takes the runtime type as a
            // separate argument; both must name the same type. Exceptions from InvokeAsync are not
            // caught here and reach the caller through this await.
            return await Client.InvokeAsync<CreateOrderResult>($"{InvokeKeyPrefix}/createorder", typeof(CreateOrderResult), invokeOption, webApiRequest);
        }

        /// <summary>
        /// ID:onesdkv2_server/iap/consumeorder<br/>
        /// api描述：消耗订单
        /// </summary>
        /// <param name="appId">appId</param>
        /// <param name="purchaseToken">purchaseToken</param>
        /// <param name="invokeOption">invokeOption</param>
        /// <returns></returns>
        public async Task<ApiResult> ConsumeOrderAsync(string appId, string purchaseToken, IInvokeOption invokeOption = null)
        {
            // Same guard as CreateOrderAsync: the RpcException ends up in the returned Task and no
            // request reaches the client.
            if (Client == null)
            {
                throw new RpcException("IRpcClient为空，请先初始化或者进行赋值");
            }
            // Consume, query and single supply all build this same request, an appId header plus
            // one purchaseToken form pair, and differ only in action key and result type.
            var webApiRequest = new WebApiRequest();
            webApiRequest.Method = HttpMethodType.Post;
            webApiRequest.Headers = new KeyValuePair<string, string>[]
            {
                new KeyValuePair<string, string>("appId", appId?.ToString())
            };
            webApiRequest.Querys = null;
            // Only purchaseToken goes in the body; a null token is sent as a null form value, with
            // no check here.
            webApiRequest.Forms = new KeyValuePair<string, string>[]
            {
                new KeyValuePair<string, string>("purchaseToken", purchaseToken?.ToString())
            };
            // Returns the shared ApiResult type, which YYBCancelPayAsync also returns, rather than
            // an action-specific result.
            return await Client.InvokeAsync<ApiResult>($"{InvokeKeyPrefix}/consumeorder", typeof(ApiResult), invokeOption, webApiRequest);
        }

        /// <summary>
        /// ID:onesdkv2_server/iap/queryorder<br/>
        /// api描述：查询订单
        /// </summary>
        /// <param name="appId">appId</param>
        /// <param name="purchaseToken">purchaseToken</param>
        /// <param name="invokeOption">invokeOption</param>
        /// <returns></returns>
        public async Task<QueryOrderResult> QueryOrderAsync(string appId, string purchaseToken, IInvokeOption invokeOption = null)
        {
            if (Client == null)
            {
                throw new RpcException("IRpcClient为空，请先初始化或者进行赋值");
            }
            // Request shape is identical to ConsumeOrderAsync; only the action key and result type
            // differ.
            var webApiRequest = new WebApiRequest();
            webApiRequest.Method = HttpMethodType.Post;
            webApiRequest.Headers = new KeyValuePair<string, string>[]
            {
                new KeyValuePair<string, string>("appId", appId?.ToString())
            };
            webApiRequest.Querys = null;
            webApiRequest.Forms = new KeyValuePair<string, string>[]
            {
                new KeyValuePair<string, string>("purchaseToken", purchaseToken?.ToString())
            };
            // The key resolves to "onesdkv2_server/iap/queryorder", and the reply is read as
            // QueryOrderResult.
            return await Client.InvokeAsync<QueryOrderResult>($"{InvokeKeyPrefix}/queryorder", typeof(QueryOrderResult), invokeOption, webApiRequest);
        }

        /// <summary>
        /// ID:onesdkv2_server/iap/querydisplayorderlist<br/>
        /// api描述：查询展示订单列表
        /// </summary>
        /// <param name="appId">appId</param>
        /// <param name="sessionToken">sessionToken</param>
        /// <param name="channelId">channelId</param>
        /// <param name="serverId">serverId</param>
        /// <param name="page">page</param>
        /// <param name="invokeOption">invokeOption</param>
        /// <returns></returns>
        public async Task<QueryDisplayOrderResult> QueryDisplayOrderListAsync(string appId, string sessionToken, string channelId, string serverId, int page, IInvokeOption invokeOption = null)
        {
            if (Client == null)
            {
                throw new RpcException("IRpcClient为空，请先初始化或者进行赋值");
            }
            // Identifies the listing by session, channel and server rather than by a purchase
            // token.
            var webApiRequest = new WebApiRequest();
            webApiRequest.Method = HttpMethodType.Post;
            webApiRequest.Headers = new KeyValuePair<string, string>[]
            {
                new KeyValuePair<string, string>("appId", appId?.ToString())
            };
            webApiRequest.Querys = null;
            // page is not range-checked; its int text goes out as is, so page 2 becomes "2" and 0
            // becomes "0". channelId and serverId are strings sent exactly as given.
            webApiRequest.Forms = new KeyValuePair<string, string>[]
            {
                new KeyValuePair<string, string>("sessionToken", sessionToken?.ToString()),
                new KeyValuePair<string, string>("channelId", channelId?.ToString()),
                new KeyValuePair<string, string>("serverId", serverId?.ToString()),
                new KeyValuePair<string, string>("page", page.ToString())
            };
            // The key ends in "querydisplayorderlist" while the result type is
            // QueryDisplayOrderResult; this pairing is what the client receives.
            return await Client.InvokeAsync<QueryDisplayOrderResult>($"{InvokeKeyPrefix}/querydisplayorderlist", typeof(QueryDisplayOrderResult), invokeOption, webApiRequest);
        }

        /// <summary>
        /// ID:onesdkv2_server/iap/verifysdkpaydata<br/>
        /// api描述：验证SDK数据返回的订单数据
        /// </summary>
        /// <param name="appId">appId</param>
        /// <param name="channel">渠道</param>
        /// <param name="payWay">支付方式</param>
        /// <param name="sdkPayResult">SDK支付数据</param>
        /// <param name="orderNo">订单编号</param>
        /// <param name="invokeOption">invokeOption</param>
        /// <returns></returns>
        public async Task<VerifySDKPayDataResult> VerifySDKPayDataAsync(string appId, string channel, string payWay, string sdkPayResult, string orderNo, IInvokeOption invokeOption = null)
        {
            if (Client == null)
            {
                throw new RpcException("IRpcClient为空，请先初始化或者进行赋值");
            }
            var webApiRequest = new WebApiRequest();
            webApiRequest.Method = HttpMethodType.Post;
            // Unlike the other calls, channel and payWay ride in the headers next to appId, so the
            // form body holds only the SDK payload and the order number.
            webApiRequest.Headers = new KeyValuePair<string, string>[]
            {
                new KeyValuePair<string, string>("appId", appId?.ToString()),
                new KeyValuePair<string, string>("channel", channel?.ToString()),
                new KeyValuePair<string, string>("payWay", payWay?.ToString())
            };
            webApiRequest.Querys = null;
            // sdkPayResult is sent verbatim as a single form value; any encoding of the SDK
            // payload is left to the caller.
            webApiRequest.Forms = new KeyValuePair<string, string>[]
            {
                new KeyValuePair<string, string>("sdkPayResult", sdkPayResult?.ToString()),
                new KeyValuePair<string, string>("orderNo", orderNo?.ToString())
            };
            // The key resolves to "onesdkv2_server/iap/verifysdkpaydata".
            return await Client.InvokeAsync<VerifySDKPayDataResult>($"{InvokeKeyPrefix}/verifysdkpaydata", typeof(VerifySDKPayDataResult), invokeOption, webApiRequest);
        }

        /// <summary>
        /// ID:onesdkv2_server/iap/verifysdkpaydatawithroleid<br/>
        /// api描述：验证SDK数据返回的订单数据(带本地角色Id)
        /// </summary>
        /// <param name="appId">appId</param>
        /// <param name="channel">渠道</param>
        /// <param name="payWay">支付方式</param>
        /// <param name="sdkPayResult">SDK支付数据</param>
        /// <param name="orderNo">订单编号</param>
        /// <param name="clientRoleId">客户端RoleId</param>
        /// <param name="invokeOption">invokeOption</param>
        /// <returns></returns>
        public async Task<VerifySDKPayDataResult> VerifySDKPayDataWithRoleIdAsync(string appId, string channel, string payWay, string sdkPayResult, string orderNo, string clientRoleId, IInvokeOption invokeOption = null)
        {
            if (Client == null)
            {
                throw new RpcException("IRpcClient为空，请先初始化或者进行赋值");
            }
            var webApiRequest = new WebApiRequest();
            webApiRequest.Method = HttpMethodType.Post;
            // Headers match VerifySDKPayDataAsync exactly; the request differs only by the extra
            // clientRoleId form pair and its own key.
            webApiRequest.Headers = new KeyValuePair<string, string>[]
            {
                new KeyValuePair<string, string>("appId", appId?.ToString()),
                new KeyValuePair<string, string>("channel", channel?.ToString()),
                new KeyValuePair<string, string>("payWay", payWay?.ToString())
            };
            webApiRequest.Querys = null;
            // clientRoleId is appended after orderNo; a null value is sent as a null form value.
            webApiRequest.Forms = new KeyValuePair<string, string>[]
            {
                new KeyValuePair<string, string>("sdkPayResult", sdkPayResult?.ToString()),
                new KeyValuePair<string, string>("orderNo", orderNo?.ToString()),
                new KeyValuePair<string, string>("clientRoleId", clientRoleId?.ToString())
            };
            // Shares VerifySDKPayDataResult with VerifySDKPayDataAsync, so callers can handle both
            // replies the same way.
            return await Client.InvokeAsync<VerifySDKPayDataResult>($"{InvokeKeyPrefix}/verifysdkpaydatawithroleid", typeof(VerifySDKPayDataResult), invokeOption, webApiRequest);
        }

        /// <summary>
        /// ID:onesdkv2_server/iap/supplyorder<br/>
        /// api描述：补充订单
        /// </summary>
        /// <param name="appId">appId</param>
        /// <param name="purchaseToken">purchaseToken</param>
        /// <param name="invokeOption">invokeOption</param>
        /// <returns></returns>
        public async Task<SupplyOrderResult> SupplyOrderAsync(string appId, string purchaseToken, IInvokeOption invokeOption = null)
        {
            if (Client == null)
            {
                throw new RpcException("IRpcClient为空，请先初始化或者进行赋值");
            }
            var webApiRequest = new WebApiRequest();
            webApiRequest.Method = HttpMethodType.Post;
            webApiRequest.Headers = new KeyValuePair<string, string>[]
            {
                new KeyValuePair<string, string>("appId", appId?.ToString())
            };
            webApiRequest.Querys = null;
            // Same single purchaseToken body as consume and query.
            webApiRequest.Forms = new KeyValuePair<string, string>[]
            {
                new KeyValuePair<string, string>("purchaseToken", purchaseToken?.ToString())
            };
            // The key "supplyorder" handles one token and returns SupplyOrderResult. Its plural
            // sibling below uses a different key and result type.
            return await Client.InvokeAsync<SupplyOrderResult>($"{InvokeKeyPrefix}/supplyorder", typeof(SupplyOrderResult), invokeOption, webApiRequest);
        }

        /// <summary>
        /// ID:onesdkv2_server/iap/supplyorders<br/>
        /// api描述：补充订单
        /// </summary>
        /// <param name="appId">appId</param>
        /// <param name="sessionToken">sessionToken</param>
        /// <param name="channelId">channelId</param>
        /// <param name="serverId">serverId</param>
        /// <param name="invokeOption">invokeOption</param>
        /// <returns></returns>
        public async Task<SupplyOrdersResult> SupplyOrdersAsync(string appId, string sessionToken, string channelId, string serverId, IInvokeOption invokeOption = null)
        {
            if (Client == null)
            {
                throw new RpcException("IRpcClient为空，请先初始化或者进行赋值");
            }
            var webApiRequest = new WebApiRequest();
            webApiRequest.Method = HttpMethodType.Post;
            webApiRequest.Headers = new KeyValuePair<string, string>[]
            {
                new KeyValuePair<string, string>("appId", appId?.ToString())
            };
            webApiRequest.Querys = null;
            // Identifies the target by session, channel and server, like
            // QueryDisplayOrderListAsync minus page, instead of by a purchaseToken.
            webApiRequest.Forms = new KeyValuePair<string, string>[]
            {
                new KeyValuePair<string, string>("sessionToken", sessionToken?.ToString()),
                new KeyValuePair<string, string>("channelId", channelId?.ToString()),
                new KeyValuePair<string, string>("serverId", serverId?.ToString())
            };
            // The key resolves to "onesdkv2_server/iap/supplyorders", read as SupplyOrdersResult.
            return await Client.InvokeAsync<SupplyOrdersResult>($"{InvokeKeyPrefix}/supplyorders", typeof(SupplyOrdersResult), invokeOption, webApiRequest);
        }

        /// <summary>
        /// ID:onesdkv2_server/iap/yybcancelpay<br/>
        /// api描述：应用宝取消支付
        /// </summary>
        /// <param name="appId">appId</param>
        /// <param name="purchaseToken">purchaseToken</param>
        /// <param name="sdkPayInfo">sdkPayInfo</param>
        /// <param name="invokeOption">invokeOption</param>
        /// <returns></returns>
        public async Task<ApiResult> YYBCancelPayAsync(string appId, string purchaseToken, string sdkPayInfo, IInvokeOption invokeOption = null)
        {
            if (Client == null)
            {
                throw new RpcException("IRpcClient为空，请先初始化或者进行赋值");
            }
            var webApiRequest = new WebApiRequest();
            webApiRequest.Method = HttpMethodType.Post;
            webApiRequest.Headers = new KeyValuePair<string, string>[]
            {
                new KeyValuePair<string, string>("appId", appId?.ToString())
            };
            webApiRequest.Querys = null;
            // Sends purchaseToken together with sdkPayInfo, the same form name CreateOrderAsync
            // uses for its SDK payment data.
            webApiRequest.Forms = new KeyValuePair<string, string>[]
            {
                new KeyValuePair<string, string>("purchaseToken", purchaseToken?.ToString()),
                new KeyValuePair<string, string>("sdkPayInfo", sdkPayInfo?.ToString())
            };
            // The key resolves to "onesdkv2_server/iap/yybcancelpay"; the reply is the shared
            // ApiResult.
            return await Client.InvokeAsync<ApiResult>($"{InvokeKeyPrefix}/yybcancelpay", typeof(ApiResult), invokeOption, webApiRequest);
        }
    }

    /// <summary>
    /// IapServerExtensions
    /// </summary>
    public static class IapServerExtensions
    {
        /// <summary>
        /// Same text as IapServer.InvokeKeyPrefix, but a separate constant, so editing one does not
        /// change the other.
        /// </summary>
        private const string InvokeKeyPrefix = "onesdkv2_server/iap";
    }
}
