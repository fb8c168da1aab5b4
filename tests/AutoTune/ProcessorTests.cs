/*
 * Checks the processor identification that picks an optimizer. IntelCPUParser maps CPUID
 * signatures to code names, and 0 gives NULL_VALUE. A processor recorded through HardwareAid takes
 * precedence over the simulated CPUID, and a per-application "different state" flag stays raised
 * until WriteDifferentState clears it.
 */
using Xunit;

using Norrano.Diagnostics;
using Norrano.Processor;
using Norrano.Processor.Intel;

namespace Tests.AutoTune
{
    public class ProcessorTests
    {
        [Theory]
        [InlineData(0x306F2u, IntelCodeNames.Haswell_E)]
        [InlineData(0x406F1u, IntelCodeNames.Broadwell_E)]
        [InlineData(0x50654u, IntelCodeNames.Skylake_X)]
        [InlineData(0x906E9u, IntelCodeNames.Kabylake)]
        [InlineData(0x906EBu, IntelCodeNames.Coffeelake)]
        [InlineData(0xA0655u, IntelCodeNames.Cometlake)]
        [InlineData(0u, IntelCodeNames.NULL_VALUE)]
        public void IntelSignatureGivesTheCodeNameThatPicksTheOptimizer(uint signature, IntelCodeNames expected)
        {
            IntelCodeNames codeName;

            IntelCPUParser.ToCodeName(signature, out codeName);
            Assert.Equal(expected, codeName);
        }

        [Fact]
        public void RecordedProcessorIsUsedAndAChangedProcessorIsToldUntilAccepted()
        {
            ProcessorVendors vendor;
            uint signature;

            // Live CPUID leaf 1 gives one signature, but GetProcessorManufacturerByPreparation is
            // expected to return the recorded AMD 0x800F11. The mismatch is what raises the
            // EasyTune flag checked below.
            TestMachine.Start("<Cpuid Function=\"0x1\" Eax=\"0x906EA\"/>");
            new HardwareAid().WriteProcessor("AMD", 0x800F11);

            ProcessorInterpretor.GetProcessorManufacturerByPreparation(out vendor, out signature);
            Assert.Equal(ProcessorVendors.AMD, vendor);
            Assert.Equal(0x800F11u, signature);

            Assert.True(HardwareAid.IsDifferentState("EasyTune"));
            HardwareAid.WriteDifferentState("EasyTune", false);
            Assert.False(HardwareAid.IsDifferentState("EasyTune"));
        }
    }
}
