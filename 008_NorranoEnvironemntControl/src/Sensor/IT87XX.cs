using System;
using System.Collections.Generic;
using Norrano.NativeAPI;

namespace Norrano.EnvironemntControl.Sensor
{
    /// <summary>
    /// Base of the ITE environment controller drivers. The controller's registers are reached
    /// through its address port (base address + 5) and data port (base address + 6); a derived
    /// class fills the register lists, and the members here read and write through them.
    /// </summary>
    internal abstract class IT87XX
    {
        #region Constants
        /// <summary>
        /// Vendor ID register; an ITE controller answers 0x90.
        /// </summary>
        protected const byte VENDOR_ID_REGISTER = 0x58;

        /// <summary>
        /// Configuration register; bit 4 is set once the BIOS has started the controller.
        /// </summary>
        protected const byte CONFIGURATION_REGISTER = 0x00;

        /// <summary>
        /// Fan controller main control register: bits 0-2 put FAN_CTL1-3 in SmartGuardian mode,
        /// bits 4-6 enable FAN_TAC1-3.
        /// </summary>
        protected const byte FAN_MAIN_CONTROL_REGISTER = 0x13;

        /// <summary>
        /// Fan tachometer 16-bit counter enable register: bits 4-5 enable FAN_TAC4-5.
        /// </summary>
        protected const byte FAN_TAC_ENABLE_REGISTER = 0x0C;

        private const byte ITE_VENDOR_ID = 0x90;
        #endregion

        #region Fields
        protected List<float> m_fanSpeeds = new List<float>();
        protected List<float> m_voltages = new List<float>();
        protected List<float> m_temperatures = new List<float>();
        protected List<float> m_controlValues = new List<float>();

        protected List<int> m_fanTachometerReadingLsbRegisters = new List<int>();
        protected List<int> m_fanTachometerReadingMsbRegisters = new List<int>();
        protected List<int> m_pwmControlRegisters = new List<int>();
        protected List<int> m_voltageReadingRegisters = new List<int>();
        protected List<int> m_temperatureReadingRegisters = new List<int>();
        protected List<SmartGuardianAutomaticModeRegister> m_smartGuardianAutomaticModeRegisters = new List<SmartGuardianAutomaticModeRegister>();
        #endregion

        #region Properties
        public Chip chip { get; protected set; }

        public ushort BaseAddress { get; protected set; }

        public ushort GpioAddress { get; protected set; }

        public byte Version { get; protected set; }

        public ushort AddressRegister { get; protected set; }

        public ushort DataRegister { get; protected set; }

        public float VoltageGain { get; protected set; }

        public bool Has16bitFanCounter { get; protected set; }

        public int GpioCount { get; protected set; }

        /// <summary>
        /// Number of fan control outputs of the chip.
        /// </summary>
        public int FanControlRegisterCount { get; protected set; }

        /// <summary>
        /// Number of fan control outputs whose tachometer is wired.
        /// </summary>
        public int ActualFanControlRegisterCount { get; protected set; }

        public int FanTachometerCount { get; protected set; }

        public int TemperatureCount { get; protected set; }

        public int VoltageCount { get; protected set; }

        public int MaxPwmValue { get; protected set; }
        #endregion

        #region Register Access
        /// <summary>
        /// Reads one controller register; valid is false when the address port no longer holds
        /// the register number.
        /// </summary>
        public byte ReadByte(byte register, out bool valid)
        {
            NativeYccMethods.gb_outp(AddressRegister, register);
            byte value = NativeYccMethods.gb_inp(DataRegister);
            valid = register == NativeYccMethods.gb_inp(AddressRegister);

            return value;
        }

