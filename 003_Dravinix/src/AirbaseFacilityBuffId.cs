// Buff ids of the per-attribute airbase facility buffs (project's own; the server's numbers are unknown, these stay clear of the other buff ids).
namespace Dravinix
{
    public enum AirbaseFacilityBuffId
    {
        AntiAirGunOverHotBloodAdd = 2001,
        AntiAirGunAttrDamageAdd = 2002,
        AntiAirGunFireRangeAdd = 2003,
        MissileWeaponMissileSpeedAdd = 2004,
        MissileWeaponAttrDamageAdd = 2005,
        MissileWeaponFireRangeAdd = 2006,
    }
}
