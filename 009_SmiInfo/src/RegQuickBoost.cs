/*
 * Estimates the processor clock for each QuickBoost level and saves the results under the EasyTune
 * key in the 32-bit view of HKEY_LOCAL_MACHINE. For each level it saves a formatted speed string
 * and an enable flag, and it also saves the auto-tuning flag and the current level.
 * EstermateAllFrequency is the only method that queries the hardware, through a QuickBoostControl;
 * the public query and setter methods only read or change the stored values. All registry access
 * goes through four private helpers, and each one opens the base key and creates the subkey if it
 * is absent. Reading a DWORD that does not exist yet writes it as 0, so even the query methods can
 * add values to the registry.
 */
using System;
using System.Linq;
using Microsoft.Win32;

using Norrano.EasyTune.Overclock;
using Norrano.EasyTune.Overclock.QuickBoost;

namespace SmiInfo
{
    /// <summary>
    /// Holds only the optional overclock manager; every setting lives in the registry, so separate
    /// instances and other processes see the same values.
    /// </summary>
    class RegQuickBoost
    {
        #region MEMBER FIELDS

        private const string REG_WQL_HIV = "HKEY_LOCAL_MACHINE";
        private const string REG_WQL_EASY_TUNE_KEY = "SOFTWARE\\\\NORRANO\\\\EasyTune";

        /// <summary>
        /// Subkey that holds every value below; it is always opened in the 32-bit registry view, so
        /// on 64-bit Windows it resolves under WOW6432Node.
        /// </summary>
        private const string REG_SUBKEY_EASYTUNE = @"SOFTWARE\NORRANO\EasyTune";
        private const string REG_ORIGINAL_FREQENCY_NAME = "OriginalCPUFreq";

        /// <summary>
        /// Holds the integer value of a QUICK_BOOST_LEVEL; GetCurrentLevel casts it back without
        /// checking the range.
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

        /// <summary>
        /// Master flag, set to 1 when level 1, 2 or 3 is chosen and to 0 for the default level, by
        /// SetCurrentLevel and SetQBEnableFlag.
        /// </summary>
        private const string REG_QB_ENABLE_NAME = "QuickBoostEnable";

        /// <summary>
        /// Only read here: when this DWORD is 1, GetCurrentLevel reports QUICK_BOOST_LEVEL_DISABLE
        /// instead of the stored level.
        /// </summary>
        private const string REG_QB_ENABLEOVERCLOCK_CONFIG = "EnableOverclockConfig";

        /// <summary>
        /// Readers treat only a stored value of exactly 1 as enabled; 0, 2 or any other number
        /// counts as disabled.
        /// </summary>
        private const int DISABLE_FLAG = 0;
        private const int ENABLE_FLAG = 1;
        /// <summary>
        /// Seed for a missing QBCurrentLevel; it equals DISABLE_FLAG, so every missing DWORD is
        /// created as 0.
        /// </summary>
        private const int DEFAULT_FLAG = 0;
        /// <summary>
        /// Optional; EstermateAllFrequency passes it to QuickBoostControl when present and checks
        /// its IsAutoQuickBoost before storing the current level.
        /// </summary>
        private OverclockControl m_overclockMgr;
        #endregion

        #region CONSTRUCTOR

        /// <summary>
        /// With no manager, EstermateAllFrequency builds its QuickBoostControl through the
        /// parameterless constructor.
        /// </summary>
        public RegQuickBoost()
        {
            m_overclockMgr = null;
        }

        public RegQuickBoost(OverclockControl overclockManager)
        {
            m_overclockMgr = overclockManager;
        }
        #endregion



        #region MEMBER FUNCTIONS

