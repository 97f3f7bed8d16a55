// Stand-in for UnityEngine.Networking.UnityWebRequest and its handlers: each request really goes out through one shared HttpClient.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    // isDone turns true as soon as the HTTP call ends (any thread); `completed` is raised on the main thread at the next frame.
    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        private static readonly ConcurrentQueue<UnityWebRequestAsyncOperation> s_Finished = new ConcurrentQueue<UnityWebRequestAsyncOperation>();
        private static int s_Hooked;

        public UnityWebRequest webRequest { get; internal set; }

        internal UnityWebRequestAsyncOperation()
        {
            if (Interlocked.Exchange(ref s_Hooked, 1) == 0) EngineLoop.OnEarlyUpdate += Drain;
        }
        internal void MarkDone()
        {
            m_Progress = 1f;
            Thread.MemoryBarrier();
            Volatile.Write(ref m_IsDone, true);
            s_Finished.Enqueue(this);
        }
        private static void Drain()
        {
            while (s_Finished.TryDequeue(out UnityWebRequestAsyncOperation op))
            {
                Action<AsyncOperation> c = op.m_Completed;
                op.m_Completed = null;
                if (c == null) continue;
                try { c(op); } catch (Exception e) { Debug.LogException(e); }
            }
        }
    }

    public abstract class CertificateHandler : IDisposable
    {
        protected virtual bool ValidateCertificate(byte[] certificateData) => false;
        public void Dispose() { }
    }

    public class UploadHandler : IDisposable
    {
        internal byte[] m_Data;
        public byte[] data => m_Data;
        public string contentType { get; set; }
        public void Dispose() { }
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { m_Data = data; }
    }

    public class DownloadHandler : IDisposable
    {
        private byte[] m_Data;
        public byte[] data => GetData();
        public string text => GetText();
        public string error { get; internal set; }
        protected virtual byte[] GetData() => m_Data;
        protected virtual string GetText() { byte[] d = GetData(); return d != null ? Encoding.UTF8.GetString(d) : null; }
        internal virtual void Receive(byte[] bytes) { m_Data = bytes; }
        public void Dispose() { }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
    }

    public sealed class DownloadHandlerTexture : DownloadHandler
    {
        private Texture2D m_Texture;
        public DownloadHandlerTexture() { }
        public Texture2D texture => m_Texture;
        internal override void Receive(byte[] bytes)
        {
            base.Receive(bytes);
            var t = new Texture2D(2, 2);
            if (bytes != null && bytes.Length > 0 && t.LoadImage(bytes)) m_Texture = t;
            else error = "Texture could not be created from the downloaded data";
        }
        public static Texture2D GetContent(UnityWebRequest www)
        {
            if (www.downloadHandler is DownloadHandlerTexture h)
            {
                if (h.m_Texture == null) throw new InvalidOperationException(www.error ?? h.error ?? "No texture was downloaded");
                return h.m_Texture;
            }
            throw new InvalidOperationException("Can't get texture from a UnityWebRequest without DownloadHandlerTexture");
        }
    }

    public class WWWForm
    {
        private readonly List<KeyValuePair<string, string>> m_Fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) => m_Fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));
        public Dictionary<string, string> headers => new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } };
        public byte[] data
        {
            get
            {
                var sb = new StringBuilder();
                for (int i = 0; i < m_Fields.Count; i++)
                {
                    if (i > 0) sb.Append('&');
                    sb.Append(WebUtility.UrlEncode(m_Fields[i].Key)).Append('=').Append(WebUtility.UrlEncode(m_Fields[i].Value));
                }
                return Encoding.UTF8.GetBytes(sb.ToString());
            }
        }
    }

    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress = 0, Success = 1, ConnectionError = 2, ProtocolError = 3, DataProcessingError = 4 }

        private static readonly HttpClient s_Client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = true, UseCookies = false }) { Timeout = Timeout.InfiniteTimeSpan };

        private readonly Dictionary<string, string> m_RequestHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private Dictionary<string, string> m_ResponseHeaders;
        private UnityWebRequestAsyncOperation m_Op;
        private CancellationTokenSource m_Cts;
        private volatile bool m_Aborted;
        private string m_Url;

        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }
        public UnityWebRequest(Uri uri, string method) { url = uri?.AbsoluteUri; this.method = method; }
        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler) : this(url, method)
        {
            this.downloadHandler = downloadHandler; this.uploadHandler = uploadHandler;
        }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, "GET", new DownloadHandlerBuffer(), null);

        public string url { get => m_Url; set => m_Url = value; }
        public string method { get; set; }
        public int timeout { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        /// <summary>
        /// Stored but never used: HTTPS certificates get HttpClient's default checks. In Unity, a
        /// handler set here decides through ValidateCertificate.
        /// </summary>
        public CertificateHandler certificateHandler { get; set; }

        public Result result { get; private set; } = Result.InProgress;
        public bool isDone { get; private set; }
        public long responseCode { get; private set; }
        public string error { get; private set; }
        public bool isNetworkError => result == Result.ConnectionError;

        public void SetRequestHeader(string name, string value)
        {
            if (string.IsNullOrEmpty(name)) throw new ArgumentException("Cannot set a Request Header with a null or empty name");
            if (value == null) throw new ArgumentException("Cannot set a Request header with a null");
            if (m_Op != null) throw new InvalidOperationException("UnityWebRequest has already been sent and its request headers cannot be altered");
            m_RequestHeaders[name] = value;
        }
        private string GetRequestHeader(string name) => m_RequestHeaders.TryGetValue(name, out string v) ? v : null;
        public string GetResponseHeader(string name) => m_ResponseHeaders != null && m_ResponseHeaders.TryGetValue(name, out string v) ? v : null;
        public Dictionary<string, string> GetResponseHeaders() => m_ResponseHeaders != null ? new Dictionary<string, string>(m_ResponseHeaders) : null;

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (m_Op != null) throw new InvalidOperationException("UnityWebRequest has already been sent; cannot begin request");
            m_Op = new UnityWebRequestAsyncOperation { webRequest = this };
            m_Cts = new CancellationTokenSource();
            if (timeout > 0) m_Cts.CancelAfter(TimeSpan.FromSeconds(timeout));
            HttpRequestMessage msg;
            try { msg = BuildMessage(); }
            catch (Exception e) { Finish(Result.ConnectionError, e is UriFormatException ? "Malformed URL" : "Cannot resolve destination host", 0, null, null); return m_Op; }
            Task.Run(() => Run(msg, m_Cts.Token));
            return m_Op;
        }

        private HttpRequestMessage BuildMessage()
        {
            var msg = new HttpRequestMessage(new HttpMethod(string.IsNullOrEmpty(method) ? "GET" : method), new Uri(m_Url, UriKind.Absolute));
            byte[] body = uploadHandler?.data;
            if (body != null)
            {
                var content = new ByteArrayContent(body);
                string ct = GetRequestHeader("Content-Type") ?? uploadHandler.contentType ?? "application/octet-stream";
                content.Headers.TryAddWithoutValidation("Content-Type", ct);
                msg.Content = content;
            }
            foreach (var kv in m_RequestHeaders)
            {
                if (string.Equals(kv.Key, "Content-Type", StringComparison.OrdinalIgnoreCase)) continue;
                if (!msg.Headers.TryAddWithoutValidation(kv.Key, kv.Value) && msg.Content != null) msg.Content.Headers.TryAddWithoutValidation(kv.Key, kv.Value);
            }
            return msg;
        }

        private async Task Run(HttpRequestMessage msg, CancellationToken token)
        {
            try
            {
                using (msg)
                using (HttpResponseMessage resp = await s_Client.SendAsync(msg, HttpCompletionOption.ResponseContentRead, token).ConfigureAwait(false))
                {
                    byte[] bytes = await resp.Content.ReadAsByteArrayAsync(token).ConfigureAwait(false);
                    var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    foreach (var h in resp.Headers) headers[h.Key] = string.Join(", ", h.Value);
                    foreach (var h in resp.Content.Headers) headers[h.Key] = string.Join(", ", h.Value);
                    int code = (int)resp.StatusCode;
                    Result r = Result.Success;
                    string err = null;
                    if (code >= 400) { r = Result.ProtocolError; err = "HTTP/1.1 " + code + " " + (resp.ReasonPhrase ?? ((HttpStatusCode)code).ToString()); }
                    Finish(r, err, code, headers, bytes);
                }
            }
            catch (OperationCanceledException)
            {
                Finish(Result.ConnectionError, m_Aborted ? "Request aborted" : "Request timeout", 0, null, null);
            }
            catch (HttpRequestException e)
            {
                string err = e.InnerException is System.Net.Sockets.SocketException se && se.SocketErrorCode == System.Net.Sockets.SocketError.HostNotFound
                    ? "Cannot resolve destination host" : "Cannot connect to destination host";
                Finish(Result.ConnectionError, err, 0, null, null);
            }
            catch (Exception e)
            {
                Finish(Result.ConnectionError, e.Message, 0, null, null);
            }
        }

        private void Finish(Result r, string err, long code, Dictionary<string, string> headers, byte[] bytes)
        {
            lock (m_RequestHeaders)
            {
                if (isDone) return;
                responseCode = code;
                m_ResponseHeaders = headers;
                if (bytes != null)
                {
                    if (downloadHandler != null)
                    {
                        try
                        {
                            downloadHandler.Receive(bytes);
                            if (r == Result.Success && downloadHandler.error != null) { r = Result.DataProcessingError; err = downloadHandler.error; }
                        }
                        catch (Exception e) { r = Result.DataProcessingError; err = e.Message; }
                    }
                }
                result = r;
                error = err;
                isDone = true;
            }
            m_Op.MarkDone();
        }

        public void Abort()
        {
            if (m_Op == null || isDone) return;
            m_Aborted = true;
            try { m_Cts?.Cancel(); } catch (ObjectDisposedException) { }
        }

        public void Dispose()
        {
            Abort();
            downloadHandler?.Dispose();
            uploadHandler?.Dispose();
            certificateHandler?.Dispose();
        }
    }
}
