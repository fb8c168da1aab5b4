/*
 * Stores and reads the EasyTune clock settings as string values under one key in the local-machine
 * registry. These are core speed, bus speed, CPU multiplier and memory multiplier. The public
 * methods do this through RegistryKeyHandle, and the private helpers do it directly with
 * RegistryKey on the 32-bit registry view. A separate method builds a WQL RegistryValueChangeEvent
 * query so that a caller can watch for changes to the core speed value. A further check asks the
 * hardware monitor whether it has a cycle detection time set.
 */
using System;
using System.Management;
using System.Windows;
using Norrano.EasyTune;
using Norrano.EnvironemntControl.HwMonitor;
using Norrano.WinRegistry;
using Microsoft.Win32;
using System.Linq;

namespace EasyTune
{
    /// <summary>
    /// collected the definition of registry key path, key name and method 
    /// to updated the registry key value.
    /// </summary>
    class RegCpuClockSummary
    {
        private const string REG_WQL_HIV = "HKEY_LOCAL_MACHINE";
        /// <summary>
        /// The backslashes are doubled inside a verbatim string, so the text really holds "\\". WQL
        /// string literals need that to stand for one backslash.
        /// </summary>
        private const string REG_WQL_EASYTUNE_KEY = @"SOFTWARE\\NORRANO\\EasyTune";
        private const string REG_WQL_EASYTUNE_KEY_WOW64 = @"SOFTWARE\\Wow6432Node\\NORRANO\\EasyTune";

        /// <summary>
        /// This uses single backslashes because it goes to the registry APIs and not into a WQL
        /// query.
        /// </summary>
        private const string REG_SUBKEY_EASYTUNE = @"SOFTWARE\NORRANO\EasyTune";
        private const string REG_CORE_SPEED_NAME = "ClockCoreSpeed";
        private const string REG_BUS_SPEED_NAME = "ClockBusSpeed";
        private const string REG_MULTIPLIER_NAME = "ClockMultiplier";
        private const string REG_MEMORY_MULTIPLIER_NAME = "MemoryMultiplier";

        /// <summary>
        /// Only ClockCoreSpeed is watched, so changes to the bus, multiplier or memory values raise
        /// no event through this query. On a 32-bit OS it uses the plain key path. On a 64-bit OS
        /// both process widths get the Wow6432Node path, which matches where the Registry32 view
        /// keeps the key.
        /// </summary>
        public void GetWqlSyntaxForRegisterKeyPath(out string pWqlSyntax)
        {
            // For 32-bit OS
            if (Environment.Is64BitOperatingSystem == false)
            {
                pWqlSyntax = string.Format(@"SELECT * FROM RegistryValueChangeEvent WHERE Hive='{0}' AND KeyPath='{1}' AND ValueName='{2}'",
                    REG_WQL_HIV, REG_WQL_EASYTUNE_KEY, REG_CORE_SPEED_NAME);
                return;
            }

            // For 32-bit process on 64-bit OS
            if (Environment.Is64BitProcess == false)
            {
                pWqlSyntax = string.Format(@"SELECT * FROM RegistryValueChangeEvent WHERE Hive='{0}' AND KeyPath='{1}' AND ValueName='{2}'",
                    REG_WQL_HIV, REG_WQL_EASYTUNE_KEY_WOW64, REG_CORE_SPEED_NAME);
                return;
            }

            // For 64-bit process on 64-bit OS
            pWqlSyntax= string.Format(@"SELECT * FROM RegistryValueChangeEvent WHERE Hive='{0}' AND KeyPath='{1}' AND ValueName='{2}'",
                    REG_WQL_HIV, REG_WQL_EASYTUNE_KEY_WOW64, REG_CORE_SPEED_NAME);
        }

        /// <summary>
        /// Any exception from the lookup, such as missing access, is reported as false instead of
        /// being passed to the caller.
        /// </summary>
        public bool IsRegisterKeyExist()
        {
            RegistryKeyHandle accessReg;
            bool isKeyExist;

            try
            {
                isKeyExist = false;
                accessReg = new RegistryKeyHandle();
                isKeyExist = accessReg.IsValueNameExist(
                    RegistryHive.LocalMachine,
                    REG_SUBKEY_EASYTUNE,
                    REG_CORE_SPEED_NAME);
            }
            catch (Exception ex)
            {
                isKeyExist = false;
            }
            return isKeyExist;
        }

