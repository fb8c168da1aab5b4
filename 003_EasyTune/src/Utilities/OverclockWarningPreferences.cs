/*
 * Keeps two yes/no settings for the overclock warning, "do not show again" and a stored decision,
 * as DWORD values under a LocalMachine registry subkey. The constructor resolves the key paths and
 * creates any missing keys. Each Enable method writes 1 or 0 through UpdateValue, and each
 * IsEnable method reads through RetrieveValue. Any missing key, blank name or read error yields 0,
 * which reads as false.
 */
using System;

using System.Windows;
using Microsoft.Win32;
using Norrano.WinRegistry;

namespace EasyTune.Utilities
{
    class OverclockWarningPreferences
    {
        #region Constants
            /// <summary>
            /// Passed as the product name when the registry paths are resolved.
            /// </summary>
            private const string REG_SUBKEY_DEFAULT_ROOT_FOLDER = "EasyTune";
            private const string REG_SUBKEY_FOLDER = "warning";
            /// <summary>
            /// Registry value names for the two stored flags.
            /// </summary>
            private const string REG_DO_NOT_SHOW_AGAIN_NAME = "DoNotShowAgain";
            private const string REG_DECISION_NAME = "Decision";
        #endregion

        #region Constructers
            public OverclockWarningPreferences()
            {
                InitObjects(REG_SUBKEY_DEFAULT_ROOT_FOLDER, REG_SUBKEY_FOLDER);
            }
        #endregion
        
        #region Member fields

            /// <summary>
            /// Created in InitObjects; all reads and writes go through it.
            /// </summary>
            Norrano.WinRegistry.RegistryKeyHandle m_registryKeyManager = null;

        #endregion

        #region Properties

            /// <summary>
            /// Application name.
            /// </summary>
            public string ProductName { get; protected set; }
            /// <summary>
            /// RegistryHive
            /// </summary>
            public RegistryHive BaseKey { get; protected set; }

            /// <summary>
            /// Path
            /// </summary>
            public string Subkey { get; protected set; }

        #endregion

        #region Functions

            public void EnableDoNotShowAgain(bool bEnable)
            {
                // true is stored as 1 and false as 0.
                uint value = Convert.ToUInt32(bEnable == true ? 1 : 0);
                UpdateValue(REG_DO_NOT_SHOW_AGAIN_NAME, value);
            }

            public bool IsEnableDoNotShowAgain()
            {
                uint pValue = 0;
                RetrieveValue(REG_DO_NOT_SHOW_AGAIN_NAME, out pValue);
                // Only exactly 1 counts as enabled; a missing value or any other number such as 2
                // reads as false.
                return (pValue == 1);
            }
            public void EnableDecision(bool bEnable)
            {
                uint value = Convert.ToUInt32(bEnable == true ? 1 : 0);
                // The bool returned by UpdateValue is not checked here, so a failed write goes
                // unreported.
                UpdateValue(REG_DECISION_NAME, value);
            }
            public bool IsEnableDecision()
            {
                uint pValue = 0;
                RetrieveValue(REG_DECISION_NAME, out pValue);
                return (pValue == 1);
            }

        #endregion

        #region Support functions

            /// <summary>
            /// Resolves the root, main and sub key paths for the product and folder, keeps the sub
            /// key path in Subkey, and creates each of the three keys if absent, in that order.
            /// </summary>
            private void InitObjects(string productName, string folderName)
            {
                try
                {
                    if (m_registryKeyManager == null)
                    {
                        m_registryKeyManager = new RegistryKeyHandle();
                    }

                    // All reads and writes go to LocalMachine; writing there generally needs
                    // administrator rights.
                    BaseKey = RegistryHive.LocalMachine;
                    ProductName = productName;

                    string rootKey, mainKey, subkey;
                    RegistryNorranoKeyPath.Get(productName, folderName, true, out rootKey, out mainKey, out subkey);

                    Subkey = subkey;

                    
                    if (m_registryKeyManager.IsSubkeyExist(BaseKey, rootKey) == false)
                    {
                        m_registryKeyManager.CreateSubKey(BaseKey, rootKey);
                    }
                    if (m_registryKeyManager.IsSubkeyExist(BaseKey, mainKey) == false)
                    {
                        m_registryKeyManager.CreateSubKey(BaseKey, mainKey);
                    }
                    if (m_registryKeyManager.IsSubkeyExist(BaseKey, subkey) == false)
                    {
                        m_registryKeyManager.CreateSubKey(BaseKey, subkey);
                    }
                }
                catch
                {
                }

            }

        
            private bool UpdateValue(string valueName, uint newValue)
            {
                bool returnValue = false;
                // Rejects null, empty and whitespace-only names before touching the registry.
                if (string.IsNullOrEmpty(valueName) || string.IsNullOrWhiteSpace(valueName))
                {
                    return returnValue;
                }
                if (m_registryKeyManager == null)
                {
                    return returnValue;
                }
                // A missing subkey makes the write return false instead of creating the key.
                if (m_registryKeyManager.IsSubkeyExist(BaseKey, Subkey) == false)
                {
                    return returnValue;
                }

                try
                {
                    m_registryKeyManager.WriteDwordValue(BaseKey, Subkey, valueName, newValue);
                    returnValue = true;
                }
                catch
                {
                    returnValue = false;
                }

                return returnValue;
            }
            private void RetrieveValue(string valueName, out uint pValue)
            {
                // Set before any check so that every early return leaves 0, which the callers read
                // as false.
                pValue = 0;
                if (string.IsNullOrEmpty(valueName) || string.IsNullOrWhiteSpace(valueName))
                {
                    return;
                }
                if (m_registryKeyManager == null)
                {
                    return;
                }
                if (m_registryKeyManager.IsSubkeyExist(BaseKey, Subkey) == false)
                {
                    return;
                }

                try
                {
                    m_registryKeyManager.ReadDwordValue(BaseKey, Subkey, valueName, ref pValue);
                }
                catch
                {
                    // A failed read is reported as 0, the same as "not enabled".
                    pValue = 0;
                }
            }
        #endregion
        
    }
}
