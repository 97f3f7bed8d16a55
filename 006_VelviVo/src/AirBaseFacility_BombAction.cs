/*
 * Turns the anti-air missile action into a stun-grenade variant by setting IsStunGrenades after
 * the base init.
 */
using System.Collections.Generic;


public class AirBaseFacility_BombAction : AAMissileAction
{
    public override void InitUnitAction(Dictionary<byte, object> parameters, UnitManager unitManager)
    {
        base.InitUnitAction(parameters, unitManager);

        IsStunGrenades = true;
    }
}
