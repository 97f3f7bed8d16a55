/*
 * Holds airbase buff values parsed from a dictionary whose keys are AirBaseBuffType numbers as
 * strings and whose values are numbers, and maps plane and facility attributes onto those buffs.
 * The raw input dictionary is kept so GetRawData can serialize it back to JSON. Plane attributes
 * mostly resolve to a net value, the matching Add buff minus the matching Sub buff, while facility
 * attributes pick one buff by facility type. A separate table holds an end time and value per type
 * for time-limited buffs, and the lookups here read only the values parsed from the input
 * dictionary.
 */
using System.Collections.Generic;
using Dravinix.MiniJSON;
using UnityEngine;

namespace Dravinix
{
    [System.Serializable]
    public class AirBaseBuffProperty
    {
        private Dictionary<AirBaseBuffType, float> _buffValue = new Dictionary<AirBaseBuffType, float>();

        private Dictionary<AirBaseBuffType, (long endTime, float value)> _limitTimeBuff = new Dictionary<AirBaseBuffType, (long endTime, float value)>();

        private Dictionary<string, object> _rawDictionary = new Dictionary<string, object>();

        public string GetRawData() => Json.Serialize(_rawDictionary);
        /// <summary>
        /// A null dict leaves the object empty, and GetRawData then serializes the initial empty
        /// dictionary. int.Parse and float.Parse throw on keys or values that are not numbers, and
        /// float.Parse uses the current culture.
        /// </summary>
        public AirBaseBuffProperty(Dictionary<string, object> dict)
        {
            _buffValue.Clear();
            if (dict == null) return;
            _rawDictionary = dict;
            foreach (var item in dict)
            {
                AirBaseBuffType type = (AirBaseBuffType)(int.Parse(item.Key));
                _buffValue.Add(type, float.Parse(item.Value.ToString()));
            }
        }

        /// <summary>
        /// Any buff type absent from the input counts as 0, so the derived lookups below never fail
        /// on missing entries.
        /// </summary>
        public float GetBuffTypeValue(AirBaseBuffType type)
        {
            if (!_buffValue.TryGetValue(type, out var value))
                return 0;
            return value;
        }

        public bool UpdatePerInterval()
        {
            return false;
        }

        /// <summary>
        /// Setting through the indexer replaces an existing entry for the same type instead of
        /// throwing.
        /// </summary>
        public void AddLimitBuf(AirBaseBuffType type, long endTime, float value)
        {
            _limitTimeBuff[type] = (endTime, value);
        }

        public void ClearLimitTimeBuff()
        {
            _limitTimeBuff.Clear();
        }

        /// <summary>
        /// Example: AttackPlaneHpAdd 0.2 and AttackPlaneHpSub 0.05 give 0.15 for PlaneHp, and the
        /// result goes negative when Sub outweighs Add. BombReloadSpeed, MLockRng and InferMTrace
        /// have only an Add buff, and any other attribute yields 0.
        /// </summary>
        public float GetBuffTypeValue(PlaneAttrType planeAttrType)
        {
            switch (planeAttrType)
            {
                case PlaneAttrType.PlaneHp:
                    return GetBuffTypeValue(AirBaseBuffType.AttackPlaneHpAdd) - GetBuffTypeValue(AirBaseBuffType.AttackPlaneHpSub);
                case PlaneAttrType.MissileAttackValue:
                    return GetBuffTypeValue(AirBaseBuffType.AttackPlaneMissileDmgAdd) - GetBuffTypeValue(AirBaseBuffType.AttackPlaneMissileDmgSub);
                case PlaneAttrType.CannonAttackValue:
                    return GetBuffTypeValue(AirBaseBuffType.AttackPlaneCannonDmgAdd) - GetBuffTypeValue(AirBaseBuffType.AttackPlaneCannonDmgSub);
                case PlaneAttrType.BombAttackValue:
                    return GetBuffTypeValue(AirBaseBuffType.AttackPlaneBombDmgAdd) - GetBuffTypeValue(AirBaseBuffType.AttackPlaneBombDmgSub);
                case PlaneAttrType.MovingAgility:
                    return GetBuffTypeValue(AirBaseBuffType.AttackPlaneAgilityAdd) - GetBuffTypeValue(AirBaseBuffType.AttackPlaneAgilitySub);
                case PlaneAttrType.Speed:
                    return GetBuffTypeValue(AirBaseBuffType.AttackPlaneSpeedAdd) - GetBuffTypeValue(AirBaseBuffType.AttackPlaneSpeedSub);
                case PlaneAttrType.MDmgRdc:
                    return GetBuffTypeValue(AirBaseBuffType.AttackPlaneMDmgRdcAdd) - GetBuffTypeValue(AirBaseBuffType.AttackPlaneMDmgRdcSub);
                case PlaneAttrType.CDmgRdc:
                    return GetBuffTypeValue(AirBaseBuffType.AttackPlaneCDmgRdcAdd) - GetBuffTypeValue(AirBaseBuffType.AttackPlaneCDmgRdcSub);
                case PlaneAttrType.BombReloadSpeed:
                    return GetBuffTypeValue(AirBaseBuffType.AttackPlaneBombReloadSpeedAdd);
                case PlaneAttrType.MLockRng:
                    return GetBuffTypeValue(AirBaseBuffType.AttackPlaneMLockRngAdd);
                case PlaneAttrType.InferMTrace:
                    return GetBuffTypeValue(AirBaseBuffType.AttackPlaneInterferMTraceAbilityAdd);
            }
            return 0;
        }

        /// <summary>
        /// Hp and Damage apply to anti-air artillery and anti-air missiles only, trace ability only
        /// to the missile tracker, and lock range only to artillery through
        /// AntiAirGunDistanceSqrAdd; every other pairing returns 0.
        /// </summary>
        public float GetBuffTypeValue(FacilityAttrType facilityAttrType, AirbaseFacilityType airbaseFacilityType)
        {
            float value = 0;
            switch (facilityAttrType)
            {
                case FacilityAttrType.Hp:
                    switch (airbaseFacilityType)
                    {
                        case AirbaseFacilityType.AntiAirArtillery:
                            value = GetBuffTypeValue(AirBaseBuffType.AntiAirGunHpAdd);
                            break;
                        case AirbaseFacilityType.AntiAirMissile:
                            value = GetBuffTypeValue(AirBaseBuffType.AntiAirMissileHpAdd);
                            break;
                    }
                    return value;
                case FacilityAttrType.Damage:
                    switch (airbaseFacilityType)
                    {
                        case AirbaseFacilityType.AntiAirArtillery:
                            return GetBuffTypeValue(AirBaseBuffType.AntiAirGunDmgAdd);
                        case AirbaseFacilityType.AntiAirMissile:
                            return GetBuffTypeValue(AirBaseBuffType.AntiAirMissileDmgAdd);
                    }
                    break;
                case FacilityAttrType.WeaponTraceAbility:
                    if (airbaseFacilityType == AirbaseFacilityType.AntiAirMissileTracker) return GetBuffTypeValue(AirBaseBuffType.AntiAirMissileTraceAdd);
                    break;
                case FacilityAttrType.WeaponLockRng:
                    if (airbaseFacilityType == AirbaseFacilityType.AntiAirArtillery) return GetBuffTypeValue(AirBaseBuffType.AntiAirGunDistanceSqrAdd);
                    break;
            }
            return 0;
        }
    }

}
