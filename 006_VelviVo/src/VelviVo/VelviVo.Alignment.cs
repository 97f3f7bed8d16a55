/*
 * Three alignments, with Center as the zero default.
 */
namespace VelviVo
{
    public enum Alignment
    {
        Center, Left, Right
    }
}
