/*
 * Converts text or numbers into the Intel code-name and socket enums, returning Unknown for
 * anything that does not match.
 */
namespace Norrano.EnvironemntControl.Processor.Intel
{
    using System;

    internal static class IntelCpuConvert
    {
        /// <summary>
        /// Compares the text case-insensitively with each enum name, so "haswell" gives Haswell.
        /// Empty or unmatched text gives Unknown, and null throws on Length.
        /// </summary>
        public static IntelCodeName ToCodeName(string value)
        {
            IntelCodeName retValue = IntelCodeName.Unknown;

            if (value.Length == 0)
            {
                return retValue;
            }

            foreach (IntelCodeName item in Enum.GetValues(typeof(IntelCodeName)))
            {
                if (String.Compare(value, item.ToString(), true) == 0)
                {
                    retValue = item;
                    break;
                }
            }

            return retValue;
        }

        /// <summary>
        /// A negative int becomes a large uint after the cast, e.g. -1 becomes 4294967295, and so
        /// maps to Unknown.
        /// </summary>
        public static IntelCodeName ToCodeName(int value)
        {
            return IntelCpuConvert.ToCodeName((uint)value);
        }
        /// <summary>
        /// Any value below the number of enum names is cast directly. For example, with eight
        /// names, 7 is cast and 8 gives Unknown.
        /// </summary>
        public static IntelCodeName ToCodeName(uint value)
        {
            int maxEnumValue = 0;
            IntelCodeName retValue = IntelCodeName.Unknown;


            maxEnumValue = Enum.GetNames(typeof(IntelCodeName)).Length;

            if (value >= maxEnumValue)
            {
                return retValue;
            }


            retValue = (IntelCodeName)value;

            return retValue;
        }

        /// <summary>
        /// Applies the same case-insensitive name match as ToCodeName(string) to the socket enum.
        /// </summary>
        public static IntelSocketType ToSocket(string value)
        {
            IntelSocketType retValue = IntelSocketType.Unknown;

            if (value.Length == 0)
            {
                return retValue;
            }

            foreach (IntelSocketType item in Enum.GetValues(typeof(IntelSocketType)))
            {
                if (String.Compare(value, item.ToString(), true) == 0)
                {
                    retValue = item;
                    break;
                }
            }

            return retValue;
        }

        public static IntelSocketType ToSocket(int value)
        {
            return IntelCpuConvert.ToSocket((uint)value);
        }

        /// <summary>
        /// Uses the same bound check as ToCodeName(uint): a value at or above the count of socket
        /// names gives Unknown.
        /// </summary>
        public static IntelSocketType ToSocket(uint value)
        {
            int maxEnumValue = 0;
            IntelSocketType retValue = IntelSocketType.Unknown;


            maxEnumValue = Enum.GetNames(typeof(IntelSocketType)).Length;

            if (value >= maxEnumValue)
            {
                return retValue;
            }


            retValue = (IntelSocketType)value;

            return retValue;
        }
    }
}
