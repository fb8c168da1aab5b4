/*
 * Caches QuickBoost information as values under HKLM\SOFTWARE\NORRANO\EasyTune in the 32-bit
 * registry view. EstermateAllFrequency asks a QuickBoostControl for the original and per-level CPU
 * frequencies and writes them as formatted text, together with per-level enable flags and the
 * current level; the Get and Is methods later read those values back. All DWORD reads go through
 * RetieveDwordRegistry, which creates a missing value with a default (QBCurrentLevel 2,
 * QuickBoostEnable 1, anything else 0), so a read can also write. The private helpers log each
 * exception as a warning and rethrow it, so public methods pass registry failures on to their
 * callers.
 */
using System;
using System.Linq;
using System.Diagnostics;
using System.Management;
using Microsoft.Win32;

using System.Windows.Forms;
using Norrano.EasyTune.Overclock;
using Norrano.EasyTune.Overclock.QuickBoost;
using Norrano.EasyTune.Common.Overclock.QuickBoost;
using System.Globalization;

namespace EasyTune
{
    class RegQuickBoost
    {
        #region Constants.

        /// <summary>
        /// When declaring the REG_WQL_HIV, please use just one of the ' \' to descript it.
        /// </summary>
        private const string REG_WQL_HIV = @"HKEY_LOCAL_MACHINE";
        private const string REG_WQL_EASY_TUNE_KEY = @"SOFTWARE\\NORRANO\\EasyTune";

        /// <summary>
        /// When declaring the REG_SUBKEY_EASYTUNE, can use two of the ' \' to descript it.
        /// </summary>
        private const string REG_SUBKEY_EASYTUNE = @"SOFTWARE\NORRANO\EasyTune";

        /// <summary>
        /// Easytune storage key names.
        /// </summary>
        private const string REG_ORIGINAL_FREQENCY_NAME = "OriginalCPUFreq";

        /// <summary>
        /// Easytune storage key names.
        /// </summary>
        private const string REG_QB_CURRENT_LEVEL = "QBCurrentLevel";
        private const string REG_QB_LEVEL1_FREQENCY_NAME = "QBLevel1Freq";
        private const string REG_QB_LEVEL2_FREQENCY_NAME = "QBLevel2Freq";
        private const string REG_QB_LEVEL3_FREQENCY_NAME = "QBLevel3Freq";
        private const string REG_QB_LEVELDEFAULT_FREQENCY_NAME = "QBLevelDFreq";
        private const string REG_QB_LEVELESAVING_FREQENCY_NAME = "QBLevelEFreq";
        private const string REG_QB_LEVEL1_ENABLE_NAME = "QBLevel1Enable";
        private const string REG_QB_LEVEL2_ENABLE_NAME = "QBLevel2Enable";
        private const string REG_QB_LEVEL3_ENABLE_NAME = "QBLevel3Enable";
        private const string REG_QB_LEVELDEFAULT_ENABLE_NAME = "QBLevelDEnable";
        private const string REG_QB_LEVELESAVING_ENABLE_NAME = "QBLevelEEnable";
        private const string REG_QB_AUTOTUNING_ENABLE_NAME = "QBAutoTuEnable";
        private const string REG_QB_ENABLE_NAME = "QuickBoostEnable";
        private const string REG_QB_ENABLEOVERCLOCK_CONFIG = "EnableOverclockConfig";

        private const int DISABLE_FLAG = 0;
        private const int ENABLE_FLAG = 1;
        private const int DEFAULT_FLAG = 2;

        #endregion

        /// <summary>
        /// Optional overclock manager; when it is null, EstermateAllFrequency builds
        /// QuickBoostControl with its parameterless constructor instead.
        /// </summary>
        private Norrano.EasyTune.Overclock.OverclockAdvancedControl m_overclockMgr;

        #region Constructors

        public RegQuickBoost()
        {
            m_overclockMgr = null;
        }

        public RegQuickBoost(Norrano.EasyTune.Overclock.OverclockAdvancedControl overclockManager)
        {
            m_overclockMgr = overclockManager;
        }
        #endregion

        #region Method

