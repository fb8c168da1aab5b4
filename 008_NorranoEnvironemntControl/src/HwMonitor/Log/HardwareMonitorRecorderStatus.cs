/*
 * Carries a recording's begin and end times, remaining time, interval and duration as plain
 * settable properties, deriving from EventArgs so it can be passed as event data; nothing here
 * computes or checks the values.
 */
namespace Norrano.EnvironemntControl.HwMonitor.Log
{
    using System;

    /// <summary>
    /// This class encapsulates record status information.
    /// </summary>
    public class HardwareMonitorRecorderStatus : EventArgs
    {
        #region Public Properties
        public DateTime BeginTime
        {
            set;
            get;
        }

        public DateTime EndTime
        {
            set;
            get;
        }

        public TimeSpan RemainTime
        {
            set;
            get;
        }

        public int Interval
        {
            set;
            get;
        }

        public int Duration
        {
            set;
            get;
        }

        #endregion

    }
}
