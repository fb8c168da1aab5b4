/*
 * Keeps a single on/off flag, the BusyIndicator DWORD under HKLM\SOFTWARE\NORRANO\EasyTune, and
 * builds the WMI query that watches it. EnableControl writes 1 or 0 and IsEnable reads it back
 * through private helpers that always open the 32-bit registry view. On 64-bit Windows that view
 * lands under Wow6432Node, which is why the WQL query uses the Wow6432Node path there. Reading
 * through RetieveDwordRegistry creates the key and a 0 value when they are missing, so the flag
 * reads false until it is first set. IsRegisterKeyExist only opens the key and never creates it.
 */
using System;
using System.Linq;
using System.Diagnostics;
using System.Windows.Forms;
using System.Management;
using Microsoft.Win32;
using Norrano.WinRegistry;


namespace EasyTune
{
    class RegBusyIndicator
    {
        #region Constants.

        /// <summary>
        /// When declaring the REG_WQL_HIV, please use just one of the ' \' to descript it.
        /// </summary>
        private const string REG_WQL_HIV = @"HKEY_LOCAL_MACHINE";

        // Easytune, x86, x64
        private const string REG_WQL_EASYTUNE_KEY = @"SOFTWARE\\NORRANO\\EasyTune";
        /// <summary>
        /// Path that writes through RegistryView.Registry32 reach on 64-bit Windows, spelled with
        /// doubled backslashes like the line above for use inside the WQL string literal.
        /// </summary>
        private const string REG_WQL_EASYTUNE_KEY_WOW64 = @"SOFTWARE\\Wow6432Node\\NORRANO\\EasyTune";

        /// <summary>
        /// When declaring the REG_SUBKEY_EASYTUNE, can use two of the ' \' to descript it.
        /// </summary>
        private const string REG_SUBKEY_EASYTUNE = @"SOFTWARE\NORRANO\EasyTune";

        /// <summary>
        /// Easytune storage key names.
        /// </summary>
        private const string REG_BUSY_INDICATOR_NAME = "BusyIndicator";

        /// <summary>
        /// Stored DWORD values for the flag; IsEnable treats only ENABLE_FLAG as on, so any other
        /// stored number reads as off.
        /// </summary>
        private const int DISABLE_FLAG = 0;

        private const int ENABLE_FLAG = 1;

        #endregion

        #region Method

        /// <summary>
        /// Returns through the out parameter a RegistryValueChangeEvent query on the BusyIndicator
        /// value. A 32-bit OS gets the plain key path, and a 64-bit OS gets the Wow6432Node path.
        /// </summary>
        public void GetWqlSyntaxForRegisterKeyPath(out string pWqlSyntax)
        {
            if (Environment.Is64BitOperatingSystem == false)
            {
                pWqlSyntax = string.Format("SELECT * FROM RegistryValueChangeEvent WHERE Hive='{0}' AND KeyPath='{1}' AND ValueName='{2}'",
                                            REG_WQL_HIV, REG_WQL_EASYTUNE_KEY, REG_BUSY_INDICATOR_NAME);
            }
            else // 64-bit operating system
            {
                // Both bitness branches yield the same text, since the 32-bit view used for every
                // write in this class maps to Wow6432Node whichever process does the writing.
                if (Environment.Is64BitProcess == false) // 32-bit process
                {
                    pWqlSyntax = string.Format("SELECT * FROM RegistryValueChangeEvent WHERE Hive='{0}' AND KeyPath='{1}' AND ValueName='{2}'",
                                                REG_WQL_HIV, REG_WQL_EASYTUNE_KEY_WOW64, REG_BUSY_INDICATOR_NAME);
                }
                else // 64-bit process
                {
                    pWqlSyntax = string.Format("SELECT * FROM RegistryValueChangeEvent WHERE Hive='{0}' AND KeyPath='{1}' AND ValueName='{2}'",
                                                REG_WQL_HIV, REG_WQL_EASYTUNE_KEY_WOW64, REG_BUSY_INDICATOR_NAME);
                }
            }
        }

        /// <summary>
        /// Maps true to 1 and false to 0. Any exception, such as lacking write access to HKLM, is
        /// only logged as a warning, so callers get no signal that the write failed.
        /// </summary>
        public void EnableControl(bool bEnable)
        {
            int scalarVal = DISABLE_FLAG;

            try
            {
                scalarVal = (bEnable == true) ? ENABLE_FLAG : DISABLE_FLAG;
                this.UpdateDwordRegistry(REG_SUBKEY_EASYTUNE, REG_BUSY_INDICATOR_NAME, scalarVal);
            }
            catch(Exception ex)
            {
                Norrano.Diagnostics.DebugConsole.WriteLine( ex , EventLogEntryType.Warning );
            }
        }

        /// <summary>
        /// True only when the stored value is exactly 1. A missing value is created as 0 by the
        /// read and gives false, and any exception, including a non-DWORD value failing the int
        /// cast, also gives false.
        /// </summary>
        public bool IsEnable()
        {
            bool bEnable = false;
            int pDisableFlag = 0;

            try
            {
                this.RetieveDwordRegistry(REG_SUBKEY_EASYTUNE, REG_BUSY_INDICATOR_NAME, out pDisableFlag);

                bEnable = (pDisableFlag == ENABLE_FLAG) ? true : false;

            }
            catch 
            {
                bEnable = false;
            }

            return bEnable;
        }

