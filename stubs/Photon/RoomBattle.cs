// Stand-in for the Photon game server's battle plugin, in process: an online room made from a match's room data (the
// realtime server's StartGame "data", kept as the room's "RoomData" property) gets the plain events the game's code
// waits for, built from that data and from what the client sends: StartLoadBattlefield once the player has joined;
// after BattleSceneLoaded the time (SyncTime), the active players, each actor's unit (UnitsJoinBattlefield) and the
// score (UpdateBattlefieldInfo); for each ApplyDamage the damage (UpdateDamageContent) and the unit's new HP and lives
// (UpdateUnitData); in a mission mode (ColSato, LtGenVictor) the waves of NPC planes its mission table lists, one wave
// joining the battlefield (UnitJoinBattlefield, the wave's number in UpdateBattlefieldInfo) once the last is shot down;
// and GameOverAndPostResult once one side has no lives left or the room's time is up, with the battle's status as the
// game's result calculation reads it. Other players are not simulated: a virtual actor is the game's own robot and an
// NPC plane the game's own AI plane, both flown by the room's master client.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;
using ExitGames.Client.Photon;
using Photon.Pun;
using UnityEngine;

namespace Photon.Realtime
{
    internal static partial class RoomBattle
    {
        // The game's event codes (its PlaneEventCode) and the keys of its room, actor and unit data.
        const byte EvSyncActive = 3, EvSceneLoaded = 4, EvDamageContent = 12, EvStartLoad = 15, EvUnitData = 16, EvUnitJoin = 20, EvUnitsJoin = 21,
            EvApplyDamage = 47, EvSyncTime = 50, EvBattlefieldInfo = 63, EvGameOverAndPost = 67;
        const byte KeyActorProps = 0, KeyRoomProps = 1, KeyCamp = 37, KeyGameMode = 47, KeyActMode = 66, KeyStage = 67, KeyFriendly = 68,
            KeyName = 7, KeyPlayerId = 52, KeyLevel = 191, KeyMedal = 182, KeyIsMaster = 90, KeyPlayersInRoom = 91, KeyActorNr = 101,
            KeyHp = 103, KeyLives = 121, KeyProperty = 122, KeyKills = 128, KeyDeaths = 129, KeyTotalLives = 132, KeyRedScore = 136,
            KeyBlueScore = 137, KeyMaxGameTime = 145, KeyOvertime = 146, KeyPlane = 149, KeyTerrain = 175, KeyHash = 186, KeyCannon = 189,
            KeyMissile = 190, KeyUnitType = 193, KeyVirtual = 197, KeyAutoStart = 213, KeyRematch = 214, KeyClientId = 217, KeyCoord = 162,
            KeySkin = 56, KeyGrade = 100, KeyWave = 143, KeyMaxWave = 144;
        // The game's camps (Red 1, Blue 2) and its player unit type (PhotonUnitType.Player).
        const int CampRed = 1, CampBlue = 2, UnitPlayer = 0, UnitNpcPlane = 1;
        // The mission modes (the game's GameMode.ColSato and LtGenVictor) and their mission tables.
        static readonly Dictionary<int, string> s_Missions = new Dictionary<int, string> { [61] = "config_colSatoMission.json", [62] = "config_ltGenVictorMission.json" };
        // A room's time (ms) and each actor's lives: one life each, and the battle ends when a side has none left.
        const int MaxGameTimeMs = 180000;
        const byte LivesEach = 1;

        sealed class Fighter
        {
            public byte Hash; public string ClientId; public int Camp; public bool Virtual;
            public float Hp; public byte Lives = LivesEach, Kills, Deaths; public int Medal, Grade, Facility;
            public Dictionary<byte, object> Actor, Unit;
        }

        sealed class Battle
        {
            public JsonObject Data; public readonly List<Fighter> Fighters = new List<Fighter>();
            public long StartMs = -1, TimeMs = MaxGameTimeMs; public bool Over;
            public readonly List<(byte Killer, int Victim)> Kills = new List<(byte, int)>();
            // A mission's waves (each a list of AI grade and count), the wave flying now, and the next unit number.
            public List<List<(int Grade, int Count)>> Waves; public int Wave, Stage; public byte NextHash;
        }

