/*
 * Maps text and numeric values onto the AmdCodeName and AmdSocketType enums, returning Unknown
 * whenever no member fits.
 */
using System;
using Norrano.EnvironemntControl.Processor;

namespace Norrano.EnvironemntControl.Processor.Amd
{
    static class AmdCpuConvert
    {
        #region CodeName
        /// <summary>
        /// Compares the text against every member name, ignoring case, and returns the first match.
        /// Empty text returns Unknown without scanning.
        /// </summary>
        public static AmdCodeName ToCodeName(string value)
        {
            AmdCodeName result = AmdCodeName.Unknown;
            if (value.Length == 0)
                return result;

            foreach (AmdCodeName item in Enum.GetValues(typeof(AmdCodeName)))
            {
                if (0 == String.Compare(value, item.ToString(), true))
                {
                    result = item;
                    break;
                }
            }

            return result;
        }

        public static AmdCodeName ToCodeName(int value)
        {
            // A negative value wraps on the cast, so -1 becomes 4294967295, fails the range check
            // and yields Unknown.
            return AmdCpuConvert.ToCodeName((uint)value);
        }

        public static AmdCodeName ToCodeName(uint value)
        {
            int countOfCodeNames = 0;
            AmdCodeName codeName = AmdCodeName.Unknown;

            countOfCodeNames = Enum.GetNames(typeof(AmdCodeName)).Length;
            // Values below the number of names are cast straight through. With 12 names, 11 passes
            // and 12 returns Unknown.
            if (value >= countOfCodeNames)
                return codeName;

            codeName = (AmdCodeName)value;
            return codeName;
        }
        #endregion CodeName

        #region Socket
        public static AmdSocketType ToSocket(string value)
        {
            AmdSocketType result = AmdSocketType.Unknown;
            if (value.Length == 0)
                return result;

            foreach (AmdSocketType item in Enum.GetValues(typeof(AmdSocketType)))
            {
                if (0 == String.Compare(value, item.ToString(), ignoreCase: true))
                {
                    result = item;
                    break;
                }
            }
            if (result != AmdSocketType.Unknown)
                return result;

            #region AmdSocketType not enumerated
            // These display names contain spaces and plus signs, which no enum identifier can
            // hold, so they are matched explicitly after the name scan fails.
            if (0 == String.Compare(value, "Socket AM3+", ignoreCase: true))
            {
                result = AmdSocketType.AM3Plus;
                return result;
            }
            if (0 == String.Compare(value, "Socket FM2", ignoreCase: true))
            {
                result = AmdSocketType.FM2;
                return result;
            }
            // Comparing whole strings keeps "Socket FM2+" from matching the "Socket FM2" check
            // above.
            if (0 == String.Compare(value, "Socket FM2+", ignoreCase: true))
            {
                result = AmdSocketType.FM2Plus;
                return result;
            }
            #endregion AmdSocketType not enumerated

            return result;
        }

        public static AmdSocketType ToSocket(int value)
        {
            // Same wrap as ToCodeName(int): a negative value becomes a large unsigned value and
            // returns Unknown.
            return AmdCpuConvert.ToSocket((uint)value);
        }

        public static AmdSocketType ToSocket(uint value)
        {
            int countOfCodeNames = 0;
            AmdSocketType codeName = AmdSocketType.Unknown;

            countOfCodeNames = Enum.GetNames(typeof(AmdSocketType)).Length;
            // Same bound as for code names, here using the count of socket names.
            if (value >= countOfCodeNames)
                return codeName;

            codeName = (AmdSocketType)value;
            return codeName;
        }
        #endregion Socket
    }
}
