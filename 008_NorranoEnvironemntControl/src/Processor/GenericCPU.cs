/*
 * Collects processor details for the vendor-specific subclasses. The constructor asks the native
 * API for the CPU port, then UpdateMemberVariables fills each descriptive string property through
 * one GBFunc2 query per field, infers the vendor from the processor name and reads the CPUID
 * signature. Subclass constructors run after this, so they can rely on these properties, in
 * particular ExtFamily and ExtModel, already holding the native API's text. Two 256-character
 * StringBuilder buffers are reused and cleared between queries, and frequency readings are taken
 * on demand through GetCurrentFrequency.
 */
namespace Norrano.EnvironemntControl.Processor
{
    using System;
    using System.Text;
    using Norrano.NativeAPI;
    using System.Linq;
    using System.Management;

    /// <summary>
    ///  CPU 基本類別
    /// </summary>
    internal class GenericCPU
    {
        /// <summary>
        /// CPUID leaf numbers; leaf 1 returns the processor signature in EAX, which
        /// RetrieveProcessorSignature uses.
        /// </summary>
        protected const UInt32 CPUID_0 = 0x00000000;
        protected const UInt32 CPUID_1 = 0x00000001;

        /// <summary>
        /// Registry location and value names under which the subclasses write the detected code
        /// name and socket.
        /// </summary>
        protected const string REG_EASYTUNE_KEY = "SOFTWARE\\\\Norrano\\\\EasyTune";
        protected const string REG_CPU_NAME = "CPU_NAME";
        protected const string REG_CPU_SOCKET = "CPU_SOCKET";

        /// <summary>
        /// Capacity given to every StringBuilder passed to the native API as a request or answer
        /// buffer.
        /// </summary>
        protected const int VAL_MAX_BUFFER_SIZE = 256;

        public GenericCPU()
        {
            StringBuilder cpuPort = new StringBuilder(VAL_MAX_BUFFER_SIZE);
            StringBuilder value4CpuPort = new StringBuilder(VAL_MAX_BUFFER_SIZE);

            //Get CPU port number
            NativeCpuApi.GBFunc2(YCC_UNITED_FLAG_DEFINE.GB_GET_YCC_BASIC_CPUPORT, 0, cpuPort, value4CpuPort);
            // The port comes back in the fourth argument; the third buffer is the request argument
            // and is empty for this query.
            this.CpuPort = value4CpuPort.ToString();

            // Must run after CpuPort is set, because its first query sends that port.
            UpdateMemberVariables();
        }

        #region Property Declarations

        public string Name { get; set; }              //Processor name - Processor 

        public string CodeName { get; set; }          //Code Name       - Genral 

        public string BrandID { get; set; }           //BrandID         - Processor 

        public string TDP { get; set; }               //TDP( W )        - Processor 

        public string Socket { get; set; }            //e.g. LGA1156    - Processor 

        public string Technology { get; set; }        //e.g. 45nm       - Genral 

        public string CoreVoltage { get; set; }       //Core Voltage (V)- Procesoor 

        public string Specification { get; set; }     // certain number - Genral 

        /// <summary>
        /// <ExtFamily> : <Family> + <Model> 
        /// <Family>    :  0xF for Pentium 4
        /// </summary>
        public string Family { get; set; }            //[0xF]            

        /// <summary>
        /// <ExtModel> : <Model> + <ExtModel>
        /// <Model>    : 2 for Pentium 4 
        /// </summary>
        public string Model { get; set; }             // [<2>]            

        public string Stepping { get; set; }          //[0x6]            

        /// <summary>
        /// <ExtFamily>    : <Family> + <ExtFamily> = 0x2F for pentium 4
        /// </summary>
        public string ExtFamily { get; set; }         //[0x0]            

        /// <summary>
        /// <ExtModel>    : <Model> + <ExtModel>. 
        /// 0xA for Prescott using 65nm CMOS technology - Pentium 4, Celeron D
        /// 2 for Pentium.
        /// </summary>
        public string ExtModel { get; set; }          //[0xA]            

        public string Revision { get; set; }          //[C1]             

        public string Instrcutions { get; set; }      //[MMX, SSE, SSE2] 

        public string L1DataCache { get; set; }       //L1 Cache Data    

        public string L1Trace { get; set; }           //L1 Cache Trace   

        public string L2Cache { get; set; }           //L2 Cache         

        public string L3Cache { get; set; }           //L3 Cache         

        public int CoreCount { get; set; }

        public int ThreadCount { get; set; }
        #endregion


        #region Property Literals
        /// <summary>
        /// Set only when Name is non-empty; otherwise it keeps the enum's default value.
        /// </summary>
        public ProcessorVender Vendor { get; protected set; }

        public string CpuPort { get; protected set; }

