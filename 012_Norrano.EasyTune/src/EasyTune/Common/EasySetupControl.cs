using System;
using System.Collections.Generic;
using System.Linq;
using Norrano.EasyFunctions;
using Norrano.EnvironemntControl.DataStructure;

namespace Norrano.EasyTune.Common
{
    /// <summary>
    /// Reads the BIOS tuning items of one group as TuningConfigData, and writes SaveTunningConfigData
    /// back, through the EasySetup component. The control classes share it.
    /// </summary>
    internal static class EasySetupControl
    {
        /// <summary>
        /// The items whose control type is the group number, in BIOS order.
        /// </summary>
        public static List<TuningConfigData> Read(UInt32 controlType)
        {
            return Read<TuningConfigData>(controlType);
        }

        /// <summary>
        /// The items of the group as T, a TuningConfigData that carries more; see Read.
        /// </summary>
        public static List<T> Read<T>(UInt32 controlType) where T : TuningConfigData, new()
        {
            List<EasySetupDeviceDescription> descriptions = new List<EasySetupDeviceDescription>();

            new EasySetupComWrapper().GetCurrentValue(controlType, ref descriptions);

            return descriptions.Select(item => new T()
            {
                ApplicationId = item.ApplicationId,
                Title = item.Title,
                Type = (TuningConfigDataType)item.DataType,
                CurrentValue = (UInt32)item.CurrentValue,
                ActiveValue = (UInt32)item.CurrentValue,
                DefaultValue = (UInt32)item.DefaultValue,
                IsEditable = item.Attribute.bEditable,
                SpecialString = item.SpecialString,
                ValueRanges = item.ValueRanges.Select(range => new TuningValueRange()
                {
                    BaseValue = range.BaseValue,
                    MaximumValue = range.MaximumValue,
                    Increment = range.Increment,
                    Precision = range.Precision
                }).ToList()
            }).ToList();
        }

        /// <summary>
        /// Writes every entry of every list to the item with its application id. Returns true when
        /// a value or an editable flag changed: BIOS settings take effect after a reboot.
        /// </summary>
        public static Boolean Write(params List<SaveTunningConfigData>[] pSaveDatas)
        {
            Boolean bNeedReboot = false;
            EasySetupComWrapper easySetup = new EasySetupComWrapper();
            List<EasySetupDeviceDescription> descriptions = new List<EasySetupDeviceDescription>();

            easySetup.GetCurrentValue(ref descriptions);

            foreach (SaveTunningConfigData data in pSaveDatas.SelectMany(list => list))
            {
                EasySetupDeviceDescription item = descriptions.FirstOrDefault(d => d.ApplicationId == data.ApplicationId);
                if (item == null)
                {
                    continue;
                }

                if (item.CurrentValue != data.CurrentValue || item.Attribute.bEditable != data.IsEditable)
                {
                    bNeedReboot = true;
                }

                easySetup.SetCurrentValue(data.ApplicationId, data.CurrentValue, data.IsEditable);
            }

            return bNeedReboot;
        }

        /// <summary>
        /// Writes the entries that belong to the group; see Write.
        /// </summary>
        public static Boolean Write(UInt32 controlType, List<SaveTunningConfigData> pSaveDatas)
        {
            List<TuningConfigData> items = Read(controlType);

            return Write(pSaveDatas.Where(data => items.Exists(item => item.ApplicationId == data.ApplicationId)).ToList());
        }
    }
}
