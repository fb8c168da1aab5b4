#region Using Directives
using System;
using System.Collections.Generic;
using Norrano.EnvironemntControl.Sensor;
#endregion Using Directives

namespace Norrano.EnvironemntControl.CoolingDevice.Fan
{
    abstract class FanCooler
    {
        protected const byte CONFIGURATION_CONTROL_REGISTER = 0x02;
        protected const byte DEVCIE_SELECT_REGISTER = 0x07;
        protected const byte CHIP_ID_REGISTER = 0x20;
        protected const byte CHIP_REVISION_REGISTER = 0x21;
        protected const byte BASE_ADDRESS_REGISTER = 0x60;

        protected const int VAL_FIXED_MODE_TEMPERATURE_FULLSPEED = 70;
        protected const int VAL_MAX_TEMPERATURE_FULLSPEED = 127;
        protected const int VAL_DEFAULT_INCREASE_PWM_STEP = 51;

        protected const int VAL_MAX_IT87XXFINDER_RETRY_TIMES = 6;
        protected const int VAL_MAX_IT87XXFINDER_RETRY_WAITTIME = 1000;

        protected const int VAL_MAX_IT8790FINDER_RETRY_TIMES = 2;

        /// <summary>
        /// The initial value of IO_PORT
        /// </summary>
        protected readonly UInt16[] REGISTER_PORTS = new UInt16[] { 0x002E, 0x004E };
        protected readonly UInt16[] VALUE_PORTS = new UInt16[] { 0x002F, 0x004F };

        #region Field
        protected IT87XX m_iteMgr = null;
        #endregion Field

        #region Properties

        public int FanControlCount { get; protected set; }

        public int FanCount { get; protected set; }

        public int TemperatureCount { get; protected set; }

        public int MaxPwmValue { get; protected set; }


        /// <summary>
        /// Whether support or not
        /// </summary>
        public bool Support { get; protected set; }

        /// <summary>
        /// If using extended temperature
        /// </summary>
        public bool UsingExtendedTemperature { get; set; }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Convert pwm(0~255) to percentage (0~100)
        /// </summary>
        /// <param name="dutyCycle">[in]pwm</param>
        /// <param name="dutyCyclePercetage">[out]percentage</param>
        public void ConvertPwm2Percetage(int dutyCycle, out int dutyCyclePercetage)
        {
            float perPercetageOfMaxPwmValue = 0;
            float result = 0;
            float maxPwmValue = 0;

            dutyCyclePercetage = 0;
            if (dutyCycle == 0)
                return;

            // (max+1) percetage = 100%
            // 1 percetage = (max+1) / 100
            // (max+1) = MaxPwmValue
            maxPwmValue = (float)this.MaxPwmValue;
            perPercetageOfMaxPwmValue = maxPwmValue / 100.0f;

            result = dutyCycle / perPercetageOfMaxPwmValue;

            // Clip
            dutyCyclePercetage = (int)(Math.Floor(result));
        }

        /// <summary>
        /// Convert percentage (0~100) to pwm(0~255)
        /// </summary>
        /// <param name="dutyCyclePercetage">[in]percentage</param>
        /// <param name="dutyCycle">[out]pwm</param>
        public void ConvertPercetage2Pwm(int dutyCyclePercetage, out int dutyCycle)
        {
            float perPercetageOfMaxPwmValue = 0;
            float result = 0;
            float maxPwmValue = 0;

            dutyCycle = 0;
            if (dutyCyclePercetage == 0)
                return;
            // (max+1) / percetage = 100%
            // 1 percetage = (max+1) / 100
            // (max+1) = MaxPwmValue
            maxPwmValue = (float)this.MaxPwmValue;
            perPercetageOfMaxPwmValue = maxPwmValue / 100.0f;

            result = dutyCyclePercetage * perPercetageOfMaxPwmValue;

            // Clip
            dutyCycle = (int)(Math.Floor(result));
        }

