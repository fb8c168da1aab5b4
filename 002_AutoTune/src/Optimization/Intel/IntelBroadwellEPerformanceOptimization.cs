/*
 * For Broadwell-E processors, keeps the inherited Haswell-E setup and, only when that base
 * constructor has left IsSupported true, replaces the temperature ceiling with 95 and the ratio
 * ceiling with 43.
 */
using Norrano.EasyTune.Common;
using Norrano.EasyTune.Common.Overclock.Advanced;

using Norrano.Processor;

using Norrano.StressTest;
using Norrano.StressTest.Intel;

namespace AutoTune.Optimization.Intel
{
    /// <summary>
    /// Intel BroadwellE第一代CPU最佳化超頻設定類別。
    /// 
    /// 備註: 使用此類別的前提就是, 必須確保其是當前使用的CPU, 否則會出問題!!
    /// </summary>
    internal class IntelBroadwellEPerformanceOptimization : IntelHaswellEPerformanceOptimization
    {
        public IntelBroadwellEPerformanceOptimization()
        {
            if (IsSupported == false)
            {
                return;
            }

            // Thermal 100~85℃
            MaximumTemperature = 95;

            MaximumRatio = 43;
        }
    }
}
