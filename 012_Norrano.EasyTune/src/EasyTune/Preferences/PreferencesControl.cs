/*
 * Each preference is a pair of public methods around one value name, and both go through IsEnabled
 * and Enable. These read or write that DWORD in LocalMachine through a single RegistryKeyHandle.
 * Each call names the hive and subkey itself. The constructor seeds missing values, so a read
 * right after construction finds a value for each of the three names.
 */
using System;
using Microsoft.Win32;
using Norrano.WinRegistry;

namespace Norrano.EasyTune.Preferences
{
    /// <summary>
    /// EasyTune's preferences, DWORD flags under HKLM\SOFTWARE\NORRANO\EasyTune, 1 for on: apply the
    /// overclock profile after every reboot, restore the fan settings after a reboot, and keep the
    /// apply button with the preferences. Construction writes 0 for each flag that is missing.
    /// </summary>
    public class PreferencesControl
    {
        #region Constants

        private const string REG_SUBKEY_EASYTUNE = @"SOFTWARE\NORRANO\EasyTune";
        private const string REG_ENABLE_OVERCLOCK_CONFIG = "EnableOverclockConfig";
        private const string REG_ENABLE_FAN_CONFIG = "EnableFanConfigAlwaysRunAfterReboot";
        private const string REG_ENABLE_APPLY_BUTTON = "EnableApplyButtonWithPreferences";

        private const UInt32 VAL_DISABLE_FLAG = 0;
        private const UInt32 VAL_ENABLE_FLAG = 1;

        #endregion

        #region Variables

        /// <summary>
        /// One handle serves every read and write of the class; nothing about the key is kept in
        /// fields between calls.
        /// </summary>
        private RegistryKeyHandle m_registryMgr = new RegistryKeyHandle();

        #endregion

        public PreferencesControl()
        {
            // Seeding runs on every construction but writes only names that are missing, so a flag
            // already set to 1 keeps its value.
            foreach (string valueName in new string[] { REG_ENABLE_OVERCLOCK_CONFIG, REG_ENABLE_FAN_CONFIG, REG_ENABLE_APPLY_BUTTON })
            {
                if (!m_registryMgr.IsValueNameExist(RegistryHive.LocalMachine, REG_SUBKEY_EASYTUNE, valueName))
                {
                    m_registryMgr.WriteDwordValue(RegistryHive.LocalMachine, REG_SUBKEY_EASYTUNE, valueName, VAL_DISABLE_FLAG);
                }
            }
        }

        #region Public Methods

        public bool IsOverclockConfigAlwaysRunAfterReboot()
        {
            return IsEnabled(REG_ENABLE_OVERCLOCK_CONFIG);
        }

        public void EnableOverclockConfigAlwaysRunAfterReboot(bool bEnable)
        {
            Enable(REG_ENABLE_OVERCLOCK_CONFIG, bEnable);
        }

        public bool IsFanConfigAlwaysRunAfterReboot()
        {
            return IsEnabled(REG_ENABLE_FAN_CONFIG);
        }

        public void EnableFanConfigAlwaysRunAfterReboot(bool bEnable)
        {
            Enable(REG_ENABLE_FAN_CONFIG, bEnable);
        }

        public bool IsApplyButtonWithPreferences()
        {
            return IsEnabled(REG_ENABLE_APPLY_BUTTON);
        }

        public void EnableApplyButtonWithPreferences(bool bEnable)
        {
            Enable(REG_ENABLE_APPLY_BUTTON, bEnable);
        }

        #endregion

        #region Private Methods

        private bool IsEnabled(string valueName)
        {
            // The initial 0 stands for off if the read leaves the ref value as it was.
            UInt32 flag = VAL_DISABLE_FLAG;

            m_registryMgr.ReadDwordValue(RegistryHive.LocalMachine, REG_SUBKEY_EASYTUNE, valueName, ref flag);
            // Only exactly 1 means on; any other stored DWORD, such as 2, reads as off.
            return flag == VAL_ENABLE_FLAG;
        }

        private void Enable(string valueName, bool bEnable)
        {
            // Turning a flag off writes 0 rather than removing the value, so the name stays
            // present and later constructions leave it alone.
            m_registryMgr.WriteDwordValue(RegistryHive.LocalMachine, REG_SUBKEY_EASYTUNE, valueName, bEnable ? VAL_ENABLE_FLAG : VAL_DISABLE_FLAG);
        }

        #endregion
    }
}
