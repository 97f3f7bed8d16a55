// Mail part of the game-server stand-in (MailLogic:*): each player's system mails, in memory.
// A new player's mailbox starts with a welcome system mail; receiving a reward marks the mail read and received.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.Json.Nodes;

namespace GameServerStandIn
{
    public sealed partial class GameServer
    {
        private const int ReadStatusRead = 1, ReceiveNone = 0, ReceivePending = 1, ReceiveDone = 2;
        private readonly Dictionary<int, List<JsonObject>> _sysMails = new Dictionary<int, List<JsonObject>>();
        private int _nextMailId = 1;

        private void AddSysMail(List<JsonObject> box, int playerId, string title, string content, string attachment)
        {
            box.Add(new JsonObject
            {
                ["id"] = _nextMailId++, ["Title"] = title, ["Content"] = content, ["CreateAt"] = Now, ["ReceiverId"] = playerId,
                ["Attachment"] = attachment, ["Type"] = 0, ["SenderId"] = 0, ["ReadStatus"] = 0,
                ["ReceiveStatus"] = string.IsNullOrEmpty(attachment) ? ReceiveNone : ReceivePending,
            });
        }

        private List<JsonObject> SysMails(int playerId)
        {
            if (_sysMails.TryGetValue(playerId, out var box)) return box;
            _sysMails[playerId] = box = new List<JsonObject>();
            AddSysMail(box, playerId, "Welcome", "Welcome aboard, pilot! Here is some gold to start with.", "R-gold:500");
            return box;
        }

        // SyncMail(version, platform, channel, sysMailId, sysUnstatus, teamMailId) and SyncSysMail(version, platform,
        // channel, sysMailId, sysUnstatus): the mails newer than the client's last id, and the new status of each mail
        // the client still holds as not received.
        private JsonObject SyncSysMail(JsonArray args, HttpListenerRequest request)
        {
            var player = CurrentPlayer(request);
            if (player == null) return Error(UserNotExistCode, "user not exist");
            var box = SysMails((int)player["id"]);
            long lastId = args.Count > 3 && long.TryParse(args[3]?.ToString(), out var v) ? v : 0;
            var pending = (args.Count > 4 ? args[4]?.ToString() ?? "" : "").Split(',', StringSplitOptions.RemoveEmptyEntries);
            var statuses = new JsonArray();
            foreach (var mail in box.Where(m => pending.Contains(m["id"].ToString()) && (int)m["ReceiveStatus"] != ReceivePending))
                statuses.Add(new JsonObject { ["id"] = mail["id"].DeepClone(), ["ReceiveStatus"] = mail["ReceiveStatus"].DeepClone(), ["ReadStatus"] = mail["ReadStatus"].DeepClone() });
            var mails = new JsonArray(box.Where(m => (int)m["id"] > lastId).Select(m => (JsonNode)m.DeepClone()).ToArray());
            return new JsonObject { ["ServerTime"] = NowMs, ["SysMails"] = mails, ["SysMailStatus"] = statuses, ["SysMailDelete"] = new JsonArray() };
        }

        // ReceiveSysMailReward(id) and ReceiveAllSysMailReward("id,id,…"): each mail's attachment is added to the player
        // and the mail marked read and received; the ids that could not be received come back as FailedIds.
        private JsonObject ReceiveSysMail(JsonArray args, HttpListenerRequest request, bool all)
        {
            var player = CurrentPlayer(request);
            if (player == null) return Error(UserNotExistCode, "user not exist");
            var box = SysMails((int)player["id"]);
            var ids = (args.Count > 0 ? args[0]?.ToString() ?? "" : "").Split(',', StringSplitOptions.RemoveEmptyEntries);
            var failed = new JsonArray();
            int received = 0;
            foreach (var id in ids)
            {
                var mail = box.FirstOrDefault(m => m["id"].ToString() == id.Trim());
                if (mail == null || (int)mail["ReceiveStatus"] != ReceivePending) { failed.Add(long.TryParse(id, out var n) ? n : 0); continue; }
                foreach (var item in ((string)mail["Attachment"]).Split(','))
                {
                    var pair = item.Split(':');
                    var key = pair[0] == "R-gold" ? "Gold" : pair[0] == "R-diamond" ? "Diamond" : null;
                    if (key != null) player[key] = (int)player[key] + int.Parse(pair[1]);
                }
                mail["ReadStatus"] = ReadStatusRead;
                mail["ReceiveStatus"] = ReceiveDone;
                received = int.Parse(id);
            }
            if (!all && received == 0) return Error(MailNotReceivableCode, "mail has nothing to receive");
            var result = PlayerResult(player);
            if (all) result["FailedIds"] = failed;
            else result["MailId"] = received;
            return result;
        }

        // SyncBattleReport(lastId): the battle reports newer than the client's last id; the stand-in keeps none.
        private static JsonObject SyncBattleReport() => new JsonObject { ["ServerTime"] = NowMs, ["BattleReports"] = new JsonArray() };

        private const int MailNotReceivableCode = -30101;
    }
}
