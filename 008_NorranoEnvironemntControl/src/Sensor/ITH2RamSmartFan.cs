using System;
using System.Collections.Generic;

namespace Norrano.EnvironemntControl.Sensor
{
    /// <summary>
    /// Smart fan control of the embedded controller through H2RAM, for the CPU fan, the CPU OPT
    /// fan and the first system fan. The part of the window at offset 0x0900 holds:
    /// 0x00-0x02 the temperature input of each fan control (a FanTemperatureInput value),
    /// 0x04 the calibration duty cycle (0 = none),
    /// 0x08-0x0D the speed of each fan in RPM (16 bits, low byte first),
    /// 0x10-0x12 the temperatures in degrees Celsius (signed),
    /// 0x20 + 0x20 x fan control: the slope count, the fixed duty cycle (0 = follow the slopes),
    /// then per slope the off, start and full speed temperatures, the start duty cycle, the slope
    /// in eighths, the delta temperature and the target zone, in eight bytes.
    /// </summary>
    internal class ITH2RamSmartFan : ITH2RamBase
    {
        #region private constant
        private const int EC_SPACE_OFFSET_BASE = 0x0900;
        private const int MAX_EC_SPACE_BUFFER_SIZE = 0x0100;

        private const int EC_SPACE_OFFSET_TEMPERATURE_INPUT = 0x00;
        private const int EC_SPACE_OFFSET_CALIBRATION_PWM = 0x04;
        private const int EC_SPACE_OFFSET_FAN_SPEED = 0x08;
        private const int EC_SPACE_OFFSET_TEMPERATURE = 0x10;
        private const int EC_SPACE_OFFSET_FAN_CONTROL = 0x20;
        private const int VAL_FAN_CONTROL_CHUNK_SIZE = 0x20;
        private const int VAL_SLOPE_CHUNK_SIZE = 8;

        private const int VAL_MAX_FAN_CONTROL = 3;
        private const int VAL_MAX_SLOPE = 3;
        #endregion

        #region .ctor
        /// <summary>
        /// Initializes a new instance of the ITH2RamSmartFan class.
        /// </summary>
        /// <param name="chip">An value that indicates the type of embedded controller.</param>
        /// <param name="baseAddress">The index/data pair base address to IO controller.</param>
        /// <param name="gpioAddress">The GPIO base address to IO controller.</param>
        /// <param name="h2ramAddressBits">A value that indicates the Hi nibble of H2Ram base address.</param>
        /// <param name="version">A value that indicates the version number.</param>
        public ITH2RamSmartFan(Chip chip, ushort baseAddress, ushort gpioAddress, ushort h2ramAddressBits, byte version)
        {
            if (!InitH2Ram(chip, baseAddress, gpioAddress, h2ramAddressBits, version, EC_SPACE_OFFSET_BASE))
            {
                return;
            }

            ITH2RamFirmwareVersion firmware = new ITH2RamFirmwareVersion(chip, baseAddress, gpioAddress, h2ramAddressBits, version);
            if (!firmware.Supported || (firmware.MainVersion == 0 && firmware.SubVersion == 0))
            {
                return;
            }

            FanControlRegisterCount = VAL_MAX_FAN_CONTROL;
            ActualFanControlRegisterCount = VAL_MAX_FAN_CONTROL;
            FanTachometerCount = VAL_MAX_FAN_CONTROL;
            TemperatureCount = VAL_MAX_FAN_CONTROL;
            MaxPwmValue = 255;
            Supported = true;
        }
        #endregion

        #region public method
        /// <summary>
        /// Reads the fan speeds and temperatures that the controller posts.
        /// </summary>
        public override void Update()
        {
            m_fanSpeeds.Clear();
            m_temperatures.Clear();
            AccessShareMemory(MAX_EC_SPACE_BUFFER_SIZE, () =>
            {
                bool bOK;
                for (int i = 0; i < VAL_MAX_FAN_CONTROL; i++)
                {
                    int offset = EC_SPACE_OFFSET_FAN_SPEED + (i * 2);
                    m_fanSpeeds.Add(ReadByteEx(offset, out bOK) | (ReadByteEx(offset + 1, out bOK) << 8));
                    m_temperatures.Add((sbyte)ReadByteEx(EC_SPACE_OFFSET_TEMPERATURE + i, out bOK));
                }
            });
        }

        public override void GetTemperatureInputSelection(int fanControlIndex, ref FanTemperatureInput pTemperatureInputSelection)
        {
            FanTemperatureInput selection = FanTemperatureInput.Unknown;

            CheckFanControlIndex(fanControlIndex);
            AccessShareMemory(MAX_EC_SPACE_BUFFER_SIZE, () =>
            {
                bool bOK;
                selection = (FanTemperatureInput)ReadByteEx(EC_SPACE_OFFSET_TEMPERATURE_INPUT + fanControlIndex, out bOK);
            });
            pTemperatureInputSelection = selection;
        }

