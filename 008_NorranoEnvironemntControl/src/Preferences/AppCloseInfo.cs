/*
 * Tracks whether the console has been closed through one DWORD flag, MainConsoleCloseStatus, under
 * HKLM SOFTWARE\NORRANO\ThermalConsole, where 1 means stopped and 0 means running. The
 * constructor creates the key if needed and resets the flag to running. EnableCloseStatus writes
 * the flag and IsCloseStatus reads it back. Attaching a handler to CloseStatusChanged starts a WMI
 * RegistryValueChangeEvent watcher built from GetWqlSyntaxForRegisterKeyPath, and each change it
 * reports is raised only when the flag now reads stopped. Removing the handler or calling Dispose
 * stops the watcher, which is kept and restarted rather than rebuilt.
 */
using System;
using System.Management;

using Microsoft.Win32;

using Norrano.WinRegistry;

namespace Norrano.EnvironemntControl.Preferences
{
    public class AppCloseInfo : IDisposable
    {
        #region ---   Delegates . Events   ---
        /// <summary>
        /// Handlers receive the WMI watcher as sender and a CloseStatusChangedEventArg carrying the
        /// flag as read at the moment the event is raised.
        /// </summary>
        public delegate void CloseStatusChangedEventHandler(object sender, CloseStatusChangedEventArg e);
        
        /// <summary>
        /// Accepts a single handler: while one is attached, further add calls return without
        /// subscribing. The first add also starts or restarts the registry watcher, so subscribing
        /// is what turns notification on.
        /// </summary>
        public event CloseStatusChangedEventHandler CloseStatusChanged
        {
            add
            {
                if (( m_closeStatusChanged  != null)
                    &&(m_closeStatusChanged.GetInvocationList().Length > 0))
                {
                    return;
                }

                m_closeStatusChanged += value;
                BeginNotification();
            }

            remove
            {
                // Nothing is attached, so there is no watcher to stop and nothing to remove.
                if( m_closeStatusChanged == null)
                {
                    return;
                }

                if(m_closeStatusChanged.GetInvocationList().Length == 0)
                {
                    return;
                }

                // Drops the handler first, which leaves the field null when it was the only one.
                // The watcher is then stopped only when no handler remains, so a later add starts
                // the watcher again.
                m_closeStatusChanged -= value;
                if (m_closeStatusChanged == null)
                {
                    TerminateNotification();
                }
            }
        }
        #endregion

        /// <summary>
        /// Backing delegate for CloseStatusChanged; HandleCloseStatusChangeEvent checks it for null
        /// before raising.
        /// </summary>
        private event CloseStatusChangedEventHandler          m_closeStatusChanged      = null;

        /// <summary>
        /// The REG_WQL_ paths double each backslash because they are embedded in WQL string
        /// literals, where a backslash must be escaped. REG_EASYTUNE_KEY uses single backslashes
        /// because it goes straight to the registry API.
        /// </summary>
        private const string    REG_WQL_HIV                                             = "HKEY_LOCAL_MACHINE";
        private const string    REG_WQL_EASYTUNE_KEY                                    = @"SOFTWARE\\NORRANO\\ThermalConsole";
        private const string    REG_WQL_EASYTUNE_KEY_WOW64                              = @"SOFTWARE\\Wow6432Node\\NORRANO\\ThermalConsole";
        private const string    REG_EASYTUNE_KEY                                        = @"SOFTWARE\NORRANO\ThermalConsole";
        private const string    REG_CLOSE_NAME                                          = "MainConsoleCloseStatus";
        /// <summary>
        /// Values of the DWORD flag: 1 marks the console as closed and 0 as running. IsCloseStatus
        /// treats any value other than 1 as running.
        /// </summary>
        private const uint      VAL_STATUS_STOP                                         = 1;
        private const uint      VAL_STATUS_RUNNING                                      = 0;

        /// <summary>
        /// Registry helper used by all reads and writes; EnableCloseStatus replaces it with a fresh
        /// instance each time it writes.
        /// </summary>
        private RegistryKeyHandle m_registerMgr                                         = null;
        /// <summary>
        /// Created once by BeginNotification and reused afterwards; TerminateNotification only
        /// stops it, so it stays non-null once created until Dispose releases it.
        /// </summary>
        private ManagementEventWatcher m_closeStatusWatcher                             = null;
       
