/*
 * Stores three console preferences as DWORD flags under HKLM SOFTWARE\NORRANO\ThermalConsole:
 * restore fan settings after reboot, Celsius temperature unit, and debug mode, each 1 for on and 0
 * for off. Construction creates the key and writes defaults only for missing values (fan restore
 * 1, Celsius 1, debug 0), so existing choices survive. The Enable methods write a flag and let
 * exceptions reach the caller, while the Is methods read one and report false on any failure. For
 * the Celsius and debug flags, a Start notification method builds a WMI watcher once and forwards
 * its events to TemperatureUnitChanged or DebugModeChanged; the matching Stop method or Dispose
 * halts it.
 */
using System;
using System.Management;

using Microsoft.Win32;
using Norrano.WinRegistry;

namespace Norrano.EnvironemntControl.Preferences
{
    public class ThermalConsolePreferencesControl : IDisposable
    {
        #region --- Config name in registry ------
        /// <summary>
        /// Single-backslash path for the registry API; the WQL forms below double each backslash
        /// for the query's string literal.
        /// </summary>
        private const string REG_SUBKEY_THERMALCONSOLE              = @"SOFTWARE\NORRANO\ThermalConsole";
        private const string REG_ENABLE_FAN_CONFIG_NAME             = "EnableFanConfigAlwaysRunAfterReboot";
        private const string REG_ENABLE_TEMPERATURE_UNIT_CELSIUS    = "EnableTemperatureUnitCelsius";
        private const string REG_ENABLE_DEBUG_MODE                  = "EnableDebugMode";
        #endregion

        #region --- WMI query syntax  -------------
        private const string REG_WQL_HIV                                = @"HKEY_LOCAL_MACHINE";
        private const string REG_WQL_THERMALCONSOLE                     = @"SOFTWARE\\NORRANO\\ThermalConsole";
        /// <summary>
        /// Used only when a 32-bit process runs on 64-bit Windows, where WOW64 redirects
        /// HKLM\SOFTWARE access under Wow6432Node.
        /// </summary>
        private const string REG_WQL_THERMALCONSOLE_WOW64               = @"SOFTWARE\\Wow6432Node\\NORRANO\\ThermalConsole";
        #endregion

        #region --- Constant value ----------------
        // Enable/Disable flags
        private const UInt32    VAL_DISABLE_FLAG                        = 0;
        /// <summary>
        /// Readers compare against this exact value, so any stored value other than 1 reads back as
        /// disabled.
        /// </summary>
        private const UInt32    VAL_ENABLE_FLAG                         = 1;
        #endregion

        #region ---   Delegates . Events   ---
        /// <summary>
        /// Any number of handlers may attach, and attaching does not start watching:
        /// StartTemperatureUnitNotification must be called before they can fire.
        /// </summary>
        public event EventHandler TemperatureUnitChanged
        {
            add
            {
                m_temperatureUnitChanged += value;
            }

            remove
            {
                m_temperatureUnitChanged -= value;
            }
        }


        /// <summary>
        /// Same contract as TemperatureUnitChanged, but fed by the debug mode watcher and started
        /// by StartDebugModeNotification.
        /// </summary>
        public event EventHandler DebugModeChanged
        {
            add
            {
                m_debugModeChanged += value;
            }

            remove
            {
                m_debugModeChanged -= value;
            }
        }
        #endregion

        #region --- Global variable  --------------
        /// <summary>
        /// Created in InitObjects before InitConfigVariables uses it; every read and write goes
        /// through this one instance.
        /// </summary>
        private     RegistryKeyHandle           m_regKeyMgr                     = null;
        /// <summary>
        /// Handlers receive the WMI EventArrivedEventArgs passed as plain EventArgs, so they must
        /// cast it or call IsCelsiusTemperatureUnit to learn the new value.
        /// </summary>
        private EventHandler               m_temperatureUnitChanged    = null;
        private EventHandler               m_debugModeChanged          = null;
        /// <summary>
        /// Each watcher is built on the first Start call that reaches construction; afterwards it
        /// is only stopped and restarted until Dispose releases it.
        /// </summary>
        private ManagementEventWatcher      m_temperatureUnitWatcher        = null;
        private ManagementEventWatcher      m_debugModeWatcher              = null;
        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        public ThermalConsolePreferencesControl()
        {
            // Order matters here: InitConfigVariables uses m_regKeyMgr, which InitObjects creates.
            InitObjects();
            InitConfigVariables();
        }

