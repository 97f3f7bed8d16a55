/*
 * An enum with two values, Append and Insert, starting at one.
 */
namespace DG.Tweening {
    public enum Mode
    {
        Append = 1,
        Insert = 2
    }
}
