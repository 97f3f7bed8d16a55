// Groups of the realtime-server stand-in: plain groups (lobby), champions-league match groups (_CL), territory-battle groups (_TB) and infinite-battle groups (_IB), in memory.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace RealtimeServerStandIn
{
    public sealed partial class RealtimeServer
    {
        // Result codes the client reads (its GroupResult).
        private const int CreateGroupFailed = 1, GroupNotExist = 2, GroupIsFull = 3, NotInGroup = 15, NoPermission = 16, NotAllowSpectator = 23, SpectatorFull = 24;
        // Keys of an actor property: player id, camp, team id, player type (1 = spectator).
        private const string KeyPlayerId = "52", KeyCamp = "37", KeyTeamId = "69", KeyPlayerType = "228", KeyCreateTime = "142";

        private enum Kind { Plain, CL, TB, IB }

        private sealed class Group
        {
            public string Id, MasterCid, Lobby;
            public Kind Kind;
            public long CreateAt;
            public JsonObject Props = new JsonObject(), Aps = new JsonObject(), DeclarInfo = new JsonObject();
        }

        private readonly Dictionary<string, Group> _groups = new Dictionary<string, Group>(StringComparer.Ordinal);

        private static readonly HashSet<string> s_InGroupCommands = new HashSet<string>(StringComparer.Ordinal)
        {
            "updateactorproperty", "updateactorproperty_cl", "updateactorproperty_tb", "updategroupproperty", "kickingroup", "kickingroup_tb",
            "becomespectator", "leavespectator", "startmatch", "startmatch_cl", "developmentstartmatch_ib", "cancelmatch", "broadcasttochannel", "chatingroup", "readytip",
        };

        private JsonObject RunGroup(Session s, string cmd, JsonObject data)
        {
            var lc = cmd.ToLowerInvariant();
            switch (lc)
            {
                case "creategroup": return Create(s, data, Kind.Plain, true);
                case "joinorcreategroup": return Create(s, data, Kind.Plain, false);
                case "creategroup_cl": return Create(s, data, Kind.CL, true);
                case "joinorcreategroup_cl": return Create(s, data, Kind.CL, false);
                case "creategroup_ib": return Create(s, data, Kind.IB, true);
                case "joingroup": return Join(s, data, Kind.Plain);
                case "joingroup_tb": return Join(s, data, Kind.TB);
                case "joingroup_cl": return Fail(GroupNotExist, "GroupNotExist"); // battle groups are made by the league schedule, which this stand-in has not
                case "leavegroup": case "leavegroup_cl": case "leavegroup_tb": case "leavegroup_ib": case "closegroup":
                    LeaveAny(s);
                    return Ok();
                case "gettbgroup": return MyGroup(s, Kind.TB) is Group tb ? Ok("group", Dict(tb)) : Ok();
                case "getclbgroup": return Ok();
                case "subscribegroup":
                {
                    var lobby = data["lobby"]?.ToString() ?? "lobby";
                    s.Lobbies.Add(lobby);
                    var list = new JsonArray();
                    foreach (var g in _groups.Values) if (g.Kind == Kind.Plain && g.Lobby == lobby) list.Add(Display(g));
                    return Ok("groups", list);
                }
                case "unsubscribegroup": s.Lobbies.Remove(data["lobby"]?.ToString() ?? "lobby"); return Ok();
                case "subscribegroup_tb":
                {
                    s.SubsTB = true;
                    var cities = Ints(data["cityIds"]);
                    var list = new JsonArray();
                    foreach (var g in _groups.Values) if (g.Kind == Kind.TB && cities.Contains(Int(g.Props["territoryId"]))) list.Add(Dict(g));
                    return Ok("groups", list);
                }
                case "unsubscribegroup_cl": return Ok();
            }

            var my = MyGroup(s, null);
            if (my == null) return s_InGroupCommands.Contains(lc) ? Fail(NotInGroup, "NotInGroup") : null;
            switch (lc)
            {
                case "updateactorproperty": case "updateactorproperty_cl": case "updateactorproperty_tb":
                {
                    if (!(my.Aps[s.Cid] is JsonObject ap)) return Fail(NotInGroup, "NotInGroup");
                    if (data["actorProperty"] is JsonObject props) foreach (var kv in props) ap[kv.Key] = kv.Value?.DeepClone();
                    return Changed(my, s);
                }
                case "updategroupproperty":
                {
                    var props = data["groupProperty"] as JsonObject ?? new JsonObject();
                    foreach (var kv in props)
                        if (kv.Key == "allowSpectator") my.Props["maxSpectatorCount"] = Bool(kv.Value) ? SpectatorLimit(my) : 0;
                        else if (kv.Key != "teamId") my.Props[kv.Key] = kv.Value?.DeepClone();
                    return Changed(my, s);
                }
                case "kickingroup": case "kickingroup_tb":
                {
                    var kid = data["kid"]?.ToString();
                    if (my.Kind != Kind.TB && my.MasterCid != s.Cid) return Fail(NoPermission, "NoPermission");
                    if (kid == null || my.Aps[kid] == null) return Fail(NotInGroup, "NotInGroup");
                    _sessions.TryGetValue(kid, out var kicked);
                    if (kicked != null) Push(kicked, new JsonObject { ["cmd"] = my.Kind == Kind.TB ? "KickedOut_TB" : "KickedOut" });
                    Remove(my, kid, kicked, s);
                    return Ok("group", Dict(my));
                }
                case "becomespectator": case "leavespectator":
                    ((JsonObject)my.Aps[s.Cid])[KeyPlayerType] = lc == "becomespectator" ? 1 : 0;
                    return Changed(my, s);
                case "startmatch_cl": case "developmentstartmatch_ib":
                    my.Props["state"] = 1;
                    my.Props["matchBegin"] = true;
                    return Changed(my, s);
                case "broadcasttochannel":
                    if (data["declarInfo"] is JsonObject info) foreach (var kv in info) my.DeclarInfo[kv.Key] = kv.Value?.DeepClone();
                    return Changed(my, s);
                case "chatingroup":
                    foreach (var o in Members(my, null))
                        Push(o, new JsonObject { ["cmd"] = "UpdateGroupChat", ["group"] = new JsonObject { ["id"] = my.Id, ["chat"] = data["chat"]?.DeepClone() } });
                    return Ok();
                case "readytip":
                    foreach (var o in Members(my, s)) if (o.Cid != my.MasterCid) Push(o, new JsonObject { ["cmd"] = "ReadyTip" });
                    return Ok();
            }
            return null;
        }

        private JsonObject Create(Session s, JsonObject data, Kind kind, bool createOnly)
        {
            var gid = data["gid"]?.ToString();
            if (string.IsNullOrEmpty(gid)) return Fail(CreateGroupFailed, "CreateGroupFailed");
            if (_groups.ContainsKey(gid)) return createOnly ? Fail(CreateGroupFailed, "CreateGroupFailed") : Join(s, data, kind);
            LeaveAny(s);
            var g = new Group { Id = gid, Kind = kind, MasterCid = s.Cid, Lobby = data["lobby"]?.ToString(), CreateAt = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() };
            foreach (var kv in data)
                if (kv.Key != "gid" && kv.Key != "actorProperty" && kv.Key != "createOnly" && kv.Key != "camp" && kv.Key != "allowSpectator" && kv.Key != "host")
                    g.Props[kv.Key] = kv.Value?.DeepClone();
            var mode = Int(data["gameMode"]);
            bool friendly = Bool(data["friendlyBattle"]);
            g.Props["state"] = 0;
            g.Props["visible"] = true;
            g.Props["rcv"] = g.CreateAt;
            // The game's own party sizes (GameModeExtensions.GetGroupMaxPlayerCount): 1V1, 2V2, 4V4 (both sides when friendly), Territory 8, else 1.
            g.Props["maxPlayerCount"] = mode == 1 ? (friendly ? 2 : 1) : mode == 2 ? (friendly ? 4 : 2) : mode == 3 ? (friendly ? 8 : 4) : mode == 51 ? 8 : 1;
            g.Props["maxSpectatorCount"] = Bool(data["allowSpectator"]) ? SpectatorLimit(g) : 0;
            if (friendly && g.Props["restriction"] == null) g.Props["restriction"] = new JsonArray();
            _groups[gid] = g;
            var ap = data["actorProperty"]?.DeepClone() as JsonObject ?? new JsonObject();
            if (data["camp"] != null) ap[KeyCamp] = data["camp"].DeepClone();
            g.Aps[s.Cid] = ap;
            s.GroupId = gid;
            return Changed(g, s);
        }

        private JsonObject Join(Session s, JsonObject data, Kind kind)
        {
            var gid = data["gid"]?.ToString();
            if (gid == null) return Fail(GroupNotExist, "GroupNotExist");
            if (!_groups.TryGetValue(gid, out var g) && kind == Kind.TB && gid.StartsWith("TerritoryBattle_", StringComparison.Ordinal))
            {
                // Territory battles are scheduled by the game server, which this stand-in has not: the group is opened on first join.
                var i = gid.LastIndexOf('_');
                int.TryParse(gid.Substring(i + 1), out var territory);
                g = new Group { Id = gid, Kind = Kind.TB, CreateAt = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() };
                g.Props["state"] = 0;
                g.Props["territoryId"] = territory;
                g.Props["maxPlayerCount"] = 4;
                _groups[gid] = g;
            }
            if (g == null || g.Kind != kind) return Fail(GroupNotExist, "GroupNotExist");
            var ap = data["actorProperty"]?.DeepClone() as JsonObject ?? new JsonObject();
            if (data["camp"] != null) ap[KeyCamp] = data["camp"].DeepClone();
            bool spectator = Int(ap[KeyPlayerType]) == 1;
            int players = 0, spectators = 0;
            foreach (var kv in g.Aps)
            {
                if (kv.Key == s.Cid) continue;
                if (Int(kv.Value?[KeyPlayerType]) == 1) spectators++;
                else if (kind != Kind.TB || Int(kv.Value?[KeyTeamId]) == Int(ap[KeyTeamId])) players++;
            }
            if (spectator && kind != Kind.TB && Int(g.Props["maxSpectatorCount"]) <= 0) return Fail(NotAllowSpectator, "NotAllowSpectator");
            if (spectator && kind != Kind.TB && spectators >= Int(g.Props["maxSpectatorCount"])) return Fail(SpectatorFull, "SpectatorFull");
            if (!spectator && players >= Int(g.Props["maxPlayerCount"], 1)) return Fail(GroupIsFull, "GroupIsFull");
            if (s.GroupId != g.Id) LeaveAny(s);
            g.Aps[s.Cid] = ap;
            s.GroupId = g.Id;
            return Changed(g, s);
        }

        private Group MyGroup(Session s, Kind? kind) =>
            s.GroupId != null && _groups.TryGetValue(s.GroupId, out var g) && (kind == null || g.Kind == kind) ? g : null;

        private void LeaveAny(Session s)
        {
            var g = MyGroup(s, null);
            s.GroupId = null;
            if (g != null) Remove(g, s.Cid, s, s);
        }

        // Takes a member out (gone: its session, actor: who asked); the master leaving (or the last player) closes a non-territory group for everyone.
        private void Remove(Group g, string cid, Session gone, Session actor)
        {
            g.Aps.Remove(cid);
            if (gone != null) gone.GroupId = null;
            bool anyPlayer = false;
            foreach (var kv in g.Aps) if (Int(kv.Value?[KeyPlayerType]) != 1) anyPlayer = true;
            if (g.Kind != Kind.TB && (cid == g.MasterCid || !anyPlayer))
            {
                var rest = Members(g, null);
                _groups.Remove(g.Id);
                foreach (var o in rest) o.GroupId = null;
                if (gone != null && gone != actor) rest.Add(gone);
                foreach (var o in rest) Push(o, Gone(g, o != gone));
                if (g.Kind == Kind.Plain) foreach (var o in Lobby(g)) Push(o, new JsonObject { ["cmd"] = "UpdateDisplayGroups", ["groups"] = new JsonObject { [g.Id] = null } });
                return;
            }
            if (gone != null && gone != actor && g.Kind != Kind.TB) Push(gone, Gone(g, false));
            Changed(g, actor, gone);
        }

        // The push that tells a member the group is gone for them.
        private static JsonObject Gone(Group g, bool dismissed)
        {
            switch (g.Kind)
            {
                case Kind.CL: return new JsonObject { ["cmd"] = "UpdateMatchGroup_CL", ["group"] = null };
                case Kind.IB: return new JsonObject { ["cmd"] = "UpdateGroup_IB", ["group"] = null, ["deleteId"] = g.Id };
                default: return dismissed ? new JsonObject { ["cmd"] = "UpdateGroup", ["group"] = null, ["dismiss"] = 1 } : new JsonObject { ["cmd"] = "UpdateGroup", ["group"] = null };
            }
        }

        // Tells the other members (and the lobby, or the territory-battle subscribers) the group changed; answers the actor with the group.
        private JsonObject Changed(Group g, Session actor, Session extra = null)
        {
            var dict = Dict(g);
            if (g.Kind == Kind.TB)
            {
                var to = Watchers(g);
                if (extra != null && !to.Contains(extra)) to.Add(extra);
                foreach (var o in to) Push(o, new JsonObject { ["cmd"] = "UpdateGroup_TB", ["group"] = dict.DeepClone() });
            }
            else
            {
                var name = g.Kind == Kind.CL ? "UpdateMatchGroup_CL" : g.Kind == Kind.IB ? "UpdateGroup_IB" : "UpdateGroup";
                foreach (var o in Members(g, actor)) Push(o, new JsonObject { ["cmd"] = name, ["group"] = dict.DeepClone() });
                if (g.Kind == Kind.Plain)
                    foreach (var o in Lobby(g)) Push(o, new JsonObject { ["cmd"] = "UpdateDisplayGroups", ["groups"] = new JsonObject { [g.Id] = Display(g) } });
            }
            return Ok("group", dict);
        }

        private List<Session> Members(Group g, Session except)
        {
            var list = new List<Session>();
            foreach (var kv in g.Aps)
                if (_sessions.TryGetValue(kv.Key, out var o) && o != except && o.GroupId == g.Id) list.Add(o);
            return list;
        }

        private List<Session> Lobby(Group g)
        {
            var list = new List<Session>();
            foreach (var o in _sessions.Values) if (g.Lobby != null && o.Lobbies.Contains(g.Lobby)) list.Add(o);
            return list;
        }

        private List<Session> Watchers(Group g)
        {
            var list = Members(g, null);
            foreach (var o in _sessions.Values) if (o.SubsTB && !list.Contains(o)) list.Add(o);
            return list;
        }

        private static int SpectatorLimit(Group g) => Int(g.Props["gameMode"]) == 51 ? 4 : 3;

        // The group as the client's Group/TBGroup/InfiniteBattleGroup read it: the create options, id, mid (master) and aps (client id -> actor property).
        private static JsonObject Dict(Group g)
        {
            var d = (JsonObject)g.Props.DeepClone();
            d["id"] = g.Id;
            if (g.MasterCid != null) d["mid"] = g.MasterCid;
            d["aps"] = g.Aps.DeepClone();
            return d;
        }

        // The lobby's view of a plain group (the client's DisplayGroup); declarInfo is the master's actor property with what BroadcastToChannel added.
        private static JsonObject Display(Group g)
        {
            int players = 0, spectators = 0;
            foreach (var kv in g.Aps) if (Int(kv.Value?[KeyPlayerType]) == 1) spectators++; else players++;
            var info = g.MasterCid != null && g.Aps[g.MasterCid] is JsonObject master ? (JsonObject)master.DeepClone() : new JsonObject();
            foreach (var kv in g.DeclarInfo) info[kv.Key] = kv.Value?.DeepClone();
            info[KeyCreateTime] = g.CreateAt;
            var d = new JsonObject { ["id"] = g.Id, ["playerCount"] = players, ["spectatorCount"] = spectators, ["declarInfo"] = info };
            foreach (var key in new[] { "gameMode", "actMode", "stage", "friendlyBattle", "maxPlayerCount", "maxSpectatorCount" })
                if (g.Props[key] != null) d[key] = g.Props[key].DeepClone();
            return d;
        }
    }
}
