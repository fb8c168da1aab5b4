using System;
using Norrano.EnvironemntControl.Sensor;

namespace Norrano.EnvironemntControl.CoolingDevice.Fan
{
    public interface IFanHardwareMonitor
    {
        void GetCpuFanSpeed(out Single fanSpeed);
        /// <summary>
        /// Gets the fan speed.
        /// </summary>
        /// <param name="fanIndex">Index of the fan.</param>
        /// <param name="fanSpeed">The fan speed.</param>
        void GetFanSpeed(Int32 fanIndex, out Single fanSpeed);
        /// <summary>
        /// Gets the fan speed.
        /// </summary>
        /// <param name="fanIndex">Index of the fan.</param>
        /// <param name="bSwitchFanIndex">if set to <c>true</c> [b switch fan index].</param>
        /// <param name="fanSpeed">The fan speed.</param>
        void GetFanSpeed(Int32 fanIndex, Boolean bSwitchFanIndex, out Single fanSpeed);
        /// <summary>
        /// Gets the fan display name.
        /// </summary>
        /// <param name="fanIndex">Index of the fan.</param>
        /// <param name="displayName">The display name.</param>
        void GetDisplayName(Int32 fanIndex, out String displayName);
        /// <summary>
        /// Gets the name of the fan control display.
        /// </summary>
        /// <param name="fanCtrlIndex">Index of the fan control.</param>
        /// <param name="displayName">The display name.</param>
        void GetFanControlDisplayName(Int32 fanCtrlIndex, out String displayName);
    }
}
