/*
 * Applies a requested core ratio to the processor together with matching power and voltage
 * settings, through the power-control and advanced-overclock managers inherited from
 * IntelPerformanceOptimization. The constructor sets the temperature, ratio and voltage ceilings
 * from the core count and the default ratio. SetRatio runs a fixed sequence: it stores the ratio
 * and raises the Vccsa power index. On the first call per instance it also restores the VCore,
 * VccTx and VccSense offsets to their defaults. It then sets the VCore voltage and the sense
 * offset, and finally writes the ratio into each overclock-setting entry. The m_bFirstInitial
 * field carries state between calls so that the restore step runs once per instance.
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
    /// From Ivy Bridge to Skylake and CometLake.
    /// </summary>
    internal class IntelCometlakePerformanceOptimization :
        IntelPerformanceOptimization
    {
        #region Private fields.
        /// <summary>
        /// False until a SetRatio call completes both restore writes without an exception; once
        /// true, later calls skip the restore block.
        /// </summary>
        private bool m_bFirstInitial;
        #endregion

        #region Constructors.
        public IntelCometlakePerformanceOptimization()
        {
            // On an unsupported processor the constructor stops here, so CoreCount and ThreadCount
            // stay 0 and this class sets no limits.
            if (this.IsSupported == false)
            {
                return;
            }

            uint uintThreadCount = 0;
            uint uintCoreCount = 0;
            ProcessorInterpretor.GetCoreThreadCount(out uintCoreCount, out uintThreadCount);
            this.CoreCount = uintCoreCount;
            this.ThreadCount = uintThreadCount;

            if (uintCoreCount >= 6)
            {
                this.MaximumTemperature = 99;
            }
            else
            {
                this.MaximumTemperature = 92;
            }

            // Set maximum ratio.
            if (this.DefaultRatio == 43)
            {
                // Example: a default of 43 gives a ceiling of 48, and a default of 40 on the next
                // branch gives 46.
                this.MaximumRatio = this.DefaultRatio + 5;
            }
            else if (this.DefaultRatio == 40)
            {
                this.MaximumRatio = this.DefaultRatio + 6;
            }
            else if (this.CoreCount >= 6)
            {
                // With six or more cores and any other default, the ceiling is absolute rather
                // than relative: a default of 46 or below gives 49, and anything higher gives 50,
                // which matches the cap SetRatio applies.
                if (this.DefaultRatio <= 46)
                {
                    this.MaximumRatio = 49;
                }
                else
                {
                    this.MaximumRatio = 50;
                }
            }
            else
            {
                // Parts with fewer than six cores get only two steps above the default, so 42
                // becomes 44.
                this.MaximumRatio = this.DefaultRatio + 2;
            }

            this.MaximumVoltage = 1.35;
        }
        #endregion

        #region Public properties.
        /// <summary>
        /// Filled only by the constructor from ProcessorInterpretor; it stays 0 when the processor
        /// is unsupported, which makes the six-core checks in SetRatio false.
        /// </summary>
        public uint CoreCount
        {
            get;
            protected set;
        }

        public uint ThreadCount
        {
            get;
            protected set;
        }
        #endregion

        #region Override methods.
        /// <summary>
        /// Returns true only after the ratio write through OverClockSetting is issued. A failed
        /// guard, an empty or wrongly typed ratio list, or an exception yields false, and any power
        /// or VCore writes made before that point are not undone.
        /// </summary>
        public override bool SetRatio(uint newRatio)
        {
            bool boolRet = false;
            bool boolNeedReboot = false;
            bool boolInvalidType = false;
            Double dOffset = 0.0;
            int i = 0;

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
                if (newRatio == 0)
                {
                    // Zero means no explicit ratio, so two steps above the default are used; for
                    // example, 45 becomes 47.
                    newRatio = this.DefaultRatio + 2;
                }

				// Don't set more than 5.0 if Core Count >= 6.
                if (this.CoreCount >= 6 && newRatio >= 50)
                {
                    newRatio = 50;
                }

                // The ratio is stored before any power or overclock write, so it is recorded even
                // if a later step fails.
                this.WriteCoreRatio4Repository(newRatio);

                // Set All-In-One Vccsa.
                this.m_powerControl.GetData(PowerProtectionTypes.All_In_One, ref ltPowerConfig);

                // controlConfigs is indexed with the same position i as the entry in
                // ltPowerConfig, so i advances for every power entry, whether or not it matches.
                cdConverter.ToControlConfigData(ref ltPowerConfig, ref controlConfigs);
                if (controlConfigs.Count != 0)
                {
                    foreach (TuningConfigData power in ltPowerConfig)
                    {
                        if(power.ApplicationId == (uint)TuningAppId.App_Power_Vccsa &&
                            power.ValueRanges.Count > 0)
                        {
                            if(power.ValueRanges.Count > 3)
                            {
                                // Vccsa is raised relative to its default index: three steps when
                                // it has more than three value ranges, otherwise one.
                                controlConfigs[i].CurrentIndex = controlConfigs[i].DefaultIndex + 3;
                            }
                            else
                            {
                                controlConfigs[i].CurrentIndex = controlConfigs[i].DefaultIndex + 1;
                            }
                        }
                        i++;
                    }

                    cdConverter.ToSaveTunningConfigData(ref ltPowerConfig, ref controlConfigs, ref lsavePowerConfig);
                    // Written only when the conversion produced at least one control config.
                    this.m_powerControl.SetData(PowerProtectionTypes.All_In_One, ref lsavePowerConfig);
                }

                // The offset grows by 0.01 per ratio step beyond default+2; for example, a default
                // of 43 and a ratio of 48 give 3 steps, or 0.03. The guard keeps the unsigned
                // subtraction from going below zero.
                if (newRatio > this.DefaultRatio + 2)
                {
                    dOffset = (newRatio - this.DefaultRatio - 2) * 0.01;
                }

                //
                // Setting VCore
                //
                this.m_overclockAdvancedMgr.GetData(OverClockControlTypes.Overclock, ref ltOverclockConfigSkil);

                // Runs once per instance. VCore and the VccTx offset are made editable and
                // returned to their defaults, then written. After a 200 ms pause, the VccSense
                // offset is restored and written separately.
                if (this.m_bFirstInitial == false)
                {
                    // Comet Lake needs to restore advanced settings.
                    // Otherwise, some setting might be error.
                    foreach (TuningConfigData cd in ltOverclockConfigSkil)
                    {
                        if (cd.ApplicationId == (uint)TuningAppId.App_Voltage_CPUVCoreVoltage ||
                            cd.ApplicationId == (uint)TuningAppId.App_Voltage_VccTxOffset)
                        {
                            if (cd.IsEditable == false)
                            {
                                cd.IsEditable = true;
                            }
                            cd.CurrentValue = cd.DefaultValue;
                        }
                    }

                    // The whole Overclock list is converted and written back, not only the entries
                    // changed above.
                    cdConverter.ToSaveTunningConfigData(ref ltOverclockConfigSkil, ref lsaveOverclockConfigSkil);
                    if (lsaveOverclockConfigSkil.Count != 0)
                    {
                        this.m_overclockAdvancedMgr.SetData(
                            OverClockControlTypes.Overclock, ref lsaveOverclockConfigSkil, out boolNeedReboot);
                    }

                    // A 200 ms pause separates the two restore writes, and another follows the
                    // second one.
                    System.Threading.Thread.Sleep(200);

                    // Restore Sense.
                    foreach (TuningConfigData cd in ltOverclockConfigSkil)
                    {
                        if (cd.ApplicationId == (uint)TuningAppId.App_Voltage_VccSenseOffset)
                        {
                            cd.CurrentValue = cd.DefaultValue;
                        }
                    }

                    cdConverter.ToSaveTunningConfigData(ref ltOverclockConfigSkil, ref lsaveOverclockConfigSkil);
                    if (lsaveOverclockConfigSkil.Count != 0)
                    {
                        this.m_overclockAdvancedMgr.SetData(
                            OverClockControlTypes.Overclock, ref lsaveOverclockConfigSkil, out boolNeedReboot);
                    }

                    System.Threading.Thread.Sleep(200);

                    this.m_bFirstInitial = true;
                }

                // Re-reads the list so the edits below start from the values now in effect rather
                // than from the list read before the restore.
                this.m_overclockAdvancedMgr.GetData(OverClockControlTypes.Overclock, ref ltOverclockConfigSkil);

                // Plus Sense is 2.
                foreach (TuningConfigData cd in ltOverclockConfigSkil)
                {
                    // The loop breaks at the VCore entry, so the sense offset is raised only if
                    // its entry comes before VCore in the list.
                    if (cd.ApplicationId == (uint)TuningAppId.App_Voltage_VccSenseOffset)
                    {
                        cd.CurrentValue = cd.DefaultValue + 2;
                    }
                    else if (cd.ApplicationId == (uint)TuningAppId.App_Voltage_CPUVCoreVoltage)
                    {
                        if (cd.IsEditable == false)
                        {
                            cd.IsEditable = true;
                        }
                        // Any active value outside the range is replaced with the default.
                        if (cd.ActiveValue > cd.ValueRanges[0].MaximumValue ||
                            cd.ActiveValue < cd.ValueRanges[0].BaseValue)
                        {
                            cd.ActiveValue = cd.DefaultValue;
                        }
                        // A default of 47 gets a fixed 1.35 whatever ratio was requested. Other
                        // defaults get 1.30 plus the offset, so an offset of 0.03 gives 1.33. The
                        // result is scaled by the range Precision, and the uint cast drops any
                        // fraction.
                        if (this.DefaultRatio == 47)
                        {
                            cd.CurrentValue = (uint)(1.35 * cd.ValueRanges[0].Precision);
                        }
                        else
                        {
                            cd.CurrentValue = (uint)((1.30 + dOffset) * cd.ValueRanges[0].Precision);
                        }

						// Don't set over 1.35V
                        if (cd.CurrentValue > (uint)(1.35 * cd.ValueRanges[0].Precision))
                        {
                            // dOffset has no cap in this class, so this clamp bounds the result:
                            // an offset of 0.07 would give 1.37 and is cut to 1.35.
                            cd.CurrentValue = (uint)(1.35 * cd.ValueRanges[0].Precision);
                        }
                        break;
                    }
                }

                cdConverter.ToSaveTunningConfigData(ref ltOverclockConfigSkil, ref lsaveOverclockConfigSkil);
                // The voltage list is written only when the processor reports six or fewer cores;
                // with more cores the edits above are not applied.
                if (lsaveOverclockConfigSkil.Count != 0 && this.CoreCount <= 6)
                {
                    this.m_overclockAdvancedMgr.SetData(
                        OverClockControlTypes.Overclock, ref lsaveOverclockConfigSkil, out boolNeedReboot);
                }

                // A 500 ms pause separates the voltage write from the ratio write.
                System.Threading.Thread.Sleep(500);

                //
                // Setting Ratio.
                //
                this.m_overclockAdvancedMgr.GetData(OverClockControlTypes.OverClockSetting, ref ltOverclockConfig);

                if (ltOverclockConfig.Count == 0)
                {
                    // Returning here leaves the Vccsa and VCore writes already applied.
                    return boolRet;
                }

                foreach (TuningConfigData cd in ltOverclockConfig)
                {
                    // Every entry must be a RangeValueList. An entry of another type still lets
                    // the loop finish, but it makes the method return false before the ratio is
                    // written.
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
                // Any exception from the managers or the converter ends the sequence with false,
                // and earlier writes stay in place.
                boolRet = false;
            }

            return boolRet;
        }
        #endregion
    }
}
