using System;
using System.Collections.Generic;
using Norrano.EasyTune.Common;
using Norrano.EasyTune.Common.Overclock.Voltage;
using Norrano.EasyTune.Overclock;

namespace Norrano.Engine.EasyTune.Overclock
{
    /// <summary>
    /// The engine's PowerProtectionControl, which tells its listeners when it applied items.
    /// </summary>
    public class PowerProtectionControlModule : PowerProtectionControl
    {
        #region Events

        public event EventHandler Changed;

        #endregion

        #region Public Methods

        /// <summary>
        /// Applies the entries as PowerProtectionControl does, then raises Changed.
        /// </summary>
        public new void SetData(PowerProtectionTypes type, ref List<SaveTunningConfigData> pDatas)
        {
            base.SetData(type, ref pDatas);

            if (Changed != null)
            {
                Changed(this, EventArgs.Empty);
            }
        }

        #endregion
    }
}
