// Bit tests on the received-reward masks the server sends (own code from the callers).
namespace Dravinix.Base
{
    public static class BitMaskUtils
    {
        /// <summary>True when bit index (0 = lowest) is set; indexes outside 0..31 are never set.</summary>
        public static bool IsBitTrue(int mask, int index) => index >= 0 && index < 32 && (mask & (1 << index)) != 0;
    }
}
