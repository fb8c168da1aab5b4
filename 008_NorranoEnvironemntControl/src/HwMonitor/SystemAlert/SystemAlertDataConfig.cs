/*
 * Stored settings for one alert: its title, device ID, sensor type, threshold, unit, and the raw
 * range the threshold may take, which the converter divides by Precision for display. Only
 * EnableAudio and CurrentLimitValue raise PropertyChanged, and only when the new value differs
 * from the old one, so bindings see edits to those two properties but not to the others.
 */
using Norrano.EnvironemntControl.DataStructure;
using System;
using System.ComponentModel;

namespace Norrano.EnvironemntControl.HwMonitor.SystemAlert
{
    public class SystemAlertDataConfig : INotifyPropertyChanged
    {
        private Boolean m_enableAudio = false;

        private Single m_currentLimitValue = 0.0f;

        /// <summary>
        /// Initializes a new instance of the SystemAlertDataConfig class.
        /// </summary>
        public SystemAlertDataConfig()
        {
            // Every new entry gets its own TuningValueRange with all fields set to zero, so
            // entries built here never share a range object.
            Title = String.Empty;

            DeviceUUID = 0;

            Type = SensorTypes.None;

            // These assignments raise no event: the values equal the field defaults, and no
            // handler can be attached yet anyway.
            EnableAudio = false;

            DisplayItem = true;

            ReadOnly = false;

            SequenceNumber = 0;

            CurrentLimitValue = 0.0f;

            Unit = String.Empty;

            LimitValueRange = new TuningValueRange();

            LimitValueRange.BaseValue = 0x00;
            LimitValueRange.Increment = 0x00;
            LimitValueRange.MaximumValue = 0x00;
            LimitValueRange.Precision = 0x00;
        }

        public String Title { get; set; }

        public UInt16 DeviceUUID { get; set; }

        public SensorTypes Type { get; set; }

        public Boolean EnableAudio
        {
            get
            {
                return m_enableAudio;
            }

            set
            {
                if (m_enableAudio != value)
                {
                    m_enableAudio = value;
                    this.onPropertyChanged(this, "EnableAudio");
                }
            }
        }

        public Boolean DisplayItem { get; set; }

        public Boolean ReadOnly { get; set; }

        public Int32 SequenceNumber { get; set; }

        /// <summary>
        /// The compare is an exact float compare: a new value that differs only by a tiny rounding
        /// amount still counts as a change and fires the event.
        /// </summary>
        public Single CurrentLimitValue
        {
            get
            {
                return m_currentLimitValue;
            }

            set
            {
                if (m_currentLimitValue != value)
                {
                    m_currentLimitValue = value;
                    this.onPropertyChanged(this, "CurrentLimitValue");
                }
            }
        }

        public String Unit { get; set; }

        public TuningValueRange LimitValueRange { get; set; }

        /// <summary>
        /// Event handler for notify property change events.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// PropertyChanged is null while no handler is attached, so the check stops the raise from
        /// throwing; the passed-in sender becomes the event's source.
        /// </summary>
        private void onPropertyChanged(
            object _sender,
            string _propertyName
            )
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(_sender, new PropertyChangedEventArgs(_propertyName));
            }
        }
    }
}
