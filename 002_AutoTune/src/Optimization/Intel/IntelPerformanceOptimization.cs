/*
 * Implements the performance-optimization contract for Intel processors and is the base of the
 * Skylake and Skylake-X variants, which reuse its modules, DefaultRatio and IsSupported. The
 * constructor reads the default ratio from the advanced module and sets the ratio ceiling; ratio
 * writes fetch the ratio group, overwrite each item and save it back. VCore handling is layered:
 * RetrieveVCoreVoltage loads the voltage group and locates the VCore item, and both GetVcore and
 * ChangeVCoreVoltage build on it, converting between volts and stored integers through the item's
 * precision. Failures surface as false or 0 rather than as exceptions.
 */
using System.Collections.Generic;

using Norrano.EasyTune.Common;
using Norrano.EasyTune.Common.Overclock;
using Norrano.EasyTune.Common.Overclock.Voltage;
using Norrano.Engine.EasyTune.Overclock;
using TuningValueRange = Norrano.EnvironemntControl.DataStructure.TuningValueRange;

namespace AutoTune.Optimization.Intel
{
    /// <summary>
    /// Intel processor performance optimization
    /// </summary>
    internal class IntelPerformanceOptimization : PerformanceOptimizationBase
    {

        #region FIELD VARS
        /// <summary>
        /// Used by GetRatio to read the processor ratio; GetVcore only checks it for null before
        /// reading through the advanced module.
        /// </summary>
        protected OverclockBasicControlModule m_overclockBasicMgr = null;

        /// <summary>
        /// All ratio and voltage group reads and writes go through this module; ChangeVCoreVoltage
        /// and RetrieveVCoreVoltage also require its own IsSupported flag.
        /// </summary>
        protected OverclockAdvancedControlModule m_overclockAdvancedMgr = null;

        /// <summary>
        /// Protected so the Skylake subclasses can read and write the VRDDC power-protection group
        /// through the instance created here.
        /// </summary>
        protected PowerProtectionControlModule m_powerControl = null;

        /// <summary>
        /// Passed to FindData.IndexOf to locate the VCore item within the voltage group.
        /// </summary>
        private int APPID_VCORE = 5;

        public IntelPerformanceOptimization()
        {
            List<TuningConfigData> pDatas = null;

            // The fixed ceiling of 46 stands whenever the advanced module returns no ratio data;
            // otherwise it is replaced by the default plus 6, so 40 gives 46 and 42 gives 48.
            IsSupported = false;
            MaximumTemperature = 100;
            MaximumVoltage = 0;
            MaximumRatio = 46;
            DefaultRatio = 0;

            try
            {
                m_overclockBasicMgr = new OverclockBasicControlModule();
                m_overclockAdvancedMgr = new OverclockAdvancedControlModule();
                m_powerControl = new PowerProtectionControlModule();

                pDatas = new List<TuningConfigData>();

                m_overclockAdvancedMgr.GetData(OverClockControlTypes.VoltageRatio,
                    ref pDatas);

                if (pDatas.Count > 0)
                {
                    DefaultRatio = pDatas[0].DefaultValue;
                    MaximumRatio = DefaultRatio + 6;
                }

                // IsSupported becomes true even when the ratio list was empty, which leaves
                // DefaultRatio at 0.
                IsSupported = true;
            }
            catch
            {
                IsSupported = false;
            }

        }

        /// <summary>
        /// Follows the same flow as the other ratio writers, but this version does not require the
        /// power module. The repository write runs before the advanced data is read, so it remains
        /// in effect when the method later returns false.
        /// </summary>
        public override bool SetRatio(uint newRatio)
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

