// Stand-in for the Tapjoy Unity SDK: never connects, so no placement ever has content; sends nothing.
using System;
using UnityEngine;

namespace TapjoyUnity
{
    public static class Tapjoy
    {
        public static event Action OnConnectSuccess;
        public static event Action OnConnectFailure;

        /// <summary>
        /// Fixed false here, and the connect events are never raised. The real SDK reports true
        /// after Connect succeeds.
        /// </summary>
        public static bool IsConnected => false;

        public static void SetDebugEnabled(bool enabled) { }
        public static void Connect(string sdkKey) { }
        public static void SetUserID(string userId) { }
        public static void SetCurrencyMultiplier(float multiplier) { }
    }

    public class TJPlacement
    {
        public static event Action<TJPlacement> OnContentReady;
        public static event Action<TJPlacement> OnContentDismiss;
        public static event Action<TJPlacement, string> OnRequestFailure;

        private readonly string _name;

        private TJPlacement(string name) { _name = name; }

        public static TJPlacement CreatePlacement(string placementName) { return new TJPlacement(placementName); }
        public string GetName() { return _name; }
        public void RequestContent() { }
        public bool IsContentReady() { return false; }
        public void ShowContent() { }
    }
}

namespace TapjoyUnity.Internal
{
    public static class ApiBindingAndroid
    {
        public static void Install() { }
    }

    public class TapjoyComponent : MonoBehaviour { }
}
