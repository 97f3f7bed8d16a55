/*
 * Marks the anti-air missile action as long range once the base init has run.
 */
using System.Collections.Generic;
using UnityEngine;


public class AirBaseFacility_FarAirDefenseMissileAction : AAMissileAction
{
    public override void InitUnitAction(Dictionary<byte, object> parameters, UnitManager unitManager)
    {
        base.InitUnitAction(parameters, unitManager);

        //远程防空导弹
        IsFarAirDefenseMissile = true;
        // Back-dates the last fire time by half of _coolingCycle, so elapsed-time checks start
        // half a cycle along.
        _lastFireMissileTime = Time.time - _coolingCycle / 2;
    }
}
