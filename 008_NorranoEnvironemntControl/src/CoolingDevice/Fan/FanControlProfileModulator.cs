/*
 * Fills two-segment fan curves for standard, silent and turbo modes. Segment S1 runs from
 * temperature 20 to 50 and S2 from 50 to 60, and each gets a start PWM on a 0–255 scale and a
 * slope in PWM per degree. Duty levels are given as percentages, converted by CalculatePwm, and
 * each slope is the straight line from CalculateSlope between a segment's start and end points. S2
 * starts at the PWM where S1 ends and always reaches 255 at 60, so the curve has no jump. The
 * overloads taking FanSpeedDataCollection replace the fixed duty levels with one picked from
 * measured fan data when any is supplied.
 */
using System;

using System.Linq;
using Norrano.EnvironemntControl.Sensor;

namespace Norrano.EnvironemntControl.CoolingDevice.Fan
{
    public class FanControlProfileModulator
    {
        /// <summary>
        /// Temperature breakpoints used by every mode: 0 is the fan-off limit, 20 starts S1, 50
        /// ends S1 and starts S2, and 60 ends S2.
        /// </summary>
        private const int VAL_TEMPERATURE_ONE = 0;
        private const int VAL_TEMPERATURE_TWO = 20;
        private const int VAL_TEMPERATURE_THREE = 50;
        private const int VAL_TEMPERATURE_FOUR = 60;
        private const int VAL_TEMPERATURE_FIVE = 100;
        private const int VAL_DUTYPOWER_DEFAULT_START2 = 30;
        /// <summary>
        /// Duty percentages per mode: START2 sets S1's start and START3 sets the level where S1
        /// ends and S2 begins.
        /// </summary>
        private const int VAL_DUTYPOWER_DEFAULT_STANDARD_START2 = 30;
        private const int VAL_DUTYPOWER_DEFAULT_STANDARD_START3 = 50;
        private const int VAL_DUTYPOWER_DEFAULT_SILENT_START2 = 30;
        private const int VAL_DUTYPOWER_DEFAULT_SILENT_START3 = 40;
        private const int VAL_DUTYPOWER_DEFAULT_TURBO_START2 = 100;
        private const int VAL_DUTYPOWER_DEFAULT_TURBO_START3 = 100;
        /// <summary>
        /// Full-scale PWM. A duty of 100 % maps to it, and every S2 segment ends at it.
        /// </summary>
        private const int MAX_PWM = 255;


        /// <summary>
        /// Standard preset: 30 % at 20, 50 % at 50, and full speed at 60.
        /// </summary>
        public void GetStandardModeProfile(ref SmartGuardianFanConfig fanConfigS1, ref SmartGuardianFanConfig fanConfigS2)
        {
            //Modulator 
            fanConfigS1.TemperatureLimitValueOfFanOff = VAL_TEMPERATURE_ONE;
            fanConfigS1.TemperatureLimitValueOfFanStart = VAL_TEMPERATURE_TWO;
            fanConfigS1.TemperatureLimitValueOfFanFullSpeed = VAL_TEMPERATURE_THREE;
            fanConfigS1.StartPWM = CalculatePwm(VAL_DUTYPOWER_DEFAULT_STANDARD_START2);
            fanConfigS1.DeltaTemperature = 3;
            fanConfigS1.TargetZoneBoundary = 0;
            fanConfigS1.Slope = CalculateSlope(fanConfigS1.TemperatureLimitValueOfFanStart, fanConfigS1.StartPWM,
                                                                                        fanConfigS1.TemperatureLimitValueOfFanFullSpeed, CalculatePwm(VAL_DUTYPOWER_DEFAULT_STANDARD_START3));

            //Modulator 
            fanConfigS2.TemperatureLimitValueOfFanOff = VAL_TEMPERATURE_ONE;
            fanConfigS2.TemperatureLimitValueOfFanStart = VAL_TEMPERATURE_THREE;
            fanConfigS2.TemperatureLimitValueOfFanFullSpeed = VAL_TEMPERATURE_FOUR;
            fanConfigS2.StartPWM = CalculatePwm(VAL_DUTYPOWER_DEFAULT_STANDARD_START3);
            fanConfigS2.DeltaTemperature = 3;
            fanConfigS2.TargetZoneBoundary = 0;
            fanConfigS2.Slope = CalculateSlope(fanConfigS2.TemperatureLimitValueOfFanStart, fanConfigS2.StartPWM,
                                                                                        fanConfigS2.TemperatureLimitValueOfFanFullSpeed, MAX_PWM);
        }

