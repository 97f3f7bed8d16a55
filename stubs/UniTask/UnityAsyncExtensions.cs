// Replacement for UniTask: awaiting Unity web requests on the frame loop (errors become UnityWebRequestException).
using System;
using System.Collections.Generic;
using System.Threading;
using Cysharp.Threading.Tasks.Internal;
using UnityEngine;
using UnityEngine.Networking;

namespace Cysharp.Threading.Tasks
{
    public static class UnityAsyncExtensions
    {
        // Completes on the frame loop once the operation reports isDone.
        public static UniTask.Awaiter GetAwaiter(this AsyncOperation asyncOperation)
        {
            if (asyncOperation.isDone) return UniTask.CompletedTask.GetAwaiter();
            var p = new Promise<bool>();
            UniTaskLoop.AddUpdate(() =>
            {
                if (!asyncOperation.isDone) return true;
                p.TrySetResult(true);
                return false;
            });
            return new UniTask(p).GetAwaiter();
        }

        public static UniTask<UnityWebRequest>.Awaiter GetAwaiter(this UnityWebRequestAsyncOperation asyncOperation)
            => WithCancellation(asyncOperation, CancellationToken.None).GetAwaiter();

        // Polls the request once per frame; a cancelled token aborts it.
        public static UniTask<UnityWebRequest> WithCancellation(this UnityWebRequestAsyncOperation asyncOperation, CancellationToken cancellationToken)
        {
            var p = new Promise<UnityWebRequest>();
            if (cancellationToken.IsCancellationRequested) p.TrySetCanceled(cancellationToken);
            else if (!Finish(asyncOperation, p))
                UniTaskLoop.AddUpdate(() =>
                {
                    if (cancellationToken.IsCancellationRequested)
                    {
                        asyncOperation.webRequest.Abort();
                        p.TrySetCanceled(cancellationToken);
                        return false;
                    }
                    return !Finish(asyncOperation, p);
                });
            return new UniTask<UnityWebRequest>(p);
        }

        static bool Finish(UnityWebRequestAsyncOperation op, Promise<UnityWebRequest> p)
        {
            if (!op.isDone) return false;
            UnityWebRequest request = op.webRequest;
            if (request.result == UnityWebRequest.Result.ConnectionError || request.result == UnityWebRequest.Result.ProtocolError
                || request.result == UnityWebRequest.Result.DataProcessingError)
                p.TrySetException(new UnityWebRequestException(request));
            else p.TrySetResult(request);
            return true;
        }
    }

    public class UnityWebRequestException : Exception
    {
        public UnityWebRequest UnityWebRequest { get; }
        public UnityWebRequest.Result Result { get; }
        public string Error { get; }
        public string Text { get; }
        public long ResponseCode { get; }
        public Dictionary<string, string> ResponseHeaders { get; }

        public UnityWebRequestException(UnityWebRequest unityWebRequest)
        {
            UnityWebRequest = unityWebRequest;
            Result = unityWebRequest.result;
            Error = unityWebRequest.error;
            ResponseCode = unityWebRequest.responseCode;
            ResponseHeaders = unityWebRequest.GetResponseHeaders();
            if (unityWebRequest.downloadHandler is DownloadHandlerBuffer buffer) Text = buffer.text;
        }

        public override string Message => string.IsNullOrEmpty(Text) ? Error : Error + Environment.NewLine + Text;
    }
}
