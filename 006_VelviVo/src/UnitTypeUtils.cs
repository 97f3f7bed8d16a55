// The game's own unit-type groupings (own code written from its users): ground units, and targets whose missile hits never crit.
public static class UnitTypeUtils
{
    public static bool IsGroundUnit(SpecificType type) =>
        type == SpecificType.AAGun || type == SpecificType.AAMissile || type == SpecificType.RadarUnit || type == SpecificType.AirBaseFacility;

    public static bool IsIgnoreMissileCrit(SpecificType type) =>
        IsGroundUnit(type) || type == SpecificType.AircraftCarrier || type == SpecificType.Destroyer || type == SpecificType.ShipIsland;
}
