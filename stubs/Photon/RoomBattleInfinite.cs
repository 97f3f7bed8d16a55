// The battle plugin stand-in's part for the infinite battle's camp-flag mode (the game's
// PHOTON_INFINITE_BATTLE_CAMPFLAG): the room's actors are in camps (the match's "campId", the unit's and actor's
// InfiniteBattleCamp), each camp born at a birth point of its own; once the battlefield is loaded the room's flags go
// out with their bases (UpdateBattleFlagBase: one flag at its base half way from each camp's birth point to the
// field's middle), and each score change as the camp-flag controller reads it (UpdateBattlefieldInfo: each camp's
// and each player's score as JSON, the damage each player dealt). A flag a plane captures (the client's CaptureFlag)
// scores the table's flag score for the plane's camp and player, is told to all (CaptureFlag with the camp) and
// revives at its base after its revive time (UpdateBattleFlag); a kill scores the table's kill score. The battle is
// over when the room's time is up or one camp alone has lives left, with the camps' and players' scores best first and
// each player's captures as the game's result calculation reads them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json.Nodes;
using Photon.Pun;
using UnityEngine;

namespace Photon.Realtime
{
    internal static partial class RoomBattle
    {
        const byte EvUpdateFlag = 76, EvUpdateFlagBase = 77, EvCaptureFlag = 78;
        const byte KeyInfiniteCamp = 77, KeyCampScores = 78, KeyPlayerScores = 79, KeyDamages = 80, KeyFlagIndex = 107;
        const int CampFlagMode = 201;
        // How long a captured flag takes to come back to its base (s).
        const float FlagReviveSeconds = 20f;

        sealed class CampFlagBattle
        {
            public readonly Dictionary<byte, int> CampOf = new Dictionary<byte, int>();
            public readonly SortedDictionary<int, (int Score, long Time)> Camps = new SortedDictionary<int, (int, long)>();
            public readonly Dictionary<byte, (int Score, long Time)> Players = new Dictionary<byte, (int, long)>();
            public readonly Dictionary<int, int> Damages = new Dictionary<int, int>();
            public readonly Dictionary<byte, int> Captures = new Dictionary<byte, int>();
            public Array Flags, Bases;
            public int KillScore, FlagScore;
            public float DamageScore;
        }

        static readonly Dictionary<Battle, CampFlagBattle> s_CampFlags = new Dictionary<Battle, CampFlagBattle>();

        static bool IsCampFlag(Battle b) => s_CampFlags.ContainsKey(b);

        // An actor of a camp-flag room: its camp on the actor and the unit, born at its camp's birth point (camp n at point
        // n + 1, its members side by side).
        static void CampFlagActor(Battle b, Fighter f, JsonObject actor)
        {
            if (Int(b.Data["gameMode"]) != CampFlagMode) return;
            if (!s_CampFlags.TryGetValue(b, out var cf))
            {
                s_CampFlags[b] = cf = new CampFlagBattle();
                var table = Table("config_infiniteBattleCampFlag.json");
                cf.KillScore = Int(table?["killScore"]);
                cf.FlagScore = Int(table?["flagScore"]);
                cf.DamageScore = table?["damage2Score"] is JsonValue v && v.TryGetValue(out double d) ? (float)d : 0;
            }
            int camp = Int(actor["campId"], 1), mates = 0;
            foreach (var kv in cf.CampOf) if (kv.Value == camp) mates++;
            cf.CampOf[f.Hash] = camp;
            f.Actor[KeyInfiniteCamp] = camp;
            f.Unit[KeyInfiniteCamp] = (byte)camp;
            var at = BirthPoint(camp + 1) + new Vector3(100 * mates, 0, 0);
            f.Unit[KeyCoord] = Make("Coord", ("Position", at), ("Angle", new Vector3(0, Mathf.Atan2(-at.x, -at.z) * Mathf.Rad2Deg, 0)));
            cf.Camps[camp] = (0, 0);
            cf.Players[f.Hash] = (0, 0);
        }

