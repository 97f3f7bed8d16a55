// Stand-in for the realtime group server behind Dravinix.Realtime: WebSocket on 127.0.0.1 at /realtime, commands {"cmd","id","data"} answered {"id","code","msg",...}, pushes {"cmd",...}; plain, in memory.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Net.WebSockets;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;

namespace RealtimeServerStandIn
{
    public sealed partial class RealtimeServer : IDisposable
    {
        private const int CodeNotLoggedIn = 4101, CodeSignatureExpired = 4106, CodeKicked = 4111, CodeUnknownCommand = -1;
        private static readonly JsonSerializerOptions s_Json = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        private readonly HttpListener _listener = new HttpListener();
        private readonly object _gate = new object();
        private readonly Dictionary<string, Session> _sessions = new Dictionary<string, Session>(StringComparer.Ordinal);
        private readonly List<Session> _open = new List<Session>();

        public int Port { get; }
        public string Url { get; }

        private sealed class Session
        {
            public WebSocket Ws;
            public readonly object SendLock = new object();
            public string Cid, QueryCid, GroupId;
            public int PlayerId, TeamId, OnlineState = 1;
            public bool SubsTB;
            public readonly HashSet<string> Lobbies = new HashSet<string>(StringComparer.Ordinal);
            public readonly HashSet<int> Follows = new HashSet<int>();
        }

        // Listens at http://127.0.0.1:<port>/realtime/; in one process this shares the port with the game-server stand-in's listener.
        private RealtimeServer(int port)
        {
            Port = port;
            Url = $"ws://127.0.0.1:{port}/realtime";
            _listener.Prefixes.Add($"http://127.0.0.1:{port}/realtime/");
            _listener.Start();
            _ = AcceptLoop();
        }

        public static RealtimeServer Start(int port)
        {
            var server = new RealtimeServer(port);
            Console.WriteLine($"realtime: listening on {server.Url}");
            return server;
        }

        public void Dispose()
        {
            List<Session> open;
            lock (_gate) { open = new List<Session>(_open); _open.Clear(); _sessions.Clear(); }
            foreach (var s in open) Close(s, WebSocketCloseStatus.EndpointUnavailable, "server stopped");
            try { _listener.Stop(); _listener.Close(); } catch (ObjectDisposedException) { }
        }

