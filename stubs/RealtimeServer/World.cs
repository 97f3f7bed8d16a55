// The territories' commands of the realtime server stand-in, in memory.
// The territory rows are the game-server stand-in's (TerritoryLogic changes them); a client that subscribed gets each change pushed.
// A territory battle's group (_TB) opens when the game server sets the battle; at its time the battle starts in its Photon
// room (StartGame) if attackers joined, or is over without a fight (QuickFinish_TB); the room's end sets its result.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;

namespace RealtimeServerStandIn
{
    public sealed partial class RealtimeServer
    {
        // The sessions subscribed to the territory data, across the stand-ins (the game server pushes to them).
        private static readonly List<Session> s_TerritorySubscribers = new List<Session>();
        // The running stand-in (the one clients subscribe on), and the battles' end timers.
        private static RealtimeServer s_World;
        private readonly List<Timer> _battleTimers = new List<Timer>();

        // The area's commands; null for another area's.
        private JsonObject WorldRun(Session s, string cmd, JsonObject data) => cmd.ToLowerInvariant() switch
        {
            "substerritorydata" => SubsTerritoryData(s),
            "getterritorydata" => GetTerritoryData(),
            "updategroupproperty_tb" => UpdateBattleProperty(data),
            _ => null,
        };

        // SubsTerritoryData(host): the session gets each change from now on; the answer's serial number tells the client
        // whether to fetch the rows.
        private JsonObject SubsTerritoryData(Session s)
        {
            s_World = this;
            lock (s_TerritorySubscribers)
            {
                s_TerritorySubscribers.RemoveAll(o => o.Ws.State != System.Net.WebSockets.WebSocketState.Open);
                if (!s_TerritorySubscribers.Contains(s)) s_TerritorySubscribers.Add(s);
            }
            return new JsonObject { ["_sn"] = GameServerStandIn.GameServer.TerritoryData().Sn };
        }

        // GetTerritoryData(host): every territory's row, with the serial number.
        private static JsonObject GetTerritoryData()
        {
            var (sn, rows) = GameServerStandIn.GameServer.TerritoryData();
            return new JsonObject { ["_sn"] = sn, ["data"] = rows };
        }

        // UpdateTerritoryData: the changed rows, pushed to each subscribed session.
        public static void PushTerritoryUpdate(long sn, JsonArray rows)
        {
            List<Session> subscribers;
            lock (s_TerritorySubscribers) subscribers = new List<Session>(s_TerritorySubscribers);
            foreach (var s in subscribers)
                Push(s, new JsonObject { ["cmd"] = "UpdateTerritoryData", ["_sn"] = sn, ["data"] = rows.DeepClone() });
        }

        // A territory battle set by the game server: its group ("TerritoryBattle_<seq>_<territory>", the sides, the battle's
        // time) opens for the sides' members to join (UpdateGroups_TB to the subscribed), and ends at the battle's time.
        public static void OpenTerritoryBattle(JsonObject props)
        {
            var server = s_World;
            if (server != null && server._listener.IsListening) Task.Run(() => server.OpenBattle(props));
        }

        private void OpenBattle(JsonObject props)
        {
            var id = props["id"].ToString();
            lock (_gate)
            {
                var g = new Group { Id = id, Kind = Kind.TB, CreateAt = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() };
                foreach (var kv in props) if (kv.Key != "id") g.Props[kv.Key] = kv.Value?.DeepClone();
                _groups[id] = g;
                Console.WriteLine($"realtime:   territory battle {id} opens: {props["ATN"]} attacks territory {props["territoryId"]} at {props["battleTime"]}");
                foreach (var o in Watchers(g)) Push(o, new JsonObject { ["cmd"] = "UpdateGroups_TB", ["groups"] = new JsonObject { [id] = Dict(g) } });
                var due = Math.Max(0, Int(props["battleTime"]) * 1000L - DateTimeOffset.UtcNow.ToUnixTimeMilliseconds());
                _battleTimers.Add(new Timer(_ => EndBattle(id), null, due, Timeout.Infinite));
            }
        }

        // The territory battle's sides as its room and result name them: the attackers red, the holder's side blue.
        private const int CampAttacker = 1, CampHolder = 2;

        // UpdateGroupProperty_TB(gid, groupProperty {allowSpectator, teamId}): a side's commander (who need not be in the group)
        // opens or closes its side's spectator seats (four, as the game's territory limit); the sides' members and the
        // subscribed hear it (UpdateGroupProperty_TB, UpdateGroup_TB).
        private JsonObject UpdateBattleProperty(JsonObject data)
        {
            var props = data["groupProperty"] as JsonObject ?? new JsonObject();
            if (!_groups.TryGetValue(data["gid"]?.ToString() ?? "", out var g) || g.Kind != Kind.TB) return Fail(GroupNotExist, "GroupNotExist");
            var team = Int(props["teamId"]);
            if (team == 0 || team != Int(g.Props["attackerId"]) && team != Int(g.Props["defenderId"])) return Fail(NoPermission, "NoPermission");
            if (props["allowSpectator"] != null)
                g.Props[team == Int(g.Props["attackerId"]) ? "attackerMaxSpectatorCount" : "defenderMaxSpectatorCount"] = Bool(props["allowSpectator"]) ? 4 : 0;
            var gp = new JsonObject { ["id"] = g.Id, ["attackerMaxSpectatorCount"] = g.Props["attackerMaxSpectatorCount"]?.DeepClone(), ["defenderMaxSpectatorCount"] = g.Props["defenderMaxSpectatorCount"]?.DeepClone() };
            foreach (var o in Watchers(g)) Push(o, new JsonObject { ["cmd"] = "UpdateGroupProperty_TB", ["groupProperty"] = gp.DeepClone() });
            return Changed(g, null);
        }

