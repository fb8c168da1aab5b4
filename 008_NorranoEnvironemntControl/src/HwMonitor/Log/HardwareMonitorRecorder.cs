/*
 * Records hardware monitor readings to the daily CSV log for a bounded period. A session runs on
 * two System.Timers.Timer objects. The duration timer ends the session when the remaining time has
 * passed. The sampling timer fires every RecordInterval seconds, reads the sensors through
 * HardwareMonitorControl and hands the readings to LogRecord. Whether a session is running is
 * judged by the duration timer alone. The schedule is kept in LogRecordTimeRange, so Start() and
 * Continue() can pick it up again. A suspend stops the timers, and a resume waits five seconds,
 * rebuilds the hardware monitor and continues.
 */
using System;
using System.Runtime.InteropServices;
using System.Timers;

using Microsoft.Win32;

namespace Norrano.EnvironemntControl.HwMonitor.Log
{
    public class HardwareMonitorRecorder
    {
        #region Constants
        /// <summary>
        /// Seconds between samples, used whenever a caller passes an interval of 0.
        /// </summary>
        const int VAL_DEFAULT_RECORD_INTERVAL = 5;
        /// <summary>
        /// Hours of recording assigned by the constructor before any Start call.
        /// </summary>
        const int VAL_DEFAULT_RECORD_DURATION = 1;
        const int VAL_DEFAULT_RECORD_INTERVAL_MAX = 30;     //(in seconds)
        const int VAL_DEFAULT_RECORD_DURATION_MAX = 24;     //(in hours) = 1 day
        const double VAL_TIMESPANAXIS_DEFAULT_MAXIMUM = 60;
        /// <summary>
        /// Wait after a power resume before the hardware monitor is rebuilt and recording
        /// continues.
        /// </summary>
        const int VAL_POWER_RESUME_WAIT_TIME = 5000;        //(in milliseconds)
        /// <summary>
        /// Extra sensor reads tried within one sampling tick when a reading is flagged as zero or
        /// too large.
        /// </summary>
        const int VAL_MAX_RETRY_GET_HWMDATAS = 3;
        #endregion

        #region Events
        public delegate void RunRecorderCompletedEventHandler(object sender, HardwareMonitorRecorderStatus e);
        /// <summary>
        /// Raised when the duration timer ends a session, and when Start(), Start(int, int) or
        /// Continue() returns false after entering its try block; the four-argument Start never
        /// raises it itself.
        /// </summary>
        public event RunRecorderCompletedEventHandler RunRecorderCompleted;
        #endregion

        #region private variables
        HardwareMonitorControl m_hardwareMonitorMgr;
        /// <summary>
        /// Fires after a power resume; it is created, or restarted, on each resume and disposed
        /// when it fires.
        /// </summary>
        System.Timers.Timer m_powerResumeTimer;
        /// <summary>
        /// Ends the session; its period is the remaining time, and its Enabled state is what
        /// IsRunning reports.
        /// </summary>
        System.Timers.Timer m_recordDurationTimer;
        /// <summary>
        /// Sampling timer whose period is RecordInterval seconds.
        /// </summary>
        System.Timers.Timer m_hwMonitorTimer;
        /// <summary>
        /// Serializes sampling ticks, because System.Timers.Timer raises Elapsed on pool threads
        /// and a slow sensor read could overlap the next tick.
        /// </summary>
        object m_historyRecordLock;

        LogRecord m_logWriter;
        /// <summary>
        /// Stored schedule (start, interval, duration, remaining time); its IntervalChanged event
        /// retunes the sampling timer.
        /// </summary>
        LogRecordTimeRange m_logTimeRange;
        #endregion