        /// <summary>
        /// Overwrites every stored speed string and enable flag with fresh values from one
        /// QuickBoostControl; the query methods return meaningful data only after this, or other
        /// code writing the same names, has run.
        /// </summary>
        public void EstermateAllFrequency()
        {
            float frequency = 0.0f;
            string frequencyString = string.Empty;
            // Starts as 0 and becomes 1 only when the control reports support; it then drives the
            // level 1 to 3 and auto-tuning flags, while the default and energy-saving flags are
            // always written as 1.
            int nSupported = DISABLE_FLAG;
            int currentLevel;

            var quickBoostCtl = (m_overclockMgr != null) ? new QuickBoostControl(m_overclockMgr) : new QuickBoostControl();

            nSupported = quickBoostCtl.IsSupport ? ENABLE_FLAG : DISABLE_FLAG;
            quickBoostCtl.GetOriginalCpuFrequency(out frequency);
            // Two decimals in the current culture, so 3.456 becomes "3.46 GHz" (or "3,46 GHz"
            // where a comma is the decimal separator); GetFrequency returns this text unchanged.
            frequencyString = string.Format("{0:0.00} GHz", frequency);
            UpdateStringRegistry(REG_SUBKEY_EASYTUNE, REG_ORIGINAL_FREQENCY_NAME, frequencyString);

            quickBoostCtl.GetCpuFrequencyEstermation(QUICK_BOOST_LEVEL.QUICK_BOOST_LEVEL_DEFAULT, out frequency);
            frequencyString = string.Format("{0:0.00} GHz", frequency);
            UpdateStringRegistry(REG_SUBKEY_EASYTUNE, REG_QB_LEVELDEFAULT_FREQENCY_NAME, frequencyString);
            UpdateDwordRegistry(REG_SUBKEY_EASYTUNE, REG_QB_LEVELDEFAULT_ENABLE_NAME, ENABLE_FLAG);

            quickBoostCtl.GetCpuFrequencyEstermation(QUICK_BOOST_LEVEL.QUICK_BOOST_LEVEL_ESAVING, out frequency);
            frequencyString = string.Format("{0:0.00} GHz", frequency);
            UpdateStringRegistry(REG_SUBKEY_EASYTUNE, REG_QB_LEVELESAVING_FREQENCY_NAME, frequencyString);
            UpdateDwordRegistry(REG_SUBKEY_EASYTUNE, REG_QB_LEVELESAVING_ENABLE_NAME, ENABLE_FLAG);

            quickBoostCtl.GetCpuFrequencyEstermation(QUICK_BOOST_LEVEL.QUICK_BOOST_LEVEL1, out frequency);
            frequencyString = string.Format("{0:0.00} GHz", frequency);
            UpdateStringRegistry(REG_SUBKEY_EASYTUNE, REG_QB_LEVEL1_FREQENCY_NAME, frequencyString);
            UpdateDwordRegistry(REG_SUBKEY_EASYTUNE, REG_QB_LEVEL1_ENABLE_NAME, nSupported);

            quickBoostCtl.GetCpuFrequencyEstermation(QUICK_BOOST_LEVEL.QUICK_BOOST_LEVEL2, out frequency);
            frequencyString = string.Format("{0:0.00} GHz", frequency);
            UpdateStringRegistry(REG_SUBKEY_EASYTUNE, REG_QB_LEVEL2_FREQENCY_NAME, frequencyString);
            UpdateDwordRegistry(REG_SUBKEY_EASYTUNE, REG_QB_LEVEL2_ENABLE_NAME, nSupported);

            quickBoostCtl.GetCpuFrequencyEstermation(QUICK_BOOST_LEVEL.QUICK_BOOST_LEVEL3, out frequency);
            frequencyString = string.Format("{0:0.00} GHz", frequency);
            UpdateStringRegistry(REG_SUBKEY_EASYTUNE, REG_QB_LEVEL3_FREQENCY_NAME, frequencyString);
            UpdateDwordRegistry(REG_SUBKEY_EASYTUNE, REG_QB_LEVEL3_ENABLE_NAME, nSupported);

            // Read before the check so the cast happens once; the value is the control's level
            // converted to its enum integer.
            currentLevel = (int)quickBoostCtl.CurrentLevel;
            // The level is stored only when the manager is not in auto QuickBoost mode, so in auto
            // mode the previously stored choice stays in place.
            if ((m_overclockMgr ?? new OverclockControl()).IsAutoQuickBoost == false)
            {
                UpdateDwordRegistry(REG_SUBKEY_EASYTUNE, REG_QB_CURRENT_LEVEL, currentLevel);
            }

            // Auto tuning is flagged from the same support result as levels 1 to 3.
            UpdateDwordRegistry(REG_SUBKEY_EASYTUNE, REG_QB_AUTOTUNING_ENABLE_NAME, nSupported);

        }

