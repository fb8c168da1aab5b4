/*
 * Builds a three-segment fan curve for a chosen fan level and writes it as three
 * SmartGuardianFanConfig entries, one for each temperature band (20–40, 40–60 and 60–80), each
 * with a fan-off limit of 0. Each segment gets a start PWM, which CalculatePwm converts from a
 * duty percentage as percent × 255 / 100, and a slope from CalculateSlope, which is the PWM rise
 * per degree toward a target PWM at the band's upper temperature. GetProfile clears the caller's
 * collection, lets the level pick one Retrieve method, and then appends S1, S2 and S3 in that
 * order. The Retrieve overloads that take samples get a base percentage from measured RPM samples
 * through RetrieveDutyPowerPercetage and add a mode-specific step of 20, 10 or 6 points, capped at
 * 100, for each later segment; with no samples they use fixed percentages. The class keeps no
 * state between calls, and all its tuning values are constants.
 */
namespace Norrano.EnvironemntControl.CoolingDevice.Fan
{
    #region Using Directives

    using System;

    using Norrano.EnvironemntControl.Sensor;
    
    #endregion Using Directives

    /// <summary>
    ///     Represents the FanControlProfileModulatorEx.
    /// </summary>
    public class FanControlProfileModulatorEx
    {
        #region Members

        /// <summary>
        /// Value default temperature one.
        /// </summary>
        private const int VAL_TEMPERATURE_ONE = 0;

        /// <summary>
        /// Value default temperature two.
        /// </summary>
        private const int VAL_TEMPERATURE_TWO = 20;

        /// <summary>
        /// Value default temperature three.
        /// </summary>
        private const int VAL_TEMPERATURE_THREE = 40;

        /// <summary>
        /// Value default temperature four.
        /// </summary>
        private const int VAL_TEMPERATURE_FOUR = 60;

        /// <summary>
        /// Value default temperature five.
        /// </summary>
        private const int VAL_TEMPERATURE_FIVE = 80;

        /// <summary>
        /// Value default temperature six.
        /// </summary>
        private const int VAL_TEMPERATURE_SIX = 100;

        /// <summary>
        /// Value default duty power start 2.
        /// </summary>
        private const int VAL_DUTYPOWER_DEFAULT_START2 = 30;

        /// <summary>
        /// Value default silent mode duty power start 2.
        /// </summary>
        private const int VAL_DUTYPOWER_DEFAULT_SILENT_START2 = 30;

        /// <summary>
        /// Value default silent mode duty power start 3.
        /// </summary>
        private const int VAL_DUTYPOWER_DEFAULT_SILENT_START3 = 36;

        /// <summary>
        /// Value default silent mode duty power start 4.
        /// </summary>
        private const int VAL_DUTYPOWER_DEFAULT_SILENT_START4 = 42;

        /// <summary>
        /// Value default standard mode duty power start 2.
        /// </summary>
        private const int VAL_DUTYPOWER_DEFAULT_STANDARD_START2 = 30;

        /// <summary>
        /// Value default standard mode duty power start 3.
        /// </summary>
        private const int VAL_DUTYPOWER_DEFAULT_STANDARD_START3 = 40;

        /// <summary>
        /// Value default standard mode duty power start 4.
        /// </summary>
        private const int VAL_DUTYPOWER_DEFAULT_STANDARD_START4 = 60;

        /// <summary>
        /// Value default performance mode duty power start 2.
        /// </summary>
        private const int VAL_DUTYPOWER_DEFAULT_PREFORMANCE_START2 = 30;

        /// <summary>
        /// Value default performance mode duty power start 3.
        /// </summary>
        private const int VAL_DUTYPOWER_DEFAULT_PREFORMANCE_START3 = 50;

        /// <summary>
        /// Value default performance mode duty power start 4.
        /// </summary>
        private const int VAL_DUTYPOWER_DEFAULT_PREFORMANCE_START4 = 70;

        /// <summary>
        /// Value default turbo mode duty power start 2.
        /// </summary>
        private const int VAL_DUTYPOWER_DEFAULT_TURBO_START2 = 100;

        /// <summary>
        /// Value default turbo mode duty power start 3.
        /// </summary>
        private const int VAL_DUTYPOWER_DEFAULT_TURBO_START3 = 100;

        /// <summary>
        /// Value default turbo mode duty power start 4.
        /// </summary>
        private const int VAL_DUTYPOWER_DEFAULT_TURBO_START4 = 100;

        /// <summary>
        /// The MAX_PWM
        /// </summary>
        private const int MAX_PWM = 255;

        #endregion Members

        /// <summary>
        /// Get Fan control profile
        /// </summary>
        /// <param name="fanLevel">SmartFanLevels</param>
        /// <param name="pSmartModeConfig">SmartGuardianFanConfigCollection</param>
        public void GetProfile(SmartFanLevels fanLevel, ref SmartGuardianFanConfigCollection pSmartModeConfig)
        {
            // An empty sample collection is passed on, so the Performance, Silent and standard
            // paths take their fixed default percentages rather than measured ones; Extreme
            // ignores samples either way.
            FanSpeedDataCollection fanSpeedDatas = new FanSpeedDataCollection();
            // The overload below clears the collection as well, so this check only empties it
            // earlier; the caller's collection ends up holding just the new entries.
            if (0 < pSmartModeConfig.Count)
            {
                pSmartModeConfig.Clear();
            }
            // Both collections are passed by ref, so the overload works directly on the caller's
            // configuration collection.
            this.GetProfile(fanLevel, ref fanSpeedDatas, ref pSmartModeConfig);
        }

