// Replacement for UniTask: Forget, Timeout, TimeoutController and CancellationTokenSource helpers, own code.
using System;
using System.Threading;
using Cysharp.Threading.Tasks.Internal;
using UnityEngine;

namespace Cysharp.Threading.Tasks
{
    public static class UniTaskExtensions
    {
        public static void Forget(this UniTask task)
        {
            UniTask.Awaiter awaiter = task.GetAwaiter();
            if (awaiter.IsCompleted) Observe(awaiter);
            else awaiter.UnsafeOnCompleted(() => Observe(awaiter));
        }

        public static void Forget<T>(this UniTask<T> task)
        {
            UniTask<T>.Awaiter awaiter = task.GetAwaiter();
            if (awaiter.IsCompleted) Observe(awaiter);
            else awaiter.UnsafeOnCompleted(() => Observe(awaiter));
        }

        static void Observe(UniTask.Awaiter awaiter)
        {
            try { awaiter.GetResult(); }
            catch (Exception e) { UniTaskScheduler.PublishUnobservedTaskException(e); }
        }

        static void Observe<T>(UniTask<T>.Awaiter awaiter)
        {
            try { awaiter.GetResult(); }
            catch (Exception e) { UniTaskScheduler.PublishUnobservedTaskException(e); }
        }

        // Throws TimeoutException when the task has not finished after 'timeout' of game time,
        // cancelling taskCancellationTokenSource first.
        public static async UniTask Timeout(this UniTask task, TimeSpan timeout, CancellationTokenSource taskCancellationTokenSource = null)
        {
            var delayCancel = new CancellationTokenSource();
            int winner = await UniTask.Race(task, UniTask.Delay(timeout, false, delayCancel.Token));
            if (winner == 1)
            {
                taskCancellationTokenSource?.Cancel();
                throw new TimeoutException("Exceed Timeout:" + timeout);
            }
            delayCancel.Cancel();
            await task;
        }
    }

    public static class CancellationTokenSourceExtensions
    {
        // Cancels the source after the given game time has passed on the frame loop.
        public static IDisposable CancelAfterSlim(this CancellationTokenSource cts, TimeSpan delayTimeSpan)
        {
            var timer = new LoopTimer(cts);
            timer.Start(delayTimeSpan);
            return timer;
        }
    }

    internal sealed class LoopTimer : IDisposable
    {
        readonly CancellationTokenSource cts;
        double remaining;
        int startFrame;
        bool running, inLoop;

        internal LoopTimer(CancellationTokenSource cts) { this.cts = cts; }

        internal void Start(TimeSpan span)
        {
            remaining = span.TotalSeconds;
            startFrame = Time.frameCount;
            running = true;
            if (inLoop) return;
            inLoop = true;
            UniTaskLoop.AddUpdate(Step);
        }

        bool Step()
        {
            if (!running) { inLoop = false; return false; }
            if (Time.frameCount == startFrame) return true;
            remaining -= Time.deltaTime;
            if (remaining > 0) return true;
            running = inLoop = false;
            try { cts.Cancel(); } catch (ObjectDisposedException) { }
            return false;
        }

        public void Dispose() => running = false;
    }

    public sealed class TimeoutController : IDisposable
    {
        CancellationTokenSource timeoutSource;
        LoopTimer timer;

        // A token cancelled when 'timeout' of game time passes before Reset is called.
        public CancellationToken Timeout(TimeSpan timeout)
        {
            if (timeoutSource == null || timeoutSource.IsCancellationRequested)
            {
                timeoutSource = new CancellationTokenSource();
                timer = new LoopTimer(timeoutSource);
            }
            timer.Start(timeout);
            return timeoutSource.Token;
        }

        public void Reset() => timer?.Dispose();

        // True once the token from Timeout was cancelled by the time running out.
        public bool IsTimeout() => timeoutSource != null && timeoutSource.IsCancellationRequested;

        public void Dispose()
        {
            timer?.Dispose();
            timeoutSource?.Dispose();
            timeoutSource = null;
        }
    }
}
