/*
 * Keeps the log recording settings (status, interval, duration, start and stop times, elapsed time
 * and file path) as values under HKEY_LOCAL_MACHINE\SOFTWARE\Norrano\<project>\HistoryRecord,
 * accessed through RegistryKeyHandle. The constructors build that path and create any missing
 * values with defaults, so later reads find them. WriteConfig and Initial overwrite them all,
 * while ReadConfig and ReadRemainTime recompute the stop time as start plus duration in hours.
 * Subscribing to IntervalChanged starts a WMI RegistryValueChangeEvent watcher on the Interval
 * value, and each change is reported with the value reread from the registry. Dispose stops that
 * watcher.
 */
using System;
using System.Management;
using Norrano.WinRegistry;
using Microsoft.Win32;

namespace Norrano.EnvironemntControl.HwMonitor.Log
{
    /// <summary>
    /// 設定並控制紀錄的起訖時間
    /// </summary>
    public class LogRecordTimeRange : IDisposable
    {
        /// <summary>
        /// Delegate to response event and handle detected interval
        /// </summary>
        /// <param name="sender">object send this event</param>
        /// <param name="e">Monitoring the interval information</param>
        public delegate void IntervalChangedEventHandler(Object sender, LogRecordInterval e);

        /// <summary>
        /// Root Subkey name in registry
        /// </summary>
        private const string REG_SUBKEY_ROOT                  = @"SOFTWARE\Norrano";

        /// <summary>
        /// Default project name of setting To be used in registry
        /// </summary>
        private const string REG_SUBKEY_DEFAULT_PROJECT       = "ThermalConsole";       

        /// <summary>
        /// folder name of setting To be used in registry
        /// </summary>
        private const string REG_SUBKEY_FOLDER                = @"HistoryRecord";

        /// <summary>
        /// Record status subkey name in registry
        /// </summary>
        private const string REG_NAME_RECORD_STATUS                    = "Status";

        /// <summary>
        /// Record interval subkey name in registry
        /// </summary>
        private const string REG_NAME_RECORD_INTERVAL                  = "Interval";

        /// <summary>
        /// Record duration subkey name in registry
        /// </summary>
        private const string REG_NAME_RECORD_DURATION                  = "Duration";

        /// <summary>
        /// Record start time subkey name in registry
        /// </summary>
        private const string REG_NAME_RECORD_STARTTIME                 = "StartTime";

        /// <summary>
        /// Record stop time subkey name in registry
        /// </summary>
        private const string REG_NAME_RECORD_STOPTIME                  = "StopTime";

        /// <summary>
        /// Record consuming time subkey name in registry
        /// </summary>
        private const string REG_NAME_RECORD_TIME_CONSUMING            = "TimeConsuming";

        /// <summary>
        /// Record file path subkey name in registry
        /// </summary>
        private const string REG_NAME_RECORD_FILEPATH                  = "FilePath";
        /// <summary>
        /// Backing delegate for the IntervalChanged accessors, which allow at most one handler;
        /// HandleIntervalChangeEvent invokes it.
        /// </summary>
        private event IntervalChangedEventHandler m_intervalChanged;

        /// <summary>
        /// Registry hive name used in WQL command
        /// </summary>

        private const string REG_WQL_HIV                      = "HKEY_LOCAL_MACHINE";
        /// <summary>
        /// Created by InitRegistryKeys(string), which every constructor calls, so it is set before
        /// any other member runs.
        /// </summary>
        private RegistryKeyHandle m_registryMgr;              // Tool to control registry keys

        /// <summary>
        /// Created by the first BeginNotification call that finds the Interval value. After that it
        /// is only stopped and restarted, never replaced.
        /// </summary>
        private ManagementEventWatcher m_recordIntervalWatcher;


        /// <summary>
        /// Event of reporting monitor record interval changed
        /// </summary>
        public event IntervalChangedEventHandler IntervalChanged
        {
            add
            {
                // While a handler is attached, further handlers are ignored without error, so only
                // the first subscriber is notified until it is removed.
                if (m_intervalChanged != null && m_intervalChanged.GetInvocationList().Length > 0)
                {
                    return;
                }

                m_intervalChanged += value;
                // The handler is attached before the watcher starts. If BeginNotification throws,
                // or the Interval value is missing, the handler stays attached but no events
                // arrive, and later adds are ignored rather than retried.
                BeginNotification();
            }
            remove
            {
                if (m_intervalChanged == null)
                {
                    return;
                }

                if (m_intervalChanged.GetInvocationList().Length == 0)
                {
                    return;
                }

                // The watcher is stopped only when no handler remains, so a later add starts it
                // again.
                m_intervalChanged -= value;
                if (m_intervalChanged == null)
                {
                    TerminateNotification();
                }
            }
        }