        /// <summary>
        /// With no fan data this gives the same curve as the preset overload. Otherwise S1 starts
        /// at the duty picked by RetrieveDutyPowerPercetage and ends 20 points higher, capped at
        /// 100.
        /// </summary>
        public void GetStandardModeProfile(ref FanSpeedDataCollection fanSpeedDatas, ref SmartGuardianFanConfig fanConfigS1, ref SmartGuardianFanConfig fanConfigS2)
        {
            int nDutyPowerPercetage = 0;
            int nLow_Temperature_Percetage = 0;
            int nMiddle_Temperature_Percetage = 0;
            int nHigh_Temperature_Percetage = 0;



            if (fanSpeedDatas.Count == 0)
            {
                nMiddle_Temperature_Percetage = VAL_DUTYPOWER_DEFAULT_STANDARD_START2;//Default  
                nHigh_Temperature_Percetage = VAL_DUTYPOWER_DEFAULT_STANDARD_START3;//Default 
            }
            else //Load from Hardware
            {


                nDutyPowerPercetage = RetrieveDutyPowerPercetage(ref fanSpeedDatas);

                nLow_Temperature_Percetage = VAL_TEMPERATURE_TWO;
                nMiddle_Temperature_Percetage = nDutyPowerPercetage;
                // Example: a picked duty of 40 % gives 60 % at temperature 50, so S1 runs from PWM
                // 102 to 153 with slope 51 / 30 = 1.7. A picked 90 % is capped at 100.
                nHigh_Temperature_Percetage = Math.Min(100, (nDutyPowerPercetage + nLow_Temperature_Percetage));


            }



            //Modulator 
            fanConfigS1.TemperatureLimitValueOfFanOff = VAL_TEMPERATURE_ONE;
            fanConfigS1.TemperatureLimitValueOfFanStart = VAL_TEMPERATURE_TWO;
            fanConfigS1.TemperatureLimitValueOfFanFullSpeed = VAL_TEMPERATURE_THREE;
            fanConfigS1.StartPWM = CalculatePwm(nMiddle_Temperature_Percetage);
            fanConfigS1.DeltaTemperature = 3;
            fanConfigS1.TargetZoneBoundary = 0;
            fanConfigS1.Slope = CalculateSlope(fanConfigS1.TemperatureLimitValueOfFanStart, fanConfigS1.StartPWM,
                                                                                        fanConfigS1.TemperatureLimitValueOfFanFullSpeed, CalculatePwm(nHigh_Temperature_Percetage));

            //Modulator 
            fanConfigS2.TemperatureLimitValueOfFanOff = VAL_TEMPERATURE_ONE;
            fanConfigS2.TemperatureLimitValueOfFanStart = VAL_TEMPERATURE_THREE;
            fanConfigS2.TemperatureLimitValueOfFanFullSpeed = VAL_TEMPERATURE_FOUR;
            fanConfigS2.StartPWM = CalculatePwm(nHigh_Temperature_Percetage);
            fanConfigS2.DeltaTemperature = 3;
            fanConfigS2.TargetZoneBoundary = 0;
            fanConfigS2.Slope = CalculateSlope(fanConfigS2.TemperatureLimitValueOfFanStart, fanConfigS2.StartPWM,
                                                                                        fanConfigS2.TemperatureLimitValueOfFanFullSpeed, MAX_PWM);
        }

        /// <summary>
        /// Silent preset: starts at 30 % like standard but reaches only 40 % at 50. S2 then climbs
        /// from PWM 102 to 255, a slope of 153 / 10 = 15.3.
        /// </summary>
        public void GetSilentModeProfile(ref SmartGuardianFanConfig fanConfigS1, ref SmartGuardianFanConfig fanConfigS2)
        {
            //Modulator 
            fanConfigS1.TemperatureLimitValueOfFanOff = VAL_TEMPERATURE_ONE;
            fanConfigS1.TemperatureLimitValueOfFanStart = VAL_TEMPERATURE_TWO;
            fanConfigS1.TemperatureLimitValueOfFanFullSpeed = VAL_TEMPERATURE_THREE;
            fanConfigS1.StartPWM = CalculatePwm(VAL_DUTYPOWER_DEFAULT_STANDARD_START2);
            fanConfigS1.DeltaTemperature = 3;
            fanConfigS1.TargetZoneBoundary = 0;
            fanConfigS1.Slope = CalculateSlope(fanConfigS1.TemperatureLimitValueOfFanStart, fanConfigS1.StartPWM,
                                                                                        fanConfigS1.TemperatureLimitValueOfFanFullSpeed, CalculatePwm(VAL_DUTYPOWER_DEFAULT_SILENT_START3));

            //Modulator 
            fanConfigS2.TemperatureLimitValueOfFanOff = VAL_TEMPERATURE_ONE;
            fanConfigS2.TemperatureLimitValueOfFanStart = VAL_TEMPERATURE_THREE;
            fanConfigS2.TemperatureLimitValueOfFanFullSpeed = VAL_TEMPERATURE_FOUR;
            fanConfigS2.StartPWM = CalculatePwm(VAL_DUTYPOWER_DEFAULT_SILENT_START3);
            fanConfigS2.DeltaTemperature = 3;
            fanConfigS2.TargetZoneBoundary = 0;
            fanConfigS2.Slope = CalculateSlope(fanConfigS2.TemperatureLimitValueOfFanStart, fanConfigS2.StartPWM,
                                                                                        fanConfigS2.TemperatureLimitValueOfFanFullSpeed, MAX_PWM);
        }

