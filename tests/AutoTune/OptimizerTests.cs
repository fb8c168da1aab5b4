using Xunit;

using Norrano.StressTest.SettingRecords;
using AutoTune.Optimization;
using AutoTune.Optimization.Amd;
using AutoTune.Optimization.Intel;
using static Norrano.EasyTune.Common.TuningConfigDataType;
using static Tests.AutoTune.AutoTuneItems;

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

            TestMachine.Start(Item(RATIO, VOLTAGE_RATIO, Ratio, 40, 40) + Item(0x20, MULTIPLIER, Ratio, 42, 40) +
                              Item(5, VOLTAGE_MODE, Range, 1200, 1200, 2000, 1000));
            ProcessorPerformanceOptimization optimizer = new ProcessorPerformanceOptimization();

            Assert.True(optimizer.IsSupported);
            Assert.Equal(new double[] { 100, 46, 40 }, new[] { optimizer.MaximumTemperature, optimizer.MaximumRatio, optimizer.DefaultRatio });
            optimizer.GetRatio(out ratio);
            Assert.Equal(42u, ratio);
            Assert.True(optimizer.SetRatio(44));
            new ProcessorSettingRecord().ReadRatio(out ratio);
            Assert.Equal(new uint[] { 44, 44 }, new[] { Value(RATIO), ratio });

            IntelPerformanceOptimization intel = new IntelPerformanceOptimization();
            Assert.True(intel.SetVcore(1.25));
            intel.GetVcore(out vcore);
            Assert.Equal(1.25, vcore);
        }

        [Fact]
        public void SkylakeTakesTheFirstVrOptionAndRaisesTheVcoreWithTheRatio()
        {
            TestMachine.Start(Item(RATIO, VOLTAGE_RATIO, Ratio, 40, 40) + Item(27, VRDDC, Range, 2, 0, 3) +
                              Item(5, VOLTAGE_MODE, Range, 1200, 1200, 2000, 1000));
            IntelSkylakePerformanceOptimization optimizer = new IntelSkylakePerformanceOptimization();

            Assert.Equal(new double[] { 99, 45 }, new[] { optimizer.MaximumTemperature, optimizer.MaximumRatio });
            Assert.True(optimizer.SetRatio(45));
            Assert.Equal(new uint[] { 0, 1350, 45 }, new[] { Value(27), Value(5), Value(RATIO) });
        }

        [Fact]
        public void SkylakeXUpToTenCoresChoosesTheHighVrOption()
        {
            TestMachine.Start("<Processor CPUID_CORES=\"8\"/>" + Item(RATIO, VOLTAGE_RATIO, Ratio, 40, 40) +
                              Item(27, VRDDC, Range, 0, 0, 3, 1, "0=Auto,3=High") + Item(VCORE, VOLTAGE_MODE, Range, 1200, 1200, 2000, 1000));
            IntelSkylakeXPerformanceOptimization optimizer = new IntelSkylakeXPerformanceOptimization();

            Assert.Equal(43u, optimizer.MaximumRatio);
            Assert.True(optimizer.SetRatio(43));
            Assert.Equal(new uint[] { 3, 1270, 43 }, new[] { Value(27), Value(VCORE), Value(RATIO) });
        }

        [Fact]
        public void KabylakeOfStockRatio45TakesThreeStepsAndTheHigherVcore()
        {
            TestMachine.Start(Item(RATIO, VOLTAGE_RATIO, Ratio, 45, 45) + Item(VCCSA, ALL_IN_ONE, Range, 2, 1, 3) +
                              Item(VCORE, OVERCLOCK, Range, 1200, 1200, 2000, 1000) + Item(SETTING_RATIO, OVERCLOCK_SETTING, RangeValueList, 45, 45));
            IntelKabylakePerformanceOptimization optimizer = new IntelKabylakePerformanceOptimization();

            Assert.Equal(48u, optimizer.MaximumRatio);
            Assert.True(optimizer.SetRatio(48));
            Assert.Equal(new uint[] { 0, 1380, 48 }, new[] { Value(VCCSA), Value(VCORE), Value(SETTING_RATIO) });
        }

        [Fact]
        public void KabylakeXTakesTheLastVccsaOption()
        {
            TestMachine.Start(Item(RATIO, VOLTAGE_RATIO, Ratio, 42, 42) + Item(VCCSA, ALL_IN_ONE, Range, 1, 1, 3) +
                              Item(VCORE, OVERCLOCK, Range, 1200, 1200, 2000, 1000) + Item(SETTING_RATIO, OVERCLOCK_SETTING, RangeValueList, 42, 42));
            IntelKabylakeXPerformanceOptimization optimizer = new IntelKabylakeXPerformanceOptimization();

            Assert.Equal(51u, optimizer.MaximumRatio);
            Assert.True(optimizer.SetRatio(44));
            Assert.Equal(new uint[] { 3, 1370, 44 }, new[] { Value(VCCSA), Value(VCORE), Value(SETTING_RATIO) });
        }

        [Fact]
        public void HaswellEAndBroadwellEHaveFixedLimitsAndFixTheVcoreUpToRatio44()
        {
            TestMachine.Start(Item(RATIO, VOLTAGE_RATIO, Ratio, 40, 40) + Item(VCCSA, ALL_IN_ONE, Range, 0, 0, 3, 1, "2=High") +
                              Item(VCORE, OVERCLOCK, Range, 1200, 1200, 2000, 1000) + Item(SETTING_RATIO, OVERCLOCK_SETTING, RangeValueList, 40, 40));
            IntelHaswellEPerformanceOptimization haswellE = new IntelHaswellEPerformanceOptimization();
            IntelBroadwellEPerformanceOptimization broadwellE = new IntelBroadwellEPerformanceOptimization();

            Assert.Equal(new double[] { 95, 44, 95, 43 }, new[] { haswellE.MaximumTemperature, haswellE.MaximumRatio, broadwellE.MaximumTemperature, broadwellE.MaximumRatio });
            Assert.True(haswellE.SetRatio(44));
            Assert.Equal(new uint[] { 2, 1250, 44 }, new[] { Value(VCCSA), Value(VCORE), Value(SETTING_RATIO) });
        }

        [Fact]
        public void CoffeelakeRestoresTheOffsetsOnceThenSetsVcoreRingAndCoreRatio()
        {
            TestMachine.Start(Item(RATIO, VOLTAGE_RATIO, Ratio, 40, 40) + Item(0x1202, POWER_CONTROL, Range, 0, 0, 3) +
                              Item(0x1107, ADVANCE_VOLTAGE, Range, 7, 3, 20) + Item(VCORE, ADVANCE_VOLTAGE, Range, 1200, 1100, 2000, 1000) +
                              Item(0x400, ADVANCE_CORE, Range, 40, 40));
            IntelCoffeelakePerformanceOptimization optimizer = new IntelCoffeelakePerformanceOptimization();

            Assert.Equal(new double[] { 92, 46 }, new[] { optimizer.MaximumTemperature, optimizer.MaximumRatio });
            Assert.True(optimizer.SetRatio(44));
            Assert.Equal(new uint[] { 1, 1320, 5, 44 }, new[] { Value(0x1202), Value(VCORE), Value(0x1107), Value(0x400) });
        }

        [Fact]
        public void CometlakeTakesDefaultPlusTwoForRatioZero()
        {
            TestMachine.Start(Item(RATIO, VOLTAGE_RATIO, Ratio, 40, 40) + Item(VCCSA, ALL_IN_ONE, Range, 0, 0, 3) +
                              Item(0x1101, OVERCLOCK, Range, 0, 1, 20) + Item(0x1103, OVERCLOCK, Range, 4, 2, 20) +
                              Item(VCORE, OVERCLOCK, Range, 1200, 1100, 2000, 1000) + Item(SETTING_RATIO, OVERCLOCK_SETTING, RangeValueList, 40, 40));
            IntelCometlakePerformanceOptimization optimizer = new IntelCometlakePerformanceOptimization();

            Assert.Equal(new double[] { 92, 46 }, new[] { optimizer.MaximumTemperature, optimizer.MaximumRatio });
            Assert.True(optimizer.SetRatio(0));
            Assert.Equal(new uint[] { 1, 3, 2, 1300, 42 }, new[] { Value(VCCSA), Value(0x1101), Value(0x1103), Value(VCORE), Value(SETTING_RATIO) });
        }

        [Fact]
        public void AmdScalesTheRatioLimitAndSetsRatioAndVcore()
        {
            uint ratio;

            TestMachine.Start(Item(RATIO, VOLTAGE_RATIO, Ratio, 3600, 3600, 5000) + Item(0x20, MULTIPLIER, Ratio, 3600, 3600, 5000) +
                              Item(5, VOLTAGE_MODE, CPUVoltage, 1200, 1200, 2000, 1000));
            AmdPerformanceOptimization optimizer = new AmdPerformanceOptimization();

            Assert.Equal(new double[] { 85, 4000 }, new[] { optimizer.MaximumTemperature, optimizer.MaximumRatio });
            optimizer.GetRatio(out ratio);
            Assert.True(optimizer.SetRatio(3650) && optimizer.SetVcore(1.3));
            Assert.Equal(new uint[] { 3600, 3650, 1300 }, new[] { ratio, Value(RATIO), Value(5) });
        }
    }
}