        /// <summary>
        /// Gets current project name
        /// </summary>
        public string ProjectName
        {
            get;
            protected set;
        }

        /// <summary>
        /// Gets current registry hive
        /// </summary>
        public RegistryHive HiveMemberName
        {
            get;
            protected set;
        }

        /// <summary>
        /// Gets full registry subkey path
        /// </summary>
        public string RegistrySubkeyPath
        {
            get;
            protected set;
        }

        /// <summary>
        /// Initial class LogRecordTimeRange
        /// </summary>
		/// <remarks>
		/// 紀錄時間範圍類別的建構式
		/// </remarks>
        public LogRecordTimeRange()
        {
            // Uses the default project name, so the settings go under
            // SOFTWARE\Norrano\ThermalConsole\HistoryRecord.
            InitObjects();
            InitRegistryKeys(REG_SUBKEY_DEFAULT_PROJECT);
        }

        /// <summary>
        /// Initial class LogRecordTimeRange
        /// </summary>
        /// <param name="projectName"></param>
        /// <remarks>
        /// 紀錄時間範圍類別的建構式
        /// </remarks>
        public LogRecordTimeRange(string projectName)
        {
            InitObjects();
            // projectName is inserted as-is as a key level between the root and HistoryRecord, and
            // it also names the key that the WMI query watches.
            InitRegistryKeys(projectName);
        }

        /// <summary>
        /// Destructor for base dispose
        /// </summary>
        ~LogRecordTimeRange()
        {
            // The finalizer passes false, which does nothing, so only an explicit Dispose stops a
            // running watcher.
            Dispose(false);
        }

        /// <summary>
        /// Initial setting for monitoring time range
        /// </summary>
        /// <param name="startTime">起始日期時間值</param>
        /// <param name="recordInterval">監測間隔秒</param>
        /// <param name="recordDuration">監測時間長度</param>
        public void Initial(DateTime startTime, int recordInterval, int recordDuration)
        {
            // Same as WriteConfig: resets status, elapsed time and file path, then writes the new
            // interval, duration, start and stop times.
            InitRegistryKeys(startTime, recordInterval, recordDuration, string.Empty);
        }

        /// <summary>
        /// 清除紀錄的時間範圍設定
        /// </summary>
        public void Clear()
        {
            if (m_registryMgr == null)
            {
                return;
            }

            // Zeroes every numeric value and empties every string value. ReadConfig and
            // ReadRemainTime then return their defaults because the start time is empty. Writing 0
            // to Interval also raises a change notification if a watcher is running.
            m_registryMgr.WriteDwordValue(this.HiveMemberName, this.RegistrySubkeyPath, REG_NAME_RECORD_STATUS, 0);
            m_registryMgr.WriteDwordValue(this.HiveMemberName, this.RegistrySubkeyPath, REG_NAME_RECORD_TIME_CONSUMING, 0);
            
            m_registryMgr.WriteStringValue(this.HiveMemberName, this.RegistrySubkeyPath, REG_NAME_RECORD_FILEPATH, string.Empty);
            m_registryMgr.WriteDwordValue(this.HiveMemberName, this.RegistrySubkeyPath, REG_NAME_RECORD_INTERVAL, 0);
            m_registryMgr.WriteDwordValue(this.HiveMemberName, this.RegistrySubkeyPath, REG_NAME_RECORD_DURATION, 0);

            m_registryMgr.WriteStringValue(this.HiveMemberName, this.RegistrySubkeyPath, REG_NAME_RECORD_STARTTIME, string.Empty);
            m_registryMgr.WriteStringValue(this.HiveMemberName, this.RegistrySubkeyPath, REG_NAME_RECORD_STOPTIME, string.Empty);
        }

