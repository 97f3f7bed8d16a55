/*
 * Plain pair of endpoints; the constructor stores them as given, with no ordering or checks.
 */
using UnityEngine;

namespace Dravinix
{
    public struct Line
    {
        public Vector3 Start;
        public Vector3 End;

        public Line(Vector3 start, Vector3 end)
        {
            Start = start;
            End = end;
        }
    }
}
