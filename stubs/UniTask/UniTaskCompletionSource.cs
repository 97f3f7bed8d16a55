// Replacement for UniTask: UniTaskCompletionSource<T> (a UniTask completed by hand, from any thread).
using System;
using Cysharp.Threading.Tasks.Internal;

namespace Cysharp.Threading.Tasks
{
    public class UniTaskCompletionSource<T>
    {
        readonly Promise<T> promise = new Promise<T>();

        public UniTask<T> Task => new UniTask<T>(promise);

        public bool TrySetResult(T result) => promise.TrySetResult(result);

        public bool TrySetException(Exception exception) => promise.TrySetException(exception);
    }
}
