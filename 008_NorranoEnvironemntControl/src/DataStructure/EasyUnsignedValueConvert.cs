using System;

namespace Norrano.EnvironemntControl.DataStructure
{
    /// <summary>
    /// Converts the unsigned raw values of the tuning and alert ranges.
    /// </summary>
    public static class EasyUnsignedValueConvert
    {
        /// <summary>
        /// Gives the raw value as a Single, so the ranges can be stepped with fractional values.
        /// </summary>
        /// <param name="value">The raw value.</param>
        /// <returns>The same value as a Single.</returns>
        public static Single ToSingle(UInt32 value)
        {
            return Convert.ToSingle(value);
        }
    }
}
