using System;

namespace Norrano.EnvironemntControl.Preferences
{
    /// <summary>
    /// Carries the close-status flag with AppCloseInfo.CloseStatusChanged.
    /// </summary>
    public class CloseStatusChangedEventArg : EventArgs
    {
        /// <summary>
        /// True when the console has been closed.
        /// </summary>
        public Boolean bCloseStatus { get; set; }
    }
}