        /// <summary>
        /// Checks for the value without creating anything. A missing subkey makes OpenSubKey return
        /// null and GetValue throw, a missing value makes the (int) cast of null throw, and a
        /// non-DWORD value fails the cast; each of these lands in the catch and yields false.
        /// </summary>
        public bool IsRegisterKeyExist()
        {
            bool bExist = false;

            RegistryKey testRegKey = null;
            int result = 0;

            try
            {
                using (testRegKey = Microsoft.Win32.RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
                using (RegistryKey localMachineRkTest = testRegKey.OpenSubKey(REG_SUBKEY_EASYTUNE))
                {
                    result = (int)localMachineRkTest.GetValue(REG_BUSY_INDICATOR_NAME);
                }

                bExist = true;
            }
            catch
            {
                bExist = false;
            }

            return bExist;
        }

        /// <summary>
        /// Scans the value names case-insensitively and returns the text only on a match. A missing
        /// value leaves the output as the empty string and, unlike the DWORD reader, writes
        /// nothing, though CreateSubKey still creates the subkey itself if it is absent.
        /// </summary>
        private void RetieveStringRegistry(string subKey, string keyName, out string pValueText)
        {
            RegistryKey baseRegKey, theSubKey;
            string retrieveValue = string.Empty;

            pValueText = string.Empty;

            // An empty name returns the empty string without touching the registry; a null name
            // throws on the Length check.
            if (keyName.Length == 0)
            {
                return;
            }

            retrieveValue = keyName;

            try
            {
                baseRegKey = Microsoft.Win32.RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
                theSubKey = baseRegKey.CreateSubKey(subKey);

                bool isExistValueName = false;
                var valueNames = theSubKey.GetValueNames();
                if (valueNames.Count() != 0)
                {
                    foreach (var name in valueNames)
                    {
                        // Passing true makes the comparison ignore case, matching how registry
                        // value names are looked up.
                        if (string.Compare(name, retrieveValue, true) == 0)
                        {
                            isExistValueName = true;
                            break;
                        }
                    }
                }

                if (isExistValueName == false)
                {
                    return;
                }

                // A value stored as anything other than a string makes this cast throw
                // InvalidCastException, which is rethrown to the caller.
                pValueText = (string)theSubKey.GetValue(retrieveValue);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Writes valueText as REG_SZ, creating the subkey if needed; an empty name writes nothing.
        /// </summary>
        private void UpdateStringRegistry(string subKey, string keyName, string valueText)
        {
            string updateKey;

            updateKey = string.Empty;

            if (keyName.Length == 0)
            {
                return;
            }

            try
            {
                RegistryKey baseRegKey = Microsoft.Win32.RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
                RegistryKey theSubKey = baseRegKey.CreateSubKey(subKey);
                theSubKey.SetValue(keyName, valueText, RegistryValueKind.String);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Reads an int from the value. When the value name is absent, it instead creates the value
        /// as DWORD 0 and returns 0 without reading it back, which is why IsEnable can write to the
        /// registry.
        /// </summary>
        private void RetieveDwordRegistry(string subKey, string keyName, out int pDwordValue)
        {
            RegistryKey baseRegKey = null, theSubKey = null;
            string retrieveValue = string.Empty;

            pDwordValue = 0;

            if (keyName.Length == 0)
            {
                return;
            }

            retrieveValue = keyName;

            try
            {
                baseRegKey = Microsoft.Win32.RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
                theSubKey = baseRegKey.CreateSubKey(subKey);

                bool isExistValueName = false;
                var valueNames = theSubKey.GetValueNames();
                if (valueNames.Count() != 0)
                {
                    foreach (var name in valueNames)
                    {
                        if (string.Compare(name, retrieveValue, true) == 0)
                        {
                            isExistValueName = true;
                            break;
                        }
                    }
                }

                if (isExistValueName == false)
                {
                    theSubKey.SetValue(keyName, 0, RegistryValueKind.DWord);
                    return;
                }

                pDwordValue = (int)theSubKey.GetValue(retrieveValue);
            }
            catch
            {
                throw;
            }
            finally
            {
                // Handles are released here on every path, including the early return after
                // seeding the value and a rethrown exception.
                if (theSubKey != null) theSubKey.Dispose();
                if (baseRegKey != null) baseRegKey.Dispose();
            }
        }

        /// <summary>
        /// Writes the integer as REG_DWORD in the 32-bit view, creating the subkey if needed. The
        /// using blocks close both handles even when SetValue throws, and the exception then goes
        /// on to the caller.
        /// </summary>
        private void UpdateDwordRegistry(string subKey, string keyName, int dwordValue)
        {
            string updateKey;
            updateKey = string.Empty;

            if (keyName.Length == 0)
            {
                return;
            }

            try
            {
                using (RegistryKey baseRegKey = Microsoft.Win32.RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
                using (RegistryKey theSubKey = baseRegKey.CreateSubKey(subKey))
                {
                    theSubKey.SetValue(keyName, dwordValue, RegistryValueKind.DWord);
                }
            }
            catch
            {
                throw;
            }
        }

        #endregion
    }
}
