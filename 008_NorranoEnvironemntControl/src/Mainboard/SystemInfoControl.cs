/*
 * Gathers system information for callers. Processor details and ratio come from a GenericCPU
 * created in the constructor, memory module data from MemorySPD or MemorySPDCommand, and memory
 * frequency from HardwareMonitorSmi. Mainboard model and auto-tuning support come from a
 * Motherboard object created on first use. The frequency and ratio getters turn failures into zero
 * values, while the info getters rethrow. IsFrequencyTextZero checks text in the "value unit" form
 * those getters produce.
 */
using Norrano.EnvironemntControl.HwMonitor;
using Norrano.EnvironemntControl.Memory;
using Norrano.EnvironemntControl.Processor;
using Norrano.NativeAPI;
using System;
using System.Globalization;
using System.Linq;

namespace Norrano.EnvironemntControl.Mainboard
{
    public class SystemInfoControl
    {
        //==================================================================================================================
        //  Global Variable Definition
        //==================================================================================================================
        private GenericCPU m_cpuInfo;
        /// <summary>
        /// Null until GetMotherboardInfo or IsSupportAutoTuning first needs it, because building a
        /// Motherboard reads board info and PCI configuration space.
        /// </summary>
        private Motherboard m_motherboardInfo;

        //==================================================================================================================
        //  Interface Function Definition
        //==================================================================================================================
        public SystemInfoControl()
        {
            this.InitObject();
        }

        //==================================================================================================================
        //  Function Name   : GetProcessorInfo
        //  Description     : Get processor information.
        //  Date            : 2014/5/15
        //  Parameters      : pProcessorInfo          [out]   :   Processor information.
        //  Return          : None.
        //  Modify          : None.
        //==================================================================================================================
        public void GetProcessorInfo(ref ProcessorInfo pProcessorInfo)
        {
            // Copies each field from the cached GenericCPU into the caller's object. That object
            // must already exist, because only its members are assigned.
            try
            {
                pProcessorInfo.Name = m_cpuInfo.Name;
                pProcessorInfo.CodeName = m_cpuInfo.CodeName;
                pProcessorInfo.TDP = m_cpuInfo.TDP;
                pProcessorInfo.Socket = m_cpuInfo.Socket;
                pProcessorInfo.Technology = m_cpuInfo.Technology;
                pProcessorInfo.CoreVoltage = m_cpuInfo.CoreVoltage;
                //--------------------------------------------------------------------------------------------------------------
                pProcessorInfo.Specification = m_cpuInfo.Specification;
                pProcessorInfo.Family = m_cpuInfo.Family;
                pProcessorInfo.Model = m_cpuInfo.Model;
                pProcessorInfo.Stepping = m_cpuInfo.Stepping;
                pProcessorInfo.ExtFamily = m_cpuInfo.ExtFamily;
                pProcessorInfo.ExtModel = m_cpuInfo.ExtModel;
                pProcessorInfo.Revision = m_cpuInfo.Revision;
                //--------------------------------------------------------------------------------------------------------------
                pProcessorInfo.Instrcutions = m_cpuInfo.Instrcutions;
                pProcessorInfo.L1DataCache = m_cpuInfo.L1DataCache;
                pProcessorInfo.L1Trace = m_cpuInfo.L1Trace;
                pProcessorInfo.L2Cache = m_cpuInfo.L2Cache;
                pProcessorInfo.L3Cache = m_cpuInfo.L3Cache;
                pProcessorInfo.CoreCount = m_cpuInfo.CoreCount;
                pProcessorInfo.ThreadCount = m_cpuInfo.ThreadCount;
            }
            catch
            {
                throw;
            }
        }

        //==================================================================================================================
        //  Function Name   : GetCurrentProcessorFrequency
        //  Description     : Get current processor frequency.
        //  Date            : 2014/5/20
        //  Parameters      : pCpuFrequency         [out]   :   CPU frequency in Mhz.
        //                    pBclkFrequency        [out]   :   BCLK frequency in Mhz.
        //                    pMultipilier          [out]   :   Multipilier which had be set for CPU.
        //  Return          : None.
        //  Modify          : None.
        //==================================================================================================================
        public void GetCurrentProcessorFrequency(out String pCpuFrequency, out String pBclkFrequency, out String pMultipilier)
        {
            try
            {
                // On any exception all three outputs get zero text, "0.00 MHz" for the frequencies
                // and "0.00" for the multiplier, which IsFrequencyTextZero reports as zero.
                m_cpuInfo.GetCurrentFrequency(out pCpuFrequency, out pBclkFrequency, out pMultipilier);
            }
            catch
            {
                pCpuFrequency = "0.00 MHz";
                pBclkFrequency = "0.00 MHz";
                pMultipilier = "0.00";
            }
        }

