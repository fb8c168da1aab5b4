/*
 * Defines descriptor records with a signature, checksums, OEM ID, revision and table addresses,
 * and builds 32-bit configuration addresses for PCI and PCIe functions by OR-ing bus, device,
 * function and offset into a base value. The two builders shift the same four inputs to different
 * bit positions. A private helper maps a fixed low physical memory window through NativeYccMethods
 * and unmaps it again before it returns.
 */
using System;
using Norrano.NativeAPI;

namespace Norrano.EnvironemntControl.BusProtocol
{
    public class RSDPDescriptor
    {
        public String Signature
        {
            get;
            set;
        }
        
        public uint Checksum
        {
            get;
            set;
        }
        
        public String OEMID
        {
            get;
            set;
        }
        
        public uint Revision
        {
            get;
            set;
        }
        
        public uint RsdtAddress
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Adds a length, a 64-bit table address, an extended checksum and a reserved field to the base
    /// record.
    /// </summary>
    public class RSDPDescriptor20 : RSDPDescriptor
    {
        public uint Length
        {
            get;
            set;
        }
        
        public ulong XsdtAddress
        {
            get;
            set;
        }

        public uint ExtendedChecksum
        {
            get;
            set;
        }

        public uint reserved
        {
            get;
            set;
        }
    }

    public class PciDeviceAddressParser
    {
        /// <summary>
        /// Both bases come from the private constants, and the setters are protected, so only this
        /// class or a derived one can change them afterwards.
        /// </summary>
        public PciDeviceAddressParser()
        {
            this.BaseAddress4Pci = VAL_PCI_BASE_ADDRESS;

            this.BaseAddress4PciE = VAL_PCIE_BASE_ADDRESS;
        }

        public uint BaseAddress4Pci
        {
            get;
            protected set;
        }

        public uint BaseAddress4PciE
        {
            get;
            protected set;
        }

        /// <summary>
        /// Puts the bus at bit 16, the device at bit 11 and the function at bit 8 over the constant
        /// base, not over BaseAddress4Pci. For example, bus 0, device 31, function 3 and offset
        /// 0x40 give 0x80000000 | 0xF800 | 0x300 | 0x40 = 0x8000FB40. The inputs are not masked, so
        /// a device above 31 spills into the bus bits.
        /// </summary>
        public uint ToConfigAddress4Pci
            (uint indexBus, uint indexDevice, 
             uint indexFunction, uint offset)
        {
            uint configAddress = 0x00000000;

            configAddress = VAL_PCI_BASE_ADDRESS;

            configAddress |= ((indexBus << 16) |
                              (indexDevice << 11) | 
                              (indexFunction << 8) |
                              offset);

            return configAddress;
        }

        /// <summary>
        /// Puts the bus at bit 20, the device at bit 15 and the function at bit 12 over
        /// BaseAddress4PciE. For example, bus 1, device 0, function 0 and offset 0x10 give
        /// 0xF8100010.
        /// </summary>
        public uint ToConfigAddress4PciE(uint indexBus, uint indexDevice,
                                               uint indexFunction, uint offset)
        {
            uint configAddress = 0x00000000;

            configAddress = this.BaseAddress4PciE;

            configAddress |= ( (indexBus << 20) |
                              (indexDevice << 15) |
                              (indexFunction << 12) |
                             offset);

            return configAddress;
        }

        private const uint VAL_PCI_BASE_ADDRESS = 0x80000000;
        private const uint VAL_PCIE_BASE_ADDRESS = 0xf8000000; 
        private const uint VAL_EXTEBDED_BIOS_DATA_AREA_BASE_ADDRESS = 0xf0000;

        /// <summary>
        /// The out value is set to null first, so it is assigned on every exit. A zero result from
        /// MapMemEx means the mapping failed, and the method returns at once; the empty catch
        /// swallows any exception.
        /// </summary>
        private void RetrieveRsdpDescriptor(out RSDPDescriptor20 rsdpDescriptor)
        {
            uint headerAddress = VAL_EXTEBDED_BIOS_DATA_AREA_BASE_ADDRESS;
            ulong vMappedAddress = 0x0;
            ulong vMappedSize = 0xffff;

            rsdpDescriptor = null;

            try
            {
                //宣告要讀取的地址範圍為0xf0000 ~ 0xfffff
                vMappedAddress = NativeYccMethods.MapMemEx(headerAddress, vMappedSize);

                if (vMappedAddress == 0x0)
                    //MapMemEx Error.
                    return;
            }
            catch
            {
            }
            finally
            {
                // Runs after success, early return or exception, and releases only a mapping that
                // was actually made.
                if (vMappedAddress != 0x0)
                    NativeYccMethods.UnMapMemEx(vMappedAddress);
            }
        }
    }
}