        /// <summary>
        /// Reads up to slopeCount slopes of a fan control.
        /// </summary>
        public void GetFanSmartGuardianConfig(int fanControlIndex, int slopeCount, ref SmartGuardianFanConfigCollection pFanConfigs)
        {
            SmartGuardianFanConfigCollection fanConfigs = pFanConfigs;

            CheckFanControlIndex(fanControlIndex);
            fanConfigs.Clear();
            AccessShareMemory(MAX_EC_SPACE_BUFFER_SIZE, () =>
            {
                bool bOK;
                int offset = EC_SPACE_OFFSET_FAN_CONTROL + (fanControlIndex * VAL_FAN_CONTROL_CHUNK_SIZE);
                int count = Math.Min(Math.Min((int)ReadByteEx(offset, out bOK), VAL_MAX_SLOPE), slopeCount);

                for (int i = 0; i < count; i++)
                {
                    int slopeOffset = offset + 2 + (i * VAL_SLOPE_CHUNK_SIZE);
                    fanConfigs.Add(new SmartGuardianFanConfig()
                    {
                        TemperatureLimitValueOfFanOff = ReadByteEx(slopeOffset, out bOK),
                        TemperatureLimitValueOfFanStart = ReadByteEx(slopeOffset + 1, out bOK),
                        TemperatureLimitValueOfFanFullSpeed = ReadByteEx(slopeOffset + 2, out bOK),
                        StartPWM = ReadByteEx(slopeOffset + 3, out bOK),
                        Slope = ReadByteEx(slopeOffset + 4, out bOK) / 8.0f,
                        DeltaTemperature = ReadByteEx(slopeOffset + 5, out bOK),
                        TargetZoneBoundary = ReadByteEx(slopeOffset + 6, out bOK),
                    });
                }
            });
        }

        /// <summary>
        /// Writes the slopes of a fan control, at most three, and lets the fan follow them.
        /// </summary>
        public void SetFanSmartGuardianConfig(int fanControlIndex, ref SmartGuardianFanConfigCollection fanConfigs)
        {
            SmartGuardianFanConfigCollection sourceConfigs = fanConfigs;

            CheckFanControlIndex(fanControlIndex);
            AccessShareMemory(MAX_EC_SPACE_BUFFER_SIZE, () =>
            {
                int offset = EC_SPACE_OFFSET_FAN_CONTROL + (fanControlIndex * VAL_FAN_CONTROL_CHUNK_SIZE);
                int count = Math.Min(sourceConfigs.Count, VAL_MAX_SLOPE);

                WriteByteEx(offset, (byte)count);
                WriteByteEx(offset + 1, 0);
                for (int i = 0; i < count; i++)
                {
                    SmartGuardianFanConfig config = sourceConfigs[i];
                    int slopeOffset = offset + 2 + (i * VAL_SLOPE_CHUNK_SIZE);
                    WriteByteEx(slopeOffset, config.TemperatureLimitValueOfFanOff);
                    WriteByteEx(slopeOffset + 1, config.TemperatureLimitValueOfFanStart);
                    WriteByteEx(slopeOffset + 2, config.TemperatureLimitValueOfFanFullSpeed);
                    WriteByteEx(slopeOffset + 3, config.StartPWM);
                    WriteByteEx(slopeOffset + 4, (byte)Math.Min(255, Math.Round(Math.Max(0.0f, config.Slope) * 8.0f)));
                    WriteByteEx(slopeOffset + 5, config.DeltaTemperature);
                    WriteByteEx(slopeOffset + 6, config.TargetZoneBoundary);
                }
            });
        }

        /// <summary>
        /// Drives a fan control at a fixed duty cycle, 1-255.
        /// </summary>
        public void SetFanSmartGuardianConfig(int fanControlIndex, int pwmValue)
        {
            CheckFanControlIndex(fanControlIndex);
            WriteShareMemory(EC_SPACE_OFFSET_FAN_CONTROL + (fanControlIndex * VAL_FAN_CONTROL_CHUNK_SIZE) + 1, (byte)pwmValue);
        }

        /// <summary>
        /// Drives the CPU and CPU OPT fans at the given duty cycle, 0-255, to measure them.
        /// </summary>
        public void SetCalibrationPwm(byte pwmValue)
        {
            WriteShareMemory(EC_SPACE_OFFSET_CALIBRATION_PWM, pwmValue);
        }

        /// <summary>
        /// Ends the calibration drive.
        /// </summary>
        public void ResetCalibrationPwm()
        {
            WriteShareMemory(EC_SPACE_OFFSET_CALIBRATION_PWM, 0);
        }
        #endregion

        #region private method
        private void WriteShareMemory(int offset, byte value)
        {
            AccessShareMemory(MAX_EC_SPACE_BUFFER_SIZE, () => WriteByteEx(offset, value));
        }

        private void CheckFanControlIndex(int fanControlIndex)
        {
            if (fanControlIndex < 0 || fanControlIndex >= FanControlRegisterCount)
            {
                throw new ArgumentOutOfRangeException();
            }
        }
        #endregion
    }
}
