using System.Collections.Generic;
using System.Linq;
using Xunit;

using Norrano.EasyTune.Common;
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

            Assert.True(timing.IsSupport);
            timing.GetMemoryTiming(ref datas);
            converter.ToControlConfigDataA(ref datas, ref listA);
            converter.ToControlConfigDataB(ref datas, ref listB);
            Assert.Equal(new uint[] { 0x3101, 0x3201 }, listA.Concat(listB).Select(c => c.ApplicationId));

            listB[0].CurrentIndex = 11;
            Assert.True(listB[0].IsChanged);
            converter.ToSaveTunningConfigData(ref listB, ref datas);
            timing.SetMemoryTiming(ref datas);
            Assert.False(listB[0].IsChanged);
            Assert.Equal("16", (string)TestMachine.State.Elements("Item").Last().Attribute("CurrentValue"));

            TestMachine.Start(Item(0x3101, 0x31, 15, 5, 31) + Item(0x3201, 0x32, 15, 5, 31) + Item(0x3301, 0x33, 15, 5, 31));
            timing.GetMemoryTiming(ref datas);
            converter.ToControlConfigDataAB(ref datas, ref listA);
            converter.ToControlConfigDataCD(ref datas, ref listB);
            Assert.Equal(new[] { 2, 1 }, new[] { listA.Count, listB.Count });

            TestMachine.Start(Item(9, 0x03, 800, 800, 3200, 133));
            Assert.False(timing.IsSupport);
        }
    }
}
