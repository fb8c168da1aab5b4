/*
 * Specialises the Intel optimization for Skylake-X processors, where the core count decides how a
 * ratio change is applied. The constructor takes the core count from the processor setting record
 * and gives parts with more than 10 cores less ratio headroom. On parts with 10 cores or fewer,
 * SetRatio first selects a VRDDC power-protection option and raises VCore according to the ratio
 * step, then writes the ratio; on larger parts it writes only the ratio. Earlier writes stay in
 * place if a later step fails or returns early.
 */
using System.Collections.Generic;

using Norrano.EasyTune.Common;
using Norrano.EasyTune.Common.Overclock;
using Norrano.EasyTune.Common.Overclock.Voltage;
using Norrano.Engine.EasyTune.Overclock;
using Norrano.Engine.EasyTune.Misc;
using Norrano.OverClock;


namespace AutoTune.Optimization.Intel
{
    /// <summary>
    /// Intel processor performance optimization
    /// </summary>
    internal class IntelSkylakeXPerformanceOptimization : IntelPerformanceOptimization
    {

        #region PUBLIC PROPERTIES

        /// <summary>
        /// Stays 0 on an unsupported instance because the constructor returns before reading it;
        /// SetRatio also returns before using it in that case.
        /// </summary>
        public int CoreCount
        {
            get;
            protected set;
        }

        #endregion



        #region CONSTRUCTOR
        public IntelSkylakeXPerformanceOptimization()
            : base()
        {
            if (!IsSupported)
            {
                return;
            }

            MaximumTemperature = 99;

            // On a freshly constructed instance the check is met, so the count is read from
            // m_processorSettingRecordMgr before the ceiling is chosen.
            if (CoreCount == 0)
            {
                CoreCount = m_processorSettingRecordMgr.CoreCount;
            }

            // More than 10 cores gives 2 steps above the default, otherwise 3: a default of 40
            // yields 42 or 43.
            if (CoreCount > 10)
            {
                MaximumRatio = DefaultRatio + 2;
            }
            else
            {
                MaximumRatio = DefaultRatio + 3;
            }

            MaximumVoltage = 1.30;

            CoreCount = m_processorSettingRecordMgr.CoreCount;
        }
        #endregion

        #region OVERRIDE FUNCTIONS
        public override bool SetRatio(uint newRatio)
        {
            bool result = false;
            bool reboot = false;
            bool bException = false;
            int keywordIndex = 0;
            double voltageOffset = 0;
            int index = 0;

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
            TuningConfigDataConverter tuneDataConverter = new TuningConfigDataConverter();

            List<TuningConfigData> dataRepo;
            List<SaveTunningConfigData> saveDataRepo;
            List<TuningConfigData> pCurrentVoltageDatas;
            List<SaveTunningConfigData> pSaveVoltageDatas;
            List<TuningConfigData> retrieveDataRepo;
            List<SaveTunningConfigData> retrieveSaveDataRepo;


            dataRepo = new List<TuningConfigData>();
            saveDataRepo = new List<SaveTunningConfigData>();


            pCurrentVoltageDatas = new List<TuningConfigData>();
            pSaveVoltageDatas = new List<SaveTunningConfigData>();
            retrieveDataRepo = new List<TuningConfigData>();
            retrieveSaveDataRepo = new List<SaveTunningConfigData>();

            ControlConfigDataCollection controlDataRepo = new ControlConfigDataCollection();

            try
            {
                // always write the target value in the advanced setting
                WriteCoreRatio4Repository(newRatio);


                // if less than or equal 10 cores, then need to adjust some Advanced control setting
                if (CoreCount <= 10)
                {
                    // As in the Skylake class, the data is converted to control entries and
                    // written back only when the conversion yields some; index keeps
                    // retrieveDataRepo and controlDataRepo aligned by position.
                    m_powerControl.GetData(PowerProtectionTypes.VRDDC, ref retrieveDataRepo);
                    tuneDataConverter.ToControlConfigData(ref retrieveDataRepo, ref controlDataRepo);

                    // for certain model, this power control no support
                    if (controlDataRepo.Count != 0)
                    {
                        foreach (var item in retrieveDataRepo)
                        {
                            if (item.ApplicationId == 27 && item.ValueRanges.Count > 0)
                            {
                                //find if 'High' keyword exists in the special signature.
                                keywordIndex = FindIndexOfKeyword(item.SpecialString, "High");

                                // The option comes from the "High" keyword lookup when it returns
                                // 0 or more; otherwise, with more than three value ranges, the
                                // third option from the end of Parameters is taken (5 parameters
                                // give index 2), and with three or fewer the first option is
                                // taken.
                                if (keywordIndex >= 0)
                                {
                                    controlDataRepo[index].CurrentIndex = keywordIndex;
                                }
                                else
                                {
                                    if (item.ValueRanges.Count > 3)
                                    {
                                        controlDataRepo[index].CurrentIndex = controlDataRepo[index].Parameters.Count - 3;
                                    }
                                    else
                                    {
                                        controlDataRepo[index].CurrentIndex = 0;
                                    }
                                }

                            }
                            index++;
                        }

                        tuneDataConverter.ToSaveTunningConfigData(ref retrieveDataRepo, ref controlDataRepo, ref retrieveSaveDataRepo);
                        m_powerControl.SetData(PowerProtectionTypes.VRDDC, ref retrieveSaveDataRepo);
                    }


                    // This offset starts at DefaultRatio + 2 and has no cap: a default of 40 with
                    // a target of 42 gives 0.01, and a target of 43 gives 0.02; lower targets
                    // leave it at 0. The VCore written below is 1.25 plus this offset.
                    if (newRatio >= DefaultRatio + 2)
                    {
                        voltageOffset = (newRatio - DefaultRatio - 1) * 0.01;
                    }

                    m_overclockAdvancedMgr.GetData(OverClockControlTypes.VoltageMode,
                        ref pCurrentVoltageDatas);

                    foreach (var item in pCurrentVoltageDatas)
                    {
                        // The VCore item is set to 1.25 V plus the offset; the cast truncates. Only the
                        // first match is changed.
                        if (item.ApplicationId == (uint)TuningAppId.App_Voltage_CPUVCoreVoltage)
                        {
                            if (item.ActiveValue > item.ValueRanges[0].MaximumValue)
                            {
                                item.ActiveValue = item.ValueRanges[0].MaximumValue;
                            }
                            item.CurrentValue = (uint)((1.25 + voltageOffset) * item.ValueRanges[0].Precision);
                            break;
                        }
                    }

                    tuneDataConverter.ToSaveTunningConfigData(ref pCurrentVoltageDatas,
                        ref pSaveVoltageDatas);

                    // An empty converted voltage list skips that write without stopping the ratio
                    // write.
                    if (pSaveVoltageDatas.Count != 0)
                    {
                        m_overclockAdvancedMgr.SetData(OverClockControlTypes.VoltageMode,
                                ref pSaveVoltageDatas,
                                out reboot);
                    }
                }

                // The ratio write runs for every core count and requires every returned item to be
                // of Ratio type.
                m_overclockAdvancedMgr.GetData(OverClockControlTypes.VoltageRatio,
                    ref dataRepo);

                if (dataRepo.Count == 0)
                {
                    return result;
                }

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

                // True means every SetData call reached returned without throwing.
                result = true;
            }
            catch
            {
                result = false;
            }

            return result;
        }
        #endregion
    }
}