        static readonly Dictionary<Room, Battle> s_Battles = new Dictionary<Room, Battle>();
        static int s_NextResultId = 1;

        /// <summary>The local player has joined an online room: a room made from a match's data starts loading its battlefield.</summary>
        internal static void OnJoined(Room r)
        {
            if (s_Battles.ContainsKey(r) || !(r.CustomProperties["RoomData"] is byte[] bytes)) return;
            JsonObject data;
            try { data = JsonNode.Parse(System.Text.Encoding.UTF8.GetString(bytes)) as JsonObject; }
            catch (JsonException) { return; }
            if (data?["actors"] is not JsonArray actors) return;
            var b = new Battle { Data = data };
            s_Battles[r] = b;
            var me = PhotonNetwork.LocalPlayer;
            byte next = (byte)Math.Max(r.NextActorNumber, me.ActorNumber + 1);
            bool meTaken = false;
            var actorList = new List<Dictionary<byte, object>>();
            foreach (var node in actors)
            {
                var a = (JsonObject)node;
                bool isVirtual = a["virtual"]?.GetValue<bool>() == true;
                var props = a["props"] as JsonObject ?? new JsonObject();
                // The room's first real player is this client (no other client joins in process); the other actors take the
                // next actor numbers.
                bool mine = !isVirtual && !meTaken;
                meTaken |= mine;
                var f = new Fighter
                {
                    Virtual = isVirtual, ClientId = props["217"]?.ToString(), Camp = a["camp"]?.ToString() == "Red" ? CampRed : CampBlue,
                    Hash = mine ? (byte)me.ActorNumber : next++, Medal = Int(props["182"]),
                };
                f.Actor = new Dictionary<byte, object>
                {
                    [KeyClientId] = f.ClientId, [KeyActorNr] = f.Hash, [KeyCamp] = f.Camp, [KeyName] = props["7"]?.ToString() ?? "",
                    [KeyPlayerId] = Int(props["52"]), [KeyLevel] = Int(props["191"], 1), [KeyMedal] = f.Medal, [KeyActMode] = Int(props["66"]),
                    [KeyPlane] = props["149"]?.ToString() ?? "", [KeyVirtual] = isVirtual, [KeyIsMaster] = !isVirtual && f.Hash == r.MasterClientId,
                    [KeyPlayersInRoom] = actors.Count,
                };
                f.Unit = UnitOf(f, props, Int(data["gameMode"]), b.Fighters.Count);
                CampFlagActor(b, f, a);
                b.Fighters.Add(f);
                actorList.Add(f.Actor);
            }
            b.NextHash = next;
            // The stage: the room's, else the one its first actor plays (the actor's "67").
            b.Stage = Int(data["stage"], actors.Count > 0 ? Int(actors[0]?["props"]?["67"]) : 0);
            LoadMission(b, Int(data["gameMode"]), b.Stage);
            AirbaseFacilities(b);
            var roomProps = new Dictionary<byte, object>
            {
                [KeyGameMode] = Int(data["gameMode"]), [KeyActMode] = Int(data["actMode"]), [KeyStage] = b.Stage,
                [KeyTerrain] = data["terrain"]?.ToString() ?? "HY", [KeyFriendly] = Bool(data["friendlyBattle"]), [KeyAutoStart] = Bool(data["autoStart"]),
                [KeyRematch] = false, [KeyMaxGameTime] = (int)b.TimeMs, [KeyOvertime] = 0,
            };
            if (data["territoryId"] != null) roomProps[KeyTerritoryId] = Int(data["territoryId"]);
            Debug.Log($"photon: room {r.Name} starts loading its battlefield: mode {roomProps[KeyGameMode]} over {roomProps[KeyTerrain]}, {actorList.Count} actors ("
                + string.Join(", ", b.Fighters.FindAll(f => f.Actor != null).ConvertAll(f => $"#{f.Hash} {f.Actor[KeyName]} {(f.Camp == CampBlue ? "blue" : "red")}{(f.Virtual ? " virtual" : "")}")) + ")");
            Send(r, EvStartLoad, new Dictionary<byte, object> { [KeyRoomProps] = roomProps, [KeyActorProps] = actorList.ToArray() });
        }

