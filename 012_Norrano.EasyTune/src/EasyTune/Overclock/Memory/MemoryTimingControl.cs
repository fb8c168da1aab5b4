using System;
using System.Collections.Generic;
using System.Linq;
using Norrano.EasyTune.Common;

namespace Norrano.EasyTune.Overclock.Memory
{
    /// <summary>
    /// Reads and applies the memory timing items of every channel (the MemoryChannel groups).
    /// </summary>
    public class MemoryTimingControl
    {
        #region Properties

        /// <summary>
        /// The BIOS offers timing items for at least one channel.
        /// </summary>
        public bool IsSupport
        {
            get
            {
                List<MemoryTimingConfigData> datas = new List<MemoryTimingConfigData>();

                GetMemoryTiming(ref datas);
                return datas.Count > 0;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// The timing items, channel by channel from A to D.
        /// </summary>
        public void GetMemoryTiming(ref List<MemoryTimingConfigData> pDatas)
        {
            pDatas.Clear();

            foreach (MemoryChannel channel in Enum.GetValues(typeof(MemoryChannel)))
            {
                List<MemoryTimingConfigData> datas = EasySetupControl.Read<MemoryTimingConfigData>((UInt32)channel);

                datas.ForEach(data => data.Channel = channel);
                pDatas.AddRange(datas);
            }
        }

        /// <summary>
        /// Writes the current value and the editable flag of every item; the values written become
        /// the values read.
        /// </summary>
        public void SetMemoryTiming(ref List<MemoryTimingConfigData> pDatas)
        {
            EasySetupControl.Write(pDatas.Select(data => new SaveTunningConfigData()
            {
                ApplicationId = data.ApplicationId,
                CurrentValue = data.CurrentValue,
                IsEditable = data.IsEditable
            }).ToList());

            pDatas.ForEach(data => data.ActiveValue = data.CurrentValue);
        }

        #endregion
    }
}
