/*
 * Unity asset, made from the Create menu, holding a server host and app id and key, with
 * placeholder defaults.
 */
using UnityEngine;

namespace Dravinix.OneSDK
{
    [CreateAssetMenu(fileName = "OneSDKSetting.asset", menuName = "OneSDKSetting", order = 1000)]
    public class OneSDKSetting : ScriptableObject
    {
        public string IpHost = "127.0.0.1:8090";

        public string AppId = "YOUR_APP_ID";

        public string AppKey = "YOUR_APP_KEY";
    }
}
