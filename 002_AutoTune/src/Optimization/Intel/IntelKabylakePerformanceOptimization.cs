/*
 * Applies a requested core ratio with a matching VCore voltage, and reads the current ratio back.
 * The constructor sets a temperature ceiling of 99, a voltage ceiling of 1.40, and a ratio ceiling
 * of three or six steps above the default. SetRatio stores the ratio and sets the Vccsa power
 * entry to its first index. It then computes a VCore voltage from the default ratio plus a capped
 * offset and writes it, and finally writes the ratio into each overclock-setting entry. GetRatio
 * reads through the basic overclock manager, while SetRatio writes through the advanced one.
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
using Norrano.EnvironemntControl.DataStructure;

namespace AutoTune.Optimization.Intel
{
    internal class IntelKabylakePerformanceOptimization :
        IntelPerformanceOptimization
    {
        public IntelKabylakePerformanceOptimization()
        {
            if (this.IsSupported == false)
            {
                return;
            }

            uint uintThreadCount = 0;
            uint uintCoreCount = 0;
            // Only the core count is used below; two-core parts get the smaller ratio ceiling.
            ProcessorInterpretor.GetCoreThreadCount(out uintCoreCount, out uintThreadCount);

            this.MaximumTemperature = 99;

            // For the med and low model.
            if (this.DefaultRatio == 45 || uintCoreCount == 2)
            {
                // A default of 45 or a two-core part gets three steps, so 45 becomes 48; all
                // others get six, so 42 becomes 48.
                this.MaximumRatio = this.DefaultRatio + 3;
            }
            else
            {
                this.MaximumRatio = this.DefaultRatio + 6;
            }

            this.MaximumVoltage = 1.40;
        }

        #region Override methods.
        /// <summary>
        /// Returns true only after the ratio write is issued. A failed guard, an empty or wrongly
        /// typed ratio list, or an exception gives false, and earlier writes are not rolled back.
        /// </summary>
        public override bool SetRatio(uint newRatio)
        {
            bool boolRet = false;
            bool boolNeedReboot = false;
            bool boolInvalidType = false;
            int i = 0;
            double dOffset = 0.0;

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

                // Set All-IN-One Vccsa.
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
                            // Vccsa is set to index 0 of its control config.
                            controlConfigs[i].CurrentIndex = 0;
                        }
                        i++;
                    }

                    cdConverter.ToSaveTunningConfigData(ref ltPowerConfig, ref controlConfigs, ref lsavePowerConfig);

                    this.m_powerControl.SetData(PowerProtectionTypes.All_In_One, ref lsavePowerConfig);
                }

                // The offset is 0.01 per step beyond default+2, capped at 0.05: a default of 42
                // and a ratio of 48 give 0.04, while a ratio of 50 would give 0.06 and is cut to
                // 0.05. The guard keeps the unsigned subtraction non-negative.
                if (newRatio > this.DefaultRatio + 2)
                {
                    dOffset = (newRatio - this.DefaultRatio - 2) * 0.01;
                }
                if (dOffset > 0.05)
                {
                    dOffset = 0.05;
                }

                this.m_overclockAdvancedMgr.GetData(OverClockControlTypes.Overclock, ref ltOverclockConfigSkil);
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
                        // With a default of 45, a ratio of 47 gets a fixed 1.32, and any other
                        // ratio gets 1.37 plus the offset, so 48 gives 1.38. Other defaults get
                        // 1.32 plus the offset, topping out at 1.37. Each value is scaled by
                        // Precision, and the cast drops any fraction.
                        if (this.DefaultRatio == 45)
                        {
                            if (newRatio == 47)
                            {
                                cd.CurrentValue = (uint)(1.32 * cd.ValueRanges[0].Precision);
                            }
                            else
                            {
                                cd.CurrentValue = (uint)((1.37 + dOffset) * cd.ValueRanges[0].Precision);
                            }
                        }
                        else
                        {
                            cd.CurrentValue = (uint)((1.32 + dOffset) * cd.ValueRanges[0].Precision);
                        }
                        // Only the first VCore entry is edited.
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

		/// <summary>
		/// Reports 0 when the processor is unsupported, when the basic manager is missing, or when
		/// the read throws. Otherwise it reports the ratio from GetProcessorRatio and discards the
		/// returned range.
		/// </summary>
		public override void GetRatio(out uint pCurrentRatio)
		{
			uint   uintResult = 0;
			TuningValueRange tvrResult = null;

			// Assigned first so that every early return leaves a defined out value.
			pCurrentRatio = 0;

			if (this.IsSupported == false)
			{
				return;
			}

			if (this.m_overclockBasicMgr == null)
			{
				return;
			}

			try
			{
				tvrResult = new TuningValueRange();
				this.m_overclockBasicMgr.GetProcessorRatio(ref uintResult, ref tvrResult);
				pCurrentRatio = uintResult;
			}
			catch
			{
				pCurrentRatio = 0;
			}
		}
        #endregion
    }
}
