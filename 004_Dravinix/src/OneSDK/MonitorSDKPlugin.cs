/*
 * Forwards monitoring events (init, app activation, registration, role creation and upgrade, and
 * payment) to a Java singleton on Android, and does nothing on other platforms. The static
 * constructor fetches the Java instance once, logging any failure. Each method calls the Java
 * method of matching name on that shared instance. Init also reports app activation right after
 * the Java init call.
 */
using System;
using UnityEngine;

namespace Dravinix.OneSDK
{
    public static class MonitorSDKPlugin
    {
        /// <summary>
        /// Java singleton, null off Android or after a failed lookup.
        /// </summary>
        private static readonly AndroidJavaObject Plugin;

        static MonitorSDKPlugin()
        {
            if (Application.platform != RuntimePlatform.Android)
                return;

            try
            {
                using (var pluginClass = new AndroidJavaClass("com.fenverix.onesdk.MonitorSDKPlugin"))
                {
                    Plugin = pluginClass.CallStatic<AndroidJavaObject>("getInstance");
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        public static void Init(string appId, string appName, string appChannel, bool debug)
        {
            if (Application.platform != RuntimePlatform.Android)
                return;

            Plugin.Call("init", appId, appName, appChannel, debug);
            
            // Activation follows init automatically, so calling AppActive again after Init issues
            // a second appActive call.
            AppActive();
        }

        public static void AppActive()
        {
            if (Application.platform != RuntimePlatform.Android)
                return;

            Plugin.Call("appActive");
        }

        public static void Register()
        {
            if (Application.platform != RuntimePlatform.Android)
                return;

            Plugin.Call("register");
        }

        public static void GameCreateRole(string roleName)
        {
            if (Application.platform != RuntimePlatform.Android)
                return;

            Plugin.Call("gameCreateRole", roleName);
        }

        public static void GameUpgradeRole(int level)
        {
            if (Application.platform != RuntimePlatform.Android)
                return;

            // The level is passed as a Java int and is not checked here.
            Plugin.Call("gameUpgradeRole", level);
        }

        public static void Pay(double amount)
        {
            if (Application.platform != RuntimePlatform.Android)
                return;

            // The amount is passed unchanged as a Java double; no rounding or currency is applied
            // here.
            Plugin.Call("pay", amount);
        }
    }
}
