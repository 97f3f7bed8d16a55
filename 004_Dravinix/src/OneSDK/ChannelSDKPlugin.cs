/*
 * Defines a calling-code country record and a static bridge that reads a channel id from a Java
 * singleton on Android. The static constructor looks up the Java instance once and logs any
 * failure. GetChannelId returns an empty string off Android or when that lookup left Plugin null;
 * otherwise it returns whatever Java getChannel yields.
 */
using System;
using UnityEngine;

namespace Dravinix.OneSDK
{
    /// <summary>
    /// Preserve marks the type and its constructor so that Unity's managed code stripping keeps
    /// them even without direct references.
    /// </summary>
    [UnityEngine.Scripting.Preserve]
    public class CallingCountryCodeInfo
    {
        public string IosCountryCode { get; set; }
        public string CountryName { get; set; }
        public string CallingCountryCode { get; set; }
        public string LocalizedCountryName { get; set; }

        [UnityEngine.Scripting.Preserve]
        public CallingCountryCodeInfo()
        {
        }
    }

    public static class ChannelSDKPlugin
    {
        private static readonly AndroidJavaObject Plugin;

        static ChannelSDKPlugin()
        {
            if (Application.platform != RuntimePlatform.Android)
                return;

            try
            {
                using (var pluginClass = new AndroidJavaClass("com.fenverix.onesdk.ChannelSDKPlugin"))
                {
                    Plugin = pluginClass.CallStatic<AndroidJavaObject>("getInstance");
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        public static string GetChannelId()
        {
            if (Application.platform != RuntimePlatform.Android)
                return string.Empty;

            if (Plugin == null)
                return string.Empty;
            // The Java value is returned even when it is null or empty; the warning is the only
            // signal, so callers must handle both.
            var channelId = Plugin.Call<string>("getChannel");
            if (string.IsNullOrEmpty(channelId))
            {
                Debug.LogWarning("ChannelSDKPlugin.GetChannelId: channelId is null or empty");
            }
            return channelId;
        }
    }
}