        // At the battle's time: with attackers in the group, the battle starts in its Photon room (StartGame with the room's
        // data to each member); with none, it is over without a fight: the holder keeps the territory, the group's members
        // (spectators) get its data (QuickFinish_TB), the group ends with the holder as its owner and the game server logs
        // it and sets the row.
        private void EndBattle(string id)
        {
            int territory, attacker;
            string attackerName;
            lock (_gate)
            {
                if (!_listener.IsListening || !_groups.TryGetValue(id, out var g)) return;
                territory = Int(g.Props["territoryId"]);
                attacker = Int(g.Props["attackerId"]);
                attackerName = g.Props["ATN"]?.ToString();
                foreach (var kv in g.Aps)
                    if (Int(kv.Value?[KeyTeamId]) == attacker && Int(kv.Value?[KeyPlayerType]) != 1)
                    {
                        StartTerritoryBattle(g);
                        return;
                    }
                g.Props["state"] = 2;
                g.Props["owner"] = g.Props["defenderId"]?.DeepClone();
                var battle = TerritoryBattleData(g, null, CampHolder);
                g.Props["battleDetail"] = battle["Detail"].ToJsonString(s_Json);
                battle.Remove("Detail");
                var members = Members(g, null);
                Console.WriteLine($"realtime:   territory battle {id} ends: no attacker joined, the holder keeps territory {territory}; {members.Count} spectator(s) get QuickFinish_TB: {battle.ToJsonString(s_Json)}");
                foreach (var o in members) Push(o, new JsonObject { ["cmd"] = "QuickFinish_TB", ["data"] = battle.DeepClone() });
                Finished(g);
            }
            GameServerStandIn.GameServer.TerritoryBattleOver(territory, attacker, attackerName);
        }

        // The battle's room: its fighters (the attacking team's red, the holder's blue) and, for a territory the guard holds,
        // the guard robots of the territory table (its "robot" column: an AI grade each, flying the plane the AI table names
        // for it), in the game's territory mode (51) with the territory's id; each member gets the room to join.
        private void StartTerritoryBattle(Group g)
        {
            int territory = Int(g.Props["territoryId"]), attacker = Int(g.Props["attackerId"]);
            var actors = new JsonArray();
            foreach (var kv in g.Aps)
                if (Int(kv.Value?[KeyPlayerType]) != 1)
                    actors.Add(new JsonObject { ["camp"] = Int(kv.Value[KeyTeamId]) == attacker ? "Red" : "Blue", ["virtual"] = false, ["props"] = kv.Value.DeepClone() });
            var cells = (Table("territoryOld")?[territory.ToString()]?.ToString() ?? "").Split('/');
            var robots = Int(g.Props["defenderId"]) == 0 && cells.Length > 10 ? cells[10].Split(',', StringSplitOptions.RemoveEmptyEntries) : new string[0];
            for (int n = 0; n < robots.Length; n++)
            {
                var grade = int.Parse(robots[n]);
                actors.Add(new JsonObject
                {
                    ["camp"] = "Blue", ["virtual"] = true,
                    ["props"] = new JsonObject { ["217"] = $"guard_{g.Id}_{n + 1}", ["52"] = 0, ["7"] = $"Guard {n + 1}", ["149"] = AiPlane(grade), ["191"] = grade, ["69"] = 0 },
                });
            }
            var room = new JsonObject { ["terrain"] = s_PvpTerrains[s_Random.Next(s_PvpTerrains.Length)], ["gameMode"] = 51, ["actMode"] = 0, ["territoryId"] = territory, ["actors"] = actors };
            var roomId = Guid.NewGuid().ToString();
            var roomData = room.ToJsonString(s_Json);
            g.Props["state"] = 1;
            g.Props["roomId"] = roomId;
            g.Props["roomData"] = roomData;
            g.Props["photonServer"] = "127.0.0.1";
            Console.WriteLine($"realtime:   territory battle {g.Id} starts in room {roomId}: {roomData}");
            var expireAt = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() + RoomLifeMs;
            foreach (var o in Members(g, null))
                Push(o, new JsonObject { ["cmd"] = "StartGame", ["roomId"] = roomId, ["data"] = roomData, ["server"] = "127.0.0.1", ["expireAt"] = expireAt, ["groupId"] = g.Id, ["encrypt"] = false });
            Changed(g, null);
        }