        public HardwareMonitorRecorder()
        {
            // Start and stop times begin equal, so a completion raised before any session reports
            // a zero-length range.
            RecordStartTime = DateTime.Now;
            RecordStopTime = RecordStartTime;
            RecordInterval = VAL_DEFAULT_RECORD_INTERVAL;
            RecordDuration = VAL_DEFAULT_RECORD_DURATION;
            
            // InitObjects swallows its own exceptions, so any field it fails to create stays null;
            // the handlers below check for that.
            InitObjects(null);
            // Power notifications let suspend and resume stop and continue recording.
            InitEventHandles();
        }

        ~HardwareMonitorRecorder()
        {
            // Disposes the stored schedule object when the recorder is finalized.
            if (m_logTimeRange != null) m_logTimeRange.Dispose();
        }
        #region Properties
        /// <summary>
        /// Start time to record data in hard-monitor-API, unit: DateTime
        /// </summary>
        public DateTime RecordStartTime { get; set; }

        /// <summary>
        /// Stop time to record data in hard-monitor-API, unit: DateTime
        /// </summary>
        public DateTime RecordStopTime { get; set; }

        /// <summary>
        /// Seconds between each loggin item, unit: second
        /// </summary>
        public int RecordInterval { get; set; }

        /// <summary>
        /// Hours to stop recording, unit: hour
        /// </summary>
        public int RecordDuration { get; set; }
        #endregion

        #region Methods
        /// <summary>
        /// Start recording hard-monitor-API data
        /// </summary>
        /// <returns>true: successful, false: otherwise</returns>
        public bool Start()
        {
            // Resumes the schedule stored in m_logTimeRange: a zero remaining time or zero
            // duration fails, and a zero interval falls back to the 5-second default.
            bool isSuccess = false;
            DateTime startTime;
            int recordInterval;
            int recordDuration;
            TimeSpan remainTime;

            // This return comes before the try block, so this failure raises no completion event.
            if (m_logTimeRange == null) return isSuccess;

            try
            {
                m_logTimeRange.ReadConfig(out startTime, out recordInterval, out recordDuration, out remainTime);
                if (remainTime == TimeSpan.Zero) return isSuccess;

                if (recordInterval == 0) recordInterval = VAL_DEFAULT_RECORD_INTERVAL;
                if (recordDuration == 0) return isSuccess;

                // The stored start time and remaining time are passed on, so RecordStopTime
                // becomes that start plus the remaining time, not start plus duration.
                isSuccess = Start(startTime, recordInterval, recordDuration, remainTime);
                if (!isSuccess) return isSuccess;
            }
            catch
            {
                isSuccess = false;
            }
            finally
            {
                // Early returns inside the try still pass through here, so every false result
                // reached from the try notifies subscribers.
                if (!isSuccess)
                {
                    HandleRunRecorderCompleted();
                }
            }

            return isSuccess;
        }

        /// <summary>
        /// Start recording hard-monitor-API data
        /// </summary>
        /// <param name="recordDuration">Hours to stop recording</param>
        /// <param name="recordInterval">Seconds between each loggin item</param>
        /// <returns>true: successful, false: otherwise</returns>
        public bool Start(int recordInterval, int recordDuration)
        {
            bool isSuccess = false;
            DateTime startTime = DateTime.Now;
            DateTime stopTime = DateTime.Now;
            TimeSpan remainTime = TimeSpan.Zero;

            // A zero duration fails before the try block and so raises no event.
            if (recordDuration == 0) return isSuccess;
            if (recordInterval == 0) recordInterval = VAL_DEFAULT_RECORD_INTERVAL;

            try
            {
                // Example: recordDuration 2 gives stopTime of startTime plus 2 hours and
                // remainTime exactly 2:00:00, since both are measured from the same startTime.
                stopTime = startTime + TimeSpan.FromHours(recordDuration);
                remainTime = stopTime - startTime;

                isSuccess = Start(startTime, recordInterval, recordDuration, remainTime);

                if (!isSuccess) return isSuccess;
            }
            catch
            {
                isSuccess = false;
            }
            finally
            {
                if (!isSuccess)
                {
                    HandleRunRecorderCompleted();
                }
            }

            return isSuccess;
        }

