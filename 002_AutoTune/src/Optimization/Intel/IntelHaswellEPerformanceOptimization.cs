/*
 * Applies a requested core ratio on processors this optimization supports; the constructor sets
 * fixed ceilings of 95 for temperature and 44 for ratio. SetRatio first stores the ratio, then
 * moves the Vccsa power entry to a High index found by keyword. Next it sets VCore to 1.25 for
 * ratios of 44 or below, and finally writes the ratio into each overclock-setting entry. Each step
 * reads a config list from a manager, edits it, converts it to save data and writes it back.
 */
using System;
using System.Collections.Generic;
using Norrano.EasyTune.Common;
using Norrano.EasyTune.Common.Overclock;
using Norrano.EasyTune.Common.Overclock.Voltage;
using Norrano.EasyTune.Common.Profiles;
using Norrano.OverClock;
using Norrano.OverClock.Process;
using Norrano.Processor;

namespace AutoTune.Optimization.Intel
{
    /// <summary>
    /// From Haswell-E to Broadwell-E.
    /// </summary>
    internal class IntelHaswellEPerformanceOptimization :
        IntelPerformanceOptimization
    {
        /// <summary>
        /// Matched against ApplicationId to find the VCore entry in the Overclock list.
        /// </summary>
        private const uint VCoreApplicationId = 4352;

        #region Constructors.
        public IntelHaswellEPerformanceOptimization()
        {
            // Unsupported processors leave the limits as this class found them.
            if (this.IsSupported == false)
            {
                return;
            }

            this.MaximumTemperature = 95;
            this.MaximumRatio = 44;
        }
        #endregion

        #region Override methods.
        /// <summary>
        /// Returns true only once the ratio write is issued. A ratio of zero is passed on
        /// unchanged, and writes made before a later failure are not undone.
        /// </summary>
        public override bool SetRatio(uint newRatio)
        {
            bool boolRet = false;
            bool boolNeedReboot = false;
            bool boolInvalidType = false;
            int iIndex;
            int i = 0;

            List<TuningConfigData> ltOverclockConfig = null;
            List<SaveTunningConfigData> lsaveOverclockConfig = null;
            TuningConfigDataConverter cdConverter = null;
            List<TuningConfigData> ltOverclockConfigSkil = null;
            List<SaveTunningConfigData> lsaveOverclockConfigSkil = null;
            List<TuningConfigData> ltPowerConfig = null;
            List<SaveTunningConfigData> lsavePowerConfig = null;
            ControlConfigDataCollection controlConfigs = null;

            if (this.IsSupported == false)
            {
                return boolRet;
            }

            if (this.m_overclockAdvancedMgr == null)
            {
                return boolRet;
            }

            if (this.m_powerControl == null)
            {
                return boolRet;
            }

            cdConverter = new TuningConfigDataConverter();
            ltOverclockConfig = new List<TuningConfigData>();
            lsaveOverclockConfig = new List<SaveTunningConfigData>();
            ltOverclockConfigSkil = new List<TuningConfigData>();
            lsaveOverclockConfigSkil = new List<SaveTunningConfigData>();
            ltPowerConfig = new List<TuningConfigData>();
            lsavePowerConfig = new List<SaveTunningConfigData>();
            controlConfigs = new ControlConfigDataCollection();
            try
            {
                // Update received core.
                this.WriteCoreRatio4Repository(newRatio);

                // Set All-IN-One Vccsa or Vcore VR Switching Frequency to High(Precision).
                this.m_powerControl.GetData(PowerProtectionTypes.All_In_One, ref ltPowerConfig);
                // controlConfigs is indexed with the same position i as the entry in
                // ltPowerConfig, so i advances for every power entry.
                cdConverter.ToControlConfigData(ref ltPowerConfig, ref controlConfigs);

                // include Vccsa and Vcore, so check configs count.
                if (controlConfigs.Count != 0)
                {
                    foreach (TuningConfigData power in ltPowerConfig)
                    {
                        if (power.ApplicationId == (uint)TuningAppId.App_Power_Vccsa &&
                            power.ValueRanges.Count > 0)
                        {
                            // The first choice is the index FindIndexOfKeyword reports for "High"
                            // in SpecialString; a negative result falls through to the fallbacks
                            // below.
                            iIndex = this.FindIndexOfKeyword(power.SpecialString, "High");
                            if (iIndex >= 0)
                            {
                                controlConfigs[i].CurrentIndex = iIndex;
                            }
                            else if (power.ValueRanges.Count > 3)
                            {
                                // The fallback is the third index from the end of Parameters when
                                // there are more than three ranges, so 5 parameters give index 2;
                                // otherwise it is index 0.
                                controlConfigs[i].CurrentIndex = controlConfigs[i].Parameters.Count - 3;
                            }
                            else
                            {
                                controlConfigs[i].CurrentIndex = 0;
                            }
                        }
                        i++;
                    }

                    cdConverter.ToSaveTunningConfigData(ref ltPowerConfig, ref controlConfigs, ref lsavePowerConfig);

                    this.m_powerControl.SetData(PowerProtectionTypes.All_In_One, ref lsavePowerConfig);
                }

                // Fix VCore on 1.25 when multiplier is 44 or below.
                this.m_overclockAdvancedMgr.GetData(OverClockControlTypes.Overclock, ref ltOverclockConfigSkil);
                foreach (TuningConfigData cd in ltOverclockConfigSkil)
                {
                    if(cd.ApplicationId == VCoreApplicationId)
                    {
                        // An ActiveValue above the first range's maximum is clamped to that
                        // maximum.
                        if (cd.ActiveValue > cd.ValueRanges[0].MaximumValue)
                        {
                            cd.ActiveValue = cd.ValueRanges[0].MaximumValue;
                        }
                        // For ratios above 44 the VCore current value stays as read, yet the list
                        // is still written back below. The 1.25 is scaled by Precision, and the
                        // cast drops any fraction.
                        if (newRatio <= 44)
                        {
                            cd.CurrentValue = (uint)(1.25 * cd.ValueRanges[0].Precision);
                        }
                        break;
                    }
                }

                // Save configs.
                cdConverter.ToSaveTunningConfigData(ref ltOverclockConfigSkil, ref lsaveOverclockConfigSkil);
                if (lsaveOverclockConfigSkil.Count != 0)
                {
                    this.m_overclockAdvancedMgr.SetData(
                        OverClockControlTypes.Overclock, ref lsaveOverclockConfigSkil, out boolNeedReboot);
                }

                // Get configs.
                this.m_overclockAdvancedMgr.GetData(OverClockControlTypes.OverClockSetting, ref ltOverclockConfig);

                // No configs.
                if (ltOverclockConfig.Count == 0)
                {
                    // Returning here leaves the power and VCore writes already applied.
                    return boolRet;
                }

                // Update configs.
                foreach (TuningConfigData cd in ltOverclockConfig)
                {
                    // An entry that is not a RangeValueList makes the method return false without
                    // writing the ratio.
                    if (cd.Type != TuningConfigDataType.RangeValueList)
                    {
                        boolInvalidType = true;
                        continue;
                    }

                    cd.CurrentValue = newRatio;
                }

                if (boolInvalidType)
                {
                    return boolRet;
                }

                // Save overclock setting.
                cdConverter.ToSaveTunningConfigData(ref ltOverclockConfig, ref lsaveOverclockConfig);
                if (lsaveOverclockConfig.Count == 0)
                {
                    return boolRet;
                }

                this.m_overclockAdvancedMgr.SetData(
                    OverClockControlTypes.OverClockSetting, ref lsaveOverclockConfig, out boolNeedReboot);
                boolRet = true;
            }
            catch
            {
                // Any exception ends the sequence with false, and earlier writes stay in place.
                boolRet = false;
            }

            return boolRet;
        }
        #endregion
    }
}
