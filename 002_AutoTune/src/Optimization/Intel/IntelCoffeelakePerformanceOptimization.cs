/*
 * Tunes Coffee Lake processors. The constructor reads the core and thread counts and derives the
 * temperature, ratio and voltage ceilings from the core count and the default ratio. SetRatio then
 * applies a new multiplier in a fixed order: it records the ratio, raises the CPU power-management
 * limits, resets the voltage offsets on the first call per instance, writes a Vcore scaled to the
 * ratio with a VRing offset, and finally writes the ratio to every core item. Both managers and
 * DefaultRatio come from the parent classes, and any missing manager or failed step makes SetRatio
 * return false.
 */
using System;
using System.Collections.Generic;

using Norrano.EasyTune.Common;
using Norrano.EasyTune.Common.Overclock.Voltage;
using Norrano.EasyTune.Common.Overclock;
using Norrano.EasyTune.Common.Overclock.Advanced;

using Norrano.Processor;

using Norrano.StressTest;
using Norrano.StressTest.SettingRecords;

using Norrano.Utilities;

namespace AutoTune.Optimization.Intel
{
    /// <summary>
    /// Intel CoffeeLake第一、二代CPU最佳化超頻設定類別。
    /// 
    /// 備註: 使用此類別的前提就是, 必須確保其是當前使用的CPU, 否則會出問題!!
    /// </summary>
    internal class IntelCoffeelakePerformanceOptimization : IntelPerformanceOptimization
    {
        /// <summary>
        /// Starts false for each instance and is set after the first full pass that resets the
        /// Vcore, VID and VRing offsets, so later SetRatio calls skip that reset; if the pass
        /// throws before finishing, it stays false and the reset runs again on the next call.
        /// </summary>
        private bool m_bFirstInitial;

        public IntelCoffeelakePerformanceOptimization() 
        {
            // When unsupported, CoreCount and ThreadCount stay zero and the ceilings keep whatever
            // the base constructors set.
            if (IsSupported == false)
            {
                return;
            }

            UInt32 tCoreCount = 0;
            UInt32 tThreadCount = 0;

            ProcessorInterpretor.GetCoreThreadCount(out tCoreCount, out tThreadCount);
            CoreCount = tCoreCount;
            ThreadCount = tThreadCount;

            // Six or more cores allow 99 degrees; fewer cores are held to 92.
            if (tCoreCount >= 6)
            {
                // Thermal 99~85℃
                MaximumTemperature = 99;
            }
            else
            {
                MaximumTemperature = 92;
            }

            // Ratio ceiling examples: default 43 gives 48 and default 40 gives 46; otherwise six
            // or more cores give 49 for defaults up to 46 and 50 above that (45 gives 49, 47 gives
            // 50), and fewer cores get the default plus 2 (36 gives 38).
            if (DefaultRatio == 43)
            {
                MaximumRatio = DefaultRatio + 5;
            }
            else if (DefaultRatio == 40)
            {
                MaximumRatio = DefaultRatio + 6;
            }
            else if (CoreCount >= 6)
            {
                if (DefaultRatio <= 46)
                {
                    MaximumRatio = 49;
                }
                else
                {
                    MaximumRatio = 50;
                }
            }
            else
            {
                MaximumRatio = DefaultRatio + 2;
            }
            // The 1.35 V ceiling matches the Vcore clamp that SetRatio applies before writing.
            MaximumVoltage = 1.35;
        }

        /// <summary>
        /// Filled once by the constructor from ProcessorInterpretor; SetRatio uses it for the ratio
        /// clamp at 50 and to decide whether the voltage items are written.
        /// </summary>
        public uint CoreCount { get; protected set; }

        public uint ThreadCount { get; protected set; }