        /// <summary>
        /// Read recode interval that setting in registry
        /// </summary>
        /// <param name="pCurrentRecordInterval"></param>
		/// <remarks>
		/// 讀取監測間隔時間
		/// </remarks>
        public void ReadInterval(ref int pCurrentRecordInterval)
        {
            uint tempInterval = 0;

            // Set first so the caller sees 0 when there is no registry handle.
            pCurrentRecordInterval = 0;

            if (m_registryMgr == null)
            {
                return;
            }

            m_registryMgr.ReadDwordValue(this.HiveMemberName, this.RegistrySubkeyPath, REG_NAME_RECORD_INTERVAL, ref tempInterval);
            // Convert.ToInt32 throws OverflowException for a stored DWORD above Int32.MaxValue.
            pCurrentRecordInterval = Convert.ToInt32(tempInterval);
        }

        /// <summary>
        /// Write recode interval to registry
        /// </summary>
        /// <param name="newRecordInterval"></param>
		/// <remarks>
		/// 寫入新的檢查間隔秒到註冊碼中
		/// </remarks>
        public void WriteInterval(int newRecordInterval)
        {
            uint tempInterval = 0;

            // Convert.ToUInt32 throws OverflowException for a negative interval, before anything
            // is written. This write is what the WMI watcher reports through IntervalChanged.
            tempInterval = Convert.ToUInt32(newRecordInterval);
            m_registryMgr.WriteDwordValue(this.HiveMemberName, this.RegistrySubkeyPath, REG_NAME_RECORD_INTERVAL, tempInterval);
        }

        /// <summary>
        /// 讀取起始時間設定值
        /// </summary>
        /// <param name="pStartTime">起始日期時間值</param>
        /// <param name="pRecordInterval">監測間隔秒</param>
        /// <param name="pRecordDuration">監測時間長度</param>
        /// <param name="pRemainTime">目前剩餘時間</param>
		/// <remarks>
		/// 讀取註冊碼的設定值
		/// </remarks>
        public void ReadConfig(out DateTime pStartTime, out int pRecordInterval, out int pRecordDuration, out TimeSpan pRemainTime)
        {
            // These defaults are what every early exit returns. The real values are assigned
            // together only at the end, so a zero interval tells the caller there is no active
            // recording period.
            pStartTime = DateTime.Now;
            pRecordInterval = 0;
            pRecordDuration = 0;
            pRemainTime = TimeSpan.Zero;

            string tempStartDateTime = string.Empty;
            uint tempInterval = 0;
            
            DateTime startDateTime;
            DateTime stopDateTime;
            int recordInterval = 0;
            int recordDuration = 0;
            try
            {
                // 取得起始日期時間
                m_registryMgr.ReadStringValue(this.HiveMemberName, this.RegistrySubkeyPath, REG_NAME_RECORD_STARTTIME, out tempStartDateTime);
                if (string.IsNullOrEmpty(tempStartDateTime) == true)
                {
                    return;
                }
                // DateTime.Parse uses the current culture, matching the argument-less ToString
                // used when the start time was written. A culture change between write and read
                // can make this throw, which lands in the catch.
                startDateTime = DateTime.Parse(tempStartDateTime);

                // 拿取檢查間隔
                tempInterval = 0;
                m_registryMgr.ReadDwordValue(this.HiveMemberName, this.RegistrySubkeyPath, REG_NAME_RECORD_INTERVAL, ref tempInterval);
                if (tempInterval == 0)
                {
                    return;
                }

                recordInterval = Convert.ToInt32(tempInterval);

                // 拿取檢查時間長度
                tempInterval = 0;
                m_registryMgr.ReadDwordValue(this.HiveMemberName, this.RegistrySubkeyPath, REG_NAME_RECORD_DURATION, ref tempInterval);
                if (tempInterval == 0)
                {
                    return;
                }

                recordDuration = Convert.ToInt32(tempInterval);
                // Duration is in hours: a start of 08:00 with a duration of 2 gives a stop time of
                // 10:00.
                stopDateTime = startDateTime + TimeSpan.FromHours(recordDuration);

                // A recording period that has already ended is reported the same way as an unset
                // one, with the defaults.
                if (DateTime.Now > stopDateTime)
                {
                    return;
                }

                // At 09:30 in the example above the remaining time is 30 minutes. DateTime.Now is
                // read again here, so it can differ slightly from the value used in the
                // comparison.
                pRemainTime     = stopDateTime - DateTime.Now;
                pStartTime      = startDateTime;
                pRecordInterval = recordInterval;
                pRecordDuration = recordDuration;
                
            }
            catch
            {
                // Any registry or parse failure yields zero remaining time. The other outputs keep
                // their defaults because they are assigned only after all reads succeed.
                pRemainTime = TimeSpan.Zero;
            }
        }

