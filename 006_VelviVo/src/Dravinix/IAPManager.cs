/*
 * Wraps one IAPOneSDK instance behind static calls, throttling product-data requests and gating
 * purchases on AntiAddictionMgr.IAPCheck.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Dravinix {
    public static class IAPManager {
        private static readonly IAPOneSDK IAP;

        static IAPManager() {
            IAP = new IAPOneSDK();
        }

        private static float _lastRequestTime;
        public static float RequestInterval = 5f;

        public static void RequestProductData() {
            // _lastRequestTime starts at 0, so requests are also refused for the first
            // RequestInterval seconds of Time.time; at Time.time 3 with the 5 s default, 3 − 0 < 5
            // rejects it.
            if (Time.time - _lastRequestTime < RequestInterval) {
                Serilog.Log.Warning("RequestProductData too frequently");
                return;
            }
            _lastRequestTime = Time.time;
            IAP.RequestProductData();
        }
        
        public static void PurchaseProduct(string productIdentifier, Dictionary<string, string> ext = null) {
            // The purchase is forwarded only when the check returns true; otherwise nothing
            // happens here.
            if (AntiAddictionMgr.IAPCheck(productIdentifier)) {
                IAP.PurchaseProduct(productIdentifier, ext);
            }
        }
    }
}