        /// <summary>
        /// Fills the registry in one pass: the original frequency first, then DEFAULT1, ENERGYSAVE2
        /// and the three QB levels, then the current level and the auto-tuning flag. Each write can
        /// throw, and a failure leaves the values written before it in place.
        /// </summary>
        public void EstermateAllFrequency()
        {
            float frequncyfloat = 0;
            string frequencyText = string.Empty;
            int isSupported = 0;
            int scalarVal = 0;

            var quickboostControl = (m_overclockMgr != null) ? new QuickBoostControl(m_overclockMgr): 
                                                               new QuickBoostControl();
            // Support maps to 1 or 0 and is reused as the enable flag for QB levels 1 to 3 and for
            // auto-tuning, while the default and energy-saving levels are always written as
            // enabled.
            isSupported = (quickboostControl.IsSupported ) ? ENABLE_FLAG : DISABLE_FLAG;

            quickboostControl.GetOriginalCpuFrequency(out frequncyfloat);
            // Formatting uses the current culture, so 3.5 becomes "3.50 GHz" where the decimal
            // separator is a period and "3,50 GHz" where it is a comma; the readers return this
            // text unchanged.
            frequencyText = string.Format("{0:0.00} GHz", frequncyfloat);
            this.UpdateStringRegistry(REG_SUBKEY_EASYTUNE, REG_ORIGINAL_FREQENCY_NAME, frequencyText);

            quickboostControl.GetCpuFrequencyEstermation(QuickBoostLevels.DEFAULT1, out frequncyfloat);

            frequencyText = string.Format("{0:0.00} GHz", frequncyfloat);
            this.UpdateStringRegistry(REG_SUBKEY_EASYTUNE, REG_QB_LEVELDEFAULT_FREQENCY_NAME, frequencyText);
            this.UpdateDwordRegistry(REG_SUBKEY_EASYTUNE, REG_QB_LEVELDEFAULT_ENABLE_NAME, ENABLE_FLAG);

            quickboostControl.GetCpuFrequencyEstermation(QuickBoostLevels.ENERGYSAVE2, out frequncyfloat);
            frequencyText = string.Format("{0:0.00} GHz", frequncyfloat);
            this.UpdateStringRegistry(REG_SUBKEY_EASYTUNE, REG_QB_LEVELESAVING_FREQENCY_NAME, frequencyText);
            this.UpdateDwordRegistry(REG_SUBKEY_EASYTUNE, REG_QB_LEVELESAVING_ENABLE_NAME, ENABLE_FLAG);

            quickboostControl.GetCpuFrequencyEstermation(QuickBoostLevels.QB1_MODE1, out frequncyfloat);
            frequencyText = string.Format("{0:0.00} GHz", frequncyfloat);
            this.UpdateStringRegistry(REG_SUBKEY_EASYTUNE, REG_QB_LEVEL1_FREQENCY_NAME, frequencyText);
            this.UpdateDwordRegistry(REG_SUBKEY_EASYTUNE, REG_QB_LEVEL1_ENABLE_NAME, isSupported);

            quickboostControl.GetCpuFrequencyEstermation(QuickBoostLevels.QB2_MODE2, out frequncyfloat);
            frequencyText = string.Format("{0:0.00} GHz", frequncyfloat);
            this.UpdateStringRegistry(REG_SUBKEY_EASYTUNE, REG_QB_LEVEL2_FREQENCY_NAME, frequencyText);
            this.UpdateDwordRegistry(REG_SUBKEY_EASYTUNE, REG_QB_LEVEL2_ENABLE_NAME, isSupported);

            quickboostControl.GetCpuFrequencyEstermation(QuickBoostLevels.QB3_MODE3, out frequncyfloat);
            frequencyText = string.Format("{0:0.00} GHz", frequncyfloat);
            this.UpdateStringRegistry(REG_SUBKEY_EASYTUNE, REG_QB_LEVEL3_FREQENCY_NAME, frequencyText);
            this.UpdateDwordRegistry(REG_SUBKEY_EASYTUNE, REG_QB_LEVEL3_ENABLE_NAME, isSupported);

            // The enum is stored as its underlying integer, which GetCurrentLevel later casts
            // straight back.
            scalarVal = (int)quickboostControl.CurrentLevel;
            this.UpdateDwordRegistry(REG_SUBKEY_EASYTUNE, REG_QB_CURRENT_LEVEL, scalarVal);
            this.UpdateDwordRegistry(REG_SUBKEY_EASYTUNE, REG_QB_AUTOTUNING_ENABLE_NAME, isSupported);
        }
        