            try
            {
                // always write the target value in the advanced setting
                WriteCoreRatio4Repository(newRatio);

                List<TuningConfigData> dataRepo;
                List<SaveTunningConfigData> saveDataRepo;

                TuningConfigDataConverter tuneDataConverter = new TuningConfigDataConverter();

                dataRepo = new List<TuningConfigData>();
                saveDataRepo = new List<SaveTunningConfigData>();

                m_overclockAdvancedMgr.GetData(OverClockControlTypes.VoltageRatio,
                    ref dataRepo);

                if (dataRepo.Count == 0)
                {
                    return result;
                }

                // Any item that is not of Ratio type aborts the call before anything is saved.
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

                tuneDataConverter.ToSaveTunningConfigData(ref dataRepo,
                    ref saveDataRepo);

                if (saveDataRepo.Count == 0)
                {
                    return result;
                }

                m_overclockAdvancedMgr.SetData(OverClockControlTypes.VoltageRatio,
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
        /// Gets the processor ratio.
        /// </summary>
        /// <param name="pCurrentRatio"></param>
        public override void GetRatio(out uint pCurrentRatio)
        {
            // Only the ratio is reported; the value range is discarded, and 0 covers the
            // unsupported, missing-module and exception cases alike.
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
            // Delegates to ChangeVCoreVoltage and drops the original and default voltages it
            // reports.
            bool result = false;
            double pOriginalVoltage = 0;
            double pDefaultVoltage = 0;

            result = ChangeVCoreVoltage(newVoltage,
                                        out pOriginalVoltage,
                                        out pDefaultVoltage);

            return result;
        }

        /// <summary>
        /// Gets the core VCore.
        /// </summary>
        /// <param name="pCurrentVoltage"></param>
        public override void GetVcore(out double pCurrentVoltage)
        {
            // Although the guard checks the basic module, the data comes from the advanced module
            // through RetrieveVCoreVoltage, which performs its own support checks and leaves the
            // index at -1 when they fail.
            List<TuningConfigData> pCurrentTuningConfigDatas = null;
            int pDataIndex4VCore = 0;
            uint precision = 0;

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

                RetrieveVCoreVoltage(ref pCurrentTuningConfigDatas,
                                          out pDataIndex4VCore);


                // Each check below returns 0 instead of letting an index, range lookup or division
                // fail: VCore item not found, empty list, index out of range, no ranges, or zero
                // precision.
                if (pDataIndex4VCore == -1)
                {
                    return;
                }

                if (pCurrentTuningConfigDatas.Count == 0)
                {
                    return;
                }

                if (pDataIndex4VCore >= pCurrentTuningConfigDatas.Count)
                {
                    return;
                }

                if (pCurrentTuningConfigDatas[pDataIndex4VCore].ValueRanges.Count == 0)
                {
                    return;
                }


                precision = pCurrentTuningConfigDatas[pDataIndex4VCore].ValueRanges[0].Precision;

                if (precision == 0)
                {
                    return;
                }

                // A stored value of 0 is reported as 0 without dividing; otherwise, for example,
                // 1300 with a precision of 1000 gives 1.3.
                if (pCurrentTuningConfigDatas[pDataIndex4VCore].CurrentValue > 0)
                {
                    pCurrentVoltage = (double)pCurrentTuningConfigDatas[pDataIndex4VCore].CurrentValue / precision;
                }
            }
            catch
            {
                pCurrentVoltage = 0;
            }
        }
        #endregion

        #region PROTECTED FUNCTIONS
        /// <summary>
        /// Writes a new VCore into the advanced module's voltage group and reports, through the out
        /// parameters, the default and the previous voltage in volts; both stay 0 whenever the
        /// method returns before reading them. A request of exactly 0 is refused.
        /// </summary>
        protected bool ChangeVCoreVoltage(double newVoltage,
                                               out double pOriginalVoltage,
                                               out double pDefaultVoltage)
        {
            bool result = false;
            TuningConfigDataConverter tuneDataConvertor = null;
            List<TuningConfigData> pCurrentTuningConfigDatas = null;
            List<SaveTunningConfigData> pSaveDatas = null;
            bool pNeedReboot = false;
            int pDataIndex4VCore = -1;
            uint pPrecision = 0;

            pOriginalVoltage = 0d;
            pDefaultVoltage = 0d;

            if (!IsSupported)
            {
                return result;
            }

            if (m_overclockAdvancedMgr == null || !m_overclockAdvancedMgr.IsSupported)
            {
                return result;
            }

            if (newVoltage == 0)
            {
                return result;
            }

            try
            {
                pCurrentTuningConfigDatas = new List<TuningConfigData>();
                pSaveDatas = new List<SaveTunningConfigData>();
                tuneDataConvertor = new TuningConfigDataConverter();

                RetrieveVCoreVoltage(ref pCurrentTuningConfigDatas,
                                          out pDataIndex4VCore);

                if (pDataIndex4VCore == -1)
                {
                    return result;
                }

                if (pCurrentTuningConfigDatas.Count == 0)
                {
                    return result;
                }

                if (pDataIndex4VCore >= pCurrentTuningConfigDatas.Count)
                {
                    return result;
                }

                if (pCurrentTuningConfigDatas[pDataIndex4VCore].ValueRanges.Count == 0)
                {
                    return result;
                }

                pPrecision = pCurrentTuningConfigDatas[pDataIndex4VCore].ValueRanges[0].Precision;

                if (pPrecision == 0)
                {
                    return result;
                }

                // Both values are read before CurrentValue is overwritten, so pOriginalVoltage
                // holds the setting that was in force before this call.
                pDefaultVoltage = (double)pCurrentTuningConfigDatas[pDataIndex4VCore].DefaultValue / pPrecision  ;
                pOriginalVoltage = (double)pCurrentTuningConfigDatas[pDataIndex4VCore].CurrentValue / pPrecision;

                // Convert.ToUInt32 rounds to the nearest integer, with halves going to even, so
                // with a precision of 1000, 1.3 becomes 1300. A negative voltage throws
                // OverflowException, which the catch turns into false.
                pCurrentTuningConfigDatas[pDataIndex4VCore].CurrentValue =
                    System.Convert.ToUInt32(newVoltage * pPrecision);

                // The whole voltage group is converted and saved, so the other items go back with
                // the values just read.
                tuneDataConvertor.ToSaveTunningConfigData(ref pCurrentTuningConfigDatas,
                                                               ref pSaveDatas);

                if (pSaveDatas.Count == 0)
                {
                    return result;
                }

                m_overclockAdvancedMgr.SetData(OverClockControlTypes.VoltageMode,
                                                    ref pSaveDatas,
                                                    out pNeedReboot);

                result = true;
            }
            catch
            {
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Fills the caller's list with the advanced module's voltage group and reports the VCore
        /// item's position in it, or -1. A null list returns at once; a non-null list is cleared
        /// first, so the caller sees an empty list whenever the support checks fail.
        /// </summary>
        protected void RetrieveVCoreVoltage(ref List<TuningConfigData> pCurrentTuningConfigDatas,
                                              out int pDataIndex4VCore)
        {

            // initialize
            pDataIndex4VCore = -1;

            if (pCurrentTuningConfigDatas == null)
            {
                return;
            }

            if (pCurrentTuningConfigDatas.Count > 0)
            {
                pCurrentTuningConfigDatas.Clear();
            }

            if (!IsSupported)
            {
                return;
            }

            if (m_overclockAdvancedMgr == null || !m_overclockAdvancedMgr.IsSupported)
            {
                return;
            }


            try
            {

                m_overclockAdvancedMgr.GetData(OverClockControlTypes.VoltageMode,
                                                    ref pCurrentTuningConfigDatas);

                if (pCurrentTuningConfigDatas.Count == 0)
                {
                    return;
                }

                // Callers still check this index against -1 and against the list count before
                // using it.
                pDataIndex4VCore = FindData.IndexOf(APPID_VCORE,
                                                     ref pCurrentTuningConfigDatas);
            }
            catch
            {
                pDataIndex4VCore = -1;
            }
        }

        #endregion
    }
}
