/*
 * A weapon facility that adds nothing to AirbaseWeaponFacility.
 */
using UnityEngine;

namespace Dravinix
{
    public class AirbaseGuardGunFacility : AirbaseWeaponFacility
    {
    }
}
