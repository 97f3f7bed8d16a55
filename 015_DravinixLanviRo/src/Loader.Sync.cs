// The account UI's synchronous asset load (own code written from its caller, LanviRoPopupCADPA).
using UnityEngine;
using YooAsset;
using Object = UnityEngine.Object;

namespace Dravinix.LanviRo
{
    internal static partial class Loader
    {
        public static T LoadAsset<T>(string key) where T : Object
        {
            var handle = YooAssets.LoadAssetSync<T>(key);
            AssetHandles[key] = handle;
            var asset = handle.AssetObject as T;
            if (asset == null)
            {
                Debug.LogError($"Load Asset Failed: {key} err: {handle.LastError}");
            }

            return asset;
        }
    }
}
