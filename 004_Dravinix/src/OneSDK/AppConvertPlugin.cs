/*
 * Forwards app-conversion events (init, registration, purchases and custom events) from Unity to a
 * Java singleton on Android, and does nothing on other platforms. The static constructor fetches
 * the Java instance once. Each method then checks the platform and calls the matching Java method
 * on that shared instance.
 */
using System;
using UnityEngine;

namespace Dravinix.OneSDK
{
    public class AppConvertPlugin
    {
        /// <summary>
        /// Java-side singleton. It stays null off Android, and also on Android if the lookup in the
        /// static constructor threw.
        /// </summary>
        private static readonly AndroidJavaObject Plugin;

        static AppConvertPlugin()
        {
            if (Application.platform != RuntimePlatform.Android)
                return;

            // A failed lookup is logged rather than rethrown, so the static constructor itself
            // does not fail.
            try
            {
                // The using block disposes only the class handle once getInstance returns; the
                // returned instance is kept in Plugin.
                using (var pluginClass = new AndroidJavaClass("com.fenverix.onesdk.AppConvertPlugin"))
                {
                    Plugin = pluginClass.CallStatic<AndroidJavaObject>("getInstance");
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        public static void Init()
        {
            if (Application.platform != RuntimePlatform.Android)
                return;

            Plugin.Call("init");
        }

        public static void Register(string registerMethod, bool success = true)
        {
            if (Application.platform != RuntimePlatform.Android)
                return;

            Plugin.Call("register", registerMethod, success);
        }
        
        /// <summary>
        /// AndroidJavaObject.Call finds the Java method by name and argument types, so the order
        /// and types passed below must match the Java purchase signature.
        /// </summary>
        public static void Purchase(string contentType,
            string contentName,
            string contentId,
            int contentNumber,
            string paymentChannel,
            string currency,
            bool isSuccess,
            int currencyAmount,
            string ttOpenId = null)
        {
            if (Application.platform != RuntimePlatform.Android)
                return;

            Plugin.Call("purchase",
                contentType,
                contentName,
                contentId,
                contentNumber,
                paymentChannel,
                currency,
                isSuccess,
                currencyAmount,
                ttOpenId);
        }
        
        public static void CustomEvent(string eventName,
            System.Collections.Generic.Dictionary<string, object> eventValue)
        {
            if (Application.platform != RuntimePlatform.Android)
                return;

            // The dictionary becomes one JSON string before it crosses to Java. For example, a
            // single entry level=3 is sent as {"level":3}.
            var json = Newtonsoft.Json.JsonConvert.SerializeObject(eventValue);
            
            Plugin.Call("customEvent",
                eventName,
                json);
        }
    }
}
