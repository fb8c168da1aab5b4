/*
 * Stand-in for the vendor's I/O driver: port I/O, MSRs and physical memory maps over the state
 * file (DeviceState). Ports are bytes; word and dword accesses are consecutive bytes. An index
 * port, the SMBus host ports and the PCI address port 0xCF8 latch what is written to them in this
 * process; the registers behind them live in the state file. A start written to the SMBus host
 * control port runs the byte-data or word-data transfer at once: bit 0 of the slave address
 * register chooses read or write, and the status port then reads 0x02 (done) until cleared.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml.Linq;

using Norrano.NativeStructure;

namespace Norrano.NativeAPI
{
    public static class NativeYccMethods
    {
        #region CONSTANTS
        private const UInt32 VAL_PCI_ADDRESS_PORT = 0xCF8;
        private const UInt32 VAL_PCI_DATA_PORT = 0xCFC;
        private const UInt32 VAL_PCI_ENABLE_BIT = 0x80000000;
        private const UInt32 VAL_SMBUS_PORT_COUNT = 8;
        private const UInt64 VAL_FIRST_BANKED_REGISTER = 0x30;
        #endregion

        #region FIELD VARS
        private static Dictionary<UInt32, Byte> m_latches = new Dictionary<UInt32, Byte>();
        private static Dictionary<UInt64, KeyValuePair<UInt32, Byte[]>> m_mappings = new Dictionary<UInt64, KeyValuePair<UInt32, Byte[]>>();
        #endregion

        #region PORT I/O
        public static Byte gb_inp(UInt32 port)
        {
            return In(port);
        }

        public static UInt16 gb_inpw(UInt32 port)
        {
            return (UInt16)(In(port) | (In(port + 1) << 8));
        }

        public static UInt32 gb_inpd(UInt32 port)
        {
            return gb_inpw(port) | ((UInt32)gb_inpw(port + 2) << 16);
        }

        public static void gb_outp(UInt32 port, Byte value)
        {
            Out(port, value);
        }

        public static void gb_outpw(UInt32 port, UInt16 value)
        {
            Out(port, (Byte)value);
            Out(port + 1, (Byte)(value >> 8));
        }

        public static void gb_outpd(UInt32 port, UInt32 value)
        {
            gb_outpw(port, (UInt16)value);
            gb_outpw(port + 2, (UInt16)(value >> 16));
        }
        #endregion

        #region MSR AND MEMORY
        /// <summary>
        /// Reads an MSR from the state's Msr table; false, with 0, when the table lacks it.
        /// </summary>
        public static Boolean ReadMSR(UInt32 index, out UInt64 value)
        {
            XElement msrs = DeviceState.Element("Msr", false);
            value = DeviceState.ReadRegister(msrs, 0, index, 0);
            return DeviceState.FindRegister(msrs, 0, index) != null;
        }

        public static Boolean WriteMSR(UInt32 index, ref UInt64 value)
        {
            DeviceState.WriteRegister(DeviceState.Element("Msr", true), 0, index, value);
            return true;
        }

        /// <summary>
        /// Maps size bytes of physical memory: a copy of the state's Memory bytes stored under this
        /// address, zero beyond them. UnMapMemEx stores the bytes back when they were changed.
        /// </summary>
        public static UInt64 MapMemEx(UInt32 address, UInt64 size)
        {
            Byte[] bytes = new Byte[size];
            String stored = DeviceState.Text(DeviceState.FindByAddress("Memory", address), "Bytes");
            for (int i = 0; i < Math.Min(bytes.Length, stored.Length / 2); i++)
            {
                bytes[i] = Convert.ToByte(stored.Substring(2 * i, 2), 16);
            }

            IntPtr mapped = Marshal.AllocHGlobal(bytes.Length);
            Marshal.Copy(bytes, 0, mapped, bytes.Length);
            m_mappings[(UInt64)mapped.ToInt64()] = new KeyValuePair<UInt32, Byte[]>(address, bytes);
            return (UInt64)mapped.ToInt64();
        }

        public static void UnMapMemEx(UInt64 mappedAddress)
        {
            KeyValuePair<UInt32, Byte[]> mapping = m_mappings[mappedAddress];
            IntPtr mapped = new IntPtr((Int64)mappedAddress);
            Byte[] bytes = new Byte[mapping.Value.Length];
            Marshal.Copy(mapped, bytes, 0, bytes.Length);
            Marshal.FreeHGlobal(mapped);
            m_mappings.Remove(mappedAddress);

            if (!bytes.SequenceEqual(mapping.Value))
            {
                XElement memory = DeviceState.FindByAddress("Memory", mapping.Key);
                if (memory == null)
                {
                    memory = new XElement("Memory", new XAttribute("Address", String.Format("0x{0:X}", mapping.Key)));
                    DeviceState.Root.Add(memory);
                }
                memory.SetAttributeValue("Bytes", BitConverter.ToString(bytes).Replace("-", String.Empty));
                DeviceState.Save();
            }
        }
        #endregion

        #region PRIVATE METHODS
        private static Byte In(UInt32 port)
        {
            XElement indexPort = DeviceState.FindByAddress("IndexPort", port - 1);

            if (indexPort != null)
            {
                return (Byte)DeviceState.ReadRegister(indexPort, SelectedBank(indexPort), Latch(port - 1), 0xFF);
            }
            if (port >= VAL_PCI_DATA_PORT && port < VAL_PCI_DATA_PORT + 4)
            {
                return (Byte)(ReadPciConfig() >> (int)(8 * (port - VAL_PCI_DATA_PORT)));
            }
            if (IsLatch(port))
            {
                return Latch(port);
            }

            return (Byte)DeviceState.ReadRegister(DeviceState.Element("Ports", false), 0, port, 0xFF);
        }

        private static void Out(UInt32 port, Byte value)
        {
            XElement indexPort = DeviceState.FindByAddress("IndexPort", port - 1);
            XElement smbus = FindSMBus(port);

            if (indexPort != null)
            {
                DeviceState.WriteRegister(indexPort, SelectedBank(indexPort), Latch(port - 1), value);
            }
            else if (port >= VAL_PCI_DATA_PORT && port < VAL_PCI_DATA_PORT + 4)
            {
                WritePciConfig(port, value);
            }
            else if (smbus != null)
            {
                WriteSMBusHost(smbus, port, value);
            }
            else if (IsLatch(port))
            {
                m_latches[port] = value;
            }
            else
            {
                DeviceState.WriteRegister(DeviceState.Element("Ports", true), 0, port, value);
            }
        }

        private static Boolean IsLatch(UInt32 port)
        {
            return DeviceState.FindByAddress("IndexPort", port) != null
                || FindSMBus(port) != null
                || (port >= VAL_PCI_ADDRESS_PORT && port < VAL_PCI_ADDRESS_PORT + 4);
        }

        private static Byte Latch(UInt32 port)
        {
            Byte value = 0;
            m_latches.TryGetValue(port, out value);
            return value;
        }

        /// <summary>
        /// The bank of the register that the index port selects: 0 below 0x30 or without a Bank
        /// attribute, else the value of the bank-select register.
        /// </summary>
        private static UInt64 SelectedBank(XElement indexPort)
        {
            UInt32 port = (UInt32)DeviceState.Number(indexPort, "Address");
            String bankRegister = (String)indexPort.Attribute("Bank");

            if (bankRegister == null || Latch(port) < VAL_FIRST_BANKED_REGISTER)
            {
                return 0;
            }

            return DeviceState.ReadRegister(indexPort, 0, DeviceState.ToNumber(bankRegister), 0);
        }

        private static XElement FindSMBus(UInt32 port)
        {
            return DeviceState.Root.Elements("SMBus").FirstOrDefault(e => port - DeviceState.Number(e, "Address") < VAL_SMBUS_PORT_COUNT);
        }

        /// <summary>
        /// Host ports: +0 status (write 1 to clear), +2 control (0x40 starts; protocol in bits
        /// 4:2, 2 byte data and 3 word data), +3 command, +4 slave address and direction, +5/+6 data.
        /// </summary>
        private static void WriteSMBusHost(XElement smbus, UInt32 port, Byte value)
        {
            UInt32 host = (UInt32)DeviceState.Number(smbus, "Address");

            if (port == host)
            {
                m_latches[port] = (Byte)(Latch(port) & ~value);
                return;
            }

            m_latches[port] = value;
            if (port != host + 2 || (value & 0x40) == 0)
            {
                return;
            }

            UInt64 slave = (UInt64)(Latch(host + 4) >> 1);
            Boolean bRead = (Latch(host + 4) & 0x01) != 0;
            UInt32 count = (((value >> 2) & 0x07) == 3) ? 2u : 1u;

            for (UInt32 i = 0; i < count; i++)
            {
                if (bRead)
                {
                    m_latches[host + 5 + i] = (Byte)DeviceState.ReadRegister(smbus, slave, Latch(host + 3) + i, 0xFF);
                }
                else
                {
                    DeviceState.WriteRegister(smbus, slave, Latch(host + 3) + i, Latch(host + 5 + i));
                }
            }
            m_latches[host] = 0x02;
        }

        private static UInt32 PciAddress()
        {
            return (UInt32)(Latch(VAL_PCI_ADDRESS_PORT) | (Latch(VAL_PCI_ADDRESS_PORT + 1) << 8)
                          | (Latch(VAL_PCI_ADDRESS_PORT + 2) << 16) | (Latch(VAL_PCI_ADDRESS_PORT + 3) << 24));
        }

        private static UInt32 ReadPciConfig()
        {
            if ((PciAddress() & VAL_PCI_ENABLE_BIT) == 0)
            {
                return 0xFFFFFFFF;
            }

            return (UInt32)DeviceState.ReadRegister(DeviceState.Element("Pci", false), 0, PciAddress() & 0xFFFFFFFC, 0xFFFFFFFF);
        }

        private static void WritePciConfig(UInt32 port, Byte value)
        {
            int shift = 8 * (int)(port - VAL_PCI_DATA_PORT);

            if ((PciAddress() & VAL_PCI_ENABLE_BIT) != 0)
            {
                UInt32 data = (ReadPciConfig() & ~(0xFFu << shift)) | ((UInt32)value << shift);
                DeviceState.WriteRegister(DeviceState.Element("Pci", true), 0, PciAddress() & 0xFFFFFFFC, data);
            }
        }
        #endregion
    }
}
