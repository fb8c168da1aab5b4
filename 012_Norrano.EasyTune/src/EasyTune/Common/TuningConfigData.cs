using System;
using System.Collections.Generic;
using Norrano.EnvironemntControl.DataStructure;

namespace Norrano.EasyTune.Common
{
    /// <summary>
    /// One BIOS tuning item as the control classes read it from the device. The values are raw:
    /// the shown value is the raw value divided by the precision of the range that holds it.
    /// ActiveValue is the value the item held when it was read, so an edit of CurrentValue can be
    /// told from it.
    /// </summary>
    public class TuningConfigData
    {
        public TuningConfigData()
        {
            Title = String.Empty;
            SpecialString = String.Empty;
            ValueRanges = new List<TuningValueRange>();
        }

        public UInt32 ApplicationId { get; set; }

        public String Title { get; set; }

        public TuningConfigDataType Type { get; set; }

        public UInt32 CurrentValue { get; set; }

        public UInt32 DefaultValue { get; set; }

        public UInt32 ActiveValue { get; set; }

        /// <summary>
        /// False while the BIOS sets the item by itself (auto); true when the value is set by hand.
        /// </summary>
        public Boolean IsEditable { get; set; }

        /// <summary>
        /// Names of single options, "index=name" pairs joined by commas, e.g. "0=Auto,3=High".
        /// </summary>
        public String SpecialString { get; set; }

        public List<TuningValueRange> ValueRanges { get; set; }
    }
}
