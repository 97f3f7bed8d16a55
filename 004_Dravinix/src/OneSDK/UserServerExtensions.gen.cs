/*
 * Holds a private invoke-key prefix constant; the static class declares no extension methods.
 */
using Cysharp.Threading.Tasks;

namespace Dravinix.OneSDK
{
    public static class UserServerExtensions
    {
        private const string InvokeKeyPrefix = "onesdkv2_server/user";
    }
}
