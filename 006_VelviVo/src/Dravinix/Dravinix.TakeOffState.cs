/*
 * Six take-off states, from OutRange (0) to Stop (5).
 */
namespace Dravinix
{
    public enum TakeOffState
    {
        OutRange,
        InRange,
        CollideTerrain,
        SlideOnTerrain,
        FallOff,
        Stop
    }
}