        //==================================================================================================================
        //  Function Name   : GetDDRCurrentFrequency
        //  Description     : Get current memory frequency, as the hardware monitor computes it from BCLK and memory ratio.
        //  Parameters      : pDDRFrequency         [out]   :   Memory frequency in Mhz.
        //  Return          : None.
        //==================================================================================================================
        public void GetDDRCurrentFrequency(out String pDDRFrequency)
        {
            // A new HardwareMonitorSmi is created on each call. The output starts as "0.00 MHz"
            // and stays that way if no entry carries the memory frequency id.
            HardwareMonitoredDataCollection frequencyDatas = new HardwareMonitoredDataCollection();

            pDDRFrequency = "0.00 MHz";
            try
            {
                new HardwareMonitorSmi(false).RetrieveCurrentFrequency(ref frequencyDatas);
                foreach (HardwareMonitoredData frequencyData in frequencyDatas)
                {
                    // The loop does not stop at a match, so when several entries carry this id the
                    // last one wins.
                    if (frequencyData.DeviceUUID == (UInt16)HardwareMonitorCustomDeviceUUID.MemFrequecny)
                    {
                        // Formatted with the invariant culture and two decimals, so a value of
                        // 1066.5 with unit "MHz" becomes "1066.50 MHz" in any locale.
                        pDDRFrequency = String.Format(CultureInfo.InvariantCulture, "{0:F2} {1}", frequencyData.Value, frequencyData.Unit);
                    }
                }
            }
            catch
            {
                pDDRFrequency = "0.00 MHz";
            }
        }

        //==================================================================================================================
        //  Function Name   : GetCurrentProcessorRatio
        //  Description     : Get current processor ratio.
        //  Date            : 2014/6/4
        //  Parameters      : pCpuFrequency         [out]   :   CPU frequency in Mhz.
        //  Return          : None.
        //  Modify          : None.
        //==================================================================================================================
        public void GetCurrentProcessorRatio(out UInt32 pCpuRatio)
        {
            UInt64 eax = 0;
            UInt64 result = 0;
            UInt64 result2 = 0;
            UInt64 mask = 0;

            pCpuRatio = 0;
            try
            {
                // Only the Intel branch reads MSR 0x198, so AMD and any other vendor leave the
                // result at 0.
                switch (m_cpuInfo.Vendor)
                {
                    case ProcessorVender.Intel:
                        NativeYccMethods.ReadMSR(0x198, out eax);
                        // Bits 8 to 15 hold the ratio. An eax of 0x2300 masks to 0x2300 and shifts
                        // to 0x23, which is 35.
                        mask = (UInt64)0xFF00;
                        result = eax & mask;

                        result2 = result >> 8;
                        break;

                    case ProcessorVender.AMD:
                        break;
                }

                // A zero ratio and any exception from the MSR read both produce 0.
                if (result2 > 0)
                {
                    pCpuRatio = Convert.ToUInt32(result2);
                }
            }
            catch
            {
                pCpuRatio = 0;
            }
        }

        //==================================================================================================================
        //  Function Name   : GetMemoryInfos
        //  Description     : Get memory information collection.
        //  Date            : 2014/5/15
        //  Parameters      : pMemoryInfos          [out]   :   Memory information collection.
        //  Return          : None.
        //  Modify          : None.
        //==================================================================================================================
        public void GetMemoryInfos(ref MemoryInfoCollection pMemoryInfos)
        {
            try
            {
                // The one-argument form always takes the MemorySPD path, not the command-line one.
                this.GetMemoryInfos(false, ref pMemoryInfos);
            }
            catch
            {
                throw;
            }
        }


