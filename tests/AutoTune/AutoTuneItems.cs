using System;

using Norrano.EasyTune.Common;
using Tests.Core;

namespace Tests.AutoTune
{
    /// <summary>
    /// Tuning items of the state file, and their values as the programs left them.
    /// </summary>
    public static class AutoTuneItems
    {
        /// <summary>
        /// An item whose options are the raw values 0 to maximum.
        /// </summary>
        public static string Item(uint applicationId, uint group, TuningConfigDataType type, uint current, uint defaultValue,
                                  uint maximum = 60, uint precision = 1, string specialString = "")
        {
            return String.Format("<Item ApplicationId=\"{0}\" ControlType=\"{1}\" DataType=\"{2}\" CurrentValue=\"{3}\" DefaultValue=\"{4}\" SpecialString=\"{5}\">" +
                                 "<Range BaseValue=\"0\" MaximumValue=\"{6}\" Increment=\"1\" Precision=\"{7}\"/></Item>",
                                 applicationId, group, (int)type, current, defaultValue, specialString, maximum, precision);
        }

        public static uint Value(uint applicationId)
        {
            return UInt32.Parse(ProgramJobTests.Value(applicationId));
        }
    }
}