        /// <summary>
        /// Works like the standard data-driven overload but adds only 10 points for S1's end, e.g.
        /// a picked 40 % gives 50 %.
        /// </summary>
        public void GetSilentModeProfile(ref FanSpeedDataCollection fanSpeedDatas, ref SmartGuardianFanConfig fanConfigS1, ref SmartGuardianFanConfig fanConfigS2)
        {
            int nDutyPowerPercetage = 0;
            int nLow_Temperature_Percetage = 0;
            int nMiddle_Temperature_Percetage = 0;
            int nHigh_Temperature_Percetage = 0;


            if (fanSpeedDatas.Count == 0)
            {
                nMiddle_Temperature_Percetage = VAL_DUTYPOWER_DEFAULT_SILENT_START2;//Default  
                nHigh_Temperature_Percetage = VAL_DUTYPOWER_DEFAULT_SILENT_START3;//Default 
            }
            else  //Load from Hardware
            {

                nDutyPowerPercetage = RetrieveDutyPowerPercetage(ref fanSpeedDatas);

                nLow_Temperature_Percetage = 10;
                nMiddle_Temperature_Percetage = nDutyPowerPercetage;
                nHigh_Temperature_Percetage = Math.Min(100, (nDutyPowerPercetage + nLow_Temperature_Percetage));


            }


            //Modulator 
            fanConfigS1.TemperatureLimitValueOfFanOff = VAL_TEMPERATURE_ONE;
            fanConfigS1.TemperatureLimitValueOfFanStart = VAL_TEMPERATURE_TWO;
            fanConfigS1.TemperatureLimitValueOfFanFullSpeed = VAL_TEMPERATURE_THREE;
            fanConfigS1.StartPWM = CalculatePwm(nMiddle_Temperature_Percetage);
            fanConfigS1.DeltaTemperature = 3;
            fanConfigS1.TargetZoneBoundary = 0;
            fanConfigS1.Slope = CalculateSlope(fanConfigS1.TemperatureLimitValueOfFanStart, fanConfigS1.StartPWM,
                                                                                        fanConfigS1.TemperatureLimitValueOfFanFullSpeed, CalculatePwm(nHigh_Temperature_Percetage));

            //Modulator 
            fanConfigS2.TemperatureLimitValueOfFanOff = VAL_TEMPERATURE_ONE;
            fanConfigS2.TemperatureLimitValueOfFanStart = VAL_TEMPERATURE_THREE;
            fanConfigS2.TemperatureLimitValueOfFanFullSpeed = VAL_TEMPERATURE_FOUR;
            fanConfigS2.StartPWM = CalculatePwm(nHigh_Temperature_Percetage);
            fanConfigS2.DeltaTemperature = 3;
            fanConfigS2.TargetZoneBoundary = 0;
            fanConfigS2.Slope = CalculateSlope(fanConfigS2.TemperatureLimitValueOfFanStart, fanConfigS2.StartPWM,
                                                                                        fanConfigS2.TemperatureLimitValueOfFanFullSpeed, MAX_PWM);
        }

        /// <summary>
        /// Turbo preset: 100 % from the start, so both segments start at PWM 255 and have slope 0.
        /// </summary>
        public void GetTurboModeProfile(ref SmartGuardianFanConfig fanConfigS1, ref SmartGuardianFanConfig fanConfigS2)
        {
            //Modulator 
            fanConfigS1.TemperatureLimitValueOfFanOff = VAL_TEMPERATURE_ONE;
            fanConfigS1.TemperatureLimitValueOfFanStart = VAL_TEMPERATURE_TWO;
            fanConfigS1.TemperatureLimitValueOfFanFullSpeed = VAL_TEMPERATURE_THREE;
            fanConfigS1.StartPWM = CalculatePwm(VAL_DUTYPOWER_DEFAULT_TURBO_START2);
            fanConfigS1.DeltaTemperature = 3;
            fanConfigS1.TargetZoneBoundary = 0;
            fanConfigS1.Slope = CalculateSlope(fanConfigS1.TemperatureLimitValueOfFanStart, fanConfigS1.StartPWM,
                                                                                        fanConfigS1.TemperatureLimitValueOfFanFullSpeed, CalculatePwm(VAL_DUTYPOWER_DEFAULT_TURBO_START3));

            //Modulator 
            fanConfigS2.TemperatureLimitValueOfFanOff = VAL_TEMPERATURE_ONE;
            fanConfigS2.TemperatureLimitValueOfFanStart = VAL_TEMPERATURE_THREE;
            fanConfigS2.TemperatureLimitValueOfFanFullSpeed = VAL_TEMPERATURE_FOUR;
            fanConfigS2.StartPWM = CalculatePwm(VAL_DUTYPOWER_DEFAULT_TURBO_START3);
            fanConfigS2.DeltaTemperature = 3;
            fanConfigS2.TargetZoneBoundary = 0;
            fanConfigS2.Slope = CalculateSlope(fanConfigS2.TemperatureLimitValueOfFanStart, fanConfigS2.StartPWM,
                                                                                        fanConfigS2.TemperatureLimitValueOfFanFullSpeed, MAX_PWM);
        }

