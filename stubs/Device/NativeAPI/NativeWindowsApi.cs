/*
 * Stand-in for the Windows calls that touch the machine: process affinity (kernel32) is kept for
 * this process over the simulated processor's CPUID_THREADS, and a restart (user32
 * ExitWindowsEx) is only recorded in the state file's Reboot element, never performed.
 */
using System;
using System.Xml.Linq;

using Norrano.NativeStructure;

namespace Norrano.NativeAPI
{
    public static class NativeKernel32Api
    {
        private static UInt64 m_processAffinityMask = 0;

        public static Boolean GetProcessAffinityMask(IntPtr hProcess, ref UIntPtr lpProcessAffinityMask, ref UIntPtr lpSystemAffinityMask)
        {
            lpSystemAffinityMask = new UIntPtr(SystemAffinityMask());
            lpProcessAffinityMask = new UIntPtr((m_processAffinityMask == 0) ? SystemAffinityMask() : m_processAffinityMask);
            return true;
        }

        /// <summary>
        /// Fails for an empty mask or one that names a processor the machine lacks.
        /// </summary>
        public static Boolean SetProcessAffinityMask(IntPtr hProcess, UIntPtr dwProcessAffinityMask)
        {
            UInt64 mask = dwProcessAffinityMask.ToUInt64();
            if (mask == 0 || (mask & ~SystemAffinityMask()) != 0)
            {
                return false;
            }

            m_processAffinityMask = mask;
            return true;
        }

        private static UInt64 SystemAffinityMask()
        {
            UInt64 threads = DeviceState.Number(DeviceState.Element("Processor", false), "CPUID_THREADS");
            if (threads == 0)
            {
                threads = (UInt64)Environment.ProcessorCount;
            }

            return (threads >= 64) ? UInt64.MaxValue : (1UL << (int)threads) - 1;
        }
    }

    public static class NativeUser32Api
    {
        /// <summary>
        /// Records the restart request (count and flags) in the state file.
        /// </summary>
        public static Boolean ExitWindowsEx(UInt32 uFlags, UInt32 dwReason)
        {
            XElement reboot = DeviceState.Element("Reboot", true);
            reboot.SetAttributeValue("Count", DeviceState.Number(reboot, "Count") + 1);
            reboot.SetAttributeValue("Flags", String.Format("0x{0:X}", uFlags));
            DeviceState.Save();
            return true;
        }
    }
}
