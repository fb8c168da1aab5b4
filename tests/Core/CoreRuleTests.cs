/*
 * Checks the core tuning rules on a simulated machine. TuningConfigDataConverter turns raw item
 * values into option lists and indexes, and selections back into values. OverclockControl exports
 * profiles, reads them in four-list and five-list forms, and reports when a reboot is needed.
 * Typed SetData calls write only their own group. Quick Boost levels follow from the default
 * ratio. Save builds a one-entry, editable save list that feeds the SetData calls.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

using Norrano.EasyTune.Common;
using Norrano.EasyTune.Common.Overclock;
using Norrano.EasyTune.Common.Overclock.QuickBoost;
using Norrano.EasyTune.Common.Overclock.Voltage;
using Norrano.EasyTune.Overclock;
using Norrano.EasyTune.Overclock.QuickBoost;
using Norrano.EnvironemntControl.DataStructure;
using Norrano.NativeAPI;
using static Tests.Core.CoreTestItems;

namespace Tests.Core
{
    public class CoreRuleTests
    {
        private static List<SaveTunningConfigData> Save(uint applicationId, uint value)
        {
            return new List<SaveTunningConfigData> { new SaveTunningConfigData { ApplicationId = applicationId, CurrentValue = value, IsEditable = true } };
        }

        [Fact]
        public void ConverterBuildsOptionsAndIndexesAndTurnsSelectionsBackIntoValues()
        {
            TuningConfigData data = new TuningConfigData { ApplicationId = 9, CurrentValue = 933, ActiveValue = 933, DefaultValue = 0, SpecialString = "0=Auto" };
            data.ValueRanges.Add(new TuningValueRange { BaseValue = 0, MaximumValue = 0, Increment = 1, Precision = 1 });
            // The first range is a single Auto point at 0. The second runs from 800 to 1066 in
            // steps of 133 with precision 100, so its options read 8, 9.33 and 10.66 (800/100,
            // 933/100, 1066/100).
            data.ValueRanges.Add(new TuningValueRange { BaseValue = 800, MaximumValue = 1066, Increment = 133, Precision = 100 });
            List<TuningConfigData> datas = new List<TuningConfigData> { data };
            ControlConfigDataCollection controls = new ControlConfigDataCollection();
            List<SaveTunningConfigData> saves = new List<SaveTunningConfigData>();
            TuningConfigDataConverter converter = new TuningConfigDataConverter();

            converter.ToControlConfigData(ref datas, ref controls);
            Assert.Equal(new[] { "Auto", "8", "9.33", "10.66" }, controls[0].Parameters);
            // CurrentValue 933 is at index 2, after Auto and 8. DefaultValue 0 is at index 0, the
            // Auto entry.
            Assert.Equal(new[] { 2, 2, 0 }, new[] { controls[0].CurrentIndex, controls[0].ActiveIndex, controls[0].DefaultIndex });

            // Index 3 maps back to the raw 1066. The control is made editable so the save entry
            // carries IsEditable.
            controls[0].CurrentIndex = 3;
            controls[0].IsEditable = true;
            converter.ToSaveTunningConfigData(ref datas, ref controls, ref saves);
            Assert.Equal(1066u, saves.Single().CurrentValue);
            Assert.True(controls[0].IsChanged && saves[0].IsEditable);

            // RenewControlConfigData is expected to copy the saved value into both CurrentValue
            // and ActiveValue and to clear IsChanged.
            converter.RenewControlConfigData(ref saves, ref datas, ref controls);
            Assert.Equal(new uint[] { 1066, 1066 }, new[] { data.CurrentValue, data.ActiveValue });
            Assert.False(controls[0].IsChanged);

            // An index of -1 means no selection; the saved value is expected to stay at 1066.
            controls[0].CurrentIndex = -1;
            converter.ToSaveTunningConfigData(ref datas, ref controls, ref saves);
            Assert.Equal(1066u, saves.Single().CurrentValue);

            // With the item not editable, a false for either flag drops it from the list, while
            // the overload without flags keeps it.
            data.IsEditable = false;
            converter.ToSaveTunningConfigData(ref datas, ref saves, false, true);
            Assert.Empty(saves);
            converter.ToSaveTunningConfigData(ref datas, ref saves, true, false);
            Assert.Empty(saves);
            converter.ToSaveTunningConfigData(ref datas, ref saves);
            Assert.Single(saves);
        }

        [Fact]
        public void ExportedProfileReadsBackInFourAndFiveListsAndSetDataReportsTheReboot()
        {
            // Six items, one in each of the groups 0x21 to 0x26. The profile is exported before
            // any SetData call, so it holds these starting values.
            string state = TestMachine.Start(Item(1, 0x21, 100, 80, 120) + Item(9, 0x22, 800, 800, 3200, 133) + Item(0x1100, 0x23, 1200, 800, 1500, 5) +
                                             Item(2, 0x24, 40, 8, 80) + Item(0x60, 0x25, 1150, 1000, 1500) + Item(0x70, 0x26, 3, 0, 5));
            string profile = Path.Combine(Path.GetDirectoryName(state), "ocProfile.xml");
            OverclockControl oc = new OverclockControl();
            List<SaveTunningConfigData>[] lists = Enumerable.Range(0, 5).Select(i => new List<SaveTunningConfigData>()).ToArray();
            List<TuningConfigData> items = new List<TuningConfigData>();
            bool bReboot = false;

            oc.CreateExportProfile(profile);
            // With all four lists empty, nothing changes and no reboot is reported. Setting item 1
            // to 110 and item 9 to 933 is expected to need a reboot.
            oc.SetData(ref lists[0], ref lists[1], ref lists[2], ref lists[3], ref bReboot);
            Assert.False(bReboot);
            List<SaveTunningConfigData> changed = Save(1, 110), memory = Save(9, 933);
            oc.SetData(ref changed, ref memory, ref lists[2], ref lists[3], ref lists[4], ref bReboot);
            Assert.True(bReboot);

            oc.ReadDataFromProfile(profile, ref lists[0], ref lists[1], ref lists[2], ref lists[3]);
            Assert.Equal(new uint[] { 9 }, lists[1].Select(d => d.ApplicationId));
            // In the four-list form, items 2, 0x60 and 0x70 share the fourth list.
            Assert.Equal(new uint[] { 2, 0x60, 0x70 }, lists[3].Select(d => d.ApplicationId));

            oc.ReadDataFromProfile(profile, ref lists[0], ref lists[1], ref lists[2], ref lists[3], ref lists[4]);
            // The five-list form moves 0x60 and 0x70 into the fifth list.
            Assert.Equal(new uint[] { 0x60, 0x70 }, lists[4].Select(d => d.ApplicationId));
            // The lists go in with lists[4] first, an order that differs from the read. A reboot
            // is still reported, and afterwards items 1 and 9 read the exported 100 and 800 again.
            oc.SetData(ref lists[4], ref lists[0], ref lists[1], ref lists[2], ref lists[3], ref bReboot);
            Assert.True(bReboot);

            oc.GetData(OVERCLOCK_CONTROL_TYPE.FREQUENCY, ref items);
            Assert.Equal(100u, items.Single().CurrentValue);
            oc.GetData(OVERCLOCK_CONTROL_TYPE.MEMORY, ref items);
            Assert.Equal(800u, items.Single().CurrentValue);
        }

        [Fact]
        public void SetDataByTypeWritesOnlyTheItemsOfItsGroup()
        {
            // Item 9 is in group 0x03 and item 2 in group 0x01, and one save list asks for both.
            // Writing by Advanced reports a reboot and writing by the DRAM frequency group does
            // not. The CPU frequency item keeps 40 even though the list asks for 45.
            TestMachine.Start(Item(9, 0x03, 800, 800, 3200, 133) + Item(2, 0x01, 40, 8, 80) + Item(0x80, 0x41, 300, 200, 500, 50));
            OverclockAdvancedControl advanced = new OverclockAdvancedControl();
            PowerProtectionControl power = new PowerProtectionControl();
            List<SaveTunningConfigData> saves = Save(9, 933).Concat(Save(2, 45)).ToList();
            List<TuningConfigData> items = new List<TuningConfigData>();
            bool bReboot = false;

            advanced.SetData(OverClockControlTypes.Advanced, ref saves, out bReboot);
            Assert.True(bReboot);
            advanced.SetData(OverClockControlTypes.OVERCLOCK_DRAMFREQUENCY, ref saves, out bReboot);
            Assert.False(bReboot);
            advanced.GetData(OverClockControlTypes.OVERCLOCK_CPUFREQUENCY, ref items);
            Assert.Equal(40u, items.Single().CurrentValue);

            // Writes go through VoltageControlTypes.Frequency and reads through
            // PowerProtectionTypes.TYPE_FREQUENCY, and both reach item 0x80. 450 lies inside its
            // range of 200 to 500 in steps of 50.
            saves = Save(0x80, 450);
            power.SetData(VoltageControlTypes.Frequency, ref saves);
            power.GetData(PowerProtectionTypes.TYPE_FREQUENCY, ref items);
            Assert.Equal(450u, items.Single().CurrentValue);
        }

        [Fact]
        public void QuickBoostLevelsFollowTheDefaultRatioAndRealTimeSetsTheProcessor()
        {
            // Bus clock 100 with the ratio item at 40 (range 8 to 50). ENERGYSAVE2 is expected to
            // estimate 0.8 and level 3 to estimate 4.6, which match ratios 8 and 46 at the 100 bus
            // clock.
            TestMachine.Start("<Processor BUSCLK_FREQUENCY=\"100\"/>" + Item(3, 0x24, 40, 8, 50));
            QuickBoostControl quickBoost = new QuickBoostControl();
            float frequency = 0;
            ulong perfControl = 0;

            quickBoost.GetCpuFrequencyEstermation(QuickBoostLevels.ENERGYSAVE2, out frequency);
            Assert.Equal(0.8f, frequency);
            quickBoost.GetCpuFrequencyEstermation(QUICK_BOOST_LEVEL.QUICK_BOOST_LEVEL3, out frequency);
            Assert.Equal(4.6f, frequency);
            Assert.Equal(QuickBoostLevels.DEFAULT1, quickBoost.CurrentLevel);

            // A real-time level change is expected to put ratio 42 into bits 8 and up of the MSR
            // that ReadMSR reads back: 42 << 8 = 10752.
            quickBoost.SetLevel_RealTime(QuickBoostLevels.QB1_MODE1);
            NativeYccMethods.ReadMSR(0x199, out perfControl);
            Assert.Equal(new object[] { QuickBoostLevels.QB1_MODE1, 42UL << 8 }, new object[] { quickBoost.CurrentLevel, perfControl });

            // The maximum equals the default of 40, which leaves no room above it, so Quick Boost
            // is expected to report that it is not supported.
            TestMachine.Start(Item(3, 0x24, 40, 8, 40));
            Assert.False(new QuickBoostControl().IsSupport);
        }
    }
}
