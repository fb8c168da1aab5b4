/*
 * Keeps three DWORD counts (fans, temperature inputs and voltage inputs) under
 * HKEY_LOCAL_MACHINE\SOFTWARE\NORRANO\<product>\SIO, and the only public constructor always uses
 * ThermalConsole as the product folder. Construction creates the subkey when it is missing and
 * writes 0 into each value only where that value does not exist yet. Every Write and Read method
 * goes through the shared RegistryKeyHandle. Each one does nothing unless DataExist is true and
 * the handle exists, and a skipped read returns 0.
 */
using System;
using System.Security.Permissions;

using Microsoft.Win32;
using Microsoft.Win32.SafeHandles;

using Norrano.WinRegistry;


namespace Norrano.EnvironemntControl.CoolingDevice.Fan
{
    internal class FanRelatedWinRegistry
    {
        /// <summary>
        /// These constants, the product folder and SIO together form the subkey path that
        /// InitObjects builds.
        /// </summary>
        const string REG_SUBKEY_ROOT_COMPANY = @"SOFTWARE\NORRANO";
        const string REG_SUBKEY_DEFAULT_ROOT_FOLDER = "ThermalConsole";
        const string REG_SUBKEY_FOLDER = "SIO";


        /// <summary>
        /// Becomes true only at the end of InitObjects, after the key and all three values are
        /// known to exist.
        /// </summary>
        public bool DataExist { get; protected set; }
        public string ProductName { get; protected set; }
        public Microsoft.Win32.RegistryHive HiveMemberName { get; protected set; }
        public string Subkey { get; protected set; }

        const string REG_FAN_COUNT_NAME = "FanCount";
        const string REG_TEMPERATURE_INPUT_COUNT_NAME = "TemperatureInputCount";
        const string REG_VOLTAGE_INPUT_COUNT_NAME = "VoltageInputCount";

        /// <summary>
        /// Created once in InitObjects and used by every read and write.
        /// </summary>
        private RegistryKeyHandle m_regKeyMgr;


        public FanRelatedWinRegistry()
        {
            InitObjects(FanRelatedWinRegistry.REG_SUBKEY_DEFAULT_ROOT_FOLDER);
        }


        /// <summary>
        /// Convert.ToUInt32 throws OverflowException for a negative count, so callers must pass
        /// zero or more.
        /// </summary>
        public void WriteTemperatureInputCount(int temperatureInputCount)
        {
            if (!this.DataExist)
            {
                return;
            }

            if (m_regKeyMgr == null)
            {
                return;
            }

            m_regKeyMgr.WriteDwordValue(this.HiveMemberName, this.Subkey, FanRelatedWinRegistry.REG_TEMPERATURE_INPUT_COUNT_NAME, Convert.ToUInt32(temperatureInputCount));
        }

        /// <summary>
        /// The output is zeroed before the guards, so a skipped read reports 0 rather than the
        /// caller's earlier value. Convert.ToInt32 throws OverflowException if the stored DWORD is
        /// larger than Int32.MaxValue.
        /// </summary>
        public void ReadTemperatureInputCount(ref int pTemperatureInputCount)
        {
            UInt32 _dwData = 0;

            pTemperatureInputCount = 0;
            if (!this.DataExist)
            {
                return;
            }

            if (m_regKeyMgr == null)
            {
                return;
            }

            m_regKeyMgr.ReadDwordValue(this.HiveMemberName, this.Subkey, FanRelatedWinRegistry.REG_TEMPERATURE_INPUT_COUNT_NAME, ref _dwData);

            pTemperatureInputCount = Convert.ToInt32(_dwData);
        }

        /// <summary>
        /// Same guards and conversion rule as WriteTemperatureInputCount, applied to the FanCount
        /// value.
        /// </summary>
        public void WriteFanCount(int fanCount)
        {
            if (!this.DataExist)
            {
                return;
            }

            if (m_regKeyMgr == null)
            {
                return;
            }

            m_regKeyMgr.WriteDwordValue(this.HiveMemberName, this.Subkey, FanRelatedWinRegistry.REG_FAN_COUNT_NAME, Convert.ToUInt32(fanCount));
        }

