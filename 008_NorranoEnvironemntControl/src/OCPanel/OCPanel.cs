using System;
using System.ServiceProcess;
using Norrano.EasyFunctions;

namespace Norrano.EnvironemntControl.OCPanel
{
    public class OCPanelValueRange
    {
        public uint Precision { get; set; }
        /// <summary>
        /// Initializes a new instance of the <see cref="OCPanelValueRange"/> class.
        /// </summary>
        public OCPanelValueRange()
        {

        }
        /// <summary>
        /// Gets or sets the minimum.
        /// </summary>
        /// <value>The minimum.</value>
        public uint Minimum { get; set; }
        /// <summary>
        /// Gets or sets the increment.
        /// </summary>
        /// <value>The increment.</value>
        public uint Increment { get; set; }
        /// <summary>
        /// Gets or sets the maximum.
        /// </summary>
        /// <value>The maximum.</value>
        public uint Maximum { get; set; }
    }

    /// <summary>
    /// using to save point of configuration
    /// </summary>
    public class OCPanelConfigData
    {
        public OCPanelConfigData()
        {
            this.ApplicationID = 0;
            this.CurrentValue = 0;
            this.Attribute = 0;
            this.ValueRange = new OCPanelValueRange();
        }
        /// <summary>
        /// Gets or sets the application ID.
        /// </summary>
        /// <value>The application ID.</value>
        public Int32 ApplicationID { get; set; }
        /// <summary>
        /// Gets or sets the current value.
        /// </summary>
        /// <value>The current value.</value>
        public UInt32 CurrentValue { get; set; }
        /// <summary>
        /// Gets or sets the value range.
        /// </summary>
        /// <value>The value range.</value>
        public OCPanelValueRange ValueRange { get; set; }
        /// <summary>
        /// Gets or sets the attribute.
        /// </summary>
        /// <value>The attribute.</value>
        public UInt32 Attribute { get; set; }
        /// <summary>
        /// Compares the current value with the current value of the specified config data.
        /// </summary>
        /// <param name="targetConfigData">The target config data.</param>
        /// <returns>
        ///   1 if this value is greater, -1 if it is less, otherwise 0.
        /// </returns>
        public Int32 CompareTo(OCPanelConfigData targetConfigData)
        {
            Int32 result = 0;
            if (this.CurrentValue > targetConfigData.CurrentValue)
                result = 1;
            else if (this.CurrentValue < targetConfigData.CurrentValue)
                result = -1;
            else
                result = 0;
            return result;
        }

        public Int32 CompareToValueRange(OCPanelConfigData targetConfigData)
        {
            Int32 result = 0;
            if (this.CurrentValue > targetConfigData.ValueRange.Maximum)
                result = 1;
            else if (this.CurrentValue < targetConfigData.ValueRange.Minimum)
                result = -1;
            else
                result = 0;
            return result;
        }
    }