        public void ReadProcessorCurrentFrequency(
            out string pCoreFrequency,
            out string pBclkFrequency,
            out string pMultipilier)
        {
            RegistryKeyHandle accessReg;
            // The out values are cleared first, so each parameter has a defined value before the
            // reads start.
            pCoreFrequency = string.Empty;
            pBclkFrequency = string.Empty;
            pMultipilier = string.Empty;

            try
            {
                accessReg = new RegistryKeyHandle();
                // The three values are read in a fixed order: core, bus, then multiplier. An
                // exception is rethrown unchanged.
                accessReg.ReadStringValue(
                    RegistryHive.LocalMachine, 
                    REG_SUBKEY_EASYTUNE, 
                    REG_CORE_SPEED_NAME, 
                    out pCoreFrequency);
                accessReg.ReadStringValue(
                    RegistryHive.LocalMachine,
                    REG_SUBKEY_EASYTUNE,
                    REG_BUS_SPEED_NAME,
                    out pBclkFrequency);
                accessReg.ReadStringValue(
                    RegistryHive.LocalMachine,
                    REG_SUBKEY_EASYTUNE,
                    REG_MULTIPLIER_NAME,
                    out pMultipilier);
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public void WriteProcessorCurrentFrequency(
            string coreFrequency,
            string bclkFrequency,
            string multipilier)
        {
            RegistryKeyHandle accessReg;

            // If any one of the three strings is empty, nothing is written, so an empty argument
            // never overwrites a stored value. The check runs before the first write. If a later
            // write throws, the values already written stay in place.
            if (coreFrequency.Length == 0 ||
                bclkFrequency.Length == 0 ||
                multipilier.Length == 0)
            {
                return;
            }

            try
            {
                accessReg = new RegistryKeyHandle();
                accessReg.WriteStringValue(
                    RegistryHive.LocalMachine, 
                    REG_SUBKEY_EASYTUNE, 
                    REG_CORE_SPEED_NAME, 
                    coreFrequency);
                accessReg.WriteStringValue(
                    RegistryHive.LocalMachine,
                    REG_SUBKEY_EASYTUNE,
                    REG_BUS_SPEED_NAME,
                    bclkFrequency);
                accessReg.WriteStringValue(
                    RegistryHive.LocalMachine,
                    REG_SUBKEY_EASYTUNE,
                    REG_MULTIPLIER_NAME,
                    multipilier);
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public void ReadMemoryMultiplier(out string pMemoryMultiplier)
        {
            RegistryKeyHandle accessReg;

            try
            {
                accessReg = new RegistryKeyHandle();
                accessReg.ReadStringValue(
                    RegistryHive.LocalMachine,
                    REG_SUBKEY_EASYTUNE,
                    REG_MEMORY_MULTIPLIER_NAME,
                    out pMemoryMultiplier);
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// The memory multiplier is kept in its own value, separate from the three processor
        /// values. An empty string skips the write.
        /// </summary>
        public void WriteMemoryMultiplier(
            string memoryMultiplier)
        {
            RegistryKeyHandle accessReg;

            if (memoryMultiplier.Length == 0)
            {
                return;
            }

            try
            {
                accessReg = new RegistryKeyHandle();
                accessReg.WriteStringValue(
                    RegistryHive.LocalMachine,
                    REG_SUBKEY_EASYTUNE,
                    REG_MEMORY_MULTIPLIER_NAME,
                    memoryMultiplier);
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Reports the monitor as enabled only when the cycle detection time it returns is above
        /// zero. For example, 0 gives false and 1000 gives true. Any exception also gives false.
        /// </summary>
        public bool IsEnableHardwareMonitor()
        {
            HardwareMonitorControl hwMonitorCtrl;
            bool isEnable;
            try
            {
                isEnable = false;
                // This starts at 0, so if the call leaves it unchanged the result is false.
                int cycleTime = 0;

                hwMonitorCtrl = new HardwareMonitorControl();
                hwMonitorCtrl.GetCycleDetectionTime(ref cycleTime);
                isEnable = (cycleTime > 0 ? true : false);
            }
            catch (Exception ex)
            {
                isEnable = false;
            }
            return isEnable;
        }

        /// <summary>
        /// Returns an empty string when keyName is empty or no value with that name exists, instead
        /// of throwing.
        /// </summary>
        private void RetieveStringRegistry(
            string subKey,
            string keyName,
            out string pValueText)
        {
            RegistryKey rootKey;
            RegistryKey subKeyCreate;
            string targetKeyName = String.Empty;
            pValueText = String.Empty;

            if (keyName.Length == 0)
            {
                return;
            }

            targetKeyName = keyName;

            try
            {
                // The 32-bit view is forced so that a 64-bit process reads the same key as a
                // 32-bit one. On 64-bit Windows that key sits under Wow6432Node.
                rootKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
                // CreateSubKey opens the key or creates it, so a read can leave behind an empty
                // EasyTune key.
                subKeyCreate = rootKey.CreateSubKey(subKey);
                bool isExist = false;
                string[] nameList = subKeyCreate.GetValueNames();

                if (nameList.Count() != 0)
                {
                    foreach (String variable in nameList)
                    {
                        // The match ignores case, because registry value names are
                        // case-insensitive.
                        if (string.Compare(variable, targetKeyName, true) == 0)
                        {
                            isExist = true;
                            break;
                        }
                    }
                }

                if (!isExist)
                {
                    return;
                }

                // The cast throws InvalidCastException if the stored value is not a string type.
                // The catch below passes that exception on.
                pValueText = (String)subKeyCreate.GetValue(targetKeyName);
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// An empty keyName returns without writing. Otherwise the key is created if needed, and
        /// the value is stored as REG_SZ in the 32-bit view, replacing any existing value and its
        /// type.
        /// </summary>
        private void UpdateStringRegistry(
            string subKey,
            string keyName,
            string valueText)
        {
            RegistryKey rootKey;
            RegistryKey subKeyCreate;
            string regValuePath = String.Empty;

            if (keyName.Length == 0)
            {
                return;
            }

            try
            {
                rootKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
                subKeyCreate = rootKey.CreateSubKey(subKey);
                subKeyCreate.SetValue(keyName, valueText, RegistryValueKind.String);
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