        /// <summary>
        /// Calculate slope
        /// </summary>
        /// <param name="x1">[in]x1</param>
        /// <param name="y1">[in]y1</param>
        /// <param name="x2">[in]x2</param>
        /// <param name="y2">[in]y2</param>
        /// <param name="pSlope">[out]slope</param>
        protected void CalculateSlope(float x1, float y1, float x2, float y2, out float pSlope)
        {
            float slope = 0;

            pSlope = 0;

            if (x2 == x1)
                return;

            if (y2 == y1)
                return;

            // Slope  = (y2 - y1) / (x2 - x1)
            slope = (y2 - y1) / (x2 - x1);

            pSlope = slope;
        }

        /// <summary>
        /// Calculate pwm
        /// </summary>
        /// <param name="slope">[in]slope</param>
        /// <param name="x1">[in]x1</param>
        /// <param name="y1">[in]y1</param>
        /// <param name="x2">[in]x2</param>
        /// <param name="pY2">[out]y2</param>
        protected void CalculatePwm(float slope, float x1, float y1, float x2, out float pY2)
        {
            pY2 = 0;

            if (slope == 0)
            {
                pY2 = y1;
                return;
            }

            pY2 = (slope * (x2 - x1)) + y1;
        }

        /// <summary>
        /// Calculate extended temperature
        /// </summary>
        /// <param name="slope">[in]slope</param>
        /// <param name="x1">[in]x1</param>
        /// <param name="y1">[in]y1</param>
        /// <param name="extendedPwmValue">[in]the extended pwm value</param>
        /// <param name="pX2">[out]x2</param>
        protected void CalculateExtendedTemperature(float slope, float x1, float y1, float extendedPwmValue, out float pX2)
        {
            float newY = 0;

            pX2 = 0;

            if (slope == 0)
            {
                pX2 = x1;
                return;
            }

            newY = y1 + extendedPwmValue;
            if (newY > 255)
                newY = 255;

            // in normal mode
            // y1 = (slope * (x1 - x1)) + y1
            // (fan start 0%)
            // in some platform, it is 51, but 51 / 255 * 100 = 20%
            // 20% had been marked in config.xml, so extends the temperature has aimed to 100%
            // newTemperature = Slope * (255(100%fan speed) - byteFan0) + byteT0
            // x2 = (y2 - y1) / slope + x1
            pX2 = ((newY - y1) / slope) + x1;
        }

        /// <summary>
        /// Calculate temperature limit value of fan start
        /// </summary>
        /// <param name="slope">[in]slope</param>
        /// <param name="y2">[in]y2</param>
        /// <param name="y1">[in]y1</param>
        /// <param name="x2">[in]x2</param>
        /// <param name="pX1">[out]x1</param>
        protected void CalculateTemperatureLimit4FanStart(float slope, float y2, float y1, float x2, out float pX1)
        {
            float result = 0;

            pX1 = 0;
            
            if (slope == 0)
            {
                pX1 = x2;
                return;
            }

            if (y2 == y1)
            {
                pX1 = x2;
                return;
            }

            // Slope * (x1 - x2) = y1 - y2
            // x1 = ((y1 - y2)/slope) + x2
            result = x2 - ((y2 - y1) / slope);
            pX1 = result;
        }

