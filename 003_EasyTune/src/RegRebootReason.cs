/*
 * Reads and clears a reboot-reason flag, the ICCRebootDueToBclkOver125 DWORD under
 * HKLM\SOFTWARE\NORRANO\EasyTune in the 32-bit registry view. IsCauseByBaseClock reads it through
 * RetieveFlagRegistry, which creates a missing value as 0, and ResetBaseClockFlag writes 0 through
 * UpdateFlagRegistry. Exceptions from either helper reach the caller.
 */
using System;
using System.Linq;
using Microsoft.Win32;
using Norrano.WinRegistry;

namespace EasyTune
{
    class RegRebootReason
    {
        #region Constants.

        /// <summary>
        /// rgistry key names.
        /// </summary>
        private const string REG_SUBKEY_EASY_TUNE = @"SOFTWARE\NORRANO\EasyTune";

        // reboot reason information in registry key
        private const string REG_REBOOT_DUETO_BCLK_OVER_125_FLAG = "ICCRebootDueToBclkOver125";

        private const int VAL_FLAG_ENABLE = 1;
        private const int VAL_FLAG_DISABLE = 0;

        #endregion

        /// <summary>
        /// True only when the stored value is exactly 1. A missing value is created as 0 and reads
        /// as false, while a registry failure or a non-DWORD value throws rather than returning
        /// false.
        /// </summary>
        public bool IsCauseByBaseClock()
        {
            bool bCauseByBaseClock = false;
            int value = 0;
            
            try
            {
                this.RetieveFlagRegistry(REG_SUBKEY_EASY_TUNE, REG_REBOOT_DUETO_BCLK_OVER_125_FLAG, out value);

                bCauseByBaseClock = (value == VAL_FLAG_ENABLE) ? true : false;
            }
            catch (Exception)
            {
                throw;
            }

            return bCauseByBaseClock;
        }

        /// <summary>
        /// Stores 0, so the next IsCauseByBaseClock returns false until something stores 1 again.
        /// </summary>
        public void ResetBaseClockFlag()
        {
            try
            {
                this.UpdateFlagRegistry(REG_SUBKEY_EASY_TUNE, REG_REBOOT_DUETO_BCLK_OVER_125_FLAG, VAL_FLAG_DISABLE);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Scans value names case-insensitively. When the name is absent, it creates the value as
        /// DWORD 0 and returns 0; otherwise it returns the stored int. An empty name returns 0
        /// without touching the registry.
        /// </summary>
        private void RetieveFlagRegistry(string subKey, string keyName, out int pValue)
        {
            RegistryKey baseRegKey = null, theSubKey = null;
            string retrieveValue = string.Empty;

            pValue = 0;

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
                    theSubKey.SetValue(retrieveValue, 0, RegistryValueKind.DWord);
                    pValue = 0;
                    return;
                }

                pValue = (int)theSubKey.GetValue(retrieveValue);
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                // Both handles are closed on every path, including the early return after seeding.
                if (theSubKey != null)
                {
                    theSubKey.Close();
                }
                if (baseRegKey != null)
                {
                    baseRegKey.Close();
                }
            }
        }

        /// <summary>
        /// Writes newValue as REG_DWORD, creating the subkey if needed; the using blocks close both
        /// handles even if SetValue throws.
        /// </summary>
        private void UpdateFlagRegistry(string subKey, string keyName, int newValue)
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
                    theSubKey.SetValue(keyName, newValue, RegistryValueKind.DWord);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
