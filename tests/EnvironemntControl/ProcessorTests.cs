/*
 * Drives the processor readers and MsrModule against a simulated machine that TestMachine.Start
 * builds from an XML description of registers. The first test checks identification, temperatures
 * and energy counters against values that follow from the register contents, including one counter
 * changed between reads through the saved state file. The second test checks MSR access on a
 * chosen processor and that affinity left by those calls does not disturb a caller that has pinned
 * the process.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using Xunit;

using Microsoft.Win32;
using Norrano.EnvironemntControl.Processor;
using Norrano.EnvironemntControl.Processor.Amd;
using Norrano.EnvironemntControl.Processor.Intel;
using Norrano.NativeStructure;
using Norrano.WinRegistry;

namespace Tests.EnvironemntControl
{
    public class ProcessorTests
    {
        /// <summary>
        /// TCC activation at 100 degrees, cores 35 below it, the package 30 below it.
        /// </summary>
        private const string Thermal = "<Msr><Reg Index='0x1A2' Value='0x640000'/><Reg Index='0x19C' Value='0x88230000'/><Reg Index='0x1B1' Value='0x881E0000'/>"
            + "<Reg Index='0x606' Value='0xA0E03'/><Reg Index='0x611' Value='0x1000'/></Msr>";

        [Fact]
        public void ProcessorsAreIdentifiedAndReadThroughTheirMsrs()
        {
            TestMachine.Start(EnvBoard.IntelCpu + Thermal);
            var generic = new GenericCPU();
            var intel = new IntelCPU();
            var cores = new List<float>();
            float package = 0;
            var energy = new List<IntelEnergyConsumption>();
            string intelName;

            intel.GetCoreTemperature(ref cores);
            intel.GetPackageTemperature(ref package);
            intel.GetEnergyConsumption(ref energy);
            new RegistryKeyHandle().ReadStringValue(RegistryHive.LocalMachine, @"SOFTWARE\Norrano\EasyTune", "CPU_NAME", out intelName);

            Assert.Equal("Intel 306C3 4/4", string.Format("{0} {1:X} {2}/{3}", generic.Vendor, generic.ProcessorSignature, generic.CoreCount, generic.ThreadCount));
            Assert.Equal("Haswell LGA1150 Haswell", string.Join(" ", intel.DieCodeName, intel.SocketType, intelName));
            // The four core readings come first, then the package reading; the offsets below the
            // 100-degree activation point give 65 for each core and 70 for the package.
            Assert.Equal(new[] { 65f, 65f, 65f, 65f, 70f }, cores.Concat(new[] { package }));
            Assert.Equal("CpuPackage CpuDRAM CpuCores CpuGraphics", string.Join(" ", energy.Select(e => e.Type)));
            // The expected energy unit of 1/16384 is a power of two, so it is exact as a float and
            // can be compared with plain equality.
            Assert.Equal(1f / 16384, intel.EnergyUnitMultiplier);

            // The package energy register starts just below 2^32 and is later set back to 0x1000,
            // so the second read sees the counter wrap. The consumed value is expected to stay
            // between 0 and 10 rather than becoming a huge jump.
            TestMachine.Start(EnvBoard.IntelCpu + Thermal.Replace("Value='0x1000'", "Value='0xFFFFF000'"));
            intel = new IntelCPU();
            intel.GetEnergyConsumption(ref energy);
            XElement state = TestMachine.State;
            // Picks the register whose Index attribute reads as 0x611, changes its value in the
            // in-memory state and saves it to the state file.
            state.Element("Msr").Elements("Reg").Single(r => DeviceState.Number(r, "Index") == 0x611).SetAttributeValue("Value", "0x1000");
            state.Save(DeviceState.FilePath);
            // The pause separates the two energy reads in time.
            Thread.Sleep(100);
            intel.GetEnergyConsumption(ref energy);

            Assert.InRange(energy.Single(e => e.Type == IntelEnergySensorTypes.CpuPackage).EnergyConsumed, 0f, 10f);

            TestMachine.Start(EnvBoard.AmdCpu);
            var amd = new AmdCPU();
            string amdSocket;
            new RegistryKeyHandle().ReadStringValue(RegistryHive.LocalMachine, @"SOFTWARE\Norrano\EasyTune", "CPU_SOCKET", out amdSocket);

            // The socket is also expected in the registry under CPU_SOCKET, matching SocketType,
            // in the same way as the name under CPU_NAME for the IntelCPU reader.
            Assert.Equal("AMD Zambezi AM3Plus AM3Plus", string.Join(" ", amd.Vendor, amd.DieCodeName, amd.SocketType, amdSocket));
        }

        [Fact]
        public void MsrModuleWritesAndReadsOnTheChosenProcessorOnly()
        {
            TestMachine.Start(EnvBoard.IntelCpu);
            ulong value = 0x1F00, read;

            MsrModule.WriteMSR(0x199, ref value, 3);
            MsrModule.ReadMSR(0x199, out read, 2);

            Assert.Equal(0x1F00ul, read);
            // This board reports four threads, numbered 0 to 3, so index 4 is expected to throw
            // Win32Exception.
            Assert.Throws<Win32Exception>(() => MsrModule.ReadMSR(0x199, out read, 4));

            // The restored objects of the calls above are collected while another caller has the
            // process pinned, and must leave its mask alone.
            var pinned = new ProcessorAffinity();
            uint mask, system;
            pinned.SetProcessToOneOfProcessors(3);
            // Forcing a collection and waiting for finalizers runs the cleanup of any affinity
            // objects left by the MsrModule calls while pinned still holds the process. The mask
            // read afterwards must still be 8, the single bit for processor 3.
            System.GC.Collect();
            System.GC.WaitForPendingFinalizers();
            pinned.GetProcessAffinityMask(out mask, out system);
            // Restoring after the read keeps later tests from running pinned to processor 3.
            pinned.RestoreProcessAffinityMask();

            Assert.Equal(8u, mask);
        }
    }
}
