/*
 * Tests HardwareMonitorControl on the simulated board in two source modes. Register mode reads the
 * environment controller, the CPU frequencies and the RAPL energy counters; SMI mode reads the
 * Sensor elements in Extras. The tests also round-trip readings through XML, check the zero search
 * of AnalyzeHardwareMonitorData, and read an H2RAM board whose second chip supplies some fans and
 * a voltage. Summary renders readings as type, UUID, title, value and unit, and LogTests reuses
 * it.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using Xunit;

using Norrano.EnvironemntControl.HwMonitor;
using Norrano.NativeStructure;
using static Tests.Core.CoreTestItems;

namespace Tests.EnvironemntControl
{
    public class HardwareMonitorTests
    {
        /// <summary>
        /// Three SMI sensors, the DDR ratio item (16) and the RAPL registers: energy unit 1/16384 J.
        /// </summary>
        public static readonly string Extras = "<Sensor DeviceUUID='2' Type='Voltage' Title='CPU Vcore' Value='1150' Resolution='1000'/>"
            + "<Sensor DeviceUUID='1' Type='Fan' Title='CPU Fan' Value='1500' Resolution='1'/>"
            + "<Sensor DeviceUUID='3' Type='Temperature' Title='System' Value='400' Resolution='10'/>"
            + Item(9, 0, 1600, 800, 3200, 100, 100, defaultValue: 1333)
            + "<Msr><Reg Index='0x606' Value='0xA0E03'/><Reg Index='0x611' Value='0x1000'/><Reg Index='0x619' Value='0x1000'/>"
            + "<Reg Index='0x639' Value='0x1000'/><Reg Index='0x641' Value='0x1000'/></Msr>";

        /// <summary>
        /// The seven register voltages, shared by the full read and the voltage-only read.
        /// </summary>
        private const string VoltageSummary = "Voltage 0 CPU=1.2 V, Voltage 1 +3.3V=3.3046 V, Voltage 2 +12V=12.024 V, Voltage 3 +5V=5.01 V, "
            + "Voltage 4 CPU VAXG=0.96 V, Voltage 5 CPU VRIN=1.08 V, Voltage 6 DRAM Voltage=1.32 V";

        public static string Summary(HardwareMonitoredDataCollection datas)
        {
            return string.Join(", ", datas.Select(d => string.Format("{0} {1} {2}={3} {4}", d.Type, d.DeviceUUID, d.Title, d.Value, d.Unit)));
        }

        /// <summary>
        /// The first two reads, with false, return four power readings and no frequencies. The
        /// state's package energy counter 0x611 is then raised from 0x1000 to 0x201000 and saved.
        /// After a one-second sleep, the next read turns the difference into power: 0x200000 units
        /// of 1/16384 J are 128 J, about 128 W over one second. The range 100 to 130 allows for the
        /// interval running long.
        /// </summary>
        [Fact]
        public void MonitorReadsRegistersOrSmiWithFrequenciesAndEnergy()
        {
            TestMachine.Start(EnvBoard.Board("0xC001") + Extras);
            var register = new HardwareMonitorControl();
            var smi = new HardwareMonitorControl();
            var all = new HardwareMonitoredDataCollection();
            var voltages = new HardwareMonitoredDataCollection();
            var smiDatas = new HardwareMonitoredDataCollection();
            var registerEnergy = new HardwareMonitoredDataCollection();
            var smiEnergy = new HardwareMonitoredDataCollection();

            register.Initialize(HardwareMonitorSourceTypes.HwRegister, false);
            smi.Initialize(HardwareMonitorSourceTypes.SMI);
            register.GetCurrentMonitoredData(ref registerEnergy, false);
            smi.GetCurrentMonitoredData(ref smiEnergy, false);
            register.GetCurrentMonitoredData(ref all);
            XElement state = TestMachine.State;
            state.Element("Msr").Elements("Reg").Single(r => DeviceState.Number(r, "Index") == 0x611).SetAttributeValue("Value", "0x201000");
            state.Save(DeviceState.FilePath);
            Thread.Sleep(1000);
            register.GetCurrentMonitoredData(ref all);
            register.GetCurrentMonitoredData(SensorTypes.Voltage, ref voltages);
            smi.GetCurrentMonitoredData(ref smiDatas, true, false);

            // Power values depend on timing, so they are taken out and checked by title, UUID and
            // range. The rest is left to an exact string compare.
            var energy = all.Where(d => d.Type == SensorTypes.Power).ToList();
            foreach (var item in energy)
            {
                all.Remove(item);
            }

            Assert.Equal("Fan 0 CPU FAN=1500 RPM, Fan 1 SYSTEM FAN 1=1000 RPM, Fan 2 SYSTEM FAN 2=900 RPM, Fan 3 SYSTEM FAN 3=1350 RPM, "
                + "Temperature 0 SYSTEM=40 \u2103, Temperature 1 CPU=45 \u2103, Temperature 2 CPU=50 \u2103, " + VoltageSummary + ", "
                + "Frequency 1001 CPU=4000 MHZ, Frequency 1002 BCLK=100 MHZ, Frequency 1003 Multipilier=40 , Frequency 1004 DDR=1600 MHZ", Summary(all));
            Assert.Equal(VoltageSummary, Summary(voltages));
            Assert.Equal(new[] { "0 4", "0 4" }, new[] { registerEnergy, smiEnergy }.Select(d => d.Count(e => e.Type == SensorTypes.Frequency) + " " + d.Count(e => e.Type == SensorTypes.Power)));
            Assert.Equal("CPU Package 1005 W, CPU DRAM 1006 W, CPU Cores 1007 W, CPU Graphics 1008 W", string.Join(", ", energy.Select(d => d.Title + " " + d.DeviceUUID + " " + d.Unit)));
            Assert.InRange(energy[0].Value, 100f, 130f);
            // The SMI read lists the Sensor elements with their own UUIDs and titles, scaled by
            // Resolution (1150 / 1000 = 1.15 V, 400 / 10 = 40), followed by the same four
            // frequencies.
            Assert.Equal("Fan 1 CPU Fan=1500 RPM, Voltage 2 CPU Vcore=1.15 V, Temperature 3 System=40 \u2103, Frequency 1001 CPU=4000 MHZ, "
                + "Frequency 1002 BCLK=100 MHZ, Frequency 1003 Multipilier=40 , Frequency 1004 DDR=1600 MHZ", Summary(smiDatas));
            Assert.Equal(new[] { HardwareMonitorSourceTypes.HwRegister, HardwareMonitorSourceTypes.SMI }, new[] { register.SourceType, smi.SourceType });
        }
        /// <summary>
        /// SaveXML and LoadXML round-trip the readings, including DetectionTime, and
        /// ConvertToXmlFormat yields one titled element per reading. IsAnyZero reports the zero fan
        /// and the zero temperature but no zero voltage, because +3.3V reads 3.3046.
        /// </summary>
        [Fact]
        public void SnapshotsRoundTripThroughXmlAndZeroReadingsAreFound()
        {
            string path = System.IO.Path.GetTempFileName();
            var control = new HardwareMonitorControl();
            var datas = new HardwareMonitoredDataCollection
            {
                new HardwareMonitoredData { Type = SensorTypes.Fan, DeviceUUID = 0, Title = "CPU FAN", Value = 0, Unit = "RPM" },
                new HardwareMonitoredData { Type = SensorTypes.Voltage, DeviceUUID = 1, Title = "+3.3V", Value = 3.3046f, Unit = "V" },
                new HardwareMonitoredData { Type = SensorTypes.Temperature, DeviceUUID = 2, Title = "CPU", Value = 0, Unit = "C" },
            };
            var loaded = new HardwareMonitoredDataCollection();
            bool voltageZero, temperatureZero, fanZero, anyVoltageZero;
            string xml;

            control.SaveXML(path, ref datas);
            control.LoadXML(path, ref loaded);
            control.ConvertToXmlFormat(ref datas, out xml);
            AnalyzeHardwareMonitorData.IsAnyZero(ref datas, out voltageZero, out temperatureZero);
            AnalyzeHardwareMonitorData.IsAnyZero(SensorTypes.Fan, ref datas, out fanZero);
            AnalyzeHardwareMonitorData.IsAnyZero(SensorTypes.Voltage, ref datas, out anyVoltageZero);

            Assert.Equal(Summary(datas), Summary(loaded));
            Assert.Equal(datas[1].DetectionTime, loaded[1].DetectionTime);
            Assert.Equal(3, XElement.Parse(xml).Elements().Count(e => (string)e.Element("Title") != null));
            Assert.Equal(new[] { false, true, true, false }, new[] { voltageZero, temperatureZero, fanZero, anyVoltageZero });
        }
        /// <summary>
        /// On the A-group board, the first two fans come from the second chip (1350 and 1125 RPM)
        /// and System fan 1 reads 0. Fans 2 to 5 are the first chip's four tachometers. The eighth
        /// voltage, VCCIOA, is the second chip's VIN5 at 1.2 V.
        /// </summary>
        [Fact]
        public void H2RamBoardReadsItsFirstFansAndLastVoltageFromTheSecondChip()
        {
            TestMachine.Start(EnvBoard.Board("0xA001") + EnvBoard.SecondChip);
            var control = new HardwareMonitorControl();
            var fans = new HardwareMonitoredDataCollection();
            var voltages = new HardwareMonitoredDataCollection();

            control.Initialize(HardwareMonitorSourceTypes.HwRegister, false);
            control.GetCurrentMonitoredData(SensorTypes.Fan, ref fans);
            control.GetCurrentMonitoredData(SensorTypes.Voltage, ref voltages);

            Assert.Equal("CPU fan=1350 CPU OPT=1125 System fan 1=0 System fan 2=1500 System fan 3=1000 System fan 4=900 System fan 5=1350",
                string.Join(" ", fans.Select(f => f.Title + "=" + f.Value)));
            Assert.Equal("8 VCCIOA 1.2", string.Join(" ", voltages.Count, voltages[7].Title, voltages[7].Value));
        }
    }
}
