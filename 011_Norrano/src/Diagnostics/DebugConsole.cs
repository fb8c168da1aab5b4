using System;
using System.Diagnostics;

namespace Norrano.Diagnostics
{
    /// <summary>
    /// Writes diagnostic messages to the attached debugger and trace listeners.
    /// </summary>
    public static class DebugConsole
    {
        public static void WriteLine(string message)
        {
            Trace.WriteLine(message);
        }

        /// <summary>
        /// Writes an exception, after the severity of its event log entry.
        /// </summary>
        public static void WriteLine(Exception exception, EventLogEntryType entryType)
        {
            Trace.WriteLine(String.Format("{0}: {1}", entryType, exception));
        }
    }
}
