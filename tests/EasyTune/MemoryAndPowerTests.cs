/*
 * Drives the memory timing and power protection controls against a simulated machine set up by
 * TestMachine.Start. Each value is followed from the device read, through the converters' control
 * lists, and back to the device state or the profile file. A read fills a raw list, and a
 * converter turns it into control entries. The test changes an entry's index, and another
 * converter turns the changed entries back into the list the control writes. Each check then looks
 * at TestMachine.State or the written file.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

using Norrano.EasyTune.Common;
using Norrano.EasyTune.Common.Overclock.Voltage;
using Norrano.EasyTune.Common.Profiles;
using Norrano.Engine.EasyTune.Overclock;
using Norrano.SystemManagement;
using Norrano.EasyTune.Overclock.Memory;
using static Tests.Core.CoreTestItems;

namespace Tests.EasyTune
{
    public class MemoryAndPowerTests
    {
        [Fact]
        public void TimingsFillListsAOrABByChannelAndApplyWritesTheSelection()
        {
            TestMachine.Start(Item(0x3101, 0x31, 15, 5, 31) + Item(0x3201, 0x32, 15, 5, 31));
            MemoryTimingControl timing = new MemoryTimingControl();
            MemoryTimingConfigDataConverter converter = new MemoryTimingConfigDataConverter();
            List<MemoryTimingConfigData> datas = new List<MemoryTimingConfigData>();
            ControlMemoryTimingConfigDataCollection listA = new ControlMemoryTimingConfigDataCollection();
            ControlMemoryTimingConfigDataCollection listB = new ControlMemoryTimingConfigDataCollection();

            // Support has to hold at the start, since the last step checks that it turns false
            // once only an item of another type code is present.
            Assert.True(timing.IsSupport);
            timing.GetMemoryTiming(ref datas);
            // A and B split the two items: A gets 0x3101 and B gets 0x3201, which is why the
            // concatenation keeps that order and why listB[0] is the second item.
            converter.ToControlConfigDataA(ref datas, ref listA);
            converter.ToControlConfigDataB(ref datas, ref listB);
            Assert.Equal(new uint[] { 0x3101, 0x3201 }, listA.Concat(listB).Select(c => c.ApplicationId));

            // Index 11 is expected to reach the device as "16", in the last Item of the state, the
            // one listB[0] came from.
            listB[0].CurrentIndex = 11;
            Assert.True(listB[0].IsChanged);
            converter.ToSaveTunningConfigData(ref listB, ref datas);
            timing.SetMemoryTiming(ref datas);
            // Once written, the entry no longer counts as changed, so the write also renews the
            // control list.
            Assert.False(listB[0].IsChanged);
            Assert.Equal("16", (string)TestMachine.State.Elements("Item").Last().Attribute("CurrentValue"));

            // A third item with its own type code is added; AB is expected to take the first two
            // and CD the last, giving counts 2 and 1.
            TestMachine.Start(Item(0x3101, 0x31, 15, 5, 31) + Item(0x3201, 0x32, 15, 5, 31) + Item(0x3301, 0x33, 15, 5, 31));
            timing.GetMemoryTiming(ref datas);
            converter.ToControlConfigDataAB(ref datas, ref listA);
            converter.ToControlConfigDataCD(ref datas, ref listB);
            Assert.Equal(new[] { 2, 1 }, new[] { listA.Count, listB.Count });

            TestMachine.Start(Item(9, 0x03, 800, 800, 3200, 133));
            Assert.False(timing.IsSupport);
        }
    
        [Fact]
        public void PowerDefaultsApplyThroughTheModuleWhichTellsItsListenersAndTheProfileKeepsThem()
        {
            TestMachine.Start(Item(0x80, 0x41, 450, 200, 500, 50, defaultValue: 300));
            PowerProtectionControlModule power = new PowerProtectionControlModule();
            TuningConfigDataConverter converter = new TuningConfigDataConverter();
            List<TuningConfigData> datas = new List<TuningConfigData>();
            ControlConfigDataCollection controls = new ControlConfigDataCollection();
            List<SaveTunningConfigData> saves = new List<SaveTunningConfigData>();
            List<SaveTunningConfigData> none = new List<SaveTunningConfigData>();
            string profile = Path.Combine(WorkingDirectory.GetCurrentDirectory(true), "Profile", "OverclockProfile0.xml");
            int changes = 0;

            // Deleting the profile first means the Contains check below can only pass on what
            // WritePowerConfig writes in this run.
            File.Delete(profile);
            power.Changed += (sender, e) => changes++;
            power.GetData(PowerProtectionTypes.TYPE_FREQUENCY, ref datas);
            converter.ToControlConfigData(ref datas, ref controls);
            // The expected indexes fit (value - 200) / 50 with this item's numbers: the default
            // 300 gives 2 and the current 450 gives 5.
            converter.ToDefaultIndex(ref controls);
            Assert.Equal(new[] { 2, 5 }, new[] { controls[0].CurrentIndex, controls[0].ActiveIndex });

            converter.ToSaveTunningConfigData(ref datas, ref controls, ref saves);
            power.SetData(PowerProtectionTypes.TYPE_FREQUENCY, ref saves);
            // Only the frequency saves carry data; the other two arguments share one empty list.
            new OverclockProfileManagement().WritePowerConfig(ref saves, ref none, ref none);

            // The handler was attached before any read or write, and it must have fired exactly
            // once over the whole read, write and profile sequence.
            Assert.Equal(1, changes);
            Assert.Equal("300", (string)TestMachine.State.Element("Item").Attribute("CurrentValue"));
            Assert.Contains("<CurrentValue>300</CurrentValue>", File.ReadAllText(profile));
        }
    }
}
