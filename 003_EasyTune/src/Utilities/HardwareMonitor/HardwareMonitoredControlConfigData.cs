/*
 * Value and Unit raise PropertyChanged only when the new value differs from the stored one, so a
 * refresh that writes the same reading leaves bound views untouched. Type, Title, DeviceUUID,
 * DetectionTime and DisplayItem notify nothing, so changing them after binding does not update a
 * view.
 */
using System;
using System.ComponentModel;
using Norrano.EnvironemntControl.HwMonitor;

namespace EasyTune.Utilities.HardwareMonitor
{
    /// <summary>
    /// A hardware monitor reading (008's HardwareMonitoredData) as a page shows it: the value and
    /// unit tell the page when a refresh changes them.
    /// </summary>
    public class HardwareMonitoredControlConfigData : INotifyPropertyChanged
    {
        #region Variables

        private float m_value;
        /// <summary>
        /// Starts empty rather than null, so setting Unit to null counts as a change and raises the
        /// event.
        /// </summary>
        private string m_unit = String.Empty;

        #endregion

        public event PropertyChangedEventHandler PropertyChanged;

        #region Properties

        public SensorTypes Type { get; set; }

        public string Title { get; set; }

        /// <summary>
        /// HardwareMonitorDataSorter orders by this after the emphasis rank.
        /// </summary>
        public UInt16 DeviceUUID { get; set; }

        public float Value
        {
            get
            {
                return m_value;
            }
            set
            {
                // Exact float comparison: 45.0 then 45.0 raises nothing, while 45.0 then 45.01
                // raises Value. A NaN never equals itself, so each NaN write raises.
                if (m_value != value)
                {
                    m_value = value;
                    OnPropertyChanged("Value");
                }
            }
        }

        public string Unit
        {
            get
            {
                return m_unit;
            }
            set
            {
                // String inequality compares content by ordinal, so "RPM" and "rpm" differ and
                // raise Unit.
                if (m_unit != value)
                {
                    m_unit = value;
                    OnPropertyChanged("Unit");
                }
            }
        }

        public DateTime DetectionTime { get; set; }

        public Boolean DisplayItem { get; set; }

        #endregion

        #region Protected Methods

        protected void OnPropertyChanged(string name)
        {
            // Nothing happens without subscribers; the name passed must match the property's name
            // for bindings to refresh.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        #endregion
    }
}
