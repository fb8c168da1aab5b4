/*
 * Stand-in for the vendor's CPU information library: each YCC_UNITED_FLAG_DEFINE request answers
 * the text of the state's Processor attribute named after the flag without GB_GET_YCC_ (see
 * DeviceState), or an empty text.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

using Norrano.NativeStructure;

namespace Norrano.NativeAPI
{
    public enum YCC_UNITED_FLAG_DEFINE : uint
    {
        GB_GET_YCC_BASIC_CPUPORT,
        GB_GET_YCC_CPUID_THREADS,
        GB_GET_YCC_CPUID_CORES,
        GB_GET_YCC_CPUID_CODENAME,
        GB_GET_YCC_CPUID_BRANDID,
        GB_GET_YCC_CPUID_SOCKET,
        GB_GET_YCC_CPUID_TECH,
        GB_GET_YCC_CPUID_FAMILY,
        GB_GET_YCC_CPUID_MODEL,
        GB_GET_YCC_CPUID_STEPPING,
        GB_GET_YCC_CPUID_EXTFAMILY,
        GB_GET_YCC_CPUID_EXTMODEL,
        GB_GET_YCC_CPUID_REVISION,
        GB_GET_YCC_CPUID_SPEC,
        GB_GET_YCC_CPUID_INSTRS,
        GB_GET_YCC_CPUID_L1D_CACHE,
        GB_GET_YCC_CPUID_L1I_TRACE,
        GB_GET_YCC_CPUID_L2_CACHE,
        GB_GET_YCC_CPUID_L3_CACHE,
        GB_GET_YCC_CPUID_PROCNAME,
        GB_GET_YCC_CPUID_TDP,
        GB_GET_YCC_CPU_FREQUENCY,
        GB_GET_YCC_BUSCLK_FREQUENCY,
        GB_GET_YCC_CPU_RATIO
    }

    public static class NativeCpuApi
    {
        /// <summary>
        /// Appends the answer to pValue. The port parameter is not needed here.
        /// </summary>
        public static void GBFunc2(YCC_UNITED_FLAG_DEFINE flag, int reserved, StringBuilder pPortParameter, StringBuilder pValue)
        {
            pValue.Append(RetrieveValue(flag));
        }

        /// <summary>
        /// Returns the answer as an ANSI string that the caller reads with PtrToStringAnsi.
        /// </summary>
        public static IntPtr GBFunc(uint flag, int reserved, StringBuilder pPortParameter, int size)
        {
            return Marshal.StringToHGlobalAnsi(RetrieveValue((YCC_UNITED_FLAG_DEFINE)flag));
        }

        private static String RetrieveValue(YCC_UNITED_FLAG_DEFINE flag)
        {
            return DeviceState.Text(DeviceState.Element("Processor", false), flag.ToString().Replace("GB_GET_YCC_", String.Empty));
        }
    }
}
