using Norrano.EasyTune.Common;

namespace Norrano.EasyTune.Overclock.Memory
{
    /// <summary>
    /// One memory timing item, with the channel it belongs to.
    /// </summary>
    public class MemoryTimingConfigData : TuningConfigData
    {
        public MemoryChannel Channel { get; set; }
    }
}
