/*
 * Reads a channel id from a Java singleton on Android; the static constructor fetches that
 * singleton once. GetChannelId returns an empty string off Android. On Android it returns the Java
 * value, or null when the lookup failed, and logs a warning whenever the result is null or empty.
 */
using System;
using UnityEngine;

namespace Dravinix.OneSDK
{
    public class HumeSDKPlugin
    {
        private static readonly AndroidJavaObject Plugin;

        static HumeSDKPlugin()
        {
            if (Application.platform != RuntimePlatform.Android)
                return;

            try
            {
                using (var pluginClass = new AndroidJavaClass("com.fenverix.onesdk.HumeSDKPlugin"))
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

            // Unlike ChannelSDKPlugin.GetChannelId, a missing Plugin here yields null rather than
            // an empty string.
            var channelId = Plugin != null ? Plugin.Call<string>("getChannel") : null;
            if (string.IsNullOrEmpty(channelId))
            {
                Debug.LogWarning("HumeSDKPlugin.GetChannelId: channelId is null or empty");
            }
            return channelId;
        }
    }
}