        /// <summary>
        /// Exam the level can be enable or disable.
        /// </summary>
        /// <param name="level"> It is an enum - QUICK_BOOST_LEVEL(Control.cs) expressed what's the level are you want to know it could not be enable or disable. </param>
        ///         
        /// <returns>
        ///         
        /// If the function succeeds, the return value is true,
        /// 
        /// Example:
        /// <code>
        /// RegQuickBoost regQuickBoost = new RegQuickBoost();
        /// bool nRet;
        /// 
        /// nRet = regQuickBoost.IsEnable( QUICK_BOOST_LEVEL.QUICK_BOOST_LEVEL_DEFAULT );
        /// </code>
        /// </returns>

        public bool IsEnable(QUICK_BOOST_LEVEL level)
        {
            bool bEnable = false;
            string valueName = string.Empty;
            int enableFlag = DISABLE_FLAG;

            // DISABLE has no enable flag of its own and is always reported as false without
            // reading the registry.
            if (level == QUICK_BOOST_LEVEL.QUICK_BOOST_LEVEL_DISABLE)
            {
                return bEnable;
            }

            switch (level)
            {
                case QUICK_BOOST_LEVEL.QUICK_BOOST_LEVEL_DEFAULT:
                    valueName = REG_QB_LEVELDEFAULT_ENABLE_NAME;
                    break;
                case QUICK_BOOST_LEVEL.QUICK_BOOST_LEVEL_ESAVING:
                    valueName = REG_QB_LEVELESAVING_ENABLE_NAME;
                    break;
                case QUICK_BOOST_LEVEL.QUICK_BOOST_LEVEL1:
                    valueName = REG_QB_LEVEL1_ENABLE_NAME;
                    break;
                case QUICK_BOOST_LEVEL.QUICK_BOOST_LEVEL2:
                    valueName = REG_QB_LEVEL2_ENABLE_NAME;
                    break;
                case QUICK_BOOST_LEVEL.QUICK_BOOST_LEVEL3:
                    valueName = REG_QB_LEVEL3_ENABLE_NAME;
                    break;
            }

            // A level that matches no case above leaves the name empty and yields false, again
            // without any registry access.
            if (valueName.Length == 0)
            {
                return bEnable;
            }

            // A flag that was never written is created as 0 by the helper and comes back as 0, so
            // an unestimated level reports false.
            RetieveDwordRegistry(REG_SUBKEY_EASYTUNE, valueName, out enableFlag);

            bEnable = (enableFlag == ENABLE_FLAG) ? true : false;

            return bEnable;
        }


        /// <summary>
        /// Exam the QuickBoost autotuning is enable or disable.
        /// </summary>
        /// <returns>
        /// 
        /// If the function succeeds, the return value is true,
        /// 
        /// Example:
        /// <code>
        /// RegQuickBoost regQuickBoost = new RegQuickBoost();
        /// bool nRet;
        /// 
        /// nRet = regQuickBoost.IsEnableAutoTuning();
        /// </code>
        /// </returns>
        public bool IsEnableAutoTuning()
        {
            bool bEnable = false;
            int enableFlag = DISABLE_FLAG;

            // Written by EstermateAllFrequency from the support result; a missing value is created
            // as 0 and reads as false.
            RetieveDwordRegistry(REG_SUBKEY_EASYTUNE, REG_QB_AUTOTUNING_ENABLE_NAME, out enableFlag);

            bEnable = (enableFlag == ENABLE_FLAG) ? true : false;

            return bEnable;
        }