        private async Task AcceptLoop()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = await _listener.GetContextAsync().ConfigureAwait(false); }
                catch (Exception) { return; }
                _ = Task.Run(() => Serve(ctx));
            }
        }

        private async Task Serve(HttpListenerContext ctx)
        {
            if (!ctx.Request.IsWebSocketRequest)
            {
                ctx.Response.StatusCode = 400;
                ctx.Response.Close();
                return;
            }
            var query = ctx.Request.QueryString;
            var s = new Session { QueryCid = query["cid"] };
            // The connect signature (t, et, n, s) from the game server's CreatSignature: only its expiry is checked.
            bool expired = long.TryParse(query["et"], out var et) && et < DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            try { s.Ws = (await ctx.AcceptWebSocketAsync(null).ConfigureAwait(false)).WebSocket; }
            catch (Exception e) { Console.WriteLine("realtime: handshake failed: " + e.Message); return; }
            Console.WriteLine($"realtime: connected {s.QueryCid}");
            lock (_gate) _open.Add(s);
            var buffer = new byte[16384];
            var text = new List<byte>();
            try
            {
                while (s.Ws.State == WebSocketState.Open)
                {
                    var r = await s.Ws.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None).ConfigureAwait(false);
                    if (r.MessageType == WebSocketMessageType.Close) break;
                    for (int i = 0; i < r.Count; i++) text.Add(buffer[i]);
                    if (!r.EndOfMessage) continue;
                    var msg = Encoding.UTF8.GetString(text.ToArray());
                    text.Clear();
                    if (r.MessageType == WebSocketMessageType.Text) OnText(s, msg, expired);
                }
            }
            catch (Exception) { }
            lock (_gate) Closed(s);
            Close(s, WebSocketCloseStatus.NormalClosure, "");
            Console.WriteLine($"realtime: closed {s.Cid ?? s.QueryCid}");
        }

        private void OnText(Session s, string text, bool expired)
        {
            JsonObject msg;
            try { msg = JsonNode.Parse(text) as JsonObject; }
            catch (JsonException) { return; }
            var cmd = msg?["cmd"]?.ToString();
            if (cmd == null) return;
            var data = msg["data"] as JsonObject ?? new JsonObject();
            JsonObject result;
            lock (_gate)
            {
                try
                {
                    if (cmd == "login") result = expired ? Fail(CodeSignatureExpired, "signature expired") : Login(s, data);
                    else if (s.Cid == null) result = Fail(CodeNotLoggedIn, "not logged in");
                    else result = Run(s, cmd, data);
                }
                catch (Exception e)
                {
                    Console.WriteLine($"realtime: error in {cmd}: {e.GetType().Name}: {e.Message}");
                    result = Fail(500, e.Message);
                }
            }
            var id = msg["id"];
            if (id == null) return;
            var reply = new JsonObject { ["id"] = id.DeepClone(), ["code"] = 0 };
            foreach (var kv in result) reply[kv.Key] = kv.Value?.DeepClone();
            Console.WriteLine($"realtime:   {cmd} -> code {reply["code"]}");
            Send(s, reply);
        }

        private JsonObject Login(Session s, JsonObject data)
        {
            var cid = data["cid"]?.ToString() ?? s.QueryCid;
            if (string.IsNullOrEmpty(cid)) return Fail(CodeNotLoggedIn, "no client id");
            if (_sessions.TryGetValue(cid, out var old) && old != s)
            {
                Closed(old);
                Close(old, (WebSocketCloseStatus)CodeKicked, "logged in elsewhere");
            }
            s.Cid = cid;
            // The client id is prefix_hostMd5_playerId.
            var i = cid.LastIndexOf('_');
            int.TryParse(i < 0 ? cid : cid.Substring(i + 1), out s.PlayerId);
            _sessions[cid] = s;
            PushOnlineState(s);
            // The Photon server of the client's rooms: this machine, where the rooms are served (the game's own default
            // names a fixed address).
            return new JsonObject { ["photon"] = "127.0.0.1" };
        }

        // The socket went away: the player leaves any group and shows offline.
        private void Closed(Session s)
        {
            _open.Remove(s);
            if (s.Cid == null || !_sessions.TryGetValue(s.Cid, out var cur) || cur != s) return;
            _sessions.Remove(s.Cid);
            LeaveAny(s);
            s.OnlineState = 0;
            PushOnlineState(s);
        }

        private JsonObject Run(Session s, string cmd, JsonObject data)
        {
            switch (cmd.ToLowerInvariant())
            {
                // The client reads the time in milliseconds (TimeVerifier sets it against ServerTimestamp_MS).
                case "timing": return new JsonObject { ["t"] = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() };
                case "jointeam": s.TeamId = Int(data["tid"]); return Ok();
                case "leftteam": s.TeamId = 0; return Ok();
                case "getos": return OnlineStates(data["pid"]);
                case "followos":
                    if (!Bool(data["append"])) s.Follows.Clear();
                    foreach (var pid in Ints(data["fid"])) s.Follows.Add(pid);
                    return OnlineStates(data["fid"]);
                case "updateos": s.OnlineState = Int(data["state"]); PushOnlineState(s); return Ok();
                case "readytostart_cl": return Ok();
                // Each area's commands (stubs/RealtimeServer/<Area>.cs), then the groups'.
                default: return SocialRun(s, cmd, data) ?? PvpRun(s, cmd, data) ?? WorldRun(s, cmd, data) ?? RunGroup(s, cmd, data) ?? Fail(CodeUnknownCommand, "unknown command " + cmd);
            }
        }

        private JsonObject OnlineStates(JsonNode ids)
        {
            var states = new JsonObject();
            foreach (var pid in Ints(ids))
                foreach (var o in _sessions.Values)
                    if (o.PlayerId == pid && o.OnlineState > 0) states[pid.ToString()] = o.OnlineState;
            return new JsonObject { ["state"] = states };
        }

        private void PushOnlineState(Session s)
        {
            foreach (var o in _sessions.Values)
                if (o != s && o.Follows.Contains(s.PlayerId)) Push(o, new JsonObject { ["cmd"] = "OSC", ["p"] = s.PlayerId, ["s"] = s.OnlineState });
        }

        private static void Push(Session s, JsonObject msg) => Send(s, msg);

        private static void Send(Session s, JsonObject msg)
        {
            var bytes = Encoding.UTF8.GetBytes(msg.ToJsonString(s_Json));
            lock (s.SendLock)
            {
                try
                {
                    if (s.Ws.State == WebSocketState.Open)
                        s.Ws.SendAsync(new ArraySegment<byte>(bytes), WebSocketMessageType.Text, true, CancellationToken.None).GetAwaiter().GetResult();
                }
                catch (Exception) { }
            }
        }

        private static void Close(Session s, WebSocketCloseStatus status, string reason)
        {
            lock (s.SendLock)
            {
                try
                {
                    if (s.Ws.State == WebSocketState.Open || s.Ws.State == WebSocketState.CloseReceived)
                        s.Ws.CloseOutputAsync(status, reason, CancellationToken.None).Wait(2000);
                }
                catch (Exception) { }
            }
        }

        private static JsonObject Ok() => new JsonObject();
        private static JsonObject Ok(string key, JsonNode value) => new JsonObject { [key] = value };
        private static JsonObject Fail(int code, string msg) => new JsonObject { ["code"] = code, ["msg"] = msg };

        // Numbers, booleans and numeric strings, whether parsed or made here.
        private static int Int(JsonNode n, int def = 0)
        {
            if (!(n is JsonValue v)) return def;
            switch (v.GetValueKind())
            {
                case JsonValueKind.Number: return (int)double.Parse(v.ToJsonString(), CultureInfo.InvariantCulture);
                case JsonValueKind.True: return 1;
                case JsonValueKind.False: return 0;
                case JsonValueKind.String: return int.TryParse(v.GetValue<string>(), NumberStyles.Integer, CultureInfo.InvariantCulture, out var i) ? i : def;
                default: return def;
            }
        }

        private static bool Bool(JsonNode n) => Int(n) != 0;

        private static List<int> Ints(JsonNode n)
        {
            var list = new List<int>();
            if (n is JsonArray a) foreach (var x in a) list.Add(Int(x));
            return list;
        }
    }
}
