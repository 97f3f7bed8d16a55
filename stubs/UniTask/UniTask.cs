// Replacement for UniTask: the UniTask / UniTask<T> / UniTaskVoid awaitable types, own code.
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using Cysharp.Threading.Tasks.CompilerServices;
using Cysharp.Threading.Tasks.Internal;

namespace Cysharp.Threading.Tasks
{
    public enum UniTaskStatus { Pending = 0, Succeeded = 1, Faulted = 2, Canceled = 3 }

    [AsyncMethodBuilder(typeof(AsyncUniTaskMethodBuilder))]
    public readonly partial struct UniTask
    {
        internal readonly IPromise promise;

        internal UniTask(IPromise promise) { this.promise = promise; }

        public UniTaskStatus Status => promise?.Status ?? UniTaskStatus.Succeeded;

        public Awaiter GetAwaiter() => new Awaiter(this);

        // A coroutine that waits for the task; a failure goes to exceptionHandler or is rethrown inside the coroutine.
        public IEnumerator ToCoroutine(Action<Exception> exceptionHandler = null)
        {
            while (Status == UniTaskStatus.Pending) yield return null;
            try { GetAwaiter().GetResult(); }
            catch (Exception e) when (exceptionHandler != null) { exceptionHandler(e); }
        }

        public readonly struct Awaiter : ICriticalNotifyCompletion
        {
            readonly UniTask task;
            internal Awaiter(UniTask task) { this.task = task; }
            public bool IsCompleted => task.Status != UniTaskStatus.Pending;
            public void GetResult() => task.promise?.GetResultVoid();
            public void OnCompleted(Action continuation) => UnsafeOnCompleted(continuation);
            public void UnsafeOnCompleted(Action continuation)
            {
                if (task.promise == null) continuation();
                else task.promise.OnCompleted(continuation);
            }
        }
    }

    [AsyncMethodBuilder(typeof(AsyncUniTaskMethodBuilder<>))]
    public readonly struct UniTask<T>
    {
        internal readonly Promise<T> promise;
        readonly T result;

        public UniTask(T result)
        {
            this.result = result;
            promise = null;
        }

        internal UniTask(Promise<T> promise)
        {
            this.promise = promise;
            result = default;
        }

        public UniTaskStatus Status => promise?.Status ?? UniTaskStatus.Succeeded;

        public Awaiter GetAwaiter() => new Awaiter(this);

        public readonly struct Awaiter : ICriticalNotifyCompletion
        {
            readonly UniTask<T> task;
            internal Awaiter(UniTask<T> task) { this.task = task; }
            public bool IsCompleted => task.Status != UniTaskStatus.Pending;
            public T GetResult() => task.promise == null ? task.result : task.promise.GetResult();
            public void OnCompleted(Action continuation) => UnsafeOnCompleted(continuation);
            public void UnsafeOnCompleted(Action continuation)
            {
                if (task.promise == null) continuation();
                else task.promise.OnCompleted(continuation);
            }
        }
    }

    [AsyncMethodBuilder(typeof(AsyncUniTaskVoidMethodBuilder))]
    public readonly struct UniTaskVoid
    {
        public void Forget() { }
    }
}
