/*
 * Picks one processor-specific optimizer at construction and exposes it through a single facade.
 * The constructor asks ProcessorInterpretor for the vendor and signature, maps Intel signatures to
 * a code name and a matching subclass, and gives any AMD processor AmdPerformanceOptimization.
 * Every public member checks first that an optimizer exists, and SetRatio and GetRatio also check
 * IsSupported. An unknown vendor, an Ice Lake part or a failed construction therefore yields false
 * or 0 instead of an exception.
 */
using System;

using Norrano.Processor;
using Norrano.Processor.Intel;
using Norrano.Processor.Amd;

using AutoTune.Optimization.Intel;
using AutoTune.Optimization.Amd;

namespace AutoTune.Optimization
{
    internal class ProcessorPerformanceOptimization
    {
        /// <summary>
        /// Null when no optimizer applies or its construction threw; every member below treats null
        /// as unsupported.
        /// </summary>
        private PerformanceOptimizationBase m_performanceOptimizer;

        public ProcessorPerformanceOptimization()
        {
            // GetManuature assigns both out values, so the INTEL start value never reaches the
            // switch.
            ProcessorVendors tProcessorManufature = ProcessorVendors.INTEL;
            UInt32 tProcessorSignature = 0;

            try
            {
                ProcessorInterpretor.GetManuature(out tProcessorManufature, out tProcessorSignature);
                // Vendors other than Intel and AMD match no case and leave the optimizer null.
                switch (tProcessorManufature)
                {
                    case ProcessorVendors.INTEL:
                        InitIntelObjects(tProcessorSignature);
                        break;
                    case ProcessorVendors.AMD:
                        InitAmdObjects(tProcessorSignature);
                        break;
                }
            }
            catch(Exception ex)
            {
                // Errors here are only printed to the console; the object is still created,
                // without an optimizer.
                Console.WriteLine(ex);
            }
        }

        /// <summary>
        /// Cpu最佳化工具運行時支持。
        /// 
        /// 傳回:
        ///     如是傳回值為真, 就可以正常的支持本系統專用於超頻最佳化功能。
        ///     否則本專用系統無法應用於本產品。
        /// </summary>
        public bool IsSupported
        {
            get
            {
                // False when no optimizer was chosen; otherwise the chosen class's own support
                // check decides.
                if (m_performanceOptimizer == null)
                {
                    return false;
                }
                return m_performanceOptimizer.IsSupported;
            }
        }

        /// <summary>
        /// CPU的建議最高溫度度數。
        /// </summary>
        public double MaximumTemperature 
        {
            get 
            {
                if (m_performanceOptimizer == null)
                {
                    // Zero stands for "unknown" here and in MaximumRatio and DefaultRatio below.
                    return 0;
                }

                return m_performanceOptimizer.MaximumTemperature;
            }
        }

        /// <summary>
        /// CPU最大的時基。
        /// </summary>
        public uint MaximumRatio
        {
            get
            {
                if (m_performanceOptimizer == null)
                {
                    return 0;
                }

                return m_performanceOptimizer.MaximumRatio;
            }
        }

        /// <summary>
        /// CPU預設的時基。
        /// </summary>
        public uint DefaultRatio
        {
            get
            {
                if (m_performanceOptimizer == null)
                {
                    return 0;
                }

                return m_performanceOptimizer.DefaultRatio;
            }
        }

        /// <summary>
        /// 設定新的時基(CPU_TEMP)。
        /// </summary>
        /// <param name="newRatio">新的時基值(CPU_TEMP)。</param>
        /// <returns>Cpu時基成功設定傳回真, 否則為假。</returns>
        public bool SetRatio(uint newRatio)
        {
            bool tSucceed = false;

            if (m_performanceOptimizer == null)
            {
                return tSucceed;
            }

            // An optimizer that reports itself unsupported is never asked to set a ratio.
            if (!m_performanceOptimizer.IsSupported)
            {
                return tSucceed;
            }

            tSucceed = m_performanceOptimizer.SetRatio(newRatio);
            return tSucceed;
        }

        /// <summary>
        /// 取得目前時基使用量(CPU_TEMP)。
        /// </summary>
        /// <param name="pCurrentRatio">目前時基使用值(CPU_TEMP)。</param>
        public void GetRatio(out uint pCurrentRatio)
        {
            // Assigned before the checks so callers always receive 0 when no ratio can be read.
            pCurrentRatio = 0;

            if (m_performanceOptimizer == null)
            {
                return;
            }

            if (!m_performanceOptimizer.IsSupported)
            {
                return;
            }

            m_performanceOptimizer.GetRatio(out pCurrentRatio);
        }

        /// <summary>
        /// 初始化支持Intel CPU的物件。
        /// </summary>
        /// <param name="processorSignature">CPUID的簽名。</param>
        private void InitIntelObjects(UInt32 processorSignature)
        {
            IntelCodeNames tCodeName = IntelCodeNames.NULL_VALUE;
            
            try
            {
                // If signature parsing or a subclass constructor throws, the empty catch leaves
                // the optimizer null and IsSupported reports false.
                IntelCPUParser.ToCodeName(processorSignature, out tCodeName);
                switch (tCodeName)
                {
                    case IntelCodeNames.Skylake:
                        m_performanceOptimizer = new IntelSkylakePerformanceOptimization();
                        break;
                    case IntelCodeNames.Kabylake:
                        m_performanceOptimizer = new IntelKabylakePerformanceOptimization();
                        break;
                    case IntelCodeNames.Haswell_E:
                        m_performanceOptimizer = new IntelHaswellEPerformanceOptimization();
                        break;
                    case IntelCodeNames.Broadwell_E:
                        m_performanceOptimizer = new IntelBroadwellEPerformanceOptimization();
                        break;
                    case IntelCodeNames.Kabylake_X:
                        m_performanceOptimizer = new IntelKabylakeXPerformanceOptimization();
                        break;
                    case IntelCodeNames.Skylake_X:
                        m_performanceOptimizer = new IntelSkylakeXPerformanceOptimization();
                        break;
                    case IntelCodeNames.Coffeelake:
                        m_performanceOptimizer = new IntelCoffeelakePerformanceOptimization();
                        break;
                    case IntelCodeNames.Cometlake:
                        m_performanceOptimizer = new IntelCometlakePerformanceOptimization();
                        break;
                    // Ice Lake leaves the optimizer null, so IsSupported is false for it.
                    case IntelCodeNames.Icelake:
                        break;
                    default:
                        // Any other Intel code name, including NULL_VALUE, falls back to the
                        // generic IntelPerformanceOptimization.
                        m_performanceOptimizer = new IntelPerformanceOptimization();
                        break;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// 初始化支持AMD CPU的物件。
        /// </summary>
        /// <param name="processorSignature">CPUID的簽名。</param>
        private void InitAmdObjects(UInt32 processorSignature)
        {
            AmdCodeNames tCodeName = AmdCodeNames.NULL_VALUE;
            AmdSocketTypes tCpuSocket = AmdSocketTypes.NULL_VALUE;
            try
            {
                // The parsed code name and socket are not used further; only an exception from the
                // parse stops the optimizer from being created.
                AmdCPUParser.ToCodeName(processorSignature, out tCodeName, out tCpuSocket);
                m_performanceOptimizer = new AmdPerformanceOptimization();
            }
            catch { }
        }
    }
}
