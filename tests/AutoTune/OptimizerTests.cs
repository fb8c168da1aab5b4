/*
 * Checks each processor generation's optimizer on a simulated machine: the limits it reports
 * (maximum temperature, maximum ratio, default ratio) and the values that its SetRatio or SetVcore
 * leaves in the tuning items. Each test starts the machine with only the items that generation
 * touches. Item builds each one from an application id, a group, and a raw value, minimum,
 * maximum, increment and precision. Value reads the result back by parsing the item's CurrentValue
 * from the state file. Vcore items use precision 1000, so a raw 1300 stands for 1.3, as the AMD
 * test shows with SetVcore(1.3).
 */
using Xunit;

using Norrano.StressTest.SettingRecords;
using AutoTune.Optimization;
using AutoTune.Optimization.Amd;
using AutoTune.Optimization.Intel;
using static Norrano.EasyTune.Common.TuningConfigDataType;
using static Tests.AutoTune.AutoTuneItems;
using static Tests.Core.CoreTestItems;

namespace Tests.AutoTune
{
    /// <summary>
    /// Each generation's limits, and what its SetRatio writes to the tuning items.
    /// </summary>
    public class OptimizerTests
    {
        // Item groups: the OverClockControlTypes, OVERCLOCK_CONTROL_TYPE and PowerProtectionTypes values.
        private const uint VOLTAGE_RATIO = 0x0D, VOLTAGE_MODE = 0x0E, ADVANCE_VOLTAGE = 0x0F, ADVANCE_CORE = 0x10;
        private const uint OVERCLOCK = 0x11, OVERCLOCK_SETTING = 0x12, MULTIPLIER = 0x24;
        private const uint POWER_CONTROL = 0x44, VRDDC = 0x45, ALL_IN_ONE = 0x46;
        // Application ids.
        private const uint RATIO = 0x200, SETTING_RATIO = 0x300, VCORE = 0x1100, VCCSA = 0x1201;

        [Fact]
        public void IntelBaseIsPickedHereAndSetsTheRatioAndTheVcore()
        {
            uint ratio;
            double vcore;

            // The multiplier item (id 0x20, group 0x24) has a current value of 42 and a default of
            // 40. The test expects DefaultRatio to be 40, GetRatio to give 42 and MaximumRatio to
            // be 46.
            TestMachine.Start(Item(RATIO, VOLTAGE_RATIO, 40, 0, 60) + Item(0x20, MULTIPLIER, 42, 0, 60, defaultValue: 40) +
                              Item(5, VOLTAGE_MODE, 1200, 0, 2000, 1, 1000, type: Range));
            ProcessorPerformanceOptimization optimizer = new ProcessorPerformanceOptimization();

            Assert.True(optimizer.IsSupported);
            Assert.Equal(new double[] { 100, 46, 40 }, new[] { optimizer.MaximumTemperature, optimizer.MaximumRatio, optimizer.DefaultRatio });
            optimizer.GetRatio(out ratio);
            Assert.Equal(42u, ratio);
            // SetRatio(44) is expected to write both the ratio item and the processor setting
            // record, so that ReadRatio on a new record gives 44.
            Assert.True(optimizer.SetRatio(44));
            new ProcessorSettingRecord().ReadRatio(out ratio);
            Assert.Equal(new uint[] { 44, 44 }, new[] { Value(RATIO), ratio });

            IntelPerformanceOptimization intel = new IntelPerformanceOptimization();
            // SetVcore takes volts. With the item's precision of 1000, GetVcore is expected to
            // return exactly 1.25 again.
            Assert.True(intel.SetVcore(1.25));
            intel.GetVcore(out vcore);
            Assert.Equal(1.25, vcore);
        }

        [Fact]
        public void SkylakeTakesTheFirstVrOptionAndRaisesTheVcoreWithTheRatio()
        {
            // The VR item (id 27, group VRDDC) starts at 2 with a default of 0. SetRatio(45) is
            // expected to set it to 0, the first option, and to raise the Vcore item from 1200 to
            // 1350.
            TestMachine.Start(Item(RATIO, VOLTAGE_RATIO, 40, 0, 60) + Item(27, VRDDC, 2, 0, 3, type: Range, defaultValue: 0) +
                              Item(5, VOLTAGE_MODE, 1200, 0, 2000, 1, 1000, type: Range));
            IntelSkylakePerformanceOptimization optimizer = new IntelSkylakePerformanceOptimization();

            Assert.Equal(new double[] { 99, 45 }, new[] { optimizer.MaximumTemperature, optimizer.MaximumRatio });
            Assert.True(optimizer.SetRatio(45));
            Assert.Equal(new uint[] { 0, 1350, 45 }, new[] { Value(27), Value(5), Value(RATIO) });
        }

