/*
 * Public entry point that game code calls for SDK initialization, login, payment, orders, exit,
 * installed-app checks and rewarded ads. Almost every method forwards to OneSDKAndroidBinding,
 * most with the argument order swapped so the dictionary comes first and the account type or pay
 * way second. Platform checks, plugin lookup, support checks and timeouts all happen in that
 * binding. Results pass back unchanged, except that IsCredentialValid reduces its result to a
 * bool. The only local logic is GetDeviceInfo, which reads Unity SystemInfo properties by
 * reflection into a JSON object, plus some logging.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Cysharp.Threading.Tasks;
using Newtonsoft.Json;
using Serilog;

namespace Dravinix.OneSDK
{
    public static class OneSDKBinding
    {
        /// <summary>
        ///     初始化SDK插件
        ///     如果初始化失败则游戏不能正常运行
        /// </summary>
        /// <param name="param"></param>
        public static void Init(Dictionary<string, string> param)
        {
            // The log entry is written before forwarding, so an init attempt is recorded even if
            // the Java call then throws.
            Log.Information("OneSDKBinding.Init");
            OneSDKAndroidBinding.Init(param);
        }

        /// <summary>
        ///     执行本地 loginCredential 本地验证， 获取在SDKLogin里面生成的Facebook 的Token
        /// </summary>
        /// <param name="loginCredential"></param>
        /// <returns></returns>
        [Obsolete]
        public static async UniTask<bool> IsCredentialValid(LoginCredential loginCredential)
        {
            // The Android binding always returns success, so this always yields true.
            var result = await OneSDKAndroidBinding.IsCredentialValid(loginCredential);
            return result.Success;
        }

        /// <summary>
        ///     执行登录
        /// </summary>
        /// <param name="param"></param>
        /// <param name="accountType"></param>
        /// <param name="cancellationTokenSource"></param>
        /// <returns></returns>
        public static async UniTask<OneSDKResult> Login(
            Dictionary<string, string> param,
            AccountType accountType,
            CancellationTokenSource cancellationTokenSource = null)
        {
            // The token source is forwarded so the caller can stop waiting for a login that has no
            // finite timeout.
            return await OneSDKAndroidBinding.Login(accountType, param, cancellationTokenSource)
                ;
        }

        /// <summary>
        ///     执行登出
        /// </summary>
        /// <param name="param"></param>
        /// <param name="accountType"></param>
        /// <returns></returns>
        public static async UniTask<OneSDKResult> Logout(Dictionary<string, string> param,
            AccountType accountType)
        {
            return await OneSDKAndroidBinding.Logout(accountType, param);
        }

        /// <summary>
        ///     执行切换登录
        /// </summary>
        /// <param name="param"></param>
        /// <param name="accountType"></param>
        /// <returns></returns>
        public static async UniTask<OneSDKResult> SwitchLogin(Dictionary<string, string> param,
            AccountType accountType)
        {
            return await OneSDKAndroidBinding.SwitchLogin(accountType, param);
        }

        /// <summary>
        ///     提交额外数据
        /// </summary>
        /// <param name="roleInfo"></param>
        /// <param name="accountType"></param>
        /// <returns></returns>
        public static async UniTask<OneSDKResult> SubmitExtraData(SDKRoleInfo roleInfo,
            AccountType accountType)
        {
            // The role info is serialized to JSON further down, not here.
            return await OneSDKAndroidBinding.SubmitExtraData(accountType, roleInfo);
        }

        /// <summary>
        ///     1.0 4399 代码兼容, 获取 sdk 订单id, 给 sdk 用, 比如4399 需要拉起sdk支付界面
        /// </summary>
        /// <param name="payWay"></param>
        /// <returns></returns>
        [Obsolete]
        public static async UniTask<string> GetSDKPayInfo(PayWay payWay)
        {
            // Awaits an already-completed task. The string is null off Android or for a pay way
            // with no plugin name.
            return await OneSDKAndroidBinding.GetSDKPayInfo(payWay);
        }

        /// <summary>
        ///     执行订单支付
        /// </summary>
        /// <param name="param"></param>
        /// <param name="payWay"></param>
        /// <returns></returns>
        public static async UniTask<OneSDKResult> Pay(Dictionary<string, string> param, PayWay payWay)
        {
            // The binding applies a two-minute timeout and makes no support check first.
            return await OneSDKAndroidBinding.Pay(payWay, param);
        }

        /// <summary>
        ///     请求SDK商品信息
        /// </summary>
        /// <param name="param"></param>
        /// <param name="payWay"></param>
        /// <returns></returns>
        public static async UniTask<OneSDKResult> RequestProduct(Dictionary<string, string> param,
            PayWay payWay)
        {
            return await OneSDKAndroidBinding.RequestProduct(payWay, param);
        }

        /// <summary>
        ///     消耗SDK订单，只有调用完此方法，游戏才能允许继续获取SDK商品
        /// </summary>
        /// <param name="param"></param>
        /// <param name="payWay"></param>
        /// <returns></returns>
        public static async UniTask<OneSDKResult> ConsumeOrder(Dictionary<string, string> param, PayWay payWay)
        {
            // The binding first asks Java whether the plugin supports consumeOrder. If not, it
            // returns SDKMethodNotSupport.
            return await OneSDKAndroidBinding.ConsumeOrder(payWay, param);
        }

        /// <summary>
        ///     查询SDK未完结订单
        /// </summary>
        /// <param name="payWay"></param>
        /// <returns></returns>
        public static async UniTask<OneSDKResult> QueryUncompletedOrders(PayWay payWay)
        {
            // Passes an empty dictionary rather than null, so Java receives the JSON text {}
            // instead of a null parameter.
            return await QueryUncompletedOrders(new Dictionary<string, string>(), payWay);
        }

        public static async UniTask<OneSDKResult> QueryUncompletedOrders(Dictionary<string, string> param,
            PayWay payWay)
        {
            // The @ in {@Param} asks Serilog to capture the dictionary as structured data.
            Log.Debug("OneSDKBinding QueryUncompletedOrders PayWay: {PayWay}, Param: {@Param}", payWay, param);
            return await OneSDKAndroidBinding.QueryUncompletedOrders(payWay, param);
        }

        public static bool SupportQueryUncompletedOrder(PayWay payWay)
        {
            // Returns false off Android, and also when Java reports the method as missing.
            return OneSDKAndroidBinding.SupportQueryUncompletedOrder(payWay);
        }

        /// <summary>
        ///     检查账号类型渠道是否存在
        /// </summary>
        /// <param name="accountType"></param>
        /// <returns></returns>
        public static bool IsAccountTypeSupport(AccountType accountType)
        {
            // Returns false for an account type with no plugin name, without asking Java.
            return OneSDKAndroidBinding.IsAccountTypeSupport(accountType);
        }

        /// <summary>
        ///     检查支付渠道是否存在
        /// </summary>
        /// <param name="payWay"></param>
        /// <returns></returns>
        public static bool IsPayWaySupport(PayWay payWay)
        {
            return OneSDKAndroidBinding.IsPayWaySupport(payWay);
        }

        public static bool Exit(Dictionary<string, string> param = null)
        {
            // Returns true only when the Java exit call was made. Otherwise the caller has to
            // handle quitting itself.
            return OneSDKAndroidBinding.Exit(param);
        }

        /// <summary>
        ///     检查应用是否已安装
        /// </summary>
        /// <param name="packageName"></param>
        /// <returns></returns>
        public static bool IsAppInstalled(string packageName)
        {
            return OneSDKAndroidBinding.IsAppInstalled(packageName);
        }

        /// <summary>
        /// Reads every public static property of UnityEngine.SystemInfo through reflection, so
        /// properties the engine adds later appear automatically unless a filter catches them. The
        /// result is one JSON object of name-value pairs. For example, deviceModel is kept, while
        /// supportsInstancing is dropped by the "supports" prefix rule.
        /// </summary>
        public static string GetDeviceInfo()
        {
            var properties = typeof(UnityEngine.SystemInfo).GetProperties(
                System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static);
            var deviceInfo = new Dictionary<string, object>();
            var excludedProperties = new List<string>
            {
                "batteryStatus", "batteryLevel", "maxTextureArraySlices", "maxCubemapSize", "maxAnisotropyLevel",
                "maxTexture3DSize", "maxTextureSize", "graphicsMemorySize", "graphicsMultiThreaded",
                "graphicsUVStartsAtTop", "hasDynamicUniformArrayIndexingInFragmentShaders",
                "hasHiddenSurfaceRemovalOnGPU", "hasMipMaxLevel", "hdrDisplaySupportFlags", "computeSubGroupSize",
                "constantBufferOffsetAlignment", "systemMemorySize", "unsupportedIdentifier", "usesLoadStoreActions",
                "usesReversedZBuffer"
            };
            foreach (var property in properties)
            {
                // A property is skipped when its name starts with "supports" or "supported",
                // contains "ComputeWorkGroupSize", or appears exactly in the list. All of these
                // checks are case-sensitive.
                if (property.Name.StartsWith("supports")
                    || property.Name.StartsWith("supported")
                    || property.Name.Contains("ComputeWorkGroupSize")
                    || excludedProperties.Contains(property.Name)
                   )
                {
                    continue;
                }

                // The null instance works because the properties are static. Each value is read at
                // the moment of the call, not cached.
                var value = property.GetValue(null, null);
                deviceInfo[property.Name] = value;
            }

            // Newtonsoft writes enum values such as deviceType as numbers under default settings.
            return JsonConvert.SerializeObject(deviceInfo);
        }

        /// <summary>
        ///     是否广告已加载完毕，这将允许您调用 显示视频广告
        /// </summary>
        /// <param name="param"></param>
        public static bool IsRewardVideoAdLoaded(Dictionary<string, string> param = null)
        {
            // Returns false off Android, without querying Java.
            return OneSDKAndroidBinding.IsRewardVideoAdLoaded(param);
        }

        /// <summary>
        ///     展示广告视频
        /// </summary>
        /// <param name="param"></param>
        public static void ShowRewardVideoAd(Dictionary<string, string> param = null)
        {
            OneSDKAndroidBinding.ShowRewardVideoAd(param);
        }

        /// <summary>
        ///     加载视频广告
        /// </summary>
        /// <param name="param"></param>
        public static void LoadRewardVideoAd(Dictionary<string, string> param = null)
        {
            OneSDKAndroidBinding.LoadRewardVideoAd(param);
        }


        /// <summary>
        ///     用户ID，如果您没有用户ID的 系统, 则使用设备Android ID, 用于后台广告ssv验证
        /// </summary>
        /// <param name="param"></param>
        public static void SetAdUserId(Dictionary<string, string> param = null)
        {
            // The binding sends these parameters as JSON, or null when absent.
            OneSDKAndroidBinding.SetAdUserId(param);
        }
    }
}
