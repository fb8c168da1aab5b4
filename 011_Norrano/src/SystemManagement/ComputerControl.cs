using System;

using Norrano.NativeAPI;

namespace Norrano.SystemManagement
{
    /// <summary>
    /// Restarts the computer.
    /// </summary>
    public class ComputerControl
    {
        private const UInt32 EWX_REBOOT = 0x02;
        private const UInt32 EWX_FORCE = 0x04;

        /// <summary>
        /// bForce closes the running programs without asking them.
        /// </summary>
        public void Reboot(Boolean bForce = false)
        {
            NativeUser32Api.ExitWindowsEx(EWX_REBOOT | (bForce ? EWX_FORCE : 0), 0);
        }
    }
}
