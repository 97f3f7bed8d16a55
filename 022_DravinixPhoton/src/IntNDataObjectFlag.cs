/*
 * Defines 32 single-bit flags packed into a uint, Key01 on bit 0 through Key32 on bit 31,
 * combinable with | and tested with &.
 */
using UnityEngine;

namespace Dravinix.Photon
{
    [System.Flags]
    public enum IntNDataObjectFlag : uint
    {
        None = 0,
        Key01 = 1 << 0,
        Key02 = 1 << 1,
        Key03 = 1 << 2,
        Key04 = 1 << 3,
        Key05 = 1 << 4,
        Key06 = 1 << 5,
        Key07 = 1 << 6,
        Key08 = 1 << 7,
        Key09 = 1 << 8,
        Key10 = 1 << 9,
        Key11 = 1 << 10,
        Key12 = 1 << 11,
        Key13 = 1 << 12,
        Key14 = 1 << 13,
        Key15 = 1 << 14,
        Key16 = 1 << 15,
        Key17 = 1 << 16,
        Key18 = 1 << 17,
        Key19 = 1 << 18,
        Key20 = 1 << 19,
        Key21 = 1 << 20,
        Key22 = 1 << 21,
        Key23 = 1 << 22,
        Key24 = 1 << 23,
        Key25 = 1 << 24,
        Key26 = 1 << 25,
        Key27 = 1 << 26,
        Key28 = 1 << 27,
        Key29 = 1 << 28,
        Key30 = 1 << 29,
        Key31 = 1 << 30,
        /// <summary>
        /// Written as 1u because 1 &lt;&lt; 31 is the negative int constant int.MinValue, which
        /// cannot be converted to uint in a constant expression.
        /// </summary>
        Key32 = 1u << 31,
    }
}
