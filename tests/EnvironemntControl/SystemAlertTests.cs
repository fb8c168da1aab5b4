/*
 * Tests the alert profile manager and the converter that moves alert limits between stored configs
 * and screen models. The first test takes the manager through a full cycle on a simulated board:
 * defaults built from live readings, an edited limit saved, a reload through the older manager,
 * limits renewed from current readings and the profile recreated. The second test works only on
 * hand-built configs and checks option lists, number fields, Celsius–Fahrenheit conversion and
 * writing back to the stored configs.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;

using Norrano.EnvironemntControl.HwMonitor;
using Norrano.EnvironemntControl.HwMonitor.SystemAlert;

namespace Tests.EnvironemntControl
{
    public class SystemAlertTests
    {
        /// <summary>
        /// Joins each config's current limit with spaces, giving compact strings such as "1500 1000
        /// 900 1350" that one assertion can compare.
        /// </summary>
        private static string Limits(List<SystemAlertDataConfig> configs)
        {
            return string.Join(" ", configs.Select(c => c.CurrentLimitValue));
        }

        [Fact]
        public void AlertProfileIsBuiltFromLiveReadingsSavedRenewedAndRecreated()
        {
            TestMachine.Start(EnvBoard.Board("0xC001") + HardwareMonitorTests.Extras);
            // With saved profiles removed, LoadAlertConfig is expected to start from defaults:
            // cycle 3, fans at 1500 and temperatures at 40.
            EnvBoard.ClearProfiles();
            var manager = new SystemAlertDataConfigManagerEx();
            int cycle = 0, savedCycle = 0, recreatedCycle = 0;
            var frequencies = new List<SystemAlertDataConfig>();
            var voltages = new List<SystemAlertDataConfig>();
            var fans = new List<SystemAlertDataConfig>();
            var temperatures = new List<SystemAlertDataConfig>();
            var powers = new List<SystemAlertDataConfig>();

            manager.LoadAlertConfig(ref cycle, ref frequencies, ref voltages, ref fans, ref temperatures);
            string defaults = string.Format("{0} {1}/{2}/{3}/{4} {5} | {6}", cycle, frequencies.Count, voltages.Count, fans.Count, temperatures.Count, Limits(fans), Limits(temperatures));
            fans[0].CurrentLimitValue = 2000;
            manager.SaveAlertConfig(5, ref frequencies, ref voltages, ref fans, ref temperatures);
            manager.GetCycleDetectionTime(ref savedCycle);
            // The older manager, which loads only fans and temperatures, reads the same stored
            // profile, so the fan limit of 2000 set before saving shows that the edit reached
            // storage.
            new SystemAlertDataConfigManager().LoadAlertConfig(ref cycle, ref fans, ref temperatures);
            string saved = Limits(fans);
            // Renewing replaces the uniform defaults with limits that follow the current readings.
            // Fans become 1500 1000 900 1350 and temperatures 40 45 50, so the first fan's saved
            // 2000 is not kept.
            manager.RenewSensorDataInAlertConfig(ref fans, ref temperatures);
            string renewed = Limits(fans) + " | " + Limits(temperatures);
            // Recreating goes back to the default cycle of 3 and a first fan limit of 1500. The
            // six-list load also fills a power list, which is expected to have four entries.
            manager.CreateAlertConfig();
            manager.LoadAlertConfig(ref recreatedCycle, ref frequencies, ref voltages, ref fans, ref temperatures, ref powers);

            Assert.Equal("3 4/7/4/3 1500 1500 1500 1500 | 40 40 40", defaults);
            Assert.Equal(new[] { 5, 3 }, new[] { savedCycle, recreatedCycle });
            Assert.Equal("2000 1500 1500 1500", saved);
            Assert.Equal("1500 1000 900 1350 | 40 45 50", renewed);
            Assert.Equal("1500 4", Limits(fans).Split(' ')[0] + " " + powers.Count);
        }
        [Fact]
        public void ConverterMovesAlertSettingsToAndFromTheScreenModels()
        {
            var fan = new SystemAlertDataConfig { Title = "CPU FAN", DeviceUUID = 0, Type = SensorTypes.Fan, CurrentLimitValue = 1500, Unit = "RPM" };
            // The fan range runs from 600 to 10000 in steps of 100, so the options list has (10000
            // − 600) / 100 + 1 = 95 entries and 1500 sits at index (1500 − 600) / 100 = 9.
            fan.LimitValueRange = new Norrano.EnvironemntControl.DataStructure.TuningValueRange { BaseValue = 600, MaximumValue = 10000, Increment = 100, Precision = 1 };
            var temperature = new SystemAlertDataConfig { Title = "CPU", DeviceUUID = 2, Type = SensorTypes.Temperature, CurrentLimitValue = 40, Unit = "\u2103" };
            // The temperature is stored in Celsius, with range 0 to 100 and step 1, so a limit of
            // 40 is at index 40.
            temperature.LimitValueRange = new Norrano.EnvironemntControl.DataStructure.TuningValueRange { BaseValue = 0, MaximumValue = 100, Increment = 1, Precision = 1 };
            var stored = new List<SystemAlertDataConfig> { fan, temperature };
            var converter = new SystemAlertDataConfigConverter();
            var options = new ControlSystemAlertDataConfigCollection();
            var numbers = new ControlSystemAlertDataConfigCollectionEx();
            var fahrenheit = new ControlSystemAlertDataConfigCollectionEx();
            var celsiusNumbers = new ControlSystemAlertDataConfigCollectionEx();
            var volt = new SystemAlertDataConfig { Title = "Vcore", DeviceUUID = 5, Type = SensorTypes.Voltage, CurrentLimitValue = 850, Unit = "V" };
            volt.LimitValueRange = new Norrano.EnvironemntControl.DataStructure.TuningValueRange { BaseValue = 0, MaximumValue = 1000, Increment = 10, Precision = 10 };
            var voltages = new List<SystemAlertDataConfig> { volt };
            var voltNumbers = new ControlSystemAlertDataConfigCollectionEx();

            converter.ToControlConfigData(ref stored, ref options);
            string optionText = string.Format("{0} {1} {2} {3}", options[0].Parameters.Count, options[0].CurrentIndex, options[0].Parameters[9], options[1].CurrentIndex);
            // Index 14 is 600 + 14 × 100 = 2000, which the number model reads back as
            // CurrentLimitValue 2000 after the save.
            options[0].CurrentIndex = 14;
            converter.ToSaveTunningConfigData(ref options, ref stored);
            converter.ToControlConfigData(ref stored, ref numbers);
            string numberText = string.Format("{0} {1} {2}", numbers[0].CurrentLimitValue, numbers[1].MaximumValue, numbers[1].IncrementValue);
            // With false, the temperature is shown in Fahrenheit: 40 × 9 / 5 + 32 = 104, and the
            // range 0 to 100 becomes 32 to 212.
            converter.ToControlConfigData(ref stored, ref fahrenheit, false);
            string fahrenheitText = string.Format("{0} {1}-{2} {3}", fahrenheit[1].CurrentLimitValue, fahrenheit[1].MinimumValue, fahrenheit[1].MaximumValue, fahrenheit[1].Unit);
            // With true, the value, range and unit stay in Celsius.
            converter.ToControlConfigData(ref stored, ref celsiusNumbers, true);
            string celsiusText = string.Format("{0} {1}-{2} {3}", celsiusNumbers[1].CurrentLimitValue, celsiusNumbers[1].MinimumValue, celsiusNumbers[1].MaximumValue, celsiusNumbers[1].Unit);
            fahrenheit[1].CurrentLimitValue = 122;
            // Saving 122 °F converts back to (122 − 32) × 5 / 9 = 50 °C in the stored config.
            converter.ToSaveTunningConfigData4Temperature(ref fahrenheit, ref stored);
            float celsius = temperature.CurrentLimitValue;
            numbers[0].CurrentLimitValue = 2500;
            numbers[0].DisplayItem = false;
            // Both the new limit of 2500 and the cleared DisplayItem reach the stored fan config
            // through this save.
            converter.ToSaveTunningConfigData(ref numbers, ref stored);
            converter.ToControlConfigData(ref voltages, ref voltNumbers);
            // The voltage round trip uses precision 10 and step 10 and is expected to leave 850
            // unchanged, so converting to the number model and back must not rescale the value.
            converter.ToSaveTunningConfigData(ref voltNumbers, ref voltages);

            Assert.Equal("95 9 1500 RPM 40", optionText);
            Assert.Equal(new[] { 14, 14 }, new[] { options[0].ActiveIndex, options[0].CurrentIndex });
            Assert.Equal("104 32-212 \u2109", fahrenheitText);
            Assert.Equal("40 0-100 \u2103", celsiusText);
            Assert.Equal(850f, volt.CurrentLimitValue);
            Assert.Equal("2000 100 1", numberText);
            Assert.Equal(new object[] { 2500f, false, 50f }, new object[] { fan.CurrentLimitValue, fan.DisplayItem, celsius });
        }
    }
}
