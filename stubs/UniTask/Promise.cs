// Replacement for UniTask: the completion object behind a pending UniTask (thread-safe; continuations resume on the main thread).
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Threading;

namespace Cysharp.Threading.Tasks.Internal
{
    internal interface IPromise
    {
        UniTaskStatus Status { get; }
        void OnCompleted(Action continuation);
        void GetResultVoid();
    }

    internal sealed class Promise<T> : IPromise
    {
        readonly object gate = new object();
        volatile UniTaskStatus status;
        T result;
        ExceptionDispatchInfo error;
        Action single;
        List<Action> more;

        public UniTaskStatus Status => status;

        public bool TrySetResult(T value) => TryComplete(UniTaskStatus.Succeeded, value, null);

        public bool TrySetException(Exception e)
            => TryComplete(e is OperationCanceledException ? UniTaskStatus.Canceled : UniTaskStatus.Faulted, default, ExceptionDispatchInfo.Capture(e));

        public bool TrySetCanceled(CancellationToken token)
            => TryComplete(UniTaskStatus.Canceled, default, ExceptionDispatchInfo.Capture(new OperationCanceledException(token)));

        bool TryComplete(UniTaskStatus st, T value, ExceptionDispatchInfo e)
        {
            Action one;
            List<Action> rest;
            lock (gate)
            {
                if (status != UniTaskStatus.Pending) return false;
                result = value;
                error = e;
                status = st;
                one = single;
                rest = more;
                single = null;
                more = null;
            }
            Dispatch(one);
            if (rest != null) foreach (Action a in rest) Dispatch(a);
            return true;
        }

        public void OnCompleted(Action continuation)
        {
            lock (gate)
            {
                if (status == UniTaskStatus.Pending)
                {
                    // Any number of continuations are kept, where UniTask allows one await per
                    // task and throws on a second.
                    if (single == null) single = continuation;
                    else (more ??= new List<Action>()).Add(continuation);
                    return;
                }
            }
            Dispatch(continuation);
        }

        // Runs a continuation now on the main thread, or queues it for the frame loop when completed elsewhere.
        static void Dispatch(Action a)
        {
            if (a == null) return;
            // UniTask runs continuations on the completing thread; here they always run on the
            // main thread.
            if (UniTaskLoop.IsMainThread) a();
            else UniTaskLoop.Post(a);
        }

        public T GetResult()
        {
            switch (status)
            {
                case UniTaskStatus.Succeeded: return result;
                case UniTaskStatus.Pending: throw new InvalidOperationException("UniTask is not completed yet.");
                default: error.Throw(); return default;
            }
        }

        public void GetResultVoid() => GetResult();
    }
}
