/*
 * Bridges game code to a Java SDK layer on Android through Unity's AndroidJavaObject calls. The
 * static constructor creates a helper GameObject, registers it with the Java side as the receiver
 * of results, and keeps the current Unity activity in Plugin, which receives nearly every later
 * call. Account types and pay ways become Java plugin names through two lookup tables. Several
 * operations first ask Java whether that plugin supports the method, then go through CallAsync,
 * which serializes the parameters to JSON and awaits the helper's result for a call index. Off
 * Android, most public methods return false, null or a PlatformNotSupport result, or do nothing.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using Cysharp.Threading.Tasks;
using Newtonsoft.Json;
using Serilog;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace Dravinix.OneSDK
{
    public static class OneSDKAndroidBinding
    {
        /// <summary>
        /// Java activity object that nearly every call goes to. It is assigned only on Android, and
        /// only when both Java lookups in the static constructor succeed.
        /// </summary>
        private static readonly AndroidJavaObject Plugin;

        /// <summary>
        /// Created only on Android, in the static constructor. Its CallAsync runs a call action
        /// with a call index and returns the awaited OneSDKResult.
        /// </summary>
        [NotNull]
        public static readonly OneSDKBindingHelper Helper;

        /// java com.fenverix.onesdk.XXX

        // SDK 插件名称
        private static readonly Dictionary<AccountType, string> AccountTypePluginNameMap = new()
        {
            { AccountType.Facebook, "com.fenverix.onesdk.Facebook" },
            { AccountType.AppleId, "AppleId" },
            { AccountType.Google, "com.fenverix.onesdk.GoogleSignIn" },
            { AccountType.Huawei, "com.fenverix.onesdk.HuaweiUser" },
            { AccountType.Honor, "com.fenverix.onesdk.HonorUser" },
            { AccountType.Mi, "com.fenverix.onesdk.MiUser" },
            { AccountType.Oppo, "com.fenverix.onesdk.OppoUser" },
            { AccountType.Wechat, "com.fenverix.onesdk.Wechat" },
            { AccountType.QQ, "com.fenverix.onesdk.QQ" },
            { AccountType.Selvabex, "com.fenverix.onesdk.SelvabexUser" },
            { AccountType.YYB, "com.fenverix.onesdk.YYBUser" },
            { AccountType.Uc, "com.fenverix.onesdk.UcUser" },
            { AccountType.Lenovo, "com.fenverix.onesdk.LenovoUser" },
            { AccountType.Baidu, "com.fenverix.onesdk.BaiduUser" },
            { AccountType.Duoku, "com.fenverix.onesdk.DuokuUser" },
            { AccountType.Qihoo, "com.fenverix.onesdk.QihooUser" },
            { AccountType.Downjoy, "com.fenverix.onesdk.DownjoyUser" },
            { AccountType.VKID, "com.fenverix.onesdk.VKIDAuth" },
            { AccountType.AuthNumber, "com.fenverix.onesdk.AuthNumber" },
            { AccountType.Amazon, "com.fenverix.onesdk.AmazonLogin" },
            { AccountType.Meizu, "com.fenverix.onesdk.MeizuUser" },
        };

        // SDK 插件名称
        private static readonly Dictionary<PayWay, string> PayWayPluginNameMap = new()
        {
            { PayWay.Huawei, "com.fenverix.onesdk.HuaweiPay" },
            { PayWay.Honor, "com.fenverix.onesdk.HonorPay" },
            { PayWay.Mi, "com.fenverix.onesdk.MiPay" },
            { PayWay.Oppo, "com.fenverix.onesdk.OppoPay" },
            { PayWay.Selvabex, "com.fenverix.onesdk.SelvabexPay" },
            { PayWay.WechatPayV2, "com.fenverix.onesdk.WechatPay" },
            { PayWay.WechatPay, "com.fenverix.onesdk.WechatPay" },
            { PayWay.AliPay, "com.fenverix.onesdk.AliPay" },
            { PayWay.Google, "com.fenverix.onesdk.GoogleIab" },
            { PayWay.YYB, "com.fenverix.onesdk.YYBPay" },
            { PayWay.Uc, "com.fenverix.onesdk.UcPay" },
            { PayWay.Lenovo, "com.fenverix.onesdk.LenovoPay" },
            { PayWay.Baidu, "com.fenverix.onesdk.BaiduPay" },
            { PayWay.Duoku, "com.fenverix.onesdk.DuokuPay" },
            { PayWay.Qihoo, "com.fenverix.onesdk.QihooPay" },
            { PayWay.Downjoy, "com.fenverix.onesdk.DownjoyPay" },
            { PayWay.RuStore, "com.fenverix.onesdk.RuStoreIap" },
            { PayWay.Samsung, "com.fenverix.onesdk.SamsungIap" },
            { PayWay.Meizu, "com.fenverix.onesdk.MeizuPay" },
            { PayWay.Amazon, "com.fenverix.onesdk.AmazonPay" },
        };

        /// <summary>
        /// Runs once, on the first use of the class. Off Android it leaves Helper and Plugin unset,
        /// which is why every member that touches Java repeats the platform check.
        /// </summary>
        static OneSDKAndroidBinding()
        {
            if (Application.platform != RuntimePlatform.Android)
            {
                return;
            }

            // The helper must exist before registration, because its GameObject name is what the
            // Java side is given as the target for results.
            Helper = OneSDKBindingHelper.CreateInst();
            try
            {
                // Hands the Java message handler the receiver object's name plus the result and
                // callback method names, so replies to later calls can be addressed to this
                // helper.
                var messageHandleClass = new AndroidJavaClass("com.fenverix.onesdk.MessageHandle");
                messageHandleClass.CallStatic(method: "registerResultCallback",
                    Helper.gameObject.name,
                    OneSDKBindingHelper.ResultMethodName,
                    OneSDKBindingHelper.CallbackMethodName);

                // The disposable UnityPlayer class handle is needed only to read the current
                // activity. The activity itself outlives it in Plugin.
                using var unityPlayerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                Plugin = unityPlayerClass.GetStatic<AndroidJavaObject>("currentActivity");
            }
            catch (Exception e)
            {
                // A failure here is logged rather than rethrown, so the type still finishes
                // initializing. If the exception comes before the assignment, Plugin stays
                // unassigned.
                Debug.LogException(e);
            }
        }

        /// <summary>
        ///     初始化SDK插件
        /// </summary>
        /// <param name="param"></param>
        public static void Init(Dictionary<string, string> param)
        {
            if (Application.platform != RuntimePlatform.Android)
            {
                return;
            }

            // The whole dictionary travels as one JSON string. The null argument fills the
            // position that other calls use for the plugin name.
            var paramStr = JsonConvert.SerializeObject(param);
            Plugin.Call(method: "init", null, paramStr);
        }

        /// <summary>
        ///     本地验证登录凭证
        ///     Android 平台不需要本地验证，所以直接返回成功
        /// </summary>
        /// <param name="loginCredential"></param>
        /// <returns></returns>
        [Obsolete]
        public static UniTask<OneSDKResult> IsCredentialValid(LoginCredential loginCredential)
        {
            // Always reports success, with no Java call and no platform check.
            return UniTask.FromResult(OneSDKResult.SuccessResult);
        }

        /// <summary>
        ///     执行登录
        /// </summary>
        /// <param name="param"></param>
        /// <param name="accountType"></param>
        /// <param name="cancellationTokenSource"></param>
        /// <returns></returns>
        public static async UniTask<OneSDKResult> Login(AccountType accountType, Dictionary<string, string> param,
            CancellationTokenSource cancellationTokenSource = null)
        {
            // No support check is made before this call. The -1 timeout is passed to the helper
            // unchanged, unlike the default of 0 used by most calls. The caller's token source is
            // forwarded so the wait can be cancelled.
            return await CallAsync(
                GetAccountTypePluginName(accountType),
                method: "login",
                param,
                timeoutMilliseconds: -1,
                cancellationTokenSource: cancellationTokenSource
            );
        }

        /// <summary>
        ///     登出
        /// </summary>
        /// <param name="accountType"></param>
        /// <param name="param"></param>
        /// <returns></returns>
        public static async UniTask<OneSDKResult> Logout(AccountType accountType, Dictionary<string, string> param)
        {
            // The checks run in order: platform first, so IsMethodSupport never reaches Java off
            // Android; then Java is asked whether this plugin implements logout; only then is the
            // awaited call made.
            var pluginName = GetAccountTypePluginName(accountType);
            if (Application.platform != RuntimePlatform.Android)
            {
                return new OneSDKResult(OneSDKErrorCode.PlatformNotSupport, "当前平台不支持");
            }

            if (!IsMethodSupport(pluginName: pluginName, method: "logout"))
            {
                return new OneSDKResult(OneSDKErrorCode.SDKMethodNotSupport, "当前渠道不支持登出");
            }

            return await CallAsync(pluginName, method: "logout", param);
        }

        /// <summary>
        ///     切换登录
        /// </summary>
        /// <param name="accountType"></param>
        /// <param name="param"></param>
        /// <returns></returns>
        public static async UniTask<OneSDKResult> SwitchLogin(AccountType accountType, Dictionary<string, string> param)
        {
            // Uses the same three-step guard as Logout, with its own not-supported message.
            var pluginName = GetAccountTypePluginName(accountType);
            if (Application.platform != RuntimePlatform.Android)
            {
                return new OneSDKResult(OneSDKErrorCode.PlatformNotSupport, "当前平台不支持");
            }

            if (!IsMethodSupport(pluginName: pluginName, method: "switchLogin"))
            {
                return new OneSDKResult(OneSDKErrorCode.SDKMethodNotSupport, "当前渠道不支持切换登录");
            }

            return await CallAsync(pluginName, method: "switchLogin", param);
        }

        /// <summary>
        ///     提交额外数据
        /// </summary>
        /// <param name="accountType"></param>
        /// <param name="param"></param>
        /// <returns></returns>
        public static async UniTask<OneSDKResult> SubmitExtraData(AccountType accountType, SDKRoleInfo param)
        {
            if (Application.platform != RuntimePlatform.Android)
            {
                return new OneSDKResult(OneSDKErrorCode.PlatformNotSupport, "当前平台不支持");
            }

            var pluginName = GetAccountTypePluginName(accountType);
            // An account type with no plugin name is rejected here before Java is queried. It is
            // reported as method-not-supported, not as an unknown type.
            if (pluginName == null || !IsMethodSupport(pluginName: pluginName, method: "submitExtraData"))
            {
                return new OneSDKResult(OneSDKErrorCode.SDKMethodNotSupport, "当前渠道不支持提交额外数据");
            }

            // SDKRoleInfo is not a string, so CallAsync serializes it to JSON before it crosses to
            // Java.
            return await CallAsync(pluginName, method: "submitExtraData", param);
        }

        /// <summary>
        ///     1.0 4399 代码兼容, 获取sdk订单id, 给sdk用, 比如4399 需要拉起sdk支付界面
        /// </summary>
        /// <param name="payWay"></param>
        /// <returns></returns>
        public static UniTask<string> GetSDKPayInfo(PayWay payWay)
        {
            // Makes a synchronous Java call and wraps the result in an already-completed UniTask.
            // The result is null off Android or for a pay way with no plugin name.
            string orderId = null;
            var pluginName = GetPayWayPluginName(payWay);
            if (Application.platform == RuntimePlatform.Android && pluginName != null)
            {
                orderId = Plugin.Call<string>(methodName: "getSDKPayInfo", pluginName);
            }

            return UniTask.FromResult(orderId);
        }

        /// <summary>
        ///     执行支付
        /// </summary>
        /// <param name="payWay"></param>
        /// <param name="param"></param>
        /// <returns></returns>
        public static async UniTask<OneSDKResult> Pay(PayWay payWay, Dictionary<string, string> param)
        {
            // 1000 * 60 * 2 = 120000 milliseconds, a two-minute timeout. On timeout, CallAsync
            // returns CallSDKMethodTimeout with "pay" prefixed to the message. No support check
            // precedes the call.
            return await CallAsync(
                GetPayWayPluginName(payWay),
                method: "pay",
                param,
                1000 * 60 * 2
            );
        }

        /// <summary>
        ///     请求商品信息
        /// </summary>
        /// <param name="payWay"></param>
        /// <param name="param"></param>
        /// <returns></returns>
        public static async UniTask<OneSDKResult> RequestProduct(PayWay payWay, Dictionary<string, string> param)
        {
            if (Application.platform != RuntimePlatform.Android)
            {
                return new OneSDKResult(OneSDKErrorCode.PlatformNotSupport, "当前平台不支持");
            }

            var pluginName = GetPayWayPluginName(payWay);
            // The plugin name may be null for an unmapped pay way; it is still passed to the Java
            // support query as is.
            if (!IsMethodSupport(pluginName: pluginName, method: "requestProduct"))
            {
                return new OneSDKResult(OneSDKErrorCode.SDKMethodNotSupport, "当前渠道不支持查询商品信息");
            }

            return await CallAsync(pluginName, method: "requestProduct", param);
        }

        /// <summary>
        /// Follows the same guard order as RequestProduct: platform, then Java support for
        /// consumeOrder, then the awaited call.
        /// </summary>
        public static async UniTask<OneSDKResult> ConsumeOrder(PayWay payWay, Dictionary<string, string> param)
        {
            if (Application.platform != RuntimePlatform.Android)
            {
                return new OneSDKResult(OneSDKErrorCode.PlatformNotSupport, "当前平台不支持");
            }

            var pluginName = GetPayWayPluginName(payWay);
            if (!IsMethodSupport(pluginName: pluginName, method: "consumeOrder"))
            {
                return new OneSDKResult(OneSDKErrorCode.SDKMethodNotSupport, "当前渠道不支持消耗订单");
            }

            return await CallAsync(pluginName, method: "consumeOrder", param);
        }

        /// <summary>
        /// Follows the same guard order, checking Java support for queryUncompletedOrders.
        /// </summary>
        public static async UniTask<OneSDKResult> QueryUncompletedOrders(PayWay payWay, Dictionary<string, string> param)
        {
            if (Application.platform != RuntimePlatform.Android)
            {
                return new OneSDKResult(OneSDKErrorCode.PlatformNotSupport, "当前平台不支持");
            }

            var pluginName = GetPayWayPluginName(payWay);
            if (!IsMethodSupport(pluginName: pluginName, method: "queryUncompletedOrders"))
            {
                return new OneSDKResult(OneSDKErrorCode.SDKMethodNotSupport, "当前渠道不支持查询未完结订单");
            }

            return await CallAsync(pluginName, method: "queryUncompletedOrders", param);
        }

        /// <summary>
        /// Lets callers test in advance the exact condition that QueryUncompletedOrders checks,
        /// without making the call.
        /// </summary>
        public static bool SupportQueryUncompletedOrder(PayWay payWay)
        {
            var pluginName = GetPayWayPluginName(payWay);
            return Application.platform == RuntimePlatform.Android && IsMethodSupport(
                pluginName: pluginName,
                method: "queryUncompletedOrders"
            );
        }

        private static bool IsMethodSupport(string pluginName, string method)
        {
            // The && short-circuits, so Java is queried only on Android. The answer comes entirely
            // from the Java isMethodSupport method for this plugin and method name pair.
            return Application.platform == RuntimePlatform.Android && Plugin.Call<bool>(
                methodName: "isMethodSupport",
                pluginName,
                method
            );
        }

        private static bool IsPluginSupport(string pluginName)
        {
            // Null, empty or whitespace names, including the null that unmapped enum values
            // produce, return false without crossing into Java.
            if (string.IsNullOrWhiteSpace(pluginName))
            {
                return false;
            }

            return Application.platform == RuntimePlatform.Android && Plugin.Call<bool>(
                methodName: "isPluginSupport",
                pluginName
            );
        }

        /// <summary>
        /// Returns true only when the type has a plugin name and Java reports that plugin as
        /// present.
        /// </summary>
        public static bool IsAccountTypeSupport(AccountType accountType)
        {
            var pluginName = GetAccountTypePluginName(accountType);
            return IsPluginSupport(pluginName);
        }

        public static bool IsPayWaySupport(PayWay payWay)
        {
            var pluginName = GetPayWayPluginName(payWay);
            return IsPluginSupport(pluginName);
        }

        /// <summary>
        /// Returns true only when the Java exit call has actually been made.
        /// </summary>
        public static bool Exit(Dictionary<string, string> param = null)
        {
            if (Application.platform != RuntimePlatform.Android)
            {
                return false;
            }

            // Passes no plugin name, so the support question is put to the activity-level exit
            // method.
            if (IsMethodSupport(pluginName: null, method: "exit"))
            {
                Debug.Log("Exit Method Support");
                // A null param is sent as null, not as the JSON text "null".
                var paramStr = param == null ? null : JsonConvert.SerializeObject(param);
                Plugin.Call(method: "exit", null, paramStr);
                return true;
            }

            Debug.Log("Exit Method Not Support");
            return false;
        }

        public static bool IsAppInstalled(string packageName)
        {
            // The package name is passed to Java unchanged. The result is always false off
            // Android.
            return Application.platform == RuntimePlatform.Android && Plugin.Call<bool>(
                methodName: "isAppInstalled",
                packageName
            );
        }

        /// <summary>
        /// This is the shared path for plugin calls. Helper.CallAsync invokes the lambda with a
        /// call index, and the lambda calls the named Java method on the activity with the plugin
        /// name, the index and the parameter text. Only TimeoutException is turned into a result;
        /// any other exception reaches the caller.
        /// </summary>
        private static async UniTask<OneSDKResult> CallAsync(string pluginName, string method, object param,
            int timeoutMilliseconds = 0, CancellationTokenSource cancellationTokenSource = null)
        {
            if (Application.platform != RuntimePlatform.Android)
            {
                return new OneSDKResult(OneSDKErrorCode.PlatformNotSupport, "当前平台不支持");
            }

            try
            {
                return await Helper.CallAsync(
                    callIndex =>
                    {
                        // A null param stays null, a string is sent unchanged, and anything else
                        // is serialized. For example, a dictionary holding a=1 becomes the text
                        // {"a":"1"}.
                        var paramStr = param == null ? null : param as string ?? JsonConvert.SerializeObject(param);
                        Log.Debug("OneSDKAndroidBinding {Plugin} CallAsync: {Method} {Param} {CallIndex}", pluginName,
                            method, param, callIndex);
                        Plugin.Call(method, pluginName, callIndex,
                            paramStr); // java 的动态类型 Dynamic 对应 c#的 dynamic 可能不行
                    },
                    timeoutMilliseconds,
                    cancellationTokenSource
                );
            }
            catch (TimeoutException e)
            {
                // The method name is prefixed to the exception text, for example "logout "
                // followed by the timeout message.
                return new OneSDKResult(OneSDKErrorCode.CallSDKMethodTimeout, method + " " + e.Message);
            }
        }

        /// <summary>
        /// Overload for Java objects other than the activity. The call carries only the index and
        /// the JSON, with no plugin name, and no cancellation source is accepted.
        /// </summary>
        private static async UniTask<OneSDKResult> CallAsync(AndroidJavaObject javaObject, string method, object param,
            int timeoutMilliseconds = 0)
        {
            try
            {
                if (Application.platform != RuntimePlatform.Android)
                {
                    return new OneSDKResult(OneSDKErrorCode.PlatformNotSupport, "当前平台不支持");
                }

                return await Helper.CallAsync(
                    callIndex =>
                    {
                        // Unlike the other overload, this one always serializes, so a null param
                        // becomes the JSON text "null".
                        var paramStr = JsonConvert.SerializeObject(param);
                        Log.Debug("OneSDKAndroidBinding CallAsync: {Method} {Param} {CallIndex}", method, param, callIndex);
                        javaObject.Call(method, callIndex, paramStr);
                    },
                    timeoutMilliseconds
                );
            }
            catch (TimeoutException e)
            {
                return new OneSDKResult(OneSDKErrorCode.CallSDKMethodTimeout, method + " " + e.Message);
            }
        }

        private static string GetAccountTypePluginName(AccountType loginType)
        {
            // GetValueOrDefault returns null for an enum value that has no entry in the table.
            return AccountTypePluginNameMap.GetValueOrDefault(loginType);
        }

        private static string GetPayWayPluginName(PayWay payWay)
        {
            return PayWayPluginNameMap.GetValueOrDefault(payWay);
        }

        /// <summary>
        ///     ru store 取消订单
        /// </summary>
        /// <param name="purchaseId"></param>
        /// <returns></returns>
        public static async UniTask<OneSDKResult> CancelTwoStepPurchase(string purchaseId)
        {
            // Gets the Java singleton through a static getInstance call instead of going through
            // Plugin.
            var plugin = new AndroidJavaClass("com.fenverix.onesdk.RuStoreIap")
                .CallStatic<AndroidJavaObject>("getInstance");
            // The purchase id goes as a one-entry JSON object through the object overload, with
            // the default timeout of 0.
            return await CallAsync(plugin, "cancelTwoStepPurchase", new Dictionary<string, string>
            {
                { "purchaseId", purchaseId }
            });
        }

        /// <summary>
        ///     是否广告已加载完毕，这将允许您调用 显示视频广告
        /// </summary>
        /// <param name="param"></param>
        public static bool IsRewardVideoAdLoaded(Dictionary<string, string> param = null)
        {
            if (Application.platform != RuntimePlatform.Android)
            {
                return false;
            }

            // The call goes straight to the activity with a null plugin slot. The optional
            // parameters are sent as JSON, or as null when absent.
            return Plugin.Call<bool>(
                methodName: "isVideoAdLoaded",
                null,
                param != null ? JsonConvert.SerializeObject(param) : null
            );
        }

        /// <summary>
        ///     展示广告视频
        /// </summary>
        /// <param name="param"></param>
        public static void ShowRewardVideoAd(Dictionary<string, string> param = null)
        {
            if (Application.platform != RuntimePlatform.Android)
            {
                return;
            }

            // Fire-and-forget: nothing reports back here whether the ad was shown.
            Plugin.Call(method: "showVideoAd", null, param != null ? JsonConvert.SerializeObject(param) : null);
        }

        /// <summary>
        ///     加载视频广告
        /// </summary>
        /// <param name="param"></param>
        public static void LoadRewardVideoAd(Dictionary<string, string> param = null)
        {
            if (Application.platform != RuntimePlatform.Android)
            {
                return;
            }

            // Fire-and-forget like ShowRewardVideoAd. Use IsRewardVideoAdLoaded to learn when
            // loading has finished.
            Plugin.Call(method: "loadVideoAd", null, param != null ? JsonConvert.SerializeObject(param) : null);
        }

        /// <summary>
        ///     设置开发者自定义参数，用于后台广告ssv验证
        /// </summary>
        /// <param name="param"></param>
        public static void SetAdUserId(Dictionary<string, string> param = null)
        {
            if (Application.platform != RuntimePlatform.Android)
            {
                return;
            }

            // The user id travels inside the JSON parameters; this method adds no key of its own.
            Plugin.Call(method: "setAdUserId", null, param != null ? JsonConvert.SerializeObject(param) : null);
        }
    }
}
