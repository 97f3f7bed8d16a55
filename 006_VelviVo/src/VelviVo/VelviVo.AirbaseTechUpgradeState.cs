/*
 * Airbase tech upgrade state: one allowed state, four lock reasons, and max level.
 */
namespace VelviVo
{
    public enum AirbaseTechUpgradeState
    {
        CanUpgrade, NeedNodeLock, PathLock, AirbaseTechLock, CenterLevelLock, MaxLevel
    }
}
