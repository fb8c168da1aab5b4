/*
 * Runs the non-UI steps of the auto-tune flow against a simulated machine and checks the values
 * that the optimizer, the setting record and the profile manager leave behind. TestMachine.Start
 * builds that machine from tuning items and a CPU temperature sensor. The first test follows one
 * tuning run: reset Quick Boost, read and record the ratio, run a stress pass, raise the ratio by
 * one, then read it back through the record and through the result screen's group. The second test
 * reads five item groups, converts them to save lists and writes them into every profile file.
 * Both tests rely on RATIO_ITEMS listing one application id in two groups, so the tests expect a
 * write through one group to show in the other.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

using Norrano.EasyTune.Common;
using Norrano.EasyTune.Common.Overclock;
using Norrano.EasyTune.Common.Overclock.QuickBoost;
using Norrano.EasyTune.Common.Profiles;
using Norrano.Engine.EasyTune.Overclock;
using Norrano.StressTest.SettingRecords;
using AutoTune.Optimization;
using static Norrano.EasyTune.Common.TuningConfigDataType;
using static Tests.AutoTune.AutoTuneItems;
using static Tests.Core.CoreTestItems;

namespace Tests.AutoTune
{
    /// <summary>
    /// The steps of the screens' jobs that run without WPF, in the order the screens take them.
    /// </summary>
    public class AutoTuneJobTests
    {
        /// <summary>
        /// Application id of the ratio item; Value(RATIO) parses its CurrentValue back from the
        /// state file.
        /// </summary>
        private const uint RATIO = 0x200;
        /// <summary>
        /// Sensor element that gives a CPU temperature of 50. The stress pass in the first test has
        /// to stay under the optimizer's MaximumTemperature so that it ends with TestCompleted
        /// rather than Overheat.
        /// </summary>
        private const string CPU_SENSOR = "<Sensor DeviceUUID=\"1\" Type=\"Temperature\" Title=\"CPU\" Value=\"50\" Resolution=\"1\"/>";

        /// <summary>
        /// The ratio item at 40, listed as the BIOS does in the group that the optimizers write
        /// (VoltageRatio) and in the one that the result screen reads (RatioControl).
        /// </summary>
        private static readonly string RATIO_ITEMS = Item(RATIO, 0x0D, 40, 0, 60) + Item(RATIO, 0x08, 40, 0, 60);

        /// <summary>
        /// Reads the ratio the way the result screen does, from the RatioControl group. datas[0]
        /// needs at least one item in that group, which RATIO_ITEMS supplies; an empty group would
        /// throw.
        /// </summary>
        private static uint SummaryRatio(OverclockAdvancedControlModule module)
        {
            List<TuningConfigData> datas = new List<TuningConfigData>();
            module.GetData(OverClockControlTypes.RatioControl, ref datas);
            return datas[0].CurrentValue;
        }

        [Fact]
        public void AutoTuneResetsQuickBoostRecordsTheRatioAndRaisesItAfterAPassThatPasses()
        {
            RunWorkerCompletedEventArgs args;
            uint ratio;

            // The Quick Boost item (group 0x24) has a current value of 44 and a default of 40.
            // After the two level changes, GetRatio is expected to give 40, the item's default,
            // not 44.
            TestMachine.Start(Item(0x20, 0x24, 44, 0, 50, defaultValue: 40) + RATIO_ITEMS + CPU_SENSOR);
            QuickBoostControlModule quickBoost = new QuickBoostControlModule();
            ProcessorPerformanceOptimization optimizer = new ProcessorPerformanceOptimization();
            ProcessorSettingRecord record = new ProcessorSettingRecord();

            quickBoost.SetLevel_RealTime(QuickBoostLevels.Speed);
            quickBoost.SetLevel_RealTime(QuickBoostLevels.Default);
            // Records the starting ratio with the run flag on, as a run in progress does.
            optimizer.GetRatio(out ratio);
            record.EnableRunFlag(true);
            record.WriteRatio(ratio);
            Assert.Equal(40u, ratio);

            // Runs a 200 ms pass at the optimizer's temperature limit. The sensor reads 50, below
            // that limit, so the pass must end with TestCompleted. Only after that is the ratio
            // raised by one step, from 40 to 41.
            Assert.Equal("TestCompleted", StressTestTests.RunPass(optimizer.MaximumTemperature, TimeSpan.FromMilliseconds(200), false, out args));
            Assert.True(optimizer.SetRatio(ratio + 1));
            record.ReadRatio(out ratio);
            // The record was given 40 but is expected to read back 41, so SetRatio has to update
            // the record as well as the ratio item.
            Assert.Equal(new uint[] { 41, 41 }, new[] { Value(RATIO), ratio });
            Assert.True(record.IsEnableRunFlag());

            // The run ends: the host's Stop() clears the record, and the result shows the tuned ratio.
            record.Reset();
            // Reset clears the run flag, yet a fresh module reading RatioControl still sees 41, so
            // the tuned ratio outlives the record's reset.
            Assert.False(record.IsEnableRunFlag());
            Assert.Equal(41u, SummaryRatio(new OverclockAdvancedControlModule()));
        }

        [Fact]
        public void ResultSaveWritesTheTunedGroupsToEveryProfileWhenNoneIsCurrent()
        {
            // The five groups, in the order WriteConfig takes its five lists.
            OverClockControlTypes[] groups = { OverClockControlTypes.RatioControl, OverClockControlTypes.BCLKControl, OverClockControlTypes.MEMControl,
                                               OverClockControlTypes.VoltageControl, OverClockControlTypes.AdvanceControl };
            // One save list per group, at the same index as the group in groups.
            List<SaveTunningConfigData>[] saves = groups.Select(group => new List<SaveTunningConfigData>()).ToArray();
            OverclockProfileManagement profiles = new OverclockProfileManagement();
            int current;

            // Besides the ratio items, a Range item with id 1 and one with id 0x600 give two other
            // groups something to save.
            TestMachine.Start(RATIO_ITEMS + Item(1, 0x09, 10000, 0, 20000, 1, 100, type: Range) + Item(0x600, 0x0A, 2, 0, 10, type: Range));
            Assert.True(new ProcessorPerformanceOptimization().SetRatio(45));
            OverclockAdvancedControlModule module = new OverclockAdvancedControlModule();
            for (int i = 0; i < groups.Length; i++)
            {
                List<TuningConfigData> datas = new List<TuningConfigData>();
                module.GetData(groups[i], ref datas);
                // Both flags are true. CoreRuleTests shows that a false for either flag drops an
                // item whose IsEditable is false, so with both true such items are kept.
                new TuningConfigDataConverter().ToSaveTunningConfigData(ref datas, ref saves[i], true, true);
            }

            // A current index of 0 is the "none is current" case named in the test.
            profiles.GetCurrentProfileIndex(out current);
            Assert.Equal(0, current);
            // Counts down from MaxCount to StartIndex inclusive. Each file is deleted first, so
            // the assertion reads only what WriteConfig has just written.
            for (int index = profiles.MaxCount; index >= profiles.StartIndex; index--)
            {
                File.Delete(ProfilePath(index));
                profiles.WriteConfig(index, ref saves[0], ref saves[1], ref saves[2], ref saves[3], ref saves[4]);
                // Single needs exactly one entry whose ApplicationId is RATIO; a missing or
                // duplicated entry throws. Its CurrentValue must be the 45 set above.
                Assert.Equal(45u, (uint)XDocument.Load(ProfilePath(index)).Descendants("SaveTunningConfigData")
                                                 .Single(e => (uint)e.Element("ApplicationId") == RATIO).Element("CurrentValue"));
            }
        }

        /// <summary>
        /// Profile files sit in a Profile folder beside the test binaries, named OverclockProfile
        /// plus the index, for example OverclockProfile3.xml.
        /// </summary>
        private static string ProfilePath(int index)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Profile", "OverclockProfile" + index + ".xml");
        }
    }
}