        /// <summary>
        /// Get Fan control profile
        /// </summary>
        /// <param name="fanLevel">SmartFanLevels</param>
        /// <param name="fanSpeedDatas">FanSpeedDataCollection</param>
        /// <param name="pSmartModeConfig">SmartGuardianFanConfigCollection</param>
        public void GetProfile(SmartFanLevels fanLevel, ref FanSpeedDataCollection fanSpeedDatas, ref SmartGuardianFanConfigCollection pSmartModeConfig)
        {
            // Old entries are dropped first, so after a successful call the collection holds
            // exactly three segments, with S1 at index 0, S2 at 1 and S3 at 2.
            if (0 < pSmartModeConfig.Count)
            {
                pSmartModeConfig.Clear();
            }
            // Three fresh configurations are filled in place by the chosen Retrieve method: S1
            // covers 20–40, S2 covers 40–60 and S3 covers 60–80.
            SmartGuardianFanConfig fanConfigS1 = new SmartGuardianFanConfig();
            SmartGuardianFanConfig fanConfigS2 = new SmartGuardianFanConfig();
            SmartGuardianFanConfig fanConfigS3 = new SmartGuardianFanConfig();
            try
            {
                // Only Extreme uses a sample-free profile; Performance, Silent, Unknow and any
                // unlisted value go through overloads that read fanSpeedDatas and fall back to
                // fixed percentages when it is empty.
                switch (fanLevel)
                {
                    case SmartFanLevels.Extreme:
                        this.RetrieveTurboModeProfile(ref fanConfigS1, ref fanConfigS2, ref fanConfigS3);
                        break;
                    case SmartFanLevels.Performance:
                        this.RetrievePerformanceModeProfile(ref fanSpeedDatas, ref fanConfigS1, ref fanConfigS2, ref fanConfigS3);
                        break;
                    case SmartFanLevels.Silent:
                        this.RetrieveSilentModeProfile(ref fanSpeedDatas, ref fanConfigS1, ref fanConfigS2, ref fanConfigS3);
                        break;
                    // Unknow and any level not named above share the standard curve, so a new enum
                    // value lands here unless it gets its own case.
                    case SmartFanLevels.Unknow:
                    default:
                        this.RetrieveStandardModeProfile(ref fanSpeedDatas, ref fanConfigS1, ref fanConfigS2, ref fanConfigS3);
                        break;
                }
                // Appending happens only after the Retrieve call returns, so if that call throws
                // nothing is added and the collection stays empty from the clear above; anything
                // thrown in this block is caught, so callers see no exception.
                pSmartModeConfig.Add(fanConfigS1);
                pSmartModeConfig.Add(fanConfigS2);
                pSmartModeConfig.Add(fanConfigS3);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Retrieves the performance mode profile.
        /// </summary>
        /// <param name="fanConfigS1">The fan configuration s1.</param>
        /// <param name="fanConfigS2">The fan configuration s2.</param>
        /// <param name="fanConfigS3">The fan configuration s3.</param>
        protected void RetrievePerformanceModeProfile(ref SmartGuardianFanConfig fanConfigS1, ref SmartGuardianFanConfig fanConfigS2, ref SmartGuardianFanConfig fanConfigS3)
        {
            // Fixed curve: S1 starts at 30% and its slope aims at 40%, S2 starts at 50% and aims
            // at 60%, and S3 starts at 70% and aims at full PWM 255.
            fanConfigS1.TemperatureLimitValueOfFanOff = VAL_TEMPERATURE_ONE;
            fanConfigS1.TemperatureLimitValueOfFanStart = VAL_TEMPERATURE_TWO;
            fanConfigS1.TemperatureLimitValueOfFanFullSpeed = VAL_TEMPERATURE_THREE;
            fanConfigS1.StartPWM = this.CalculatePwm(VAL_DUTYPOWER_DEFAULT_START2);
            // DeltaTemperature 3 and TargetZoneBoundary 0 are the same in every segment of every
            // profile in this class.
            fanConfigS1.DeltaTemperature = 3;
            fanConfigS1.TargetZoneBoundary = 0;
            // CalculateSlope takes (start temperature, start PWM, full-speed temperature, target
            // PWM), so here it is (20, start PWM, 40, PWM of 40%), divided over the 20-degree
            // band.
            fanConfigS1.Slope = this.CalculateSlope(fanConfigS1.TemperatureLimitValueOfFanStart, fanConfigS1.StartPWM, fanConfigS1.TemperatureLimitValueOfFanFullSpeed,
                                                   this.CalculatePwm(VAL_DUTYPOWER_DEFAULT_STANDARD_START3));
            fanConfigS2.TemperatureLimitValueOfFanOff = VAL_TEMPERATURE_ONE;
            fanConfigS2.TemperatureLimitValueOfFanStart = VAL_TEMPERATURE_THREE;
            fanConfigS2.TemperatureLimitValueOfFanFullSpeed = VAL_TEMPERATURE_FOUR;
            fanConfigS2.StartPWM = this.CalculatePwm(VAL_DUTYPOWER_DEFAULT_PREFORMANCE_START3);
            fanConfigS2.DeltaTemperature = 3;
            fanConfigS2.TargetZoneBoundary = 0;
            fanConfigS2.Slope = this.CalculateSlope(fanConfigS2.TemperatureLimitValueOfFanStart, fanConfigS2.StartPWM, fanConfigS2.TemperatureLimitValueOfFanFullSpeed,
                                                   this.CalculatePwm(VAL_DUTYPOWER_DEFAULT_STANDARD_START4));
            fanConfigS3.TemperatureLimitValueOfFanOff = VAL_TEMPERATURE_ONE;
            fanConfigS3.TemperatureLimitValueOfFanStart = VAL_TEMPERATURE_FOUR;
            fanConfigS3.TemperatureLimitValueOfFanFullSpeed = VAL_TEMPERATURE_FIVE;
            fanConfigS3.StartPWM = this.CalculatePwm(VAL_DUTYPOWER_DEFAULT_PREFORMANCE_START4);
            fanConfigS3.DeltaTemperature = 3;
            fanConfigS3.TargetZoneBoundary = 0;
            // The top band always aims at MAX_PWM, so its slope is (255 − start PWM) / (80 − 60).
            fanConfigS3.Slope = this.CalculateSlope(fanConfigS3.TemperatureLimitValueOfFanStart, fanConfigS3.StartPWM, fanConfigS3.TemperatureLimitValueOfFanFullSpeed, MAX_PWM);
        }       

        /// <summary>
        /// Retrieves the performance mode profile.
        /// </summary>
        /// <param name="fanSpeedDatas">The fan information.</param>
        /// <param name="fanConfigS1">The fan configuration s1.</param>
        /// <param name="fanConfigS2">The fan configuration s2.</param>
        /// <param name="fanConfigS3">The fan configuration s3.</param>
        protected void RetrievePerformanceModeProfile(ref FanSpeedDataCollection fanSpeedDatas, ref SmartGuardianFanConfig fanConfigS1, ref SmartGuardianFanConfig fanConfigS2, ref SmartGuardianFanConfig fanConfigS3)
        {
            // temperature holds a duty percentage read from the samples, not a temperature; the
            // three dutyPowerStart values are the percentages at which S1, S2 and S3 start.
            int temperature = 0;
            int delta = 0;
            int dutyPowerStart1 = 0;
            int dutyPowerStart2 = 0;
            int dutyPowerStart3 = 0;
            // No data, using default setting.
            if (0 == fanSpeedDatas.Count)
            {
                // With no samples the starts are 30, 50 and 70 percent, as in the sample-free
                // overload, but here each slope aims at the next segment's start (50%, then 70%).
                dutyPowerStart1 = VAL_DUTYPOWER_DEFAULT_START2;
                dutyPowerStart2 = VAL_DUTYPOWER_DEFAULT_PREFORMANCE_START3; ;
                dutyPowerStart3 = VAL_DUTYPOWER_DEFAULT_PREFORMANCE_START4;
            }
            else
            {
                // With samples, the base percentage comes from RetrieveDutyPowerPercetage and each
                // later segment starts 20 points higher.
                temperature = RetrieveDutyPowerPercetage(ref fanSpeedDatas);
                // delta reuses VAL_TEMPERATURE_TWO, the value 20, as a step in percentage points.
                delta = VAL_TEMPERATURE_TWO;
                dutyPowerStart1 = temperature;
                dutyPowerStart2 = dutyPowerStart1 + delta;
                // Each derived step is capped at 100 percent (VAL_TEMPERATURE_SIX), which keeps
                // its PWM at or below 255; the base is used as read. A base of 90 gives 90, 100,
                // 100, so S2 and S3 both start at 255 with slope 0.
                if (VAL_TEMPERATURE_SIX < dutyPowerStart2)
                {
                    dutyPowerStart2 = VAL_TEMPERATURE_SIX;
                }
                // The cap is applied before the next step is added, so once step two reaches 100
                // step three stays at 100.
                dutyPowerStart3 = dutyPowerStart2 + delta;
                if (VAL_TEMPERATURE_SIX < dutyPowerStart3)
                {
                    dutyPowerStart3 = VAL_TEMPERATURE_SIX;
                }
            }
            // 1
            fanConfigS1.TemperatureLimitValueOfFanOff = VAL_TEMPERATURE_ONE;
            fanConfigS1.TemperatureLimitValueOfFanStart = VAL_TEMPERATURE_TWO;
            fanConfigS1.TemperatureLimitValueOfFanFullSpeed = VAL_TEMPERATURE_THREE;
            // Each segment's start PWM equals the PWM the previous segment's slope aims at, so the
            // bands meet at 40 and 60, up to the two-decimal rounding of the slope.
            fanConfigS1.StartPWM = this.CalculatePwm(dutyPowerStart1);
            fanConfigS1.DeltaTemperature = 3;
            fanConfigS1.TargetZoneBoundary = 0;
            fanConfigS1.Slope = this.CalculateSlope(fanConfigS1.TemperatureLimitValueOfFanStart, fanConfigS1.StartPWM, fanConfigS1.TemperatureLimitValueOfFanFullSpeed,
                                                   this.CalculatePwm(dutyPowerStart2));
            // 2
            fanConfigS2.TemperatureLimitValueOfFanOff = VAL_TEMPERATURE_ONE;
            fanConfigS2.TemperatureLimitValueOfFanStart = VAL_TEMPERATURE_THREE;
            fanConfigS2.TemperatureLimitValueOfFanFullSpeed = VAL_TEMPERATURE_FOUR;
            fanConfigS2.StartPWM = this.CalculatePwm(dutyPowerStart2);
            fanConfigS2.DeltaTemperature = 3;
            fanConfigS2.TargetZoneBoundary = 0;
            // S2 aims at CalculatePwm(dutyPowerStart3), which is also S3's start PWM below.
            fanConfigS2.Slope = this.CalculateSlope(fanConfigS2.TemperatureLimitValueOfFanStart, fanConfigS2.StartPWM, fanConfigS2.TemperatureLimitValueOfFanFullSpeed,
                                                   this.CalculatePwm(dutyPowerStart3));
            // 3
            fanConfigS3.TemperatureLimitValueOfFanOff = VAL_TEMPERATURE_ONE;
            fanConfigS3.TemperatureLimitValueOfFanStart = VAL_TEMPERATURE_FOUR;
            fanConfigS3.TemperatureLimitValueOfFanFullSpeed = VAL_TEMPERATURE_FIVE;
            fanConfigS3.StartPWM = this.CalculatePwm(dutyPowerStart3);
            fanConfigS3.DeltaTemperature = 3;
            fanConfigS3.TargetZoneBoundary = 0;
            // S3 always climbs to 255 at temperature 80, whatever the samples gave.
            fanConfigS3.Slope = this.CalculateSlope(fanConfigS3.TemperatureLimitValueOfFanStart, fanConfigS3.StartPWM, fanConfigS3.TemperatureLimitValueOfFanFullSpeed, MAX_PWM);
        }

        /// <summary>
        /// Retrieves the standard mode profile.
        /// </summary>
        /// <param name="fanConfigS1">The fan configuration s1.</param>
        /// <param name="fanConfigS2">The fan configuration s2.</param>
        /// <param name="fanConfigS3">The fan configuration s3.</param>
        protected void RetrieveStandardModeProfile(ref SmartGuardianFanConfig fanConfigS1, ref SmartGuardianFanConfig fanConfigS2, ref SmartGuardianFanConfig fanConfigS3)
        {
            // Fixed standard curve of 30%→40%, 40%→60% and 60%→255: the S2 slope is (153 − 102) /
            // 20 = 2.55 and the S3 slope is (255 − 153) / 20 = 5.1.
            fanConfigS1.TemperatureLimitValueOfFanOff = VAL_TEMPERATURE_ONE;
            fanConfigS1.TemperatureLimitValueOfFanStart = VAL_TEMPERATURE_TWO;
            fanConfigS1.TemperatureLimitValueOfFanFullSpeed = VAL_TEMPERATURE_THREE;
            fanConfigS1.StartPWM = this.CalculatePwm(VAL_DUTYPOWER_DEFAULT_START2);
            fanConfigS1.DeltaTemperature = 3;
            fanConfigS1.TargetZoneBoundary = 0;
            fanConfigS1.Slope = this.CalculateSlope(fanConfigS1.TemperatureLimitValueOfFanStart, fanConfigS1.StartPWM, fanConfigS1.TemperatureLimitValueOfFanFullSpeed,
                                                   this.CalculatePwm(VAL_DUTYPOWER_DEFAULT_STANDARD_START3));
            fanConfigS2.TemperatureLimitValueOfFanOff = VAL_TEMPERATURE_ONE;
            fanConfigS2.TemperatureLimitValueOfFanStart = VAL_TEMPERATURE_THREE;
            fanConfigS2.TemperatureLimitValueOfFanFullSpeed = VAL_TEMPERATURE_FOUR;
            // S2 starts where S1's slope aims (40%), so the first two bands meet at temperature
            // 40.
            fanConfigS2.StartPWM = this.CalculatePwm(VAL_DUTYPOWER_DEFAULT_STANDARD_START3);
            fanConfigS2.DeltaTemperature = 3;
            fanConfigS2.TargetZoneBoundary = 0;
            fanConfigS2.Slope = this.CalculateSlope(fanConfigS2.TemperatureLimitValueOfFanStart, fanConfigS2.StartPWM, fanConfigS2.TemperatureLimitValueOfFanFullSpeed,
                                                   this.CalculatePwm(VAL_DUTYPOWER_DEFAULT_STANDARD_START4));
            fanConfigS3.TemperatureLimitValueOfFanOff = VAL_TEMPERATURE_ONE;
            fanConfigS3.TemperatureLimitValueOfFanStart = VAL_TEMPERATURE_FOUR;
            fanConfigS3.TemperatureLimitValueOfFanFullSpeed = VAL_TEMPERATURE_FIVE;
            fanConfigS3.StartPWM = this.CalculatePwm(VAL_DUTYPOWER_DEFAULT_STANDARD_START4);
            fanConfigS3.DeltaTemperature = 3;
            fanConfigS3.TargetZoneBoundary = 0;
            fanConfigS3.Slope = this.CalculateSlope(fanConfigS3.TemperatureLimitValueOfFanStart, fanConfigS3.StartPWM, fanConfigS3.TemperatureLimitValueOfFanFullSpeed, MAX_PWM);
        }

        /// <summary>
        /// Retrieves the standard mode profile.
        /// </summary>
        /// <param name="fanSpeedDatas">The fan information.</param>
        /// <param name="fanConfigS1">The fan configuration s1.</param>
        /// <param name="fanConfigS2">The fan configuration s2.</param>
        /// <param name="fanConfigS3">The fan configuration s3.</param>
        protected void RetrieveStandardModeProfile(ref FanSpeedDataCollection fanSpeedDatas, ref SmartGuardianFanConfig fanConfigS1, ref SmartGuardianFanConfig fanConfigS2, ref SmartGuardianFanConfig fanConfigS3)
        {
            // Same shape as the performance overload; only the fallback percentages and the step
            // size differ.
            int temperature = 0;
            int delta = 0;
            int dutyPowerStart1 = 0;
            int dutyPowerStart2 = 0;
            int dutyPowerStart3 = 0;
            // No data, using default setting.
            if (0 == fanSpeedDatas.Count)
            {
                // With no samples the starts are 30, 40 and 60 percent with the same slope
                // targets, matching the sample-free standard overload exactly.
                dutyPowerStart1 = VAL_DUTYPOWER_DEFAULT_START2;
                dutyPowerStart2 = VAL_DUTYPOWER_DEFAULT_STANDARD_START3; ;
                dutyPowerStart3 = VAL_DUTYPOWER_DEFAULT_STANDARD_START4;
            }
            else
            {
                temperature = RetrieveDutyPowerPercetage(ref fanSpeedDatas);
                // Standard steps are 10 points. A base of 36 gives 36, 46 and 56, so the start
                // PWMs are 92, 117 and 143 and the slopes are (117 − 92) / 20 = 1.25, (143 − 117)
                // / 20 = 1.3 and (255 − 143) / 20 = 5.6.
                delta = 10;
                dutyPowerStart1 = temperature;
                dutyPowerStart2 = dutyPowerStart1 + delta;
                if (VAL_TEMPERATURE_SIX < dutyPowerStart2)
                {
                    dutyPowerStart2 = VAL_TEMPERATURE_SIX;
                }
                // Step three builds on the possibly capped step two, so with a base of 95 it is
                // min(100 + 10, 100) = 100.
                dutyPowerStart3 = dutyPowerStart2 + delta;
                if (VAL_TEMPERATURE_SIX < dutyPowerStart3)
                {
                    dutyPowerStart3 = VAL_TEMPERATURE_SIX;
                }
            }
            // 1
            fanConfigS1.TemperatureLimitValueOfFanOff = VAL_TEMPERATURE_ONE;
            fanConfigS1.TemperatureLimitValueOfFanStart = VAL_TEMPERATURE_TWO;
            fanConfigS1.TemperatureLimitValueOfFanFullSpeed = VAL_TEMPERATURE_THREE;
            fanConfigS1.StartPWM = this.CalculatePwm(dutyPowerStart1);
            fanConfigS1.DeltaTemperature = 3;
            fanConfigS1.TargetZoneBoundary = 0;
            fanConfigS1.Slope = this.CalculateSlope(fanConfigS1.TemperatureLimitValueOfFanStart, fanConfigS1.StartPWM, fanConfigS1.TemperatureLimitValueOfFanFullSpeed,
                                                   this.CalculatePwm(dutyPowerStart2));
            // 2
            fanConfigS2.TemperatureLimitValueOfFanOff = VAL_TEMPERATURE_ONE;
            fanConfigS2.TemperatureLimitValueOfFanStart = VAL_TEMPERATURE_THREE;
            fanConfigS2.TemperatureLimitValueOfFanFullSpeed = VAL_TEMPERATURE_FOUR;
            fanConfigS2.StartPWM = this.CalculatePwm(dutyPowerStart2);
            fanConfigS2.DeltaTemperature = 3;
            fanConfigS2.TargetZoneBoundary = 0;
            fanConfigS2.Slope = this.CalculateSlope(fanConfigS2.TemperatureLimitValueOfFanStart, fanConfigS2.StartPWM, fanConfigS2.TemperatureLimitValueOfFanFullSpeed,
                                                   this.CalculatePwm(dutyPowerStart3));
            // 3
            fanConfigS3.TemperatureLimitValueOfFanOff = VAL_TEMPERATURE_ONE;
            fanConfigS3.TemperatureLimitValueOfFanStart = VAL_TEMPERATURE_FOUR;
            fanConfigS3.TemperatureLimitValueOfFanFullSpeed = VAL_TEMPERATURE_FIVE;
            fanConfigS3.StartPWM = this.CalculatePwm(dutyPowerStart3);
            fanConfigS3.DeltaTemperature = 3;
            fanConfigS3.TargetZoneBoundary = 0;
            fanConfigS3.Slope = this.CalculateSlope(fanConfigS3.TemperatureLimitValueOfFanStart, fanConfigS3.StartPWM, fanConfigS3.TemperatureLimitValueOfFanFullSpeed, MAX_PWM);
        }

        /// <summary>
        /// Retrieves the silent mode profile.
        /// </summary>
        /// <param name="fanConfigS1">The fan configuration s1.</param>
        /// <param name="fanConfigS2">The fan configuration s2.</param>
        /// <param name="fanConfigS3">The fan configuration s3.</param>
        protected void RetrieveSilentModeProfile(ref SmartGuardianFanConfig fanConfigS1, ref SmartGuardianFanConfig fanConfigS2, ref SmartGuardianFanConfig fanConfigS3)
        {
            // Fixed silent curve of 30%→36%, 36%→42% and 42%→255: the S2 slope is (107 − 92) / 20
            // = 0.75 and the S3 slope is (255 − 107) / 20 = 7.4, the steepest top band of the
            // fixed curves.
            fanConfigS1.TemperatureLimitValueOfFanOff = VAL_TEMPERATURE_ONE;
            fanConfigS1.TemperatureLimitValueOfFanStart = VAL_TEMPERATURE_TWO;
            fanConfigS1.TemperatureLimitValueOfFanFullSpeed = VAL_TEMPERATURE_THREE;
            fanConfigS1.StartPWM = this.CalculatePwm(VAL_DUTYPOWER_DEFAULT_START2);
            fanConfigS1.DeltaTemperature = 3;
            fanConfigS1.TargetZoneBoundary = 0;
            fanConfigS1.Slope = this.CalculateSlope(fanConfigS1.TemperatureLimitValueOfFanStart, fanConfigS1.StartPWM, fanConfigS1.TemperatureLimitValueOfFanFullSpeed, this.CalculatePwm(VAL_DUTYPOWER_DEFAULT_SILENT_START3));
            fanConfigS2.TemperatureLimitValueOfFanOff = VAL_TEMPERATURE_ONE;
            fanConfigS2.TemperatureLimitValueOfFanStart = VAL_TEMPERATURE_THREE;
            fanConfigS2.TemperatureLimitValueOfFanFullSpeed = VAL_TEMPERATURE_FOUR;
            // 36% becomes 91.8, which rounds to 92, and that is both S1's slope target and S2's
            // start.
            fanConfigS2.StartPWM = this.CalculatePwm(VAL_DUTYPOWER_DEFAULT_SILENT_START3);
            fanConfigS2.DeltaTemperature = 3;
            fanConfigS2.TargetZoneBoundary = 0;
            fanConfigS2.Slope = this.CalculateSlope(fanConfigS2.TemperatureLimitValueOfFanStart, fanConfigS2.StartPWM, fanConfigS2.TemperatureLimitValueOfFanFullSpeed, this.CalculatePwm(VAL_DUTYPOWER_DEFAULT_SILENT_START4));
            fanConfigS3.TemperatureLimitValueOfFanOff = VAL_TEMPERATURE_ONE;
            fanConfigS3.TemperatureLimitValueOfFanStart = VAL_TEMPERATURE_FOUR;
            fanConfigS3.TemperatureLimitValueOfFanFullSpeed = VAL_TEMPERATURE_FIVE;
            fanConfigS3.StartPWM = this.CalculatePwm(VAL_DUTYPOWER_DEFAULT_SILENT_START4);
            fanConfigS3.DeltaTemperature = 3;
            fanConfigS3.TargetZoneBoundary = 0;
            fanConfigS3.Slope = this.CalculateSlope(fanConfigS3.TemperatureLimitValueOfFanStart, fanConfigS3.StartPWM, fanConfigS3.TemperatureLimitValueOfFanFullSpeed, MAX_PWM);
        }

        /// <summary>
        /// Retrieves the silent mode profile.
        /// </summary>
        /// <param name="fanSpeedDatas">The fan information.</param>
        /// <param name="fanConfigS1">The fan configuration s1.</param>
        /// <param name="fanConfigS2">The fan configuration s2.</param>
        /// <param name="fanConfigS3">The fan configuration s3.</param>
        protected void RetrieveSilentModeProfile(ref FanSpeedDataCollection fanSpeedDatas, ref SmartGuardianFanConfig fanConfigS1, ref SmartGuardianFanConfig fanConfigS2, ref SmartGuardianFanConfig fanConfigS3)
        {
            int temperature = 0;
            int delta = 0;
            int dutyPowerStart1 = 0;
            int dutyPowerStart2 = 0;
            int dutyPowerStart3 = 0;
            // No data, using default setting.
            if (0 == fanSpeedDatas.Count)
            {
                // With no samples the starts are 30, 36 and 42 percent, matching the sample-free
                // silent overload.
                dutyPowerStart1 = VAL_DUTYPOWER_DEFAULT_START2;
                dutyPowerStart2 = VAL_DUTYPOWER_DEFAULT_SILENT_START3; ;
                dutyPowerStart3 = VAL_DUTYPOWER_DEFAULT_SILENT_START4;
            }
            else
            {
                temperature = RetrieveDutyPowerPercetage(ref fanSpeedDatas);
                // Silent steps are 6 points, the smallest of the three modes, so a base of 40
                // gives 40, 46 and 52 and the lower bands stay flatter.
                delta = 6;
                dutyPowerStart1 = temperature;
                dutyPowerStart2 = dutyPowerStart1 + delta;
                if (VAL_TEMPERATURE_SIX < dutyPowerStart2)
                {
                    dutyPowerStart2 = VAL_TEMPERATURE_SIX;
                }
                dutyPowerStart3 = dutyPowerStart2 + delta;
                if (VAL_TEMPERATURE_SIX < dutyPowerStart3)
                {
                    dutyPowerStart3 = VAL_TEMPERATURE_SIX;
                }
            }
            // 1
            fanConfigS1.TemperatureLimitValueOfFanOff = VAL_TEMPERATURE_ONE;
            fanConfigS1.TemperatureLimitValueOfFanStart = VAL_TEMPERATURE_TWO;
            fanConfigS1.TemperatureLimitValueOfFanFullSpeed = VAL_TEMPERATURE_THREE;
            // S1 starts at the measured base percentage itself, with no default floor applied.
            fanConfigS1.StartPWM = this.CalculatePwm(dutyPowerStart1);
            fanConfigS1.DeltaTemperature = 3;
            fanConfigS1.TargetZoneBoundary = 0;
            fanConfigS1.Slope = this.CalculateSlope(fanConfigS1.TemperatureLimitValueOfFanStart, fanConfigS1.StartPWM, fanConfigS1.TemperatureLimitValueOfFanFullSpeed,
                                                   this.CalculatePwm(dutyPowerStart2));
            // 2
            fanConfigS2.TemperatureLimitValueOfFanOff = VAL_TEMPERATURE_ONE;
            fanConfigS2.TemperatureLimitValueOfFanStart = VAL_TEMPERATURE_THREE;
            fanConfigS2.TemperatureLimitValueOfFanFullSpeed = VAL_TEMPERATURE_FOUR;
            fanConfigS2.StartPWM = this.CalculatePwm(dutyPowerStart2);
            fanConfigS2.DeltaTemperature = 3;
            fanConfigS2.TargetZoneBoundary = 0;
            fanConfigS2.Slope = this.CalculateSlope(fanConfigS2.TemperatureLimitValueOfFanStart, fanConfigS2.StartPWM, fanConfigS2.TemperatureLimitValueOfFanFullSpeed,
                                                   this.CalculatePwm(dutyPowerStart3));
            // 3
            fanConfigS3.TemperatureLimitValueOfFanOff = VAL_TEMPERATURE_ONE;
            fanConfigS3.TemperatureLimitValueOfFanStart = VAL_TEMPERATURE_FOUR;
            fanConfigS3.TemperatureLimitValueOfFanFullSpeed = VAL_TEMPERATURE_FIVE;
            // After the cap, S3 starts no higher than 255, so its slope toward MAX_PWM is never
            // negative when the base is between 0 and 100.
            fanConfigS3.StartPWM = this.CalculatePwm(dutyPowerStart3);
            fanConfigS3.DeltaTemperature = 3;
            fanConfigS3.TargetZoneBoundary = 0;
            fanConfigS3.Slope = this.CalculateSlope(fanConfigS3.TemperatureLimitValueOfFanStart, fanConfigS3.StartPWM, fanConfigS3.TemperatureLimitValueOfFanFullSpeed, MAX_PWM);
        }

        /// <summary>
        /// Retrieves the turbo mode profile.
        /// </summary>
        /// <param name="fanConfigS1">The fan configuration s1.</param>
        /// <param name="fanConfigS2">The fan configuration s2.</param>
        /// <param name="fanConfigS3">The fan configuration s3.</param>
        protected void RetrieveTurboModeProfile(ref SmartGuardianFanConfig fanConfigS1, ref SmartGuardianFanConfig fanConfigS2, ref SmartGuardianFanConfig fanConfigS3)
        {
            // Every start PWM is CalculatePwm(100) = 255 and each slope works out to (255 − 255) /
            // 20 = 0, so all three segments are flat at 255.
            fanConfigS1.TemperatureLimitValueOfFanOff = VAL_TEMPERATURE_ONE;
            fanConfigS1.TemperatureLimitValueOfFanStart = VAL_TEMPERATURE_TWO;
            fanConfigS1.TemperatureLimitValueOfFanFullSpeed = VAL_TEMPERATURE_THREE;
            fanConfigS1.StartPWM = this.CalculatePwm(VAL_DUTYPOWER_DEFAULT_TURBO_START2);
            fanConfigS1.DeltaTemperature = 3;
            fanConfigS1.TargetZoneBoundary = 0;
            // The target PWM is the same 100% as the start, which is what makes this slope zero.
            fanConfigS1.Slope = this.CalculateSlope(fanConfigS1.TemperatureLimitValueOfFanStart, fanConfigS1.StartPWM, fanConfigS1.TemperatureLimitValueOfFanFullSpeed, this.CalculatePwm(VAL_DUTYPOWER_DEFAULT_TURBO_START2));
            fanConfigS2.TemperatureLimitValueOfFanOff = VAL_TEMPERATURE_ONE;
            fanConfigS2.TemperatureLimitValueOfFanStart = VAL_TEMPERATURE_THREE;
            fanConfigS2.TemperatureLimitValueOfFanFullSpeed = VAL_TEMPERATURE_FOUR;
            fanConfigS2.StartPWM = this.CalculatePwm(VAL_DUTYPOWER_DEFAULT_TURBO_START2);
            fanConfigS2.DeltaTemperature = 3;
            fanConfigS2.TargetZoneBoundary = 0;
            fanConfigS2.Slope = this.CalculateSlope(fanConfigS2.TemperatureLimitValueOfFanStart, fanConfigS2.StartPWM, fanConfigS2.TemperatureLimitValueOfFanFullSpeed, MAX_PWM);
            fanConfigS3.TemperatureLimitValueOfFanOff = VAL_TEMPERATURE_ONE;
            fanConfigS3.TemperatureLimitValueOfFanStart = VAL_TEMPERATURE_FOUR;
            fanConfigS3.TemperatureLimitValueOfFanFullSpeed = VAL_TEMPERATURE_FIVE;
            fanConfigS3.StartPWM = this.CalculatePwm(VAL_DUTYPOWER_DEFAULT_TURBO_START3);
            fanConfigS3.DeltaTemperature = 3;
            fanConfigS3.TargetZoneBoundary = 0;
            fanConfigS3.Slope = this.CalculateSlope(fanConfigS2.TemperatureLimitValueOfFanStart, fanConfigS2.StartPWM, fanConfigS2.TemperatureLimitValueOfFanFullSpeed, MAX_PWM);
        }

        #region Private Methods

        /// <summary>
        /// Returns the rise over run of the line through (x1, y1) and (x2, y2), rounded to two
        /// decimals with midpoints away from zero; for example (20, 92, 40, 117) gives 25 / 20 =
        /// 1.25.
        /// </summary>
        private float CalculateSlope(float x1, float y1, float x2, float y2)
        {
            float tSlop = 0.0f;
            float pSlop = 0.0f;
            // An all-zero input returns 0 before dividing. Any other input with x1 equal to x2
            // divides by zero in float, which gives infinity or NaN rather than throwing; every
            // call in this class passes temperatures 20 apart.
            if (0 == x1 && 0 == y1 && 0 == x2 && 0 == y2)
            {
                return pSlop;
            }
            tSlop = (y2 - y1) / (x2 - x1);
            // tSlop is widened to double for Math.Round and narrowed back, so the result is the
            // float nearest to the two-decimal value.
            pSlop = (float)Math.Round(tSlop, 2, MidpointRounding.AwayFromZero);
            return pSlop;
        }

        /// <summary>
        /// Maps a duty percentage to an 8-bit PWM value as round(percent × 255 / 100) with
        /// midpoints away from zero: 40 gives 102, 36 gives 91.8 → 92, and 100 gives 255.
        /// </summary>
        private byte CalculatePwm(int dutyPowerPercetage)
        {
            double pwm = 0.0;
            double xparm = 0.0;
            double max = 0.0;
            double pwmMax = 0.0;
            byte tpwm = 0;
            // Zero returns 0 at once; the general formula would also give 0.
            if (0 == dutyPowerPercetage)
            {
                return tpwm;
            }
            xparm = (double)dutyPowerPercetage;
            max = (double)MAX_PWM;
            pwmMax = 100.0;
            // The ratio 255 / 100 = 2.55 scales a percentage onto the 0–255 range.
            pwm = (max / pwmMax) * xparm;
            // The byte cast relies on the rounded value lying in 0–255, which holds for
            // percentages 0 to 100.
            tpwm = (byte)Math.Round(pwm, 0, MidpointRounding.AwayFromZero);
            return tpwm;
        }

        /// <summary>
        /// Chooses a base duty percentage from RPM samples. It finds the first position, from index
        /// 3 onward, where the RPM drops by less than 100 to the next sample while at or below 1000
        /// RPM, and then uses the entry one before that position.
        /// </summary>
        private int RetrieveDutyPowerPercetage(ref FanSpeedDataCollection fanSpeedDatas)
        {
            int power = 0;
            int dataCount = 0;
            int pwmIndex = 0;
            float subValue = 0.0f;

            // Default value: 30%
            power = VAL_DUTYPOWER_DEFAULT_START2;
            // No data, using default setting.
            if (0 == fanSpeedDatas.Count)
            {
                return power;
            }
            // Get the fan count.
            dataCount = fanSpeedDatas.Count;
            // Retrieve the start 2 dutyPowerPercetage
            for (int i = 0; i < dataCount - 1; i++)
            {
                // The loop stops one short of the end so i + 1 is always valid; with a single
                // sample it does not run at all.
                FanSpeedData data1 = fanSpeedDatas[i];
                FanSpeedData data2 = fanSpeedDatas[i + 1];
                // subValue is the earlier RPM minus the next RPM, so a rise in RPM gives a
                // negative value, which also passes the under-100 test.
                subValue = data1.RPM - data2.RPM;
                // Stable and not over 1000 RPM.
                if (subValue < 100.0f && 3 <= i && !(data1.RPM > 1000.0f))
                {
                    // A match needs i >= 3, so pwmIndex is at least 2 when set here, which lets 0
                    // mean no match below. For RPMs 2000, 1500, 1100, 900 and 850 the first match
                    // is at i = 3 (900 − 850 = 50), giving index 2, the 1100 RPM sample.
                    pwmIndex = i - 1;
                    break;
                }
            }
            // All fans are not stable.
            if (0 == pwmIndex)
            {
                // Without a match the second-to-last sample is used, or index 0 when there is only
                // one; five samples give index 3.
                pwmIndex = Math.Max(0, dataCount - 2);
            }
            // The chosen sample's PwmPercetage is cast to int and becomes the base percentage for
            // the mode's three steps.
            power = (int)fanSpeedDatas[pwmIndex].PwmPercetage;
            return power;
        }

        #endregion Private Methods
    }
}
