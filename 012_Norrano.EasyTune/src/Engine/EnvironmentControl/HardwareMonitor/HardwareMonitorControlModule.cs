using System;
using Norrano.EnvironemntControl.HwMonitor;

namespace Norrano.Engine.EnvironmentControl.HardwareMonitor
{
    /// <summary>
    /// The engine's HardwareMonitorControl.
    /// </summary>
    public class HardwareMonitorControlModule : HardwareMonitorControl, IDisposable
    {
        #region Public Methods

        /// <summary>
        /// The module holds no handle of its own: each call reads the sensors anew.
        /// </summary>
        public void Dispose()
        {
        }

        #endregion
    }
}
