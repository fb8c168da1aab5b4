using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using Norrano.EnvironemntControl.DataStructure;

namespace Norrano.EasyTune.Common
{
    /// <summary>
    /// Turns tuning items into the controls that pages show, one control per item and in the same
    /// order, and the controls or the items back into the values written to the device. An item's
    /// options are its raw values, range by range from BaseValue to MaximumValue in steps of
    /// Increment, each shown divided by Precision, or by the name that SpecialString gives it.
    /// </summary>
    public class TuningConfigDataConverter
    {
        #region Public Methods

        /// <summary>
        /// Rebuilds pDestDatas from pSrcDatas.
        /// </summary>
        public void ToControlConfigData(ref List<TuningConfigData> pSrcDatas, ref ControlConfigDataCollection pDestDatas)
        {
            pDestDatas.Clear();

            foreach (TuningConfigData data in pSrcDatas)
            {
                pDestDatas.Add(ToControl<ControlConfigData>(data));
            }
        }

        /// <summary>
        /// Every item, with its current value.
        /// </summary>
        public void ToSaveTunningConfigData(ref List<TuningConfigData> pSrcDatas, ref List<SaveTunningConfigData> pDestDatas)
        {
            ToSaveTunningConfigData(ref pSrcDatas, ref pDestDatas, true, true);
        }

        /// <summary>
        /// The items with their current values; items that are not editable, or whose value equals
        /// the value read, are left out unless the matching flag is set.
        /// </summary>
        public void ToSaveTunningConfigData(ref List<TuningConfigData> pSrcDatas, ref List<SaveTunningConfigData> pDestDatas, bool bIncludeReadOnly, bool bIncludeUnchanged)
        {
            pDestDatas.Clear();

            foreach (TuningConfigData data in pSrcDatas)
            {
                if ((!bIncludeReadOnly && !data.IsEditable) || (!bIncludeUnchanged && data.CurrentValue == data.ActiveValue))
                {
                    continue;
                }

                pDestDatas.Add(new SaveTunningConfigData() { ApplicationId = data.ApplicationId, CurrentValue = data.CurrentValue, IsEditable = data.IsEditable });
            }
        }

        /// <summary>
        /// Every item with the value of the option its control selects, and the control's editable
        /// flag. Controls pair with items by position; a selection outside the options keeps the
        /// item's value.
        /// </summary>
        public void ToSaveTunningConfigData(ref List<TuningConfigData> pSrcDatas, ref ControlConfigDataCollection pControlDatas, ref List<SaveTunningConfigData> pDestDatas)
        {
            pDestDatas.Clear();

            for (int i = 0; i < pSrcDatas.Count && i < pControlDatas.Count; i++)
            {
                pDestDatas.Add(new SaveTunningConfigData()
                {
                    ApplicationId = pSrcDatas[i].ApplicationId,
                    CurrentValue = ValueAt(pSrcDatas[i], pControlDatas[i].CurrentIndex),
                    IsEditable = pControlDatas[i].IsEditable
                });
            }
        }

        /// <summary>
        /// After pSaveDatas were written, makes them the values read of the items and the saved
        /// selection of the controls.
        /// </summary>
        public void RenewControlConfigData(ref List<SaveTunningConfigData> pSaveDatas, ref List<TuningConfigData> pSrcDatas, ref ControlConfigDataCollection pControlDatas)
        {
            foreach (SaveTunningConfigData save in pSaveDatas)
            {
                int index = pSrcDatas.FindIndex(data => data.ApplicationId == save.ApplicationId);
                if (index == -1)
                {
                    continue;
                }

                TuningConfigData data = pSrcDatas[index];
                data.CurrentValue = data.ActiveValue = save.CurrentValue;
                data.IsEditable = save.IsEditable;

                if (index < pControlDatas.Count)
                {
                    pControlDatas[index].CurrentIndex = pControlDatas[index].ActiveIndex = IndexOf(data, save.CurrentValue);
                    pControlDatas[index].IsEditable = save.IsEditable;
                }
            }
        }

        /// <summary>
        /// Selects the default option of every control; nothing is written.
        /// </summary>
        public void ToDefaultIndex(ref ControlConfigDataCollection pControlDatas)
        {
            foreach (ControlConfigData control in pControlDatas)
            {
                control.CurrentIndex = control.DefaultIndex;
            }
        }

        #endregion

        #region Internal Methods

        /// <summary>
        /// The control of one item, as T: a ControlConfigData that carries more.
        /// </summary>
        internal static T ToControl<T>(TuningConfigData data) where T : ControlConfigData, new()
        {
            T control = new T();

            control.ApplicationId = data.ApplicationId;
            control.Title = data.Title;
            control.IsEditable = data.IsEditable;
            control.Parameters = new ObservableCollection<String>(RetrieveParameters(data));
            control.CurrentIndex = IndexOf(data, data.CurrentValue);
            control.ActiveIndex = IndexOf(data, data.ActiveValue);
            control.DefaultIndex = IndexOf(data, data.DefaultValue);

            return control;
        }

        /// <summary>
        /// The raw value of an option, or the item's current value for an index outside the options.
        /// </summary>
        internal static UInt32 ValueAt(TuningConfigData data, Int32 index)
        {
            foreach (TuningValueRange range in data.ValueRanges)
            {
                if (index >= 0 && index < CountOf(range))
                {
                    return range.BaseValue + (UInt32)index * Math.Max(range.Increment, 1u);
                }

                index -= CountOf(range);
            }

            return data.CurrentValue;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// The option index of a raw value, or -1 when no option holds it.
        /// </summary>
        private static Int32 IndexOf(TuningConfigData data, UInt32 value)
        {
            Int32 offset = 0;

            foreach (TuningValueRange range in data.ValueRanges)
            {
                UInt32 increment = Math.Max(range.Increment, 1u);

                if (value >= range.BaseValue && value <= range.MaximumValue && (value - range.BaseValue) % increment == 0)
                {
                    return offset + (Int32)((value - range.BaseValue) / increment);
                }

                offset += CountOf(range);
            }

            return -1;
        }

        private static Int32 CountOf(TuningValueRange range)
        {
            return (range.MaximumValue < range.BaseValue) ? 0 : (Int32)((range.MaximumValue - range.BaseValue) / Math.Max(range.Increment, 1u)) + 1;
        }

        /// <summary>
        /// The option strings: the name SpecialString gives the option, otherwise the raw value
        /// divided by Precision, e.g. 1250 at precision 1000 reads "1.25".
        /// </summary>
        private static List<String> RetrieveParameters(TuningConfigData data)
        {
            Dictionary<Int32, String> names = new Dictionary<Int32, String>();
            List<String> parameters = new List<String>();

            foreach (String pair in data.SpecialString.Split(','))
            {
                String[] parts = pair.Split('=');
                Int32 index;
                if (parts.Length == 2 && Int32.TryParse(parts[0].Trim(), out index))
                {
                    names[index] = parts[1].Trim();
                }
            }

            foreach (TuningValueRange range in data.ValueRanges)
            {
                for (Int32 i = 0; i < CountOf(range); i++)
                {
                    Double value = range.BaseValue + (Double)i * Math.Max(range.Increment, 1u);

                    parameters.Add(names.ContainsKey(parameters.Count) ? names[parameters.Count] :
                        (value / Math.Max(range.Precision, 1u)).ToString("0.###", CultureInfo.InvariantCulture));
                }
            }

            return parameters;
        }

        #endregion
    }
}
