using System;

using Tests.Core;

namespace Tests.AutoTune
{
    /// <summary>
    /// The values of the tuning items as the programs left them.
    /// </summary>
    public static class AutoTuneItems
    {
        public static uint Value(uint applicationId)
        {
            return UInt32.Parse(ProgramJobTests.Value(applicationId));
        }
    }
}