        /// <summary>
        /// retrieve protect value for extended temperature
        /// </summary>
        /// <param name="originalFanConfig">[in]original fan config</param>
        /// <param name="newFanConfig">[out]new fan config</param>
        protected void RetrieveProtectValueForExtendedTemperature(ref SmartGuardianFanConfig originalFanConfig, ref SmartGuardianFanConfig newFanConfig)
        {
            float y2 = 0;
            float newX = 0;

            // Previous y1
            CalculatePwm(originalFanConfig.Slope, originalFanConfig.TemperatureLimitValueOfFanStart, originalFanConfig.StartPWM, originalFanConfig.TemperatureLimitValueOfFanFullSpeed, out y2);

            // x2 = ((y2 - y1) / slope) + x1;
            // y2 = 255(100%fan speed)
            CalculateExtendedTemperature(originalFanConfig.Slope, originalFanConfig.TemperatureLimitValueOfFanFullSpeed, y2, FanCooler.VAL_DEFAULT_INCREASE_PWM_STEP, out newX);
            if (newX > FanCooler.VAL_MAX_TEMPERATURE_FULLSPEED)
                newX = FanCooler.VAL_MAX_TEMPERATURE_FULLSPEED;

            newFanConfig.TemperatureLimitValueOfFanOff = originalFanConfig.TemperatureLimitValueOfFanOff;
            newFanConfig.TemperatureLimitValueOfFanStart = originalFanConfig.TemperatureLimitValueOfFanStart;
            newFanConfig.TemperatureLimitValueOfFanFullSpeed = originalFanConfig.TemperatureLimitValueOfFanFullSpeed;
            newFanConfig.StartPWM = originalFanConfig.StartPWM;
            newFanConfig.Slope = originalFanConfig.Slope;
            newFanConfig.DeltaTemperature = originalFanConfig.DeltaTemperature;
            newFanConfig.TargetZoneBoundary = originalFanConfig.TargetZoneBoundary;
            newFanConfig.FanSpeed = originalFanConfig.FanSpeed;
            newFanConfig.TemperatureLimitValueOfFanFullSpeed = (byte)newX;
        }

