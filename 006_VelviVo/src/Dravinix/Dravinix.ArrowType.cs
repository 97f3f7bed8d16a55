/*
 * Kinds of arrow marker: radar, missile, or flag plane.
 */
namespace Dravinix
{
    public enum ArrowType
    {
        RadarArrow,
        MissileArrow,
        FlagArrow, // 对战旗机标识
    }
}