        /// <summary>
        /// 寫入起始時間設定值
        /// </summary>
        /// <param name="startTime">起始日期時間值</param>
        /// <param name="recordInterval">監測間隔秒</param>
        /// <param name="recordDuration">監測時間長度</param>
		/// <remarks>
		/// 寫入註冊碼的設定值
		/// </remarks>
        public void WriteConfig(DateTime startTime, int recordInterval, int recordDuration)
        {
            // Passes an empty log file path, so this call always clears FilePath.
            InitRegistryKeys(startTime, recordInterval, recordDuration, string.Empty);
        }

        /// <summary>
        /// 讀取剩餘時間設定值
        /// </summary>
        /// <param name="pRemainTime">剩餘時間</param>
		/// <remarks>
		/// 讀取註冊碼中的剩餘時間
		/// </remarks>
        public void ReadRemainTime(out TimeSpan pRemainTime)
        {
            string tempStartDateTime = string.Empty;
            uint tempInterval = 0;

            pRemainTime = TimeSpan.Zero;

            try
            {
                // 取得起始日期時間
                m_registryMgr.ReadStringValue(this.HiveMemberName, this.RegistrySubkeyPath, REG_NAME_RECORD_STARTTIME, out tempStartDateTime);
                // Unlike ReadConfig, the interval is not checked, so a setting with zero interval
                // still reports a remaining time.
                if (string.IsNullOrEmpty(tempStartDateTime) == true)
                {
                    return;
                }
                DateTime startDateTime = DateTime.Parse(tempStartDateTime);

                // 拿取檢查時間長度
                tempInterval = 0;
                m_registryMgr.ReadDwordValue(this.HiveMemberName, this.RegistrySubkeyPath, REG_NAME_RECORD_DURATION, ref tempInterval);
                if (tempInterval == 0)
                {
                    return;
                }

                // tempInterval holds the duration here, in hours, as in ReadConfig.
                DateTime stopDateTime = startDateTime + TimeSpan.FromHours(tempInterval);

                if (DateTime.Now > stopDateTime)
                {
                    return;
                }

                pRemainTime = stopDateTime - DateTime.Now;
            }
            catch
            {
                pRemainTime = TimeSpan.Zero;
            }
        }

        /// <summary>
        /// Notify main operation to stop harware monitoring
        /// </summary>
        public void Dispose()
        {
            Dispose(true);

            // Dispose(false) has no work to do, so suppressing the finalizer skips nothing.
            System.GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Notify main operation to stop harware monitoring and transition of the period is over
        /// </summary>
        /// <param name="disposing">Confirmation of confirming to release resources</param>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing == true)
            {
                // Only stops the WMI watcher; the watcher is not disposed and the registry handle
                // is left as is.
                TerminateNotification();
            }
        }

        /// <summary>
        /// Initial object member attributes
        /// </summary>
        private void InitObjects()
        {

        }

