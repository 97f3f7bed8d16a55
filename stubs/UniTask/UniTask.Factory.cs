// Replacement for UniTask: the static UniTask helpers the game calls (frame and time waits, WhenAll/WhenAny…), own code.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using Cysharp.Threading.Tasks.Internal;
using UnityEngine;

namespace Cysharp.Threading.Tasks
{
    public readonly partial struct UniTask
    {
        public static readonly UniTask CompletedTask = default;

        public static UniTask<T> FromResult<T>(T value) => new UniTask<T>(value);

        public static System.Action Action(Func<UniTaskVoid> asyncAction) => () => asyncAction().Forget();

        // Completes when step() returns true, checked once per frame on the loop (cancellation throws).
        static UniTask Poll(Func<bool> step, CancellationToken cancellationToken)
        {
            if (cancellationToken.IsCancellationRequested) return FromCanceled(cancellationToken);
            var p = new Promise<bool>();
            UniTaskLoop.AddUpdate(() =>
            {
                if (cancellationToken.IsCancellationRequested) { p.TrySetCanceled(cancellationToken); return false; }
                bool done;
                try { done = step(); }
                catch (Exception e) { p.TrySetException(e); return false; }
                if (done) p.TrySetResult(true);
                return !done;
            });
            return new UniTask(p);
        }

        static UniTask FromCanceled(CancellationToken token)
        {
            var p = new Promise<bool>();
            p.TrySetCanceled(token);
            return new UniTask(p);
        }

        public static UniTask Yield() => DelayFrame(1);

        public static UniTask NextFrame() => DelayFrame(1);

        public static UniTask DelayFrame(int delayFrameCount, CancellationToken cancellationToken = default)
        {
            int target = Time.frameCount + Math.Max(0, delayFrameCount);
            return Poll(() => Time.frameCount >= target, cancellationToken);
        }

        public static UniTask Delay(int millisecondsDelay, bool ignoreTimeScale = false, CancellationToken cancellationToken = default)
            => Delay(TimeSpan.FromMilliseconds(millisecondsDelay), ignoreTimeScale, cancellationToken);

        // Counts game time (Time.deltaTime) from the next frame on, or unscaled time with ignoreTimeScale.
        public static UniTask Delay(TimeSpan delayTimeSpan, bool ignoreTimeScale = false, CancellationToken cancellationToken = default)
        {
            double seconds = delayTimeSpan.TotalSeconds, elapsed = 0;
            int startFrame = Time.frameCount;
            return Poll(() =>
            {
                if (Time.frameCount == startFrame) return false;
                elapsed += ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
                return elapsed >= seconds;
            }, cancellationToken);
        }

        public static UniTask WaitForSeconds(float duration, bool ignoreTimeScale = false, CancellationToken cancellationToken = default)
            => Delay(TimeSpan.FromSeconds(duration), ignoreTimeScale, cancellationToken);

        /// <summary>
        /// coroutineRunner is ignored here and the action runs from the runner's LateUpdate, before
        /// rendering, while UniTask waits for the real end of frame.
        /// </summary>
        public static UniTask WaitForEndOfFrame(MonoBehaviour coroutineRunner, CancellationToken cancellationToken = default)
        {
            var p = new Promise<bool>();
            UniTaskLoop.AddEndOfFrame(() =>
            {
                if (cancellationToken.IsCancellationRequested) p.TrySetCanceled(cancellationToken);
                else p.TrySetResult(true);
            });
            return new UniTask(p);
        }

        public static UniTask WaitUntil(Func<bool> predicate, CancellationToken cancellationToken = default)
            => Poll(predicate, cancellationToken);

        public static UniTask WaitUntil<T>(T state, Func<T, bool> predicate, CancellationToken cancellationToken = default)
            => Poll(() => predicate(state), cancellationToken);

        public static SwitchToMainThreadAwaitable SwitchToMainThread(CancellationToken cancellationToken = default)
            => new SwitchToMainThreadAwaitable(cancellationToken);

        public static UniTask<T[]> WhenAll<T>(IEnumerable<UniTask<T>> tasks)
        {
            UniTask<T>[] all = tasks.ToArray();
            var results = new T[all.Length];
            if (all.Length == 0) return new UniTask<T[]>(results);
            var p = new Promise<T[]>();
            int remaining = all.Length;
            for (int i = 0; i < all.Length; i++)
            {
                int index = i;
                UniTask<T>.Awaiter awaiter = all[i].GetAwaiter();
                System.Action done = () =>
                {
                    try { results[index] = awaiter.GetResult(); }
                    catch (Exception e) { p.TrySetException(e); return; }
                    if (Interlocked.Decrement(ref remaining) == 0) p.TrySetResult(results);
                };
                if (awaiter.IsCompleted) done();
                else awaiter.UnsafeOnCompleted(done);
            }
            return new UniTask<T[]>(p);
        }

        // (true, result) when the left task finishes first, (false, default) when the right one does.
        public static UniTask<(bool hasResultLeft, T result)> WhenAny<T>(UniTask<T> leftTask, UniTask rightTask)
        {
            var p = new Promise<(bool, T)>();
            UniTask<T>.Awaiter left = leftTask.GetAwaiter();
            Awaiter right = rightTask.GetAwaiter();
            System.Action leftDone = () =>
            {
                try { p.TrySetResult((true, left.GetResult())); }
                catch (Exception e) { p.TrySetException(e); }
            };
            System.Action rightDone = () =>
            {
                try { right.GetResult(); p.TrySetResult((false, default)); }
                catch (Exception e) { p.TrySetException(e); }
            };
            if (left.IsCompleted) leftDone(); else left.UnsafeOnCompleted(leftDone);
            if (right.IsCompleted) rightDone(); else right.UnsafeOnCompleted(rightDone);
            return new UniTask<(bool, T)>(p);
        }

        // Index (0 or 1) of the task that finishes first; its exception is not thrown here.
        internal static UniTask<int> Race(UniTask first, UniTask second)
        {
            var p = new Promise<int>();
            Awaiter a = first.GetAwaiter(), b = second.GetAwaiter();
            if (a.IsCompleted) p.TrySetResult(0); else a.UnsafeOnCompleted(() => p.TrySetResult(0));
            if (b.IsCompleted) p.TrySetResult(1); else b.UnsafeOnCompleted(() => p.TrySetResult(1));
            return new UniTask<int>(p);
        }
    }

    public readonly struct SwitchToMainThreadAwaitable
    {
        readonly CancellationToken cancellationToken;
        public SwitchToMainThreadAwaitable(CancellationToken cancellationToken) { this.cancellationToken = cancellationToken; }
        public Awaiter GetAwaiter() => new Awaiter(cancellationToken);

        public readonly struct Awaiter : ICriticalNotifyCompletion
        {
            readonly CancellationToken cancellationToken;
            public Awaiter(CancellationToken cancellationToken) { this.cancellationToken = cancellationToken; }
            public bool IsCompleted => UniTaskLoop.IsMainThread;
            public void GetResult() => cancellationToken.ThrowIfCancellationRequested();
            public void OnCompleted(System.Action continuation) => UniTaskLoop.Post(continuation);
            public void UnsafeOnCompleted(System.Action continuation) => UniTaskLoop.Post(continuation);
        }
    }
}
