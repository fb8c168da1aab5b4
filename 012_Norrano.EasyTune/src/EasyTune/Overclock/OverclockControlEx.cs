/*
 * Reads and writes the processor voltage group by passing its group number, 0x23, to the inherited
 * GetData and to EasySetupControl.Write, so only that group's items are touched.
 */
using System.Collections.Generic;
using Norrano.EasyTune.Common;

namespace Norrano.EasyTune.Overclock
{
    /// <summary>
    /// The processor voltage items.
    /// </summary>
    public class OverclockControlEx : OverclockControl
    {
        public void GetVoltageData(ref List<TuningConfigData> pDatas)
        {
            GetData(OVERCLOCK_CONTROL_TYPE.OVERCLOCK_CONTROL_TYPE_VOLTAGE, ref pDatas);
        }

        /// <summary>
        /// This writes only the voltage group's entries, and unlike SetData it reports no reboot
        /// flag to the caller.
        /// </summary>
        public void SetVoltageData(ref List<SaveTunningConfigData> pDatas)
        {
            EasySetupControl.Write((uint)OVERCLOCK_CONTROL_TYPE.OVERCLOCK_CONTROL_TYPE_VOLTAGE, pDatas);
        }
    }
}
