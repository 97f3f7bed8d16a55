/*
 * An axis enum: Horizontal is 0 and Vertival is 1.
 */
namespace UGUIExtend
{
    public enum Direction
    {
        Horizontal = 0,
        Vertival = 1,
    }
}