        public AppCloseInfo()
        {
            m_registerMgr = new RegistryKeyHandle();

            // Ensure the key exists so that the DWORD write below has somewhere to go.
            if (!(m_registerMgr.IsSubkeyExist(RegistryHive.LocalMachine, REG_EASYTUNE_KEY)))
            {
                m_registerMgr.CreateSubKey(RegistryHive.LocalMachine, REG_EASYTUNE_KEY);
            }

            // Every new instance resets the flag to running, so a stop written by an earlier
            // session is cleared at startup. This write also guarantees the value exists, which
            // BeginNotification requires before it will watch.
            m_registerMgr.WriteDwordValue(RegistryHive.LocalMachine, REG_EASYTUNE_KEY, REG_CLOSE_NAME, VAL_STATUS_RUNNING);
        }

        ~AppCloseInfo()
        {
            Dispose(false);
        }

        /// <summary>
        ///  Build the WQL query that watches the close status value in the registry
        /// </summary>
        public void GetWqlSyntaxForRegisterKeyPath(out String pWqlSyntax)
        {
            //
            //          This query listens for some registry value changes.
            //          The details of the event, such as the new value, are placed into the TargetEvent property of the incoming event object.

            //          A WQL query of the following form is used to receive modification notifications for a static value.
            //
            //          SELECT * FROM RegistryValueChangeEvent WHERE
            //                      Hive = 'MyHive' AND
            //                      KeyPath = 'MyKeyPath' AND
            //                      ValueName = 'MyValueName'
            //
            //          If one need listen value under path "\\HKLM\SOFTWARE\NORRANO\ThermalConsole", "SOFTWARE\\\\NORRANO\\\\ThermalConsole" shall be passed in.
            if (!Environment.Is64BitOperatingSystem)
            {
                pWqlSyntax = string.Format("SELECT * FROM RegistryValueChangeEvent WHERE Hive='{0}' AND KeyPath='{1}' AND ValueName='{2}'", REG_WQL_HIV, REG_WQL_EASYTUNE_KEY, REG_CLOSE_NAME);
            }
            else // 64 bit Windows OS
            {
                // WOW64 redirects a 32-bit process's default-view access to HKLM\SOFTWARE into
                // Wow6432Node, so for that case the query names the redirected path.
                if (!Environment.Is64BitProcess)  //  32bit App in 64 bit environment
                {
                    pWqlSyntax = string.Format("SELECT * FROM RegistryValueChangeEvent WHERE Hive='{0}' AND KeyPath='{1}' AND ValueName='{2}'", REG_WQL_HIV, REG_WQL_EASYTUNE_KEY_WOW64, REG_CLOSE_NAME);
                }
                else
                {
                    // A 64-bit process on 64-bit Windows, like any process on 32-bit Windows, uses
                    // the unredirected path.
                    pWqlSyntax = string.Format("SELECT * FROM RegistryValueChangeEvent WHERE Hive='{0}' AND KeyPath='{1}' AND ValueName='{2}'", REG_WQL_HIV, REG_WQL_EASYTUNE_KEY, REG_CLOSE_NAME);
                }
            }
        }

        /// <summary>
        ///  Query close status infomation about current running EasyTuner Application
        /// </summary>
        public Boolean IsCloseStatus()
        {
            // These defaults give false if the read throws, so a missing key or value is reported
            // as running.
            Boolean bIsCloseStatus = false;
            UInt32  dwStatus = VAL_STATUS_RUNNING;
            try
            {
                m_registerMgr.ReadDwordValue(RegistryHive.LocalMachine, REG_EASYTUNE_KEY, REG_CLOSE_NAME, ref dwStatus);
                // Only an exact 1 counts as closed; for example, 0, 2 and 0xFFFFFFFF all return
                // false.
                bIsCloseStatus = (dwStatus == VAL_STATUS_STOP) ? true : false;
            }
            catch(Exception e)
            {
                Console.WriteLine(e.Message);
                // Ignore the exception as the registry value may not existed in system
                // Continue the remaining code
            }
            return bIsCloseStatus;
        }

        /// <summary>
        ///  Notify EasyTuner, if EasyTuner is closed. Because EasyTuner can run at background
        /// </summary>
        public void EnableCloseStatus(Boolean bEnable)
        {
            UInt32  dwStatus = VAL_STATUS_STOP;
            try
            {
                // true writes 1 (closed) and false writes 0 (running). When a watcher is active,
                // the write triggers HandleCloseStatusChangeEvent, which raises CloseStatusChanged
                // only in the 1 case.
                dwStatus = (bEnable == true) ? VAL_STATUS_STOP : VAL_STATUS_RUNNING;
                m_registerMgr = new RegistryKeyHandle();
                m_registerMgr.WriteDwordValue(RegistryHive.LocalMachine, REG_EASYTUNE_KEY, REG_CLOSE_NAME, dwStatus);
            }
            catch(Exception e)
            {
                Console.WriteLine(e.Message);
                // Ignore the exception as the registry value may not existed in system
                // Continue the remaining code
            }
        }

