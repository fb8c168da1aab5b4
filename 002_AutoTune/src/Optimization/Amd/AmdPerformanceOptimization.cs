/*
 * Adapts the shared performance-optimization contract to AMD processors by reading and writing
 * overclock settings through the basic, advanced and power modules. The constructor creates those
 * modules, reads the default ratio and derives a ratio ceiling from it, and sets IsSupported only
 * when none of that throws; every other method returns false or 0 at once while IsSupported is
 * false. Writes follow one pattern: fetch a list of TuningConfigData from the advanced module,
 * change CurrentValue on each item, convert the list to SaveTunningConfigData and pass it back.
 * Reads go through the basic module instead. Any exception is caught and reported as false or 0.
 */
using System.Collections.Generic;

using Norrano.EasyTune.Common;
using Norrano.EasyTune.Common.Overclock;
using Norrano.EasyTune.Common.Overclock.Voltage;
using Norrano.Engine.EasyTune.Overclock;
using Norrano.EnvironemntControl.DataStructure;

namespace AutoTune.Optimization.Amd
{
    /// <summary>
    /// Amd processor performance optimization
    /// </summary>
    internal class AmdPerformanceOptimization : PerformanceOptimizationBase
    {

        #region FIELD VARS
        /// <summary>
        /// The over clock basic control module
        /// </summary>
        protected OverclockBasicControlModule m_overclockBasicMgr = null;

        /// <summary>
        /// The over clock advanced control module
        /// </summary>
        protected OverclockAdvancedControlModule m_overclockAdvancedMgr = null;

        /// <summary>
        /// The power control module
        /// </summary>
        protected PowerProtectionControlModule m_powerControl = null;

        /// <summary>
        /// The appid vcore
        /// </summary>
        private uint APPID_VCORE = 0x5; // 5   CPU Core Voltage
        #endregion



        #region CONSTRUCTOR
        /// <summary>
        /// Initializes a new instance of the <see cref="AmdPerformanceOptimization" /> class.
        /// </summary>
        public AmdPerformanceOptimization()
        {
            List<TuningConfigData> pDatas = null;

            // IsSupported starts false so that an exception from any module constructor or read
            // below leaves the object unsupported and DefaultRatio at 0.
            IsSupported = false;
            MaximumTemperature = 85;
            DefaultRatio = 0;

            try
            {
                m_overclockBasicMgr = new OverclockBasicControlModule();
                m_overclockAdvancedMgr = new OverclockAdvancedControlModule();
                m_powerControl = new PowerProtectionControlModule();

                pDatas = new List<TuningConfigData>();

                m_overclockAdvancedMgr.GetData
                        (OverClockControlTypes.VoltageRatio,
                            ref pDatas);

                // Only the first item's default is taken; an empty list leaves DefaultRatio at 0,
                // which the branches below turn into a ceiling of 4.
                if (pDatas.Count > 0)
                {
                    DefaultRatio = pDatas[0].DefaultValue;
                }

                // The headroom scales with the size of the default: 3600 gives 4000, 360 gives 400
                // and 36 gives 40. Defaults of exactly 100 or 1000 pass neither of the first two
                // tests and get only 4 added.
                if (DefaultRatio > 1000)
                {
                    MaximumRatio = DefaultRatio + 400;
                }
                else if (DefaultRatio > 100 && DefaultRatio < 1000)
                {
                    MaximumRatio = DefaultRatio + 40;
                }
                else
                {
                    MaximumRatio = DefaultRatio + 4;
                }
                // Reached only when none of the module calls above threw.
                IsSupported = true;
            }
            catch
            {
                IsSupported = false;
            }

        }
        #endregion

