/*
 * Specialises the Intel optimization for Skylake processors: the constructor tightens the
 * temperature, ratio and voltage limits, and SetRatio raises the core voltage along with the
 * ratio. A ratio write runs three steps in order: adjust the VRDDC power-protection setting, write
 * a VCore derived from the target ratio, then write the ratio itself. An exception or early return
 * in a later step does not undo the earlier ones. Reading the ratio and voltage, and setting
 * Vcore, are inherited unchanged.
 */
using System.Collections.Generic;

using Norrano.EasyTune.Common;
using Norrano.EasyTune.Common.Overclock;
using Norrano.EasyTune.Common.Overclock.Voltage;
using Norrano.Engine.EasyTune.Overclock;

namespace AutoTune.Optimization.Intel
{
    /// <summary>
    /// Intel processor performance optimization
    /// </summary>
    internal class IntelSkylakePerformanceOptimization : IntelPerformanceOptimization
    {
        #region CONSTRUCTOR
        public IntelSkylakePerformanceOptimization()
            : base()
        {
            // The base constructor has already read DefaultRatio; an unsupported instance keeps
            // the base limits.
            if (!IsSupported)
            {
                return;
            }

            MaximumTemperature = 99;

            // A default of 42 gets 3 steps of headroom, giving 45; any other default gets 5, so 40
            // also gives 45.
            if (DefaultRatio == 42u)
            {
                MaximumRatio = DefaultRatio + 3u;
            }
            else
            {
                MaximumRatio = DefaultRatio + 5u;
            }

            MaximumVoltage = 1.35;
        }
        #endregion

        #region OVERRIDE FUNCTIONS
        public override bool SetRatio(uint newRatio)
        {
            bool result = false;
            bool reboot = false;
            bool bException = false;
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
            List<TuningConfigData> dataRepo;
            List<SaveTunningConfigData> saveDataRepo;

            TuningConfigDataConverter tuneDataConverter = new TuningConfigDataConverter();

            dataRepo = new List<TuningConfigData>();
            saveDataRepo = new List<SaveTunningConfigData>();

            List<TuningConfigData> pCurrentVoltageDatas = new List<TuningConfigData>();
            List<SaveTunningConfigData> pSaveVoltageDatas = new List<SaveTunningConfigData>();
            List<TuningConfigData> retrieveDataRepo = new List<TuningConfigData>();
            List<SaveTunningConfigData> retrieveSaveDataRepo = new List<SaveTunningConfigData>();


            ControlConfigDataCollection controlDataRepo = new ControlConfigDataCollection();

            try
            {
                // always write the target value in the advanced setting
                WriteCoreRatio4Repository(newRatio);

                // The power-protection data is read and also converted into selectable control
                // entries; the setting is changed and written back only when that conversion
                // yields entries.
                m_powerControl.GetData(PowerProtectionTypes.VRDDC, ref retrieveDataRepo);
                tuneDataConverter.ToControlConfigData(ref retrieveDataRepo, ref controlDataRepo);

                // for certain model, this power control no support
                if (controlDataRepo.Count != 0)
                {
                    // index walks retrieveDataRepo in step with controlDataRepo, relying on both
                    // lists sharing the same order; each item with application id 27 and at least
                    // one range has its first option, index 0, selected.
                    foreach (var item in retrieveDataRepo)
                    {
                        if (item.ApplicationId == 27 && item.ValueRanges.Count > 0)
                        {
                            controlDataRepo[index].CurrentIndex = 0;
                        }
                        index++;
                    }

                    tuneDataConverter.ToSaveTunningConfigData(ref retrieveDataRepo, ref controlDataRepo, ref retrieveSaveDataRepo);
                    m_powerControl.SetData(PowerProtectionTypes.VRDDC, ref retrieveSaveDataRepo);
                }

                // Once the target exceeds DefaultRatio + 2, the offset grows by 0.01 for each step
                // above DefaultRatio + 1 and is capped at 0.05: a default of 40 and a target of 43
                // give 0.02, while a target of 47 would give 0.06 and is cut to 0.05. Targets up
                // to DefaultRatio + 2 leave the offset at 0.
                if (newRatio > DefaultRatio + 2)
                {
                    voltageOffset = (newRatio - DefaultRatio - 1) * 0.01;
                }

                if (voltageOffset > 0.05)
                {
                    voltageOffset = 0.05;
                }

                m_overclockAdvancedMgr.GetData(OverClockControlTypes.VoltageMode,
                    ref pCurrentVoltageDatas);

                foreach (var item in pCurrentVoltageDatas)
                {
                    // Only the first item with application id 5 is changed. Its ActiveValue is
                    // clamped to the first range's maximum, and CurrentValue becomes a fixed 1.35
                    // for a default of 42, or 1.31 plus the offset otherwise, scaled by the
                    // precision and truncated toward zero by the cast.
                    if (item.ApplicationId == 5)
                    {
                        if (item.ActiveValue > item.ValueRanges[0].MaximumValue)
                        {
                            item.ActiveValue = item.ValueRanges[0].MaximumValue;
                        }

                        if (DefaultRatio == 42u)
                        {
                            item.CurrentValue = (uint)((1.35) * item.ValueRanges[0].Precision);
                        }
                        else
                        {
                            item.CurrentValue = (uint)((1.31 + voltageOffset) * item.ValueRanges[0].Precision);
                        }
                        break;
                    }

                }

                tuneDataConverter.ToSaveTunningConfigData(ref pCurrentVoltageDatas,
                    ref pSaveVoltageDatas);

                // An empty converted list skips the voltage write, but the method still goes on to
                // set the ratio.
                if (pSaveVoltageDatas.Count != 0)
                {
                    m_overclockAdvancedMgr.SetData(OverClockControlTypes.VoltageMode,
                            ref pSaveVoltageDatas,
                            out reboot);
                }

                // From here on the flow matches the base SetRatio: every item must be of Ratio
                // type, or the call returns false before saving.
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
