/*
 * Loads Unity assets asynchronously through YooAssets and keeps each load's handle by key. The
 * icon lookup tries channel-specific keys, each confirmed with CheckLocationValid, before an
 * unchecked load of the plain per-game icon. Both public loaders end in LoadAssetAsync, which
 * awaits the handle and optionally releases it. When nothing usable came back, it logs and returns
 * null.
 */
using Cysharp.Threading.Tasks;
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;
using YooAsset;

namespace Dravinix.LanviRo
{
    /// <summary>
    /// Resolves asset keys under the "lanviro_res_" prefix and loads them through YooAssets.
    /// </summary>
    internal static partial class Loader
    {
        /// <summary>
        /// Holds the latest handle per full key; loading the same key again replaces the earlier
        /// entry.
        /// </summary>
        private static readonly Dictionary<string, AssetHandle> AssetHandles = new();

        /// <summary>
        /// Example: symbol "G1" with channel "GooglePlay_Store" tries
        /// lanviro_res_Icon_G1_GooglePlay_Store, then the two keys in the GooglePlay block, then
        /// lanviro_res_Icon_G1. The first key that passes CheckLocationValid is loaded. A null
        /// channelId throws at the first Contains once the exact key misses.
        /// </summary>
        public static async UniTask<Texture> LoadGameIconAsync(string gameSymbol, string channelId)
        {
            var key = "lanviro_res_" + $"Icon_{gameSymbol}_{channelId}";

            if (YooAssets.CheckLocationValid(key))
            {
                return await LoadAssetAsync<Texture>(key);
            }

            // A channel containing both "Admob" and "GooglePlay" runs both blocks, so the two
            // Dravinix keys can be checked twice.
            if (channelId.Contains("Admob") || channelId.Contains("SuperJoy"))
            {
                key = "lanviro_res_" + $"Icon_{gameSymbol}_GooglePlay_Admob";
                if (YooAssets.CheckLocationValid(key))
                {
                    return await LoadAssetAsync<Texture>(key);
                }

                key = "lanviro_res_" + $"Icon_{gameSymbol}_GooglePlay_SuperJoy";
                if (YooAssets.CheckLocationValid(key))
                {
                    return await LoadAssetAsync<Texture>(key);
                }

                key = "lanviro_res_" + $"Icon_{gameSymbol}_GooglePlay_Dravinix";
                if (YooAssets.CheckLocationValid(key))
                {
                    return await LoadAssetAsync<Texture>(key);
                }

                key = "lanviro_res_" + $"Icon_{gameSymbol}_GooglePlay_Dravinix_New";
                if (YooAssets.CheckLocationValid(key))
                {
                    return await LoadAssetAsync<Texture>(key);
                }
            }

            if (channelId.Contains("GooglePlay"))
            {
                key = "lanviro_res_" + $"Icon_{gameSymbol}_GooglePlay_Dravinix";
                if (YooAssets.CheckLocationValid(key))
                {
                    return await LoadAssetAsync<Texture>(key);
                }

                key = "lanviro_res_" + $"Icon_{gameSymbol}_GooglePlay_Dravinix_New";
                if (YooAssets.CheckLocationValid(key))
                {
                    return await LoadAssetAsync<Texture>(key);
                }
            }


            // Loaded without a validity check, so a missing generic icon is left to YooAssets and
            // LoadAssetAsync's handling.
            key = "lanviro_res_" + $"Icon_{gameSymbol}";
            return await LoadAssetAsync<Texture>(key);
        }

        /// <summary>
        /// releaseAfterLoad releases the handle after the asset is read from it.
        /// </summary>
        public static async UniTask<T> LoadLanviRoAssetAsync<T>(string key, bool releaseAfterLoad = false)
            where T : Object
        {
            // Callers pass keys without the prefix. The error below names the prefixed key, on top
            // of any error LoadAssetAsync already logged.
            key = "lanviro_res_" + key;
            var asset = await LoadAssetAsync<T>(key, releaseAfterLoad);
            if (asset == null)
            {
                Debug.LogError("Load LanviRo Asset Failed: " + key);
            }

            return asset;
        }


        public static async UniTask<T> LoadAssetAsync<T>(string key, bool releaseAfterLoad = false) where T : Object
        {
            var handle = YooAssets.LoadAssetAsync<T>(key);
            await handle;

            AssetHandles[key] = handle;

            // The as cast gives null when the loaded object is not a T, which the Succeed branch
            // reports.
            var asset = handle.AssetObject as T;

            // AssetObject was read above, so the returned reference is taken before the release.
            if (releaseAfterLoad)
            {
                handle.Release();
            }

            if (asset == null)
            {
                if (handle.Status == EOperationStatus.Succeed)
                {
                    Debug.LogError("Load Asset Failed: " + key);
                    return null;
                }

                // Any other status falls through without a log and returns the null asset.
                if (handle.Status == EOperationStatus.Failed)
                {
                    Debug.LogError($"Load Asset Failed: {key} err: {handle.LastError}");
                }
            }

            return asset;
        }
    }
}