        /// <summary>
        /// Start recording hard-monitor-API data
        /// </summary>
        /// <param name="recordDuration">Hours to stop recording</param>
        /// <param name="recordInterval">Seconds between each loggin item</param>
        /// <param name="remainTime">Specified logging duration</param>
        /// <returns>true: successful, false: otherwise</returns>
        public bool Start(DateTime startTime, int recordInterval, int recordDuration, TimeSpan remainTime)
        {
            bool isSuccess = false;

            // Already running: success is reported and the new arguments are ignored, leaving the
            // current session and its properties as they are.
            if (IsRunning()) 
            {
                isSuccess = true; 
                return isSuccess;
            }

            if (remainTime == TimeSpan.Zero) return isSuccess;

            // The properties are set before the timers start, so a completion event raised by a
            // caller after a failure reports the values that were attempted.
            RecordStartTime = startTime;
            RecordStopTime = startTime + remainTime;
            RecordInterval = recordInterval;
            RecordDuration = recordDuration;

            try
            {
                // When a duration timer object already exists it is only restarted with the period
                // it already has; remainTime sets the period only of a newly created timer.
                isSuccess = StartRecordDurationTimer(remainTime);
                if (!isSuccess) return isSuccess;

                isSuccess = StartHardwareMonitorTimer(recordInterval);
                if (!isSuccess)
                {
                    // Rolls back the duration timer so IsRunning does not report a session that
                    // takes no samples.
                    StopRecordDurationTimer();
                    return isSuccess;
                }
                
                // The schedule is stored only after both timers are running.
                m_logTimeRange.Initial(startTime, recordInterval, recordDuration);
            }
            catch
            {
                isSuccess = false;
            }

            return isSuccess;
        }

        /// <summary>
        /// continue logging from log-time-range-file. In case of exception, 
        /// retur false.
        /// </summary>
        /// <returns>
        ///     true    : successful
        ///     false   : otherwise
        ///     
        /// </returns>
        public bool Continue()
        {
            bool isSuccess = false;
            TimeSpan remainTime = TimeSpan.Zero;

            // Called after a power resume. Unlike Start() it reads only the remaining time and
            // reuses the in-memory RecordInterval and the other properties.
            if (IsRunning()) 
            {
                isSuccess = true;
                return isSuccess;
            }

            if (m_logTimeRange == null) return isSuccess;

            try
            {
                m_logTimeRange.ReadRemainTime(out remainTime);
                // Nothing left to record counts as success and raises no event.
                if (remainTime == TimeSpan.Zero) 
                {
                    isSuccess = true;
                    return isSuccess;
                }

                // The sampling timer's result is ignored; success depends on the duration timer
                // alone, so a RecordInterval of 0 gives a running session that takes no samples.
                StartHardwareMonitorTimer();
                isSuccess = StartRecordDurationTimer(remainTime);
            }
            catch
            {
                isSuccess = false;
            }
            finally
            {
                if (!isSuccess)
                {
                    HandleRunRecorderCompleted();
                }
            }

            return isSuccess;
        }

        /// <summary>
        /// Stop the recording the hard-monitor-API data
        /// </summary>
        public void Stop()
        {
            // Nothing happens unless a session is running. Unlike the end of a session, Stop does
            // not call Clear on the stored schedule, so Continue can later use the remaining time.
            if (!CheckRecordDurationTimerRunning())
            {
                return;
            }

            // StopHardwareMonitorTimer also disposes m_logTimeRange, while the field keeps its
            // reference.
            StopHardwareMonitorTimer();
            StopRecordDurationTimer();
        }

        /// <summary>
        /// Check if the recording action is running
        /// </summary>
        /// <returns>true: is running, false: otherwise</returns>
        public bool IsRunning()
        {
            // Judged by the duration timer alone, not by the sampling timer.
            return CheckRecordDurationTimerRunning();
        }
        #endregion

