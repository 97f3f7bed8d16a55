// The chat rooms' and IM conversations' commands of the realtime server stand-in, in memory.
// The world chat room: its members (JoinCR) get each message the game server posts as a ChatRoomMsg push, and its
// history on joining. A conversation (a team's or two friends'): messages numbered from 1, kept here; the game server
// posts one and its members' clients are told to sync (syncMsg), then fetch what is newer than theirs (SyncConvMsg,
// SyncConvsMsg) or older (GetMoreMsg).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace RealtimeServerStandIn
{
    public sealed partial class RealtimeServer
    {
        private const int ChatRoomHistory = 50, MsgPage = 20;
        // The stand-in the game server posts to: the one last running a command.
        private static volatile RealtimeServer s_Social;
        private readonly List<JsonObject> _chatRoomMsgs = new List<JsonObject>();
        private readonly Dictionary<int, List<JsonObject>> _convMsgs = new Dictionary<int, List<JsonObject>>();
        private readonly Dictionary<Session, string> _chatRooms = new Dictionary<Session, string>();
        private long _nextChatRoomMsgId = 1;

        // The area's commands; null for another area's.
        private JsonObject SocialRun(Session s, string cmd, JsonObject data)
        {
            s_Social = this;
            switch (cmd.ToLowerInvariant())
            {
                case "joincr":
                    _chatRooms[s] = data["convId"]?.ToString();
                    return Bool(data["getHistoryMsg"]) ? Ok("historyMsg", ChatRoomHistoryMsgs()) : Ok();
                case "getcrhistorymsg": return Ok("historyMsg", ChatRoomHistoryMsgs());
                case "syncconvmsg":
                {
                    var convId = Int(data["convId"]);
                    return Ok("data", new JsonObject { [convId.ToString()] = Conv(convId, m => (long)m["id"] > Int(data["localId"]), false) });
                }
                case "syncconvsmsg":
                {
                    var convs = new JsonObject();
                    if (data["conv"] is JsonObject conv)
                        foreach (var kv in conv)
                            convs[kv.Key] = Conv(Int(JsonValue.Create(kv.Key)), m => (long)m["id"] > Int(kv.Value), false);
                    return Ok("data", convs);
                }
                case "getmoremsg":
                {
                    var convId = Int(data["convId"]);
                    return Ok("data", new JsonObject { [convId.ToString()] = Conv(convId, m => (long)m["id"] < Int(data["msgId"]), true) });
                }
            }
            return null;
        }

        private JsonArray ChatRoomHistoryMsgs() => new JsonArray(_chatRoomMsgs.Select(m => m.DeepClone()).ToArray());

        // A conversation's messages that pass the filter (the last page of them when paging back), with its first id.
        private JsonObject Conv(int convId, Func<JsonObject, bool> which, bool pageBack)
        {
            _convMsgs.TryGetValue(convId, out var all);
            var msgs = (all ?? new List<JsonObject>()).Where(which).ToList();
            if (pageBack) msgs = msgs.Skip(Math.Max(0, msgs.Count - MsgPage)).ToList();
            var result = new JsonObject { ["msgs"] = new JsonArray(msgs.Select(m => m.DeepClone()).ToArray()) };
            if (all != null && all.Count > 0) result["minMsgId"] = all[0]["id"].DeepClone();
            return result;
        }

        /// <summary>The game server posts a world message: each chat room member gets it pushed; the room keeps the last ones.</summary>
        public static void PostToChatRoom(int from, string data)
        {
            var server = s_Social;
            if (server == null) return;
            lock (server._gate)
            {
                var msg = new JsonObject { ["msgId"] = server._nextChatRoomMsgId++, ["data"] = data, ["from"] = from, ["timestamp"] = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() };
                server._chatRoomMsgs.Add(msg);
                if (server._chatRoomMsgs.Count > ChatRoomHistory) server._chatRoomMsgs.RemoveAt(0);
                foreach (var s in server._chatRooms.Keys.Where(server._sessions.ContainsValue).ToList())
                    Push(s, new JsonObject { ["cmd"] = "ChatRoomMsg", ["msg"] = msg.DeepClone() });
            }
        }

        /// <summary>The game server posts a message to a conversation: it is numbered and kept, and the members' clients told to sync.</summary>
        public static void PostToConversation(int convId, int from, string data, IEnumerable<int> members)
        {
            var server = s_Social;
            if (server == null) return;
            lock (server._gate)
            {
                if (!server._convMsgs.TryGetValue(convId, out var msgs)) server._convMsgs[convId] = msgs = new List<JsonObject>();
                msgs.Add(new JsonObject { ["id"] = (long)msgs.Count + 1, ["from"] = from, ["data"] = data, ["timestamp"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds() });
                var to = new HashSet<int>(members);
                foreach (var s in server._sessions.Values.Where(o => to.Contains(o.PlayerId)).ToList())
                    Push(s, new JsonObject { ["cmd"] = "syncMsg", ["convId"] = convId });
            }
        }

        /// <summary>The game server's push to a player's client (a sync request, a realtime message), when the player is online.</summary>
        public static void PushToPlayer(int playerId, JsonObject msg)
        {
            var server = s_Social;
            if (server == null) return;
            lock (server._gate)
                foreach (var s in server._sessions.Values.Where(o => o.PlayerId == playerId).ToList())
                    Push(s, (JsonObject)msg.DeepClone());
        }
    }
}
