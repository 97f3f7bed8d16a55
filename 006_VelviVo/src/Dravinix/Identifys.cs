// The game's own signed-in identity: the account token and role id from the login, and the device id (own code written from its users).
using UnityEngine;

namespace Dravinix
{
    public static class Identifys
    {
        public static string UserToken { get; private set; }
        public static string UserId { get; private set; }
        public static string UserIdMd5 { get; private set; }
        public static string DeviceId => SystemInfo.deviceUniqueIdentifier;

        public static void SetUserToken(string userToken, string roleId)
        {
            UserToken = userToken;
            UserId = roleId;
            UserIdMd5 = string.IsNullOrEmpty(roleId) ? null : Dravinix.OneSDK.MD5.GetMD5Hash(roleId);
        }
    }

    /// <summary>The Android side of the device: manifest meta-data and the device country. Off Android there is none.</summary>
    public static class Android
    {
        public static string GetMetaData(string key)
        {
            if (Application.platform != RuntimePlatform.Android) return string.Empty;
            try
            {
                using var player = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                using var activity = player.GetStatic<AndroidJavaObject>("currentActivity");
                using var pm = activity.Call<AndroidJavaObject>("getPackageManager");
                using var info = pm.Call<AndroidJavaObject>("getApplicationInfo", activity.Call<string>("getPackageName"), 128);
                using var meta = info.Get<AndroidJavaObject>("metaData");
                return meta?.Call<string>("getString", key) ?? string.Empty;
            }
            catch (System.Exception e)
            {
                Debug.LogException(e);
                return string.Empty;
            }
        }

        public static string GetCountry()
        {
            try { return System.Globalization.RegionInfo.CurrentRegion.TwoLetterISORegionName; }
            catch (System.ArgumentException) { return string.Empty; }
        }
    }
}
