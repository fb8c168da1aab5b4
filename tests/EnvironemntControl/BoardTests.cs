/*
 * Checks how the board verification and the Intel and AMD hardware aids notice a changed board,
 * BIOS or processor, and what the easy setup table reports. Each test records the hardware first,
 * then edits one attribute of the saved state through ChangeState, and checks what new instances
 * report.
 */
using System.Xml.Linq;
using Xunit;

using Norrano.EnvironemntControl.Diagnostics;
using Norrano.EnvironemntControl.EasyFunctions;
using Norrano.EnvironemntControl.Mainboard;
using Norrano.NativeStructure;
using static Tests.Core.CoreTestItems;

namespace Tests.EnvironemntControl
{
    public class BoardTests
    {
        /// <summary>
        /// Edits the first matching element of the current state and saves it back to the device
        /// state file, so objects created afterwards see the change.
        /// </summary>
        private static void ChangeState(string element, string attribute, string value)
        {
            XElement state = TestMachine.State;
            state.Element(element).SetAttributeValue(attribute, value);
            state.Save(DeviceState.FilePath);
        }

        [Fact]
        public void VerificationNoticesAnotherBoardAndRevisesTheStoredModel()
        {
            TestMachine.Start(EnvBoard.Board("0") + Item(9, 0, 1866, 800, 3200, 1, 100, defaultValue: 1333));
            var verification = new MotherboardVerification();
            var table = new EasyTableControl();
            float ratio;

            verification.CreateHardwareRegInfo();
            // Straight after the record is made, the model still matches.
            bool same = verification.IsModelDifferent();
            ChangeState("Board", "Model", "Z97X-UD5H");
            bool changed = new MotherboardVerification().IsModelDifferent();
            // ReviseModel stores the new model, so a later check finds no difference.
            new MotherboardVerification().ReviseModel();
            new EasySetupTable().GetMemoryRatio(out ratio);
            table.UpdateSmiDataFile();

            Assert.Equal(new[] { true, false, true, false }, new[] { verification.IsHardwareRegInfoExist(), same, changed, new MotherboardVerification().IsModelDifferent() });
            // 18.66 is the item's 1866 over 100.
            Assert.Equal(18.66f, ratio);
            Assert.Equal(new[] { true, false }, new[] { table.FileExists, table.IsLanguagePackSupported() });
            Assert.EndsWith("EasySetupTable.xml", table.FilePath);
        }

        [Fact]
        public void HardwareAidsReportWhatChangedFirst()
        {
            TestMachine.Start(EnvBoard.Board("0"));
            new IntelHardwareAid().CreateHardwareRegInfo();
            ChangeState("Board", "Bios", "F9");
            var intel = new IntelHardwareAid();
            // Only the BIOS version changed, so the hardware and BIOS-and-model checks report it
            // and the processor check does not.
            var changes = new[] { intel.IsHardwareDifferent(), intel.IsProcessorDifferent(), intel.IsBiosVersionAndModelDifferent() };

            Assert.Equal(new[] { true, false, true }, changes);
            Assert.Equal(HadwareChangeStatus.HwChange_BiosVersion, intel.ChangeStatus);

            TestMachine.Start(EnvBoard.Board("0", cpu: EnvBoard.AmdCpu));
            new AmdHardwareAid().CreateHardwareRegInfo();
            // Changing the CPUID EAX value counts as a processor change.
            ChangeState("Cpuid", "Eax", "0x610F01");
            var amd = new AmdHardwareAid();

            Assert.Equal(new[] { true, true }, new[] { amd.IsHardwareDifferent(), amd.IsProcessorDifferent() });
            Assert.Equal(HadwareChangeStatus.HwChange_Processor, amd.ChangeStatus);
        }
    }
}
