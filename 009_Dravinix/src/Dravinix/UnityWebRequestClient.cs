/*
 * Wraps one UnityWebRequest for a single send: construct it with URL and method, call Request
 * once, then read response headers and dispose it. Request installs a raw upload handler, a buffer
 * download handler and the given headers. It then waits for the send under a timeout and returns
 * the downloaded bytes. Failures surface as exceptions rather than as return values.
 */
using System;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;

namespace Dravinix
{
    public class UnityWebRequestClient : IDisposable
    {
        /// <summary>
        /// In seconds and read at each Request call, so a change affects later sends, not one
        /// already waiting.
        /// </summary>
        public static int Timeout = 30;

        private UnityEngine.Networking.UnityWebRequest _request;

        private TimeoutController _timeoutController = new TimeoutController();

        public UnityWebRequestClient(string url, string method)
        {
            // Logs URL and method for every instance, regardless of AsyncJsonRPC.ShowLog.
            UnityEngine.Debug.Log(url + " " + method);
            _request = new UnityEngine.Networking.UnityWebRequest(url, method);
        }

        public void SetCertificateHandler(UnityEngine.Networking.CertificateHandler certificateHandler)
        {
            _request.certificateHandler = certificateHandler;
        }

        public async UniTask<byte[]> Request(byte[] data, string contentType, Dictionary<string, string> headers = null)
        {
            _request.uploadHandler = new UnityEngine.Networking.UploadHandlerRaw(data);
            _request.uploadHandler.contentType = contentType;
            _request.downloadHandler = new UnityEngine.Networking.DownloadHandlerBuffer();
            if (headers != null)
            {
                foreach (var kv in headers)
                {
                    _request.SetRequestHeader(kv.Key, kv.Value);
                }
            }
            // On timeout the await is cancelled with an OperationCanceledException and the request
            // aborted; once the abort is done it is rethrown as a UnityWebRequestException, carrying
            // the aborted request's connection error, so the caller's catch handles it.
            try
            {
                await _request.SendWebRequest().WithCancellation(_timeoutController.Timeout(TimeSpan.FromSeconds(Timeout)));
            }
            catch (OperationCanceledException) when (_timeoutController.IsTimeout())
            {
                await UniTask.WaitUntil(() => _request.isDone);
                throw new UnityWebRequestException(_request);
            }
            // Stops the timeout timer once the send has finished in time.
            _timeoutController.Reset();
            return _request.downloadHandler.data;
        }


        public Dictionary<string, string> GetResponseHeaders()
        {
            return _request.GetResponseHeaders();
        }

        public string GetResponseHeader(string key)
        {
            return _request.GetResponseHeader(key);
        }
        public void Dispose()
        {
            _request?.Dispose();
        }
    }
}
