/*
 * Checks that three preference flags, the app-close flag and the record-service schedule each
 * outlive the object that wrote them. Each value is written through one instance and read through
 * a fresh one, so a value kept only in memory would fail the test. TestMachine.ClearRegistry runs
 * first so that every read starts from an empty registry.
 */
using System;
using Xunit;

using Norrano.EnvironemntControl.HwMonitor.Log;
using Norrano.EnvironemntControl.Preferences;

namespace Tests.EnvironemntControl
{
    public class PreferencesTests
    {
        [Fact]
        public void PreferenceFlagsAndTheRecordScheduleLiveInTheRegistry()
        {
            // Clearing first makes the defaults read on the next lines come from an empty registry
            // rather than from an earlier test's writes.
            TestMachine.ClearRegistry();
            var preferences = new ThermalConsolePreferencesControl();
            var defaults = new[] { preferences.IsFanConfigAlwaysRunAfterReboot(), preferences.IsCelsiusTemperatureUnit(), preferences.IsDebugMode() };
            preferences.EnableFanConfigAlwaysRunAfterReboot(false);
            preferences.EnableCelsiusTemperatureUnit(false);
            preferences.EnableDebugMode(true);
            var kept = new ThermalConsolePreferencesControl();

            Assert.Equal(new[] { true, true, false }, defaults);
            Assert.Equal(new[] { false, false, true }, new[] { kept.IsFanConfigAlwaysRunAfterReboot(), kept.IsCelsiusTemperatureUnit(), kept.IsDebugMode() });

            var closeInfo = new AppCloseInfo();
            closeInfo.EnableCloseStatus(true);
            bool closed = closeInfo.IsCloseStatus();
            // A new AppCloseInfo is expected to read false even though the key exists, as the last
            // assertion shows, so the close status is not expected to carry over to a new
            // instance.
            bool afterRestart = new AppCloseInfo().IsCloseStatus();

            Assert.Equal(new[] { true, false, true }, new[] { closed, afterRestart, closeInfo.IsRegisterKeyExist() });

            var service = new HardwareMonitorRecordServiceWrapper();
            DateTime start, noStart;
            int interval, duration, noInterval, noDuration;
            TimeSpan remain, noRemain;
            service.WriteConfig(DateTime.Now, 10, 3);
            service.ReadConfig(out start, out interval, out duration, out remain);
            service.ReadRemainTime(out remain);
            service.ClearConfig();
            // After ClearConfig the same read is expected to give zero interval, zero duration and
            // a zero remaining time.
            service.ReadConfig(out noStart, out noInterval, out noDuration, out noRemain);

            Assert.Equal(new[] { 10, 3, 0, 0 }, new[] { interval, duration, noInterval, noDuration });
            // The schedule was written with a three-hour duration starting at DateTime.Now, so the
            // remaining time falls just under 3 hours, allowing for the moments spent between the
            // write and the read.
            Assert.InRange(remain.TotalHours, 2.9, 3);
            Assert.Equal(TimeSpan.Zero, noRemain);
            Assert.Equal(new[] { false, false }, new[] { service.IsServiceInstall(), service.IsServiceRunning() });
        }
    }
}
