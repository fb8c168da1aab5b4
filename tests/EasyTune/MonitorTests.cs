using System.Collections.Generic;
using Xunit;

using Norrano.Engine.GraphicsCard;
using Norrano.Engine.GraphicsCard.Amd;
using Norrano.Engine.GraphicsCard.Nvidia;
using Norrano.GraphicsCard.Common;

namespace Tests.EasyTune
{
    public class MonitorTests
    {
        [Fact]
        public void GraphicsModulesReadEachVendorsCardsAndTheirEngineClockAnew()
        {
            string state = TestMachine.Start("<Gpu Vendor=\"Intel\" Name=\"HD Graphics 4600\" EngineClock=\"1200\"/>" +
                                             "<Gpu Vendor=\"Amd\" Name=\"Radeon R9 290\" EngineClock=\"300\"/>");
            GraphicsCardControlModule graphics = new GraphicsCardControlModule();
            List<AmdRadeonGraphicsModule> amdGpus = new List<AmdRadeonGraphicsModule>();
            List<NvidiaGeforceGraphicsModule> nvidiaGpus = new List<NvidiaGeforceGraphicsModule>();
            GraphicsPowerManagementActivity activity = new GraphicsPowerManagementActivity();

            Assert.True(graphics.Supported);
            Assert.Equal(new[] { 1, 0 }, new[] { graphics.AmdGpuCount, graphics.NvidiaGpuCount });
            graphics.GetObjects(ref amdGpus);
            graphics.GetObjects(ref nvidiaGpus);
            Assert.Empty(nvidiaGpus);

            System.IO.File.WriteAllText(state, "<DeviceState><Gpu Vendor=\"AMD\" Name=\"Radeon R9 290\" EngineClock=\"947\"/></DeviceState>");
            amdGpus[0].GetCurrentActivity(ref activity);
            Assert.Equal("Radeon R9 290", amdGpus[0].ProductName);
            Assert.Equal(947u, activity.EngineClock);

            TestMachine.Start("<Gpu Vendor=\"Intel\" Name=\"HD Graphics 4600\" EngineClock=\"1200\"/>");
            Assert.False(new GraphicsCardControlModule().Supported);
        }
    }
}