        /// <summary>
        /// retrieve protect value for extended temperature
        /// </summary>
        /// <param name="slopeIndex">[in]slope index</param>
        /// <param name="smartGuardianFanConfigs">[in]smart guardian fan config collection</param>
        /// <param name="pExtendedSmartGuardianFanConfig">[out]extended smart guardian fan config</param>
        protected void RetrieveProtectValueForExtendedTemperature(int slopeIndex, ref SmartGuardianFanConfigCollection smartGuardianFanConfigs, ref SmartGuardianFanConfig pExtendedSmartGuardianFanConfig)
        {
            SmartGuardianFanConfig smartGuardianFanConfig = null;
            SmartGuardianFanConfig firstSmartGuardianFanConfig = null;
            SmartGuardianFanConfig extraSmartGuardianFanConfig = null;
            int extraFanConfigIndex = 0;
            float newTemperatureLimitValueOfFanStart = 0.0f;

            if (smartGuardianFanConfigs.Count == 0)
                return;

            if (slopeIndex >= smartGuardianFanConfigs.Count)
                return;

            if (smartGuardianFanConfigs.Count == 1)
            {
                smartGuardianFanConfig = smartGuardianFanConfigs[slopeIndex];
                pExtendedSmartGuardianFanConfig.TemperatureLimitValueOfFanOff = smartGuardianFanConfig.TemperatureLimitValueOfFanOff;
                pExtendedSmartGuardianFanConfig.TemperatureLimitValueOfFanStart = smartGuardianFanConfig.TemperatureLimitValueOfFanStart;
                pExtendedSmartGuardianFanConfig.TemperatureLimitValueOfFanFullSpeed = smartGuardianFanConfig.TemperatureLimitValueOfFanFullSpeed;
                pExtendedSmartGuardianFanConfig.StartPWM = smartGuardianFanConfig.StartPWM;
                pExtendedSmartGuardianFanConfig.Slope = smartGuardianFanConfig.Slope;
                pExtendedSmartGuardianFanConfig.DeltaTemperature = smartGuardianFanConfig.DeltaTemperature;
                pExtendedSmartGuardianFanConfig.TargetZoneBoundary = smartGuardianFanConfig.TargetZoneBoundary;
                pExtendedSmartGuardianFanConfig.FanSpeed = smartGuardianFanConfig.FanSpeed;
                return;
            }

            smartGuardianFanConfig = smartGuardianFanConfigs[slopeIndex];
            firstSmartGuardianFanConfig = smartGuardianFanConfigs[0];
            extraFanConfigIndex = smartGuardianFanConfigs.Count - 1;
            extraSmartGuardianFanConfig = smartGuardianFanConfigs[extraFanConfigIndex];

            // In Surface, pwmFan0ToFan1 may the same in both slope config, it will make fan boost on
            if (slopeIndex == 0)
            {
                pExtendedSmartGuardianFanConfig.TemperatureLimitValueOfFanOff = smartGuardianFanConfig.TemperatureLimitValueOfFanOff;
                pExtendedSmartGuardianFanConfig.TemperatureLimitValueOfFanStart = smartGuardianFanConfig.TemperatureLimitValueOfFanStart;
                pExtendedSmartGuardianFanConfig.TemperatureLimitValueOfFanFullSpeed = extraSmartGuardianFanConfig.TemperatureLimitValueOfFanFullSpeed;
                pExtendedSmartGuardianFanConfig.StartPWM = smartGuardianFanConfig.StartPWM;
                pExtendedSmartGuardianFanConfig.Slope = smartGuardianFanConfig.Slope;
                pExtendedSmartGuardianFanConfig.DeltaTemperature = smartGuardianFanConfig.DeltaTemperature;
                pExtendedSmartGuardianFanConfig.TargetZoneBoundary = smartGuardianFanConfig.TargetZoneBoundary;
                pExtendedSmartGuardianFanConfig.FanSpeed = smartGuardianFanConfig.FanSpeed;
                return;
            }

            // Adjust TemperatureLimitValueOfFanStart by extra pMin
            CalculateTemperatureLimit4FanStart(smartGuardianFanConfig.Slope, smartGuardianFanConfig.StartPWM, firstSmartGuardianFanConfig.StartPWM, smartGuardianFanConfig.TemperatureLimitValueOfFanStart, out newTemperatureLimitValueOfFanStart);

            pExtendedSmartGuardianFanConfig.TemperatureLimitValueOfFanOff = smartGuardianFanConfig.TemperatureLimitValueOfFanOff;
            pExtendedSmartGuardianFanConfig.TemperatureLimitValueOfFanStart = (byte)Convert.ToByte(Math.Max(0.0, Math.Round(newTemperatureLimitValueOfFanStart, 0)));
            pExtendedSmartGuardianFanConfig.TemperatureLimitValueOfFanFullSpeed = extraSmartGuardianFanConfig.TemperatureLimitValueOfFanFullSpeed;
            pExtendedSmartGuardianFanConfig.StartPWM = firstSmartGuardianFanConfig.StartPWM;
            pExtendedSmartGuardianFanConfig.Slope = smartGuardianFanConfig.Slope;
            pExtendedSmartGuardianFanConfig.DeltaTemperature = smartGuardianFanConfig.DeltaTemperature;
            pExtendedSmartGuardianFanConfig.TargetZoneBoundary = smartGuardianFanConfig.TargetZoneBoundary;
            pExtendedSmartGuardianFanConfig.FanSpeed = smartGuardianFanConfig.FanSpeed;
        }