        /// <summary>
        /// Begin monitor registry for interval changed event
        /// </summary>
        private void BeginNotification()
        {
            bool IsIntervalExist = false;
            string WqlSyntax = string.Empty;
 
            // Check watcher existed
            if (m_recordIntervalWatcher != null)
            {
                // A watcher stopped by TerminateNotification is restarted with the query it was
                // built with, instead of being rebuilt.
                m_recordIntervalWatcher.Start();
                return;
            }

            try
            {
                // The watcher is built only when the Interval value exists; otherwise the method
                // returns and nothing is watched.
                IsIntervalExist = this.RegCheckIntervalExist();
                if (IsIntervalExist == false)
                {
                    return;
                }

                this.RetrieveWqlSyntaxForIntervalRegisterKeyPath(out WqlSyntax);
                if (string.IsNullOrEmpty(WqlSyntax) == true)
                {
                    return;
                }

                WqlEventQuery query = new WqlEventQuery(WqlSyntax);

                // Initialize the watcher and subscribe to the event
                m_recordIntervalWatcher = new ManagementEventWatcher(query);
                Console.WriteLine("Waiting for an event...");
                // ManagementEventWatcher raises EventArrived on a thread of its own, so
                // IntervalChanged handlers run off the caller's thread.
                m_recordIntervalWatcher.EventArrived += new System.Management.EventArrivedEventHandler(HandleIntervalChangeEvent);
                m_recordIntervalWatcher.Start();
                return;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Terminate monitor registry for interval changed event
        /// </summary>
        private void TerminateNotification()
        {
           // The watcher object is kept, so a later BeginNotification restarts the same query.
           if (m_recordIntervalWatcher != null)
            {
               m_recordIntervalWatcher.Stop();
           }
        }

        /// <summary>
        /// Initial registry keys for this project
        /// </summary>
        /// <param name="projectName">project name for used to build subkey path</param>
        /// <remarks>
        /// 初始化註冊碼內容
        /// </remarks>
        private void InitRegistryKeys(string projectName)
        {
            try
            {
                // Registry object builder
                if (m_registryMgr == null)
                {
                    // Created once and reused if this method runs again.
                    m_registryMgr = new RegistryKeyHandle();
                }

                // Build the environmental variables
                this.ProjectName = projectName;
                this.HiveMemberName = RegistryHive.LocalMachine;
                // For example, the default project gives
                // SOFTWARE\Norrano\ThermalConsole\HistoryRecord under HKEY_LOCAL_MACHINE.
                this.RegistrySubkeyPath = string.Format(@"{0}\{1}\{2}", REG_SUBKEY_ROOT, projectName, REG_SUBKEY_FOLDER);

                // Check registry subkey exist and create new one if not exist
                if (m_registryMgr.IsSubkeyExist(this.HiveMemberName, this.RegistrySubkeyPath) == false)
                {
                    // Writing under HKEY_LOCAL_MACHINE normally needs administrative rights.
                    // Failures reach the constructor's caller through the rethrow below.
                    m_registryMgr.CreateSubKey(this.HiveMemberName, this.RegistrySubkeyPath);
                }
                                
                // Check the subkey of status exist and write default value if be not exist
                if (m_registryMgr.IsValueNameExist(this.HiveMemberName, this.RegistrySubkeyPath, REG_NAME_RECORD_STATUS) == false)
                {
                    // Each default is written only when the value is missing, so settings saved by
                    // an earlier run survive construction.
                    m_registryMgr.WriteDwordValue(this.HiveMemberName, this.RegistrySubkeyPath, REG_NAME_RECORD_STATUS, 0);
                }

                // Check the subkey of interval exist and write default value if be not exist
                if (m_registryMgr.IsValueNameExist(this.HiveMemberName, this.RegistrySubkeyPath, REG_NAME_RECORD_INTERVAL) == false)
                {
                    m_registryMgr.WriteDwordValue(this.HiveMemberName, this.RegistrySubkeyPath, REG_NAME_RECORD_INTERVAL, 0);
                }

                // Check the subkey of duration exist and write default value if be not exist
                if (m_registryMgr.IsValueNameExist(this.HiveMemberName, this.RegistrySubkeyPath, REG_NAME_RECORD_DURATION) == false)
                {
                    m_registryMgr.WriteDwordValue(this.HiveMemberName, this.RegistrySubkeyPath, REG_NAME_RECORD_DURATION, 0);
                }

                // Check the subkey of time consuming exist and write default value if be not exist
                if (m_registryMgr.IsValueNameExist(this.HiveMemberName, this.RegistrySubkeyPath, REG_NAME_RECORD_TIME_CONSUMING) == false)
                {
                    m_registryMgr.WriteDwordValue(this.HiveMemberName, this.RegistrySubkeyPath, REG_NAME_RECORD_TIME_CONSUMING, 0);
                }

                // Check the subkey of start time exist and write default value if be not exist
                if (m_registryMgr.IsValueNameExist(this.HiveMemberName, this.RegistrySubkeyPath, REG_NAME_RECORD_STARTTIME) == false)
                {
                    m_registryMgr.WriteStringValue(this.HiveMemberName, this.RegistrySubkeyPath, REG_NAME_RECORD_STARTTIME, string.Empty);
                }

                // Check the subkey of stop time exist and write default value if be not exist
                if (m_registryMgr.IsValueNameExist(this.HiveMemberName, this.RegistrySubkeyPath, REG_NAME_RECORD_STOPTIME) == false)
                {
                    m_registryMgr.WriteStringValue(this.HiveMemberName, this.RegistrySubkeyPath, REG_NAME_RECORD_STOPTIME, string.Empty);
                }

                // Check the subkey of file path exist and write default value if be not exist
                if (m_registryMgr.IsValueNameExist(this.HiveMemberName, this.RegistrySubkeyPath, REG_NAME_RECORD_FILEPATH) == false)
                {
                    m_registryMgr.WriteStringValue(this.HiveMemberName, this.RegistrySubkeyPath, REG_NAME_RECORD_FILEPATH, string.Empty);
                }
            }
            catch
            {
                // The catch only rethrows, so registry errors reach the constructor's caller
                // unchanged.
                throw;
            }
            
        }

        /// <summary>
        /// 將各項設定值寫入註冊碼中
        /// </summary>
        /// <param name="startTime">起始日期時間值</param>
        /// <param name="recordInterval">監測間隔秒</param>
        /// <param name="recordDuration">監測時間長度</param>
        /// <param name="logFilePath">紀錄檔的目錄路徑</param>
		/// <remarks>
		/// 寫入註冊碼的設定值
		/// </remarks>
        private void InitRegistryKeys(DateTime startTime, int recordInterval, int recordDuration, string logFilePath)
        {
            uint tempData = 0;
            string tempDateString = string.Empty;
            DateTime stopDateTime = DateTime.Now;
                       
            // 重設
            m_registryMgr.WriteDwordValue(this.HiveMemberName, this.RegistrySubkeyPath, REG_NAME_RECORD_STATUS, 0);
            // Status and elapsed time are reset to 0 and the file path is replaced on every
            // configuration write.
            m_registryMgr.WriteDwordValue(this.HiveMemberName, this.RegistrySubkeyPath, REG_NAME_RECORD_TIME_CONSUMING, 0);
            m_registryMgr.WriteStringValue(this.HiveMemberName, this.RegistrySubkeyPath, REG_NAME_RECORD_FILEPATH, logFilePath);
            
            // 寫入間隔時間和時間長度
            tempData = Convert.ToUInt32(recordInterval);
            // Interval is written before the start time, so a WMI watcher can report the new
            // interval while StartTime still holds the previous value.
            m_registryMgr.WriteDwordValue(this.HiveMemberName, this.RegistrySubkeyPath, REG_NAME_RECORD_INTERVAL, tempData);
            tempData = Convert.ToUInt32(recordDuration);
            m_registryMgr.WriteDwordValue(this.HiveMemberName, this.RegistrySubkeyPath, REG_NAME_RECORD_DURATION, tempData);

            // 拿取起始的日期時間字串            
            tempDateString = startTime.ToString();            
            // ToString() without arguments uses the current culture's date format. ReadConfig and
            // ReadRemainTime parse it back with DateTime.Parse in that culture.
            m_registryMgr.WriteStringValue(this.HiveMemberName, this.RegistrySubkeyPath, REG_NAME_RECORD_STARTTIME, tempDateString);            

            // 拿取停止的日期時間字串
            stopDateTime = startTime + TimeSpan.FromHours(recordDuration);
            tempDateString = stopDateTime.ToString();
            // StopTime is stored for reference only; the reading methods recompute it from
            // StartTime and Duration.
            m_registryMgr.WriteStringValue(this.HiveMemberName, this.RegistrySubkeyPath, REG_NAME_RECORD_STOPTIME, tempDateString);
        }

        /// <summary>
        /// 讀取註冊碼中的設定值
        /// </summary>
        /// <param name="pStartTime">起始日期時間值</param>
        /// <param name="pRecordInterval">監測間隔秒</param>
        /// <param name="pRecordDuration">監測時間長度</param>
        /// <remarks>
        /// 讀取註冊碼的設定值
        /// </remarks>
        public void RetrieveConfig(out  DateTime pStartTime, out int pRecordInterval, out int pRecordDuration)
        {
            string tempStartDateTime = string.Empty;
            uint tempInterval = 0;
            uint tempDuration = 0;

            pStartTime = DateTime.Now;

            m_registryMgr.ReadStringValue(this.HiveMemberName, this.RegistrySubkeyPath, REG_NAME_RECORD_STARTTIME, out tempStartDateTime);
            if (string.IsNullOrEmpty(tempStartDateTime) == false)
            {
                pStartTime = DateTime.Parse(tempStartDateTime);
            }

            m_registryMgr.ReadDwordValue(this.HiveMemberName, this.RegistrySubkeyPath, REG_NAME_RECORD_INTERVAL, ref tempInterval);
            m_registryMgr.ReadDwordValue(this.HiveMemberName, this.RegistrySubkeyPath, REG_NAME_RECORD_DURATION, ref tempDuration);
            pRecordInterval = Convert.ToInt32(tempInterval);
            pRecordDuration = Convert.ToInt32(tempDuration);
        }

        /// <summary>
        /// 檢查註冊碼中的欄位是否存在
        /// </summary>
        /// <returns>欄位是否存在</returns>
        /// <remarks>
        /// 掃描註冊碼中的欄位存在否
        /// </remarks>
        public bool RegCheckIntervalExist()
        {
            bool isExist = false;

            try
            {
                if (m_registryMgr.IsSubkeyExist(HiveMemberName, RegistrySubkeyPath) == false)
                {
                    return isExist;
                }

                isExist = m_registryMgr.IsValueNameExist(HiveMemberName, RegistrySubkeyPath, REG_NAME_RECORD_INTERVAL);
            }
            catch
            {
                // Any exception from the registry handle is treated as the value being absent.
                isExist = false;
            }

            return isExist;
        }

        /// <summary>
        /// 將搜尋註冊碼欄位的陳述句準備好
        /// </summary>
        /// <param name="pWqlSyntax"></param>
        /// <remarks>
        /// 組出搜尋註冊碼欄位的陳述句
        /// </remarks>
        public void RetrieveWqlSyntaxForIntervalRegisterKeyPath(out string pWqlSyntax)
        {
            string linuxLikeRegisterKeyPath = string.Empty;

            // If operating system is 32bit, use an easier way
            if (Environment.Is64BitOperatingSystem == false)
            {
                // The verbatim string keeps the doubled backslashes, which is how a backslash is
                // written inside a WQL string literal.
                linuxLikeRegisterKeyPath = string.Format(@"SOFTWARE\\NORRANO\\{0}\\{1}", ProjectName, REG_SUBKEY_FOLDER);
                pWqlSyntax = string.Format(@"SELECT * FROM RegistryValueChangeEvent WHERE Hive='{0}' AND KeyPath='{1}' AND ValueName='{2}'", REG_WQL_HIV, linuxLikeRegisterKeyPath, REG_NAME_RECORD_INTERVAL);
                return;
            }

            // Else do a workaround
            linuxLikeRegisterKeyPath = string.Format(@"SOFTWARE\\Wow6432Node\\NORRANO\\{0}\\{1}", ProjectName, REG_SUBKEY_FOLDER);
            pWqlSyntax = string.Format(@"SELECT * FROM RegistryValueChangeEvent WHERE Hive='{0}' AND KeyPath='{1}' AND ValueName='{2}'", REG_WQL_HIV, linuxLikeRegisterKeyPath, REG_NAME_RECORD_INTERVAL);
        }

        /// <summary>
        /// Handler of registry changed event
        /// </summary>
        /// <param name="sender">object send this event</param>
        /// <param name="e">Comparison mode argument</param>
        /// <remarks>
        /// Handler of registry changed event
        /// </remarks>
        private void HandleIntervalChangeEvent(object sender, EventArrivedEventArgs e)
        {
            int newInterval = 0;
            IntervalChangedEventHandler handler = m_intervalChanged;
            if (handler == null)
            {
                return;
            }

            // The WMI event data is not read. The new value is fetched from the registry, and
            // OldValue is always 0 because no previous value is kept.
            LogRecordInterval pIntervalChanged = new LogRecordInterval();
            this.ReadInterval(ref newInterval);
            pIntervalChanged.OldValue = 0;
            pIntervalChanged.NewValue = newInterval;

            // sender is the ManagementEventWatcher, not this object.
            handler(sender, pIntervalChanged);            
        }
    }
}
