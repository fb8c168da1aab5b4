/*
 * Applies a requested core ratio with a VCore voltage derived from it. The constructor sets a
 * temperature ceiling of 99 and a voltage ceiling of 1.40. The ratio ceiling is nine steps above a
 * default of 42, or five above any other default. SetRatio stores the ratio and moves the Vccsa
 * power entry to its last index. It then sets VCore to 1.36 plus a capped offset, writes it, and
 * writes the ratio into each overclock-setting entry.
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
    internal class IntelKabylakeXPerformanceOptimization :
        IntelPerformanceOptimization
    {
        public IntelKabylakeXPerformanceOptimization()
        {
            if (this.IsSupported == false)
            {
                return;
            }

            this.MaximumTemperature = 99;

            // For the med and low model.
            if (this.DefaultRatio == 42)
            {
                // A default of 42 gives 51, while a default of 44 would give 49 on the other
                // branch.
                this.MaximumRatio = this.DefaultRatio + 9;
            }
            else
            {
                this.MaximumRatio = this.DefaultRatio + 5;
            }
            this.MaximumVoltage = 1.40;
        }

        #region Override methods.
        /// <summary>
        /// Returns true only after the ratio write is issued. A failed guard, an empty or wrongly
        /// typed ratio list, or an exception gives false, and earlier writes are not undone.
        /// </summary>
        public override bool SetRatio(uint newRatio)
        {
            bool boolRet = false;
            bool boolNeedReboot = false;
            bool boolInvalidType = false;
            int i = 0;
            double dOffset = 0.0;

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

            TuningConfigDataConverter cdConverter = new TuningConfigDataConverter();
            List<TuningConfigData> ltOverclockConfig = new List<TuningConfigData>();
            List<SaveTunningConfigData> lsaveOverclockConfig = new List<SaveTunningConfigData>();
            List<TuningConfigData> ltOverclockConfigSkil = new List<TuningConfigData>();
            List<SaveTunningConfigData> lsaveOverclockConfigSkil = new List<SaveTunningConfigData>();
            List<TuningConfigData> ltPowerConfig = new List<TuningConfigData>();
            List<SaveTunningConfigData> lsavePowerConfig = new List<SaveTunningConfigData>();
            ControlConfigDataCollection controlConfigs = new ControlConfigDataCollection();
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
                            // Vccsa is set to the last index of its Parameters.
                            controlConfigs[i].CurrentIndex = controlConfigs[i].Parameters.Count - 1;
                        }
                        i++;
                    }

                    cdConverter.ToSaveTunningConfigData(ref ltPowerConfig, ref controlConfigs, ref lsavePowerConfig);

                    this.m_powerControl.SetData(PowerProtectionTypes.All_In_One, ref lsavePowerConfig);
                }

                // 1.36+0.05=1.41
                if (newRatio >= this.DefaultRatio + 2)
                {
                    // Once the ratio reaches default+2, the offset counts from default+1:
                    // default+2 gives 0.01, and default+6 or more is capped at 0.05. Lower ratios
                    // keep an offset of 0, so VCore stays at 1.36.
                    dOffset = (newRatio - this.DefaultRatio - 1) * 0.01;
                }
                if (dOffset > 0.05)
                {
                    dOffset = 0.05;
                }

                this.m_overclockAdvancedMgr.GetData(OverClockControlTypes.Overclock, ref ltOverclockConfigSkil);

                // Setting VCore to manual.
                foreach (TuningConfigData cd in ltOverclockConfigSkil)
                {
                    if (cd.ApplicationId == (uint)TuningAppId.App_Voltage_CPUVCoreVoltage)
                    {
                        // An ActiveValue above the first range's maximum is clamped to that
                        // maximum.
                        if (cd.ActiveValue > cd.ValueRanges[0].MaximumValue)
                        {
                            cd.ActiveValue = cd.ValueRanges[0].MaximumValue;
                        }
                        // Scaled by Precision, with the cast dropping any fraction; for example, a
                        // ratio of default+3 gives 1.38.
                        cd.CurrentValue = (uint)((1.36 + dOffset) * cd.ValueRanges[0].Precision);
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