        protected void RetrieveProtectValue(ref SmartGuardianFanConfig originalFanConfig, int slopeCount, ref SmartGuardianFanConfigCollection pSmartGuardianFanConfigs)
        {
            if (pSmartGuardianFanConfigs.Count > 0)
                pSmartGuardianFanConfigs.Clear();

            try
            {
                switch (slopeCount)
                {
                    case 2:
                        RetrieveProtectValueFor2Slope(ref originalFanConfig, ref pSmartGuardianFanConfigs);
                        break;
                    case 3:
                        RetrieveProtectValueFor3Slope(ref originalFanConfig, ref pSmartGuardianFanConfigs);
                        break;
                    case 1:
                    default:
                        pSmartGuardianFanConfigs.Add(new SmartGuardianFanConfig()
                        {
                            DeltaTemperature = originalFanConfig.DeltaTemperature,
                            FanSpeed = originalFanConfig.FanSpeed,
                            Slope = originalFanConfig.Slope,
                            StartPWM = originalFanConfig.StartPWM,
                            TargetZoneBoundary = originalFanConfig.TargetZoneBoundary,
                            TemperatureLimitValueOfFanFullSpeed = originalFanConfig.TemperatureLimitValueOfFanFullSpeed,
                            TemperatureLimitValueOfFanOff = originalFanConfig.TemperatureLimitValueOfFanOff,
                            TemperatureLimitValueOfFanStart = originalFanConfig.TemperatureLimitValueOfFanStart,
                        });
                        break;
                }

            }
            catch (Exception)
            {
                throw;
            }
        }

        protected void RetrieveProtectValueFor2Slope(ref SmartGuardianFanConfig originalFanConfig, ref SmartGuardianFanConfigCollection pSmartGuardianFanConfigs)
        {
            double y2 = 0;
            SmartGuardianFanConfig firstSmartGuardianFanConfig = null;
            SmartGuardianFanConfig secondSmartGuardianFanConfig = null;

            if (pSmartGuardianFanConfigs.Count > 0)
                pSmartGuardianFanConfigs.Clear();

            // first slope config
            firstSmartGuardianFanConfig = new SmartGuardianFanConfig();
            firstSmartGuardianFanConfig.TemperatureLimitValueOfFanOff = originalFanConfig.TemperatureLimitValueOfFanOff;
            firstSmartGuardianFanConfig.TemperatureLimitValueOfFanStart = originalFanConfig.TemperatureLimitValueOfFanStart;
            firstSmartGuardianFanConfig.TemperatureLimitValueOfFanFullSpeed = originalFanConfig.TemperatureLimitValueOfFanFullSpeed;
            firstSmartGuardianFanConfig.StartPWM = originalFanConfig.StartPWM;
            firstSmartGuardianFanConfig.Slope = originalFanConfig.Slope;
            firstSmartGuardianFanConfig.DeltaTemperature = originalFanConfig.DeltaTemperature;
            firstSmartGuardianFanConfig.TargetZoneBoundary = originalFanConfig.TargetZoneBoundary;


            // second slope configa
            secondSmartGuardianFanConfig = new SmartGuardianFanConfig();

            // T1(firststart) == T2
            // T2 = original max temptature limit (TemperatureLimitValueOfFanFullSpeed)
            secondSmartGuardianFanConfig.TemperatureLimitValueOfFanOff = originalFanConfig.TemperatureLimitValueOfFanOff;
            secondSmartGuardianFanConfig.TemperatureLimitValueOfFanStart = originalFanConfig.TemperatureLimitValueOfFanFullSpeed;
            secondSmartGuardianFanConfig.TemperatureLimitValueOfFanFullSpeed = originalFanConfig.TemperatureLimitValueOfFanFullSpeed;
            // Slope = 0
            secondSmartGuardianFanConfig.Slope = 0;
            secondSmartGuardianFanConfig.DeltaTemperature = originalFanConfig.DeltaTemperature;
            secondSmartGuardianFanConfig.TargetZoneBoundary = originalFanConfig.TargetZoneBoundary;




            // P2 = slope * (T2-T1) + P1
            // P2 = minimum pmw limit value of second slope config
            // P1 = original  minimum pmw limit value
            y2 = (originalFanConfig.Slope * (originalFanConfig.TemperatureLimitValueOfFanFullSpeed - originalFanConfig.TemperatureLimitValueOfFanStart)) + originalFanConfig.StartPWM;

            secondSmartGuardianFanConfig.StartPWM = (byte)Math.Round(y2);

            pSmartGuardianFanConfigs.Add(firstSmartGuardianFanConfig);
            pSmartGuardianFanConfigs.Add(secondSmartGuardianFanConfig);
        }

