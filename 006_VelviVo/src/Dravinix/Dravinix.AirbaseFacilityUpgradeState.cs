/*
 * Four upgrade states, from CantUpgrade (0) through MaxLevel (3).
 */
namespace Dravinix
{
    public enum AirbaseFacilityUpgradeState
    {
        CantUpgrade, WaitToUpgrade, Upgrading, MaxLevel
    }
}
