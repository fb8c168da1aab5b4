using System;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace Norrano.EasyTune.Common
{
    /// <summary>
    /// A tuning item as a page shows it: its options, the selected index (CurrentIndex), the index
    /// of the saved value (ActiveIndex) and the index of the default value (DefaultIndex).
    /// </summary>
    public class ControlConfigData : INotifyPropertyChanged
    {
        private Int32 m_currentIndex = 0;

        public ControlConfigData()
        {
            Title = String.Empty;
            Parameters = new ObservableCollection<String>();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public UInt32 ApplicationId { get; set; }

        public String Title { get; set; }

        public ObservableCollection<String> Parameters { get; set; }

        public Int32 CurrentIndex
        {
            get
            {
                return m_currentIndex;
            }

            set
            {
                if (m_currentIndex != value)
                {
                    m_currentIndex = value;
                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs("CurrentIndex"));
                    }
                }
            }
        }

        public Int32 ActiveIndex { get; set; }

        public Int32 DefaultIndex { get; set; }

        public Boolean IsEditable { get; set; }

        public Boolean IsStyleChanged { get; set; }

        public Boolean IsChanged
        {
            get
            {
                return CurrentIndex != ActiveIndex;
            }
        }

        /// <summary>
        /// Selects the saved option again.
        /// </summary>
        public void Undo()
        {
            CurrentIndex = ActiveIndex;
        }
    }

    public class ControlConfigDataCollection : ObservableCollection<ControlConfigData>
    {
    }
}
