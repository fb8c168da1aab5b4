using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Norrano.EasyTune.Common;
using Norrano.EasyTune.Common.Overclock;
using Norrano.EasyTune.Common.Overclock.QuickBoost;
using Norrano.NativeAPI;

namespace Norrano.EasyTune.Overclock.QuickBoost
{
    /// <summary>
    /// Quick Boost sets the processor ratio items (the MULTIPLIER_CONTROL group) for a level:
    /// energy saving takes the lowest ratio, the default level the default ratio, and boost levels
    /// one to three the default ratio raised by 2, 4 and 6, at most to the highest ratio.
    /// </summary>
    public class QuickBoostControl
    {
        #region Constants

        /// <summary>
        /// IA32_PERF_CTL; bits 15:8 hold the target ratio.
        /// </summary>
        private const UInt32 MSR_IA32_PERF_CTL = 0x199;
        private const UInt32 VAL_RATIO_STEP = 2;
        private const Double VAL_DEFAULT_BCLK = 100.0;

        private static readonly QuickBoostLevels[] m_levels = new QuickBoostLevels[]
        {
            QuickBoostLevels.ENERGYSAVE2, QuickBoostLevels.DEFAULT1, QuickBoostLevels.QB1_MODE1, QuickBoostLevels.QB2_MODE2, QuickBoostLevels.QB3_MODE3
        };

        #endregion

        #region Variables

        private OverclockControl m_overclockMgr;

        #endregion

        #region Constructors

        public QuickBoostControl()
            : this(null)
        {
        }

        public QuickBoostControl(OverclockControl oOverclockManager)
        {
            m_overclockMgr = oOverclockManager ?? new OverclockControl();
        }

        #endregion

        #region Properties

        /// <summary>
        /// The ratio can be raised above its default.
        /// </summary>
        public bool IsSupport
        {
            get
            {
                List<TuningConfigData> ratios = ReadRatios();

                return ratios.Count > 0 && RatioOf(QuickBoostLevels.QB1_MODE1, ratios[0]) > ratios[0].DefaultValue;
            }
        }

        public bool IsSupported
        {
            get { return IsSupport; }
        }

        /// <summary>
        /// The level whose ratio the first ratio item holds; NONE for any other ratio. Energy
        /// saving while OverclockAdvancedControl.SetSaving has it on, which leaves the ratio alone.
        /// </summary>
        public QuickBoostLevels CurrentLevel
        {
            get
            {
                if (IsSaving())
                {
                    return QuickBoostLevels.ENERGYSAVE2;
                }

                List<TuningConfigData> ratios = ReadRatios();

                return (ratios.Count == 0) ? QuickBoostLevels.NONE :
                    m_levels.FirstOrDefault(level => RatioOf(level, ratios[0]) == ratios[0].CurrentValue);
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// The frequency in GHz at the default ratio.
        /// </summary>
        public void GetOriginalCpuFrequency(out float pFrequency)
        {
            GetCpuFrequencyEstermation(QuickBoostLevels.DEFAULT1, out pFrequency);
        }

        /// <summary>
        /// The frequency in GHz at the level's ratio; NONE gives the current one.
        /// </summary>
        public void GetCpuFrequencyEstermation(QuickBoostLevels level, out float pFrequency)
        {
            List<TuningConfigData> ratios = ReadRatios();
            Double busClock = 0;

            if (!Double.TryParse(OverclockControl.ReadProcessorValue(YCC_UNITED_FLAG_DEFINE.GB_GET_YCC_BUSCLK_FREQUENCY), NumberStyles.Float, CultureInfo.InvariantCulture, out busClock) || busClock <= 0)
            {
                busClock = VAL_DEFAULT_BCLK;
            }

            pFrequency = (ratios.Count == 0) ? 0.0f : (float)(RatioOf(level, ratios[0]) * busClock / 1000.0);
        }

        public void GetCpuFrequencyEstermation(QUICK_BOOST_LEVEL level, out float pFrequency)
        {
            GetCpuFrequencyEstermation((QuickBoostLevels)level, out pFrequency);
        }

        /// <summary>
        /// Writes the level's ratio to every ratio item; it takes effect after a reboot. NONE
        /// writes nothing.
        /// </summary>
        public void SetLevel(QuickBoostLevels level)
        {
            if (level == QuickBoostLevels.NONE)
            {
                return;
            }

            EasySetupControl.Write(ReadRatios().Select(data => new SaveTunningConfigData()
            {
                ApplicationId = data.ApplicationId,
                CurrentValue = RatioOf(level, data),
                IsEditable = true
            }).ToList());
        }

        public void SetLevel(QUICK_BOOST_LEVEL level)
        {
            SetLevel((QuickBoostLevels)level);
        }

        /// <summary>
        /// Sets the level as SetLevel does and gives the processor its ratio at once; nothing
        /// happens when the level is already set.
        /// </summary>
        public void SetLevel_RealTime(QuickBoostLevels level)
        {
            List<TuningConfigData> ratios = ReadRatios();

            if (level == QuickBoostLevels.NONE || ratios.Count == 0 || level == CurrentLevel)
            {
                return;
            }

            UInt64 perfControl = (UInt64)RatioOf(level, ratios[0]) << 8;

            SetLevel(level);
            NativeYccMethods.WriteMSR(MSR_IA32_PERF_CTL, ref perfControl);
        }

        public void SetLevel_RealTime(QUICK_BOOST_LEVEL level)
        {
            SetLevel_RealTime((QuickBoostLevels)level);
        }

        #endregion

        #region Private Methods

        private List<TuningConfigData> ReadRatios()
        {
            List<TuningConfigData> ratios = new List<TuningConfigData>();

            m_overclockMgr.GetData(OVERCLOCK_CONTROL_TYPE.MULTIPLIER_CONTROL, ref ratios);
            return ratios;
        }

        /// <summary>
        /// Energy saving is on: every processor frequency item is at its lowest value, below its
        /// default.
        /// </summary>
        private static bool IsSaving()
        {
            List<TuningConfigData> cores = EasySetupControl.Read((UInt32)OverClockControlTypes.OVERCLOCK_CPUFREQUENCY);

            return cores.Count > 0 && cores.All(data => data.ValueRanges.Count > 0 && data.CurrentValue == data.ValueRanges[0].BaseValue &&
                                                        data.CurrentValue < data.DefaultValue);
        }

        private static UInt32 RatioOf(QuickBoostLevels level, TuningConfigData data)
        {
            UInt32 maximum = data.ValueRanges.Select(range => range.MaximumValue).DefaultIfEmpty(data.DefaultValue).Max();

            switch (level)
            {
                case QuickBoostLevels.NONE:
                    return data.CurrentValue;

                case QuickBoostLevels.ENERGYSAVE2:
                    return data.ValueRanges.Select(range => range.BaseValue).DefaultIfEmpty(data.DefaultValue).Min();

                default:
                    return Math.Min(data.DefaultValue + VAL_RATIO_STEP * (UInt32)(level - QuickBoostLevels.DEFAULT1), Math.Max(maximum, data.DefaultValue));
            }
        }

        #endregion
    }
}
