using Cysharp.Threading.Tasks;
using YooAsset;

/// <summary>
/// The asset package the game loads from: created and initialised once by the launcher.
/// </summary>
public static class ResourcePackageUtils
{
    public const string DefaultPackageName = "DefaultPackage";

    public static ResourcePackage DefaultPackage { get; private set; }

    public static async UniTask<bool> InitDefaultPackage()
    {
        // DefaultPackage is set only after a successful init, so a later call returns at once and
        // a failed call can be tried again.
        if (DefaultPackage != null)
        {
            return true;
        }
        YooAssets.Initialize();
        // A package created by an earlier failed call is reused, so a retry does not create it a
        // second time.
        var package = YooAssets.TryGetPackage(DefaultPackageName) ?? YooAssets.CreatePackage(DefaultPackageName);
        var operation = package.InitializeAsync(new OfflinePlayModeParameters());
        await operation.Task;
        if (operation.Status != EOperationStatus.Succeed)
        {
            UnityEngine.Debug.LogError($"Package {DefaultPackageName} failed: {operation.Error}");
            return false;
        }
        YooAssets.SetDefaultPackage(package);
        DefaultPackage = package;
        return true;
    }
}
