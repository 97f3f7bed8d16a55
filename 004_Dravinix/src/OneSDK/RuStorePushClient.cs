/*
 * Static bridge to an Android push plugin, reached through one Java singleton. The static
 * constructor fetches that singleton through AndroidJavaClass once, and only on Android. Each
 * public method forwards a Java method name to CallAsync. CallAsync gives
 * OneSDKAndroidBinding.Helper.CallAsync a delegate that receives a call index and calls the Java
 * method with that index and the parameter, then awaits the OneSDKResult the helper returns. A
 * TimeoutException from the helper is turned into a CallSDKMethodTimeout result.
 */
using Cysharp.Threading.Tasks;
using Newtonsoft.Json;
using UnityEngine;


namespace Dravinix.OneSDK
{
    public static class RuStorePushClient
    {
        /// <summary>
        /// Stays null off Android or when the plugin lookup threw.
        /// </summary>
        static readonly AndroidJavaObject Plugin;

        static RuStorePushClient()
        {
            if (Application.platform != RuntimePlatform.Android) return;
            try
            {
                // The using block disposes only the class wrapper; the instance returned by
                // getInstance is kept in Plugin.
                using (AndroidJavaClass plugin = new AndroidJavaClass("com.fenverix.onesdk.OneSDKRuStorePushClient"))
                {
                    Plugin = plugin.CallStatic<AndroidJavaObject>("getInstance");
                }
            }
            catch (System.Exception error)
            {
                Debug.LogException(error);
            }
        }


        public static async UniTask<OneSDKResult> GetToken()
        {
            // Only GetToken returns an error result off Android. The topic methods still go
            // through the helper, and there the delegate skips the Java call.
            if (Application.platform != RuntimePlatform.Android)
            {
                return new OneSDKResult(OneSDKErrorCode.SDKMethodNotSupport, "GetToken is only supported on Android");
            }

            return await CallAsync("getToken", null);
        }

        public static async UniTask<OneSDKResult> SubscribeToTopic(string topic)
        {
            return await CallAsync("subscribeToTopic", topic);
        }

        public static async UniTask<OneSDKResult> UnsubscribeFromTopic(string topic)
        {
            return await CallAsync("unsubscribeFromTopic", topic);
        }

        private static async UniTask<OneSDKResult> CallAsync(string method, object param,
            int timeoutMilliseconds = 0)
        {
            try
            {
                return await OneSDKAndroidBinding.Helper.CallAsync(callIndex =>
                    {
                        // 安卓调用
                        if (Application.platform == RuntimePlatform.Android)
                        {
                            string paramJson = null;
                            // Strings are passed unchanged, so the topic "news" is sent as news
                            // and not as a quoted JSON string. Other objects are serialized to
                            // JSON, and a null param stays null.
                            if (param != null)
                                paramJson = param as string ?? JsonConvert.SerializeObject(param);
                            Serilog.Log.Debug("RustorePushClient CallAsync: {Method} {Param} {CallIndex}", method, param,
                                callIndex);
                            // The Java method receives the call index first and then the parameter
                            // text.
                            Plugin.Call(method, callIndex, paramJson);
                        }
                    }, timeoutMilliseconds, null
                );
            }
            catch (System.TimeoutException time)
            {
                // Only timeouts are caught; the message combines the method name with the
                // exception text.
                return new OneSDKResult(OneSDKErrorCode.CallSDKMethodTimeout, method + " " + time.Message);
            }
        }
    }
}
