// Replacement for UniTask's triggers: a cancellation token cancelled when a GameObject is destroyed.
using System.Threading;
using Cysharp.Threading.Tasks.Triggers;
using UnityEngine;

namespace Cysharp.Threading.Tasks.Triggers
{
    public sealed class AsyncDestroyTrigger : MonoBehaviour
    {
        readonly CancellationTokenSource source = new CancellationTokenSource();

        public CancellationToken CancellationToken => source.Token;

        void OnDestroy() => source.Cancel();
    }
}

namespace Cysharp.Threading.Tasks
{
    public static class UniTaskCancellationExtensions
    {
        public static CancellationToken GetCancellationTokenOnDestroy(this GameObject gameObject)
        {
            AsyncDestroyTrigger trigger = gameObject.GetComponent<AsyncDestroyTrigger>();
            if (trigger == null) trigger = gameObject.AddComponent<AsyncDestroyTrigger>();
            return trigger.CancellationToken;
        }

        public static CancellationToken GetCancellationTokenOnDestroy(this Component component)
            => component.gameObject.GetCancellationTokenOnDestroy();
    }
}
