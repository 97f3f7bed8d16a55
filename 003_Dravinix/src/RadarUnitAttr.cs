/*
 * Serializable per-level radar stats: hit points, gold, and three iMissile values for lock range,
 * lock speed and trace ability, with a ToString for logging.
 */
using System;
using UnityEngine;

[Serializable]
public class RadarUnitAttr
{
    public int level;
    public int hp;
    public float iMissileLockRange;
    public float iMissileLockSpeed;
    public float iMissileTraceAbility;
    public int gold;

    public override string ToString()
    {
        return $"[RadarUnitAttr: level={level}, hp={hp}, iMissileLockRange={iMissileLockRange}, iMissileLockSpeed={iMissileLockSpeed}, iMissileTraceAbility={iMissileTraceAbility}, gold={gold}]";
    }
}
