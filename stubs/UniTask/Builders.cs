// Replacement for UniTask: the async method builders that let methods return UniTask, UniTask<T> and UniTaskVoid.
using System;
using System.Runtime.CompilerServices;
using Cysharp.Threading.Tasks.Internal;

namespace Cysharp.Threading.Tasks.CompilerServices
{
    // Holds the boxed state machine; its continuation always resumes on the main thread.
    internal sealed class StateMachineRunner<TStateMachine> where TStateMachine : IAsyncStateMachine
    {
        internal TStateMachine stateMachine;
        internal readonly Action MoveNextOnMain;
        readonly Action moveNext;

        internal StateMachineRunner()
        {
            moveNext = () => stateMachine.MoveNext();
            // Unlike UniTask, which resumes on whichever thread completes the awaited work, this
            // moves every continuation onto the main thread.
            MoveNextOnMain = () =>
            {
                if (UniTaskLoop.IsMainThread) stateMachine.MoveNext();
                else UniTaskLoop.Post(moveNext);
            };
        }
    }

    internal static class BuilderHelper
    {
        internal static void Await<TAwaiter, TStateMachine>(ref object runner, ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine
        {
            var r = runner as StateMachineRunner<TStateMachine>;
            if (r == null)
            {
                r = new StateMachineRunner<TStateMachine>();
                runner = r;
                r.stateMachine = stateMachine; // copied after the builder fields are set, so the copy shares them
            }
            if (awaiter is ICriticalNotifyCompletion critical) critical.UnsafeOnCompleted(r.MoveNextOnMain);
            else awaiter.OnCompleted(r.MoveNextOnMain);
        }
    }

    public struct AsyncUniTaskMethodBuilder
    {
        Promise<bool> promise;
        object runner;

        public static AsyncUniTaskMethodBuilder Create() => default;

        public UniTask Task => promise == null ? default : new UniTask(promise);

        public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine
        {
            UniTaskLoop.EnsureRunner();
            stateMachine.MoveNext();
        }

        public void SetStateMachine(IAsyncStateMachine stateMachine) { }

        public void SetResult() => promise?.TrySetResult(true);

        public void SetException(Exception exception)
        {
            promise ??= new Promise<bool>();
            promise.TrySetException(exception);
        }

        public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine
        {
            promise ??= new Promise<bool>();
            BuilderHelper.Await(ref runner, ref awaiter, ref stateMachine);
        }

        public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine
        {
            promise ??= new Promise<bool>();
            BuilderHelper.Await(ref runner, ref awaiter, ref stateMachine);
        }
    }

    public struct AsyncUniTaskMethodBuilder<T>
    {
        Promise<T> promise;
        object runner;
        T result;

        public static AsyncUniTaskMethodBuilder<T> Create() => default;

        public UniTask<T> Task => promise == null ? new UniTask<T>(result) : new UniTask<T>(promise);

        public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine
        {
            UniTaskLoop.EnsureRunner();
            stateMachine.MoveNext();
        }

        public void SetStateMachine(IAsyncStateMachine stateMachine) { }

        public void SetResult(T value)
        {
            if (promise == null) result = value;
            else promise.TrySetResult(value);
        }

        public void SetException(Exception exception)
        {
            promise ??= new Promise<T>();
            promise.TrySetException(exception);
        }

        public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine
        {
            promise ??= new Promise<T>();
            BuilderHelper.Await(ref runner, ref awaiter, ref stateMachine);
        }

        public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine
        {
            promise ??= new Promise<T>();
            BuilderHelper.Await(ref runner, ref awaiter, ref stateMachine);
        }
    }

    public struct AsyncUniTaskVoidMethodBuilder
    {
        object runner;

        public static AsyncUniTaskVoidMethodBuilder Create() => default;

        public UniTaskVoid Task => default;

        public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine
        {
            UniTaskLoop.EnsureRunner();
            stateMachine.MoveNext();
        }

        public void SetStateMachine(IAsyncStateMachine stateMachine) { }

        public void SetResult() { }

        public void SetException(Exception exception) => UniTaskScheduler.PublishUnobservedTaskException(exception);

        public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine
            => BuilderHelper.Await(ref runner, ref awaiter, ref stateMachine);

        public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine
            => BuilderHelper.Await(ref runner, ref awaiter, ref stateMachine);
    }
}