        /// <summary>
        /// Writes one controller register; returns false when the address port no longer holds
        /// the register number.
        /// </summary>
        public bool WriteByte(byte register, byte value)
        {
            NativeYccMethods.gb_outp(AddressRegister, register);
            NativeYccMethods.gb_outp(DataRegister, value);

            return register == NativeYccMethods.gb_inp(AddressRegister);
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Sets the manual duty cycle of a fan control output, 0-255.
        /// </summary>
        public virtual void SetControl(int fanControlIndex, int newValue)
        {
            if (fanControlIndex < 0 || fanControlIndex >= m_pwmControlRegisters.Count)
            {
                throw new ArgumentOutOfRangeException();
            }

            // 7-bit duty cycle: the register holds bits 7:1 of the value
            WriteByte((byte)m_pwmControlRegisters[fanControlIndex], (byte)(newValue >> 1));
        }

        /// <summary>
        /// Reads every voltage, temperature, fan speed and control value from the chip.
        /// </summary>
        public virtual void Update()
        {
            UpdateVoltageDatas();
            UpdateTemperatureDatas();
            UpdateFanSpeedDatas();
            UpdateControlDatas();
        }

        public virtual void SetStartPWM(int fanControlIndex, byte pwmValue)
        {
            UpdateStartPWM(fanControlIndex, pwmValue);
        }

        public virtual void GetFanSmartGuardianConfig(int fanControlIndex, ref SmartGuardianFanConfig fanConfig)
        {
            RetrieveFanSmartGuardianConfig(fanControlIndex, ref fanConfig);
        }

        public virtual void SetFanSmartGuardianConfig(int fanControlIndex, ref SmartGuardianFanConfig fanConfig)
        {
            UpdateFanSmartGuardianConfig(fanControlIndex, ref fanConfig);
        }

        public virtual void GetFanCtrlOutputSelection(int fanControlIndex, out IT87XX_MODE_SELECTION modeSelection)
        {
            RetrieveFanCtrlOutputSelection(fanControlIndex, out modeSelection);
        }

        public virtual void GetFanTachometerEnableStatus(int fanControlIndex, out bool pbEnable)
        {
            bool[] enables = new bool[5];

            RetrieveFanTachometerEnableStatus(out enables[0], out enables[1], out enables[2]);
            RetrieveFanTachometer4And5EnableStatus(out enables[3], out enables[4]);
            pbEnable = fanControlIndex >= 0 && fanControlIndex < enables.Length && enables[fanControlIndex];
        }

        public virtual void GetFanTachometerEnableStatus(out bool fanTac1Enable, out bool fanTac2Enable, out bool fanTac3Enable)
        {
            RetrieveFanTachometerEnableStatus(out fanTac1Enable, out fanTac2Enable, out fanTac3Enable);
        }

        public virtual void EnableFanTachometer(bool fanTac1Enable, bool fanTac2Enable, bool fanTac3Enable)
        {
            UpdateFanTachometerEnableStatus(fanTac1Enable, fanTac2Enable, fanTac3Enable);
        }

        public virtual void GetFanTachometer4And5EnableStatus(out bool fanTac4Enable, out bool fanTac5Enable)
        {
            RetrieveFanTachometer4And5EnableStatus(out fanTac4Enable, out fanTac5Enable);
        }

        public virtual void EnableFanTachometer4And5(bool fanTac4Enable, bool fanTac5Enable)
        {
            UpdateFanTachometer4And5EnableStatus(fanTac4Enable, fanTac5Enable);
        }

        public virtual void GetTemperatureInputSelection(int fanControlIndex, ref FanTemperatureInput pTemperatureInputSelection)
        {
            RetrieveTemperatureInputSelection(fanControlIndex, ref pTemperatureInputSelection);
        }

        /// <summary>
        /// Copies the readings of the last Update.
        /// </summary>
        public void GetHardwareMonitorDatas(ref List<float> pFanSpeedDatas, ref List<float> pTemperatureDatas, ref List<float> pVoltageDatas)
        {
            GetFanHardwareMonitorDatas(ref pFanSpeedDatas);
            GetTemperatureHardwareMonitorDatas(ref pTemperatureDatas);
            GetVoltageHardwareMonitorDatas(ref pVoltageDatas);
        }

        /// <summary>
        /// Fan speeds in RPM, one per tachometer register, of the last Update.
        /// </summary>
        public void GetFanHardwareMonitorDatas(ref List<float> pFanSpeedDatas)
        {
            pFanSpeedDatas.Clear();
            pFanSpeedDatas.AddRange(m_fanSpeeds);
        }

        /// <summary>
        /// Temperatures in degrees Celsius, one per temperature register, of the last Update.
        /// </summary>
        public void GetTemperatureHardwareMonitorDatas(ref List<float> pTemperatureDatas)
        {
            pTemperatureDatas.Clear();
            pTemperatureDatas.AddRange(m_temperatures);
        }

        /// <summary>
        /// Voltages in volts at the pins, one per voltage register, of the last Update.
        /// </summary>
        public void GetVoltageHardwareMonitorDatas(ref List<float> pVoltageDatas)
        {
            pVoltageDatas.Clear();
            pVoltageDatas.AddRange(m_voltages);
        }
        #endregion

        #region Protected Methods
        /// <summary>
        /// Takes the chip's identity and the ports of its controller.
        /// </summary>
        protected void InitAddresses(Chip chipId, ushort baseAddress, ushort gpioAddress, byte version)
        {
            BaseAddress = baseAddress;
            chip = chipId;
            Version = version;
            AddressRegister = (ushort)(baseAddress + 0x05);
            DataRegister = (ushort)(baseAddress + 0x06);
            GpioAddress = gpioAddress;
        }

        /// <summary>
        /// True when an ITE controller answers at the ports and the BIOS has started it.
        /// </summary>
        protected bool CheckEnvironmentController()
        {
            bool bVendor, bConfig;
            byte vendorId = ReadByte(VENDOR_ID_REGISTER, out bVendor);
            byte config = ReadByte(CONFIGURATION_REGISTER, out bConfig);

            return bVendor && bConfig && vendorId == ITE_VENDOR_ID && (config & 0x10) != 0;
        }

        /// <summary>
        /// Voltage = register value x VoltageGain.
        /// </summary>
        protected virtual void UpdateVoltageDatas()
        {
            bool bResult;

            m_voltages.Clear();
            foreach (int register in m_voltageReadingRegisters)
            {
                byte value = ReadByte((byte)register, out bResult);
                m_voltages.Add(bResult ? VoltageGain * value : 0.0f);
            }
        }

        /// <summary>
        /// Each temperature register holds degrees Celsius as a signed byte.
        /// </summary>
        protected virtual void UpdateTemperatureDatas()
        {
            bool bResult;

            m_temperatures.Clear();
            foreach (int register in m_temperatureReadingRegisters)
            {
                byte value = ReadByte((byte)register, out bResult);
                m_temperatures.Add(bResult ? (sbyte)value : 0.0f);
            }
        }

        protected virtual void UpdateFanSpeedDatas()
        {
            m_fanSpeeds.Clear();
            for (int i = 0; i < m_fanTachometerReadingLsbRegisters.Count; i++)
            {
                m_fanSpeeds.Add(ReadFanSpeed(i));
            }
        }

        /// <summary>
        /// The manual duty cycle of each output, 0-255.
        /// </summary>
        protected virtual void UpdateControlDatas()
        {
            bool bResult;

            m_controlValues.Clear();
            foreach (int register in m_pwmControlRegisters)
            {
                byte value = ReadByte((byte)register, out bResult);
                m_controlValues.Add((value & 0x7F) << 1);
            }
        }

        protected void UpdateStartPWM(int fanControlIndex, byte pwmValue)
        {
            WriteByte(RetrieveSmartGuardianRegister(fanControlIndex).StartPwm, pwmValue);
        }

        /// <summary>
        /// Reads the SmartGuardian automatic mode registers of one output. The control register
        /// holds the slope in eighths of a PWM step per degree in bits 6:0.
        /// </summary>
        protected void RetrieveFanSmartGuardianConfig(int fanControlIndex, ref SmartGuardianFanConfig fanConfig)
        {
            bool bResult;
            SmartGuardianAutomaticModeRegister registers = RetrieveSmartGuardianRegister(fanControlIndex);

            fanConfig.TemperatureLimitValueOfFanOff = ReadByte(registers.TemperatureLimitValueOfOff, out bResult);
            fanConfig.TemperatureLimitValueOfFanStart = ReadByte(registers.TemperatureLimitValueOfFanStart, out bResult);
            fanConfig.TemperatureLimitValueOfFanFullSpeed = ReadByte(registers.TemperatureLimitValueOfFullSpeed, out bResult);
            fanConfig.StartPWM = ReadByte(registers.StartPwm, out bResult);
            fanConfig.Slope = (ReadByte(registers.Control, out bResult) & 0x7F) / 8.0f;
            fanConfig.DeltaTemperature = (byte)(ReadByte(registers.DeltaTemperature, out bResult) & 0x1F);
            fanConfig.TargetZoneBoundary = ReadByte(registers.TargetZone, out bResult);
            fanConfig.FanSpeed = fanControlIndex < m_fanTachometerReadingLsbRegisters.Count ? (int)ReadFanSpeed(fanControlIndex) : 0;
        }

        /// <summary>
        /// Writes the SmartGuardian automatic mode registers of one output; a slope above 15.875
        /// is clipped.
        /// </summary>
        protected void UpdateFanSmartGuardianConfig(int fanControlIndex, ref SmartGuardianFanConfig fanConfig)
        {
            bool bResult;
            SmartGuardianAutomaticModeRegister registers = RetrieveSmartGuardianRegister(fanControlIndex);
            byte control = ReadByte(registers.Control, out bResult);
            int slope = (int)Math.Round(Math.Max(0.0f, fanConfig.Slope) * 8.0f);

            WriteByte(registers.TemperatureLimitValueOfOff, fanConfig.TemperatureLimitValueOfFanOff);
            WriteByte(registers.TemperatureLimitValueOfFanStart, fanConfig.TemperatureLimitValueOfFanStart);
            WriteByte(registers.TemperatureLimitValueOfFullSpeed, fanConfig.TemperatureLimitValueOfFanFullSpeed);
            WriteByte(registers.StartPwm, fanConfig.StartPWM);
            WriteByte(registers.Control, (byte)((control & 0x80) | Math.Min(slope, 0x7F)));
            WriteByte(registers.DeltaTemperature, (byte)(fanConfig.DeltaTemperature & 0x1F));
            WriteByte(registers.TargetZone, fanConfig.TargetZoneBoundary);
        }

        /// <summary>
        /// FAN_CTL1-3 follow bits 0-2 of the main control register; the further outputs have no
        /// on/off mode.
        /// </summary>
        protected void RetrieveFanCtrlOutputSelection(int fanControlIndex, out IT87XX_MODE_SELECTION modeSelection)
        {
            bool bResult;

            modeSelection = IT87XX_MODE_SELECTION.SmartGuardianMode;
            if (fanControlIndex < 3)
            {
                byte value = ReadByte(FAN_MAIN_CONTROL_REGISTER, out bResult);
                if ((value & (1 << fanControlIndex)) == 0)
                {
                    modeSelection = IT87XX_MODE_SELECTION.OnOffMode;
                }
            }
        }

        protected void RetrieveFanTachometerEnableStatus(out bool fanTac1Enable, out bool fanTac2Enable, out bool fanTac3Enable)
        {
            bool bResult;
            byte value = ReadByte(FAN_MAIN_CONTROL_REGISTER, out bResult);

            fanTac1Enable = (value & 0x10) != 0;
            fanTac2Enable = (value & 0x20) != 0;
            fanTac3Enable = (value & 0x40) != 0;
        }

        protected void UpdateFanTachometerEnableStatus(bool fanTac1Enable, bool fanTac2Enable, bool fanTac3Enable)
        {
            bool bResult;
            byte value = ReadByte(FAN_MAIN_CONTROL_REGISTER, out bResult);

            value &= 0x8F;
            value |= (byte)((fanTac1Enable ? 0x10 : 0) | (fanTac2Enable ? 0x20 : 0) | (fanTac3Enable ? 0x40 : 0));
            WriteByte(FAN_MAIN_CONTROL_REGISTER, value);
        }

        protected void RetrieveFanTachometer4And5EnableStatus(out bool fanTac4Enable, out bool fanTac5Enable)
        {
            bool bResult;
            byte value = ReadByte(FAN_TAC_ENABLE_REGISTER, out bResult);

            fanTac4Enable = (value & 0x10) != 0;
            fanTac5Enable = (value & 0x20) != 0;
        }

        protected void UpdateFanTachometer4And5EnableStatus(bool fanTac4Enable, bool fanTac5Enable)
        {
            bool bResult;
            byte value = ReadByte(FAN_TAC_ENABLE_REGISTER, out bResult);

            value &= 0xCF;
            value |= (byte)((fanTac4Enable ? 0x10 : 0) | (fanTac5Enable ? 0x20 : 0));
            WriteByte(FAN_TAC_ENABLE_REGISTER, value);
        }

        /// <summary>
        /// Bits 1:0 of an output's PWM control register choose the temperature it follows:
        /// TMPIN1 (system), TMPIN2 (chipset) or TMPIN3 (processor).
        /// </summary>
        protected void RetrieveTemperatureInputSelection(int fanControlIndex, ref FanTemperatureInput pTemperatureInputSelection)
        {
            bool bResult;

            pTemperatureInputSelection = FanTemperatureInput.Unknown;
            if (fanControlIndex < 0 || fanControlIndex >= m_pwmControlRegisters.Count)
            {
                return;
            }

            byte value = ReadByte((byte)m_pwmControlRegisters[fanControlIndex], out bResult);
            switch (value & 0x03)
            {
                case 0:
                    pTemperatureInputSelection = FanTemperatureInput.SYSTEM;
                    break;
                case (int)IT87TemperatureInput.eTD1Temperature:
                    pTemperatureInputSelection = FanTemperatureInput.PCH;
                    break;
                case (int)IT87TemperatureInput.eTD2Temperature:
                    pTemperatureInputSelection = FanTemperatureInput.CPU;
                    break;
            }
        }

        /// <summary>
        /// Number of enabled tachometers among FAN_TAC1-5.
        /// </summary>
        protected int RetrieveFanTachometerAmount()
        {
            int amount = 0;
            bool[] enables = new bool[5];

            RetrieveFanTachometerEnableStatus(out enables[0], out enables[1], out enables[2]);
            RetrieveFanTachometer4And5EnableStatus(out enables[3], out enables[4]);
            foreach (bool bEnable in enables)
            {
                amount += bEnable ? 1 : 0;
            }

            return amount;
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// RPM = 1350000 / (2 x count) of the 16-bit tachometer count; a count of 0 or 0xFFFF means
        /// the fan stands.
        /// </summary>
        private float ReadFanSpeed(int fanIndex)
        {
            bool bLsb, bMsb;
            int count = ReadByte((byte)m_fanTachometerReadingLsbRegisters[fanIndex], out bLsb);
            count |= ReadByte((byte)m_fanTachometerReadingMsbRegisters[fanIndex], out bMsb) << 8;

            if (!bLsb || !bMsb || count == 0 || count == 0xFFFF)
            {
                return 0.0f;
            }

            return 1350000.0f / (count * 2);
        }

        private SmartGuardianAutomaticModeRegister RetrieveSmartGuardianRegister(int fanControlIndex)
        {
            if (fanControlIndex < 0 || fanControlIndex >= m_smartGuardianAutomaticModeRegisters.Count)
            {
                throw new ArgumentOutOfRangeException();
            }

            return m_smartGuardianAutomaticModeRegisters[fanControlIndex];
        }
        #endregion
    }
}