        #region Auxiliary Methods

        /// <summary>
        /// Returns the slope of the line from (x1, y1) to (x2, y2), rounded to two decimals with
        /// halves away from zero. Only when all four values are 0 does it return 0 without
        /// dividing. The callers here always pass the temperature pairs 20/50 or 50/60.
        /// </summary>
        private float CalculateSlope(float x1, float y1, float x2, float y2)
        {
            float fSlope = 0.0f;
            float fSlopePoint = 0.0f;


            if (x1 == 0 && y1 == 0 && x2 == 0 && y2 == 0)
            {
                return fSlopePoint;
            }

            fSlope = (y2 - y1) / (x2 - x1);
            fSlopePoint = (float)Math.Round(fSlope, 2, MidpointRounding.AwayFromZero);



            return fSlopePoint;
        }

        /// <summary>
        /// Scales a percentage to the 0–255 PWM range and rounds halves away from zero, e.g. 40
        /// gives 102 and 100 gives 255; 0 returns 0 at once. The input should stay within 0–100 so
        /// the result fits the byte.
        /// </summary>
        private byte CalculatePwm(int dutyPowerPercetage)
        {
            double dbPwm = 0;
            double dbPercetageDutyPower = 0;
            double dbPercetage = 0;
            double dbMaxPwm = 0;
            byte nPwmValue = 0;


            if (dutyPowerPercetage == 0)
            {
                return nPwmValue;
            }

            dbPercetageDutyPower = dutyPowerPercetage;
            dbMaxPwm = (double)MAX_PWM;
            dbPercetage = 100;
            dbPwm = (dbMaxPwm / dbPercetage) * dbPercetageDutyPower;



            nPwmValue = (byte)Math.Round(dbPwm, 0, MidpointRounding.AwayFromZero);


            return nPwmValue;
        }

        /// <summary>
        /// Returns 30 when there are no samples. Otherwise it scans adjacent samples from index 3
        /// on for the first one whose RPM is at most 1000 and drops by less than 100 to the next
        /// sample. It then takes the duty percentage of the sample just before that one.
        /// </summary>
        private int RetrieveDutyPowerPercetage(ref FanSpeedDataCollection fanSpeedDatas)
        {
            int nDutyPower = 0;
            int nCountOfData = 0;
            int nConfigDataLocation = 0;
            float fDifferenceOfRotateSpeed = 0f;

            nDutyPower = 30;//Default

            //Check Fan Speed
            if (fanSpeedDatas.Count == 0)
            {
                return nDutyPower;
            }

            nCountOfData = fanSpeedDatas.Count;


            for (int i = 0; i < nCountOfData - 1; i++)
            {
                FanSpeedData fanSpeedData = fanSpeedDatas[i];
                FanSpeedData fanSpeedData_NextItem = fanSpeedDatas[i + 1];

                fDifferenceOfRotateSpeed = (fanSpeedData.RPM - fanSpeedData_NextItem.RPM);
                // Example: RPMs 2000, 1600, 1200, 900, 850 first match at i = 3, because 900 ≤
                // 1000 and 900 - 850 = 50 < 100, so sample 2 is used.
                if ((fDifferenceOfRotateSpeed < 100) && (i >= 3) && !(fanSpeedData.RPM > 1000))
                {
                    nConfigDataLocation = (i - 1);
                    break;
                }

            }

            // A match always gives 2 or more because it needs i ≥ 3, so 0 here means no match, and
            // the second-to-last sample is used instead. With a single sample Count - 2 is -1,
            // which Max clamps to sample 0.
            if (nConfigDataLocation == 0)
            {
                nConfigDataLocation = Math.Max(0, (nCountOfData - 2));
            }

            nDutyPower = (int)fanSpeedDatas[nConfigDataLocation].PwmPercetage;


            return nDutyPower;

        }

        #endregion

    }
}