        /// <summary>An event the client raised in an online room: the battle plugin's part of it.</summary>
        internal static void OnRaised(Room r, byte code, object content)
        {
            if (!s_Battles.TryGetValue(r, out var b) || b.Over) return;
            if (code == EvSceneLoaded && b.StartMs < 0)
            {
                b.StartMs = LocalRoomService.NowMs;
                var units = new List<Dictionary<byte, object>>();
                var active = new List<byte>();
                foreach (var f in b.Fighters)
                {
                    if (f.Actor == null && f.Facility == 0) continue;
                    units.Add(f.Unit);
                    if (!f.Virtual) active.Add(f.Hash);
                }
                Debug.Log($"photon: the battlefield is loaded; {units.Count} units join it");
                Send(r, EvSyncTime, Make("TimeData", ("Time1", 0), ("Time2", PhotonNetwork.ServerTimestamp)));
                Send(r, EvSyncActive, active.ToArray());
                Send(r, EvUnitsJoin, units.ToArray());
                SendScore(r, b);
                if (b.Waves != null) StartWave(r, b);
                CampFlagStart(r, b);
            }
            else if (code == EvApplyDamage && content != null) Damage(r, b, content);
            else if (code == EvCaptureFlag) CampFlagCapture(r, b, content);
        }

        /// <summary>Each frame: a battle whose time is up ends.</summary>
        internal static void Tick()
        {
            foreach (var kv in s_Battles)
                if (!kv.Value.Over && kv.Value.StartMs >= 0 && LocalRoomService.NowMs - kv.Value.StartMs >= kv.Value.TimeMs) End(kv.Key, kv.Value, "time is up", false);
                else if (!kv.Value.Over) CampFlagTick(kv.Key, kv.Value);
        }

        /// <summary>The room is gone (its last player left): so is its battle.</summary>
        internal static void Forget(Room r) { s_Battles.Remove(r); }

        // A hit: the target loses the damage's HP; at none it loses a life, and the attacker scores a kill.
        static void Damage(Room r, Battle b, object data)
        {
            byte target = Convert.ToByte(Field(data, "HashCode")), attacker = Convert.ToByte(Field(data, "AttackerHashCode"));
            float damage = Float(Field(data, "Damage"));
            var f = b.Fighters.Find(x => x.Hash == target);
            if (f == null || f.Hp <= 0) return;
            f.Hp = Math.Max(0, f.Hp - damage);
            bool deadly = f.Hp <= 0;
            if (deadly)
            {
                f.Lives--;
                f.Deaths++;
                var killer = b.Fighters.Find(x => x.Hash == attacker);
                if (killer != null) killer.Kills++;
                b.Kills.Add((attacker, f.Actor == null && f.Facility == 0 ? f.Grade : target));
                Debug.Log($"photon: #{target} {(f.Facility > 0 ? "facility " + f.Facility : f.Actor == null ? "NPC plane of grade " + f.Grade : f.Actor[KeyName])} is shot down by #{attacker}; {f.Lives} lives left");
            }
            CampFlagHit(b, attacker, damage, deadly);
            Send(r, EvDamageContent, Make("BroadcastDamageData", ("HashCode", target), ("DamageSource", Field(data, "DamageSource")), ("AttackHashCode", attacker),
                ("CritMultiplier", Field(data, "CritMultiplier")), ("Damage", damage), ("Deadly", (byte)(deadly ? 1 : 0))));
            Send(r, EvUnitData, new Dictionary<byte, object> { [KeyHash] = target, [KeyHp] = f.Hp, [KeyLives] = f.Lives, [KeyDeaths] = f.Deaths, [KeyKills] = f.Kills });
            if (!deadly) return;
            SendScore(r, b);
            if (CampFlagDown(r, b) || AirbaseDown(r, b, f) || b.Fighters.Exists(x => x.Camp == f.Camp && x.Lives > 0)) return;
            if (f.Camp == CampRed && b.Waves != null && b.Wave < b.Waves.Count) StartWave(r, b);
            else End(r, b, (f.Camp == CampBlue ? "blue" : "red") + " has no lives left", f.Camp == CampRed);
        }

        static int Score(Battle b, int camp)
        {
            int n = 0;
            foreach (var f in b.Fighters) if (f.Camp == camp) n += f.Kills;
            return n;
        }