        /// <summary>
        /// Zero means no signature has been read, which the subclass constructors check before
        /// retrying the read.
        /// </summary>
        public UInt32 ProcessorSignature { get; set; }
        #endregion

        /// <summary>
        /// Delegates to RetrieveCurrentFrequency, and the bare rethrow keeps the original stack
        /// trace for callers.
        /// </summary>
        public void GetCurrentFrequency(out string cpuFrequency, out string bclkFrequency, out string multipilier)
        {
            try
            {
                this.RetrieveCurrentFrequency(out cpuFrequency, out bclkFrequency, out multipilier);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Each field follows the same pattern: call GBFunc2 with a query flag, copy the text out
        /// of retValue, then clear both buffers so the next answer does not append to the previous
        /// one.
        /// </summary>
        protected void UpdateMemberVariables()
        {
            StringBuilder portParam = new StringBuilder(VAL_MAX_BUFFER_SIZE);
            StringBuilder retValue = new StringBuilder(VAL_MAX_BUFFER_SIZE);

            String portNumber = string.Empty;

            portNumber = this.CpuPort;
            // Only the first query, the thread count, receives the port. portParam is cleared
            // right after it, so every later query is sent an empty request buffer.
            portParam.Append(portNumber);

            NativeCpuApi.GBFunc2(YCC_UNITED_FLAG_DEFINE.GB_GET_YCC_CPUID_THREADS, 0, portParam, retValue);
            // Int32.Parse throws a FormatException if the native API returns empty or non-numeric
            // text, and that exception propagates out of the constructor.
            this.ThreadCount = Int32.Parse(retValue.ToString());

            portParam.Clear();
            retValue.Clear();

            NativeCpuApi.GBFunc2(YCC_UNITED_FLAG_DEFINE.GB_GET_YCC_CPUID_CORES, 0, portParam, retValue);
            this.CoreCount = Int32.Parse(retValue.ToString());

            portParam.Clear();
            retValue.Clear();

            NativeCpuApi.GBFunc2(YCC_UNITED_FLAG_DEFINE.GB_GET_YCC_CPUID_CODENAME, 0, portParam, retValue);
            this.CodeName = retValue.ToString();

            portParam.Clear();
            retValue.Clear();

            NativeCpuApi.GBFunc2(YCC_UNITED_FLAG_DEFINE.GB_GET_YCC_CPUID_BRANDID, 0, portParam, retValue);
            this.BrandID = retValue.ToString();

            portParam.Clear();
            retValue.Clear();
            

            NativeCpuApi.GBFunc2(YCC_UNITED_FLAG_DEFINE.GB_GET_YCC_CPUID_SOCKET, 0, portParam, retValue);
            this.Socket = retValue.ToString();

            portParam.Clear();
            retValue.Clear();

            NativeCpuApi.GBFunc2(YCC_UNITED_FLAG_DEFINE.GB_GET_YCC_CPUID_TECH, 0, portParam, retValue);
            this.Technology = retValue.ToString();
            // No query fills CoreVoltage, so it is reset to empty on every call.
            this.CoreVoltage = string.Empty;
            

            portParam.Clear();
            retValue.Clear();

            NativeCpuApi.GBFunc2(YCC_UNITED_FLAG_DEFINE.GB_GET_YCC_CPUID_FAMILY, 0, portParam, retValue);
            this.Family = retValue.ToString();

            portParam.Clear();
            retValue.Clear();

            NativeCpuApi.GBFunc2(YCC_UNITED_FLAG_DEFINE.GB_GET_YCC_CPUID_MODEL, 0, portParam, retValue);
            this.Model = retValue.ToString();

            portParam.Clear();
            retValue.Clear();

            NativeCpuApi.GBFunc2(YCC_UNITED_FLAG_DEFINE.GB_GET_YCC_CPUID_STEPPING, 0, portParam, retValue);
            this.Stepping = retValue.ToString();

            portParam.Clear();
            retValue.Clear();

            NativeCpuApi.GBFunc2(YCC_UNITED_FLAG_DEFINE.GB_GET_YCC_CPUID_EXTFAMILY, 0, portParam, retValue);
            this.ExtFamily = retValue.ToString();

            portParam.Clear();
            retValue.Clear();

            NativeCpuApi.GBFunc2(YCC_UNITED_FLAG_DEFINE.GB_GET_YCC_CPUID_EXTMODEL, 0, portParam, retValue);
            this.ExtModel = retValue.ToString();

            portParam.Clear();
            retValue.Clear();

            NativeCpuApi.GBFunc2(YCC_UNITED_FLAG_DEFINE.GB_GET_YCC_CPUID_REVISION, 0, portParam, retValue);
            this.Revision = retValue.ToString();

            portParam.Clear();
            retValue.Clear();

            NativeCpuApi.GBFunc2(YCC_UNITED_FLAG_DEFINE.GB_GET_YCC_CPUID_SPEC, 0, portParam, retValue);
            this.Specification = retValue.ToString();

            portParam.Clear();
            retValue.Clear();

            NativeCpuApi.GBFunc2(YCC_UNITED_FLAG_DEFINE.GB_GET_YCC_CPUID_INSTRS, 0, portParam, retValue);
            this.Instrcutions = retValue.ToString();

            portParam.Clear();
            retValue.Clear();

            NativeCpuApi.GBFunc2(YCC_UNITED_FLAG_DEFINE.GB_GET_YCC_CPUID_L1D_CACHE, 0, portParam, retValue);
            this.L1DataCache = retValue.ToString();

            portParam.Clear();
            retValue.Clear();

            NativeCpuApi.GBFunc2(YCC_UNITED_FLAG_DEFINE.GB_GET_YCC_CPUID_L1I_TRACE, 0, portParam, retValue);
            this.L1Trace = retValue.ToString();

            portParam.Clear();
            retValue.Clear();

            NativeCpuApi.GBFunc2(YCC_UNITED_FLAG_DEFINE.GB_GET_YCC_CPUID_L2_CACHE, 0, portParam, retValue);
            this.L2Cache = retValue.ToString();


            portParam.Clear();
            retValue.Clear();

            NativeCpuApi.GBFunc2(YCC_UNITED_FLAG_DEFINE.GB_GET_YCC_CPUID_L3_CACHE, 0, portParam, retValue);
            this.L3Cache = retValue.ToString();


            portParam.Clear();
            retValue.Clear();

            NativeCpuApi.GBFunc2(YCC_UNITED_FLAG_DEFINE.GB_GET_YCC_CPUID_PROCNAME, 0, portParam, retValue);
            this.Name = retValue.ToString();

            portParam.Clear();
            retValue.Clear();

            NativeCpuApi.GBFunc2(YCC_UNITED_FLAG_DEFINE.GB_GET_YCC_CPUID_TDP, 0, portParam, retValue);
            this.TDP = retValue.ToString();

            // A name containing "Intel" with that exact casing selects Intel. Any other non-empty
            // name, including one spelled "intel" in lower case, gives AMD.
            if (this.Name.Length > 0)
            {
                this.Vendor = (this.Name.IndexOf("Intel") >= 0) ? ProcessorVender.Intel : ProcessorVender.AMD;
            }

            UInt32 pProcessorSignature = 0;
            // Opcode is opened around the CPUID call and closed after it. The signature is stored
            // even if the read failed, in which case it is 0.
            Opcode.Open();
            this.RetrieveProcessorSignature(out pProcessorSignature);
            Opcode.Close();

            this.ProcessorSignature = pProcessorSignature;


        }

        /// <summary>
        /// Executes CPUID leaf 1, subleaf 0, through driver index 1 and returns EAX as the
        /// signature. If the call reports failure, the out value stays 0 and EBX, ECX and EDX are
        /// discarded. The caller owns the Opcode open/close pair.
        /// </summary>
        protected void RetrieveProcessorSignature(out UInt32 pProcessorSignature)
        {
            UInt32 eaxInfo = 0;
            UInt32 ebxInfo, ecxInfo;
            UInt32 edxInfo = 0;
            ulong driverIndex = 1;

            pProcessorSignature = 0;

            if (!Opcode.CpuidTx(CPUID_1, 0, out eaxInfo, out ebxInfo, out ecxInfo, out edxInfo, driverIndex))
            {
                return;
            }

            pProcessorSignature = eaxInfo;
        }

        /// <summary>
        /// Reads ProcessorId from the first Win32_Processor instance and parses characters 8 to 15
        /// as hexadecimal. For example, "BFEBFBFF000306C3" gives 0x000306C3. Any failure, including
        /// no instances (a null string) or a shorter id, is swallowed and leaves 0.
        /// </summary>
        protected void RetrieveProcessorSignatureByWmi(out UInt32 pProcessorSignature)
        {
            pProcessorSignature = 0;

            try
            {
                ManagementClass processorClass = new ManagementClass("Win32_Processor");
                ManagementObjectCollection objectCollector = processorClass.GetInstances();
                string processorIdString = null;

                using (processorClass)
                using (objectCollector)
                foreach (ManagementObject processor in objectCollector)
                {
                    using (processor)
                    {
                        processorIdString = processor.Properties["ProcessorId"].Value.ToString();
                        // Only the first processor is used, and the using block disposes it as the
                        // loop exits.
                        break;
                    }
                }

                {
                    string processorId = "0x" + processorIdString.Substring(8, 8);
                    pProcessorSignature = Convert.ToUInt32(processorId, 16);
                }
            }
            catch (Exception)
            {
                
               
            }
        }
        /// <summary>
        /// Returns the current core frequency and bus clock as text with " MHZ" appended, and the
        /// ratio exactly as the native API returns it; all three start as empty strings.
        /// </summary>
        protected void RetrieveCurrentFrequency(out string cpuFrequency, out string bclkFrequency,
                                                out string multipilier)
        {
            StringBuilder portParam = new StringBuilder(VAL_MAX_BUFFER_SIZE);
            StringBuilder retValue = new StringBuilder(VAL_MAX_BUFFER_SIZE);


            cpuFrequency = bclkFrequency = multipilier = string.Empty;

            string portNumber;

            try
            {
                // -------------Step 1 : Pass the CPU port.----------------- //
                portNumber = this.CpuPort;
                portParam.Append(portNumber);

                // This query sends the port, but its thread-count answer is not kept. The buffers
                // are then cleared, so the frequency, bus clock and ratio queries go out with an
                // empty request buffer.
                NativeCpuApi.GBFunc2(YCC_UNITED_FLAG_DEFINE.GB_GET_YCC_CPUID_THREADS, 0, portParam, retValue);

                portParam.Clear();
                retValue.Clear();


                // -------------Step 2 : Read current CPU Frequency.----------------- //
                NativeCpuApi.GBFunc2(YCC_UNITED_FLAG_DEFINE.GB_GET_YCC_CPU_FREQUENCY, 0, portParam, retValue);
                // For example, an answer of "3400" becomes "3400 MHZ".
                cpuFrequency = retValue.ToString() + " MHZ";

                portParam.Clear();
                retValue.Clear();

                // -------------Step 3 : Read current CPU BCLK Frequency.----------------- //
                NativeCpuApi.GBFunc2(YCC_UNITED_FLAG_DEFINE.GB_GET_YCC_BUSCLK_FREQUENCY, 0, portParam, retValue);
                bclkFrequency = retValue.ToString() + " MHZ";
                portParam.Clear();
                retValue.Clear();


                // --------------Step 4 : Current multipliear------------------------//
                NativeCpuApi.GBFunc2(YCC_UNITED_FLAG_DEFINE.GB_GET_YCC_CPU_RATIO, 0, portParam, retValue);
                multipilier = retValue.ToString();
            }
            catch (Exception)
            {
                throw;
            }

        }

        /// <summary>
        /// Takes the same readings as RetrieveCurrentFrequency but through GBFunc, which returns a
        /// pointer that is read as an ANSI string. portParam is never cleared here, so every query
        /// carries the port.
        /// </summary>
        protected void RetrieveCurrentFrequencyEx(out string cpuFrequency, out string bclkFrequency,
                                                  out string multipilier)
        {
            StringBuilder portParam = new StringBuilder(VAL_MAX_BUFFER_SIZE);
            IntPtr funcReturn = IntPtr.Zero;
            string value = string.Empty;

            cpuFrequency = bclkFrequency = multipilier = string.Empty;

            string portNumber;

            try
            {
                // =========Step 1 : Pass the CPU port==============//
                portNumber = this.CpuPort;
                portParam.Append(portNumber);

                // The thread-count text is read and then overwritten by the next call.
                funcReturn = NativeCpuApi.GBFunc((uint)YCC_UNITED_FLAG_DEFINE.GB_GET_YCC_CPUID_THREADS, 0, portParam, 0);
                value = System.Runtime.InteropServices.Marshal.PtrToStringAnsi(funcReturn);


                // ---------------------------------------------------------------//
                funcReturn = NativeCpuApi.GBFunc((uint)YCC_UNITED_FLAG_DEFINE.GB_GET_YCC_CPU_FREQUENCY, 0, portParam, 0);
                value = System.Runtime.InteropServices.Marshal.PtrToStringAnsi(funcReturn);
                cpuFrequency = value + " MHZ";


                // ---------------------------------------------------------------//
                funcReturn = NativeCpuApi.GBFunc((uint)YCC_UNITED_FLAG_DEFINE.GB_GET_YCC_BUSCLK_FREQUENCY, 0, portParam, 0);
                value = System.Runtime.InteropServices.Marshal.PtrToStringAnsi(funcReturn);
                bclkFrequency = value + " MHZ";

            
                // ---------------------------------------------------------------//
                funcReturn = NativeCpuApi.GBFunc((uint)YCC_UNITED_FLAG_DEFINE.GB_GET_YCC_CPU_RATIO, 0, portParam, 0);
                value = System.Runtime.InteropServices.Marshal.PtrToStringAnsi(funcReturn);
                multipilier = value;
            }
            catch (Exception e)
            {
                throw e;
            }
          
        }

    }

}
