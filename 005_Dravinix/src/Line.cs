using UnityEngine;

namespace Dravinix
{
    public struct Line
    {
        /// <summary>
        /// Start is a Vector2, so a Vector3 start loses its z when assigned.
        /// </summary>
        public Vector2 Start;
        public Vector3 End;

        public Line(Vector3 start, Vector3 end)
        {
            Start = start;
            End = end;
        }
    }
}
