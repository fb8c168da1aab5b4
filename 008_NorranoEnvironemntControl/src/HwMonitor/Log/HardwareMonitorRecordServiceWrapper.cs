/*
 * Lets a caller manage both the recording schedule held by LogRecordTimeRange and the recording
 * service reached through HardwareMonitorRecordServiceControl; InitObjects creates both helpers in
 * the constructor. Every public method checks its helper for null and then forwards the call. When
 * a helper is missing, the method returns defaults: false, zero times, or DateTime.Now as the
 * start time. The status queries and StartService turn exceptions into false, while StopService
 * lets them reach the caller.
 */
using System;
using System.ServiceProcess;

namespace Norrano.EnvironemntControl.HwMonitor.Log
{
    public class HardwareMonitorRecordServiceWrapper
    {
        #region members
        LogRecordTimeRange m_logTimeRange;
        HardwareMonitorRecordServiceControl m_serviceMgr;
        #endregion

        public HardwareMonitorRecordServiceWrapper()
        {
            InitObjects();
        }

        #region public
        public void ClearConfig()
        {
            if (m_logTimeRange == null) return;

            m_logTimeRange.Clear();
        }

        public void ReadConfig(out DateTime pStartTime, out int pRecordInterval, out int pRecordDuration, out TimeSpan pRemainTime)
        {
            // Outputs are given defaults first, so callers get defined values even when the
            // time-range object is missing.
            pStartTime = DateTime.Now;
            pRecordInterval = 0;
            pRecordDuration = 0;
            pRemainTime = TimeSpan.Zero;

            if (m_logTimeRange == null) return;

            m_logTimeRange.ReadConfig(out pStartTime, out pRecordInterval, out pRecordDuration, out pRemainTime);
        }

        public void WriteConfig(DateTime startTime, int recordInterval, int recordDuration)
        {
            if (m_logTimeRange == null) return;

            m_logTimeRange.WriteConfig(startTime, recordInterval, recordDuration);
        }

        public void ReadRemainTime(out TimeSpan pRemainTime)
        {
            pRemainTime = TimeSpan.Zero;

            if (m_logTimeRange == null) return;

            m_logTimeRange.ReadRemainTime(out pRemainTime);
        }

        public bool IsServiceInstall()
        {
            // Without a service helper the service is reported as not installed.
            if(m_serviceMgr == null) return false;

            return m_serviceMgr.IsInstall();
        }

        public bool IsServiceRunning()
        {
            bool isRunning = false;

            if(m_serviceMgr == null) return isRunning;

            try
            {
                // Any exception while reading the status counts as not running.
                isRunning = (m_serviceMgr.Status == ServiceControllerStatus.Running);
            }
            catch
            {
                isRunning = false;
            }

            return isRunning;
        }

        public bool StartService()
        {
            bool isStarted = false;

            if (m_serviceMgr == null) return isStarted;

            try
            {
                m_serviceMgr.Start();
                // Status is read right after Start returns, with no wait, so true means the
                // service had already reported Running at that moment.
                isStarted = (m_serviceMgr.Status == ServiceControllerStatus.Running);
            }
            catch
            {
                isStarted = false;
            }

            return isStarted;
        }

        public void StopService()
        {
            if (m_serviceMgr == null) return;

            // Unlike the other service calls, exceptions from Stop are not caught here and reach
            // the caller.
            m_serviceMgr.Stop();
        }
        #endregion

        #region private
        void InitObjects()
        {
            // Both helpers are created only when their field is null, so calling this again keeps
            // the existing objects.
            if (m_logTimeRange == null)
            {
                m_logTimeRange = new LogRecordTimeRange();
            }

            if (m_serviceMgr == null)
            {
                m_serviceMgr = new HardwareMonitorRecordServiceControl();
            }
        }
        #endregion
    }
}