        public override bool SetRatio(uint newRatio)
        {
            // Every early return leaves tSucceed false; it becomes true only after the core ratio
            // items have been written.
            bool tSucceed = false;
            bool tNeedReboot = false;
            bool tSettingNotSupported = false;
            double tVoltageOffset = 0.0;

            // Position in tCoffeelaketCol, used to reach the matching entry in
            // tPowerProtectRatioCol, so the loop relies on the converter producing one control
            // entry per item in the same order.
            int i = 0;

            if (IsSupported == false)
            {
                return tSucceed;
            }

            // Both managers are inherited fields; if either is null, nothing is recorded or
            // written.
            if (m_overclockAdvancedMgr == null)
            {
                return tSucceed;
            }

            if (m_powerControl == null)
            {
                return tSucceed;
            }

            List<TuningConfigData> tCoreDataCol = null;
            List<SaveTunningConfigData> tSaveCoreDataCol = null;
            TuningConfigDataConverter tDataConverter = new TuningConfigDataConverter();

            tCoreDataCol = new List<TuningConfigData>();
            tSaveCoreDataCol = new List<SaveTunningConfigData>();

            List<TuningConfigData> tVoltageCol = new List<TuningConfigData>();
            List<SaveTunningConfigData> tVoltageSaveCol = new List<SaveTunningConfigData>();

            List<TuningConfigData> tCoffeelaketCol = new List<TuningConfigData>();
            List<SaveTunningConfigData> tCoffeelakeSaveCol = new List<SaveTunningConfigData>();

            ControlConfigDataCollection tPowerProtectRatioCol = new ControlConfigDataCollection();

            try
            {
                // 調整CPU時基。
                if (newRatio == 0)
                {
                    // Zero means the default plus two, e.g. default 43 becomes 45, which also
                    // gives a zero voltage offset below.
                    newRatio = DefaultRatio + 2;
                }

                // With six or more cores, any ratio of 50 or more is set to 50 (52 becomes 50);
                // fewer cores are not clamped here.
                if (CoreCount >= 6 && newRatio >= 50)
                {
                    newRatio = 50;
                }

                // The ratio is recorded before any hardware write, so the stored value reflects
                // the request even when a later step returns false or throws.
                WriteCoreRatio4Repository(newRatio);

                // 在調整時基之前,把所有CPU超載保護機制都resume成auto。
                m_powerControl.GetData(PowerProtectionTypes.ProcessorPowerControl, ref tCoffeelaketCol);
                tDataConverter.ToControlConfigData(ref tCoffeelaketCol, ref tPowerProtectRatioCol);

                // If the converter yields no control entries, the power limits are left untouched
                // and nothing is written for them.
                if (tPowerProtectRatioCol.Count != 0)
                {
                    foreach (var iIAPsCpu in tCoffeelaketCol)
                    {
                        // Only CPU power-management items that have value ranges are changed;
                        // every other item still advances i so the two lists stay aligned.
                        if (iIAPsCpu.ApplicationId == (uint)AdvanceControlIDs.CPUPowerManagement && iIAPsCpu.ValueRanges.Count > 0)
                        {
                            // Items with more than three value ranges move three steps past their
                            // default index and the rest one step, e.g. default index 0 becomes 3
                            // or 1.
                            if (iIAPsCpu.ValueRanges.Count > 3)
                            {
                                tPowerProtectRatioCol[i].CurrentIndex = tPowerProtectRatioCol[i].DefaultIndex + 3;
                            }
                            else
                            {
                                tPowerProtectRatioCol[i].CurrentIndex = tPowerProtectRatioCol[i].DefaultIndex + 1;
                            }
                        }
                        i++;
                    }

                    // Converts the edited indexes back into save records and writes the whole
                    // power-control set in one call.
                    tDataConverter.ToSaveTunningConfigData(ref tCoffeelaketCol, ref tPowerProtectRatioCol, ref tCoffeelakeSaveCol);
                    m_powerControl.SetData(PowerProtectionTypes.ProcessorPowerControl, ref tCoffeelakeSaveCol);
                }

                //1.26V(41+8)+VID Ratio (all core); 9
                //1.27V(42+8)+VID Ratio (all core); 18
                //1.28V(43+7)+VID Ratio (all core); 24
                //1.29V(44+6)+VID Ratio (all core); 26
                //1.30V(45+5)+VID Ratio (all core); 31
                if (newRatio > DefaultRatio + 2)
                {
                    // Each ratio step beyond default plus two adds 10 mV, and the guard keeps the
                    // unsigned subtraction from wrapping. Example: default 43 and new ratio 48
                    // give (48 - 43 - 2) * 0.01 = 0.03, so the Vcore target is 1.33 V.
                    tVoltageOffset = (newRatio - DefaultRatio - 2) * 0.01;
                }

                m_overclockAdvancedMgr.GetData(OverClockControlTypes.AdvanceVoltage, ref tVoltageCol);
                // First call only: Vcore and VID items are made editable, set to their defaults
                // and written, then VRing offset items are set to their default and written, with
                // a 200 ms pause after each write.
                if (m_bFirstInitial == false)
                {
                    // 解除 CPU Native Mode Offset 數值 = 0。
                    foreach(var iAODCol in tVoltageCol)
                    {
                        if (iAODCol.ApplicationId != (uint)AdvanceControlIDs.CPUOverVcore &&
                            iAODCol.ApplicationId != (uint)AdvanceControlIDs.CPUOverVID)
                        {
                            continue;
                        }

                        if (iAODCol.IsEditable == false)
                        {
                            iAODCol.IsEditable = true;
                        }
                        iAODCol.CurrentValue = iAODCol.DefaultValue;
                    }

                    tDataConverter.ToSaveTunningConfigData(ref tVoltageCol, ref tVoltageSaveCol);
                    if (tVoltageSaveCol.Count != 0)
                    {
                        m_overclockAdvancedMgr.SetData(OverClockControlTypes.AdvanceVoltage, ref tVoltageSaveCol, out tNeedReboot);
                    }
                    System.Threading.Thread.Sleep(200);

                    // 解除 Vring Offset 數值。
                    foreach (var iAODCol in tVoltageCol)
                    {
                        if (iAODCol.ApplicationId != (uint)AdvanceControlIDs.VRingOffset)
                        {
                            continue;
                        }
                        iAODCol.CurrentValue = iAODCol.DefaultValue;
                    }

                    tDataConverter.ToSaveTunningConfigData(ref tVoltageCol, ref tVoltageSaveCol);
                    if (tVoltageSaveCol.Count != 0)
                    {
                        m_overclockAdvancedMgr.SetData(OverClockControlTypes.AdvanceVoltage, ref tVoltageSaveCol, out tNeedReboot);
                    }
                    System.Threading.Thread.Sleep(200);

                    m_bFirstInitial = true;
                }

                // 因為847~991提升Turbo Boost頻率的原故,vcore的ic會出問題, 所以需要microcode內部off set來因應。
                m_overclockAdvancedMgr.GetData(OverClockControlTypes.AdvanceVoltage, ref tVoltageCol);

                //1.25~1.29+VID Ratio(curve mode)
                foreach(var iACCol in tVoltageCol)
                {
                    // The loop stops at the first CPUOverVcore item, so a VRingOffset item listed
                    // after it is not moved to its default plus 2.
                    if (iACCol.ApplicationId == (uint)AdvanceControlIDs.VRingOffset)
                    {
                        // Microcode內部off set
                        iACCol.CurrentValue = iACCol.DefaultValue + 2;
                    }
                    else if (iACCol.ApplicationId == (uint)AdvanceControlIDs.CPUOverVcore)
                    {
                        if (iACCol.IsEditable == false)
                        {
                            iACCol.IsEditable = true;
                        }

                        // An active value outside the first range's BaseValue to MaximumValue span
                        // is reset to the default; an item with no value ranges throws here and
                        // SetRatio returns false.
                        if (iACCol.ActiveValue > iACCol.ValueRanges[0].MaximumValue ||
                            iACCol.ActiveValue < iACCol.ValueRanges[0].BaseValue)
                        {
                            // Fixed vcore ?V
                            iACCol.ActiveValue = iACCol.DefaultValue;
                        }

                        // Values are volts multiplied by the range's Precision; default ratio 47
                        // always targets 1.35 V, other defaults 1.30 V plus the offset.
                        if (DefaultRatio == 47)
                        {
                            iACCol.CurrentValue = (uint)(1.35 * iACCol.ValueRanges[0].Precision);
                        }
                        else
                        {
                            iACCol.CurrentValue = (uint)((1.30 + tVoltageOffset) * iACCol.ValueRanges[0].Precision);
                        }

                        // The clamp applies once the offset is large: default 40 with new ratio 48
                        // gives 1.30 + 0.06 = 1.36 V, which is cut back to 1.35 V.
                        if (iACCol.CurrentValue > (uint)(1.35 * iACCol.ValueRanges[0].Precision))
                        {
                            // vcore最大不得超過1.35。
                            iACCol.CurrentValue = (uint)(1.35 * iACCol.ValueRanges[0].Precision);
                        }

                        break;
                    }
                }

                tDataConverter.ToSaveTunningConfigData(ref tVoltageCol, ref tVoltageSaveCol);
                // The adjusted voltages are written only on processors with at most six cores;
                // with more cores they stay in memory and the ratio is still applied.
                if (tVoltageSaveCol.Count != 0 && CoreCount <= 6)
                {
                    m_overclockAdvancedMgr.SetData(OverClockControlTypes.AdvanceVoltage, ref tVoltageSaveCol, out tNeedReboot);
                }
                System.Threading.Thread.Sleep(500);

                // 設定CPU時基。
                m_overclockAdvancedMgr.GetData(OverClockControlTypes.AdvanceCore, ref tCoreDataCol);
                // With no core ratio items the call fails, although the power limits and voltages
                // above may already have been written.
                if (tCoreDataCol.Count == 0)
                {
                    return tSucceed;
                }

                foreach (TuningConfigData iItem in tCoreDataCol)
                {
                    // Any item that is not a range type aborts the whole ratio write; range items
                    // before it are changed only in memory.
                    if (iItem.Type != TuningConfigDataType.Range)
                    {
                        tSettingNotSupported = true;
                    }
                    else
                    {
                        iItem.CurrentValue = newRatio;
                    }
                }
                if (tSettingNotSupported)
                {
                    return tSucceed;
                }

                tDataConverter.ToSaveTunningConfigData(ref tCoreDataCol, ref tSaveCoreDataCol);
                if (tSaveCoreDataCol.Count == 0)
                {
                    return tSucceed;
                }

                // Every core item gets the same ratio; the reboot flag returned here is not passed
                // to the caller.
                m_overclockAdvancedMgr.SetData(OverClockControlTypes.AdvanceCore, ref tSaveCoreDataCol, out tNeedReboot);
                tSucceed = true;

            }
            catch
            {
                // Any exception from the managers, the converter or the list indexing returns
                // false, and earlier writes stay in place.
                tSucceed = false;
            }

            return tSucceed;
        }
    }
}
