// The game's own WebSocket connection of the realtime client, on WebSocketSharp (own code written from its users): events are queued and handed out on the main thread.
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using WebSocketSharp;

namespace Dravinix.Realtime
{
    public class WebSocketClient
    {
        public enum EventKind { Open, Message, Close, Error }

        public struct Event
        {
            public EventKind Kind;
            public string Data;
            public ushort Code;
        }

        WebSocket _ws;
        readonly ConcurrentQueue<Event> _events = new ConcurrentQueue<Event>();
        LogLevel _logLevel = LogLevel.Error;

        public bool LogEventMsg { get; set; }

        public LogLevel LogLevel
        {
            get => _logLevel;
            set { _logLevel = value; if (_ws != null) _ws.Log.Level = value; }
        }

        public bool IsOpen => _ws != null && _ws.ReadyState == WebSocketState.Open;

        /// <summary>Starts connecting; the outcome comes back as an Open or Close event.</summary>
        public void Connect(string url)
        {
            Close();
            WebSocket ws;
            try { ws = new WebSocket(url); }
            catch (Exception e)
            {
                _events.Enqueue(new Event { Kind = EventKind.Close, Code = 1006, Data = e.Message });
                return;
            }
            if (ws.Log.Level != _logLevel) ws.Log.Level = _logLevel;
            ws.OnOpen += (s, e) => { if (ws == _ws) _events.Enqueue(new Event { Kind = EventKind.Open }); };
            ws.OnMessage += (s, e) => { if (ws == _ws && e.IsText) _events.Enqueue(new Event { Kind = EventKind.Message, Data = e.Data }); };
            ws.OnError += (s, e) => { if (ws == _ws) _events.Enqueue(new Event { Kind = EventKind.Error, Data = e.Message }); };
            ws.OnClose += (s, e) => { if (ws == _ws) _events.Enqueue(new Event { Kind = EventKind.Close, Code = e.Code, Data = e.Reason }); };
            _ws = ws;
            // The library's own async calls need delegate BeginInvoke, which .NET does not have: run the blocking ones on the pool.
            Task.Run(() =>
            {
                try { ws.Connect(); }
                catch (Exception e) { if (ws == _ws) _events.Enqueue(new Event { Kind = EventKind.Close, Code = 1006, Data = e.Message }); }
            });
        }

        public bool Send(string text)
        {
            if (!IsOpen) return false;
            if (LogEventMsg) UnityEngine.Debug.Log("Realtime send: " + text);
            var ws = _ws;
            try { ws.Send(text); }
            catch (Exception e) { UnityEngine.Debug.LogWarning("Realtime send failed: " + e.Message); return false; }
            return true;
        }

        public void Close()
        {
            var ws = _ws;
            _ws = null;
            if (ws != null && ws.ReadyState != WebSocketState.Closed) Task.Run(() => { try { ws.Close(); } catch (Exception) { } });
        }

        public bool TryDequeue(out Event ev)
        {
            if (!_events.TryDequeue(out ev)) return false;
            if (LogEventMsg && ev.Kind == EventKind.Message) UnityEngine.Debug.Log("Realtime recv: " + ev.Data);
            return true;
        }
    }
}
