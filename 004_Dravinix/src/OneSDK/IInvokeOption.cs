/*
 * Per-call options contract; IapServer forwards it unchanged, and callers may pass null.
 */
using UnityEngine.Scripting;

namespace Dravinix.OneSDK
{
    public interface IInvokeOption
    {
        int Timeout { get; set; }
    }
}
