// Stand-in for the game's servers (server state, JSON-RPC game server, sign-in, billing): plain, in memory, on 127.0.0.1 only.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;

namespace GameServerStandIn
{
    public sealed partial class GameServer : IDisposable
    {
        private static volatile GameServer s_Current;
        private readonly HttpListener _listener = new HttpListener();
        private readonly object _gate = new object();
        private readonly Thread _acceptThread;

        public int Port { get; }
        public string BaseUrl { get; }
        public string RpcUrl => BaseUrl + "index";

        private GameServer(int port)
        {
            Port = port;
            BaseUrl = $"http://127.0.0.1:{port}/";
            _listener.Prefixes.Add(BaseUrl);
            _listener.Start();
            _acceptThread = new Thread(AcceptLoop) { IsBackground = true, Name = "game-server" };
            _acceptThread.Start();
        }

        public static GameServer Start(int port = 27180)
        {
            var server = new GameServer(port);
            s_Current = server;
            Console.WriteLine($"game-server: listening on {server.BaseUrl}");
            return server;
        }

        public void Dispose()
        {
            if (s_Current == this) s_Current = null;
            try { _listener.Stop(); _listener.Close(); } catch (ObjectDisposedException) { }
        }

        // Last verify code sent to an account (e-mail or phone), or null.
        public static string LastVerifyCode(string account)
        {
            var s = s_Current;
            if (s == null || account == null) return null;
            lock (s._gate) return s._verifyCodes.TryGetValue(account, out var code) ? code : null;
        }

        // Only a test may mark an order paid; returns false when the order is unknown.
        public static bool MarkPaid(string orderId)
        {
            var s = s_Current;
            if (s == null || orderId == null) return false;
            lock (s._gate)
            {
                var order = s.FindOrder(orderId);
                if (order == null) return false;
                order.Paid = true;
                order.PayAt = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
                return true;
            }
        }

        private void AcceptLoop()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = _listener.GetContext(); }
                catch (Exception) { return; }
                ThreadPool.QueueUserWorkItem(_ => Handle(ctx));
            }
        }

        private void Handle(HttpListenerContext ctx)
        {
            var req = ctx.Request;
            string body;
            using (var reader = new StreamReader(req.InputStream, Encoding.UTF8)) body = reader.ReadToEnd();
            var path = req.Url.AbsolutePath;
            Console.WriteLine($"game-server: {req.HttpMethod} {req.Url.PathAndQuery}");
            int status = 200;
            string text;
            try
            {
                lock (_gate)
                {
                    if (path == "/serverstate") text = ServerState();
                    else if (path == "/index") text = Rpc(body, req, ctx.Response);
                    else if (path.StartsWith("/onesdkv2_server/user/", StringComparison.Ordinal)) text = SignIn(path.Substring(22), ParseForm(body), req);
                    else if (path.StartsWith("/onesdkv2_server/iap/", StringComparison.Ordinal)) text = Billing(path.Substring(21), ParseForm(body));
                    else if (path == "/") text = "ok";
                    else text = null;
                }
                if (text == null) { status = 404; text = "not found"; }
            }
            catch (Exception e)
            {
                Console.WriteLine($"game-server: error {e.GetType().Name}: {e.Message}");
                status = 500;
                text = e.Message;
            }
            try
            {
                var bytes = Encoding.UTF8.GetBytes(text ?? "");
                ctx.Response.StatusCode = status;
                ctx.Response.ContentType = "application/json; charset=utf-8";
                ctx.Response.ContentLength64 = bytes.Length;
                ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                ctx.Response.Close();
            }
            catch (Exception) { }
        }

        private string ServerState()
        {
            var local = new JsonObject
            {
                ["id"] = "local", ["name"] = "local", ["url"] = RpcUrl, ["state"] = 0, ["test"] = false,
                ["reverseProxy"] = null, ["pingAddress"] = "127.0.0.1",
            };
            return new JsonObject { ["ServerList"] = new JsonArray(local) }.ToJsonString();
        }

        private static Dictionary<string, string> ParseForm(string body)
        {
            var form = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            if (string.IsNullOrEmpty(body)) return form;
            foreach (var pair in body.Split('&'))
            {
                if (pair.Length == 0) continue;
                var i = pair.IndexOf('=');
                var key = WebUtility.UrlDecode(i < 0 ? pair : pair.Substring(0, i));
                form[key] = i < 0 ? "" : WebUtility.UrlDecode(pair.Substring(i + 1));
            }
            return form;
        }

        private static string Get(Dictionary<string, string> form, string key) => form.TryGetValue(key, out var v) && v.Length > 0 ? v : null;
        private static long Now => DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        // The server time each answer carries, in milliseconds as the client's clock takes it.
        private static long NowMs => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
    }
}