        #region Private methods
        /// <summary>
        /// An injected manager replaces the current one; otherwise a manager is built and
        /// initialized with HwRegister only when the field is null, which is why
        /// ResumeTimer_Elapsed nulls it first to force a rebuild. Any exception is swallowed,
        /// leaving the remaining fields uncreated.
        /// </summary>
        void InitObjects(HardwareMonitorControl oHardwareMonitorManager)
        {
            try
            {
                if (oHardwareMonitorManager != null)
                {
                    m_hardwareMonitorMgr = oHardwareMonitorManager;
                }
                else
                {
                    if (m_hardwareMonitorMgr == null)
                    {
                        m_hardwareMonitorMgr = new HardwareMonitorControl();
                        m_hardwareMonitorMgr.Initialize(HardwareMonitorSourceTypes.HwRegister);
                    }   
                }

                if (m_logWriter == null)
                {
                    m_logWriter = new LogRecord();
                }

                if (m_logTimeRange == null)
                {
                    m_logTimeRange = new LogRecordTimeRange();
                    // The handler is attached only when the object is created, so repeated
                    // InitObjects calls add no duplicate handlers.
                    m_logTimeRange.IntervalChanged += new LogRecordTimeRange.IntervalChangedEventHandler(LogTimeRange_IntervalChanged);
                }

                if (m_historyRecordLock == null)
                {
                    m_historyRecordLock = new Object();
                }
            }
            catch
            {

            }
        }

        void InitEventHandles()
        {
            SystemEvents.PowerModeChanged += new PowerModeChangedEventHandler(SystemEvents_PowerModeChanged);
        }

        void HandleRunRecorderCompleted()
        {
            // With no subscribers, no status is built.
            if (RunRecorderCompleted == null) return;

            HardwareMonitorRecorderStatus hwRecoderStatus = new HardwareMonitorRecorderStatus();
            hwRecoderStatus.BeginTime = RecordStartTime;
            hwRecoderStatus.EndTime = RecordStopTime;
            // RemainTime is computed as the current time minus RecordStartTime.
            hwRecoderStatus.RemainTime = DateTime.Now - hwRecoderStatus.BeginTime;
            hwRecoderStatus.Interval = RecordInterval;
            hwRecoderStatus.Duration = RecordDuration;

            RunRecorderCompleted(this, hwRecoderStatus);
        }

        void LogTimeRange_IntervalChanged(object sender, LogRecordInterval e)
        {
            // Applies a new interval from the stored schedule at once. It also updates
            // RecordInterval, and it creates and starts the sampling timer when none exists; a
            // value of 0 changes nothing.
            StartHardwareMonitorTimer(e.NewValue);
        }

        void SystemEvents_PowerModeChanged(object sender, PowerModeChangedEventArgs e)
        {
            Console.WriteLine("SystemEvents_PowerModeChanged: enter");

            // Suspend stops both timers. Resume only starts the five-second wait, and the restart
            // happens in ResumeTimer_Elapsed. StatusChange only logs, and other modes do nothing.
            switch (e.Mode)
            {
                case PowerModes.Suspend:
                    Console.WriteLine("\tPowerModes.Suspend");
                    Stop();
                    break;
                case PowerModes.Resume:
                    Console.WriteLine("\tPowerModes.Resume");
                    StartPowerResumeTimer();
                    break;
                case PowerModes.StatusChange:
                    Console.WriteLine("\tPowerModes.StatusChange");
                    break;
            }
            Console.WriteLine("SystemEvents_PowerModeChanged: exit");
        }

        /// <summary>
        /// Hours overload: 1 hour gives a period of 3,600,000 ms. An existing timer is restarted
        /// with its old period.
        /// </summary>
        bool StartRecordDurationTimer(int recordDuration)
        {
            bool isSuccess = false;
            double period = 0;

            if (recordDuration == 0) return isSuccess;

            try
            {
                if (m_recordDurationTimer == null)
                {
                    period = TimeSpan.FromHours(recordDuration).TotalMilliseconds;
                    m_recordDurationTimer = new System.Timers.Timer(period);
                    m_recordDurationTimer.Elapsed += new ElapsedEventHandler(RecordDurationTimer_Elapsed);
                    m_recordDurationTimer.Start();
                }
                else
                {
                    m_recordDurationTimer.Stop();
                    m_recordDurationTimer.Start();
                }

                isSuccess = true;
            }
            catch
            {
                isSuccess = false;
            }

            return isSuccess;
        }

