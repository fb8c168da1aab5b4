/*
 * Exercises the hardware monitor alert profile, the fan curve of three slopes, and the DDR
 * frequency text on simulated boards. The alert test compares a profile built from readings with
 * one saved and read back through new HardwareMonitorControl instances. The fan test sets a curve
 * and reads it back whole.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;

using Norrano.EnvironemntControl.CoolingDevice.Fan;
using Norrano.EnvironemntControl.HwMonitor;
using Norrano.EnvironemntControl.HwMonitor.SystemAlert;
using Norrano.EnvironemntControl.Mainboard;
using Norrano.EnvironemntControl.Sensor;
using Tests.EnvironemntControl;
using static Tests.Core.CoreTestItems;

namespace Tests.EasyTune7
{
    /// <summary>
    /// The 008 members that the windows of other versions call: the two-list alert profile, the
    /// three-slope fan curve and the DDR frequency.
    /// </summary>
    public class EnvironemntControlAdditionsTests
    {
        [Fact]
        public void TwoListAlertProfileIsMadeFromReadingsSavedAndItsScanTimeRead()
        {
            TestMachine.Start(EnvBoard.Board("0xC001") + HardwareMonitorTests.Extras);
            // Stored profiles are cleared so that the first load builds one from the readings
            // instead of finding an old one.
            EnvBoard.ClearProfiles();
            var monitor = new HardwareMonitorControl();
            var fans = new List<SystemAlertDataConfig>();
            var temperatures = new List<SystemAlertDataConfig>();
            int noProfile = -1, cycle = -1, saved = -1;

            // With no profile yet, the scan time read is 3.
            monitor.GetCycleDetectionTime(ref noProfile);
            monitor.Initialize(HardwareMonitorSourceTypes.HwRegister);
            monitor.LoadAlertConfig(ref cycle, ref fans, ref temperatures);
            // The built profile is captured as text before the lists change, because the same
            // lists are saved and then filled again by the last load.
            string made = string.Format("{0} {1} | {2}", cycle, string.Join(" ", fans.Select(f => f.CurrentLimitValue)), string.Join(" ", temperatures.Select(t => t.CurrentLimitValue)));
            fans[1].CurrentLimitValue = 2000;
            temperatures[0].EnableAudio = true;
            // The saved scan time of 0 is expected back both from GetCycleDetectionTime and from
            // the reload, each on a fresh control.
            monitor.SaveAlertConfig(0, ref fans, ref temperatures);
            new HardwareMonitorControl().GetCycleDetectionTime(ref saved);
            new HardwareMonitorControl().LoadAlertConfig(ref cycle, ref fans, ref temperatures);

            Assert.Equal("3 1500 1500 1500 1500 | 40 40 40", made);
            Assert.Equal(new[] { 3, 0, 0 }, new[] { noProfile, saved, cycle });
            Assert.Equal("2000 True", fans[1].CurrentLimitValue + " " + temperatures[0].EnableAudio);
        }

        [Fact]
        public void ThreeSlopesAreSetAsOneCurveInOrder()
        {
            TestMachine.Start(EnvBoard.Board("0xA001") + EnvBoard.SecondChip);
            var fanControl = new FanControl();
            var slope1 = new SmartGuardianFanConfig { TemperatureLimitValueOfFanStart = 30, TemperatureLimitValueOfFanFullSpeed = 50, StartPWM = 40, Slope = 2.5f };
            var slope2 = new SmartGuardianFanConfig { TemperatureLimitValueOfFanStart = 50, TemperatureLimitValueOfFanFullSpeed = 70, StartPWM = 90, Slope = 3f };
            var slope3 = new SmartGuardianFanConfig { TemperatureLimitValueOfFanStart = 70, TemperatureLimitValueOfFanFullSpeed = 80, StartPWM = 150, Slope = 4f };
            var curve = new SmartGuardianFanConfigCollection();

            // All three slopes go to fan 0 in one call and come back as one collection in the
            // order given; the Slope values are not checked.
            fanControl.SetProtectValue(0, false, ref slope1, ref slope2, ref slope3);
            fanControl.GetProtectValue(0, ref curve);

            Assert.Equal(new[] { "30-50 40", "50-70 90", "70-80 150" }, curve.Select(s => string.Format("{0}-{1} {2}", s.TemperatureLimitValueOfFanStart, s.TemperatureLimitValueOfFanFullSpeed, s.StartPWM)));
        }

        [Fact]
        public void DdrFrequencyIsBclkTimesTheMemoryRatioWithoutSmiSensors()
        {
            TestMachine.Start(EnvBoard.Board("0") + Item(9, 0, 1600, 800, 3200, 100, 100, defaultValue: 1333));
            string ddr;

            // The expected 1600 is the item's current value, not its 1333 default.
            new SystemInfoControl().GetDDRCurrentFrequency(out ddr);

            Assert.Equal("1600.00 MHZ", ddr);
        }
    }
}
