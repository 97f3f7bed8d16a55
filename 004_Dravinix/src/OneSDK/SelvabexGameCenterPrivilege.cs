/*
 * Decides whether the game counts as launched from the Selvabex game center, and lets it open that
 * center. FromGameCenter first checks a date stamp in DravinixPlayerPrefs: once a launch from the
 * center is seen, today's local date is stored, so the answer stays true until the calendar day
 * changes. In the editor the SDK is never queried; SimFromGameCenter, persisted in PlayerPrefs,
 * decides the answer, and OpenGameCenter simply sets it to true. On a device, the Java singleton
 * obtained in the static constructor supplies the fromGameCenter flag.
 */
using System;
using UnityEngine;

namespace Dravinix.OneSDK
{
    /// <summary>
    /// SELVABEX 游戏中心权限。
    /// 使用方法：
    /// 1、如果登录方式为游戏中心登录，自动有权限。
    /// 2、其他登录方式，点击启动游戏直接开启游戏的话，需要调用OpenGameCenter打开游戏中心并返回拥有游戏中心启动权限。
    /// </summary>
    /// <example>
    /// <code>
    /// if(!SelvabexGameCenterPrivilege.FromGameCenter)
    /// {
    ///     SelvabexGameCenterPrivilege.OpenGameCenter()
    /// }
    /// </code>
    /// </example>
    public static class SelvabexGameCenterPrivilege
    {
        /// <summary>
        /// Null unless the Selvabex account type is supported; every use checks for null.
        /// </summary>
        private static readonly AndroidJavaObject SelvabexSDK;

        [MenuCheckedItem("Tools/Selvabex/FromGameCenter")]
        private static bool _simFromGameCenter;
        /// <summary>
        /// Records whether _simFromGameCenter has been loaded from PlayerPrefs, so the first read
        /// goes to storage and later reads use the field.
        /// </summary>
        private static bool _simFromGameCenterInitialized;

        static SelvabexGameCenterPrivilege()
        {
            if (OneSDKAndroidBinding.IsAccountTypeSupport(AccountType.Selvabex))
            {
                using var c = new AndroidJavaClass("com.fenverix.onesdk.SelvabexSDK");
                SelvabexSDK = c.CallStatic<AndroidJavaObject>("getInstance");
            }
        }

        public static void OpenGameCenter()
        {
            if (Application.isEditor)
            {
                SimFromGameCenter = true;
                return;
            }
            if (SelvabexSDK != null)
            {
                SelvabexSDK.Call("showGameCenter");
            }
        }

        public static bool FromGameCenter
        {
            get
            {
                // The stamp is the local date in yyyy-MM-dd form compared as a string, so it stops
                // matching after local midnight, and a change of device clock or time zone shifts
                // it.
                var today = DateTime.Now.ToString("yyyy-MM-dd");
                if (DravinixPlayerPrefs.GetString("SelvabexGameCenterTime", "") == today)
                {
                    return true;
                }
                if (Application.isEditor)
                {

                    if (Application.isEditor)
                    {
                        if (SimFromGameCenter)
                        {
                            DravinixPlayerPrefs.SetString("SelvabexGameCenterTime", today);
                            DravinixPlayerPrefs.Save();
                            return true;
                        }
                        return false;
                    }
                }

                if (SelvabexSDK != null && SelvabexSDK.Get<bool>("fromGameCenter"))
                {
                    DravinixPlayerPrefs.SetString("SelvabexGameCenterTime", today);
                    DravinixPlayerPrefs.Save();
                    return true;
                }

                return false;
            }
        }


        public static bool SimFromGameCenter
        {
            get
            {
                if (!_simFromGameCenterInitialized)
                {
                    _simFromGameCenter = PlayerPrefs.GetInt("Tools/Selvabex/FromGameCenter") != 0;
                    _simFromGameCenterInitialized = true;
                }
                return _simFromGameCenter;
            }
            set
            {
                // Writing only on the first set or on a real change avoids a PlayerPrefs.Save for
                // every repeated assignment; the first set always writes, even if it matches
                // storage, because the field was never loaded.
                if (!_simFromGameCenterInitialized || _simFromGameCenter != value)
                {
                    _simFromGameCenter = value;
                    _simFromGameCenterInitialized = true;
                    PlayerPrefs.SetInt("Tools/Selvabex/FromGameCenter", _simFromGameCenter ? 1 : 0);
                    PlayerPrefs.Save();
                }
            }
        }

    }
}
