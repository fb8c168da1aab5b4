using System;
using System.Collections.Generic;
using Norrano.EasyFunctions;
using Norrano.EasyTune.Overclock;

namespace Norrano.Engine.EasyTune.Overclock
{
    /// <summary>
    /// The engine's OverclockAdvancedControl: the same groups of BIOS tuning items, and whether the
    /// BIOS offers tuning items at all.
    /// </summary>
    public class OverclockAdvancedControlModule : OverclockAdvancedControl, IDisposable
    {
        #region Properties

        public bool IsSupported
        {
            get
            {
                List<EasySetupDeviceDescription> descriptions = new List<EasySetupDeviceDescription>();

                new EasySetupComWrapper().GetCurrentValue(ref descriptions);
                return descriptions.Count > 0;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// The module holds no handle of its own: each call reads the device anew.
        /// </summary>
        public void Dispose()
        {
        }

        #endregion
    }
}