        /// <summary>
        /// Checks for the value name, not just the key; BeginNotification uses this as its gate
        /// before building a watcher.
        /// </summary>
        public Boolean IsRegisterKeyExist()
        {
            return m_registerMgr.IsValueNameExist(RegistryHive.LocalMachine, REG_EASYTUNE_KEY, REG_CLOSE_NAME);
        }

        #region " IDisposable Support "
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only an explicit Dispose stops the watcher; the finalizer passes false, so nothing is
        /// done on that path.
        /// </summary>
        protected virtual void Dispose(Boolean disposing)
        {
            if (disposing)
            {
                // Free other state (managed objects).
                TerminateNotification();
                if (null != m_closeStatusWatcher)
                {
                    m_closeStatusWatcher.EventArrived -= HandleCloseStatusChangeEvent;
                    m_closeStatusWatcher.Dispose();
                    m_closeStatusWatcher = null;
                }
            }
        }
        #endregion

        #region   --- Public functions ---
        /// <summary>
        /// Notify some actions are taking place or have taken place under HKLM\SOFTWARE\NORRANO\ThermalConsole
        /// 
        /// OffcialDocument
        /// http://msdn.microsoft.com/en-us/library/aa393049(VS.85).aspx
        /// 
        /// </summary>
        public void BeginNotification()
        {
            Boolean bIsRegistryExisted = false;
            // An existing watcher is simply restarted, because its query and handler were fixed
            // when it was first built.
            if (null != m_closeStatusWatcher)
            {
                m_closeStatusWatcher.Start();
                return;
            }

            try
            {
                String sWqlEvent = String.Empty;

                // 1st: Check if value existed
                bIsRegistryExisted = IsRegisterKeyExist();
                // Without the value there is nothing to watch, so no watcher is built and a later
                // call will try again.
                if(!bIsRegistryExisted)
                {
                    return;
                }

                // 2nd: Construct SQL query to monitor.
                GetWqlSyntaxForRegisterKeyPath(out sWqlEvent);
                WqlEventQuery wql = new WqlEventQuery(sWqlEvent);

                // 3rd: Subscribe SQL query event
                m_closeStatusWatcher = new ManagementEventWatcher(wql);
                Console.WriteLine("Waiting for an event...");
                // ManagementEventWatcher raises EventArrived on a WMI callback thread, so the
                // handler and CloseStatusChanged subscribers run off the caller's thread.
                m_closeStatusWatcher.EventArrived += new EventArrivedEventHandler(HandleCloseStatusChangeEvent);

                // 5th: start to watch
                m_closeStatusWatcher.Start();
            }
            catch (ManagementException)
            {
                // Ignore ManagementException exception as \SOFTWARE\\NORRANO\\ThermalConsole may not existed in new bios chip
                // Continue the remaining code
            }
        }
        
        /// <summary>
        /// Stops the watcher but keeps it, so BeginNotification can restart it; does nothing when
        /// no watcher was built.
        /// </summary>
        public void TerminateNotification()
        {
            if (null != m_closeStatusWatcher)
            {
                m_closeStatusWatcher.Stop();
            }
        }
        #endregion

        #region " Private functions "
        private void HandleCloseStatusChangeEvent(object sender, EventArrivedEventArgs e)
        {
            // With no subscriber attached, the change is dropped.
            CloseStatusChangedEventHandler handler = m_closeStatusChanged;
            if(null == handler)
            {
                return;
            }

            // Reads the flag fresh from the registry rather than from the event payload, so a
            // change back to running raises nothing.
            if(!IsCloseStatus())
            {
                //  Only send signal to Event Handler
                //  if EasyTuner notifies that it is closed
                return;
            }

            CloseStatusChangedEventArg infoArg = new CloseStatusChangedEventArg();
            // Reads the registry a second time, so the argument reflects the value at this moment;
            // given the check above, it is normally true.
            infoArg.bCloseStatus = IsCloseStatus();
            handler(sender, infoArg);
        }
        #endregion
    }
}
