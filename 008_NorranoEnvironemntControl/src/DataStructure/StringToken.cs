/*
 * Splits text on a separator string, either into exactly two parts or into a list of every piece;
 * both overloads treat the whole separator as one delimiter and keep empty pieces.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Norrano.EnvironemntControl.DataStructure
{
    public static class StringToken
    {
        /// <summary>
        /// Two-part split: destPart2 is filled only when the text splits into exactly two pieces.
        /// "a=b" on "=" gives "a" and "b", "a=b=c" gives "a" and empty, and text without the
        /// separator gives the whole text and empty.
        /// </summary>
        public static void Split(
            String sourceString,
            String separator,
            ref String destPart1,
            ref String destPart2
            )
        {
            // Both outputs are reset first, so an empty source leaves both empty instead of
            // keeping the caller's old values.
            destPart1 = destPart2 = String.Empty;

            // Avoid unexpected case.
            if (sourceString.Length == 0)
            {
                return;
            }

            String[] _strSplitURIArray = sourceString.Split(new String[] { separator }, StringSplitOptions.None);
            if (_strSplitURIArray.Count() == 0)
            {
                return;
            }

            destPart1 = _strSplitURIArray[0];
            destPart2 = _strSplitURIArray.Count() == 2 ? _strSplitURIArray[1] : String.Empty;
        }

        /// <summary>
        /// A null table returns at once; otherwise the table is cleared before the empty-source
        /// check, so an empty source leaves it empty. StringSplitOptions.None keeps empty pieces,
        /// e.g. "a,,b" on "," gives "a", "" and "b".
        /// </summary>
        public static void Split(
            String sourceString,
            String separator,
            ref List<String> destinationTable
            )
        {
            // Avoid unexpected case.
            if (destinationTable == null)
            {
                return;
            }

            if (destinationTable.Count > 0)
            {
                destinationTable.Clear();
            }

            // Avoid unexpected case.
            if (sourceString.Length == 0)
            {
                return;
            }

            String[] _strSplitURIArray = sourceString.Split(new String[] { separator }, StringSplitOptions.None);
            if (_strSplitURIArray.Count() == 0)
            {
                return;
            }

            foreach (String _strPartData in _strSplitURIArray)
            {
                destinationTable.Add(_strPartData);
            }
        }
    }
}