        /// <summary>
        /// Exam the QuickBoost is enable or disable.
        /// </summary>
        /// <returns>
        /// 
        /// If the function succeeds, the return value is true,
        /// 
        /// Example:
        /// <code>
        /// RegQuickBoost regQuickBoost = new RegQuickBoost();
        /// bool nRet;
        /// 
        /// nRet = regQuickBoost.IsEnableQuickBoost();
        /// </code>
        /// </returns>
        public bool IsEnableQuickBoost()
        {
            bool bEnable = false;
            int enableFlag = DISABLE_FLAG;

            // Reads the master flag kept by SetCurrentLevel and SetQBEnableFlag, not any of the
            // per-level flags.
            RetieveDwordRegistry(REG_SUBKEY_EASYTUNE, REG_QB_ENABLE_NAME, out enableFlag);

            bEnable = (enableFlag == ENABLE_FLAG) ? true : false;

            return bEnable;
        }


        /// <summary>
        /// Get the frequency with the designated level.
        /// </summary>
        /// <param name="level"> It is an enum - QUICK_BOOST_LEVEL(Control.cs) expressed what's the level are you want to know it could not be enable or disable.</param>
        /// <param name="pFrequencyString"> Store the frequency with string style. </param>
        /// 
        /// Example:
        /// <code>
        /// RegQuickBoost regQuickBoost = new RegQuickBoost();
        /// string  frequencyString = string.Empty;
        /// 
        /// regQuickBoost.GetFrequency(QUICK_BOOST_LEVEL.QUICK_BOOST_LEVEL1, out frequencyString);
        /// </code>

        public void GetFrequency(QUICK_BOOST_LEVEL level, out string pFrequencyString)
        {
            string valueName = string.Empty;

            // Left in place for DISABLE or any level with no mapped value name.
            pFrequencyString = "0.00 GHz";

            switch (level)
            {
                case QUICK_BOOST_LEVEL.QUICK_BOOST_LEVEL_DEFAULT:
                    valueName = REG_QB_LEVELDEFAULT_FREQENCY_NAME;
                    break;
                case QUICK_BOOST_LEVEL.QUICK_BOOST_LEVEL_ESAVING:
                    valueName = REG_QB_LEVELESAVING_FREQENCY_NAME;
                    break;
                case QUICK_BOOST_LEVEL.QUICK_BOOST_LEVEL1:
                    valueName = REG_QB_LEVEL1_FREQENCY_NAME;
                    break;
                case QUICK_BOOST_LEVEL.QUICK_BOOST_LEVEL2:
                    valueName = REG_QB_LEVEL2_FREQENCY_NAME;
                    break;
                case QUICK_BOOST_LEVEL.QUICK_BOOST_LEVEL3:
                    valueName = REG_QB_LEVEL3_FREQENCY_NAME;
                    break;
            }

            if (valueName.Length == 0)
            {
                return;
            }

            // If the named value is absent the helper sets the output to an empty string, which
            // replaces the "0.00 GHz" default; otherwise it is the text stored by
            // EstermateAllFrequency.
            RetieveStringRegistry(REG_SUBKEY_EASYTUNE, valueName, out pFrequencyString);

        }

        /// <summary>
        /// Reports DISABLE when overclock configuration is on, otherwise the stored level.
        /// </summary>
        public void GetCurrentLevel(out QUICK_BOOST_LEVEL pCurrentLevel)
        {
            int intValue = DISABLE_FLAG;
            pCurrentLevel = QUICK_BOOST_LEVEL.QUICK_BOOST_LEVEL_DISABLE;

            // This read also creates EnableOverclockConfig as 0 if it is missing, so on a fresh
            // key the code goes on to the stored level.
            RetieveDwordRegistry(REG_SUBKEY_EASYTUNE, REG_QB_ENABLEOVERCLOCK_CONFIG, out intValue);
            if (intValue == ENABLE_FLAG)
            {
                return;
            }

            // A missing level value is created as 0 and returned as the enum member whose value is
            // 0; any other stored integer is cast as it is.
            RetieveDwordRegistry(REG_SUBKEY_EASYTUNE, REG_QB_CURRENT_LEVEL, out intValue);
            pCurrentLevel = (QUICK_BOOST_LEVEL)intValue;
        }

