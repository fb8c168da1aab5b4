using System.Collections.ObjectModel;
using Norrano.EasyTune.Common;

namespace Norrano.EasyTune.Overclock.Memory
{
    /// <summary>
    /// A memory timing item as a page shows it; it pairs with its MemoryTimingConfigData by
    /// application id.
    /// </summary>
    public class ControlMemoryTimingConfigData : ControlConfigData
    {
    }

    public class ControlMemoryTimingConfigDataCollection : ObservableCollection<ControlMemoryTimingConfigData>
    {
    }
}
