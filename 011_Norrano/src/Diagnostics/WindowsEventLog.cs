using System;
using System.Diagnostics;

namespace Norrano.Diagnostics
{
    /// <summary>
    /// Writes entries to the Windows Application event log, under the running program's name.
    /// </summary>
    public class WindowsEventLog
    {
        #region CONSTANTS
        private const String STR_LOG_NAME = "Application";
        #endregion

        #region PUBLIC METHODS
        /// <summary>
        /// Writes the message as an entry of the type; the program's source is registered on the
        /// first entry.
        /// </summary>
        public void Write(String message, EventLogEntryType entryType)
        {
            using (EventLog log = new EventLog(STR_LOG_NAME))
            {
                log.Source = Process.GetCurrentProcess().ProcessName;
                log.WriteEntry(message, entryType);
            }
        }
        #endregion
    }
}
