/*
 * Position-plus-rotation pair that round-trips through position|angle text. ToString writes both
 * vectors with two decimals. The string constructor splits on the first bar and parses each half
 * with ToVector3, leaving Angle at zero when there is no bar.
 */
using System;
using System.Globalization;
using UnityEngine;

namespace Dravinix
{    
    [Serializable]
    public struct Coord : IEquatable<Coord>
    {
        public Vector3 Position;
        public Vector3 Angle;

        public bool Equals(Coord other)
        {
            // Uses Unity's Vector3 equality, which treats nearly equal vectors as equal instead of
            // comparing floats exactly.
            return Position == other.Position && Angle == other.Angle;
        }

        public override string ToString()
        {
            return $"{Position.ToString("F2")}|{Angle.ToString("F2")}";
        }

        public Coord(Vector3 p, Vector3 a)
        {
            Position = p;
            Angle = a;
        }

        public Coord(Vector3 p)
        {
            Position = p;
            // Faces the point back toward the origin: a position at (0,0,1) gives yaw 180 + 0 =
            // 180, and (1,0,0) gives 180 + 90 = 270.
            Angle = new Vector3(0, 180 + Mathf.Rad2Deg * Mathf.Atan2(Position.x, Position.z), 0);
        }

        public Coord(string str)
        {
            var parts = str.Split(new[] {'|'}, 2);
            Position = ToVector3(parts[0]);
            Angle = parts.Length > 1 ? ToVector3(parts[1]) : Vector3.zero;
        }

        static Vector3 ToVector3(string str)
        {
            var vec = Vector3.zero;
            if (string.IsNullOrEmpty(str))
            {
                return vec;
            }

            try
            {
                // Parentheses are stripped only when both ends have one, so text like (1.00, 2.00,
                // 3.00) becomes comma-separated numbers; NumberStyles.Float accepts the spaces
                // after the commas.
                if (str[0] == '(' && str[str.Length - 1] == ')')
                {
                    str = str.Trim('(', ')');
                }
                var parts = str.Split(',');
                // Anything other than exactly three parts leaves the vector at zero. A single
                // unparseable part becomes 0 while the others keep their values, so 1,x,3 gives
                // (1,0,3).
                if (parts.Length == 3)
                {
                    float.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out vec.x);
                    float.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out vec.y);
                    float.TryParse(parts[2], NumberStyles.Float, CultureInfo.InvariantCulture, out vec.z);
                }
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
            }
            return vec;
        }

        public static bool operator ==(Coord lhs, Coord rhs)
        {
            return lhs.Position == rhs.Position && lhs.Angle == rhs.Angle;
        }

        public static bool operator !=(Coord lhs, Coord rhs)
        {
            return !(lhs == rhs);
        }
    }
}
