/*
 * Drives the IT8728F hardware monitor through the IT87XX base class, using the same port pair and
 * probe as the IT8620 driver. Only after the probe passes does the constructor set three fan
 * controls, count tachometers in two ways, and build register maps. Those maps have three PWM and
 * three SmartGuardian entries but five tachometer register pairs. Public overrides mostly forward
 * to base helpers. Voltage reading is overridden to scale each raw byte by VoltageGain, and fans 4
 * and 5 take their temperature input from register 0x0B.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Norrano.EnvironemntControl.Sensor
{
    internal class IT8728 : IT87XX
    {
        public IT8728(Chip chip, ushort baseAddress, ushort gpioAddress, byte version)
        {
            // Only Chip.IT8728F is accepted; any other value throws NotSupportedException.
            if (chip != Chip.IT8728F)
            {
                throw new NotSupportedException();
            }

            this.BaseAddress = baseAddress;
            this.chip = chip;
            this.Version = version;

            // The address and data ports are base plus 5 and base plus 6, and both are set before
            // the probe reads below.
            this.AddressRegister = (ushort)(baseAddress + 0x05);
            this.DataRegister = (ushort)(baseAddress + 0x06);
            this.GpioAddress = gpioAddress;

            //Check the chip's configuration
            bool bResult = false;
            // The probe must see 0x90 in register 0x58, and bit 4 of register 0x00 set, with both
            // reads succeeding. Any failure returns before the counts and lists are set.
            byte data = this.ReadByte(0x58, out bResult);
            if (!bResult || data != 0x90)
            {
                return;
            }
            data = this.ReadByte(0x00, out bResult);
            if ((data & 0x10) == 0)
            {
                return;
            }
            if (!bResult)
            {
                return;
            }

            VoltageGain = 0.012f;
            Has16bitFanCounter = true;
            GpioCount = 0;

            FanControlRegisterCount = 3;
            // ActualFanControlRegisterCount counts only the enabled tachometers among 1 to 3,
            // giving 0 to 3. FanTachometerCount comes from the base helper, so the two values can
            // differ.
            ActualFanControlRegisterCount = RetrieveFanTachometerAmountWithoutFollowSelection();
            FanTachometerCount = RetrieveFanTachometerAmount();
            TemperatureCount = 3;
            VoltageCount = 7;
            MaxPwmValue = 255;

            // Builds the register lists last, so they exist only after a successful probe.
            InitiObjects();
        }

        /// <summary>
        /// Set fan's speed
        /// </summary>
        /// <param name="fanControlIndex">fan index</param>
        /// <param name="newValue">new value</param>
        public override void SetControl(int fanControlIndex, int newValue)
        {
            byte newRegisterValue = 0x00;
            int ctrlValue = 0;
            // Only three PWM registers are listed, so indices 0 to 2 pass and any other index
            // throws.
            if (fanControlIndex < 0 || fanControlIndex >= m_pwmControlRegisters.Count)
            {
                throw new ArgumentOutOfRangeException();
            }


            // 7 Bit Duty Cycle Fan Control
            // Input Value : 0 ~ 255 ( 0 means speed is 0, 255 means speed is 100 )
            // Refer to ITE DataSheet Table 47: 
            // 7-Bit Duty Cycle (%) Register Bits[7:1] cooresponding to 50%~100% Duty Cycle (%)
            ctrlValue = newValue >> 1;
            // Halving maps 0–255 onto the 7-bit field; 255 becomes 127 and 100 becomes 50. A
            // negative input or one of 512 or more makes Convert.ToByte throw OverflowException.
            newRegisterValue = Convert.ToByte(ctrlValue);
            WriteByte(Convert.ToByte(m_pwmControlRegisters[fanControlIndex]), newRegisterValue);
        }

        /// <summary>
        /// Update all sensor data
        /// </summary>
        public override void Update()
        {
            // The order is voltages, temperatures, fan speeds, then control values. Voltages use
            // the override below, and the other three use base helpers.
            UpdateVoltageDatas();
            UpdateTemperatureDatas();
            UpdateFanSpeedDatas();
            UpdateControlDatas();
        }

        public override void SetStartPWM(int fanControlIndex, byte pwmValue)
        {
            // The catch rethrows with a bare throw, keeping the stack trace, so each forwarding
            // override here behaves as a direct call to its base helper.
            try
            {
                UpdateStartPWM(fanControlIndex, pwmValue);
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void GetFanSmartGuardianConfig(int fanControlIndex, ref SmartGuardianFanConfig fanConfig)
        {
            try
            {
                // Only three SmartGuardian register blocks exist on this chip, so valid control
                // indices here are 0 to 2.
                RetrieveFanSmartGuardianConfig(fanControlIndex, ref fanConfig);
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void SetFanSmartGuardianConfig(int fanControlIndex, ref SmartGuardianFanConfig fanConfig)
        {
            try
            {
                UpdateFanSmartGuardianConfig(fanControlIndex, ref fanConfig);
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void GetFanCtrlOutputSelection(int fanControlIndex, out IT87XX_MODE_SELECTION modeSelection)
        {
            try
            {
                RetrieveFanCtrlOutputSelection(fanControlIndex, out modeSelection);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Indices below 3, negative ones included, read tachometers 1 to 3. Any other index reads
        /// tachometers 4 and 5, and indices outside 0 to 4 end with false.
        /// </summary>
        public override void GetFanTachometerEnableStatus(int fanControlIndex, out bool pbEnable)
        {
            bool tac1Enable = false;
            bool tac2Enable = false;
            bool tac3Enable = false;
            bool tac4Enable = false;
            bool tac5Enable = false;
            try
            {
                pbEnable = false;
                if (fanControlIndex < 3)
                {
                    RetrieveFanTachometerEnableStatus(out tac1Enable, out tac2Enable, out tac3Enable);
                }
                else
                {
                    // Get fan tachometer 4, fan tachometer 5 enable status
                    GetFanTachometer4And5EnableStatus(out tac4Enable, out tac5Enable);
                }

                switch (fanControlIndex)
                {
                    case 0:
                        pbEnable = tac1Enable;
                        break;

                    case 1:
                        pbEnable = tac2Enable;
                        break;

                    case 2:
                        pbEnable = tac3Enable;
                        break;

                    case 3:
                        pbEnable = tac4Enable;
                        break;

                    case 4:
                        pbEnable = tac5Enable;
                        break;

                    default:
                        pbEnable = false;
                        break;

                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void GetFanTachometerEnableStatus(out bool fanTac1Enable, out bool fanTac2Enable, out bool fanTac3Enable)
        {
            try
            {
                RetrieveFanTachometerEnableStatus(out fanTac1Enable, out fanTac2Enable, out fanTac3Enable);
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void EnableFanTachometer(bool fanTac1Enable, bool fanTac2Enable, bool fanTac3Enable)
        {
            try
            {
                UpdateFanTachometerEnableStatus(fanTac1Enable, fanTac2Enable, fanTac3Enable);
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void GetFanTachometer4And5EnableStatus(out bool fanTac4Enable, out bool fanTac5Enable)
        {
            try
            {
                RetrieveFanTachometer4And5EnableStatus(out fanTac4Enable, out fanTac5Enable);
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void EnableFanTachometer4And5(bool fanTac4Enable, bool fanTac5Enable)
        {
            try
            {
                UpdateFanTachometer4And5EnableStatus(fanTac4Enable, fanTac5Enable);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Get each fan's temperature input selection
        /// </summary>
        /// <param name="fanControlIndex">fan index</param>
        /// <param name="pTemperatureInputSelection">_pTemperatureInputSelection</param>
        public override void GetTemperatureInputSelection(int fanControlIndex, ref FanTemperatureInput pTemperatureInputSelection)
        {
            bool bResult = false;
            byte regData = 0;
            int tempSel = 0;

            pTemperatureInputSelection = FanTemperatureInput.Unknown;
            // Indices of 5 or more, matching the five tachometer LSB registers, return Unknown.
            if (fanControlIndex >= this.m_fanTachometerReadingLsbRegisters.Count)
            {
                return;
            }

            // Indices 0 to 2 use the base helper, while indices 3 and 4 fall through to the
            // register 0x0B path.
            if (fanControlIndex < this.FanControlRegisterCount)
            {
                RetrieveTemperatureInputSelection(fanControlIndex, ref pTemperatureInputSelection);
            }
            else
            {
                // Preset to SYSTEM, so a failed read of register 0x0B still returns SYSTEM.
                pTemperatureInputSelection = FanTemperatureInput.SYSTEM;
                regData = this.ReadByte(0x0B, out bResult);
                if (!bResult)
                {
                    return;
                }
                // Index 3 uses bits 1:0 and index 4 uses bits 3:2; for example, a reading of 0x06
                // gives 2 and 1.
                if (fanControlIndex == 3)
                {
                    tempSel = regData & 0x03;
                }
                else if (fanControlIndex == 4)
                {
                    tempSel = (regData & (0x03 << 2)) >> 2;
                }
                // The extracted 0–3 value is passed to the base helper as a fan control index.
                this.RetrieveTemperatureInputSelection(tempSel, ref pTemperatureInputSelection);
            }
        }

        protected override void UpdateVoltageDatas()
        {
            bool bResult = false;
            float floatVoltage = 0.0f;
            float registerValue = 0.0f;
            // Clearing first keeps exactly one entry per voltage register after each call.
            if (m_voltages.Count > 0)
            {
                m_voltages.Clear();
            }
            // VoltageGain = 0.012f
            for (int i = 0; i < m_voltageReadingRegisters.Count; i++)
            {
                // The raw byte widens to float, so any value from 0 to 255 can be scaled.
                registerValue = ReadByte(Convert.ToByte(m_voltageReadingRegisters[i]), out bResult);
                if (!bResult)
                {
                    // A failed read still adds 0.0, which keeps entry i aligned with voltage
                    // register i.
                    floatVoltage = 0.0f;
                    m_voltages.Add(floatVoltage);
                }
                else
                {
                    // A raw reading of 200 gives 200 × 0.012 = 2.4.
                    floatVoltage = VoltageGain*
                                   registerValue;
                    m_voltages.Add(floatVoltage);
                }
            }
        }

        private void InitiObjects()
        {
            if (this.m_fanSpeeds == null)
            {
                this.m_fanSpeeds = new List<float>();
            }
            else if (this.m_fanSpeeds.Count > 0)
            {
                this.m_fanSpeeds.Clear();
            }

            if (this.m_voltages == null)
            {
                this.m_voltages = new List<float>();
            }
            else if (this.m_voltages.Count > 0)
            {
                this.m_voltages.Clear();
            }

            if (this.m_temperatures == null)
            {
                this.m_temperatures = new List<float>();
            }
            else if (this.m_temperatures.Count > 0)
            {
                this.m_temperatures.Clear();
            }

            if (this.m_controlValues == null)
            {
                this.m_controlValues = new List<float>();
            }
            else if (this.m_controlValues.Count > 0)
            {
                this.m_controlValues.Clear();
            }

            if (this.m_fanTachometerReadingLsbRegisters == null)
            {
                this.m_fanTachometerReadingLsbRegisters = new List<int>();
            }
            else if (this.m_fanTachometerReadingLsbRegisters.Count > 0)
            {
                this.m_fanTachometerReadingLsbRegisters.Clear();
            }
            // Five tachometer register pairs are listed even though only three fan controls exist,
            // so tachometers 4 and 5 can still be read.
            this.m_fanTachometerReadingLsbRegisters.Add(0x0D);
            this.m_fanTachometerReadingLsbRegisters.Add(0x0E);
            this.m_fanTachometerReadingLsbRegisters.Add(0x0F);
            this.m_fanTachometerReadingLsbRegisters.Add(0x80);
            this.m_fanTachometerReadingLsbRegisters.Add(0x82);

            if (this.m_fanTachometerReadingMsbRegisters == null)
            {
                this.m_fanTachometerReadingMsbRegisters = new List<int>();
            }
            else if (this.m_fanTachometerReadingMsbRegisters.Count > 0)
            {
                this.m_fanTachometerReadingMsbRegisters.Clear();
            }
            this.m_fanTachometerReadingMsbRegisters.Add(0x18);
            this.m_fanTachometerReadingMsbRegisters.Add(0x19);
            this.m_fanTachometerReadingMsbRegisters.Add(0x1A);
            this.m_fanTachometerReadingMsbRegisters.Add(0x81);
            this.m_fanTachometerReadingMsbRegisters.Add(0x83);

            if (this.m_pwmControlRegisters == null)
            {
                this.m_pwmControlRegisters = new List<int>();
            }
            else if (this.m_pwmControlRegisters.Count > 0)
            {
                this.m_pwmControlRegisters.Clear();
            }
            // Only three PWM registers exist here, unlike the six on the IT8620.
            this.m_pwmControlRegisters.Add(0x15);
            this.m_pwmControlRegisters.Add(0x16);
            this.m_pwmControlRegisters.Add(0x17);

            if (this.m_voltageReadingRegisters == null)
            {
                this.m_voltageReadingRegisters = new List<int>();
            }
            else if (this.m_voltageReadingRegisters.Count > 0)
            {
                this.m_voltageReadingRegisters.Clear();
            }
            this.m_voltageReadingRegisters.Add(0x20);
            this.m_voltageReadingRegisters.Add(0x21);
            this.m_voltageReadingRegisters.Add(0x22);
            this.m_voltageReadingRegisters.Add(0x23);
            this.m_voltageReadingRegisters.Add(0x24);
            this.m_voltageReadingRegisters.Add(0x25);
            this.m_voltageReadingRegisters.Add(0x26);

            if (this.m_temperatureReadingRegisters == null)
            {
                this.m_temperatureReadingRegisters = new List<int>();
            }
            else if (this.m_temperatureReadingRegisters.Count > 0)
            {
                this.m_temperatureReadingRegisters.Clear();
            }
            this.m_temperatureReadingRegisters.Add(0x29);
            this.m_temperatureReadingRegisters.Add(0x2A);
            this.m_temperatureReadingRegisters.Add(0x2B);

            if (this.m_smartGuardianAutomaticModeRegisters == null)
            {
                this.m_smartGuardianAutomaticModeRegisters = new List<SmartGuardianAutomaticModeRegister>();
            }
            else if (this.m_smartGuardianAutomaticModeRegisters.Count > 0)
            {
                this.m_smartGuardianAutomaticModeRegisters.Clear();
            }
            // Three SmartGuardian blocks at 0x60, 0x68 and 0x70, each spanning seven consecutive
            // registers.
            this.m_smartGuardianAutomaticModeRegisters.Add(new SmartGuardianAutomaticModeRegister { TemperatureLimitValueOfOff = 0x60, TemperatureLimitValueOfFanStart = 0x61, TemperatureLimitValueOfFullSpeed = 0x62, StartPwm = 0x63, Control = 0x64, DeltaTemperature = 0x65, TargetZone = 0x66 });
            this.m_smartGuardianAutomaticModeRegisters.Add(new SmartGuardianAutomaticModeRegister { TemperatureLimitValueOfOff = 0x68, TemperatureLimitValueOfFanStart = 0x69, TemperatureLimitValueOfFullSpeed = 0x6A, StartPwm = 0x6B, Control = 0x6C, DeltaTemperature = 0x6D, TargetZone = 0x6E });
            this.m_smartGuardianAutomaticModeRegisters.Add(new SmartGuardianAutomaticModeRegister { TemperatureLimitValueOfOff = 0x70, TemperatureLimitValueOfFanStart = 0x71, TemperatureLimitValueOfFullSpeed = 0x72, StartPwm = 0x73, Control = 0x74, DeltaTemperature = 0x75, TargetZone = 0x76 });
        }

        /// <summary>
        /// Counts enabled tachometers among 1 to 3 from a single status read; for example, with 1
        /// and 3 enabled the result is 2. Exceptions from the read are rethrown unchanged.
        /// </summary>
        private int RetrieveFanTachometerAmountWithoutFollowSelection()
        {
            int fanTachometerAmount = 0;
            bool tac1Enable = false;
            bool tac2Enable = false;
            bool tac3Enable = false;
            try
            {
                RetrieveFanTachometerEnableStatus(out tac1Enable, out tac2Enable, out tac3Enable);
                if (tac1Enable)
                {
                    fanTachometerAmount++;
                }
                if (tac2Enable)
                {
                    fanTachometerAmount++;
                }
                if (tac3Enable)
                {
                    fanTachometerAmount++;
                }
            }
            catch (Exception)
            {
                throw;
            }

            return fanTachometerAmount;
        }
    }
}
