using System;
using System.Collections.Generic;

namespace Norrano.EnvironemntControl.Sensor
{
    /// <summary>
    /// IT8790 class, the second environment controller of the boards with H2RAM smart fans. It
    /// reads the CPU, CPU OPT and first system fan, three temperatures and six voltages.
    /// </summary>
    internal class IT8790 : IT87XX
    {
        /// <summary>
        /// Initializes a new instance of the IT8790 class
        /// </summary>
        /// <param name="chip">chip type, IT8790F or IT8791E</param>
        /// <param name="baseAddress">base address</param>
        /// <param name="gpioAddress">base address of gpio</param>
        /// <param name="version">version</param>
        public IT8790(Chip chip, ushort baseAddress, ushort gpioAddress, byte version)
        {
            if (chip != Chip.IT8790F && chip != Chip.IT8791E)
            {
                throw new NotSupportedException();
            }

            InitAddresses(chip, baseAddress, gpioAddress, version);

            // Check the chip's configuration
            if (!CheckEnvironmentController())
            {
                return;
            }

            VoltageGain = 0.012f;
            Has16bitFanCounter = true;
            GpioCount = 0;

            FanControlRegisterCount = 3;
            ActualFanControlRegisterCount = 3;
            FanTachometerCount = 3;
            TemperatureCount = 3;
            VoltageCount = 6;
            MaxPwmValue = 255;

            m_fanTachometerReadingLsbRegisters = new List<int> { 0x0D, 0x0E, 0x0F };
            m_fanTachometerReadingMsbRegisters = new List<int> { 0x18, 0x19, 0x1A };
            m_pwmControlRegisters = new List<int> { 0x15, 0x16, 0x17 };
            m_voltageReadingRegisters = new List<int> { 0x20, 0x21, 0x22, 0x23, 0x24, 0x25 };
            m_temperatureReadingRegisters = new List<int> { 0x29, 0x2A, 0x2B };
            for (byte register = 0x60; register < 0x78; register += 0x08)
            {
                m_smartGuardianAutomaticModeRegisters.Add(new SmartGuardianAutomaticModeRegister { TemperatureLimitValueOfOff = register, TemperatureLimitValueOfFanStart = (byte)(register + 1), TemperatureLimitValueOfFullSpeed = (byte)(register + 2), StartPwm = (byte)(register + 3), Control = (byte)(register + 4), DeltaTemperature = (byte)(register + 5), TargetZone = (byte)(register + 6) });
            }
        }
    }
}