        /// <summary>
        /// Same zeroing, guards and overflow rule as ReadTemperatureInputCount, applied to
        /// FanCount.
        /// </summary>
        public void ReadFanCount(ref int pFanCount)
        {
            UInt32 _dwData = 0;

            pFanCount = 0;
            if (!this.DataExist)
            {
                return;
            }

            if (m_regKeyMgr == null)
            {
                return;
            }

            m_regKeyMgr.ReadDwordValue(this.HiveMemberName, this.Subkey, FanRelatedWinRegistry.REG_FAN_COUNT_NAME, ref _dwData);

            pFanCount = Convert.ToInt32(_dwData);
        }

        /// <summary>
        /// Same guards and conversion rule as WriteTemperatureInputCount, applied to
        /// VoltageInputCount.
        /// </summary>
        public void WriteVoltageInputCount(int voltageInputCount)
        {
            if (!this.DataExist)
            {
                return;
            }

            if (m_regKeyMgr == null)
            {
                return;
            }

            m_regKeyMgr.WriteDwordValue(this.HiveMemberName, this.Subkey, FanRelatedWinRegistry.REG_VOLTAGE_INPUT_COUNT_NAME, Convert.ToUInt32(voltageInputCount));
        }

        /// <summary>
        /// Same zeroing, guards and overflow rule as ReadTemperatureInputCount, applied to
        /// VoltageInputCount.
        /// </summary>
        public void ReadVoltageInputCount(ref int pVoltageInputCount)
        {
            UInt32 _dwData = 0;

            pVoltageInputCount = 0;
            if (!this.DataExist)
            {
                return;
            }

            if (m_regKeyMgr == null)
            {
                return;
            }

            m_regKeyMgr.ReadDwordValue(this.HiveMemberName, this.Subkey, FanRelatedWinRegistry.REG_VOLTAGE_INPUT_COUNT_NAME, ref _dwData);

            pVoltageInputCount = Convert.ToInt32(_dwData);
        }

        /// <summary>
        /// Any exception from RegistryKeyHandle propagates out of the constructor while DataExist
        /// is still false, so no instance is returned. Example: productName ThermalConsole gives
        /// the subkey SOFTWARE\NORRANO\ThermalConsole\SIO.
        /// </summary>
        private void InitObjects(string productName)
        {
            try
            {
                this.DataExist = false;
                this.ProductName = productName;
                this.HiveMemberName = Microsoft.Win32.RegistryHive.LocalMachine;
                this.Subkey = String.Format( "{0}\\{1}\\{2}", FanRelatedWinRegistry.REG_SUBKEY_ROOT_COMPANY, productName, FanRelatedWinRegistry.REG_SUBKEY_FOLDER );

                // An existing handle is reused if InitObjects runs again.
                if (m_regKeyMgr == null)
                {
                    m_regKeyMgr = new RegistryKeyHandle();
                }

                if (!m_regKeyMgr.IsSubkeyExist(this.HiveMemberName, this.Subkey))
                {
                    m_regKeyMgr.CreateSubKey(this.HiveMemberName, this.Subkey);
                }

                // A value is seeded with 0 only when it is absent, so counts stored by an earlier
                // run are kept.
                if (!m_regKeyMgr.IsValueNameExist(this.HiveMemberName, this.Subkey, FanRelatedWinRegistry.REG_TEMPERATURE_INPUT_COUNT_NAME))
                {
                    m_regKeyMgr.WriteDwordValue(this.HiveMemberName, this.Subkey, FanRelatedWinRegistry.REG_TEMPERATURE_INPUT_COUNT_NAME, 0);
                }

                if (!m_regKeyMgr.IsValueNameExist(this.HiveMemberName, this.Subkey, FanRelatedWinRegistry.REG_FAN_COUNT_NAME))
                {
                    m_regKeyMgr.WriteDwordValue(this.HiveMemberName, this.Subkey, FanRelatedWinRegistry.REG_FAN_COUNT_NAME, 0);
                }

                if (!m_regKeyMgr.IsValueNameExist(this.HiveMemberName, this.Subkey, FanRelatedWinRegistry.REG_VOLTAGE_INPUT_COUNT_NAME))
                {
                    m_regKeyMgr.WriteDwordValue(this.HiveMemberName, this.Subkey, FanRelatedWinRegistry.REG_VOLTAGE_INPUT_COUNT_NAME, 0);
                }

                this.DataExist = true;
            }
            catch
            {
                throw;
            }
        }
    }
}