        #region   --- Public functions ---

        /// <summary>
        /// Enable fan configuration automatically running if system has reboot
        /// </summary>
        public void EnableFanConfigAlwaysRunAfterReboot(Boolean bEnableFlag)
        {
            UInt32 bFlag = VAL_DISABLE_FLAG;
            try
            {
                // true stores 1 and false stores 0. Registry failures reach the caller, because
                // the catch rethrows them unchanged.
                bFlag = (bEnableFlag == true) ? VAL_ENABLE_FLAG: VAL_DISABLE_FLAG;
                m_regKeyMgr.WriteDwordValue(RegistryHive.LocalMachine, REG_SUBKEY_THERMALCONSOLE, REG_ENABLE_FAN_CONFIG_NAME, bFlag);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Enable current temperature unit is Celsius
        /// </summary>
        public void EnableCelsiusTemperatureUnit(Boolean bEnableFlag)
        {
            UInt32 bFlag = VAL_DISABLE_FLAG;
            try
            {
                bFlag = (bEnableFlag == true) ? VAL_ENABLE_FLAG : VAL_DISABLE_FLAG;
                // If the temperature watcher is running, this write is what raises
                // TemperatureUnitChanged.
                m_regKeyMgr.WriteDwordValue(RegistryHive.LocalMachine, REG_SUBKEY_THERMALCONSOLE, REG_ENABLE_TEMPERATURE_UNIT_CELSIUS, bFlag);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Check if Fan Configuration will be restored at the next system boot
        /// </summary>
        public Boolean IsFanConfigAlwaysRunAfterReboot()
        {
            // This initial value makes a failed read, such as a missing key or value, report
            // false.
            UInt32 dwIsEnableFlag   = VAL_DISABLE_FLAG;
            Boolean bFlag           = false;
            try
            {
                m_regKeyMgr.ReadDwordValue(RegistryHive.LocalMachine, REG_SUBKEY_THERMALCONSOLE, REG_ENABLE_FAN_CONFIG_NAME, ref dwIsEnableFlag);
                // Only an exact 1 means enabled; a stored 2, for example, reads as false even
                // though it is non-zero.
                bFlag = (dwIsEnableFlag == VAL_ENABLE_FLAG) ? true : false;
            }
            catch
            {
                // Ignore the exception as the registry value may not existed in system
                // Continue the remaining code
            }
            return bFlag;
        }

        /// <summary>
        /// Check if current temperature unit is Celsius
        /// </summary>
        public Boolean IsCelsiusTemperatureUnit()
        {
            UInt32 dwIsEnableFlag   = VAL_DISABLE_FLAG;
            Boolean bFlag           = false;
            try
            {
                m_regKeyMgr.ReadDwordValue(RegistryHive.LocalMachine, REG_SUBKEY_THERMALCONSOLE, REG_ENABLE_TEMPERATURE_UNIT_CELSIUS, ref dwIsEnableFlag);
                // Same rule as the fan flag: only 1 is Celsius, and anything else, including a
                // failed read, is reported as false.
                bFlag = (dwIsEnableFlag == VAL_ENABLE_FLAG) ? true : false;
            }
            catch
            {
                // Ignore the exception as the registry value may not existed in system
                // Continue the remaining code
            }
            return bFlag;
        }

        /// <summary>
        /// Stores 1 or 0 for debug mode, and errors propagate. While the debug watcher runs, this
        /// write raises DebugModeChanged.
        /// </summary>
        public void EnableDebugMode(Boolean bEnableFlag)
        {
            UInt32 bFlag = VAL_DISABLE_FLAG;
            try
            {
                bFlag = (bEnableFlag == true) ? VAL_ENABLE_FLAG : VAL_DISABLE_FLAG;
                m_regKeyMgr.WriteDwordValue(RegistryHive.LocalMachine, REG_SUBKEY_THERMALCONSOLE, REG_ENABLE_DEBUG_MODE, bFlag);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Returns true only when the stored DWORD is exactly 1; read failures give false.
        /// </summary>
        public Boolean IsDebugMode()
        {
            UInt32  dwIsEnableFlag = VAL_DISABLE_FLAG;
            Boolean bFlag           = false;
            try
            {
                m_regKeyMgr.ReadDwordValue(RegistryHive.LocalMachine, REG_SUBKEY_THERMALCONSOLE, REG_ENABLE_DEBUG_MODE, ref dwIsEnableFlag);
                bFlag = (dwIsEnableFlag == VAL_ENABLE_FLAG) ? true : false;
            }
            catch
            {
                // Ignore the exception as the registry value may not existed in system
                // Continue the remaining code
            }
            return bFlag;
        }

        /// <summary>
        ///  Notify some actions are taking place or have taken place under HKLM\SOFTWARE\NORRANO\ThermalConsole
        /// 
        ///  OffcialDocument
        ///  http://msdn.microsoft.com/en-us/library/aa393049(VS.85).aspx
        /// </summary>
        public Boolean StartTemperatureUnitNotification()
        {
            Boolean bSuccess        = false;
            Boolean bIsValueExisted = false;
            // A watcher from an earlier call is restarted and reported as success without
            // rechecking that the value still exists.
            if (null != m_temperatureUnitWatcher)
            {
                m_temperatureUnitWatcher.Start();
                bSuccess = true;
                return bSuccess;
            }

            try
            {
                String sWqlEvent = String.Empty;

                // 1st: Check if value existed
                bIsValueExisted = m_regKeyMgr.IsValueNameExist(  RegistryHive.LocalMachine, REG_SUBKEY_THERMALCONSOLE, REG_ENABLE_TEMPERATURE_UNIT_CELSIUS);
                // No value means no watcher is built; false is returned and a later call will try
                // again. InitConfigVariables writes this value at construction, so it is usually
                // present.
                if (!bIsValueExisted)
                {
                    return bSuccess;
                }

                // 2nd: Construct SQL query to monitor.
                RetrieveWqlSyntaxForRegisterKeyPath4TemperatureUnit(ref sWqlEvent);
                WqlEventQuery wql = new WqlEventQuery(sWqlEvent);

                // 3rd: Subscribe SQL query event
                m_temperatureUnitWatcher = new ManagementEventWatcher(wql);
                Console.WriteLine("Waiting for an event...");
                // The handler runs on a WMI callback thread, so TemperatureUnitChanged subscribers
                // are invoked off the caller's thread.
                m_temperatureUnitWatcher.EventArrived += new EventArrivedEventHandler(HandleTemperatureUnitChangeEvent);

                // 5th: start to watch
                m_temperatureUnitWatcher.Start();

                bSuccess = true;
            }
            catch
            {
                // Any exception from building or starting the watcher yields false. If Start
                // itself threw, the watcher field is already set, so the next call takes the
                // restart path above.
                bSuccess = false;
            }
            return bSuccess;
        }
        
        /// <summary>
        /// Stops the watcher without releasing it, so a later Start call can resume it; does
        /// nothing if no watcher was built.
        /// </summary>
        public void StopTemperatureUnitNotification()
        {
            if (null != m_temperatureUnitWatcher)
            {
                m_temperatureUnitWatcher.Stop();
            }
        }

        /// <summary>
        ///  Notify some actions are taking place or have taken place under HKLM\SOFTWARE\NORRANO\ThermalConsole
        /// 
        ///  OffcialDocument
        ///  http://msdn.microsoft.com/en-us/library/aa393049(VS.85).aspx
        /// </summary>
        public Boolean StartDebugModeNotification()
        {
            Boolean bSuccess        = false;
            Boolean bIsValueExisted = false;
            // Same restart shortcut as the temperature watcher, returning true without rechecking
            // the value.
            if (null != m_debugModeWatcher )
            {
                m_debugModeWatcher.Start();
                bSuccess = true;
                return bSuccess;
            }

            try
            {
                String sWqlEvent = String.Empty;
   
                // 1st: Check if value existed
                bIsValueExisted = m_regKeyMgr.IsValueNameExist(RegistryHive.LocalMachine, REG_SUBKEY_THERMALCONSOLE, REG_ENABLE_DEBUG_MODE);
                // When the debug value is missing, no watcher is built and false is returned.
                if (!bIsValueExisted)
                {
                    return bSuccess;
                }

                // 2nd: Construct SQL query to monitor.
                RetrieveWqlSyntaxForRegisterKeyPath4DebugMode(ref sWqlEvent);
                WqlEventQuery wql = new WqlEventQuery(sWqlEvent);

                // 3rd: Subscribe SQL query event
                m_debugModeWatcher  = new ManagementEventWatcher(wql);
                Console.WriteLine("Waiting for an event...");
                m_debugModeWatcher.EventArrived += new EventArrivedEventHandler(HandleDebugModeChangeEvent);

                // 5th: start to watch
                m_debugModeWatcher.Start();

                bSuccess = true;
            }
            catch
            {
                // As with the temperature watcher, a failure in Start leaves the field set, so the
                // next call restarts that watcher.
                bSuccess = false;
            }
            return bSuccess;
        }

        public void StopDebugModeNotification()
        {
            if (null != m_debugModeWatcher)
            {
                m_debugModeWatcher.Stop();
            }
        }
        #endregion

        #region " IDisposable Support "

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The class has no finalizer, so an explicit Dispose is the only place it stops its
        /// watchers.
        /// </summary>
        protected virtual void Dispose(Boolean disposing)
        {
            if (disposing)
            {
                // Free other state (managed objects).
                StopTemperatureUnitNotification();
                StopDebugModeNotification();
                if (null != m_temperatureUnitWatcher)
                {
                    m_temperatureUnitWatcher.Dispose();
                    m_temperatureUnitWatcher = null;
                }
                if (null != m_debugModeWatcher)
                {
                    m_debugModeWatcher.Dispose();
                    m_debugModeWatcher = null;
                }
            }
        }
        #endregion

        #region " Private functions "
        private void InitObjects()
        {
            // Keeps an existing helper if this method is ever called a second time.
            if (null == m_regKeyMgr)
            {
                m_regKeyMgr = new RegistryKeyHandle();
            }
        }

        private void InitConfigVariables()
        {
            Boolean bValueExisted = false;
            try
            {
                // Create the key first so the value writes below succeed.
                bValueExisted = m_regKeyMgr.IsSubkeyExist(RegistryHive.LocalMachine, REG_SUBKEY_THERMALCONSOLE);
                if (!bValueExisted)
                {
                    m_regKeyMgr.CreateSubKey(RegistryHive.LocalMachine, REG_SUBKEY_THERMALCONSOLE);
                }

                // Each value is written only when absent, so a saved choice is never overwritten
                // by its default.
                bValueExisted = m_regKeyMgr.IsValueNameExist(RegistryHive.LocalMachine, REG_SUBKEY_THERMALCONSOLE, REG_ENABLE_FAN_CONFIG_NAME);
                if (!bValueExisted)
                {
                    // Default: restore fan settings after reboot (1).
                    m_regKeyMgr.WriteDwordValue(RegistryHive.LocalMachine, REG_SUBKEY_THERMALCONSOLE, REG_ENABLE_FAN_CONFIG_NAME, VAL_ENABLE_FLAG);
                }

                bValueExisted = m_regKeyMgr.IsValueNameExist(RegistryHive.LocalMachine, REG_SUBKEY_THERMALCONSOLE, REG_ENABLE_TEMPERATURE_UNIT_CELSIUS);
                if (!bValueExisted)
                {
                    // Default: Celsius unit (1).
                    m_regKeyMgr.WriteDwordValue(RegistryHive.LocalMachine, REG_SUBKEY_THERMALCONSOLE, REG_ENABLE_TEMPERATURE_UNIT_CELSIUS, VAL_ENABLE_FLAG);
                }

                bValueExisted = m_regKeyMgr.IsValueNameExist(RegistryHive.LocalMachine, REG_SUBKEY_THERMALCONSOLE, REG_ENABLE_DEBUG_MODE);
                if (!bValueExisted)
                {
                    // Default: debug mode off (0).
                    m_regKeyMgr.WriteDwordValue(RegistryHive.LocalMachine, REG_SUBKEY_THERMALCONSOLE, REG_ENABLE_DEBUG_MODE, VAL_DISABLE_FLAG);
                }
            }
            catch (Exception)
            {
                // Failures propagate out of the constructor, so no instance is created when the
                // key or its defaults cannot be prepared.
                throw;
            }
        }

        /// <summary>
        ///  Build the WQL query that watches the temperature unit value in the registry
        /// </summary>
        private void RetrieveWqlSyntaxForRegisterKeyPath4TemperatureUnit(ref String pWqlSyntax)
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
                pWqlSyntax = String.Format("SELECT * FROM RegistryValueChangeEvent WHERE Hive='{0}' AND KeyPath='{1}' AND ValueName='{2}'", REG_WQL_HIV, REG_WQL_THERMALCONSOLE, REG_ENABLE_TEMPERATURE_UNIT_CELSIUS);
            }
            else // 64 bit Windows OS
            {
                // A 32-bit process on 64-bit Windows watches the Wow6432Node path; every other
                // combination uses the native path.
                if (!Environment.Is64BitProcess)  //  32bit App in 64 bit environment
                {
                    pWqlSyntax = String.Format("SELECT * FROM RegistryValueChangeEvent WHERE Hive='{0}' AND KeyPath='{1}' AND ValueName='{2}'", REG_WQL_HIV, REG_WQL_THERMALCONSOLE_WOW64, REG_ENABLE_TEMPERATURE_UNIT_CELSIUS);
                }
                else
                {
                    pWqlSyntax = String.Format("SELECT * FROM RegistryValueChangeEvent WHERE Hive='{0}' AND KeyPath='{1}' AND ValueName='{2}'", REG_WQL_HIV, REG_WQL_THERMALCONSOLE, REG_ENABLE_TEMPERATURE_UNIT_CELSIUS);
                }
            }
        }

        /// <summary>
        ///  Build the WQL query that watches the debug mode value in the registry
        /// </summary>
        private void RetrieveWqlSyntaxForRegisterKeyPath4DebugMode(ref String pWqlSyntax)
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
                pWqlSyntax = String.Format("SELECT * FROM RegistryValueChangeEvent WHERE Hive='{0}' AND KeyPath='{1}' AND ValueName='{2}'", REG_WQL_HIV, REG_WQL_THERMALCONSOLE, REG_ENABLE_DEBUG_MODE);
            }
            else // 64 bit Windows OS
            {
                // Same bitness rule as the temperature query, applied to the debug mode value.
                if (!Environment.Is64BitProcess)  //  32bit App in 64 bit environment
                {
                    pWqlSyntax = String.Format("SELECT * FROM RegistryValueChangeEvent WHERE Hive='{0}' AND KeyPath='{1}' AND ValueName='{2}'", REG_WQL_HIV, REG_WQL_THERMALCONSOLE_WOW64, REG_ENABLE_DEBUG_MODE);
                }
                else
                {
                    pWqlSyntax = String.Format("SELECT * FROM RegistryValueChangeEvent WHERE Hive='{0}' AND KeyPath='{1}' AND ValueName='{2}'", REG_WQL_HIV, REG_WQL_THERMALCONSOLE, REG_ENABLE_DEBUG_MODE);
                }
            }
        }

        /// <summary>
        /// Forwards the WMI event with its original sender, the watcher, and its
        /// EventArrivedEventArgs; the registry is not reread here.
        /// </summary>
        private void HandleTemperatureUnitChangeEvent(Object sender, EventArrivedEventArgs e)
        {
            EventHandler handler = m_temperatureUnitChanged;
            if(null == handler)
            {
                return;
            }

            handler(sender, e);
        }

        /// <summary>
        /// Forwards debug mode changes the same way, without checking the new value.
        /// </summary>
        private void HandleDebugModeChangeEvent(Object sender, EventArrivedEventArgs e)
        {
            EventHandler handler = m_debugModeChanged;
            if(null == handler)
            {
                return;
            }

            handler(sender, e);
        }
        #endregion
    }
}
