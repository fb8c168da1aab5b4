using System;
using System.Globalization;

namespace Norrano.EnvironemntControl.DataStructure
{
    /// <summary>
    /// Turns the text readings of the drivers and the log files into numbers.
    /// </summary>
    public static class ConvertBaseDataType
    {
        /// <summary>
        /// Parses a number written without a unit, e.g. "1.205".
        /// </summary>
        /// <param name="valueText">The number text.</param>
        /// <param name="bCurrentCulture">True parses with the current culture, false with the invariant culture.</param>
        /// <returns>The number; a text that is no number throws FormatException.</returns>
        public static Single ToSingle(String valueText, Boolean bCurrentCulture)
        {
            CultureInfo culture = bCurrentCulture ? CultureInfo.CurrentCulture : CultureInfo.InvariantCulture;

            return Single.Parse(valueText.Trim(), NumberStyles.Float, culture);
        }

        /// <summary>
        /// Splits a reading such as "3400.00 MHZ" into its number and its unit; a reading without a
        /// unit, such as "34", gives an empty unit, and an empty reading gives 0.
        /// </summary>
        /// <param name="valueText">The reading, number first, then a space and the unit.</param>
        /// <param name="pValue">The number, parsed with the invariant culture.</param>
        /// <param name="pUnit">The unit text.</param>
        public static void ToSingle(String valueText, out Single pValue, out String pUnit)
        {
            pValue = 0;
            pUnit = String.Empty;

            if (String.IsNullOrEmpty(valueText) || valueText.Trim().Length == 0)
            {
                return;
            }

            String[] tokens = valueText.Trim().Split(new char[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);

            pValue = ToSingle(tokens[0], false);
            if (tokens.Length > 1)
            {
                pUnit = tokens[1].Trim();
            }
        }
    }
}
