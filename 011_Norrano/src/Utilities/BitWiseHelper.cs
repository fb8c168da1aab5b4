using System;

namespace Norrano.Utilities
{
    /// <summary>
    /// Single bits of a 32-bit value; bit 0 is the lowest.
    /// </summary>
    public static class BitWiseHelper
    {
        public static Boolean IsBitSet(UInt32 value, int bitPosition)
        {
            return (value & (1u << bitPosition)) != 0;
        }

        public static UInt32 BitSet(UInt32 value, int bitPosition)
        {
            return value | (1u << bitPosition);
        }

        public static UInt32 ZeroBit(UInt32 value, int bitPosition)
        {
            return value & ~(1u << bitPosition);
        }
    }
}
