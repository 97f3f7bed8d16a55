/*
 * Three states for a PvP bonus package, with WaitComplete as the default.
 */
namespace Dravinix
{
    public enum PvpBonusPkgState
    {
        WaitComplete,
        WaitReceive,
        WaitStart,
    }
}
