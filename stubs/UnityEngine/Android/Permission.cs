// Stand-in for the UnityEngine.Android namespace the parts import (plain .NET; no device, nothing is granted).
namespace UnityEngine.Android
{
    public struct Permission
    {
        public const string ExternalStorageWrite = "android.permission.WRITE_EXTERNAL_STORAGE";
        public static bool HasUserAuthorizedPermission(string permission) => false;
    }
}
