/*
 * Wraps the Android RuStore review dialog in an awaitable call. The static constructor fetches the
 * Java singleton once, and only on Android. RequestReview goes through CallAsync, which gives
 * Helper.CallAsync a callback; that callback receives a call index and forwards the method name,
 * the index and the serialized parameter to the Java object. The awaited outcome comes back as a
 * OneSDKResult, and a TimeoutException becomes a result with CallSDKMethodTimeout instead of
 * propagating.
 */
using Cysharp.Threading.Tasks;
using Newtonsoft.Json;
using Serilog;
using System;
using UnityEngine;
using static Dravinix.OneSDK.OneSDKAndroidBinding;

namespace Dravinix.OneSDK
{
    public class RuStoreReview
    {
        private static readonly AndroidJavaObject Plugin;

        static RuStoreReview()
        {
            if (Application.platform != RuntimePlatform.Android)
            {
                return;
            }

            try
            {
                using var c = new AndroidJavaClass("com.fenverix.onesdk.RuStoreReview");
                Plugin = c.CallStatic<AndroidJavaObject>("getInstance");
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        /// <summary>
        /// 发起内部评价
        /// OneSDK会调用评价对话框并在评价完成后返回OneSDKResult对象。
        /// </summary>
        /// <see cref="OneSDKResult"/>
        public static async UniTask<OneSDKResult> RequestReview()
        {
            return await CallAsync("requestReview", null);
        }

        private static async UniTask<OneSDKResult> CallAsync(string method, object param, int timeoutMilliseconds = 0)
        {
            try
            {
                return await Helper.CallAsync(callIndex =>
                {
                    if (Application.platform == RuntimePlatform.Android)
                    {
                        // A string parameter passes through unchanged and any other object becomes
                        // JSON, so an anonymous object with rating 5 arrives as {"rating":5}; null
                        // stays null.
                        var s = param == null ? null : param as string ?? JsonConvert.SerializeObject(param);
                        Log.Debug("RuStoreReview CallAsync: {Method} {Param} {CallIndex}", method, param, callIndex);
                        Plugin.Call(method, callIndex, s);
                    }
                }, timeoutMilliseconds);
            }
            catch (TimeoutException te)
            {
                return new OneSDKResult(OneSDKErrorCode.CallSDKMethodTimeout, method + " " + te.Message);
            }
        }
    }
}
