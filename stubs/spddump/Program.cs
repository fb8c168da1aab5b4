/*
 * Stand-in for the vendor's SPD dump tool: writes SPD_Dump.XML beside itself, one MemoryInfo
 * element per memory slot of the device state file (see stubs/Device, DeviceState).
 */
using System;
using System.IO;
using System.Xml.Linq;

using Norrano.NativeStructure;

namespace spddump
{
    class Program
    {
        private const String STR_XML_SPDDUMP = "SPD_Dump.XML";

        static void Main(string[] args)
        {
            XElement dump = new XElement("MemoryInfos", DeviceState.Root.Elements("MemoryInfo"));
            dump.Save(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, STR_XML_SPDDUMP));
        }
    }
}