    /// <summary>
    /// Item	Bit	Function Description
    /// 1	0	Read Only. Bit = 0 Can change value. Bit = 1 Read only.
    /// Control
    /// Type
    /// 2	1	Frequency type.
    /// 3	2	Voltage type.
    /// 4	3	Others type.
    /// Refresh
    /// Control
    /// 5	30	Normal operation.
    /// 0: Disable refresh current frequency(dynamic CPU frequency).
    /// 1: Enable refresh current frequency. Must also set bit(0) read only.
    /// 6	31	LED state control.
    /// 0: Disable refresh item value.
    /// 1: Update item value and update the LED state.
    /// </summary>
    public static class OCPanelConvert
    {
        /// <summary>
        /// To the type.
        /// </summary>
        /// <param name="sourceAttribute">The source attribute.</param>
        /// <param name="pControlType">Type of the p control.</param>
        public static void ToType(UInt32 sourceAttribute, out OCPanelControlType pControlType)
        {
            Boolean bReadOnly = false;
            Boolean bRefreshBit30 = false;
            Boolean bRefreshBit31 = false;
            ToType(sourceAttribute, out bReadOnly, out pControlType, out bRefreshBit30, out bRefreshBit31);
        }
        /// <summary>
        /// To the type.
        /// </summary>
        /// <param name="sourceAttribute">The source attribute.</param>
        /// <param name="pbReadOnly">if set to <c>true</c> [PB read only].</param>
        /// <param name="pControlType">Type of the p control.</param>
        /// <param name="pbRefreshBit">if set to <c>true</c> [PB refresh bit].</param>
        public static void ToType(UInt32 sourceAttribute, out Boolean pbReadOnly, out OCPanelControlType pControlType, out Boolean pbRefreshBit)
        {
            Boolean bRefreshBit30 = false;
            ToType(sourceAttribute, out pbReadOnly, out pControlType, out bRefreshBit30, out pbRefreshBit);
        }
        /// <summary>
        /// Tos the type.
        /// </summary>
        /// <param name="sourceAttribute">The source attribute.</param>
        /// <param name="pbReadOnly">if set to <c>true</c> [pb read only].</param>
        /// <param name="pControlType">Type of the p control.</param>
        /// <param name="pbRefreshBit30">if set to <c>true</c> [pb refresh bit30].</param>
        /// <param name="pbRefreshBit31">if set to <c>true</c> [pb refresh bit31].</param>
        public static void ToType(UInt32 sourceAttribute, out Boolean pbReadOnly, out OCPanelControlType pControlType, out Boolean pbRefreshBit30, out Boolean pbRefreshBit31)
        {
            UInt32 shiftedAttri = 0;
            UInt32 result = 0;
            pbReadOnly = false;
            pControlType = OCPanelControlType.Frequency;
            pbRefreshBit30 = false;
            pbRefreshBit31 = false;

            if (sourceAttribute == 0) return;
            pbReadOnly = Norrano.Utilities.BitWiseHelper.IsBitSet(sourceAttribute, 0);
            shiftedAttri = sourceAttribute >> 1;
            result = shiftedAttri & 0x07;
            switch (result)
            {
                case 0x00:
                case 0x01:
                    pControlType = OCPanelControlType.Frequency;
                    break;

                case 0x02:
                    pControlType = OCPanelControlType.Voltage;
                    break;

                case 0x04:
                    pControlType = OCPanelControlType.Others;
                    break;
                default:
                    pControlType = OCPanelControlType.Others;
                    break;
            }
            pbRefreshBit30 = Norrano.Utilities.BitWiseHelper.IsBitSet(sourceAttribute, 30);
            pbRefreshBit31 = Norrano.Utilities.BitWiseHelper.IsBitSet(sourceAttribute, 31);
        }
        /// <summary>
        /// To the attribute.
        /// </summary>
        /// <param name="bReadOnly">if set to <c>true</c> [read only].</param>
        /// <param name="controlType">Type of the control.</param>
        /// <param name="bRefreshBit">if set to <c>true</c> [refresh bit].</param>
        /// <param name="pNewAttribute">The p new attribute.</param>
        public static void ToAttribute(Boolean bReadOnly, OCPanelControlType controlType, Boolean bRefreshBit, out UInt32 pNewAttribute)
        {
            ToAttribute(bReadOnly, controlType, false, bRefreshBit, out pNewAttribute);
        }
        /// <summary>
        /// Tos the attribute.
        /// </summary>
        /// <param name="bReadOnly">if set to <c>true</c> [b read only].</param>
        /// <param name="controlType">Type of the control.</param>
        /// <param name="bRefreshBit30">if set to <c>true</c> [b refresh bit30].</param>
        /// <param name="bRefreshBit31">if set to <c>true</c> [b refresh bit31].</param>
        /// <param name="pNewAttribute">The p new attribute.</param>
        public static void ToAttribute(Boolean bReadOnly, OCPanelControlType controlType, Boolean bRefreshBit30, Boolean bRefreshBit31, out UInt32 pNewAttribute)
        {
            UInt32 bitMaskAttribute = 0;
            UInt32 result = 0;
            int typeValue = 0;
            UInt32 source = 1;
            pNewAttribute = 0;

            typeValue = (int)controlType; ;
            typeValue++;
            bitMaskAttribute = source << typeValue;
            result = bitMaskAttribute;
            if (bReadOnly)
                result = Norrano.Utilities.BitWiseHelper.BitSet(bitMaskAttribute, 0);
            else
                result = Norrano.Utilities.BitWiseHelper.ZeroBit(bitMaskAttribute, 0);
            bitMaskAttribute = result;
            if (bRefreshBit30)
                result = Norrano.Utilities.BitWiseHelper.BitSet(bitMaskAttribute, 30);
            else
                result = Norrano.Utilities.BitWiseHelper.ZeroBit(bitMaskAttribute, 30);
            bitMaskAttribute = result;
            if (bRefreshBit31)
                result = Norrano.Utilities.BitWiseHelper.BitSet(bitMaskAttribute, 31);
            else
                result = Norrano.Utilities.BitWiseHelper.ZeroBit(bitMaskAttribute, 31);
            pNewAttribute = result;
        }
        /// <summary>
        /// Tos the attribute.
        /// </summary>
        /// <param name="sourceAttribute">The source attribute.</param>
        /// <param name="bReadOnly">if set to <c>true</c> [b read only].</param>
        /// <param name="controlType">Type of the control.</param>
        /// <param name="bRefreshBit30">if set to <c>true</c> [b refresh bit30].</param>
        /// <param name="bRefreshBit31">if set to <c>true</c> [b refresh bit31].</param>
        /// <param name="pNewAttribute">The p new attribute.</param>
        public static void ToAttribute(UInt32 sourceAttribute, Boolean bReadOnly, OCPanelControlType controlType, Boolean bRefreshBit30, Boolean bRefreshBit31, out UInt32 pNewAttribute)
        {
            UInt32 bitMaskAttribute = 0;
            UInt32 result = 0;
            int typeValue = 0;
            UInt32 source = 1;
            pNewAttribute = 0;

            typeValue = (int)controlType; ;
            typeValue++;
            bitMaskAttribute = source << typeValue;
            result = bitMaskAttribute;
            result = (sourceAttribute & ~(UInt32)0x0E) | bitMaskAttribute;

            if (bReadOnly)
                result = Norrano.Utilities.BitWiseHelper.BitSet(result, 0);
            else
                result = Norrano.Utilities.BitWiseHelper.ZeroBit(result, 0);
            if (bRefreshBit30)
                result = Norrano.Utilities.BitWiseHelper.BitSet(result, 30);
            else
                result = Norrano.Utilities.BitWiseHelper.ZeroBit(result, 30);
            if (bRefreshBit31)
                result = Norrano.Utilities.BitWiseHelper.BitSet(result, 31);
            else
                result = Norrano.Utilities.BitWiseHelper.ZeroBit(result, 31);
            pNewAttribute = result;
        }
        /// <summary>
        /// Tos the current value.
        /// </summary>
        /// <param name="sourceConfig">The source config.</param>
        /// <param name="pNewValue">The new value.</param>
        public static void ToCurrentValue(OCPanelConfigData sourceConfig, out float pNewValue)
        {
            float result;
            float value = 0;

            pNewValue = 0f;
            if (sourceConfig.CurrentValue == 0)
                return;

            pNewValue = Convert.ToSingle(sourceConfig.CurrentValue);
            if (sourceConfig.ValueRange.Precision == 0)
                return;

            if (sourceConfig.ValueRange.Precision == 1)
                return;

            value = Convert.ToSingle(sourceConfig.ValueRange.Precision);
            result = Convert.ToSingle(sourceConfig.CurrentValue);
            pNewValue = result / value;
        }
    }
}
