/*
 * Equality comparer and helpers for camps. Two camps are teammates only when both are set and
 * equal, and an opposite exists only for the Red and Blue pair.
 */
using Dravinix;
using System.Collections.Generic;
using UnityEngine;

namespace Dravinix
{
    public class CampComparer : IEqualityComparer<Camp>
    {
        public bool Equals(Camp x, Camp y)
        {
            return x == y;
        }

        public int GetHashCode(Camp x)
        {
            // Hashes by the byte value, so each distinct camp gets a distinct hash.
            return (byte) x;
        }
    }

    public class CampHelper
    {
        public static bool IsTeammate(Camp campA, Camp campB)
        {
            // Null never counts as a teammate, not even of another Null.
            if (campA == Camp.Null || campB == Camp.Null)
            {
                return false;
            }
            else
            {
                return campA == campB;
            }
        }

        public static Camp GetOppositionCamp(Camp camp)
        {
            switch (camp)
            {
                case Camp.Null:
                    return camp;
                case Camp.Red:
                    return Camp.Blue;
                case Camp.Blue:
                    return Camp.Red;
                // Every other camp, such as Pirates, has no opposite and maps to Null.
                default:
                    return Camp.Null;
            }
        }
    }
}