        protected void RetrieveProtectValueFor3Slope(ref SmartGuardianFanConfig originalFanConfig, ref SmartGuardianFanConfigCollection pSmartGuardianFanConfigs)
        {
            int x2 = 0;
            float y2 = 0;
            float x3 = 0;
            float y3 = 0;
            float AnotherSlope = 0;

            if (pSmartGuardianFanConfigs.Count > 0)
                pSmartGuardianFanConfigs.Clear();

            try
            {
                // first slope config
                SmartGuardianFanConfig firstSmartGuardianFanConfig = new SmartGuardianFanConfig();
                firstSmartGuardianFanConfig.TemperatureLimitValueOfFanOff = originalFanConfig.TemperatureLimitValueOfFanOff;
                firstSmartGuardianFanConfig.TemperatureLimitValueOfFanStart = originalFanConfig.TemperatureLimitValueOfFanStart;
                firstSmartGuardianFanConfig.TemperatureLimitValueOfFanFullSpeed = originalFanConfig.TemperatureLimitValueOfFanFullSpeed;
                firstSmartGuardianFanConfig.StartPWM = originalFanConfig.StartPWM;
                firstSmartGuardianFanConfig.Slope = originalFanConfig.Slope;
                firstSmartGuardianFanConfig.DeltaTemperature = originalFanConfig.DeltaTemperature;
                firstSmartGuardianFanConfig.TargetZoneBoundary = originalFanConfig.TargetZoneBoundary;

                // T2 = original max temptature limit (TemperatureLimitValueOfFanFullSpeed) + 4
                x2 = originalFanConfig.TemperatureLimitValueOfFanFullSpeed + 4;
                // second slope config
                SmartGuardianFanConfig secondSmartGuardianFanConfig = new SmartGuardianFanConfig();

                secondSmartGuardianFanConfig.TemperatureLimitValueOfFanOff = originalFanConfig.TemperatureLimitValueOfFanOff;
                secondSmartGuardianFanConfig.TemperatureLimitValueOfFanStart = originalFanConfig.TemperatureLimitValueOfFanFullSpeed;
                secondSmartGuardianFanConfig.TemperatureLimitValueOfFanFullSpeed = (byte)x2;
                secondSmartGuardianFanConfig.DeltaTemperature = originalFanConfig.DeltaTemperature;
                secondSmartGuardianFanConfig.TargetZoneBoundary = originalFanConfig.TargetZoneBoundary;

                // P2 = slope * (T2-T1) + P1
                // P2 = minimum pmw limit value of second slope config
                // P1 = original  minimum pmw limit value
                y2 = (originalFanConfig.Slope * (originalFanConfig.TemperatureLimitValueOfFanFullSpeed - originalFanConfig.TemperatureLimitValueOfFanStart)) + originalFanConfig.StartPWM;

                secondSmartGuardianFanConfig.StartPWM = (byte)Math.Round(y2);

                // P = P2 + 4
                y3 = y2 + 4.0f;
                if (y3 > 255)
                    y3 = 255;

                CalculateSlope(secondSmartGuardianFanConfig.TemperatureLimitValueOfFanStart, y2, secondSmartGuardianFanConfig.TemperatureLimitValueOfFanFullSpeed, y3, out AnotherSlope);
                secondSmartGuardianFanConfig.Slope = AnotherSlope;



                // third slope config
                SmartGuardianFanConfig thirdSmartGuardianFanConfig = new SmartGuardianFanConfig();
                thirdSmartGuardianFanConfig.TemperatureLimitValueOfFanOff = originalFanConfig.TemperatureLimitValueOfFanOff;
                // T3 = T2
                thirdSmartGuardianFanConfig.TemperatureLimitValueOfFanStart = (byte)x2;
                // T4 = T3 + 4
                x2 += 4;
                thirdSmartGuardianFanConfig.TemperatureLimitValueOfFanFullSpeed = (byte)x2;
                thirdSmartGuardianFanConfig.DeltaTemperature = originalFanConfig.DeltaTemperature;
                thirdSmartGuardianFanConfig.TargetZoneBoundary = originalFanConfig.TargetZoneBoundary;
                // P3 = P2 +4
                x3 = y2 + 4.0f;
                if (x3 > 255)
                    x3 = 255;
                thirdSmartGuardianFanConfig.StartPWM = (byte)Math.Round(x3);

                // slope = (y2 - y1) / (x2 - x1)
                CalculateSlope(thirdSmartGuardianFanConfig.TemperatureLimitValueOfFanStart, thirdSmartGuardianFanConfig.StartPWM, thirdSmartGuardianFanConfig.TemperatureLimitValueOfFanFullSpeed, 255, out AnotherSlope);
                thirdSmartGuardianFanConfig.Slope = AnotherSlope;

                pSmartGuardianFanConfigs.Add(firstSmartGuardianFanConfig);
                pSmartGuardianFanConfigs.Add(secondSmartGuardianFanConfig);
                pSmartGuardianFanConfigs.Add(thirdSmartGuardianFanConfig);

            }
            catch (Exception)
            {
                throw;
            }
        }

