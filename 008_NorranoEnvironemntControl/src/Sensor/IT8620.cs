/*
 * Drives the IT8620E hardware monitor through the IT87XX base class, using a register address and
 * data port pair derived from the base address. The constructor rejects any other chip and probes
 * two configuration registers. Only when both probes pass does it set the sensor counts and fill
 * the register maps through InitiObjects. Update, SetControl and the SmartGuardian methods later
 * index into those maps, so they depend on the constructor having taken that path. Most public
 * overrides forward to protected base helpers. Fan controls 4 and 5 have their own switch between
 * automatic and manual operation, which changes control bits and then writes a SmartGuardian
 * configuration.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Norrano.EnvironemntControl.Sensor
{
    /// <summary>
    /// IT8620 class
    /// </summary>
    internal class IT8620 : IT87XX
    {
        /// <summary>
        /// the control register about thermal protection function
        /// </summary>
        protected const byte PROCHOT_CONTROL_REGISTER = 0x67;

        /// <summary>
        /// Initializes a new instance of the IT8620 class
        /// </summary>
        /// <param name="chip">chip type</param>
        /// <param name="baseAddress">base address</param>
        /// <param name="gpioAddress">base address of gpio</param>
        /// <param name="version">version</param>
        public IT8620(Chip chip, ushort baseAddress, ushort gpioAddress, byte version)
        {
            // Only Chip.IT8620E is accepted; any other value throws NotSupportedException before
            // any port is read or written.
            if (chip != Chip.IT8620E)
            {
                throw new NotSupportedException();
            }

            BaseAddress = baseAddress;
            this.chip = chip;
            Version = version;

            // The address and data ports sit at offsets 5 and 6 from the base, so a base of 0x0A30
            // gives ports 0x0A35 and 0x0A36. Both are set before the first ReadByte below.
            AddressRegister = (ushort)(baseAddress + 0x05);
            DataRegister = (ushort)(baseAddress + 0x06);
            GpioAddress = gpioAddress;

            // Check the chip's configuration
            bool bResult = false;
            // Register 0x58 must read successfully and hold 0x90. Otherwise the constructor
            // returns early, leaving the counts unset and the register lists unbuilt because
            // InitiObjects never runs.
            byte data = ReadByte(0x58, out bResult);
            if (!bResult || data != 0x90)
            {
                return;
            }
            // Bit 4 (mask 0x10) of register 0x00 must be set and the read must have succeeded. The
            // bit is tested before the read result, and either failure returns early in the same
            // way as the previous check.
            data = ReadByte(0x00, out bResult);
            if ((data & 0x10) == 0)
            {
                return;
            }
            if (!bResult)
            {
                return;
            }

            // Scale factor per raw voltage count; for example, 100 counts times 0.012 gives 1.2.
            VoltageGain = 0.012f;
            Has16bitFanCounter = true;
            GpioCount = 0;

            // Five control slots are declared. FanTachometerCount and
            // ActualFanControlRegisterCount both take whatever RetrieveFanTachometerAmount
            // returns, not a fixed five.
            FanControlRegisterCount = 5;
            ActualFanControlRegisterCount = RetrieveFanTachometerAmount();
            FanTachometerCount = ActualFanControlRegisterCount;
            TemperatureCount = 3;
            VoltageCount = 7;
            MaxPwmValue = 255;

            // Runs last, so the register lists are built only after a successful probe. Calling it
            // again clears and refills each list instead of appending duplicates.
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
            // The bound is the PWM register list, which holds six entries here. Indices 0 to 5
            // therefore pass even though FanControlRegisterCount is 5, and index 5 writes register
            // 0xAF.
            if ((fanControlIndex < 0) || fanControlIndex >= m_pwmControlRegisters.Count)
            {
                throw new ArgumentOutOfRangeException();
            }


            // 7 Bit Duty Cycle Fan Control
            // Input Value : 0 ~ 255 ( 0 means speed is 0, 255 means speed is 100 )
            // Refer to ITE DataSheet Table 47: 
            // 7-Bit Duty Cycle (%) Register Bits[7:1] cooresponding to 50%~100% Duty Cycle (%)
            ctrlValue = newValue >> 1;
            // Halving maps the 0–255 input onto the 7-bit field: 255 becomes 127 (0x7F) and 200
            // becomes 100 (0x64). A negative input or one of 512 or more halves to a value outside
            // 0–255, which makes Convert.ToByte throw OverflowException before anything is
            // written.
            newRegisterValue = Convert.ToByte(ctrlValue);
            WriteByte(Convert.ToByte(m_pwmControlRegisters[fanControlIndex]), newRegisterValue);
        }

        /// <summary>
        /// Update all sensor data
        /// </summary>
        public override void Update()
        {
            // Refreshes voltages, temperatures, fan speeds and control values in that order, each
            // through a base class update helper.
            UpdateVoltageDatas();
            UpdateTemperatureDatas();
            UpdateFanSpeedDatas();
            UpdateControlDatas();
        }

        /// <summary>
        /// The catch only rethrows with a bare throw, which keeps the original stack trace, so this
        /// acts as a direct call to UpdateStartPWM. The forwarding overrides below follow the same
        /// pattern.
        /// </summary>
        public override void SetStartPWM(int fanControlIndex, byte pwmValue)
        {
            try
            {
                UpdateStartPWM(fanControlIndex, pwmValue);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Fills fanConfig with the SmartGuardian settings of one fan control through the base
        /// helper. The two automatic-mode enable methods below use it to copy the settings of
        /// control 0.
        /// </summary>
        public override void GetFanSmartGuardianConfig(int fanControlIndex, ref SmartGuardianFanConfig fanConfig)
        {
            try
            {
                RetrieveFanSmartGuardianConfig(fanControlIndex, ref fanConfig);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Writes fanConfig to the given fan control through the base helper; the automatic-mode
        /// enable methods call it with indices 3 and 4.
        /// </summary>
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
        /// Indices below 3, including negative ones, read tachometers 1–3 in one call, and all
        /// others read tachometers 4 and 5. The switch then picks the matching flag, so a negative
        /// index or one above 4 still performs a read but yields false.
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

        /// <summary>
        /// Applies all three enable flags in one call, so the caller must pass the wanted state of
        /// every tachometer, not only the one being changed.
        /// </summary>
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

        /// <summary>
        /// Sets tachometers 4 and 5 together; pair this with GetFanTachometer4And5EnableStatus to
        /// change one while keeping the other.
        /// </summary>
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

            // Starts as Unknown, so every early return leaves a defined value in the ref argument.
            pTemperatureInputSelection = FanTemperatureInput.Unknown;
            // Indices at or past the five tachometer LSB registers return Unknown. Negative
            // indices are not caught here and fall through to the next test.
            if (fanControlIndex >= this.m_fanTachometerReadingLsbRegisters.Count)
            {
                return;
            }

            // Indices below FanControlRegisterCount, which is 5 on this chip, are resolved
            // entirely by the base helper.
            if (fanControlIndex < this.FanControlRegisterCount)
            {
                RetrieveTemperatureInputSelection(fanControlIndex, ref pTemperatureInputSelection);
            }
            else
            {
                // Set to SYSTEM before the read, so a failed read of register 0x0B returns SYSTEM
                // rather than Unknown.
                pTemperatureInputSelection = FanTemperatureInput.SYSTEM;
                regData = this.ReadByte(0x0B, out bResult);
                if (!bResult)
                {
                    return;
                }
                // Index 3 takes bits 1:0 and index 4 takes bits 3:2 of register 0x0B. For example,
                // a reading of 0x09 gives 1 for index 3 and 2 for index 4, and any other index
                // keeps tempSel at 0.
                if (fanControlIndex == 3)
                {
                    tempSel = regData & 0x03;
                }
                else if (fanControlIndex == 4)
                {
                    tempSel = (regData & (0x03 << 2)) >> 2;
                }
                // The two-bit field, 0 to 3, is passed as the fanControlIndex argument, so the
                // result is whatever the base helper reports for that control.
                this.RetrieveTemperatureInputSelection(tempSel, ref pTemperatureInputSelection);
            }
        }

        /// <summary>
        /// Enable Fan Control 4 to automatic operation
        /// </summary>
        /// <param name="bEnable">true-enable; false-disable</param>
        public void EnableFanControl4ToAutomaticOperation(bool bEnable)
        {
            try
            {
                // The control register bits are changed first, and only then is the SmartGuardian
                // configuration written to index 3. An exception in either step is rethrown
                // unchanged.
                SetupFanControl4ToAutomaticOperation(bEnable);

                SmartGuardianFanConfig fanConfig = new SmartGuardianFanConfig();
                if (bEnable)
                {
                    // Enabling copies the current SmartGuardian configuration of fan control 0 to
                    // fan 4 unchanged.
                    GetFanSmartGuardianConfig(0, ref fanConfig);
                }
                else
                {
                    // Disabling writes a fixed profile: all limits and settings are zero except
                    // the full-speed limit, which is 130.
                    fanConfig.TemperatureLimitValueOfFanOff = 0;
                    fanConfig.TemperatureLimitValueOfFanStart = 0;
                    fanConfig.TemperatureLimitValueOfFanFullSpeed = 130;
                    fanConfig.StartPWM = 0;
                    fanConfig.Slope = 0.0f;
                    fanConfig.DeltaTemperature = 0;
                    fanConfig.TargetZoneBoundary = 0;
                    fanConfig.FanSpeed = 0;
                }
                SetFanSmartGuardianConfig(3, ref fanConfig);//index=3 imply FAN 4 
            }
            catch (Exception)
            {
                throw;
            }
        }
      

        /// <summary>
        /// Enable Fan Control 5 to automatic operation
        /// </summary>
        /// <param name="bEnable">true-enable; false-disable</param>
        public void EnableFanControl5ToAutomaticOperation(bool bEnable)
        {
            try
            {
                // Same sequence as fan 4, but the register work goes through
                // SetupFanControl5ToAutomaticOperation, which also touches register 0x67.
                SetupFanControl5ToAutomaticOperation(bEnable);

                SmartGuardianFanConfig fanConfig = new SmartGuardianFanConfig();
                if (bEnable)
                {
                    // As with fan 4, enabling copies the configuration of fan control 0, here into
                    // index 4.
                    GetFanSmartGuardianConfig(0, ref fanConfig);
                }
                else
                {
                    fanConfig.TemperatureLimitValueOfFanOff = 0;
                    fanConfig.TemperatureLimitValueOfFanStart = 0;
                    fanConfig.TemperatureLimitValueOfFanFullSpeed = 130;
                    fanConfig.StartPWM = 0;
                    fanConfig.Slope = 0.0f;
                    fanConfig.DeltaTemperature = 0;
                    fanConfig.TargetZoneBoundary = 0;
                    fanConfig.FanSpeed = 0;
                }
                SetFanSmartGuardianConfig(4, ref fanConfig);//index=4 imply FAN 5 
            }
            catch (Exception)
            {
                throw;
            }
        }

        protected void SetupFanControl4ToAutomaticOperation(bool bEnable)
        {
            bool bResult = false;
            byte registerToRead = 0;
            byte currentValue = 0;
            // An empty PWM list makes this a no-op. Otherwise index 3 maps to register 0x7F.
            if (this.m_pwmControlRegisters.Count == 0)
            {
                return;
            }

            try
            {
                registerToRead = Convert.ToByte(this.m_pwmControlRegisters[3]);
                currentValue = ReadByte(registerToRead, out bResult);
                // A failed read returns without writing, so the register keeps its old value.
                if (!bResult)
                {
                    return;
                }
                if (bEnable)
                {
                    // SmartGuardian Operation Mode
                    // Bit 2 : Manual Mode Pulse Width Modulation
                    // 0 : Manual Mode PWMOUT 7-Bit Duty Cycle
                    // 1 : Manual Mode PWMOUT 8-Bit Duty Cycle
                    //
                    // Bit 6 : SmartGuardian Temperature Input
                    // 0 : Thermistor Tersitor Temperature Sensor
                    // 1 : Thermal Diode Temperature Sensor
                    //
                    // Bit 7 : SmartGuardian Operation Mode
                    // 0 : SmartGuardian Manual Mode
                    // 1 : SmartGuardian Automatic Mode
                    currentValue &= 0x7B; // '0111,1011'
                    // Enabling clears bits 7 and 2 and sets bit 6; for example, 0xC4 masks to 0x40
                    // and stays 0x40.
                    currentValue |= 0x40;
                    bResult = WriteByte(registerToRead, currentValue);
                }
                else
                {
                    // Disabling sets bits 7 and 2 and then clears bit 6; for example, 0x40 becomes
                    // 0xC4 and then 0x84.
                    currentValue |= 0x84; // '1000,0100'
                    currentValue &= 0xBF; // '1011,1111'
                    bResult = WriteByte(registerToRead, currentValue);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        protected void SetupFanControl5ToAutomaticOperation(bool bEnable)
        {
            bool bResult = false;
            byte crvalue = 0;
            byte registerToRead = 0;
            byte currentValue = 0;
            int slopeValue = 0;
            if (this.m_pwmControlRegisters.Count == 0)
            {
                return;
            }

            try
            {
                // Both register 0x67 and the control register at index 4 (0xA7) are read before
                // any write. A failed read of either returns with both registers untouched.
                currentValue = this.ReadByte(PROCHOT_CONTROL_REGISTER, out bResult);
                if (!bResult)
                {
                    return;
                }

                registerToRead = Convert.ToByte(this.m_pwmControlRegisters[4]);
                crvalue = this.ReadByte(registerToRead, out bResult);
                if (!bResult)
                {
                    return;
                }

                if (bEnable)
                {
                    // 1) Disable THRx for PSY_ON
                    slopeValue = currentValue;
                    slopeValue &= 0x3F; // '0011,1111'
                    // Register 0x67 is written first, with bits 7 and 6 cleared; for example, 0xC5
                    // becomes 0x05. If this write fails, the method returns before the control
                    // register changes.
                    bResult = WriteByte(0x67, Convert.ToByte(slopeValue));
                    if (!bResult)
                    {
                        return;
                    }

                    // 2) Setup for Thermal Cruise Mode

                    // SmartGuardian Operation Mode
                    // Bit 2 : Manual Mode Pulse Width Modulation
                    // 0 : Manual Mode PWMOUT 7-Bit Duty Cycle
                    // 1 : Manual Mode PWMOUT 8-Bit Duty Cycle
                    //
                    // Bit 6 : SmartGuardian Temperature Input
                    // 0 : Thermistor Tersitor Temperature Sensor
                    // 1 : Thermal Diode Temperature Sensor
                    //
                    // Bit 7 : SmartGuardian Operation Mode
                    // 0 : SmartGuardian Manual Mode
                    // 1 : SmartGuardian Automatic Mode                    
                    crvalue &= 0x7B; // '0111,1011'
                    // Same bit change as the fan 4 enable path: bits 7 and 2 are cleared and bit 6
                    // is set.
                    crvalue |= 0x40;
                    bResult = WriteByte(registerToRead, crvalue);
                    if (!bResult)
                    {
                        return;
                    }
                }
                else
                {

                    // 1) Enable THRx for PSY_ON
                    slopeValue = currentValue;
                    // Disabling sets bits 7 and 6 of register 0x67 first; for example, 0x05
                    // becomes 0xC5. If that write fails, the control register keeps its value.
                    slopeValue |= 0xC0; // '1100,0000'
                    bResult = WriteByte(0x67, Convert.ToByte(slopeValue));
                    if (!bResult)
                    {
                        return;
                    }

                    // 2) Disable Thermal Cruise Mode

                    // SmartGuardian Operation Mode
                    // Bit 2 : Manual Mode Pulse Width Modulation
                    // 0 : Manual Mode PWMOUT 7-Bit Duty Cycle
                    // 1 : Manual Mode PWMOUT 8-Bit Duty Cycle
                    //
                    // Bit 6 : SmartGuardian Temperature Input
                    // 0 : Thermistor Tersitor Temperature Sensor
                    // 1 : Thermal Diode Temperature Sensor
                    //
                    // Bit 7 : SmartGuardian Operation Mode
                    // 0 : SmartGuardian Manual Mode
                    // 1 : SmartGuardian Automatic Mode
                    crvalue &= 0xBB; // '1011,1011'
                    // Unlike the fan 4 disable path, mask 0xBB clears bit 2 as well as bit 6
                    // before bit 7 is set; for example, 0x44 becomes 0x00 and then 0x80.
                    crvalue |= 0x80;
                    bResult = WriteByte(registerToRead, crvalue);
                    if (!bResult)
                    {
                        return;
                    }
                }

            }
            catch (Exception)
            {
                throw;
            }

        }

        /// <summary>
        /// Each list is created if null, or cleared if it has entries, and the register lists are
        /// then refilled. Entry i of each tachometer list belongs to the same fan position.
        /// </summary>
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
            // The LSB and MSB tachometer registers pair by index; for example, the fourth fan uses
            // 0x80 with 0x81.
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
            // There are six PWM registers against five control slots. The last three sit directly
            // after SmartGuardian blocks 4, 5 and 6, at 0x7F, 0xA7 and 0xAF.
            this.m_pwmControlRegisters.Add(0x15);
            this.m_pwmControlRegisters.Add(0x16);
            this.m_pwmControlRegisters.Add(0x17);
            this.m_pwmControlRegisters.Add(0x7F);
            this.m_pwmControlRegisters.Add(0xA7);
            this.m_pwmControlRegisters.Add(0xAF);

            if (this.m_voltageReadingRegisters == null)
            {
                this.m_voltageReadingRegisters = new List<int>();
            }
            else if (this.m_voltageReadingRegisters.Count > 0)
            {
                this.m_voltageReadingRegisters.Clear();
            }
            // Seven voltage registers, 0x20 to 0x26, match VoltageCount.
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
            // Three temperature registers, 0x29 to 0x2B, match TemperatureCount.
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
            // Each block uses seven consecutive registers. The blocks start 8 apart at 0x60, 0x68,
            // 0x70 and 0x78, then resume at 0xA0 and 0xA8. The spare byte after the first block,
            // 0x67, is PROCHOT_CONTROL_REGISTER.
            this.m_smartGuardianAutomaticModeRegisters.Add(new SmartGuardianAutomaticModeRegister { TemperatureLimitValueOfOff = 0x60, TemperatureLimitValueOfFanStart = 0x61, TemperatureLimitValueOfFullSpeed = 0x62, StartPwm = 0x63, Control = 0x64, DeltaTemperature = 0x65, TargetZone = 0x66 });
            this.m_smartGuardianAutomaticModeRegisters.Add(new SmartGuardianAutomaticModeRegister { TemperatureLimitValueOfOff = 0x68, TemperatureLimitValueOfFanStart = 0x69, TemperatureLimitValueOfFullSpeed = 0x6A, StartPwm = 0x6B, Control = 0x6C, DeltaTemperature = 0x6D, TargetZone = 0x6E });
            this.m_smartGuardianAutomaticModeRegisters.Add(new SmartGuardianAutomaticModeRegister { TemperatureLimitValueOfOff = 0x70, TemperatureLimitValueOfFanStart = 0x71, TemperatureLimitValueOfFullSpeed = 0x72, StartPwm = 0x73, Control = 0x74, DeltaTemperature = 0x75, TargetZone = 0x76 });
            this.m_smartGuardianAutomaticModeRegisters.Add(new SmartGuardianAutomaticModeRegister { TemperatureLimitValueOfOff = 0x78, TemperatureLimitValueOfFanStart = 0x79, TemperatureLimitValueOfFullSpeed = 0x7A, StartPwm = 0x7B, Control = 0x7C, DeltaTemperature = 0x7D, TargetZone = 0x7E });
            this.m_smartGuardianAutomaticModeRegisters.Add(new SmartGuardianAutomaticModeRegister { TemperatureLimitValueOfOff = 0xA0, TemperatureLimitValueOfFanStart = 0xA1, TemperatureLimitValueOfFullSpeed = 0xA2, StartPwm = 0xA3, Control = 0xA4, DeltaTemperature = 0xA5, TargetZone = 0xA6 });
            this.m_smartGuardianAutomaticModeRegisters.Add(new SmartGuardianAutomaticModeRegister { TemperatureLimitValueOfOff = 0xA8, TemperatureLimitValueOfFanStart = 0xA9, TemperatureLimitValueOfFullSpeed = 0xAA, StartPwm = 0xAB, Control = 0xAC, DeltaTemperature = 0xAD, TargetZone = 0xAE });
        }
    }
}
