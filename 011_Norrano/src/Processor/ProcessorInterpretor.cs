/*
 * Reads the processor vendor, a 32-bit signature and the core and logical processor counts from
 * the first Win32_Processor WMI instance, and turns any failure into defaults of Intel, zero and
 * zero. The four-output GetManuature does the WMI query, and the two-output overload and
 * GetCoreThreadCount only pick parts of its results. GetProcessorManufacturerByPreparation first
 * asks HardwareAid for a stored vendor and signature. It runs the WMI path only when that read is
 * blank or zero, and then writes the WMI result back through HardwareAid.
 */
using System;
using System.Management;

namespace Norrano.Processor
{
    /// <summary>
    /// Several names alias each value: Intel, INTEL and VENDOR_INTEL are 0, AMD, Amd and VENDOR_AMD
    /// are 1, and VENDOR_UNKNOWN follows as 2; the methods here assign only Intel or AMD.
    /// </summary>
    public enum ProcessorVendors
    {
        Intel,
        INTEL = Intel,
        VENDOR_INTEL = Intel,
        AMD,
        Amd = AMD,
        VENDOR_AMD = AMD,
        VENDOR_UNKNOWN
    }

    public static class ProcessorInterpretor
    {
        /// <summary>
        /// Runs the same query as the four-output overload; the core and thread counts land in
        /// locals and are dropped.
        /// </summary>
        public static void GetManuature(out ProcessorVendors pProcessorVendor, out uint pProcessorSignature)
        {
            int corecount = 0;
            int threadCount = 0;

            GetManuature(out pProcessorVendor, out pProcessorSignature, out corecount, out threadCount);
        }

        /// <summary>
        /// Get cpu's vendor.
        /// </summary>
        /// <param name="pProcessorVendor">Processor's vendor result.</param>
        /// <param name="pProcessorSignature">Processor's signature result.</param>
        /// <param name="pNumberOfCores">Processor's number of cores result.</param>
        /// <param name="pNumberOfLogicalProcessors">Processor's number of logical processors result.</param>
        public static void GetManuature(out ProcessorVendors pProcessorVendor, out uint pProcessorSignature, out int pNumberOfCores, out int pNumberOfLogicalProcessors)
        {
            // Out parameters must be assigned on every path, so they are set before the try.
            pProcessorVendor = ProcessorVendors.Intel;
            pProcessorSignature = 0;

            pNumberOfCores = 0;
            pNumberOfLogicalProcessors = 0;

            try
            {
                //
                // Retrieve the processor's id
                //
                ManagementClass managementClass = null;

                managementClass = new ManagementClass("Win32_Processor");
                
                ManagementObjectCollection managementObjectCol = null;
                
                managementObjectCol = managementClass.GetInstances();
                
                string processorId = string.Empty;
                string strVendor = string.Empty;
                string strNumberOfCores = string.Empty;
                string strNumberOfLogicalProcessors = string.Empty;

                int numberOfCores = 0;

                // The break means only the first instance is read, so on a machine with several
                // processor packages the others are ignored; the stacked usings dispose the
                // collection and the class once the loop exits.
                using (managementClass)
                using (managementObjectCol)
                foreach (ManagementObject managementObj in managementObjectCol)
                {
                    using (managementObj)
                    {
                        // A missing property value makes ToString throw, which lands in the catch
                        // and resets every output.
                        processorId = managementObj.Properties["ProcessorId"].Value.ToString();

                        // Get processor information.
                        strVendor = managementObj.Properties["Manufacturer"].Value.ToString();
                        strNumberOfCores = managementObj.Properties["NumberOfCores"].Value.ToString();
                        strNumberOfLogicalProcessors = managementObj.Properties["NumberOfLogicalProcessors"].Value.ToString();
                        break;
                    }
                }

                string processorId_ = string.Empty;

                // Takes the last eight hex digits of the id: an id of ABCDEF0012345678 gives
                // 0x12345678, which Convert parses to 305419896. If no instance was found the id
                // is still empty, so Substring throws and the catch returns the defaults.
                processorId_ = "0x" + processorId.Substring(8, 8);

                pProcessorSignature = Convert.ToUInt32(processorId_, 16);

                // This is a case-sensitive match, so any other manufacturer string, including an
                // empty one, is reported as AMD.
                if (0 == string.Compare("GenuineIntel", strVendor))
                {
                    pProcessorVendor = ProcessorVendors.Intel;
                }
                else
                {
                    pProcessorVendor = ProcessorVendors.AMD;
                }

                // A non-numeric count leaves the zero set at the top instead of failing the whole
                // call.
                if(Int32.TryParse(strNumberOfCores, out numberOfCores))
                {
                    pNumberOfCores = numberOfCores;
                }

                if(Int32.TryParse(strNumberOfLogicalProcessors, out numberOfCores))
                {
                    pNumberOfLogicalProcessors = numberOfCores;
                }

            }
            catch
            {

                pProcessorVendor = ProcessorVendors.Intel;
                pProcessorSignature = 0;

                pNumberOfCores = 0;
                pNumberOfLogicalProcessors = 0;
            }
        }

        public static void GetProcessorManufacturerByPreparation(out ProcessorVendors pProcessorVendor, out uint pProcessorSignature)
        {
            string tempString = string.Empty;
            uint processorSignature = 0u;
            pProcessorVendor = ProcessorVendors.Intel;

            try
            {
                Norrano.Diagnostics.HardwareAid hardwareAid = new Norrano.Diagnostics.HardwareAid();
                hardwareAid.Read(out tempString, out processorSignature);
                // Either a blank vendor or a zero signature counts as no stored data.
                if (string.IsNullOrEmpty(tempString) || string.IsNullOrWhiteSpace(tempString) || 0u == processorSignature)
                {
                    GetManuature(out pProcessorVendor, out processorSignature);
                    pProcessorSignature = processorSignature;

                    // The vendor's plain name: the enum's other names for it would not read back as "intel".
                    hardwareAid.WriteProcessor((pProcessorVendor == ProcessorVendors.Intel) ? "Intel" : "AMD", processorSignature);
                }
                else
                {

                    // Ignores case, and any stored text other than intel is treated as AMD.
                    if (0 == string.Compare(tempString, "intel", true))
                    {
                        pProcessorVendor = ProcessorVendors.Intel;
                    }
                    else
                    {
                        pProcessorVendor = ProcessorVendors.AMD;
                    }

                    pProcessorSignature = processorSignature;
                }
            }
            catch
            {
                // Reached if HardwareAid construction, Read or WriteProcessor throws; a signature
                // already assigned before WriteProcessor failed is replaced by zero here.
                pProcessorVendor = ProcessorVendors.Intel;
                pProcessorSignature = 0u;
            }
        }

        public static void GetCoreThreadCount(out uint pCoreCount, out uint pThreadCount)
        { 
            pCoreCount = 0;
            pThreadCount = 0;

            ProcessorVendors vendor = ProcessorVendors.Intel;
            uint signature = 0u;
            int coreCount = 0;
            int threadCount = 0;

            try
            {
                GetManuature(out vendor, out signature, out coreCount, out threadCount);
                // The casts keep the bit pattern of the int counts; after a WMI failure both
                // counts are zero.
                pCoreCount = (uint)coreCount;
                pThreadCount = (uint)threadCount;
            }
            catch
            {
                pCoreCount = 0;
                pThreadCount = 0;
            }
        }
    }
}