        // The battlefield is loaded: a flag at its base half way between each camp's birth point and the middle.
        static void CampFlagStart(Room r, Battle b)
        {
            if (!s_CampFlags.TryGetValue(b, out var cf)) return;
            Type flagType = Type.GetType("Dravinix.BattleFlag, Game"), baseType = Type.GetType("Dravinix.BattleFlagBase, Game");
            cf.Flags = Array.CreateInstance(flagType, cf.Camps.Count);
            cf.Bases = Array.CreateInstance(baseType, cf.Camps.Count);
            int i = 0;
            var middle = BirthPoint(1);
            foreach (var camp in cf.Camps.Keys)
            {
                var at = Vector3.Lerp(BirthPoint(camp + 1), middle, 0.5f);
                cf.Flags.SetValue(MakeOf(flagType, ("FlagIndex", i), ("position", at), ("flagStatus", 0), ("LeftReviveTime", 0f)), i);
                cf.Bases.SetValue(MakeOf(baseType, ("position", at)), i);
                i++;
            }
            Debug.Log($"photon: {cf.Flags.Length} flag(s) stand at their bases");
            Send(r, EvUpdateFlagBase, new object[] { cf.Flags, cf.Bases });
        }

        // A plane captured a flag (its hash and the flag's index): its camp and it score, all are told, the flag revives later.
        static void CampFlagCapture(Room r, Battle b, object content)
        {
            if (!s_CampFlags.TryGetValue(b, out var cf) || cf.Flags == null || !(content is Dictionary<byte, object> data)) return;
            byte hash = Convert.ToByte(data.TryGetValue(KeyHash, out var h) ? h : 0);
            int index = Convert.ToInt32(data.TryGetValue(KeyFlagIndex, out var x) ? x : -1);
            if (index < 0 || index >= cf.Flags.Length || !cf.CampOf.TryGetValue(hash, out var camp)) return;
            var flag = cf.Flags.GetValue(index);
            if (Convert.ToInt32(Field(flag, "flagStatus")) != 0) return;
            flag.GetType().GetField("flagStatus").SetValue(flag, Enum.ToObject(flag.GetType().GetField("flagStatus").FieldType, 1));
            flag.GetType().GetField("LeftReviveTime").SetValue(flag, FlagReviveSeconds);
            cf.Captures[hash] = (cf.Captures.TryGetValue(hash, out var n) ? n : 0) + 1;
            AddCampFlagScore(cf, hash, cf.FlagScore);
            Debug.Log($"photon: #{hash} of camp {camp} captures flag {index}; camp {camp} scores {cf.Camps[camp].Score}");
            Send(r, EvCaptureFlag, camp);
            Send(r, EvUpdateFlag, cf.Flags);
            SendScore(r, b);
        }

        static void AddCampFlagScore(CampFlagBattle cf, byte hash, int score)
        {
            if (!cf.CampOf.TryGetValue(hash, out var camp)) return;
            long now = LocalRoomService.NowMs / 1000;
            cf.Camps[camp] = (cf.Camps[camp].Score + score, now);
            var mine = cf.Players.TryGetValue(hash, out var p) ? p.Score : 0;
            cf.Players[hash] = (mine + score, now);
        }

        // A hit in a camp-flag room: the attacker's damage counts (and its share of score); a kill scores the kill score.
        static void CampFlagHit(Battle b, byte attacker, float damage, bool deadly)
        {
            if (!s_CampFlags.TryGetValue(b, out var cf)) return;
            cf.Damages[attacker] = (cf.Damages.TryGetValue(attacker, out var d) ? d : 0) + (int)damage;
            AddCampFlagScore(cf, attacker, (int)(damage * cf.DamageScore) + (deadly ? cf.KillScore : 0));
        }

        // Each camp's and each player's score as the camp-flag controller reads them, and the damage each dealt.
        static bool CampFlagScore(Room r, Battle b)
        {
            if (!s_CampFlags.TryGetValue(b, out var cf)) return false;
            var camps = new JsonObject();
            foreach (var kv in cf.Camps)
                camps[kv.Key.ToString()] = new JsonObject { ["Owner"] = kv.Key, ["UpdateTime"] = kv.Value.Time, ["Score"] = kv.Value.Score }.ToJsonString();
            var players = new JsonObject();
            foreach (var kv in cf.Players)
                players[kv.Key.ToString()] = new JsonObject { ["UpdateTime"] = kv.Value.Time, ["Score"] = kv.Value.Score }.ToJsonString();
            var damages = new Dictionary<int, int>();
            foreach (var kv in cf.Players) damages[kv.Key] = cf.Damages.TryGetValue(kv.Key, out var d) ? d : 0;
            Send(r, EvBattlefieldInfo, new Dictionary<byte, object>
                { [KeyCampScores] = camps.ToJsonString(), [KeyPlayerScores] = players.ToJsonString(), [KeyDamages] = damages, [KeyMaxGameTime] = (int)b.TimeMs });
            return true;
        }

