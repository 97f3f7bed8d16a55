// The game's own realtime group client (own code written from its users): logs in to the realtime server over a WebSocket
// with the connect signature, runs commands as {"cmd","id","data"} and matches replies by id, and passes pushed messages on.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Dravinix.MiniJSON;
using UnityEngine;

namespace Dravinix.Realtime
{
    /// <summary>
    /// Members after NONE number implicitly from 1, so inserting one shifts every later value.
    /// </summary>
    public enum Status
    {
        ERROR = -1,
        NONE = 0,
        CONNECTING,
        LOGGING_IN,
        LOGGED_IN,
        QUERY_SIGNATURE_FAILED,
        SIGNATURE_IS_EXPIRED,
        DISCONNECTED,
        LOGGED_OUT,
    }

    public class Realtime : MonoBehaviour
    {
        /// <summary>
        /// The negative codes come from this class; 4106 is compared with the login reply's code.
        /// </summary>
        public const int CodeNotConnected = -100, CodeTimeout = -101, CodeSignatureFailed = -102, CodeSignatureExpired = 4106;

        public string Url;
        public ISignatureFactory SignatureFactory;
        /// <summary>
        /// Seconds of Time.realtimeSinceStartup, which timeScale does not affect.
        /// </summary>
        public float CommandTimeout = 10f;
        public float ReconnectInterval = 5f;
        public readonly WebSocketClient WebSocketClient = new WebSocketClient();

        public event Action<string> OnMessageReceived;
        public event Action<int, string, string> OnDisconnected;
        public event Action<string> OnReconnected;

        public Status State { get; private set; }
        public bool Logged => State == Status.LOGGED_IN;
        public bool LoggedOut { get; private set; }
        public string ClientId { get; private set; }
        public string DefaultPhotonServer { get; private set; }

        sealed class Pending { public TaskCompletionSource<CommandResult> Tcs; public float Deadline; }

        readonly Dictionary<long, Pending> _pending = new Dictionary<long, Pending>();
        Dictionary<string, object> _appData;
        TaskCompletionSource<int> _connecting;
        long _nextId;
        bool _wasLogged;
        /// <summary>
        /// -1 means no reconnect is scheduled.
        /// </summary>
        float _reconnectAt = -1;

        /// <summary>
        /// A null appData keeps the earlier one. When already logged in, the call returns 0 without
        /// reconnecting.
        /// </summary>
        public async Task<int> LoginClientAsync(string clientId, Dictionary<string, object> appData = null)
        {
            ClientId = clientId;
            if (appData != null) _appData = appData;
            LoggedOut = false;
            if (Logged) return 0;
            return await Connect();
        }

        async Task<int> Connect()
        {
            // Callers that overlap share one attempt and all receive its code.
            if (_connecting != null) return await _connecting.Task;
            var tcs = _connecting = new TaskCompletionSource<int>();
            int code;
            // An exception becomes CodeNotConnected, so waiters always get a code.
            try { code = await ConnectInner(); }
            catch (Exception e) { Debug.LogException(e); code = CodeNotConnected; State = Status.DISCONNECTED; }
            // Cleared before completing, so a continuation that calls Connect again starts a fresh
            // attempt.
            _connecting = null;
            tcs.TrySetResult(code);
            return code;
        }

        async Task<int> ConnectInner()
        {
            Signature sign = SignatureFactory != null ? await SignatureFactory.CreateConnectSignature(ClientId) : null;
            // With a factory, a null signature fails; without one, the URL carries no signature
            // fields.
            if (SignatureFactory != null && sign == null)
            {
                State = Status.QUERY_SIGNATURE_FAILED;
                return CodeSignatureFailed;
            }
            if (string.IsNullOrEmpty(Url))
            {
                State = Status.DISCONNECTED;
                return CodeNotConnected;
            }
            State = Status.CONNECTING;
            // Created before Connect so Update can complete it on Open, or with false on Close.
            _opened = new TaskCompletionSource<bool>();
            WebSocketClient.Connect(BuildUrl(sign));
            if (!await _opened.Task)
            {
                State = Status.DISCONNECTED;
                return CodeNotConnected;
            }
            State = Status.LOGGING_IN;
            // Goes through Send because Logged is still false; it times out like any command.
            var r = await Send("login", new Dictionary<string, object> { { "cid", ClientId }, { "app", _appData } });
            if (!r.Success)
            {
                State = r.Code == CodeSignatureExpired ? Status.SIGNATURE_IS_EXPIRED : Status.DISCONNECTED;
                WebSocketClient.Close();
                return r.Code;
            }
            // Only a string replaces DefaultPhotonServer; otherwise the earlier value stays.
            if (r["photon"] is string photon) DefaultPhotonServer = photon;
            if (r["sign"] is IDictionary<string, object> newSign) SignatureFactory?.SetSign(newSign);
            State = Status.LOGGED_IN;
            // Once set, failed reconnects keep rescheduling until LogOut.
            _wasLogged = true;
            return 0;
        }

        TaskCompletionSource<bool> _opened;

        string BuildUrl(Signature s)
        {
            var q = "cid=" + Uri.EscapeDataString(ClientId ?? "");
            if (s != null)
                q += "&t=" + s.Timestamp + "&et=" + s.ExpireAt + "&n=" + Uri.EscapeDataString(s.Nonce ?? "") + "&s=" + Uri.EscapeDataString(s.Content ?? "");
            // A Url that already has '?' gets '&' before the query.
            return Url + (Url.Contains("?") ? "&" : "?") + q;
        }

