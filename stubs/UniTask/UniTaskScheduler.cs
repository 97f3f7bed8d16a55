// Replacement for UniTask: where exceptions of Forget()-ed tasks and async UniTaskVoid methods go.
using System;
using Cysharp.Threading.Tasks.Internal;
using UnityEngine;

namespace Cysharp.Threading.Tasks
{
    public static class UniTaskScheduler
    {
        public static event Action<Exception> UnobservedTaskException;

        internal static void PublishUnobservedTaskException(Exception ex)
        {
            if (ex == null || ex is OperationCanceledException) return; // cancellations are not reported
            if (!UniTaskLoop.IsMainThread)
            {
                UniTaskLoop.Post(() => PublishUnobservedTaskException(ex));
                return;
            }
            Action<Exception> handler = UnobservedTaskException;
            if (handler != null) handler(ex);
            else Debug.LogException(ex);
        }
    }
}