        #endregion Methods

        #region Abstract Methods


        /// <summary>
        /// Set protect value
        /// </summary>
        /// <param name="fanControlIndex">[in]fan control index</param>
        /// <param name="smartGuardianFanConfigs">[ref]collection of smart guardian fan configs</param>
        public abstract void SetProtectValue(int fanControlIndex, ref SmartGuardianFanConfigCollection smartGuardianFanConfigs);

        /// <summary>
        /// Set protect value
        /// </summary>
        /// <param name="fanControlIndex">[in]fan control index</param>
        /// <param name="slopeIndex">[in]slope index</param>
        /// <param name="smartGuardianFanConfigs">[ref]collection of smart guardian fan configs</param>
        public abstract void SetProtectValue(int fanControlIndex, int slopeIndex, ref SmartGuardianFanConfigCollection smartGuardianFanConfigs);

        /// <summary>
        /// Set protect value
        /// </summary>
        /// <param name="smartGuardianFanConfig">[in]smart guardian fan config</param>
        public abstract void SetProtectValue(int fanControlIndex, bool bCalibrateMode, ref SmartGuardianFanConfigCollection smartGuardianFanConfigs);

        /// <summary>
        /// Set protect value
        /// </summary>
        /// <param name="fanControlIndex">[in]fan control index</param>
        /// <param name="slopeIndex">[in]slope index</param>
        /// <param name="smartGuardianFanConfig">[in]collection of smart guardian fan configs</param>
        public abstract void SetProtectValue(int fanControlIndex, int slopeIndex, bool bCalibrateMode, ref SmartGuardianFanConfigCollection smartGuardianFanConfigs);

        /// <summary>
        /// Get protect value
        /// </summary>
        /// <param name="fanControlIndex">[in]fan control index</param>
        /// <param name="pSmartGuardianFanConfigs">[out]collection of smart guardian fan configs</param>
        public abstract void GetProtectValue(int fanControlIndex, ref SmartGuardianFanConfigCollection pSmartGuardianFanConfigs);

        /// <summary>
        /// Set protect value
        /// </summary>
        /// <param name="smartGuardianFanConfig">[in]smart guardian fan config</param>
        public abstract void SetProtectValue(int fanControlIndex, ref SmartGuardianFanConfig smartGuardianFanConfig);

        /// <summary>
        /// Get protect value
        /// </summary>
        /// <param name="fanControlIndex">[in]fan control index</param>
        /// <param name="pSmartGuardianFanConfig">[out]smart guardian fan config</param>
        public abstract void GetProtectValue(int fanControlIndex, ref SmartGuardianFanConfig pSmartGuardianFanConfig);

