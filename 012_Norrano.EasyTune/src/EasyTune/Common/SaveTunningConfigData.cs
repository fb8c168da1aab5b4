using System;

namespace Norrano.EasyTune.Common
{
    /// <summary>
    /// The part of a tuning item that is written back to the device and kept in a profile.
    /// </summary>
    public class SaveTunningConfigData
    {
        public UInt32 ApplicationId { get; set; }

        public UInt32 CurrentValue { get; set; }

        public Boolean IsEditable { get; set; }
    }
}