        [Fact]
        public void SkylakeXUpToTenCoresChoosesTheHighVrOption()
        {
            // The Processor element reports 8 cores, which falls in the "up to ten cores" case.
            // The VR item's SpecialString names 0 as Auto and 3 as High. The test expects 3 to be
            // chosen, with a Vcore of 1270 at ratio 43.
            TestMachine.Start("<Processor CPUID_CORES=\"8\"/>" + Item(RATIO, VOLTAGE_RATIO, 40, 0, 60) +
                              Item(27, VRDDC, 0, 0, 3, 1, 1, "SpecialString=\"0=Auto,3=High\"", type: Range) + Item(VCORE, VOLTAGE_MODE, 1200, 0, 2000, 1, 1000, type: Range));
            IntelSkylakeXPerformanceOptimization optimizer = new IntelSkylakeXPerformanceOptimization();

            Assert.Equal(43u, optimizer.MaximumRatio);
            Assert.True(optimizer.SetRatio(43));
            Assert.Equal(new uint[] { 3, 1270, 43 }, new[] { Value(27), Value(VCORE), Value(RATIO) });
        }

        [Fact]
        public void KabylakeOfStockRatio45TakesThreeStepsAndTheHigherVcore()
        {
            // The stock ratio of 45 is the ratio item's current value, and the expected maximum of
            // 48 is three steps above it. The new ratio is read from the SETTING_RATIO item in
            // OVERCLOCK_SETTING. VCCSA is expected to go from 2 to 0.
            TestMachine.Start(Item(RATIO, VOLTAGE_RATIO, 45, 0, 60) + Item(VCCSA, ALL_IN_ONE, 2, 0, 3, type: Range, defaultValue: 1) +
                              Item(VCORE, OVERCLOCK, 1200, 0, 2000, 1, 1000, type: Range) + Item(SETTING_RATIO, OVERCLOCK_SETTING, 45, 0, 60, type: RangeValueList));
            IntelKabylakePerformanceOptimization optimizer = new IntelKabylakePerformanceOptimization();

            Assert.Equal(48u, optimizer.MaximumRatio);
            Assert.True(optimizer.SetRatio(48));
            Assert.Equal(new uint[] { 0, 1380, 48 }, new[] { Value(VCCSA), Value(VCORE), Value(SETTING_RATIO) });
        }

        [Fact]
        public void KabylakeXTakesTheLastVccsaOption()
        {
            // VCCSA starts at 1 in a range of 0 to 3; the last option is 3. From a stock ratio of
            // 42 the expected maximum is 51, and at ratio 44 the expected Vcore is 1370.
            TestMachine.Start(Item(RATIO, VOLTAGE_RATIO, 42, 0, 60) + Item(VCCSA, ALL_IN_ONE, 1, 0, 3, type: Range) +
                              Item(VCORE, OVERCLOCK, 1200, 0, 2000, 1, 1000, type: Range) + Item(SETTING_RATIO, OVERCLOCK_SETTING, 42, 0, 60, type: RangeValueList));
            IntelKabylakeXPerformanceOptimization optimizer = new IntelKabylakeXPerformanceOptimization();

            Assert.Equal(51u, optimizer.MaximumRatio);
            Assert.True(optimizer.SetRatio(44));
            Assert.Equal(new uint[] { 3, 1370, 44 }, new[] { Value(VCCSA), Value(VCORE), Value(SETTING_RATIO) });
        }

        [Fact]
        public void HaswellEAndBroadwellEHaveFixedLimitsAndFixTheVcoreUpToRatio44()
        {
            // VCCSA's SpecialString names 2 as High, and SetRatio(44) is expected to pick it. The
            // test expects both generations to report constant limits, and a Vcore of 1250 at
            // ratio 44.
            TestMachine.Start(Item(RATIO, VOLTAGE_RATIO, 40, 0, 60) + Item(VCCSA, ALL_IN_ONE, 0, 0, 3, 1, 1, "SpecialString=\"2=High\"", type: Range) +
                              Item(VCORE, OVERCLOCK, 1200, 0, 2000, 1, 1000, type: Range) + Item(SETTING_RATIO, OVERCLOCK_SETTING, 40, 0, 60, type: RangeValueList));
            IntelHaswellEPerformanceOptimization haswellE = new IntelHaswellEPerformanceOptimization();
            IntelBroadwellEPerformanceOptimization broadwellE = new IntelBroadwellEPerformanceOptimization();

            Assert.Equal(new double[] { 95, 44, 95, 43 }, new[] { haswellE.MaximumTemperature, haswellE.MaximumRatio, broadwellE.MaximumTemperature, broadwellE.MaximumRatio });
            Assert.True(haswellE.SetRatio(44));
            Assert.Equal(new uint[] { 2, 1250, 44 }, new[] { Value(VCCSA), Value(VCORE), Value(SETTING_RATIO) });
        }

