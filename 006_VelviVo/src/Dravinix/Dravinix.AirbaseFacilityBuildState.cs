/*
 * Six build states for an airbase facility, numbered 0 to 5.
 */
namespace Dravinix
{
    public enum AirbaseFacilityBuildState
    {
        Building, Rebuilding, NeedRebuild, CanBuild, Lock, AlreadyBuild
    }
}
