/*
 * Decides from processor identity whether overclocking is offered, and reads a core isolation flag
 * from the registry. The vendor and signature are obtained once per call. Intel is always treated
 * as supported, AMD depends on the code name decoded from the signature, and any other vendor is
 * unsupported.
 */
using System;
using System.Linq;

using Norrano.Processor;
using Norrano.Processor.Amd;
using Norrano.Processor.Intel;
using Norrano.WinRegistry;

using Microsoft.Win32;

namespace EasyTune.Utilities.Processor
{
    static class StaticConfigAnalysis
    {
        #region Constants
        private const string REG_EASYTUNE_KEY = @"SOFTWARE\\Norrano\\EasyTune";
        private const string REG_ENABLCOREISOLATION   = "EnableCoreIsolation";
        #endregion

        #region Static functions

        /// <summary>
        /// To determine whether overclocking is supported by the processor
        /// </summary>
        public static bool IsOverclockingSupported()
        {
            bool returnValue = false;
            // The out call below overwrites this starting value.
            ProcessorVendors vendor = ProcessorVendors.Intel;
            uint processorSignature = 0;

            ProcessorInterpretor.GetProcessorManufacturerByPreparation(out vendor, out processorSignature);

            switch (vendor)
            {
                case ProcessorVendors.Intel:
                    returnValue = true;
                    break;

                case ProcessorVendors.Amd:
                    returnValue = CheckOverclockingSupported4Amd(processorSignature);
                    break;

                // Any vendor other than Intel or AMD leaves the result false.
                default:
                    break;
            }

            return returnValue;
        }

        /// <summary>
        /// To determine the core isolation is enable from registry
        /// </summary>
        public static bool IsCoreIsolationEnable()
        {
            bool returnValue = false;
            // Uses the default registry view when reading LocalMachine.
            RegistryKeyHandle handle = new RegistryKeyHandle(RegistryView.Default);

            try
            {
                uint pValue = 0;
                handle.ReadDwordValue(RegistryHive.LocalMachine, REG_EASYTUNE_KEY, REG_ENABLCOREISOLATION, ref pValue);
                // Any nonzero DWORD counts as enabled, unlike the warning settings, which accept
                // only 1.
                returnValue = (pValue != 0);
            }
            catch (Exception)
            {
                // A read that throws is treated as disabled.
                returnValue = false;
            }
            return returnValue;
        }
        #endregion

        #region Support functions

        /// <summary>
        /// To determine whether overclocking is supported by AMD processors
        /// </summary>
        /// <param name="processorSignature">AMD Processor signature</param>
        private static bool CheckOverclockingSupported4Amd(uint processorSignature)
        {
            bool returnValue = false;
            AmdCodeNames codeName = AmdCodeNames.Unknown;
 
            // A zero signature is treated as unsupported without being parsed.
            if (processorSignature == 0)
            {
                return returnValue;
            }

            AmdCPUParser.ToCodeName(processorSignature, out codeName);

            // Trinity is the only code name excluded; every other result, including Unknown,
            // yields true.
            if (codeName == AmdCodeNames.Trinity)
            {
                returnValue = false;
            }
            else
            {
                returnValue = true;
            }

            return returnValue;
        }
        #endregion
    }
}
