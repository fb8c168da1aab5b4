/*
 * Checks the address arithmetic for PCI and PCI Express configuration space, and SMBus byte and
 * word transfers against a simulated SMBus device. It also checks the OC panel's attribute packing
 * and value comparisons.
 */
using Xunit;

using Norrano.EnvironemntControl.BusProtocol;
using Norrano.EnvironemntControl.OCPanel;

namespace Tests.EnvironemntControl
{
    public class BusTests
    {
        [Fact]
        public void PciAddressesAndSMBusTransfersReachTheDevice()
        {
            TestMachine.Start("<SMBus Address='0xF040'><Reg Bank='0x50' Index='0x02' Value='0x0B'/><Reg Bank='0x50' Index='0x30' Value='0x78'/><Reg Bank='0x50' Index='0x31' Value='0x56'/></SMBus>");
            var parser = new PciDeviceAddressParser();
            var smbus = new SMBusCommand(0xF040);

            // Slave address 0xA0 is the 7-bit address 0x50 shifted left once, which is why the
            // simulated registers sit in bank 0x50.
            byte spdType = smbus.ReadByte(0xA0, 0x02);
            bool byteWritten = smbus.WriteByte(0xA0, 0x10, 0x5A);
            bool wordWritten = smbus.WriteWord(0xA0, 0x20, 0x1234);

            // 0x8000F800 is the enable bit 0x80000000 plus device 0x1F shifted left 11 (0xF800).
            // 0xF8110010 is the base 0xF8000000 plus bus 1 shifted left 20, device 2 shifted left
            // 15, and register 0x10.
            Assert.Equal(new uint[] { 0x8000F800, 0xF8110010, 0x80000000, 0xF8000000 }, new[] { parser.ToConfigAddress4Pci(0, 0x1F, 0, 0), parser.ToConfigAddress4PciE(1, 2, 0, 0x10), parser.BaseAddress4Pci, parser.BaseAddress4PciE });
            // The word at 0x30 is 0x5678 because the byte at 0x30 (0x78) is the low half and the
            // byte at 0x31 (0x56) the high half; a command made without an address reads 0.
            Assert.Equal(new[] { 0x0B, 0x5A, 0x1234, 0x5678, 0 }, new int[] { spdType, smbus.ReadByte(0xA0, 0x10), smbus.ReadWord(0xA0, 0x20), smbus.ReadWord(0xA0, 0x30), new SMBusCommand().ReadByte(0xA0, 0x02) });
            Assert.Equal(new[] { true, true }, new[] { byteWritten, wordWritten });
        }

        [Fact]
        public void OCPanelAttributesRoundTripAndValuesCompare()
        {
            uint attribute, updated;
            bool readOnly, refresh30, refresh31;
            OCPanelControlType type;
            float value;
            var vcore = new OCPanelConfigData { CurrentValue = 1250, ValueRange = new OCPanelValueRange { Minimum = 800, Maximum = 1200, Precision = 1000 } };
            var lower = new OCPanelConfigData { CurrentValue = 1100 };

            OCPanelConvert.ToAttribute(true, OCPanelControlType.Voltage, false, true, out attribute);
            OCPanelConvert.ToType(attribute, out readOnly, out type, out refresh30, out refresh31);
            // 1250 over the precision 1000 gives 1.25, even though 1250 lies above the range's
            // maximum of 1200.
            OCPanelConvert.ToCurrentValue(vcore, out value);
            // This overload takes an existing attribute and rewrites it with new settings, giving
            // its own expected value.
            OCPanelConvert.ToAttribute(attribute, true, OCPanelControlType.Others, false, true, out updated);

            Assert.Equal(0x80000005u, attribute);
            Assert.Equal(0x80000009u, updated);
            Assert.Equal("True Voltage False True", string.Join(" ", readOnly, type, refresh30, refresh31));
            Assert.Equal(1.25f, value);
            // 1250 against 1100 gives 1 and -1. Against the range 800 to 1200, vcore's 1250 lies
            // above it (1) and 1100 lies inside it (0).
            Assert.Equal(new[] { 1, -1, 1, 0 }, new[] { vcore.CompareTo(lower), lower.CompareTo(vcore), vcore.CompareToValueRange(vcore), lower.CompareToValueRange(vcore) });
        }
    }
}
