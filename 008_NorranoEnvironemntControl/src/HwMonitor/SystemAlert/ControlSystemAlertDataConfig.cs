using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Norrano.EnvironemntControl.DataStructure;

namespace Norrano.EnvironemntControl.HwMonitor.SystemAlert
{
    /// <summary>
    /// One alert setting as an option list for the screen: the slider picks CurrentIndex in
    /// Parameters, and ActiveIndex holds the index that was last loaded or saved.
    /// </summary>
    public class ControlSystemAlertDataConfig : INotifyPropertyChanged
    {
        #region Members
        private Boolean m_enableAudio = false;

        private Int32 m_currentIndex = -1;
        #endregion

        /// <summary>
        /// Initializes a new instance of the ControlSystemAlertDataConfig class with no options.
        /// </summary>
        public ControlSystemAlertDataConfig()
        {
            Title = String.Empty;
            Type = SensorTypes.None;
            Parameters = new ParameterStringCollection();
            ActiveIndex = -1;
        }

        #region Properties
        public String Title { get; set; }

        public SensorTypes Type { get; set; }

        public ParameterStringCollection Parameters { get; set; }

        public Int32 ActiveIndex { get; set; }

        public Boolean IsStyleChanged { get; set; }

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
                    this.OnPropertyChanged("EnableAudio");
                }
            }
        }

        /// <summary>
        /// The selected option; every assignment raises PropertyChanged, so a binding refreshes
        /// even when the same index is set again.
        /// </summary>
        public Int32 CurrentIndex
        {
            get
            {
                return m_currentIndex;
            }

            set
            {
                m_currentIndex = value;
                this.OnPropertyChanged("CurrentIndex");
            }
        }

        /// <summary>
        /// True while the selected option differs from the last loaded or saved one.
        /// </summary>
        public Boolean IsChanged
        {
            get
            {
                return CurrentIndex != ActiveIndex;
            }
        }
        #endregion

        /// <summary>
        /// Event handler for notify property change events.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Selects the last loaded or saved option again.
        /// </summary>
        public void Undo()
        {
            CurrentIndex = ActiveIndex;
        }

        private void OnPropertyChanged(String propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }

    /// <summary>
    /// One alert setting as numbers for the screen: the stored range and limit divided by the
    /// precision, in the unit shown.
    /// </summary>
    public class ControlSystemAlertDataConfigEx
    {
        /// <summary>
        /// Initializes a new instance of the ControlSystemAlertDataConfigEx class.
        /// </summary>
        public ControlSystemAlertDataConfigEx()
        {
            Title = String.Empty;
            Type = SensorTypes.None;
            Unit = String.Empty;
            DisplayItem = true;
        }

        public String Title { get; set; }

        public UInt16 DeviceUUID { get; set; }

        public SensorTypes Type { get; set; }

        public Boolean EnableAudio { get; set; }

        public Boolean ReadOnly { get; set; }

        public Boolean DisplayItem { get; set; }

        public Int32 SequenceNumber { get; set; }

        public Single CurrentValue { get; set; }

        public Single CurrentLimitValue { get; set; }

        public String Unit { get; set; }

        public Single MinimumValue { get; set; }

        public Single MaximumValue { get; set; }

        public Single IncrementValue { get; set; }
    }

    /// <summary>
    /// The option-list alert settings of one sensor type.
    /// </summary>
    public class ControlSystemAlertDataConfigCollection : ObservableCollection<ControlSystemAlertDataConfig>
    {
    }

    /// <summary>
    /// The numeric alert settings of one sensor type.
    /// </summary>
    public class ControlSystemAlertDataConfigCollectionEx : ObservableCollection<ControlSystemAlertDataConfigEx>
    {
    }
}
