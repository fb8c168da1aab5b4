/*
 * Tests FanControl and FanSwitchControl against simulated boards built by EnvBoard. Each test
 * starts the test machine with a device state and then creates the control, so the control works
 * against that board. It then calls the control's methods and compares the results with values
 * traced from the fixture registers, the H2RAM memory, or the files and registry entries the
 * control keeps. Readings are checked through the same control, while EnvBoard.Register and
 * EnvBoard.Memory show what was written back to the state. Tests that use profiles first clear the
 * Profile and Log folders, so files from earlier runs cannot change the outcome.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Xunit;

using Norrano.EnvironemntControl.CoolingDevice.Fan;
using Norrano.EnvironemntControl.Sensor;
using Norrano.WinRegistry;

namespace Tests.EnvironemntControl
{
    public class FanControlTests
    {
        /// <summary>
        /// Reads the private m_fanMgr field by reflection and returns its runtime type name, so the
        /// tests can see which regulator FanControl chose. If the field is renamed, GetField
        /// returns null and the call throws.
        /// </summary>
        private static string Regulator(FanControl fanControl)
        {
            return typeof(FanControl).GetField("m_fanMgr", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(fanControl).GetType().Name;
        }

        /// <summary>
        /// The six boards differ only in group, CPU signature, chip ID or tachometer registers.
        /// Groups 0xC001 and 0xA001 choose FanRegulatorEx2, with HealthId equal to the group. Group
        /// 0 chooses FanRegulatorEx on signature 0x306C3 and FanRegulator on 0x206A7. The AMD board
        /// with chip 8728 chooses FanRegulatorEx3 with three controls. The register overrides cut
        /// the board down to one control and one fan.
        /// </summary>
        [Fact]
        public void FanControlPicksTheRegulatorByVendorSignatureAndGroup()
        {
            var results = new List<string>();
            foreach (string state in new[]
            {
                EnvBoard.Board("0xC001"),
                EnvBoard.Board("0"),
                EnvBoard.Board("0", cpu: EnvBoard.IntelCpu.Replace("0x306C3", "0x206A7")),
                EnvBoard.Board("0", cpu: EnvBoard.AmdCpu, chipId: "87 28"),
                EnvBoard.Board("0", "13=72 0C=00", cpu: EnvBoard.IntelCpu.Replace("0x306C3", "0x206A7")),
                EnvBoard.Board("0xA001", "0C=30"),
            })
            {
                // The state is started before FanControl is constructed, so each new instance sees
                // this board.
                TestMachine.Start(state);
                FanControl fanControl = new FanControl();
                // Each row holds regulator, support, controls/fans/temperatures, maximum PWM and
                // HealthId in hex, so group 0xC001 prints as C001.
                results.Add(string.Format("{0} {1} {2}/{3}/{4} {5} {6:X}", Regulator(fanControl), fanControl.Support,
                    fanControl.FanControlCount, fanControl.FanCount, fanControl.TemperatureCount, fanControl.MaxPwmValue, (int)fanControl.HealthId));
            }

            Assert.Equal(new[]
            {
                "FanRegulatorEx2 True 4/4/3 255 C001",
                "FanRegulatorEx True 4/5/3 255 0",
                "FanRegulator True 4/5/3 255 0",
                "FanRegulatorEx3 True 3/4/3 255 0",
                "FanRegulator True 1/1/3 255 0",
                "FanRegulatorEx2 True 4/4/3 255 A001",
            }, results);
        }
        /// <summary>
        /// The ec pairs 0E=00 19=00 are placed before the defaults, and the assertions show they
        /// take effect. The second tachometer, 1000 RPM by default, reads 0 and IsFanStop(1) is
        /// true, while the others keep 1500, 900 and 1350 RPM. Fan and temperature indexes are
        /// zero-based: fan 2 is the third tachometer at 900 RPM, and temperature 2 is TMPIN3 at 50
        /// degrees.
        /// </summary>
        [Fact]
        public void FanReadingsComeFromTheChipRegisters()
        {
            TestMachine.Start(EnvBoard.Board("0xC001", "0E=00 19=00"));
            FanControl fanControl = new FanControl();
            float cpuFan, fan2, temperature;
            string fanName, controlName, temperatureName;
            var temperatures = new List<float>();
            var fans = new List<float>();

            fanControl.GetCpuFanSpeed(out cpuFan);
            fanControl.GetFanSpeed(2, out fan2);
            fanControl.GetTemperature(2, out temperature);
            fanControl.GetHardwareMonitorDatas(ref temperatures, ref fans);
            fanControl.GetFanDisplayName(3, out fanName);
            fanControl.GetFanControlDisplayName(0, out controlName);
            fanControl.GetTemperatureDisplayName(1, out temperatureName);

            Assert.Equal(new[] { 1500f, 900f, 50f }, new[] { cpuFan, fan2, temperature });
            Assert.Equal(new[] { true, false }, new[] { fanControl.IsFanStop(1), fanControl.IsFanStop(0) });
            Assert.Equal(new[] { 40f, 45f, 50f }, temperatures);
            Assert.Equal(new[] { 1500f, 0f, 900f, 1350f }, fans);
            Assert.Equal(new[] { "SYSTEM FAN 3", "CPU FAN", "CPU" }, new[] { fanName, controlName, temperatureName });
        }
        /// <summary>
        /// Builds a one-segment curve. The off temperature is not set here, and the read-backs show
        /// it as 0. Every curve the tests write uses a DeltaTemperature of 2.
        /// </summary>
        private static SmartGuardianFanConfig Curve(byte start, byte full, byte pwm, float slope)
        {
            return new SmartGuardianFanConfig { TemperatureLimitValueOfFanStart = start, TemperatureLimitValueOfFanFullSpeed = full, StartPWM = pwm, Slope = slope, DeltaTemperature = 2 };
        }

        /// <summary>
        /// Prints off-start-full temperatures, then start PWM and slope, the form the expected
        /// strings use.
        /// </summary>
        private static string Text(SmartGuardianFanConfig c)
        {
            return string.Format("{0}-{1}-{2} {3} {4}", c.TemperatureLimitValueOfFanOff, c.TemperatureLimitValueOfFanStart, c.TemperatureLimitValueOfFanFullSpeed, c.StartPWM, c.Slope);
        }

        /// <summary>
        /// The overloads choose which curve of the collection goes to a control. The plain call and
        /// the call with true write the first curve; index 1, with or without false, writes the
        /// second. Writing the single curve to control 0 reads back as three segments.
        /// GetSlopeIndex(80) returns 2 because 80 falls in the third segment, 79 to 83.
        /// </summary>
        [Fact]
        public void ProtectValuesAreWrittenToAndReadFromTheSmartGuardianRegisters()
        {
            TestMachine.Start(EnvBoard.Board("0xC001"));
            FanControl fanControl = new FanControl();
            var curves = new SmartGuardianFanConfigCollection { Curve(30, 60, 40, 2.5f), Curve(35, 65, 80, 1.5f) };
            var single = Curve(45, 75, 90, 4f);
            var read = new SmartGuardianFanConfig();
            var readCurves = new SmartGuardianFanConfigCollection();
            var results = new List<string>();
            int slopeIndex = -1;

            fanControl.SetProtectValue(1, ref curves);
            fanControl.GetProtectValue(1, ref read);
            results.Add(Text(read));
            fanControl.SetProtectValue(2, 1, ref curves);
            fanControl.GetProtectValue(2, ref read);
            results.Add(Text(read));
            fanControl.SetProtectValue(3, true, ref curves);
            fanControl.GetProtectValue(3, ref read);
            results.Add(Text(read));
            fanControl.SetProtectValue(3, 1, false, ref curves);
            fanControl.GetProtectValue(3, ref read);
            results.Add(Text(read));
            fanControl.SetProtectValue(0, ref single);
            fanControl.GetProtectValue(0, ref readCurves);
            results.AddRange(readCurves.ConvertAll(Text));
            fanControl.GetSlopeIndex(80, ref readCurves, ref slopeIndex);

            Assert.Equal(new[] { "0-30-60 40 2.5", "0-35-65 80 1.5", "0-30-60 40 2.5", "0-35-65 80 1.5", "0-45-75 90 4", "0-75-79 210 1", "0-79-83 214 10.25" }, results);
            Assert.Equal(2, slopeIndex);
            // Register 0x69 is eight above 0x61, which holds the first curve's start temperature
            // (40 by default). After control 1 was given start 30, it holds 30.
            Assert.Equal(30ul, EnvBoard.Register(0xA35, 0x69));
        }
        /// <summary>
        /// SetCalibrationPwm(1, 50) leaves control 1 with the curve 50-80 at PWM 127. Fixed mode at
        /// 60 percent gives a flat 70-71 segment at PWM 153, which is 60 percent of 255. Both reads
        /// come after ResetCalibrationPwm. The conversions drop the fraction: 128 PWM is 50.2
        /// percent and reads as 50, while 50 percent is 127.5 and reads as 127.
        /// </summary>
        [Fact]
        public void CalibrationDriveAndFixedModeSetTheCurveAndPwmConvertsToPercent()
        {
            TestMachine.Start(EnvBoard.Board("0xC001"));
            FanControl fanControl = new FanControl();
            var calibration = new SmartGuardianFanConfig();
            var fixedMode = new SmartGuardianFanConfig();
            int percent, pwm;

            fanControl.SetCalibrationPwm(1, 50);
            fanControl.SetFanSpeedFixedMode(2, 60);
            fanControl.ResetCalibrationPwm();
            fanControl.GetProtectValue(1, ref calibration);
            fanControl.GetProtectValue(2, ref fixedMode);
            fanControl.ConvertPwm2Percetage(128, out percent);
            fanControl.ConvertPercetage2Pwm(50, out pwm);

            Assert.Equal(new[] { "0-50-80 127 4.25", "0-70-71 153 1" }, new[] { Text(calibration), Text(fixedMode) });
            Assert.Equal(new[] { 50, 127 }, new[] { percent, pwm });
        }
        /// <summary>
        /// The A-group board adds the second chip, which gives seven controls and seven fans.
        /// Control 0 reads its curve from the H2RAM window and matches the second chip's firmware
        /// curve (start 30, full 60, PWM 40, slope 2.5). The curve written to control 3 reads back
        /// unchanged.
        /// </summary>
        [Fact]
        public void H2RamBoardDrivesTheFirstThreeFanControlsThroughTheSharedMemory()
        {
            TestMachine.Start(EnvBoard.Board("0xA001") + EnvBoard.SecondChip);
            FanControl fanControl = new FanControl();
            var curves = new SmartGuardianFanConfigCollection();
            var single = Curve(45, 75, 90, 4f);
            var ecCurve = new SmartGuardianFanConfig();
            float cpuFan, ecFan, cpuTemperature;
            string name;

            fanControl.GetProtectValue(0, ref curves);
            fanControl.SetProtectValue(1, ref single);
            fanControl.SetProtectValue(3, ref single);
            fanControl.GetProtectValue(3, ref ecCurve);
            fanControl.SetFanSpeedFixedMode(2, 60);
            fanControl.SetCalibrationPwm(0, 50);
            // The memory comes back as a hex string with two characters per byte, so Substring(8,
            // 2) is byte 4. It holds 7F while calibration PWM 50 is applied and 00 after
            // ResetCalibrationPwm.
            string calibrating = EnvBoard.Memory(0xFF0A0900).Substring(8, 2);
            fanControl.ResetCalibrationPwm();
            // Fan 0 and temperature 2 come from the second chip (1350 RPM, 55 degrees). Fan 3 is
            // the first chip's first tachometer at 1500 RPM.
            fanControl.GetFanSpeed(0, out cpuFan);
            fanControl.GetFanSpeed(3, out ecFan);
            fanControl.GetTemperature(2, out cpuTemperature);
            fanControl.GetFanControlDisplayName(4, out name);
            // String offsets 0x80 and 0xC0 are bytes 0x40 and 0x60 of the window. The assertion
            // pins the bytes that the writes above left there.
            string memory = EnvBoard.Memory(0xFF0A0900);

            Assert.Equal("7/7 A001", string.Format("{0}/{1} {2:X}", fanControl.FanControlCount, fanControl.FanCount, (int)fanControl.HealthId));
            Assert.Equal(new[] { "0-30-60 40 2.5", "0-45-75 90 4" }, new[] { Text(curves[0]), Text(ecCurve) });
            Assert.Equal(new[] { "7F", "00", "0100002D4B5A2002", "0099" }, new[] { calibrating, memory.Substring(8, 2), memory.Substring(0x80, 16), memory.Substring(0xC0, 4) });
            Assert.Equal(new[] { 1350f, 1500f, 55f }, new[] { cpuFan, ecFan, cpuTemperature });
            Assert.Equal("System fan 3", name);
        }
        /// <summary>
        /// A second FanControl sees the enabled status, so the status outlives the instance that
        /// set it. The last call sets it back to false, so later runs start from false.
        /// </summary>
        [Fact]
        public void CalibrateStatusIsKeptInTheRegistry()
        {
            TestMachine.Start(EnvBoard.Board("0xC001"));
            FanControl fanControl = new FanControl();

            bool before = fanControl.IsEnableCalibrateStatus();
            fanControl.EnableCalibrateStatus(true);
            bool enabled = new FanControl().IsEnableCalibrateStatus();
            fanControl.EnableCalibrateStatus(false);

            Assert.Equal(new[] { false, true, false }, new[] { before, enabled, fanControl.IsEnableCalibrateStatus() });
        }

        /// <summary>
        /// ClearProfiles runs after the state starts and before FanControl is built, so
        /// IsProfileExist starts false. The created profile for control 0 holds CPU FAN on the CPU
        /// input with three smart curves. Editing StartPWM of curve 1 counts as a change until it
        /// is written; after that, a re-read matches the file and keeps 99.
        /// </summary>
        [Fact]
        public void FanProfilesAreCreatedReadWrittenAndCompared()
        {
            TestMachine.Start(EnvBoard.Board("0xC001"));
            EnvBoard.ClearProfiles();
            FanControl fanControl = new FanControl();
            var config = new SmartFanConfig();
            DateTime written;

            bool before = fanControl.IsProfileExist();
            fanControl.CreateNewProfiles();
            fanControl.ReadFanConfigFromProfile(0, ref config);
            bool unchanged = fanControl.IsFanConfigChange4Profile(0, ref config);
            config.SmartModeConfig[1].StartPWM = 99;
            bool changed = fanControl.IsFanConfigChange4Profile(0, ref config);
            fanControl.WriteFanConfigInProfile(0, ref config);
            fanControl.GetProfileLastWriteTime(0, out written);
            var reread = new SmartFanConfig();
            fanControl.ReadFanConfigFromProfile(0, ref reread);

            Assert.Equal(new[] { false, true, false, true, false }, new[] { before, fanControl.IsProfileExist(), unchanged, changed, fanControl.IsFanConfigChange4Profile(0, ref reread) });
            Assert.Equal("CPU FAN CPU 3 99 51", string.Format("{0} {1} {2} {3} {4}", reread.Title, reread.TemperatureInput, reread.SmartModeConfig.Count, reread.SmartModeConfig[1].StartPWM, reread.FixedModeConfig.StartPWM));
            // The write time is compared with the local clock, with one minute allowed.
            Assert.True(DateTime.Now - written < TimeSpan.FromMinutes(1));
        }

        /// <summary>
        /// The calibration points for control 1 round-trip in order. IsCalibrateFileExist without
        /// an index is false when only control 1 has data. After DeleteCalibrateData, a read throws
        /// FileNotFoundException.
        /// </summary>
        [Fact]
        public void CalibrationDataIsWrittenReadAndDeleted()
        {
            TestMachine.Start(EnvBoard.Board("0xC001"));
            EnvBoard.ClearProfiles();
            FanControl fanControl = new FanControl();
            var written = new FanSpeedDataCollection { new FanSpeedData { PwmPercetage = 50, RPM = 900 }, new FanSpeedData { PwmPercetage = 100, RPM = 1800 } };
            var read = new FanSpeedDataCollection();

            fanControl.WriteCalibrateData(1, ref written);
            fanControl.ReadCalibrateData(1, ref read);
            bool exists = fanControl.IsCalibrateFileExist(1);
            bool all = fanControl.IsCalibrateFileExist();
            fanControl.DeleteCalibrateData(1);

            Assert.Equal(new[] { 50f, 900f, 100f, 1800f }, new[] { read[0].PwmPercetage, read[0].RPM, read[1].PwmPercetage, read[1].RPM });
            Assert.Equal(new[] { true, false, false }, new[] { exists, all, fanControl.IsCalibrateFileExist(1) });
            Assert.Throws<System.IO.FileNotFoundException>(() => fanControl.ReadCalibrateData(1, ref read));
        }
        /// <summary>
        /// The first board has group 0xC001 and tachometer registers 13=07 0C=00.
        /// SetupFanTachometers restores them to 0x77 and 0x10, the EcRegisters defaults. The enable
        /// getters return exactly what the setters were given.
        /// </summary>
        [Fact]
        public void FanSwitchControlSetsUpTheTachometersByGroupOrBySensorCount()
        {
            bool t1, t2, t3, t4, t5;
            uint fans = 0, temperatures = 0, voltages = 0;
            var registry = new RegistryKeyHandle();
            const string sio = @"SOFTWARE\NORRANO\ThermalConsole\SIO";

            TestMachine.Start(EnvBoard.Board("0xC001", "13=07 0C=00"));
            var byGroup = new FanSwitchControl();
            byGroup.SetupFanTachometers();
            var afterSetup = new[] { EnvBoard.Register(0xA35, 0x13), EnvBoard.Register(0xA35, 0x0C) };
            byGroup.EnableFanTachometerEnableStatus(true, false, true);
            byGroup.EnableFanTachometer4And5(false, true);
            byGroup.GetFanTachometerEnableStatus(out t1, out t2, out t3);
            byGroup.GetFanTachometer4And5EnableStatus(out t4, out t5);

            Assert.Equal("4 2 C001", string.Format("{0} {1} {2:X}", byGroup.FanCount, byGroup.TemperatureInputCount, (int)byGroup.HealthId));
            Assert.Equal(new ulong[] { 0x77, 0x10 }, afterSetup);
            Assert.Equal(new[] { true, false, true, false, true }, new[] { t1, t2, t3, t4, t5 });

            // On group 0 with chip 8728, the counts follow the Sensor elements (two fans, one
            // temperature, one voltage) and are stored as DWORDs under the SIO key. Register 0x13
            // becomes 0x37.
            TestMachine.Start(EnvBoard.Board("0", "13=07", chipId: "87 28") + "<Sensor DeviceUUID='1' Type='Fan' Value='1500' Resolution='1'/>"
                + "<Sensor DeviceUUID='2' Type='Fan' Value='900' Resolution='1'/><Sensor DeviceUUID='3' Type='Temperature' Value='400' Resolution='10'/>"
                + "<Sensor DeviceUUID='4' Type='Voltage' Value='1200' Resolution='1000'/>");
            var bySensors = new FanSwitchControl();
            bySensors.SetupFanTachometers();
            registry.ReadDwordValue(Microsoft.Win32.RegistryHive.LocalMachine, sio, "FanCount", ref fans);
            registry.ReadDwordValue(Microsoft.Win32.RegistryHive.LocalMachine, sio, "TemperatureInputCount", ref temperatures);
            registry.ReadDwordValue(Microsoft.Win32.RegistryHive.LocalMachine, sio, "VoltageInputCount", ref voltages);

            Assert.Equal(new uint[] { 2, 1, 1, 0x37 }, new uint[] { fans, temperatures, voltages, (uint)EnvBoard.Register(0xA35, 0x13) });

            // After both calls, the second chip's register 0x13 holds 0x77 (it starts at 0x70) and
            // F1 holds 0x03 (it starts at 00). EnvBoard.Register matches the index without a bank,
            // and F1 exists only in bank 15.
            TestMachine.Start(EnvBoard.Board("0xA001") + EnvBoard.SecondChip);
            var withSecondary = new FanSwitchControl();
            withSecondary.SetupFanTachometers();
            withSecondary.EnableFSPI4SecondaryEnvironmentController();

            Assert.Equal(new ulong[] { 0x77, 0x03 }, new[] { EnvBoard.Register(0xB35, 0x13), EnvBoard.Register(0x4E, 0xF1) });
        }
    }
}
