using System;
using Microsoft.Win32;
using Norrano.EasyTune.Overclock;
using Norrano.NativeAPI;
using Norrano.WinRegistry;

namespace Norrano.StressTest.SettingRecords
{
    /// <summary>
    /// The record of an automatic CPU tuning run, kept in the registry so that it outlives a reboot:
    /// the run flag, the ratio under test, and the voltage-reset flag. The run sets both flags; a
    /// run that reaches its end clears the voltage-reset flag (Completed). A record whose
    /// voltage-reset flag is still set at start tells that the system went down during the run.
    /// </summary>
    public class ProcessorSettingRecord
    {
        #region Constants

        private const string REG_SUBKEY_EASYTUNE = @"SOFTWARE\NORRANO\EasyTune";
        private const string REG_RUN_FLAG = "AutoTuneRunFlag";
        private const string REG_RATIO = "AutoTuneRatio";
        private const string REG_VOLTAGE_RESET_FLAG = "AutoTuneVoltageResetFlag";

        #endregion

        #region Variables

        private RegistryKeyHandle m_registryMgr = new RegistryKeyHandle();

        #endregion

        #region Properties

        public int CoreCount
        {
            get
            {
                int coreCount = 0;

                Int32.TryParse(OverclockControl.ReadProcessorValue(YCC_UNITED_FLAG_DEFINE.GB_GET_YCC_CPUID_CORES), out coreCount);
                return coreCount;
            }
        }

        #endregion

        #region Public Methods

        public bool IsEnableRunFlag()
        {
            return ReadValue(REG_RUN_FLAG) == 1;
        }

        public void EnableRunFlag(bool bEnable)
        {
            WriteValue(REG_RUN_FLAG, bEnable ? 1u : 0u);
            WriteValue(REG_VOLTAGE_RESET_FLAG, bEnable ? 1u : 0u);
        }

        public bool IsEnableVoltageResetFlag()
        {
            return ReadValue(REG_VOLTAGE_RESET_FLAG) == 1;
        }

        public void ReadRatio(out uint pRatio)
        {
            pRatio = ReadValue(REG_RATIO);
        }

        public void WriteRatio(uint ratio)
        {
            WriteValue(REG_RATIO, ratio);
        }

        public void Completed()
        {
            WriteValue(REG_VOLTAGE_RESET_FLAG, 0);
        }

        public void Reset()
        {
            WriteValue(REG_RUN_FLAG, 0);
            WriteValue(REG_RATIO, 0);
            WriteValue(REG_VOLTAGE_RESET_FLAG, 0);
        }

        #endregion

        #region Private Methods

        private uint ReadValue(string valueName)
        {
            UInt32 value = 0;

            m_registryMgr.ReadDwordValue(RegistryHive.LocalMachine, REG_SUBKEY_EASYTUNE, valueName, ref value);
            return value;
        }

        private void WriteValue(string valueName, uint value)
        {
            m_registryMgr.WriteDwordValue(RegistryHive.LocalMachine, REG_SUBKEY_EASYTUNE, valueName, value);
        }

        #endregion
    }
}