        /// <summary>
        /// Returns false for NONE and for any level outside the five mapped ones without touching
        /// the registry. Otherwise it is true only when the matching enable value is exactly 1; a
        /// missing value is created as 0 and reads as false.
        /// </summary>
        public bool IsEnable(QuickBoostLevels level)
        {
            bool bEnable = false;
            string keyName = string.Empty;
            int pDisableFlag = 0;

            if (level == QuickBoostLevels.NONE)
            {
                return bEnable;
            }

            // QuickBoost switch Key
            switch (level)
            {
                case QuickBoostLevels.DEFAULT1:
                    keyName = REG_QB_LEVELDEFAULT_ENABLE_NAME;
                    break;

                case QuickBoostLevels.ENERGYSAVE2:
                    keyName = REG_QB_LEVELESAVING_ENABLE_NAME;
                    break;

                case QuickBoostLevels.QB1_MODE1:
                    keyName = REG_QB_LEVEL1_ENABLE_NAME;
                    break;

                case QuickBoostLevels.QB2_MODE2:
                    keyName = REG_QB_LEVEL2_ENABLE_NAME;
                    break;

                case QuickBoostLevels.QB3_MODE3:
                    keyName = REG_QB_LEVEL3_ENABLE_NAME;
                    break;

                default:
                    keyName = string.Empty;
                    break;
            }

            // check keyName is empty?
            if (keyName.Length == 0)
            {
                return bEnable;
            }

            this.RetieveDwordRegistry(REG_SUBKEY_EASYTUNE, keyName, out pDisableFlag);

            bEnable = (pDisableFlag == ENABLE_FLAG) ? true : false;

            return bEnable;
        }

        /// <summary>
        /// A missing QBAutoTuEnable value is created as 0 by the read, so auto-tuning reads as off
        /// until something stores 1.
        /// </summary>
        public bool IsEnableAutoTuning()
        {
            bool bEnable = false;
            int pDisableFlag = 0;

            this.RetieveDwordRegistry(REG_SUBKEY_EASYTUNE, REG_QB_AUTOTUNING_ENABLE_NAME, out pDisableFlag);

            bEnable = (pDisableFlag == ENABLE_FLAG) ? true : false;

            return bEnable;
        }

        /// <summary>
        /// Unlike the other flags, a missing QuickBoostEnable value is seeded as 1, so this returns
        /// true for a key that has never been written.
        /// </summary>
        public bool IsEnableQuickBoost()
        {
            bool bEnable = false;
            int pDisableFlag = 0;

            this.RetieveDwordRegistry(REG_SUBKEY_EASYTUNE, REG_QB_ENABLE_NAME, out pDisableFlag);

            bEnable = (pDisableFlag == ENABLE_FLAG) ? true : false;

            return bEnable;
        }

        /// <summary>
        /// Get estermated frequency in level.
        /// </summary>
        /// <param name="level"></param>
        /// <param name="pFrequencyString"></param>
        public void GetFrequency(QuickBoostLevels level, out string pFrequencyString)
        {
            string frequencyName = string.Empty;
            // This fallback survives only for an unmapped level. For a mapped level whose value is
            // missing, RetieveStringRegistry resets the output to the empty string.
            pFrequencyString = "0.00 GHz";

            // frequency switch Key
            switch (level)
            {
                case QuickBoostLevels.DEFAULT1:
                    frequencyName = REG_QB_LEVELDEFAULT_FREQENCY_NAME;
                    break;

                case QuickBoostLevels.ENERGYSAVE2:
                    frequencyName = REG_QB_LEVELESAVING_FREQENCY_NAME;
                    break;

                case QuickBoostLevels.QB1_MODE1:
                    frequencyName = REG_QB_LEVEL1_FREQENCY_NAME;
                    break;

                case QuickBoostLevels.QB2_MODE2:
                    frequencyName = REG_QB_LEVEL2_FREQENCY_NAME;
                    break;

                case QuickBoostLevels.QB3_MODE3:
                    frequencyName = REG_QB_LEVEL3_FREQENCY_NAME;
                    break;

                default:
                    frequencyName = string.Empty;
                    break;
            }

            // check frequencyName is empty?
            if (frequencyName.Length == 0)
            {
                return;
            }

            this.RetieveStringRegistry(REG_SUBKEY_EASYTUNE, frequencyName, out pFrequencyString);
            var mUSCulture = CultureInfo.CreateSpecificCulture("en-US");
            // Formatting a string argument with "{0}" gives back the same text, so the en-US
            // culture has no effect; "3,50 GHz" stays as it is.
            pFrequencyString = String.Format(mUSCulture, 
                "{0}",
                new object[] { pFrequencyString });
        }

