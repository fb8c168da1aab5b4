/*
 * Stand-in for the vendor's mainboard library and BIOS data reader: the board model and BIOS
 * version are the state's Board Model and Bios attributes (see DeviceState).
 */
using System;
using System.Text;

using Norrano.NativeStructure;

namespace Norrano.NativeAPI
{
    public static class NativeMbApi
    {
        private const int VAL_FUNC_BOARD_MODEL = 2;
        private const int VAL_FUNC_BIOS_VERSION = 16;

        /// <summary>
        /// Function 2 appends the board model to pValue, function 16 the BIOS version; others append
        /// nothing.
        /// </summary>
        public static void GBFunc(int function, int reserved, StringBuilder pVersion, StringBuilder pValue)
        {
            if (function == VAL_FUNC_BOARD_MODEL)
            {
                pValue.Append(DeviceState.Text(DeviceState.Element("Board", false), "Model"));
            }
            else if (function == VAL_FUNC_BIOS_VERSION)
            {
                pValue.Append(DeviceState.Text(DeviceState.Element("Board", false), "Bios"));
            }
        }
    }

    public class BdrStructure
    {
        public void GetMotherboardInfo(out String pModel, out String pBiosVersion)
        {
            pModel = DeviceState.Text(DeviceState.Element("Board", false), "Model");
            pBiosVersion = DeviceState.Text(DeviceState.Element("Board", false), "Bios");
        }
    }
}
