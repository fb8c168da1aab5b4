/*
 * Checks the monitoring side: how readings are ordered for display, and what the system info
 * module reports about the simulated board, processor, memory and graphics. It also checks how the
 * graphics module splits cards by vendor. Readings builds sorter input in memory only, while the
 * other tests start a simulated machine whose state the modules read. The graphics test rewrites
 * the returned state file partway through, to show that a module reads its activity from the state
 * at call time rather than keeping it from construction.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;

using EasyTune.Utilities.HardwareMonitor;
using Norrano.Engine.EnvironmentControl.Mainboard;
using Norrano.Engine.GraphicsCard;
using Norrano.Engine.GraphicsCard.Amd;
using Norrano.Engine.GraphicsCard.Nvidia;
using Norrano.EnvironemntControl.HwMonitor;
using Norrano.EnvironemntControl.Mainboard;
using Norrano.EnvironemntControl.Memory;
using Norrano.GraphicsCard.Common;
using Tests.EnvironemntControl;
using static Tests.Core.CoreTestItems;

namespace Tests.EasyTune
{
    public class MonitorTests
    {
        /// <summary>
        /// Gives each title one reading of the given sensor type, with DeviceUUID counting down
        /// from 10. Input order is therefore the reverse of UUID order, and any sort by UUID has to
        /// move items.
        /// </summary>
        private static HardwareMonitoredControlConfigDataCollection Readings(SensorTypes type, params string[] titles)
        {
            HardwareMonitoredControlConfigDataCollection datas = new HardwareMonitoredControlConfigDataCollection();
            ushort uuid = 10;

            foreach (string title in titles)
            {
                datas.Add(new HardwareMonitoredControlConfigData { Type = type, Title = title, DeviceUUID = uuid-- });
            }
            return datas;
        }

        [Fact]
        public void EmphasisSorterLeadsWithTheProcessorsReadingThenOrdersByDeviceUUID()
        {
            // Worked case: +12V gets 10, CPU VRIN 9, +5V 8 and CPU Vcore 7. The expected result
            // puts both CPU readings first, then +5V (8) ahead of +12V (10).
            HardwareMonitoredControlConfigDataCollection volts = Readings(SensorTypes.Volt, "+12V", "CPU VRIN", "+5V", "CPU Vcore");
            HardwareMonitoredControlConfigDataCollection fans = Readings(SensorTypes.Fan, "SYSTEM FAN 1", "CPU FAN");
            HardwareMonitoredControlConfigDataCollection clocks = Readings(SensorTypes.Clock, "DDR", "BCLK", "CPU");

            HardwareMonitorDataSorter.Sort(SensorTypes.Volt, ref volts);
            HardwareMonitorDataSorter.Sort(SensorTypes.Fan, ref fans);
            HardwareMonitorDataSorter.Sort(SensorTypes.Clock, ref clocks);

            Assert.Equal(new[] { "CPU Vcore", "CPU VRIN", "+5V", "+12V" }, volts.Select(d => d.Title));
            Assert.Equal(new[] { "CPU FAN", "SYSTEM FAN 1" }, fans.Select(d => d.Title));
            // Here CPU has the lowest UUID (8), so it leads either way, and BCLK (9) comes before
            // DDR (10).
            Assert.Equal(new[] { "CPU", "BCLK", "DDR" }, clocks.Select(d => d.Title));
        }

        [Fact]
        public void SystemInfoModuleTellsTheBoardProcessorMemoryAndTheirClocks()
        {
            // The raw fragment adds a fan sensor, memory info and an integrated GPU to the board;
            // the Item supplies the memory clock of 1600.
            TestMachine.Start(EnvBoard.Board("0") + "<Sensor DeviceUUID='1' Type='Fan' Title='CPU Fan' Value='1500' Resolution='1'/><MemoryInfo><Manufacture>Kingston</Manufacture></MemoryInfo>"
                              + Item(9, 0, 1600, 800, 3200, 100, 100)
                              + "<Gpu Vendor='Intel' Name='HD Graphics 4600' EngineClock='1150' MemoryClock='800'/>");
            SystemInfoControlModule systemInfo = new SystemInfoControlModule();
            MotherboardInfo motherboard = new MotherboardInfo();
            ProcessorInfo processor = new ProcessorInfo();
            MemoryInfoCollection memories = new MemoryInfoCollection();
            string cpu, graphics, aperture, memory;

            systemInfo.GetMotherboardInfo(ref motherboard);
            systemInfo.GetProcessorInfo(ref processor);
            systemInfo.GetMemoryInfos(ref memories);
            Assert.Equal(new[] { "Z97X-UD3H", "F8", "Intel(R) Core(TM) i7-4790K CPU", "Kingston" },
                         new[] { motherboard.Model, motherboard.BiosVersion, processor.Name, memories[0].Manufacture });

            // The processor clock is checked by prefix only, while the other three must match in
            // full, down to their unit text.
            systemInfo.GetCurrentProcessorFrequency(out cpu, out graphics, out aperture, out memory);
            Assert.Equal(new[] { "1150.00 MHz", "800.00 MHz", "1600.00 MHZ" }, new[] { graphics, aperture, memory });
            Assert.StartsWith("4000.00", cpu);
        }

        [Fact]
        public void GraphicsModulesReadEachVendorsCardsAndTheirEngineClockAnew()
        {
            // Start returns the path of the state file, kept here so the file can be rewritten
            // below.
            string state = TestMachine.Start("<Gpu Vendor=\"Intel\" Name=\"HD Graphics 4600\" EngineClock=\"1200\"/>" +
                                             "<Gpu Vendor=\"Amd\" Name=\"Radeon R9 290\" EngineClock=\"300\"/>");
            GraphicsCardControlModule graphics = new GraphicsCardControlModule();
            List<AmdRadeonGraphicsModule> amdGpus = new List<AmdRadeonGraphicsModule>();
            List<NvidiaGeforceGraphicsModule> nvidiaGpus = new List<NvidiaGeforceGraphicsModule>();
            GraphicsPowerManagementActivity activity = new GraphicsPowerManagementActivity();

            Assert.True(graphics.Supported);
            // Only the AMD card is counted; the Intel GPU falls under neither vendor.
            Assert.Equal(new[] { 1, 0 }, new[] { graphics.AmdGpuCount, graphics.NvidiaGpuCount });
            graphics.GetObjects(ref amdGpus);
            graphics.GetObjects(ref nvidiaGpus);
            Assert.Empty(nvidiaGpus);

            // The state now holds only the AMD card at a new engine clock. The module made earlier
            // is expected to report 947, so the clock is read again on each call.
            System.IO.File.WriteAllText(state, "<DeviceState><Gpu Vendor=\"AMD\" Name=\"Radeon R9 290\" EngineClock=\"947\"/></DeviceState>");
            amdGpus[0].GetCurrentActivity(ref activity);
            Assert.Equal("Radeon R9 290", amdGpus[0].ProductName);
            Assert.Equal(947u, activity.EngineClock);

            // With only the Intel GPU left, a newly made module reports no support.
            TestMachine.Start("<Gpu Vendor=\"Intel\" Name=\"HD Graphics 4600\" EngineClock=\"1200\"/>");
            Assert.False(new GraphicsCardControlModule().Supported);
        }
    }
}
