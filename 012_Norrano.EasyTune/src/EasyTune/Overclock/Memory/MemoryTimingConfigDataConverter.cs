using System.Collections.Generic;
using System.Linq;
using Norrano.EasyTune.Common;

namespace Norrano.EasyTune.Overclock.Memory
{
    /// <summary>
    /// Turns the timing items of some channels into the controls of one list, and the controls'
    /// selections back into the items. A page shows channels A and B in two lists, or, when the
    /// board has channels C and D, A with B in one list and C with D in the other.
    /// </summary>
    public class MemoryTimingConfigDataConverter
    {
        #region Public Methods

        public void ToControlConfigDataA(ref List<MemoryTimingConfigData> pSrcDatas, ref ControlMemoryTimingConfigDataCollection pDestDatas)
        {
            ToControlConfigData(pSrcDatas, pDestDatas, MemoryChannel.Channel_A);
        }

        public void ToControlConfigDataB(ref List<MemoryTimingConfigData> pSrcDatas, ref ControlMemoryTimingConfigDataCollection pDestDatas)
        {
            ToControlConfigData(pSrcDatas, pDestDatas, MemoryChannel.Channel_B);
        }

        public void ToControlConfigDataAB(ref List<MemoryTimingConfigData> pSrcDatas, ref ControlMemoryTimingConfigDataCollection pDestDatas)
        {
            ToControlConfigData(pSrcDatas, pDestDatas, MemoryChannel.Channel_A, MemoryChannel.Channel_B);
        }

        public void ToControlConfigDataCD(ref List<MemoryTimingConfigData> pSrcDatas, ref ControlMemoryTimingConfigDataCollection pDestDatas)
        {
            ToControlConfigData(pSrcDatas, pDestDatas, MemoryChannel.Channel_C, MemoryChannel.Channel_D);
        }

        /// <summary>
        /// Gives each item of pDestDatas that a control pairs with the value of the control's
        /// selection and the control's editable flag. The selection becomes the control's saved one,
        /// as the items are about to be written.
        /// </summary>
        public void ToSaveTunningConfigData(ref ControlMemoryTimingConfigDataCollection pControlDatas, ref List<MemoryTimingConfigData> pDestDatas)
        {
            foreach (ControlMemoryTimingConfigData control in pControlDatas)
            {
                MemoryTimingConfigData data = pDestDatas.FirstOrDefault(item => item.ApplicationId == control.ApplicationId);
                if (data == null)
                {
                    continue;
                }

                data.CurrentValue = TuningConfigDataConverter.ValueAt(data, control.CurrentIndex);
                data.IsEditable = control.IsEditable;
                control.ActiveIndex = control.CurrentIndex;
            }
        }

        #endregion

        #region Private Methods

        private static void ToControlConfigData(List<MemoryTimingConfigData> pSrcDatas, ControlMemoryTimingConfigDataCollection pDestDatas, params MemoryChannel[] channels)
        {
            pDestDatas.Clear();

            foreach (MemoryTimingConfigData data in pSrcDatas.Where(item => channels.Contains(item.Channel)))
            {
                pDestDatas.Add(TuningConfigDataConverter.ToControl<ControlMemoryTimingConfigData>(data));
            }
        }

        #endregion
    }
}