        // In a camp-flag room the battle is over once one camp alone has lives left.
        static bool CampFlagDown(Room r, Battle b)
        {
            if (!s_CampFlags.TryGetValue(b, out var cf)) return false;
            var alive = new HashSet<int>();
            foreach (var f in b.Fighters) if (f.Lives > 0 && cf.CampOf.TryGetValue(f.Hash, out var camp)) alive.Add(camp);
            if (alive.Count <= 1) End(r, b, alive.Count == 1 ? "one camp alone has lives left" : "no camp has lives left", false);
            return true;
        }

        // Each second: a captured flag's revive time runs down; at none it is back at its base.
        static void CampFlagTick(Room r, Battle b)
        {
            if (!s_CampFlags.TryGetValue(b, out var cf) || cf.Flags == null) return;
            bool changed = false;
            foreach (var flag in cf.Flags)
            {
                if (Convert.ToInt32(Field(flag, "flagStatus")) == 0) continue;
                float left = Float(Field(flag, "LeftReviveTime")) - Time.unscaledDeltaTime;
                flag.GetType().GetField("LeftReviveTime").SetValue(flag, Math.Max(0f, left));
                if (left > 0) continue;
                flag.GetType().GetField("flagStatus").SetValue(flag, Enum.ToObject(flag.GetType().GetField("flagStatus").FieldType, 0));
                Debug.Log($"photon: flag {Field(flag, "FlagIndex")} is back at its base");
                changed = true;
            }
            if (changed) Send(r, EvUpdateFlag, cf.Flags);
        }

        // The status's camp-flag part: each player's camp, the camps' and players' scores best first, each player's captures.
        static void CampFlagStatus(Battle b, JsonObject status)
        {
            if (!s_CampFlags.TryGetValue(b, out var cf)) return;
            foreach (var kv in (JsonObject)status["Players"])
                if (byte.TryParse(kv.Key, out var hash) && cf.CampOf.TryGetValue(hash, out var camp)) kv.Value["c"] = camp;
            var camps = new List<KeyValuePair<int, (int Score, long Time)>>(cf.Camps);
            camps.Sort((x, y) => x.Value.Score != y.Value.Score ? y.Value.Score - x.Value.Score : x.Value.Time.CompareTo(y.Value.Time));
            var campList = new JsonArray();
            foreach (var kv in camps) campList.Add(new JsonObject { ["Owner"] = kv.Key, ["Score"] = kv.Value.Score });
            var players = new List<KeyValuePair<byte, (int Score, long Time)>>(cf.Players);
            players.Sort((x, y) => x.Value.Score != y.Value.Score ? y.Value.Score - x.Value.Score : x.Value.Time.CompareTo(y.Value.Time));
            var playerList = new JsonArray();
            foreach (var kv in players) playerList.Add(new JsonObject { ["Owner"] = kv.Key, ["Score"] = kv.Value.Score });
            var captures = new JsonObject();
            foreach (var kv in cf.Captures) captures[kv.Key.ToString()] = kv.Value;
            var battle = (JsonObject)status["Battle"];
            battle["CampScoreList"] = campList;
            battle["PlayerScoreList"] = playerList;
            battle["CaptureFlagCntDict"] = captures;
            s_CampFlags.Remove(b);
        }

        static object MakeOf(Type type, params (string Field, object Value)[] fields)
        {
            var o = Activator.CreateInstance(type);
            foreach (var (name, value) in fields)
            {
                var fi = type.GetField(name);
                fi.SetValue(o, fi.FieldType.IsEnum ? Enum.ToObject(fi.FieldType, value) : fi.FieldType.IsInstanceOfType(value) ? value : Convert.ChangeType(value, fi.FieldType));
            }
            return o;
        }
    }
}
