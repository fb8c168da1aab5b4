/*
 * Defines one sensor reading and an observable list of readings. Both are used for live data and
 * for the XML files. Changing a property on a reading raises no notification, so after changing
 * items in place a caller has to call UpdateCollection to make bound views reload.
 */
using System.Collections.ObjectModel;
using System;
using System.Diagnostics;

namespace Norrano.EnvironemntControl.HwMonitor
{
    /// <summary>
    /// HardwareMonitoredData structure
    /// </summary>
    [DebuggerDisplay(   "Type = {Type}, Title = {Title}, DeviceUUID = {DeviceUUID}, Value = {Value}, Unit = {Unit}, DetectionTime = {DetectionTime}, DisplayItem = {DisplayItem}" )]
    public class HardwareMonitoredData
    {
        /// <summary>
        /// DetectionTime is stamped with the local time at construction, not at measurement, unless
        /// a caller or the deserializer sets it later.
        /// </summary>
        public HardwareMonitoredData()
        {
            Type = SensorTypes.None;
            Title = string.Empty;
            DeviceUUID = 0;
            Value = 0.0f;
            Unit = string.Empty;
            DetectionTime = DateTime.Now;
            DisplayItem = true;
        }
        public SensorTypes Type { get; set; }
        public string Title { get; set; }
        public UInt16 DeviceUUID { get; set; }
        public float Value { get; set; }
        public string Unit { get; set; }
        public DateTime DetectionTime { get; set; }
        public Boolean DisplayItem { get; set; }
    }
    
    /// <summary>
    /// HardwareMonitoredDataCollection class
    /// </summary>
    public class HardwareMonitoredDataCollection : ObservableCollection<HardwareMonitoredData>
    {
        /// <summary>
        /// Raises a Reset change, so listeners re-read the whole list after items were edited in
        /// place.
        /// </summary>
        public void UpdateCollection()
        {
            OnCollectionChanged(new System.Collections.Specialized.NotifyCollectionChangedEventArgs(System.Collections.Specialized.NotifyCollectionChangedAction.Reset));
        }
    }
}