        [Fact]
        public void CoffeelakeRestoresTheOffsetsOnceThenSetsVcoreRingAndCoreRatio()
        {
            // The POWER_CONTROL item 0x1202 is expected to go from 0 to 1. The item 0x1107 starts
            // at 7, has a default of 3, and is expected to end at 5. The Vcore item goes to 1320,
            // and the core ratio is read from item 0x400 in ADVANCE_CORE.
            TestMachine.Start(Item(RATIO, VOLTAGE_RATIO, 40, 0, 60) + Item(0x1202, POWER_CONTROL, 0, 0, 3, type: Range) +
                              Item(0x1107, ADVANCE_VOLTAGE, 7, 0, 20, type: Range, defaultValue: 3) + Item(VCORE, ADVANCE_VOLTAGE, 1200, 0, 2000, 1, 1000, type: Range, defaultValue: 1100) +
                              Item(0x400, ADVANCE_CORE, 40, 0, 60, type: Range));
            IntelCoffeelakePerformanceOptimization optimizer = new IntelCoffeelakePerformanceOptimization();

            Assert.Equal(new double[] { 92, 46 }, new[] { optimizer.MaximumTemperature, optimizer.MaximumRatio });
            Assert.True(optimizer.SetRatio(44));
            Assert.Equal(new uint[] { 1, 1320, 5, 44 }, new[] { Value(0x1202), Value(VCORE), Value(0x1107), Value(0x400) });
        }

        [Fact]
        public void CometlakeTakesDefaultPlusTwoForRatioZero()
        {
            TestMachine.Start(Item(RATIO, VOLTAGE_RATIO, 40, 0, 60) + Item(VCCSA, ALL_IN_ONE, 0, 0, 3, type: Range) +
                              Item(0x1101, OVERCLOCK, 0, 0, 20, type: Range, defaultValue: 1) + Item(0x1103, OVERCLOCK, 4, 0, 20, type: Range, defaultValue: 2) +
                              Item(VCORE, OVERCLOCK, 1200, 0, 2000, 1, 1000, type: Range, defaultValue: 1100) + Item(SETTING_RATIO, OVERCLOCK_SETTING, 40, 0, 60, type: RangeValueList));
            IntelCometlakePerformanceOptimization optimizer = new IntelCometlakePerformanceOptimization();

            Assert.Equal(new double[] { 92, 46 }, new[] { optimizer.MaximumTemperature, optimizer.MaximumRatio });
            // Ratio 0 is a special input. It is expected to become the default ratio plus two, 40
            // + 2 = 42, written to SETTING_RATIO. Alongside it, 0x1101 goes from 0 to 3, 0x1103
            // goes from 4 to 2, VCCSA goes to 1 and Vcore goes to 1300.
            Assert.True(optimizer.SetRatio(0));
            Assert.Equal(new uint[] { 1, 3, 2, 1300, 42 }, new[] { Value(VCCSA), Value(0x1101), Value(0x1103), Value(VCORE), Value(SETTING_RATIO) });
        }

        [Fact]
        public void AmdScalesTheRatioLimitAndSetsRatioAndVcore()
        {
            uint ratio;

            // Here the ratio items hold values in the thousands, in a range of 0 to 5000. From
            // 3600 the expected MaximumRatio is 4000, and SetRatio(3650) is expected to store 3650
            // unchanged.
            TestMachine.Start(Item(RATIO, VOLTAGE_RATIO, 3600, 0, 5000) + Item(0x20, MULTIPLIER, 3600, 0, 5000) +
                              Item(5, VOLTAGE_MODE, 1200, 0, 2000, 1, 1000, type: CPUVoltage));
            AmdPerformanceOptimization optimizer = new AmdPerformanceOptimization();

            Assert.Equal(new double[] { 85, 4000 }, new[] { optimizer.MaximumTemperature, optimizer.MaximumRatio });
            optimizer.GetRatio(out ratio);
            // && stops at a false SetRatio, so SetVcore runs only after the ratio write has
            // succeeded. 1.3 volts is expected to store the raw value 1300.
            Assert.True(optimizer.SetRatio(3650) && optimizer.SetVcore(1.3));
            Assert.Equal(new uint[] { 3600, 3650, 1300 }, new[] { ratio, Value(RATIO), Value(5) });
        }
    }
}
