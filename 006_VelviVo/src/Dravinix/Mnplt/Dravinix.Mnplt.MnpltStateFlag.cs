/*
 * Single-bit flags that combine, so Idle with SelectFacility gives 0x5.
 */
using System;

namespace Dravinix.Mnplt
{
    [Flags]
    public enum MnpltStateFlag
    {
        None = 0,
        Idle = 0x1,
        BuildFacility = 0x2,
        SelectFacility = 0x4,
    }
}
