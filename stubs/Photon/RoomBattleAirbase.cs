// The battle plugin stand-in's part for an airbase attack's room (the game server's Attack answer names the enemy's
// airbase: its facilities and their levels, its centre's level, its plunder): once the battlefield is loaded, each of
// the enemy's facilities joins it on the red side as an airbase facility unit (the game's PhotonUnitType.AirBaseFacility)
// at its site of the slot table (config_airbaseFacilitySlot), its HP the facility table's (config_airbaseFacility) at
// its level; the battle is won when the centre falls, and at GameOver its status carries what the game's airbase result
// reads (the centre's level, the plunder, whether the enemy is a robot) and the enemy's place on the map.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;
using UnityEngine;

namespace Photon.Realtime
{
    internal static partial class RoomBattle
    {
        // The game's unit data keys of a facility (its WorldSyncData) and its facility unit type.
        const byte KeyFacilityId = 112, KeyFacilityLevel = 113, KeyFacilitySlot = 117;
        const int UnitAirbaseFacility = 11, CentreCfgId = 10101;

        // The enemy airbase's facilities, each a red unit at its site.
        static void AirbaseFacilities(Battle b)
        {
            if (b.Data["airbase"]?["facilities"] is not JsonObject facilities) return;
            var config = Table("config_airbaseFacility.json") as JsonObject;
            var slots = Table("config_airbaseFacilitySlot.json")?["pos"] as JsonObject;
            foreach (var kv in facilities)
            {
                int id = int.Parse(kv.Key), level = Math.Max(1, Int(kv.Value));
                var f = new Fighter { Virtual = true, Camp = CampRed, Hash = b.NextHash++, Facility = id };
                f.Hp = Int(config?[(id / 100).ToString()]?[level.ToString()]?["Hp"], 1);
                var at = Vector3Of(slots?[(id / 100).ToString()]?.ToString() ?? "0,0,0");
                // The unit's property: the game's UnitProperty, its HP the facility's (an obscured float made from the number).
                var property = Activator.CreateInstance(Type.GetType("UnitProperty, Game"));
                var hp = property.GetType().GetField("OriginalHP");
                hp.SetValue(property, hp.FieldType.GetMethod("op_Implicit", new[] { typeof(float) }).Invoke(null, new object[] { f.Hp }));
                f.Unit = new Dictionary<byte, object>
                {
                    [KeyHash] = f.Hash, [KeyCamp] = f.Camp, [KeyUnitType] = (byte)UnitAirbaseFacility, [KeyTotalLives] = LivesEach, [KeyLives] = f.Lives,
                    [KeyHp] = f.Hp, [KeyCoord] = Make("Coord", ("Position", at), ("Angle", Vector3.zero)), [KeyProperty] = property,
                    [KeyFacilityId] = id, [KeyFacilityLevel] = level, [KeyFacilitySlot] = 0, [KeyName] = b.Data["airbase"]["owner"]?.ToString() ?? "",
                };
                b.Fighters.Add(f);
            }
            Debug.Log($"photon: the airbase of {b.Data["airbase"]["owner"]} has {facilities.Count} facilities");
        }

        // A facility down: the centre's fall wins the attack.
        static bool AirbaseDown(Room r, Battle b, Fighter f)
        {
            if (f.Facility / 100 != CentreCfgId) return false;
            End(r, b, "the airbase's centre is destroyed", true);
            return true;
        }

        // The airbase's part of the battle's status.
        static void AirbaseStatus(Battle b, JsonObject status)
        {
            if (b.Data["airbase"] is not JsonObject airbase) return;
            var battle = (JsonObject)status["Battle"];
            foreach (var key in new[] { "posId", "centerLevel", "rewards", "isAi" }) battle[key] = airbase[key]?.DeepClone();
            battle["battleId"] = 0;
        }
    }
}
