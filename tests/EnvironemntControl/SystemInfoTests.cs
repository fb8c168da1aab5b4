/*
 * Checks that SystemInfoControl reports processor identity, current frequency and ratio, memory
 * modules and board model on a simulated machine. The machine is built from board XML, memory XML,
 * a chipset bridge and a ratio register. Memory is read twice, with and without the extra
 * argument, so the test can check fields that only one of the calls is asserted on.
 */
using System.Linq;
using Xunit;

using Norrano.EnvironemntControl.Mainboard;
using Norrano.EnvironemntControl.Memory;

namespace Tests.EnvironemntControl
{
    public class SystemInfoTests
    {
        /// <summary>
        /// The second module leaves out Type, MaxFrequency and Date; only its title, maker,
        /// capacity and module type are checked.
        /// </summary>
        public const string Memory = "<MemoryInfo><Title>DIMM 1</Title><Type>DDR3</Type><Capacity>8 GB</Capacity><MaxFrequency>1600 MHz</MaxFrequency>"
            + "<Manufacture>Kingston</Manufacture><Date>2014/20</Date><Module_Type>DDR3SDRAM</Module_Type></MemoryInfo>"
            + "<MemoryInfo><Title>DIMM 2</Title><Capacity>4 GB</Capacity><Manufacture>Samsung</Manufacture><Module_Type>DDR3SDRAM</Module_Type></MemoryInfo>";

        /// <summary>
        /// The LPC bridge of a Z97 chipset, and the ratio MSR at 40.
        /// </summary>
        public const string Z97 = "<Pci><Reg Index='0x8000F800' Value='0x8CC48086'/></Pci><Msr><Reg Index='0x198' Value='0x2800'/></Msr>";

        [Fact]
        public void SystemInfoReportsProcessorFrequencyMemoryAndBoard()
        {
            TestMachine.Start(EnvBoard.Board("0") + Memory + Z97);
            var control = new SystemInfoControl();
            var processor = new ProcessorInfo();
            var memories = new MemoryInfoCollection();
            var dumped = new MemoryInfoCollection();
            var board = new MotherboardInfo();
            string cpu, bclk, multiplier;
            uint ratio;

            control.GetProcessorInfo(ref processor);
            // The ratio register gives 40 and the base clock is 100 MHz, so the frequency is 40 ×
            // 100 = 4000.00 MHZ.
            control.GetCurrentProcessorFrequency(out cpu, out bclk, out multiplier);
            control.GetCurrentProcessorRatio(out ratio);
            control.GetMemoryInfos(ref memories);
            // The call with true is checked for Module_Type, which the check on the plain call
            // does not cover.
            control.GetMemoryInfos(true, ref dumped);
            control.GetMotherboardInfo(ref board);

            Assert.Equal("Intel(R) Core(TM) i7-4790K CPU Haswell LGA1150 4/4", string.Format("{0} {1} {2} {3}/{4}", processor.Name, processor.CodeName, processor.Socket, processor.CoreCount, processor.ThreadCount));
            Assert.Equal("4000.00 MHZ 100.00 MHZ 40 40", string.Join(" ", cpu, bclk, multiplier, ratio));
            Assert.Equal(new[] { "DIMM 1 Kingston 8 GB", "DIMM 2 Samsung 4 GB" }, memories.Select(m => m.Title + " " + m.Manufacture + " " + m.Capacity));
            Assert.Equal(new[] { "DIMM 1 DDR3SDRAM", "DIMM 2 DDR3SDRAM" }, dumped.Select(m => m.Title + " " + m.Module_Type));
            Assert.Equal("Z97X-UD3H F8", board.Model + " " + board.BiosVersion);
            // IsFrequencyTextZero is expected to be true for "0.00 MHZ" and false for the 4000.00
            // text, and auto-tuning support is expected on this board.
            Assert.Equal(new[] { true, false, true }, new[] { control.IsFrequencyTextZero("0.00 MHZ"), control.IsFrequencyTextZero(cpu), control.IsSupportAutoTuning() });
        }
    }
}