        static void SendScore(Room r, Battle b)
        {
            if (CampFlagScore(r, b)) return;
            var info = new Dictionary<byte, object> { [KeyRedScore] = Score(b, CampRed), [KeyBlueScore] = Score(b, CampBlue) };
            if (b.Waves != null) { info[KeyWave] = b.Wave; info[KeyMaxWave] = b.Waves.Count; }
            Send(r, EvBattlefieldInfo, info);
        }

        // A mission mode's level in its table: its waves ("<AI grade>x<count>,…") and its time (s).
        static void LoadMission(Battle b, int mode, int level)
        {
            if (!s_Missions.TryGetValue(mode, out var file)) return;
            var levels = Table(file)?["levels"] as JsonObject;
            var data = levels?[Math.Max(1, level).ToString()] as JsonObject;
            if (data == null) return;
            b.Waves = new List<List<(int, int)>>();
            foreach (var wave in data["wave"] as JsonArray ?? new JsonArray())
            {
                var units = new List<(int, int)>();
                foreach (var unit in wave.ToString().Split(','))
                {
                    var x = unit.Split('x');
                    units.Add((int.Parse(x[0]), x.Length > 1 ? int.Parse(x[1]) : 1));
                }
                b.Waves.Add(units);
            }
            if (Int(data["time"]) > 0) b.TimeMs = Int(data["time"]) * 1000L;
        }

        // The next wave's NPC planes join the battlefield on the red side, each an AI plane of its grade (the plane the AI
        // table names for that grade, its properties as the game's AI property calculation makes them).
        static void StartWave(Room r, Battle b)
        {
            var wave = b.Waves[b.Wave++];
            int index = 0;
            foreach (var (grade, count) in wave)
                for (int i = 0; i < count; i++)
                {
                    var f = new Fighter { Virtual = true, Camp = CampRed, Hash = b.NextHash++, Grade = grade };
                    f.Unit = NpcUnitOf(f, index++);
                    b.Fighters.Add(f);
                }
            Debug.Log($"photon: wave {b.Wave} of {b.Waves.Count}: {index} NPC plane(s) join the battlefield");
            SendScore(r, b);
            foreach (var f in b.Fighters) if (f.Actor == null && f.Lives > 0) Send(r, EvUnitJoin, f.Unit);
        }

        static Dictionary<byte, object> NpcUnitOf(Fighter f, int index)
        {
            var plane = AiPlane(f.Grade);
            var args = new object[] { f.Grade, plane, null, null, null };
            Type.GetType("Dravinix.PropertyCfg, Game").GetMethod("ConfigAIPlaneWithSimpleAttr").Invoke(null, args);
            f.Hp = Float(Field(args[2], "OriginalHP")) + Float(Field(args[2], "ExtraHP"));
            var at = BirthPoint(3 + 2 * index);
            return new Dictionary<byte, object>
            {
                [KeyHash] = f.Hash, [KeyCamp] = f.Camp, [KeyUnitType] = (byte)UnitNpcPlane, [KeyTotalLives] = LivesEach, [KeyLives] = f.Lives,
                [KeyHp] = f.Hp, [KeyCoord] = Make("Coord", ("Position", at), ("Angle", new Vector3(0, Mathf.Atan2(-at.x, -at.z) * Mathf.Rad2Deg, 0))),
                [KeyPlane] = plane, [KeyCannon] = args[4], [KeyMissile] = args[3], [KeyProperty] = args[2], [KeyGrade] = f.Grade,
            };
        }

        // The plane the AI table (config_aiPlaneAttr) names first for a grade.
        static string AiPlane(int grade)
        {
            var rows = Table("config_aiPlaneAttr.json") as JsonArray;
            for (int i = 1; rows != null && i < rows.Count; i++)
            {
                var cells = rows[i].ToString().Split(',');
                if (cells.Length > 1 && int.TryParse(cells[0], out var id) && id == grade) return cells[1].Split('|')[0];
            }
            return "";
        }

