/*
 * Stand-in for the vendor's CPUID driver: between Open and Close, CpuidTx answers the registers of
 * the state's Cpuid element for the function (see DeviceState). The driver is there when the
 * state file is.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;

using Norrano.NativeStructure;

namespace Norrano.EnvironemntControl.Processor
{
    public static class Opcode
    {
        private static Boolean m_open = false;

        public static Boolean Open()
        {
            m_open = File.Exists(DeviceState.FilePath);
            return m_open;
        }

        public static void Close()
        {
            m_open = false;
        }

        /// <summary>
        /// False when the driver is not open or the state has no answer for the function.
        /// </summary>
        public static Boolean CpuidTx(UInt32 function, UInt32 subFunction, out UInt32 eax, out UInt32 ebx, out UInt32 ecx, out UInt32 edx, UInt64 affinityMask)
        {
            XElement answer = DeviceState.Root.Elements("Cpuid").FirstOrDefault(e => DeviceState.Number(e, "Function") == function);

            eax = (UInt32)DeviceState.Number(answer, "Eax");
            ebx = (UInt32)DeviceState.Number(answer, "Ebx");
            ecx = (UInt32)DeviceState.Number(answer, "Ecx");
            edx = (UInt32)DeviceState.Number(answer, "Edx");
            return m_open && answer != null;
        }
    }
}