        //==================================================================================================================
        //  Function Name   : GetMemoryInfos
        //  Description     : Get memory information collection.
        //  Date            : 2014/8/3
        //  Parameters      : bCommandLine          [in]    :   Using command line or not. 
        //                    pMemoryInfos          [out]   :   Memory information collection.
        //  Return          : None.
        //  Modify          : None.
        //==================================================================================================================
        public void GetMemoryInfos(Boolean bCommandLine, ref MemoryInfoCollection pMemoryInfos)
        {
            try
            {
                // bCommandLine selects MemorySPDCommand instead of MemorySPD, and both fill the
                // caller's collection through GetInfo.
                if (bCommandLine)
                {
                    MemorySPDCommand functor = new MemorySPDCommand();
                    functor.GetInfo(ref pMemoryInfos);
                }
                else
                {
                    MemorySPD functor = new MemorySPD();
                    functor.GetInfo(ref pMemoryInfos);
                }
            }
            catch
            {
                throw;
            }
        }

        //==================================================================================================================
        //  Function Name   : GetMotherboardInfo
        //  Description     : Get motherboard information.
        //  Date            : 2014/5/15
        //  Parameters      : pMotherboardInfo          [out]   :   Motherboard information.
        //  Return          : None.
        //  Modify          : None.
        //==================================================================================================================
        public void GetMotherboardInfo(ref MotherboardInfo pMotherboardInfo)
        {
            // The Motherboard is created on first use and then reused, so model and BIOS text are
            // read once per instance of this class.
            if (m_motherboardInfo == null)
                m_motherboardInfo = new Motherboard();

            try
            {
                pMotherboardInfo.Model = m_motherboardInfo.Model;
                pMotherboardInfo.BiosVersion = m_motherboardInfo.BiosVersion;
            }
            catch
            {
                throw;
            }
        }

        //==================================================================================================================
        //  Function Name   : IsFrequencyTextZero
        //  Description     : Check if the frequency text equals zero or not.
        //  Date            : 2014/5/20
        //  Parameters      : frequencyText         [in]   :   The frequency text which you want to demo.
        //  Return          : Return True if the frequency text equals zero.
        //  Modify          : None.
        //==================================================================================================================
        public Boolean IsFrequencyTextZero(String frequencyText)
        {
            Boolean bZero = false;
            String[] result;
            Single freqValue = 0;

            // Empty text counts as not zero.
            if (frequencyText.Length == 0)
            {
                return bZero;
            }

            // NumberStyles.Any includes the currency symbol flag, under which parsing uses the
            // currency decimal separator. Setting it to "." lets "1.50" parse on cultures whose
            // separator is a comma.
            CultureInfo ciClone = (CultureInfo)CultureInfo.CurrentCulture.Clone();
            ciClone.NumberFormat.CurrencyDecimalSeparator = ".";

            // Only the part before the first space is parsed, so "800.00 MHz" gives 800 and "0.00
            // MHz" gives 0. Text that is not a number makes Single.Parse throw a FormatException,
            // which is not caught here.
            result = frequencyText.Split(' ');
            if (result.Count() == 1)
            {
                freqValue = Single.Parse(frequencyText, NumberStyles.Any, ciClone);
            }
            else
            {
                freqValue = Single.Parse(result[0], NumberStyles.Any, ciClone);
            }

            bZero = (freqValue == 0 ? true : false);
            return bZero;
        }

        //==================================================================================================================
        //  Function Name   : IsSupportAutoTuning
        //  Description     : Check if it was supported auto-tuning or not.
        //  Date            : 2014/7/4
        //  Parameters      : None.
        //  Return          : Return True if supported auto-tuning feature.
        //  Modify          : None.
        //==================================================================================================================
        public Boolean IsSupportAutoTuning()
        {
            // Shares the lazily built Motherboard with GetMotherboardInfo, so the PCI read in its
            // constructor happens once, although each support check reads the series number again.
            if (m_motherboardInfo == null)
                m_motherboardInfo = new Motherboard();

            return m_motherboardInfo.IsSupportAutoTuning();
        }

        //==================================================================================================================
        //  Function Name   : InitObject
        //  Description     : Initialize all main objects.
        //  Date            : 2014/5/15
        //  Parameters      : None.
        //  Return          : None.
        //  Modify          : None.
        //==================================================================================================================
        private void InitObject()
        {
            try
            {
                // Only the CPU object is built up front, and the mainboard object is left null so
                // it can be created lazily.
                m_cpuInfo = new GenericCPU();
                m_motherboardInfo = null;
            }
            catch
            {
                throw;
            }
        }
    }
}