        /// <summary>
        /// Get fan speed of cpu
        /// </summary>
        /// <param name="fanSpeed">[out]fan speed</param>
        public abstract void GetCpuFanSpeed(out float fanSpeed);

        /// <summary>
        /// Get fan Speed
        /// </summary>
        /// <param name="fanIndex">[in]fan Index</param>
        /// <param name="fanSpeed">[out]fan speed</param>
        public abstract void GetFanSpeed(int fanIndex, out float fanSpeed);

        /// <summary>
        /// Get fan Speed
        /// </summary>
        /// <param name="fanIndex">[in]fan Index</param>
        /// <param name="bSwitchFanIndex">[in]switch fan index</param>
        /// <param name="fanSpeed">[out]fan speed</param>
        public abstract void GetFanSpeed(int fanIndex, bool bSwitchFanIndex, out float fanSpeed);

        /// <summary>
        /// Get fan display name
        /// </summary>
        /// <param name="fanIndex">[in]fan index</param>
        /// <param name="pDisplayName">[out]display name</param>
        public abstract void GetFanDisplayName(int fanIndex, out string pDisplayName);

        /// <summary>
        /// Get fan control display name
        /// </summary>
        /// <param name="fanControlIndex">[in]fan control index</param>
        /// <param name="pDisplayName">[out]display name</param>
        public abstract void GetFanControlDisplayName(int fanControlIndex, out string pDisplayName);

        /// <summary>
        /// Set calibrate pwm percentage
        /// </summary>
        /// <param name="fanControlIndex">[in]fan control index</param>
        /// <param name="pwmPercentage">[in]calibrate pwm percentage</param>
        public abstract void SetCalibrationPwm(int fanControlIndex, byte pwmPercentage);

        /// <summary>
        /// Reset calibrate pwm percentage
        /// </summary>
        public abstract void ResetCalibrationPwm();

        /// <summary>
        /// Set fan full speed  percentage
        /// </summary>
        /// <param name="fanControlIndex">[in]fan control index</param>
        /// <param name="pwmPercentage">[in]percentage</param>
        public abstract void SetFanSpeedFixedMode(int fanControlIndex, byte pwmPercentage);

        /// <summary>
        /// If it requires software temperature monitor
        /// </summary>
        /// <param name="fanControlIndex">[in]fan control index</param>
        /// <returns>Return true : it requires the software to monitor the temperature</returns>
        public abstract bool IsRequireSoftwareMonitor(int fanControlIndex);

        /// <summary>
        /// Get temperature
        /// </summary>
        /// <param name="temperatureIndex">[in]temperature index</param>
        /// <param name="targetTemperature">[out]target temperature</param>
        public abstract void GetTemperature(int temperatureIndex, out float targetTemperature);

        /// <summary>
        /// Get temperature input selection
        /// </summary>
        /// <param name="fanControlIndex">[in]fan control index</param>
        /// <param name="pTemperatureInputSelection">[out]temperature input selection</param>
        public abstract void GetTemperatureInputSelection(int fanControlIndex, ref FanTemperatureInput pTemperatureInputSelection);

        /// <summary>
        /// Get temperature display name
        /// </summary>
        /// <param name="temperatureIndex">[in]temperature index</param>
        /// <param name="pDisplayName">[out]display name</param>
        public abstract void GetTemperatureDisplayName(int temperatureIndex, out string pDisplayName);

        /// <summary>
        /// Get all of hardware monitor data
        /// </summary>
        /// <param name="pTemperatureDatas">[out]temperature datas</param>
        /// <param name="pFanSpeedDatas">[out]fan speed datas</param>
        public abstract void GetHardwareMonitorDatas(ref List<float> pTemperatureDatas, ref List<float> pFanSpeedDatas);

        #endregion Abstract Methods
    }
}