        /// <summary>
        /// Example: a remainTime of 90 minutes gives a period of 5,400,000 ms; a zero remainTime is
        /// rejected.
        /// </summary>
        bool StartRecordDurationTimer(TimeSpan remainTime)
        {
            bool isSuccess = false;
            double period = 0;

            if (remainTime == TimeSpan.Zero) return isSuccess;

            try
            {
                if (m_recordDurationTimer == null)
                {
                    period = remainTime.TotalMilliseconds;
                    m_recordDurationTimer = new System.Timers.Timer(period);
                    m_recordDurationTimer.Elapsed += new ElapsedEventHandler(RecordDurationTimer_Elapsed);
                    m_recordDurationTimer.Start();
                }
                else
                {
                    m_recordDurationTimer.Stop();
                    m_recordDurationTimer.Start();
                }

                isSuccess = true;
            }
            catch
            {
                isSuccess = false;
            }

            return isSuccess;
        }

        void StopRecordDurationTimer()
        {
            if (m_recordDurationTimer == null) return;

            m_recordDurationTimer.Stop();
            m_recordDurationTimer.Dispose();
            // Nulling the field makes the next start build a fresh timer with the new period.
            m_recordDurationTimer = null;
        }

        bool CheckRecordDurationTimerRunning()
        {
            bool isRunning = false;
            if (m_recordDurationTimer == null) return isRunning;

            isRunning = m_recordDurationTimer.Enabled;

            return isRunning;
        }

        /// <summary>
        /// Runs on a pool thread. The duration timer is stopped before the event is raised, so
        /// subscribers see IsRunning as false, and the stored schedule is cleared last. Any
        /// exception on this path is swallowed.
        /// </summary>
        void RecordDurationTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                StopRecordDurationTimer();

                if (CheckHardwareMonitorTimerRunning())
                {
                    StopHardwareMonitorTimer();
                }

                HandleRunRecorderCompleted();

