/*
 * Holds one fan's PWM percentage and RPM as a bindable object that raises PropertyChanged only
 * when a value really changes. Alongside it is an observable list of such readings.
 * UpdateCollection lets the owner announce a full refresh after item values were changed in place,
 * because the list does not report changes inside its items.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Xml.Serialization;

using Norrano.Xml;

namespace Norrano.EnvironemntControl.CoolingDevice.Fan
{
    public class FanSpeedData: INotifyPropertyChanged
    {
        private float m_pwmPercetage;
        private float m_rpm;

        public FanSpeedData()
        {
            this.PwmPercetage = 0;
            this.RPM = 0;
        }


        /// <summary>
        /// Assigning the value it already holds raises no event. Because NaN never equals itself
        /// under float comparison, assigning NaN raises the event every time.
        /// </summary>
        public float PwmPercetage
        {
            get
            {
                return m_pwmPercetage;
            }

            set
            {
                if (m_pwmPercetage != value)
                {
                    m_pwmPercetage = value;
                    onPropertyChanged(this, "PwmPercetage");
                }
            }
        }

        public float RPM
        {
            get
            {
                return m_rpm;
            }

            set
            {
                if (m_rpm != value)
                {
                    m_rpm = value;
                    onPropertyChanged(this, "RPM");
                }
            }
        }


        /// <summary>
        /// Both properties pass this as the sender and their own property name as a literal string.
        /// </summary>
        private void onPropertyChanged(object sender, string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(sender, new PropertyChangedEventArgs(propertyName));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }


    public class FanSpeedDataCollection : ObservableCollection<FanSpeedData>
    {
        /// <summary>
        /// A Reset action tells listeners to re-read the whole list rather than apply item-level
        /// changes.
        /// </summary>
        public void UpdateCollection()
        {
            this.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            return;
        }
    }
}
