using System.Collections.Generic;
using Norrano.EasyTune.Common;
using Norrano.EasyTune.Overclock;
using Norrano.EnvironemntControl.DataStructure;

namespace Norrano.Engine.EasyTune.Overclock
{
    /// <summary>
    /// The engine's OverclockControlEx: the processor ratio, as the Quick Boost ratio items hold it,
    /// and the processor voltage items.
    /// </summary>
    public class OverclockBasicControlModule : OverclockControlEx
    {
        #region Public Methods

        /// <summary>
        /// The current value and first range of the first ratio item; 0 when there is none.
        /// </summary>
        public void GetProcessorRatio(ref uint pRatio, ref TuningValueRange pValueRange)
        {
            List<TuningConfigData> ratios = new List<TuningConfigData>();

            GetData(OVERCLOCK_CONTROL_TYPE.MULTIPLIER_CONTROL, ref ratios);

            pRatio = (ratios.Count > 0) ? ratios[0].CurrentValue : 0;
            if (ratios.Count > 0 && ratios[0].ValueRanges.Count > 0)
            {
                pValueRange = ratios[0].ValueRanges[0];
            }
        }

        public void GetVoltageConfig(ref List<TuningConfigData> pDatas)
        {
            GetVoltageData(ref pDatas);
        }

        #endregion
    }
}
