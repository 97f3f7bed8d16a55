// Stand-in for YooAsset's package API (plain .NET): packages answer from AssetProvider; scenes load through the Unity stand-in's SceneManager.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace YooAsset
{
    public class AssetInfo
    {
        internal AssetInfo(string address, string assetPath) { Address = address; AssetPath = assetPath; }
        public string Address { get; }
        public string AssetPath { get; }
    }

    public abstract class InitializeParameters { }
    public class OfflinePlayModeParameters : InitializeParameters { }

    /// <summary>A finished operation; everything here completes at once.</summary>
    public class InitializationOperation : System.Collections.IEnumerator
    {
        public EOperationStatus Status { get { return EOperationStatus.Succeed; } }
        public string Error { get { return string.Empty; } }
        public bool IsDone { get { return true; } }
        public System.Threading.Tasks.Task Task { get { return System.Threading.Tasks.Task.CompletedTask; } }
        object System.Collections.IEnumerator.Current { get { return null; } }
        bool System.Collections.IEnumerator.MoveNext() { return false; }
        void System.Collections.IEnumerator.Reset() { }
    }

    public class ResourcePackage
    {
        internal ResourcePackage(string name) { PackageName = name; }

        public string PackageName { get; }
        public EOperationStatus InitializeStatus { get; private set; } = EOperationStatus.None;
        public string GetPackageVersion() { return AssetProvider.PackageVersion; }

        public InitializationOperation InitializeAsync(InitializeParameters parameters)
        {
            InitializeStatus = EOperationStatus.Succeed;
            return new InitializationOperation();
        }

        public bool CheckLocationValid(string location) { return AssetProvider.Exists(location); }
        public AssetInfo[] GetAssetInfos(string tag) { return AssetProvider.AssetInfosByTag(tag); }

        public AssetHandle LoadAssetSync<TObject>(string location) where TObject : UnityEngine.Object { return Load(location, typeof(TObject)); }
        /// <summary>
        /// Done before it returns here, with priority ignored; in YooAsset the handle completes on
        /// a later update.
        /// </summary>
        public AssetHandle LoadAssetAsync<TObject>(string location, uint priority = 0) where TObject : UnityEngine.Object { return Load(location, typeof(TObject)); }

        static AssetHandle Load(string location, Type type)
        {
            AssetHandle h = new AssetHandle(location);
            string error;
            UnityEngine.Object asset = AssetProvider.Load(location, type, out error);
            h.SetAsset(asset, error);
            return h;
        }

        /// <summary>Loads the scene through SceneManager (the host registers what builds it); the handle is done when the load is.</summary>
        public SceneHandle LoadSceneAsync(string location, LoadSceneMode sceneMode = LoadSceneMode.Single, LocalPhysicsMode physicsMode = LocalPhysicsMode.None, bool suspendLoad = false, uint priority = 100)
        {
            SceneHandle h = new SceneHandle(location);
            // physicsMode, suspendLoad and priority are ignored here; in YooAsset suspendLoad
            // keeps the scene from activating.
            UnityEngine.AsyncOperation op = SceneManager.LoadSceneAsync(location, sceneMode);
            if (op == null) { h.SetScene(default(Scene), "Failed to load scene : " + location); return h; }
            op.completed += _ => h.SetScene(FindLoaded(location), null);
            return h;
        }

        static Scene FindLoaded(string name)
        {
            for (int i = SceneManager.sceneCount - 1; i >= 0; i--)
            {
                Scene s = SceneManager.GetSceneAt(i);
                if (s.name == name) return s;
            }
            return SceneManager.GetActiveScene();
        }
    }

    public static class YooAssets
    {
        static readonly Dictionary<string, ResourcePackage> s_Packages = new Dictionary<string, ResourcePackage>();
        static ResourcePackage s_Default;

        public static void Initialize() { }

        public static ResourcePackage CreatePackage(string packageName)
        {
            if (s_Packages.ContainsKey(packageName)) throw new Exception("Package " + packageName + " already existed !");
            ResourcePackage p = new ResourcePackage(packageName);
            s_Packages[packageName] = p;
            return p;
        }


        public static ResourcePackage TryGetPackage(string packageName)
        {
            ResourcePackage p;
            return packageName != null && s_Packages.TryGetValue(packageName, out p) ? p : null;
        }

        public static void SetDefaultPackage(ResourcePackage package) { s_Default = package; }

        /// <summary>The package the static load methods use; one named "DefaultPackage" is made when none was set.</summary>
        static ResourcePackage Default
        {
            get
            {
                // YooAsset throws when no default package was set instead of making one.
                if (s_Default == null) s_Default = TryGetPackage("DefaultPackage") ?? CreatePackage("DefaultPackage");
                return s_Default;
            }
        }

        public static bool CheckLocationValid(string location) { return Default.CheckLocationValid(location); }
        public static AssetInfo[] GetAssetInfos(string tag) { return Default.GetAssetInfos(tag); }
        public static AssetHandle LoadAssetSync<TObject>(string location) where TObject : UnityEngine.Object { return Default.LoadAssetSync<TObject>(location); }
        public static AssetHandle LoadAssetAsync<TObject>(string location, uint priority = 0) where TObject : UnityEngine.Object { return Default.LoadAssetAsync<TObject>(location, priority); }

        public static SceneHandle LoadSceneAsync(string location, LoadSceneMode sceneMode = LoadSceneMode.Single, LocalPhysicsMode physicsMode = LocalPhysicsMode.None, bool suspendLoad = false, uint priority = 100)
        {
            return Default.LoadSceneAsync(location, sceneMode, physicsMode, suspendLoad, priority);
        }
    }
}