        /// <summary>
        /// Stores a new level and keeps QuickBoostEnable in step; a DISABLE request returns before
        /// any write.
        /// </summary>
        public void SetCurrentLevel(QUICK_BOOST_LEVEL newLevel)
        {
            int enableFlag = DISABLE_FLAG;

            if (newLevel == QUICK_BOOST_LEVEL.QUICK_BOOST_LEVEL_DISABLE)
            {
                return;
            }
            // The enum's integer value is what gets stored, and GetCurrentLevel casts it back.
            enableFlag = (int)newLevel;
            UpdateDwordRegistry(REG_SUBKEY_EASYTUNE, REG_QB_CURRENT_LEVEL, enableFlag);

            // Energy saving matches neither branch, so it changes the stored level but leaves
            // QuickBoostEnable as it was.
            if (newLevel == QUICK_BOOST_LEVEL.QUICK_BOOST_LEVEL1 || newLevel == QUICK_BOOST_LEVEL.QUICK_BOOST_LEVEL2 || newLevel == QUICK_BOOST_LEVEL.QUICK_BOOST_LEVEL3)
            {
                UpdateDwordRegistry(REG_SUBKEY_EASYTUNE, REG_QB_ENABLE_NAME, ENABLE_FLAG);
            }

            if (newLevel == QUICK_BOOST_LEVEL.QUICK_BOOST_LEVEL_DEFAULT)
            {
                UpdateDwordRegistry(REG_SUBKEY_EASYTUNE, REG_QB_ENABLE_NAME, DISABLE_FLAG);
            }
        }

        /// <summary>
        /// Writes only QuickBoostEnable, using the same level test as SetCurrentLevel but without
        /// storing the level.
        /// </summary>
        public void SetQBEnableFlag(QUICK_BOOST_LEVEL newLevel)
        {
            int enableFlag = DISABLE_FLAG;

            if (newLevel == QUICK_BOOST_LEVEL.QUICK_BOOST_LEVEL_DISABLE)
            {
                return;
            }
            if (newLevel == QUICK_BOOST_LEVEL.QUICK_BOOST_LEVEL1 || newLevel == QUICK_BOOST_LEVEL.QUICK_BOOST_LEVEL2 || newLevel == QUICK_BOOST_LEVEL.QUICK_BOOST_LEVEL3)
            {
                enableFlag = ENABLE_FLAG;
            }

            if (newLevel == QUICK_BOOST_LEVEL.QUICK_BOOST_LEVEL_DEFAULT)
            {
                enableFlag = DISABLE_FLAG;
            }

            // Energy saving, and any level not tested above, reaches this write with 0, whereas
            // SetCurrentLevel leaves the flag untouched for energy saving.
            UpdateDwordRegistry(REG_SUBKEY_EASYTUNE, REG_QB_ENABLE_NAME, enableFlag);
        }


