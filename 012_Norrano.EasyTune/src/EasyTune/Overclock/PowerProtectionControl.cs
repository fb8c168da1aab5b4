using System.Collections.Generic;
using Norrano.EasyTune.Common;
using Norrano.EasyTune.Common.Overclock.Voltage;

namespace Norrano.EasyTune.Overclock
{
    /// <summary>
    /// The power protection items: the VRM frequency, phase and voltage groups and the processor
    /// power groups.
    /// </summary>
    public class PowerProtectionControl
    {
        public void GetData(PowerProtectionTypes type, ref List<TuningConfigData> pDatas)
        {
            pDatas.Clear();
            pDatas.AddRange(EasySetupControl.Read((uint)type));
        }

        public void GetData(VoltageControlTypes type, ref List<TuningConfigData> pDatas)
        {
            GetData((PowerProtectionTypes)type, ref pDatas);
        }

        /// <summary>
        /// Applies the entries that belong to the group.
        /// </summary>
        public void SetData(PowerProtectionTypes type, ref List<SaveTunningConfigData> pDatas)
        {
            EasySetupControl.Write((uint)type, pDatas);
        }

        public void SetData(VoltageControlTypes type, ref List<SaveTunningConfigData> pDatas)
        {
            SetData((PowerProtectionTypes)type, ref pDatas);
        }
    }
}
