using System;

namespace Norrano.EnvironemntControl.DataStructure
{
    /// <summary>
    /// One value range of a tuning item: the raw values run from BaseValue to MaximumValue in
    /// steps of Increment, and the display value is the raw value divided by Precision.
    /// </summary>
    public class TuningValueRange
    {
        public UInt32 BaseValue { get; set; }

        public UInt32 MaximumValue { get; set; }

        public UInt32 Increment { get; set; }

        public UInt32 Precision { get; set; }
    }
}
