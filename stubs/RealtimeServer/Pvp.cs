// The PvP matching's commands of the realtime server stand-in, in memory: a group that starts its match waits for
// opponents; no other player is simulated, so when the wait ends the other side is filled with virtual actors (the
// game's own robots, which the room's master client flies), the members are told to prepare (PrepareToStartGame),
// and once each has answered ReadyToStart they get the battle room to join (StartGame) with the room's data.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace RealtimeServerStandIn
{
    public sealed partial class RealtimeServer
    {
        // How long a match waits for opponents before it is filled (ms), and how long its room stays open to rejoin.
        private const int MatchWaitMs = 3000, RoomLifeMs = 30 * 60 * 1000;
        // The network's round trip the client sees for a command it sends as its battle starts (ms).
        private const int ReplyLatencyMs = 150;
        // The battle system's terrains (the game's TerrainNameHelper); a match's room flies over one of them at random.
        private static readonly string[] s_PvpTerrains = { "HY", "CZ", "FM", "DFHL", "TC", "FS", "KS" };
        private static readonly Random s_Random = new Random();
        // A match's members who have not yet answered ReadyToStart, by group id.
        private readonly Dictionary<string, HashSet<string>> _preparing = new Dictionary<string, HashSet<string>>(StringComparer.Ordinal);
        // When each group's match started (a cancelled or restarted match's wait ends unheard).
        private readonly Dictionary<string, long> _matchStarted = new Dictionary<string, long>(StringComparer.Ordinal);

        // The area's commands; null for another area's.
        private JsonObject PvpRun(Session s, string cmd, JsonObject data) => cmd.ToLowerInvariant() switch
        {
            "startmatch" => StartMatch(s),
            "cancelmatch" => CancelMatch(s),
            "readytostart" => ReadyToStart(s, data),
            "leavegroup" when Bool(data["forBattle"]) => LeaveForBattle(s),
            "creategroup_ib" => CreateInfiniteGroup(s, data),
            "readytostart_ib" => ReadyToStartInfinite(s, data),
            "subscribegroup_cl" => SubscribeLeague(s, data),
            _ => null,
        };

        private JsonObject StartMatch(Session s)
        {
            var g = MyGroup(s, Kind.Plain);
            if (g == null) return Fail(NotInGroup, "NotInGroup");
            g.Props["state"] = 1;
            g.Props["matchBegin"] = true;
            g.Props["matchWillBegin"] = true;
            var started = _matchStarted[g.Id] = DateTime.UtcNow.Ticks;
            Task.Delay(MatchWaitMs).ContinueWith(_ => { lock (_gate) Matched(g, started); });
            return Changed(g, s);
        }

        private JsonObject CancelMatch(Session s)
        {
            var g = MyGroup(s, Kind.Plain);
            if (g == null) return Fail(NotInGroup, "NotInGroup");
            g.Props["state"] = 0;
            g.Props["matchBegin"] = false;
            g.Props["matchWillBegin"] = false;
            return Changed(g, s);
        }

        // The wait is over and the group still matching: its members are told to prepare.
        private void Matched(Group g, long started, string prepare = "PrepareToStartGame")
        {
            if (!_groups.TryGetValue(g.Id, out var now) || now != g || !_matchStarted.TryGetValue(g.Id, out var at) || at != started || !Bool(g.Props["matchWillBegin"])) return;
            var members = new HashSet<string>(StringComparer.Ordinal);
            foreach (var o in Members(g, null)) members.Add(o.Cid);
            _preparing[g.Id] = members;
            Console.WriteLine($"realtime:   match of group {g.Id} ends its {MatchWaitMs} ms wait with {members.Count} player(s); they prepare to start");
            foreach (var o in Members(g, null)) Push(o, new JsonObject { ["cmd"] = prepare, ["gid"] = g.Id });
        }

        // A member is ready; once all are, each gets the room to join.
        private JsonObject ReadyToStart(Session s, JsonObject data)
        {
            var gid = data["gid"]?.ToString() ?? s.GroupId;
            if (gid == null || !_preparing.TryGetValue(gid, out var waiting) || !_groups.TryGetValue(gid, out var g)) return Ok();
            waiting.Remove(s.Cid);
            if (waiting.Count > 0) return Ok();
            _preparing.Remove(gid);
            g.Props["matchWillBegin"] = false;
            var roomId = Guid.NewGuid().ToString();
            var roomData = RoomData(g).ToJsonString(s_Json);
            var expireAt = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() + RoomLifeMs;
            Console.WriteLine($"realtime:   group {gid} starts in room {roomId}: {roomData}");
            foreach (var o in Members(g, null))
                Push(o, new JsonObject { ["cmd"] = "StartGame", ["roomId"] = roomId, ["data"] = roomData, ["server"] = "127.0.0.1", ["expireAt"] = expireAt, ["groupId"] = gid, ["encrypt"] = false });
            return Ok();
        }

        // A virtual actor with a member's loadout, named as the game's robots are numbered.
        private static JsonObject Robot(Group g, JsonObject member, string camp, int n)
        {
            var robot = (JsonObject)member.DeepClone();
            robot["217"] = $"robot_{g.Id}_{n}";
            robot["52"] = 0;
            robot["7"] = $"AI {n}";
            return new JsonObject { ["camp"] = camp, ["virtual"] = true, ["props"] = robot };
        }

        // A member leaves its group to go to the battle: answered a few frames later, as a server across the network is
        // (the game's versus page reads the match's success in the frames between the start and this answer).
        private JsonObject LeaveForBattle(Session s)
        {
            System.Threading.Thread.Sleep(ReplyLatencyMs);
            LeaveAny(s);
            return Ok();
        }

        // The limited-time activity's score challenge (the game's CLG_SC), matched as a versus mode is.
        private const int ScoreChallengeMode = 63;

        // The room's data the Photon server reads: the group's mode and options, a terrain, and the actors. In a versus
        // mode (1v1, 2v2, 4v4: the game's PHOTON_VER_* modes, and the score challenge) the group's members are the blue side, and virtual actors
        // fill both sides to the group's size, each flying the loadout of the member it stands beside or against; in
        // the other modes the members alone.
        private JsonObject RoomData(Group g)
        {
            var actors = new JsonArray();
            var members = new List<JsonObject>();
            foreach (var kv in g.Aps)
                if (Int(kv.Value?[KeyPlayerType]) != 1) members.Add((JsonObject)kv.Value.DeepClone());
            foreach (var m in members) actors.Add(new JsonObject { ["camp"] = "Blue", ["virtual"] = false, ["props"] = m });
            var mode = Int(g.Props["gameMode"]);
            if ((mode >= 1 && mode <= 3 || mode == ScoreChallengeMode) && members.Count > 0)
            {
                int side = Math.Max(members.Count, Int(g.Props["maxPlayerCount"], 1)), n = 0;
                for (int i = members.Count; i < side; i++) actors.Add(Robot(g, members[i % members.Count], "Blue", ++n));
                for (int i = 0; i < side; i++) actors.Add(Robot(g, members[i % members.Count], "Red", ++n));
            }
            var room = new JsonObject { ["terrain"] = s_PvpTerrains[s_Random.Next(s_PvpTerrains.Length)], ["actors"] = actors };
            foreach (var key in new[] { "gameMode", "actMode", "stage", "friendlyBattle", "autoStart" })
                if (g.Props[key] != null) room[key] = g.Props[key].DeepClone();
            return room;
        }

        // The infinite battle's camps (its camp-flag controller colours three) and the players each holds.
        private const int InfiniteCamps = 3, InfiniteCampSize = 1;

        // An infinite battle's group (CreateGroup_IB): the actor joins now (its "207") for the battle's plane category
        // (its "82", the group's "battlePlaneCat"); the battle starts at the group's "battleTime", once the match's wait is
        // over, when the members are told to prepare (PrepareToStartGame_IB).
        private JsonObject CreateInfiniteGroup(Session s, JsonObject data)
        {
            var created = Create(s, data, Kind.IB, true);
            if (created["code"] != null || !_groups.TryGetValue(data["gid"]?.ToString() ?? "", out var g)) return created;
            var ap = (JsonObject)g.Aps[s.Cid];
            ap["207"] = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            ap["82"] = g.Props["battlePlaneCat"]?.DeepClone();
            g.Props["maxPlayerCount"] = InfiniteCampSize;
            g.Props["matchBegin"] = true;
            g.Props["matchWillBegin"] = true;
            g.Props["battleTime"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds() + MatchWaitMs / 1000;
            var started = _matchStarted[g.Id] = DateTime.UtcNow.Ticks;
            Task.Delay(MatchWaitMs).ContinueWith(_ => { lock (_gate) Matched(g, started, "PrepareToStartGame_IB"); });
            return Changed(g, s);
        }

        // A member of an infinite battle is ready; once all are, each gets the room (StartGame_IB): the group's members in
        // camp 1 and the game's robots, each with a member's loadout and planes, holding the other camps.
        private JsonObject ReadyToStartInfinite(Session s, JsonObject data)
        {
            var gid = data["gid"]?.ToString() ?? s.GroupId;
            if (gid == null || !_preparing.TryGetValue(gid, out var waiting) || !_groups.TryGetValue(gid, out var g)) return Ok();
            waiting.Remove(s.Cid);
            if (waiting.Count > 0) return Ok();
            _preparing.Remove(gid);
            g.Props["matchWillBegin"] = false;
            var actors = new JsonArray();
            var members = new List<JsonObject>();
            foreach (var kv in g.Aps) members.Add((JsonObject)kv.Value.DeepClone());
            foreach (var m in members) actors.Add(new JsonObject { ["camp"] = "Blue", ["campId"] = 1, ["virtual"] = false, ["props"] = m });
            int n = 0;
            for (int camp = 1; camp <= InfiniteCamps && members.Count > 0; camp++)
                for (int i = camp == 1 ? members.Count : 0; i < InfiniteCampSize; i++)
                {
                    var robot = Robot(g, members[n % members.Count], "Blue", ++n);
                    robot["campId"] = camp;
                    actors.Add(robot);
                }
            var room = new JsonObject { ["terrain"] = s_PvpTerrains[s_Random.Next(s_PvpTerrains.Length)], ["actors"] = actors, ["gameMode"] = g.Props["gameMode"]?.DeepClone() };
            var roomId = Guid.NewGuid().ToString();
            var roomData = room.ToJsonString(s_Json);
            Console.WriteLine($"realtime:   infinite battle group {gid} starts in room {roomId}: {roomData}");
            foreach (var o in Members(g, null))
                Push(o, new JsonObject { ["cmd"] = "StartGame_IB", ["roomId"] = roomId, ["data"] = roomData, ["server"] = "127.0.0.1",
                    ["expireAt"] = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() + RoomLifeMs, ["groupId"] = gid, ["encrypt"] = false });
            return Ok();
        }

        // The Champions League's group stage: its groups A-D (the game's ChampionsLeague_GroupType 0-3), each an
        // 8-to-4 tie of three rounds (stages 82401-82403); the battle id names the stage and the group
        // (stage * 10 + group), as a stake on it is sent back to the game server.
        private const int LeagueEightToFour = 824, LeagueGroups = 4, LeagueRounds = 3;

        // SubscribeGroup_CL: the league's groups while its table's season is in its group stage, built from the request:
        // in each group the subscribing player meets one of the game's robots, the first rounds waiting for their
        // battle and the deciding round undetermined (the round the stake page takes stakes on).
        private JsonObject SubscribeLeague(Session s, JsonObject data)
        {
            var groups = new JsonArray();
            if (LeagueInGroupStage())
                for (int group = 0; group < LeagueGroups; group++)
                    for (int round = 1; round <= LeagueRounds; round++)
                    {
                        int stage = LeagueEightToFour * 100 + round;
                        groups.Add(new JsonObject
                        {
                            ["id"] = $"CL_{data["host"]}_{group}_{stage}", ["bId"] = stage * 10 + group, ["stg"] = stage, ["group"] = group,
                            ["state"] = round < LeagueRounds ? 0 : 99, ["aId"] = s.PlayerId, ["dId"] = group + 1, ["dNm"] = $"AI {group + 1}",
                        });
                    }
            Console.WriteLine($"realtime:   the league's group stage holds {groups.Count} round(s) for player {s.PlayerId}");
            return Ok("groups", groups);
        }

        // A season of the league's table (config_championsLeague) holds now in its group stage.
        private static bool LeagueInGroupStage()
        {
            JsonNode Table(string name)
            {
                var path = System.IO.Path.Combine(AppContext.BaseDirectory, "data", "config", "config_" + name + ".json");
                return System.IO.File.Exists(path) ? JsonNode.Parse(System.IO.File.ReadAllText(path)) : null;
            }
            // The table's times are the server zone's (the game's appCfg ServerTimezoneOffsetSeconds).
            var now = DateTime.UtcNow.AddSeconds((double?)Table("appCfg")?["ServerTimezoneOffsetSeconds"] ?? 0);
            foreach (var kv in Table("championsLeague") as JsonObject ?? new JsonObject())
            {
                var stage = kv.Value?["groupCompetition"];
                if (DateTime.TryParse(stage?["startTime"]?.ToString(), out var from) && DateTime.TryParse(stage?["endTime"]?.ToString(), out var to) && now >= from && now <= to)
                    return true;
            }
            return false;
        }
    }
}