        /// <summary>
        /// Returns an empty string for an empty name or a missing value, and the stored text
        /// otherwise.
        /// </summary>
        private void RetieveStringRegistry(string subKey, string keyName, out string pValueText)
        {
            RegistryKey reg;
            RegistryKey keyCreate;

            string valueName = string.Empty;

            pValueText = string.Empty;

            if (keyName.Length == 0)
            {
                return;
            }

            valueName = keyName;

            try
            {
                // Explicit 32-bit view, so 64-bit and 32-bit processes read the same location;
                // CreateSubKey opens or creates the key with write access, even though this helper
                // only reads.
                using (reg = RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry32))
                using (keyCreate = reg.CreateSubKey(subKey))
                {
                bool exist = false;

                // The case-insensitive scan confirms the value exists before reading, so a missing
                // name yields the empty default rather than a null result.
                string[] valuenames = keyCreate.GetValueNames();
                if (valuenames.Count() != 0)
                {
                    foreach (string value in valuenames)
                    {
                        if (string.Compare(value, valueName, true) == 0)
                        {
                            exist = true;
                            break;
                        }
                    }
                }
                if (!exist)
                {
                    return;
                }


                // The cast throws InvalidCastException if the value was stored with a non-string
                // kind such as DWORD.
                pValueText = (string)keyCreate.GetValue(valueName);
                }

            }
            catch (System.Exception)
            {
                // Registry errors such as denied access reach the caller unchanged.
                throw;
            }
        }


        /// <summary>
        /// Creates the subkey if needed and replaces any existing value of that name with a REG_SZ.
        /// </summary>
        private void UpdateStringRegistry(string subKey, string keyName, string valueText)
        {
            string valueName = string.Empty;

            if (keyName.Length == 0)
            {
                return;
            }

            try
            {
                using (RegistryKey reg = RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry32))
                using (RegistryKey keyCreate = reg.CreateSubKey(subKey))
                {
                    keyCreate.SetValue(keyName, valueText, RegistryValueKind.String);
                }
            }
            catch (System.Exception)
            {
                // Failures, for example a process without write access to HKEY_LOCAL_MACHINE,
                // propagate to the caller.
                throw;
            }
        }

        /// <summary>
        /// The output is 0 for an empty name or a missing value; otherwise it is the stored DWORD.
        /// </summary>
        private void RetieveDwordRegistry(string subKey, string keyName, out int pDwordValue)
        {
            RegistryKey reg;
            RegistryKey keyCreate;

            string valueName = string.Empty;

            pDwordValue = 0;

            if (keyName.Length == 0)
            {
                return;
            }

            valueName = keyName;

            try
            {
                using (reg = RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry32))
                using (keyCreate = reg.CreateSubKey(subKey))
                {
                bool exist = false;

                string[] valuenames = keyCreate.GetValueNames();
                if (valuenames.Count() != 0)
                {
                    foreach (string value in valuenames)
                    {
                        if (string.Compare(value, valueName, true) == 0)
                        {
                            exist = true;
                            break;
                        }
                    }
                }

                // A missing value is written at once, so later reads find it; both branches write
                // 0 because DEFAULT_FLAG equals DISABLE_FLAG, and the caller still receives 0.
                if (!exist)
                {
                    if (string.Compare(keyName, REG_QB_CURRENT_LEVEL) == 0)
                    {
                        keyCreate.SetValue(keyName, DEFAULT_FLAG, RegistryValueKind.DWord);
                    }
                    else
                    {
                        keyCreate.SetValue(keyName, DISABLE_FLAG, RegistryValueKind.DWord);
                    }
                    return;
                }

                // Unboxing throws InvalidCastException if the value was stored as a string, a
                // QWORD or any kind other than DWORD.
                pDwordValue = (int)keyCreate.GetValue(valueName);
                }

            }
            catch (System.Exception)
            {
                // As with the other helpers, failures propagate to the caller.
                throw;
            }
        }

        /// <summary>
        /// Callers in this class pass only 0, 1 or a QUICK_BOOST_LEVEL integer; the value is
        /// written as a REG_DWORD, creating the subkey if needed.
        /// </summary>
        private void UpdateDwordRegistry(string subKey, string keyName, int dwordValue)
        {
            string valueName = string.Empty;

            if (keyName.Length == 0)
            {
                return;
            }

            try
            {
                using (RegistryKey reg = RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry32))
                using (RegistryKey keyCreate = reg.CreateSubKey(subKey))
                {
                    keyCreate.SetValue(keyName, dwordValue, RegistryValueKind.DWord);
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        #endregion
    }
}