        /// <summary>
        /// Get original CPU frequency
        /// </summary>
        /// <param name="pFrequencyString"></param>
        public void GetOriginalCPU(out string pFrequencyString)
        {
            string frequencyString = string.Empty;
            // Overwritten by RetieveStringRegistry, which sets the output to the empty string
            // first, so a missing OriginalCPUFreq yields "" rather than this text.
            pFrequencyString = "0.00 GHz";

            this.RetieveStringRegistry(REG_SUBKEY_EASYTUNE, REG_ORIGINAL_FREQENCY_NAME, out pFrequencyString);
            var mUSCulture = CultureInfo.CreateSpecificCulture("en-US");
            pFrequencyString = String.Format(mUSCulture, 
                "{0}",
                new object[] { pFrequencyString });
        }

        /// <summary>
        /// Get QuickBoost Current Level
        /// </summary>
        /// <param name="pCurrentLevel">QuickBoost Current Level.</param>
        public void GetCurrentLevel(out QuickBoostLevels pCurrentLevel)
        {
            int scalarVal = 0;
            pCurrentLevel = QuickBoostLevels.NONE;

            // The value read here is overwritten by the next call; its lasting effect is that a
            // missing EnableOverclockConfig value is created as 0.
            this.RetieveDwordRegistry(REG_SUBKEY_EASYTUNE, REG_QB_ENABLEOVERCLOCK_CONFIG, out scalarVal);
            this.RetieveDwordRegistry(REG_SUBKEY_EASYTUNE, REG_QB_CURRENT_LEVEL, out scalarVal);
            // A missing QBCurrentLevel is seeded as DEFAULT_FLAG (2) before this cast. The stored
            // number is cast directly, so it agrees with SetCurrentLevel's table only where the
            // enum's underlying values equal those numbers.
            pCurrentLevel = (QuickBoostLevels)scalarVal;
        }

        /// <summary>
        /// Set QuickBoost Current Level
        /// </summary>
        /// <param name="newLevel">QuickBoost Current Level.</param>
        public void SetCurrentLevel(QuickBoostLevels newLevel)
        {
            int currentLevel = 0;
            int quickBoostEnable = 0;

            // Maps each level to the stored QBCurrentLevel number and QuickBoostEnable flag: NONE
            // 0/0, ENERGYSAVE2 1/0, DEFAULT1 2/1, QB1_MODE1 3/1, QB2_MODE2 4/1, QB3_MODE3 5/1. Any
            // other value falls to default and writes 0 for both.
            switch (newLevel)
            {
                case QuickBoostLevels.NONE:
                    currentLevel = 0;
                    quickBoostEnable = 0;
                    break;

                case QuickBoostLevels.ENERGYSAVE2:
                    currentLevel = 1;
                    quickBoostEnable = 0;
                    break;

                case QuickBoostLevels.DEFAULT1:
                    currentLevel = 2;
                    quickBoostEnable = 1;
                    break;

                case QuickBoostLevels.QB1_MODE1:
                    currentLevel = 3;
                    quickBoostEnable = 1;
                    break;

                case QuickBoostLevels.QB2_MODE2:
                    currentLevel = 4;
                    quickBoostEnable = 1;
                    break;

                case QuickBoostLevels.QB3_MODE3:
                    currentLevel = 5;
                    quickBoostEnable = 1;
                    break;

                default:
                    break;
            }

            // The level is written before the enable flag; if the first write throws, the second
            // is not attempted.
            this.UpdateDwordRegistry(REG_SUBKEY_EASYTUNE, REG_QB_CURRENT_LEVEL, currentLevel);
            this.UpdateDwordRegistry(REG_SUBKEY_EASYTUNE, REG_QB_ENABLE_NAME, quickBoostEnable);
        }

