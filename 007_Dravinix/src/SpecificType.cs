/// <summary>
/// Stored as a byte, so no more than 256 members; None is last, so adding a type before it changes
/// None's value.
/// </summary>
public enum SpecificType : byte
{
    Planes,
    RobotPlanes,
    BossPlanes,
    BalloonBomb,
    AAGun,
    AAMissile,
    RadarUnit,
    Pilotless,
    AircraftCarrier,
    Destroyer,
    ShipIsland,
    AirBaseFacility,
    AirbaseDrone,
    None,
}