        // The battle's status as the game's result calculation reads it (mode, players by unit, each side's score, the
        // kills), with a result id and a signature for the master client to post.
        static void End(Room r, Battle b, string why, bool blueWins)
        {
            b.Over = true;
            var players = new JsonObject();
            var idMap = new JsonObject();
            foreach (var f in b.Fighters)
            {
                if (f.Actor == null) continue;
                idMap[f.Hash.ToString()] = f.ClientId;
                players[f.Hash.ToString()] = new JsonObject { ["c"] = f.Camp, ["md"] = f.Medal, ["act"] = ActName(Convert.ToInt32(f.Actor[KeyActMode])), ["_pt"] = 0, ["k"] = f.Kills, ["d"] = f.Deaths };
            }
            var events = new JsonArray();
            foreach (var (killer, victim) in b.Kills) events.Add(new JsonObject { ["e"] = 100, ["p1"] = killer, ["p2"] = victim });
            var status = new JsonObject
            {
                ["GameMode"] = ModeName(Int(b.Data["gameMode"])), ["MissionID"] = b.Stage, ["idMap"] = idMap, ["Players"] = players,
                ["Battle"] = new JsonObject { ["Blue"] = Score(b, CampBlue), ["Red"] = Score(b, CampRed), ["Win"] = (b.Waves != null || b.Data["airbase"] != null) && blueWins ? 1 : 0 }, ["Events"] = events,
            };
            if (b.Data["territoryId"] != null) TerritoryOver(b, status);
            CampFlagStatus(b, status);
            AirbaseStatus(b, status);
            var content = status.ToJsonString();
            long resultId = s_NextResultId++;
            Debug.Log($"photon: the battle in room {r.Name} is over ({why}): {content}");
            Send(r, EvGameOverAndPost, new object[] { content, resultId, Guid.NewGuid().ToString("N") });
        }

        // A game mode as the result names it: the first name the game's GameMode declares for its value.
        static string ModeName(int mode)
        {
            foreach (var f in Type.GetType("Dravinix.Base.EF5.GameMode, Game").GetFields(BindingFlags.Public | BindingFlags.Static))
                if (Convert.ToInt32(f.GetValue(null)) == mode) return f.Name;
            return mode.ToString();
        }

        // An actor's activity mode as the result names it: the first name the game's ActMode declares for its value.
        static string ActName(int actMode)
        {
            foreach (var f in Type.GetType("Dravinix.Base.EF5.ActMode, Game").GetFields(BindingFlags.Public | BindingFlags.Static))
                if (Convert.ToInt32(f.GetValue(null)) == actMode) return f.Name;
            return actMode.ToString();
        }

        // An actor's unit: its camp, lives, HP and place, and its plane's and weapons' properties as the game's own
        // property calculation makes them from the actor's loadout (a virtual actor's from the AI table at its level).
        static Dictionary<byte, object> UnitOf(Fighter f, JsonObject props, int gameMode, int index)
        {
            string plane = props["149"]?.ToString() ?? "", cannon = props["189"]?.ToString(), missile = props["190"]?.ToString(), bomb = props["223"]?.ToString();
            object planeProperty, cannonProperty, missileProperty;
            var cfg = Type.GetType("Dravinix.PropertyCfg, Game");
            if (f.Virtual)
            {
                var args = new object[] { Int(props["191"], 1), plane, null, null, null };
                cfg.GetMethod("ConfigAIPlaneWithSimpleAttr").Invoke(null, args);
                (planeProperty, missileProperty, cannonProperty) = (args[2], args[3], args[4]);
            }
            else
            {
                var tech = new Dictionary<int, int>();
                if (props["155"] is JsonObject t) foreach (var kv in t) tech[int.Parse(kv.Key)] = Int(kv.Value);
                var premium = Activator.CreateInstance(Type.GetType("Dravinix.PremiumSnapshot, Game"));
                premium.GetType().GetField("ActivePremiums").SetValue(premium, Ints(props["154"]));
                var mode = Enum.ToObject(Type.GetType("Dravinix.Base.EF5.GameMode, Game"), gameMode);
                var args = new object[] { plane, props["56"]?.ToString() ?? "", Int(props["161"], 1), missile, cannon, bomb, tech, Strings(props["152"]),
                    Strings(props["153"]), premium, null, null, null, null, null, null, null, mode, null };
                cfg.GetMethod("ConfigPlane").Invoke(null, args);
                (planeProperty, missileProperty, cannonProperty) = (args[10], args[11], args[12]);
            }
            f.Hp = Float(Field(planeProperty, "OriginalHP")) + Float(Field(planeProperty, "ExtraHP"));
            // Each side's actors take the birth points in turn: blue the even ones, red the odd ones, facing the middle.
            var at = BirthPoint(f.Camp == CampBlue ? 2 + 2 * (index / 2) : 3 + 2 * (index / 2));
            var coord = Make("Coord", ("Position", at), ("Angle", new Vector3(0, Mathf.Atan2(-at.x, -at.z) * Mathf.Rad2Deg, 0)));
            return new Dictionary<byte, object>
            {
                [KeyHash] = f.Hash, [KeyCamp] = f.Camp, [KeyUnitType] = (byte)UnitPlayer, [KeyTotalLives] = LivesEach, [KeyLives] = f.Lives,
                [KeyDeaths] = (byte)0, [KeyKills] = (byte)0, [KeyHp] = f.Hp, [KeyCoord] = coord, [KeyActorProps] = f.Actor,
                [KeyPlane] = plane, [KeySkin] = props["56"]?.ToString() ?? "", [KeyCannon] = cannonProperty, [KeyMissile] = missileProperty,
                [KeyProperty] = planeProperty, [KeyName] = f.Actor[KeyName],
            };
        }

