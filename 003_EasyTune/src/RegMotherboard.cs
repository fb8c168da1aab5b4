/*
 * Loads the motherboard model and BIOS version strings from HKLM\SOFTWARE\NORRANO\EasyTune once,
 * in the constructor, through RegistryKeyHandle.ReadStringValue, and exposes them as settable
 * properties. Any exception is logged as a warning and swallowed, so construction never fails on a
 * read error.
 */
using System;
using System.Diagnostics;
using Microsoft.Win32;
using Norrano.WinRegistry;

namespace EasyTune
{
    class RegMotherboard
    {
        #region Constants.

        /// <summary>
        /// When declaring the REG_SUBKEY_EASYTUNE, can use two of the ' \' to descript it.
        /// </summary>
	    private const string REG_SUBKEY_EASYTUNE = @"SOFTWARE\NORRANO\EasyTune";

        /// <summary>
        /// Easytune storage key names.
        /// </summary>
        private const string REG_MB_VERSION_NAME = "MotherboardBiosVersion";
        private const string REG_MB_MODEL_NAME = "MotherboardModel";

        #endregion

        #region Constructors

        public RegMotherboard()
        {
            var rm =new RegistryKeyHandle();
            // The reads run in order. If the BIOS read throws, both properties stay null; if only
            // the model read throws, BiosVersion is set and Model stays null.
            try
            {
                // read BIOS version value
                string m_sbios;
                rm.ReadStringValue(RegistryHive.LocalMachine, REG_SUBKEY_EASYTUNE, REG_MB_VERSION_NAME,out m_sbios);
                this.BiosVersion = m_sbios;

                // read Model name
                string m_mbModel;
                rm.ReadStringValue(RegistryHive.LocalMachine, REG_SUBKEY_EASYTUNE, REG_MB_MODEL_NAME, out m_mbModel);
                this.Model = m_mbModel;
            }
            catch (Exception ex)
            {
                Norrano.Diagnostics.DebugConsole.WriteLine(ex, EventLogEntryType.Warning);
            }
        }
        #endregion

        #region Property
        public string Model { get; set; }
        public string BiosVersion { get; set; }
        #endregion
    }
}
