using System;

namespace Norrano.GraphicsCard.Common
{
    /// <summary>
    /// What a graphics card runs at now; the engine clock is in MHz.
    /// </summary>
    public class GraphicsPowerManagementActivity
    {
        public UInt32 EngineClock { get; set; }
    }

    /// <summary>
    /// The activity as the GeForce driver reports it.
    /// </summary>
    public class GraphicsPowerManagementActivityEx : GraphicsPowerManagementActivity
    {
    }
}