        // The room's battle is over (the Photon stand-in's GameOver, its status as the game's result calculation reads it):
        // the side its "Battle" names the winner takes or keeps the territory; the group ends with that team as its owner and
        // the members' detail, and the game server logs it and sets the row.
        public static void TerritoryBattleFought(int territory, JsonObject status)
        {
            var server = s_World;
            if (server == null) return;
            int attacker;
            string attackerName;
            bool won;
            lock (server._gate)
            {
                Group g = null;
                foreach (var o in server._groups.Values) if (o.Kind == Kind.TB && Int(o.Props["territoryId"]) == territory && Int(o.Props["state"]) == 1) g = o;
                if (g == null) return;
                attacker = Int(g.Props["attackerId"]);
                attackerName = g.Props["ATN"]?.ToString();
                won = Int(status["Battle"]?["Win"]) == CampAttacker;
                g.Props["state"] = 2;
                g.Props["owner"] = won ? attacker : Int(g.Props["defenderId"]);
                g.Props["battleDetail"] = TerritoryBattleData(g, status, 0)["Detail"].ToJsonString(s_Json);
                Console.WriteLine($"realtime:   territory battle {g.Id} is over: {(won ? attackerName + " takes" : "the holder keeps")} territory {territory}");
                server.Finished(g);
            }
            GameServerStandIn.GameServer.TerritoryBattleOver(territory, attacker, attackerName, true, won);
        }

        // The battle is over: its members leave the group (its detail keeps who fought), and the members and the subscribed
        // get the ended group (UpdateGroup_TB).
        private void Finished(Group g)
        {
            var to = Members(g, null);
            foreach (var o in to) o.GroupId = null;
            g.Aps.Clear();
            foreach (var o in Watchers(g)) if (!to.Contains(o)) to.Add(o);
            foreach (var o in to) Push(o, new JsonObject { ["cmd"] = "UpdateGroup_TB", ["group"] = Dict(g) });
        }

        // The battle's data as the game's result calculation reads it (mode, territory, the winning camp, each member by
        // number with its camp and whether it only watched) and the fighters' detail the war page lists ("ps").
        private static JsonObject TerritoryBattleData(Group g, JsonObject status, int win)
        {
            int attacker = Int(g.Props["attackerId"]), n = 0;
            JsonObject idMap = new JsonObject(), players = new JsonObject();
            var detail = new JsonArray();
            foreach (var kv in g.Aps)
            {
                var ap = kv.Value as JsonObject ?? new JsonObject();
                int camp = Int(ap[KeyTeamId]) == attacker ? CampAttacker : CampHolder, type = Int(ap[KeyPlayerType]);
                var fought = status?["Players"] as JsonObject;
                string hash = null;
                if (fought != null) foreach (var p in status["idMap"] as JsonObject ?? new JsonObject()) if (p.Value?.ToString() == kv.Key) hash = p.Key;
                var mine = hash != null ? fought[hash] as JsonObject : null;
                idMap[(++n).ToString()] = kv.Key;
                players[n.ToString()] = new JsonObject { ["c"] = camp, ["_pt"] = type };
                detail.Add(new JsonObject
                {
                    ["id"] = Int(ap[KeyPlayerId]), ["_nm"] = ap["7"]?.DeepClone(), ["_lv"] = Int(ap["191"]), ["tid"] = Int(ap[KeyTeamId]), ["pa"] = ap["177"]?.DeepClone(),
                    ["c"] = camp, ["_pt"] = type, ["_kc"] = Int(mine?["k"]), ["_dc"] = Int(mine?["d"]),
                });
            }
            return new JsonObject
            {
                ["GameMode"] = "Territory", ["idMap"] = idMap, ["Players"] = players, ["Events"] = new JsonArray(),
                ["Battle"] = new JsonObject { ["Territory"] = Int(g.Props["territoryId"]), ["Win"] = status?["Battle"]?["Win"]?.DeepClone() ?? win, ["Red"] = 0, ["Blue"] = 0, ["owner"] = Int(g.Props["owner"]), ["bidder"] = attacker },
                ["Detail"] = new JsonObject { ["ps"] = detail },
            };
        }

        // A config table of the game's (data/config), as the client reads it.
        private static JsonNode Table(string name)
        {
            var path = System.IO.Path.Combine(AppContext.BaseDirectory, "data", "config", "config_" + name + ".json");
            return System.IO.File.Exists(path) ? JsonNode.Parse(System.IO.File.ReadAllText(path)) : null;
        }

        // The plane the AI table (config_aiPlaneAttr) names first for a grade.
        private static string AiPlane(int grade)
        {
            var rows = Table("aiPlaneAttr") as JsonArray;
            for (int i = 1; rows != null && i < rows.Count; i++)
            {
                var cells = rows[i].ToString().Split(',');
                if (cells.Length > 1 && int.TryParse(cells[0], out var id) && id == grade) return cells[1].Split('|')[0];
            }
            return "";
        }
    }
}
