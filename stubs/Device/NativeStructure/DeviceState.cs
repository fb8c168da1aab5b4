/*
 * Stand-in for the machine behind the vendor's driver, the BIOS/SMI interface and the COM
 * components: one XML state file that every stand-in class reads and writes. Its path is the
 * environment variable NORRANO_DEVICE_STATE, or device-state.xml beside the executable. The file
 * is read again whenever the path or the file changes, and every write is saved at once, so what
 * one program does is seen by the next. Numbers are decimal or 0x-hex; booleans true or false.
 *
 * <DeviceState>
 *   <Board Model="Z97X-UD3H" Bios="F8" Group="0" LanguagePack="true"/>
 *       NativeMbApi.GBFunc and BdrStructure (Model, Bios); EasySmartFanComWrapper.GetGroupNumber
 *       (Group); EasyTableComWrapper.IsLanguagePackSupported (LanguagePack).
 *   <Processor CPUID_PROCNAME="Intel(R) Core(TM) i7-4790K CPU" CPUID_CORES="4" CPUID_THREADS="8"
 *              CPU_FREQUENCY="4000" BUSCLK_FREQUENCY="100" CPU_RATIO="40" .../>
 *       NativeCpuApi: one attribute per YCC_UNITED_FLAG_DEFINE member, named without GB_GET_YCC_.
 *       CPUID_THREADS also bounds the affinity masks of NativeKernel32Api.
 *   <Cpuid Function="0x1" Eax="0x306C3" Ebx="0x0" Ecx="0x0" Edx="0x0"/>            Opcode.CpuidTx
 *   <Msr><Reg Index="0x198" Value="0x2800"/></Msr>                    ReadMSR/WriteMSR; missing: 0
 *   <Pci><Reg Index="0x8000F800" Value="0x8CC48086"/></Pci>
 *       PCI config dwords behind 0xCF8/0xCFC, keyed by the 0xCF8 address (low two bits clear).
 *   <IndexPort Address="0x2E" Bank="0x07">
 *     <Reg Index="0x20" Value="0x87"/><Reg Bank="4" Index="0x60" Value="0x02"/>
 *   </IndexPort>
 *       Registers behind the index/data pair Address/Address+1 (Super I/O config, environment
 *       controller at base+5/+6). With Bank, registers from 0x30 up belong to the bank that
 *       register Bank selects: the logical device of a Super I/O.
 *   <SMBus Address="0xF040"><Reg Bank="0x50" Index="0x00" Value="0x92"/></SMBus>
 *       Host ports Address+0 (status) ... +6 (data 1); Bank is the 7-bit slave address.
 *   <Ports><Reg Index="0x80" Value="0x00"/></Ports>                  every other I/O port
 *       A missing port or register byte reads 0xFF, a missing PCI dword 0xFFFFFFFF.
 *   <Memory Address="0xF0000" Bytes="0A0B0C"/>       MapMemEx/UnMapMemEx, keyed by mapped address
 *   <Item ApplicationId="0x1100" ControlType="2" DataType="1" Title="CPU Vcore" CurrentValue="1200"
 *         DefaultValue="0" Editable="true" IndexBaseValue="false" AutoOption="false"
 *         NormalOptionExistence="false">
 *     <Range BaseValue="0" MaximumValue="2000" Increment="5" Precision="1000"/>
 *   </Item>                                         the BIOS tuning items (EasySetupComWrapper)
 *       ControlType is the group, DataType the kind (TuningConfigDataType); an optional
 *       SpecialString="0=Auto,3=High" names single options by their index. One item may be
 *       listed in several groups, an Item element each: a write reaches every one.
 *   <Sensor DeviceUUID="1" Type="Fan" Title="CPU Fan" Value="1500" Resolution="1"/>
 *       EasyHealthComWrapper; Type is Fan, Temperature or Voltage.
 *   <Gpu Vendor="Nvidia" Name="NVIDIA GeForce GTX 970" EngineClock="1050" MemoryClock="3505"/>
 *       GraphicsDriver, the graphics drivers: Vendor is Nvidia, Amd or Intel (integrated); clocks
 *       in MHz.
 *   <MemoryInfo>...</MemoryInfo>
 *       One memory slot each, in the XmlSerializer form of the callers' MemoryInfo (MemorySPD and
 *       spddump.exe hand them on).
 *   <Reboot Count="1" Flags="0x6"/>                  written by ExitWindowsEx instead of a restart
 * </DeviceState>
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Norrano.NativeStructure
{
    /// <summary>
    /// The simulated machine: the root of the state file and its register files.
    /// </summary>
    public static class DeviceState
    {
        #region CONSTANTS
        public const String STR_ENV_STATE_FILE = "NORRANO_DEVICE_STATE";
        private const String STR_DEFAULT_STATE_FILE = "device-state.xml";
        #endregion

        #region FIELD VARS
        private static readonly Object m_lock = new Object();
        private static XElement m_root;
        private static String m_path;
        private static DateTime m_stamp;
        private static Int64 m_length;
        #endregion

        #region PROPERTIES
        /// <summary>
        /// NORRANO_DEVICE_STATE, or device-state.xml beside the executable.
        /// </summary>
        public static String FilePath
        {
            get
            {
                String path = Environment.GetEnvironmentVariable(STR_ENV_STATE_FILE);
                return String.IsNullOrEmpty(path) ? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, STR_DEFAULT_STATE_FILE) : path;
            }
        }

        /// <summary>
        /// The state, read again when the path, the write time or the length of the file changed.
        /// A missing file is an empty machine.
        /// </summary>
        public static XElement Root
        {
            get
            {
                lock (m_lock)
                {
                    FileInfo info = new FileInfo(FilePath);
                    DateTime stamp = info.Exists ? info.LastWriteTimeUtc : DateTime.MinValue;
                    Int64 length = info.Exists ? info.Length : -1;

                    if (m_root == null || m_path != info.FullName || m_stamp != stamp || m_length != length)
                    {
                        m_root = info.Exists ? XElement.Load(info.FullName) : new XElement("DeviceState");
                        m_path = info.FullName;
                        m_stamp = stamp;
                        m_length = length;
                    }

                    return m_root;
                }
            }
        }
        #endregion

        #region PUBLIC METHODS
        /// <summary>
        /// Writes the state back to its file.
        /// </summary>
        public static void Save()
        {
            lock (m_lock)
            {
                m_root.Save(m_path);
                FileInfo info = new FileInfo(m_path);
                m_stamp = info.LastWriteTimeUtc;
                m_length = info.Length;
            }
        }

        /// <summary>
        /// The first child of the root with this name, added when bCreate is set and it is missing.
        /// </summary>
        public static XElement Element(String name, Boolean bCreate)
        {
            XElement element = Root.Element(name);
            if (element == null && bCreate)
            {
                element = new XElement(name);
                m_root.Add(element);
            }

            return element;
        }

        /// <summary>
        /// The child of the root with this name whose Address attribute is the given address.
        /// </summary>
        public static XElement FindByAddress(String name, UInt64 address)
        {
            return Root.Elements(name).FirstOrDefault(e => Number(e, "Address") == address);
        }

        public static XElement FindRegister(XElement registerFile, UInt64 bank, UInt64 index)
        {
            if (registerFile == null)
            {
                return null;
            }

            return registerFile.Elements("Reg").FirstOrDefault(e => Number(e, "Bank") == bank
                                                                 && Number(e, "Index") == index);
        }

        public static UInt64 ReadRegister(XElement registerFile, UInt64 bank, UInt64 index, UInt64 missingValue)
        {
            XElement register = FindRegister(registerFile, bank, index);
            return (register == null) ? missingValue : Number(register, "Value");
        }

        /// <summary>
        /// Writes one register of a register file of the state, and saves the state.
        /// </summary>
        public static void WriteRegister(XElement registerFile, UInt64 bank, UInt64 index, UInt64 value)
        {
            XElement register = FindRegister(registerFile, bank, index);
            if (register == null)
            {
                register = new XElement("Reg", (bank == 0) ? null : new XAttribute("Bank", String.Format("0x{0:X}", bank)),
                                               new XAttribute("Index", String.Format("0x{0:X}", index)));
                registerFile.Add(register);
            }

            register.SetAttributeValue("Value", String.Format("0x{0:X}", value));
            Save();
        }

        /// <summary>
        /// A decimal or 0x-hex number; empty or missing text is 0.
        /// </summary>
        public static UInt64 ToNumber(String text)
        {
            if (String.IsNullOrWhiteSpace(text))
            {
                return 0;
            }

            text = text.Trim();
            return text.StartsWith("0x", StringComparison.OrdinalIgnoreCase) ? Convert.ToUInt64(text.Substring(2), 16) : Convert.ToUInt64(text);
        }

        public static UInt64 Number(XElement element, String attributeName)
        {
            return ToNumber(Text(element, attributeName));
        }

        public static String Text(XElement element, String attributeName)
        {
            return (element == null) ? String.Empty : ((String)element.Attribute(attributeName) ?? String.Empty);
        }
        #endregion
    }
}
