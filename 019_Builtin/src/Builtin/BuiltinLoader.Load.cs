using UnityEngine;
using YooAsset;

namespace Builtin
{
    public static partial class BuiltinLoader
    {
        /// <summary>
        /// This needs InitDefaultPackage to have succeeded, since DefaultPackage is null before
        /// that. It gives null when the asset is not a T.
        /// </summary>
        public static T LoadAsset<T>(string key) where T : Object
        {
            return ResourcePackageUtils.DefaultPackage.LoadAssetSync<T>(key).AssetObject as T;
        }
    }
}
