using System;
using System.Collections.Generic;

using Norrano.EnvironemntControl.Sensor;

namespace Norrano.EnvironemntControl.CoolingDevice.Fan
{
    /// <summary>
    /// System smart fan mode 1,2,3,4
    /// </summary>
    public enum SmartFanLevels
    {
        Unknow = 0,
        Silent = 1,
        Standard = 2,
        Performance = 3,
        Extreme = 4
    }
    /// <summary>
    /// The possible fan control interface for smart fan mode setting
    /// </summary>
    public interface IFanControl
    {
        /// <summary>
        /// Sets the protect value.
        /// </summary>
        /// <param name="fanCtrlIndex">Index of the fan control.</param>
        /// <param name="newFanConfig">The new fan config.</param>
        void SetProtectValue(Int32 fanCtrlIndex, ref SmartFanConfig newFanConfig);
        /// <summary>
        /// Sets the protect value.
        /// </summary>
        /// <param name="fanCtrlIndex">Index of the fan control.</param>
        /// <param name="newFanConfig">The new fan config.</param>
        /// <param name="slopeIndex">Index of the slope.</param>
        void SetProtectValue(Int32 fanCtrlIndex, ref SmartFanConfig newFanConfig, Int32 slopeIndex);
        /// <summary>
        /// Sets the protect value.
        /// </summary>
        /// <param name="fanCtrlIndex">Index of the fan control.</param>
        /// <param name="bCalibrateMode">if set to <c>true</c> [b calibrate mode].</param>
        /// <param name="newFanConfig">The new fan config.</param>
        void SetProtectValue(Int32 fanCtrlIndex, Boolean bCalibrateMode, ref SmartFanConfig newFanConfig);
        /// <summary>
        /// Sets the protect value.
        /// </summary>
        /// <param name="fanCtrlIndex">Index of the fan control.</param>
        /// <param name="fanConfig">The fan config.</param>
        void SetProtectValue(Int32 fanCtrlIndex, ref SmartGuardianFanConfig fanConfig);

        /// <summary>
        /// Gets the protect value.
        /// </summary>
        /// <param name="fanCtrlIndex">Index of the fan control.</param>
        /// <param name="pSmartFanConfig">The p smart fan config.</param>
        void GetProtectValue(Int32 fanCtrlIndex, ref SmartFanConfig pSmartFanConfig);
        /// <summary>
        /// Gets the protect value.
        /// </summary>
        /// <param name="fanCtrlIndex">Index of the fan control.</param>
        /// <param name="pSmartGuardianFanConfigs">The p smart guardian fan configs.</param>
        void GetProtectValue(Int32 fanCtrlIndex, ref System.Collections.Generic.List<SmartGuardianFanConfig> pSmartGuardianFanConfigs);
        /// <summary>
        /// Gets the protect value.
        /// </summary>
        /// <param name="fanCtrlIndex">Index of the fan control.</param>
        /// <param name="pSmartGuardianFanConfig">The p smart guardian fan config.</param>
        void GetProtectValue(Int32 fanCtrlIndex, ref SmartGuardianFanConfig pSmartGuardianFanConfig);
    }
}
