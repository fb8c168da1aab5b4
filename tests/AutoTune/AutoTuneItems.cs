using System;
using System.Linq;

using Norrano.EasyTune.Common;

namespace Tests.AutoTune
{
    /// <summary>
    /// Tuning items of the state file, and their values as the programs left them.
    /// </summary>
    public static class AutoTuneItems
    {
        /// <summary>
        /// An item whose options are the raw values 0 to maximum, in as many equal ranges as asked.
        /// </summary>
        public static string Item(uint applicationId, uint group, TuningConfigDataType type, uint current, uint defaultValue,
                                  uint maximum = 60, uint precision = 1, string specialString = "", int ranges = 1)
        {
            string range = String.Format("<Range BaseValue=\"0\" MaximumValue=\"{0}\" Increment=\"1\" Precision=\"{1}\"/>", maximum, precision);

            return String.Format("<Item ApplicationId=\"{0}\" ControlType=\"{1}\" DataType=\"{2}\" CurrentValue=\"{3}\" DefaultValue=\"{4}\" SpecialString=\"{5}\">{6}</Item>",
                                 applicationId, group, (int)type, current, defaultValue, specialString, String.Concat(Enumerable.Repeat(range, ranges)));
        }

        public static uint Value(uint applicationId)
        {
            return (uint)TestMachine.State.Elements("Item").Single(e => (uint)e.Attribute("ApplicationId") == applicationId).Attribute("CurrentValue");
        }
    }
}
