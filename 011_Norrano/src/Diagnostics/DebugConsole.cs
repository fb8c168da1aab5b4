using System;
using System.Diagnostics;

namespace Norrano.Diagnostics
{
    /// <summary>
    /// Writes diagnostic messages to the attached debugger and trace listeners.
    /// </summary>
    public static class DebugConsole
    {
        /// <summary>
        /// Writes a message followed by a line terminator.
        /// </summary>
        /// <param name="message">The message to write.</param>
        public static void WriteLine(string message)
        {
            Trace.WriteLine(message);
        }
    }
}
