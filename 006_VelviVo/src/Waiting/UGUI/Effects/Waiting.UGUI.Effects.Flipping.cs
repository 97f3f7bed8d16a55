/*
 * Flip direction choices; Both is 3, after Horizontal and Vertical.
 */
namespace Waiting.UGUI.Effects
{
    public enum Flipping
    {
        None,
        Horizontal,
        Vertical,
        Both,
    }
}