        /// <summary>
        /// Writes only QuickBoostEnable and leaves QBCurrentLevel untouched. NONE writes nothing,
        /// QB1 to QB3 write 1, and DEFAULT1, ENERGYSAVE2 or any other level write 0; DEFAULT1 gets
        /// 0 here although SetCurrentLevel writes 1 for it.
        /// </summary>
        public void SetQBEnableFlag(QuickBoostLevels newLevel)
        {
            int quickBoostEnable = 0;

            if (newLevel == QuickBoostLevels.NONE)
            {
                return;
            }

            if (newLevel == QuickBoostLevels.QB1_MODE1 || newLevel == QuickBoostLevels.QB2_MODE2 || newLevel == QuickBoostLevels.QB3_MODE3)
            {
                quickBoostEnable = ENABLE_FLAG;
            }
            if (newLevel == QuickBoostLevels.DEFAULT1)
            {
                quickBoostEnable = DISABLE_FLAG;
            }

            this.UpdateDwordRegistry(REG_SUBKEY_EASYTUNE, REG_QB_ENABLE_NAME, quickBoostEnable);
        }

        /// <summary>
        /// Same lookup as the DWORD reader but for text. A missing name yields the empty string and
        /// no value is written, while CreateSubKey still creates the subkey if it is absent; a
        /// non-string value makes the cast throw.
        /// </summary>
        private void RetieveStringRegistry(string subKey, string keyName, out string pValueText)
        {
            RegistryKey baseRegKey = null, theSubKey = null;
            string retrieveValue = string.Empty;

            pValueText = string.Empty;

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
                    return;
                }

                pValueText = (string)theSubKey.GetValue(retrieveValue);
            }
            catch (Exception ex)
            {
                Norrano.Diagnostics.DebugConsole.WriteLine(ex, EventLogEntryType.Warning);
                throw;
            }
            finally
            {
                if (theSubKey != null) theSubKey.Close();
                if (baseRegKey != null) baseRegKey.Close();
            }
        }

        /// <summary>
        /// Writes REG_SZ text, creating the subkey if needed; an empty name writes nothing.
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
                using (RegistryKey baseRegKey = Microsoft.Win32.RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
                using (RegistryKey theSubKey = baseRegKey.CreateSubKey(subKey))
                {
                    theSubKey.SetValue(keyName, valueText, RegistryValueKind.String);
                }
            }
            catch (Exception ex)
            {
                Norrano.Diagnostics.DebugConsole.WriteLine(ex, EventLogEntryType.Warning);
                throw;
            }
        }

        /// <summary>
        /// Scans the value names case-insensitively. If none matches, it seeds the value with a
        /// default and then reads it back, so the output is either the stored value or that
        /// default.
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
                    // These checks are case-sensitive, unlike the scan above, so a name that
                    // differs only in case from QBCurrentLevel or QuickBoostEnable gets the
                    // default 0. QBCurrentLevel seeds 2, the same number SetCurrentLevel uses for
                    // DEFAULT1, and QuickBoostEnable seeds 1.
                    if (string.Compare(keyName,REG_QB_CURRENT_LEVEL) == 0)
                    {
                        theSubKey.SetValue(keyName, DEFAULT_FLAG, RegistryValueKind.DWord);
                    }
                    else if (string.Compare(keyName, REG_QB_ENABLE_NAME) == 0)
                    {
                        theSubKey.SetValue(keyName, ENABLE_FLAG, RegistryValueKind.DWord);
                    }
                    else
                    {
                        theSubKey.SetValue(keyName, DISABLE_FLAG, RegistryValueKind.DWord);
                    }
                }

                // A stored value of any type other than DWORD makes the int cast throw; the
                // exception is logged and rethrown.
                pDwordValue = (int)theSubKey.GetValue(retrieveValue);
            }
            catch (Exception ex)
            {
                Norrano.Diagnostics.DebugConsole.WriteLine(ex, EventLogEntryType.Warning);
                throw;
            }
            finally
            {
                // Handles are closed here on every path, including after a rethrow.
                if (theSubKey != null) theSubKey.Close();
                if (baseRegKey != null) baseRegKey.Close();
            }
        }

        /// <summary>
        /// Writes the integer as REG_DWORD, creating the subkey if needed; an empty name writes
        /// nothing.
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
            catch (Exception ex)
            {
                Norrano.Diagnostics.DebugConsole.WriteLine(ex, EventLogEntryType.Warning);
                throw;
            }
        }
        #endregion
    }
}