        #region OVERRIDE FUNCTIONS
        /// <summary>
        /// Sets the processor ratio.
        /// </summary>
        /// <param name="newRatio">The new ratio.</param>
        /// <returns></returns>
        public override bool SetRatio(uint newRatio)
        {
            bool result = false;
            bool reboot = false;
            bool bException = false;

            // Each guard returns false before anything is written, including the repository write
            // inside the try block.
            if (!IsSupported)
            {
                return result;
            }

            if (m_overclockAdvancedMgr == null)
            {
                return result;
            }

            if (m_powerControl == null)
            {
                return result;
            }

            List<TuningConfigData> dataRepo;
            List<SaveTunningConfigData> saveDataRepo;

            TuningConfigDataConverter tuneDataConverter = new TuningConfigDataConverter();

            dataRepo = new List<TuningConfigData>();
            saveDataRepo = new List<SaveTunningConfigData>();

            try
            {
                // always write the target value in the advanced setting
                WriteCoreRatio4Repository(newRatio);

                // The repository write above has already run by this point, so it stays in effect
                // even when this method then returns false.
                m_overclockAdvancedMgr.GetData(OverClockControlTypes.VoltageRatio,
                    ref dataRepo);

                if (dataRepo.Count == 0)
                {
                    return result;
                }

                // Every item in the ratio group must be of Ratio type; a single item of another
                // type makes the call return false before anything is saved, although earlier
                // items in the local list have already had CurrentValue changed.
                foreach (var item in dataRepo)
                {
                    if (item.Type != TuningConfigDataType.Ratio)
                    {
                        bException = true;
                    }
                    else
                    {
                        item.CurrentValue = newRatio;
                    }
                }

                if (bException)
                    return result;

                // SetData takes the converted list rather than dataRepo; a conversion that yields
                // no entries is treated as failure.
                tuneDataConverter.ToSaveTunningConfigData(ref dataRepo,
                    ref saveDataRepo);

                if (saveDataRepo.Count == 0)
                {
                    return result;
                }

                m_overclockAdvancedMgr.SetData(OverClockControlTypes.VoltageRatio,
                        ref saveDataRepo,
                        out reboot);

                // True only means SetData returned without throwing.
                result = true;
            }
            catch
            {
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Gets the processor ratio.
        /// </summary>
        /// <param name="pCurrentRatio"></param>
        public override void GetRatio(out uint pCurrentRatio)
        {
            // The value range filled in by GetProcessorRatio is discarded; only the ratio is
            // reported, and 0 is returned when the object is unsupported, the module is missing or
            // the call throws.
            uint pRatio = 0;
            TuningValueRange pValueRange = null;

            pCurrentRatio = 0;

            if (!IsSupported)
            {
                return;
            }

            if (m_overclockBasicMgr == null)
            {
                return;
            }

            try
            {
                pValueRange = new TuningValueRange();
                m_overclockBasicMgr.GetProcessorRatio(ref pRatio,
                                                            ref pValueRange);

                pCurrentRatio = pRatio;
            }
            catch
            {
                pCurrentRatio = 0;
            }
        }

        /// <summary>
        /// Sets the core VCore.
        /// </summary>
        /// <param name="newVoltage">The new VCore.</param>
        /// <returns></returns>
        public override bool SetVcore(double newVoltage)
        {
            bool result = false;
            bool reboot = false;
            bool bException = false;

            if (!IsSupported)
            {
                return result;
            }

            if (m_overclockAdvancedMgr == null)
            {
                return result;
            }

            if (m_powerControl == null)
            {
                return result;
            }

            List<TuningConfigData> dataRepo;
            List<SaveTunningConfigData> saveDataRepo;

            TuningConfigDataConverter tuneDataConverter = new TuningConfigDataConverter();

            dataRepo = new List<TuningConfigData>();
            saveDataRepo = new List<SaveTunningConfigData>();

            try
            {

                // The voltage group must contain only CPU voltage items carrying the VCore
                // application id; any other item makes the call return false without saving.
                m_overclockAdvancedMgr.GetData(OverClockControlTypes.VoltageMode,
                    ref dataRepo);

                if (dataRepo.Count == 0)
                {
                    return result;
                }

                foreach (var item in dataRepo)
                {
                    if( (item.Type != TuningConfigDataType.CPUVoltage) ||
                        (item.ApplicationId != APPID_VCORE))
                    {
                        bException = true;
                    }
                    else
                    {
                        // The voltage is scaled by the first range's precision and rounded to the
                        // nearest integer by Convert.ToUInt16, so with a precision of 1000, 1.25
                        // becomes 1250. A negative result or one above 65535 throws
                        // OverflowException, and an item with no ranges throws on the index; both
                        // are caught and yield false.
                        item.CurrentValue = System.Convert.ToUInt16(newVoltage * item.ValueRanges[0].Precision);
                    }
                }

                if (bException)
                    return result;

                tuneDataConverter.ToSaveTunningConfigData(ref dataRepo,
                    ref saveDataRepo);

                if (saveDataRepo.Count == 0)
                {
                    return result;
                }

                m_overclockAdvancedMgr.SetData(OverClockControlTypes.VoltageMode,
                        ref saveDataRepo,
                        out reboot);

                result = true;
            }
            catch
            {
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Gets the core VCore.
        /// </summary>
        /// <param name="pCurrentVoltage"></param>
        public override void GetVcore(out double pCurrentVoltage)
        {
            List<TuningConfigData> pCurrentTuningConfigDatas = null;

            pCurrentVoltage = 0;

            if (!IsSupported)
            {
                return;
            }

            if (m_overclockBasicMgr == null)
            {
                return;
            }

            try
            {
                pCurrentTuningConfigDatas = new List<TuningConfigData>();

                // Reads come from the basic module's voltage config, not from the advanced module
                // that SetVcore writes to. The result is the stored integer divided by the
                // precision, e.g. 1250 / 1000 gives 1.25; if several items carry the VCore id the
                // last one wins, and if none does the result stays 0.
                m_overclockBasicMgr.GetVoltageConfig(
                                        ref pCurrentTuningConfigDatas);

                foreach (var item in pCurrentTuningConfigDatas)
                {
                    if (item.ApplicationId == APPID_VCORE)
                    {
                        pCurrentVoltage = (double)item.CurrentValue / item.ValueRanges[0].Precision;
                    }
                }
            }
            catch
            {
                pCurrentVoltage = 0;
            }

        }
        #endregion
    }
}
