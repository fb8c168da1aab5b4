using System;
using System.Collections.Generic;

namespace Norrano.EasyTune.Common
{
    /// <summary>
    /// Index lookups over tuning items.
    /// </summary>
    public static class FindData
    {
        /// <summary>
        /// The position of the first item with the application id, or -1 when there is none.
        /// </summary>
        public static Int32 IndexOf(Int32 applicationId, ref List<TuningConfigData> pTuningConfigDatas)
        {
            return pTuningConfigDatas.FindIndex(data => data.ApplicationId == (UInt32)applicationId);
        }
    }
}
