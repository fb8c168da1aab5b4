/*
 * Stand-in for the vendor's EasySetup COM component, the BIOS tuning items behind the SMI
 * interface. The items are the state's Item elements (see DeviceState), in file order; a write
 * changes one item's current value and its editable flag, in every group that lists it, and
 * saves the state file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

using Norrano.NativeStructure;

namespace Norrano.EasyFunctions
{
    /// <summary>
    /// One value range of a tuning item: raw values from BaseValue to MaximumValue in steps of
    /// Increment; the shown value is the raw value divided by Precision.
    /// </summary>
    public class EasyValueRange
    {
        public UInt32 BaseValue { get; set; }
        public UInt32 MaximumValue { get; set; }
        public UInt32 Increment { get; set; }
        public UInt32 Precision { get; set; }
    }

    public class EasySetupAttribute
    {
        /// <summary>
        /// The low byte of the application id.
        /// </summary>
        public Byte cApplicationId { get; set; }
        public Boolean bIndexBaseValue { get; set; }
        public Boolean bAutoOption { get; set; }
        public Boolean bNormalOptionExistence { get; set; }
        public Boolean bEditable { get; set; }
    }

    /// <summary>
    /// One BIOS tuning item.
    /// </summary>
    public class EasySetupDeviceDescription
    {
        public UInt32 ApplicationId { get; set; }
        public UInt32 ControlType { get; set; }
        public UInt32 DataType { get; set; }
        public String Title { get; set; }
        public String SpecialString { get; set; }
        public UInt64 CurrentValue { get; set; }
        public UInt64 DefaultValue { get; set; }
        public EasySetupAttribute Attribute { get; set; }
        public List<EasyValueRange> ValueRanges { get; set; }
    }

    public class EasySetupComWrapper
    {
        #region PUBLIC METHODS
        /// <summary>
        /// Fills the list with every tuning item.
        /// </summary>
        public void GetCurrentValue(ref List<EasySetupDeviceDescription> pDeviceDescriptions)
        {
            pDeviceDescriptions = DeviceState.Root.Elements("Item").Select(ToDescription).ToList();
        }

        /// <summary>
        /// Fills the list with the tuning items of one control type.
        /// </summary>
        public void GetCurrentValue(UInt32 controlType, ref List<EasySetupDeviceDescription> pDeviceDescriptions)
        {
            pDeviceDescriptions = DeviceState.Root.Elements("Item").Select(ToDescription).Where(d => d.ControlType == controlType).ToList();
        }

        /// <summary>
        /// Writes the current value and the editable flag of the item with this application id,
        /// in every group that lists it; false when there is none.
        /// </summary>
        public Boolean SetCurrentValue(UInt32 applicationId, UInt64 newValue, Boolean bEditable)
        {
            List<XElement> items = DeviceState.Root.Elements("Item").Where(e => DeviceState.Number(e, "ApplicationId") == applicationId).ToList();
            if (items.Count == 0)
            {
                return false;
            }

            foreach (XElement item in items)
            {
                item.SetAttributeValue("CurrentValue", newValue);
                item.SetAttributeValue("Editable", bEditable);
            }
            DeviceState.Save();
            return true;
        }
        #endregion

        #region PRIVATE METHODS
        private static EasySetupDeviceDescription ToDescription(XElement item)
        {
            UInt32 applicationId = (UInt32)DeviceState.Number(item, "ApplicationId");

            return new EasySetupDeviceDescription
            {
                ApplicationId = applicationId,
                ControlType = (UInt32)DeviceState.Number(item, "ControlType"),
                DataType = (UInt32)DeviceState.Number(item, "DataType"),
                Title = DeviceState.Text(item, "Title"),
                SpecialString = DeviceState.Text(item, "SpecialString"),
                CurrentValue = DeviceState.Number(item, "CurrentValue"),
                DefaultValue = DeviceState.Number(item, "DefaultValue"),
                Attribute = new EasySetupAttribute
                {
                    cApplicationId = (Byte)applicationId,
                    bIndexBaseValue = (Boolean?)item.Attribute("IndexBaseValue") ?? false,
                    bAutoOption = (Boolean?)item.Attribute("AutoOption") ?? false,
                    bNormalOptionExistence = (Boolean?)item.Attribute("NormalOptionExistence") ?? false,
                    bEditable = (Boolean?)item.Attribute("Editable") ?? true
                },
                ValueRanges = item.Elements("Range").Select(r => new EasyValueRange
                {
                    BaseValue = (UInt32)DeviceState.Number(r, "BaseValue"),
                    MaximumValue = (UInt32)DeviceState.Number(r, "MaximumValue"),
                    Increment = (UInt32)DeviceState.Number(r, "Increment"),
                    Precision = (UInt32)DeviceState.Number(r, "Precision")
                }).ToList()
            };
        }
        #endregion
    }
}