        public Task<CommandResult> RunCommandAsync(string cmd, Dictionary<string, object> para = null)
        {
            // Not logged in: nothing is sent, and the result carries CodeNotConnected.
            if (!Logged) return Task.FromResult(new CommandResult(CodeNotConnected, "realtime not logged in"));
            return Send(cmd, para);
        }

        public void RunCommand(string cmd, Dictionary<string, object> para = null)
        {
            // No id is registered, so any reply to it is dropped in OnText.
            if (Logged) Send(cmd, para, false);
        }

        Task<CommandResult> Send(string cmd, Dictionary<string, object> para, bool wantReply = true)
        {
            // Ids start at 1 per instance and are shared with login.
            long id = ++_nextId;
            var msg = new Dictionary<string, object> { { "cmd", cmd }, { "id", id } };
            if (para != null) msg["data"] = para;
            // On a send failure, nothing is registered.
            if (!WebSocketClient.Send(Json.Serialize(msg)))
                return Task.FromResult(new CommandResult(CodeNotConnected, "realtime not connected"));
            if (!wantReply) return Task.FromResult(new CommandResult(0, null));
            var p = new Pending { Tcs = new TaskCompletionSource<CommandResult>(), Deadline = Time.realtimeSinceStartup + CommandTimeout };
            _pending[id] = p;
            return p.Tcs.Task;
        }

        public void LogOut()
        {
            // Set before Close: OnClosed then keeps LOGGED_OUT, raises no OnDisconnected and
            // schedules no reconnect.
            LoggedOut = true;
            _wasLogged = false;
            _reconnectAt = -1;
            WebSocketClient.Close();
            State = Status.LOGGED_OUT;
            FailPending("logged out");
        }

        void FailPending(string why)
        {
            if (_pending.Count == 0) return;
            // Copied and cleared first, so continuations that send new commands don't change the
            // dictionary mid-loop.
            var list = new List<Pending>(_pending.Values);
            _pending.Clear();
            foreach (var p in list) p.Tcs.TrySetResult(new CommandResult(CodeNotConnected, why));
        }

        void Update()
        {
            // Socket events are handled here, on the main thread, in queue order.
            while (WebSocketClient.TryDequeue(out var ev))
            {
                switch (ev.Kind)
                {
                    case WebSocketClient.EventKind.Open: _opened?.TrySetResult(true); break;
                    case WebSocketClient.EventKind.Message: OnText(ev.Data); break;
                    case WebSocketClient.EventKind.Error: Debug.LogWarning("Realtime socket error: " + ev.Data); break;
                    case WebSocketClient.EventKind.Close: OnClosed(ev.Code, ev.Data); break;
                }
            }

            if (_pending.Count > 0)
            {
                List<long> late = null;
                // Ids are collected first, since removing from a Dictionary during foreach throws.
                foreach (var kv in _pending)
                    if (Time.realtimeSinceStartup > kv.Value.Deadline) (late ??= new List<long>()).Add(kv.Key);
                if (late != null)
                    foreach (var id in late)
                    {
                        var p = _pending[id];
                        _pending.Remove(id);
                        p.Tcs.TrySetResult(new CommandResult(CodeTimeout, "timeout"));
                    }
            }

            // Waits while a connect attempt is still running.
            if (_reconnectAt >= 0 && Time.realtimeSinceStartup >= _reconnectAt && _connecting == null)
            {
                _reconnectAt = -1;
                Reconnect();
            }
        }

        /// <summary>
        /// Retries only after a login has succeeded and no LogOut has followed.
        /// </summary>
        async void Reconnect()
        {
            if (await Connect() == 0) OnReconnected?.Invoke(ClientId);
            else if (_wasLogged && !LoggedOut) _reconnectAt = Time.realtimeSinceStartup + ReconnectInterval;
        }

        void OnText(string text)
        {
            var dict = Json.Deserialize(text) as Dictionary<string, object>;
            if (dict == null) return;
            // A reply carries the id of its command; anything else is a message the server pushed.
            if (dict.TryGetValue("id", out var idObj) && !dict.ContainsKey("cmd") && idObj != null)
            {
                // The parser gives a long here; Convert also accepts a double.
                long id = Convert.ToInt64(idObj);
                if (_pending.TryGetValue(id, out var p))
                {
                    _pending.Remove(id);
                    // A missing or null code counts as success (0).
                    int code = dict.TryGetValue("code", out var c) && c != null ? Convert.ToInt32(c) : 0;
                    var result = new CommandResult(code, dict.TryGetValue("msg", out var m) ? m as string : null);
                    foreach (var kv in dict)
                        if (kv.Key != "id" && kv.Key != "code" && kv.Key != "msg") result[kv.Key] = kv.Value;
                    result.RawData = text;
                    p.Tcs.TrySetResult(result);
                }
                // A reply with no pending entry (timed out or fire-and-forget) is dropped, not
                // passed on.
                return;
            }
            OnMessageReceived?.Invoke(text);
        }

        void OnClosed(ushort code, string reason)
        {
            // A close before Open makes ConnectInner fail with CodeNotConnected.
            _opened?.TrySetResult(false);
            // Read before State changes below.
            bool wasLogged = Logged;
            if (State != Status.LOGGED_OUT) State = Status.DISCONNECTED;
            FailPending("disconnected");
            // Closes during login or after LogOut raise no event and schedule no reconnect.
            if (!wasLogged) return;
            OnDisconnected?.Invoke(code, reason, null);
            // Kicked (4111, 4115) or logged out: no reconnect.
            if (!LoggedOut && code != 4111 && code != 4115) _reconnectAt = Time.realtimeSinceStartup + ReconnectInterval;
        }

        void OnDestroy()
        {
            // Pending commands are failed so awaiting callers don't wait forever.
            WebSocketClient.Close();
            FailPending("destroyed");
        }
    }
}
