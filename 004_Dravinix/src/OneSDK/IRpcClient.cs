/*
 * Transport contract: IapServer builds a WebApiRequest and hands it here with an invoke key and
 * the expected runtime result type.
 */
using Cysharp.Threading.Tasks;
using JetBrains.Annotations;

namespace Dravinix.OneSDK
{
    public interface IRpcClient
    {
        UniTask<T> InvokeAsync<T>(string invokeKey, [NotNull] System.Type type, IInvokeOption invokeOption, WebApiRequest webApiRequest);
    }
}