        // The birth points of the game's table (config_birthPoints "points"), taken round by number.
        static Vector3 BirthPoint(int n)
        {
            var table = Table("config_birthPoints.json")?["points"] as JsonObject;
            return Vector3Of(table?[(1 + (n - 1) % Math.Max(1, table.Count)).ToString()]?.ToString() ?? "0,2000,0");
        }

        // A config table of the game's, as its data file holds it.
        static JsonNode Table(string file) => JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data", "config", file)));

        // A position as the tables write it ("x,y,z").
        static Vector3 Vector3Of(string text)
        {
            var p = text.Split(',');
            return new Vector3(float.Parse(p[0], System.Globalization.CultureInfo.InvariantCulture), float.Parse(p[1], System.Globalization.CultureInfo.InvariantCulture),
                float.Parse(p[2], System.Globalization.CultureInfo.InvariantCulture));
        }
        static void Send(Room r, byte code, object content) => LocalRoomService.ServerEvent(r, code, content);

        // A value of one of the game's registered custom types, its fields set by name.
        static object Make(string typeName, params (string Field, object Value)[] fields)
        {
            Type type = null;
            foreach (var t in PhotonPeer.TypeDict.Keys) if (t.Name == typeName) type = t;
            var o = Activator.CreateInstance(type);
            foreach (var (name, value) in fields)
            {
                var fi = type.GetField(name);
                fi.SetValue(o, fi.FieldType.IsInstanceOfType(value) ? value : Convert.ChangeType(value, fi.FieldType.IsEnum ? Enum.GetUnderlyingType(fi.FieldType) : fi.FieldType));
            }
            return o;
        }

        static object Field(object o, string name)
        {
            for (var t = o.GetType(); t != null; t = t.BaseType)
            {
                var fi = t.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                if (fi != null) return fi.GetValue(o);
            }
            return 0;
        }

        // A number the game may keep in one of its obscured types (which turn into their plain value).
        static float Float(object o)
        {
            if (o is IConvertible) return Convert.ToSingle(o);
            foreach (var m in o.GetType().GetMethods(BindingFlags.Public | BindingFlags.Static))
                if (m.Name == "op_Implicit" && m.ReturnType == typeof(float)) return (float)m.Invoke(null, new[] { o });
            return 0;
        }

        static int Int(JsonNode n, int def = 0)
        {
            if (!(n is JsonValue v)) return def;
            if (v.TryGetValue(out bool flag)) return flag ? 1 : 0;
            if (v.TryGetValue(out string s)) return int.TryParse(s, out var i) ? i : def;
            return v.TryGetValue(out double d) ? (int)d : def;
        }

        static bool Bool(JsonNode n) => Int(n) != 0;

        static List<string> Strings(JsonNode n)
        {
            var list = new List<string>();
            if (n is JsonArray a) foreach (var x in a) if (x != null) list.Add(x.ToString());
            return list;
        }

        static List<int> Ints(JsonNode n)
        {
            var list = new List<int>();
            if (n is JsonArray a) foreach (var x in a) list.Add(Int(x));
            return list;
        }
    }
}
