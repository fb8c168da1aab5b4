using System;

namespace Norrano.WinRegistry
{
    /// <summary>
    /// The registry paths of a product: the company root, the product key and its folder key.
    /// </summary>
    public static class RegistryNorranoKeyPath
    {
        private const String STR_COMPANY_KEY = "NORRANO";
        private const String STR_SOFTWARE_KEY = "SOFTWARE";

        /// <summary>
        /// For EasyTune and warning under SOFTWARE: SOFTWARE\NORRANO, SOFTWARE\NORRANO\EasyTune and
        /// SOFTWARE\NORRANO\EasyTune\warning.
        /// </summary>
        public static void Get(String productName, String folderName, Boolean bUnderSoftware, out String pRootKey, out String pMainKey, out String pSubkey)
        {
            pRootKey = bUnderSoftware ? STR_SOFTWARE_KEY + "\\" + STR_COMPANY_KEY : STR_COMPANY_KEY;
            pMainKey = pRootKey + "\\" + productName;
            pSubkey = pMainKey + "\\" + folderName;
        }
    }
}
