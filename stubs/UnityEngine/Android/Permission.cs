// Stand-in for the UnityEngine.Android namespace the parts import (plain .NET; no device, nothing is granted).
namespace UnityEngine.Android
{
    public struct Permission
    {
        public static bool HasUserAuthorizedPermission(string permission) => false;
    }
}