                if (m_logTimeRange == null) return;
                m_logTimeRange.Clear();
            }
            catch
            {

            }
        }

        bool StartHardwareMonitorTimer()
        {
            bool isSuccess = false;

            // Uses whatever RecordInterval already holds, such as the value from before a suspend.
            if (RecordInterval == 0) return isSuccess;

            isSuccess = StartHardwareMonitorTimer(RecordInterval);
            if (!isSuccess) return isSuccess;

            return isSuccess;
        }

        bool StartHardwareMonitorTimer(int recordInterval)
        {
            bool isSuccess = false;
            double period = 0;

            if (recordInterval == 0) return isSuccess;

            try
            {
                // Example: recordInterval 5 gives a period of 5000 ms. An existing timer is
                // stopped, given the new interval and started again, so its count restarts from
                // that moment.
                RecordInterval = recordInterval;
                period = TimeSpan.FromSeconds(recordInterval).TotalMilliseconds;

                if (m_hwMonitorTimer == null)
                {
                    m_hwMonitorTimer = new System.Timers.Timer(period);
                    m_hwMonitorTimer.Elapsed += new ElapsedEventHandler(HardwareMonitorTimerTimer_Elapsed);
                    m_hwMonitorTimer.Start();
                }
                else
                {
                    m_hwMonitorTimer.Stop();
                    m_hwMonitorTimer.Interval = period;
                    m_hwMonitorTimer.Start();
                }

                isSuccess = true;
            }
            catch
            {
                isSuccess = false;
            }

            return isSuccess;
        }

        void StopHardwareMonitorTimer()
        {
            if(m_hwMonitorTimer != null)
            {
                m_hwMonitorTimer.Stop();
                m_hwMonitorTimer.Dispose();
                m_hwMonitorTimer = null;
            }

            if (m_logTimeRange != null)
            {
                m_logTimeRange.Dispose();
            }
        }

        bool CheckHardwareMonitorTimerRunning()
        {
            bool isRunning = false;
            if (m_hwMonitorTimer == null) return isRunning;

            isRunning = m_hwMonitorTimer.Enabled;

            return isRunning;
        }

        void HardwareMonitorTimerTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Each helper is null if InitObjects failed, and then the tick does nothing.
            if (m_historyRecordLock == null) return;
            if (m_hardwareMonitorMgr == null) return;
            if (m_logWriter == null) return;

            lock (m_historyRecordLock)
            {
                try
                {
                    bool isSensorZero = false;
                    bool isSensorTooLarge = false;
                    HardwareMonitoredDataCollection hardwareMonitoredDatas = new HardwareMonitoredDataCollection();
                    m_hardwareMonitorMgr.GetCurrentMonitoredData(ref hardwareMonitoredDatas, false);
                    // An empty read skips this tick; returning from inside the lock releases it.
                    if(hardwareMonitoredDatas.Count == 0) return;

                    AnalyzeHardwareMonitorData.IsAnyZero(ref hardwareMonitoredDatas, out isSensorZero, out isSensorTooLarge);

                    // While a reading is still flagged, up to three more reads replace it. After
                    // the loop the last read is logged even if still flagged, so one tick makes at
                    // most four reads.
                    if (isSensorZero || isSensorTooLarge)
                    {
                        for (int i = 0; i < VAL_MAX_RETRY_GET_HWMDATAS; i++)
                        {
                            m_hardwareMonitorMgr.GetCurrentMonitoredData(ref hardwareMonitoredDatas, false);

                            AnalyzeHardwareMonitorData.IsAnyZero(ref hardwareMonitoredDatas, out isSensorZero, out isSensorTooLarge);
                            if (isSensorZero == false && isSensorTooLarge == false) break;
                        }
                    }
                    
                    // LogRecord may skip the write if its own interval has not yet passed; any
                    // exception it throws is swallowed below.
                    m_logWriter.Log(ref hardwareMonitoredDatas);
                }
                catch
                {
                }
            }
        }

        bool StartPowerResumeTimer()
        {
            bool isSuccess = false;

            try
            {
                // A second resume before the wait ends restarts the five-second countdown.
                if (m_powerResumeTimer == null)
                {
                    m_powerResumeTimer = new System.Timers.Timer(VAL_POWER_RESUME_WAIT_TIME);
                    m_powerResumeTimer.Elapsed += new ElapsedEventHandler(ResumeTimer_Elapsed);
                    m_powerResumeTimer.Start();
                }
                else
                {
                    m_powerResumeTimer.Stop();
                    m_powerResumeTimer.Start();
                }

                isSuccess = true;
            }
            catch
            {
                isSuccess = false;
            }

            return isSuccess;
        }

        void StopPowerResumeTimer()
        {
            if (m_powerResumeTimer == null) return;

            m_powerResumeTimer.Stop();
            m_powerResumeTimer.Dispose();
            m_powerResumeTimer = null;
        }

        bool CheckPowerResumeTimerRunning()
        {
            bool isRunning = false;
            if (m_powerResumeTimer == null) return isRunning;

            isRunning = m_powerResumeTimer.Enabled;

            return isRunning;
        }

        void ResumeTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // The resume timer is stopped first so its repeating Elapsed does not fire again. The
            // manager is then nulled, which forces InitObjects to build and initialize a new
            // HardwareMonitorControl before Continue runs.
            StopPowerResumeTimer();

            try
            {
                m_hardwareMonitorMgr = null;
                InitObjects(null);

                Continue();
            }
            catch
            {
            }
        }
        #endregion
    }
}
