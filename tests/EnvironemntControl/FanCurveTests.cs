/*
 * Checks the default smart-fan curves of FanControlProfileModulator, which returns two segments,
 * and of FanControlProfileModulatorEx, which returns three per level, with and without calibration
 * data. Each curve prints as start-full, start PWM and slope. In every expected string, the slope
 * is the rise from a segment's start PWM to the next segment's start PWM, or to 255 for the last
 * segment, divided by the segment's width.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;

using Norrano.EnvironemntControl.CoolingDevice.Fan;
using Norrano.EnvironemntControl.Sensor;

namespace Tests.EnvironemntControl
{
    public class FanCurveTests
    {
        /// <summary>
        /// Joins the curves with bars, leaving out the off temperature.
        /// </summary>
        private static string Text(params SmartGuardianFanConfig[] configs)
        {
            return string.Join(" | ", configs.Select(c => string.Format("{0}-{1} {2} {3}", c.TemperatureLimitValueOfFanStart, c.TemperatureLimitValueOfFanFullSpeed, c.StartPWM, c.Slope)));
        }

        [Fact]
        public void DefaultCurvesFollowTheLevelAndTheCalibrationData()
        {
            var modulator = new FanControlProfileModulator();
            var modulatorEx = new FanControlProfileModulatorEx();
            var calibration = new FanSpeedDataCollection();
            // Groups the flat list by index / 2, so each pair gives a percentage and its RPM: 20
            // percent at 500 RPM, up to 70 percent at 880 RPM.
            foreach (var point in new[] { 20, 500, 30, 700, 40, 800, 50, 850, 60, 870, 70, 880 }.Select((v, i) => new { v, i }).GroupBy(p => p.i / 2))
            {
                calibration.Add(new FanSpeedData { PwmPercetage = point.First().v, RPM = point.Last().v });
            }
            var results = new List<string>();
            var s1 = new SmartGuardianFanConfig();
            var s2 = new SmartGuardianFanConfig();
            var curves = new SmartGuardianFanConfigCollection();

            // Without data, standard starts at 77 and reaches 127 at 50 degrees, a slope of (127 -
            // 77) / 30 = 1.67. It then climbs to 255 over ten degrees, 128 / 10 = 12.8. Turbo pins
            // both segments at 255 with slope 0.
            modulator.GetStandardModeProfile(ref s1, ref s2);
            results.Add(Text(s1, s2));
            modulator.GetSilentModeProfile(ref s1, ref s2);
            results.Add(Text(s1, s2));
            modulator.GetTurboModeProfile(ref s1, ref s2);
            results.Add(Text(s1, s2));
            // With the calibration points, the start PWMs move up, for example standard from 77
            // and 127 to 102 and 153, and the slopes follow: (153 - 102) / 30 = 1.7.
            modulator.GetStandardModeProfile(ref calibration, ref s1, ref s2);
            results.Add(Text(s1, s2));
            modulator.GetSilentModeProfile(ref calibration, ref s1, ref s2);
            results.Add(Text(s1, s2));
            modulatorEx.GetProfile(SmartFanLevels.Performance, ref curves);
            results.Add(Text(curves.ToArray()));
            // Calibrated Performance spreads 102 to 255 evenly: 51 per 20-degree segment, a slope
            // of 2.55 each.
            modulatorEx.GetProfile(SmartFanLevels.Performance, ref calibration, ref curves);
            results.Add(Text(curves.ToArray()));
            modulatorEx.GetProfile(SmartFanLevels.Silent, ref calibration, ref curves);
            results.Add(Text(curves.ToArray()));
            modulatorEx.GetProfile(SmartFanLevels.Extreme, ref curves);
            results.Add(Text(curves.ToArray()));
            modulatorEx.GetProfile(SmartFanLevels.Standard, ref calibration, ref curves);
            results.Add(Text(curves.ToArray()));

            Assert.Equal(new[]
            {
                "20-50 77 1.67 | 50-60 127 12.8",
                "20-50 77 0.83 | 50-60 102 15.3",
                "20-50 255 0 | 50-60 255 0",
                "20-50 102 1.7 | 50-60 153 10.2",
                "20-50 102 0.83 | 50-60 127 12.8",
                "20-40 77 2.5 | 40-60 127 2.6 | 60-80 179 3.8",
                "20-40 102 2.55 | 40-60 153 2.55 | 60-80 204 2.55",
                "20-40 102 0.75 | 40-60 117 0.8 | 60-80 133 6.1",
                "20-40 255 0 | 40-60 255 0 | 60-80 255 0",
                "20-40 102 1.25 | 40-60 127 1.3 | 60-80 153 5.1",
            }, results);
        }

        /// <summary>
        /// Calibration points from 70 to 100 percent, with 100 repeated, would otherwise push
        /// curves past full speed. The assertions show that the second standard segment and every
        /// silent segment stop at 255. A single calibration point still yields three segments.
        /// Passing the same config as both outputs is a call that must not throw.
        /// </summary>
        [Fact]
        public void CurvesNeverPassFullSpeedAndOnePointIsEnough()
        {
            var modulator = new FanControlProfileModulator();
            var modulatorEx = new FanControlProfileModulatorEx();
            var fast = new FanSpeedDataCollection();
            foreach (int percent in new[] { 70, 80, 90, 100, 100 })
            {
                fast.Add(new FanSpeedData { PwmPercetage = percent, RPM = 1000 + 10 * percent });
            }
            var single = new FanSpeedDataCollection { new FanSpeedData { PwmPercetage = 50, RPM = 900 } };
            var s1 = new SmartGuardianFanConfig();
            var s2 = new SmartGuardianFanConfig();
            var silent = new SmartGuardianFanConfigCollection();
            var curves = new SmartGuardianFanConfigCollection();

            modulator.GetStandardModeProfile(ref fast, ref s1, ref s2);
            modulatorEx.GetProfile(SmartFanLevels.Silent, ref fast, ref silent);
            modulatorEx.GetProfile(SmartFanLevels.Performance, ref single, ref curves);
            modulator.GetStandardModeProfile(ref single, ref s1, ref s1);

            Assert.Equal(new[] { "255", "255 255 255", "3" }, new[] { s2.StartPWM.ToString(), string.Join(" ", silent.Select(c => c.StartPWM)), curves.Count.ToString() });
        }
    }
}
