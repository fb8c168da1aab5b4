using System;
using Microsoft.Win32;
using Norrano.WinRegistry;

namespace Norrano.EasyTune.AutoTuning
{
    /// <summary>
    /// Which program applies overclock settings now, and the path of the profile to apply after a
    /// reboot, kept in the registry for the programs that run at start (ATU, SmiInfo) and the one
    /// that exports the profile (ETCall).
    /// </summary>
    public class AutoOverclockStatus
    {
        #region Constants

        private const string REG_SUBKEY_EASYTUNE = @"SOFTWARE\NORRANO\EasyTune";
        private const string REG_OVERCLOCK_STATUS = "AutoOverclockStatus";
        private const string REG_OVERCLOCK_PROFILE_PATH = "OCProfilePath";

        #endregion

        #region Variables

        private RegistryKeyHandle m_registryMgr = new RegistryKeyHandle();

        #endregion

        #region Public Methods

        public AutoOverclockState Read()
        {
            UInt32 state = (UInt32)AutoOverclockState.None;

            m_registryMgr.ReadDwordValue(RegistryHive.LocalMachine, REG_SUBKEY_EASYTUNE, REG_OVERCLOCK_STATUS, ref state);
            return (AutoOverclockState)state;
        }

        public void Write(AutoOverclockState state)
        {
            m_registryMgr.WriteDwordValue(RegistryHive.LocalMachine, REG_SUBKEY_EASYTUNE, REG_OVERCLOCK_STATUS, (UInt32)state);
        }

        /// <summary>
        /// Empty when no path was written.
        /// </summary>
        public void ReadOCProfilePath(ref string pFilePath)
        {
            m_registryMgr.ReadStringValue(RegistryHive.LocalMachine, REG_SUBKEY_EASYTUNE, REG_OVERCLOCK_PROFILE_PATH, out pFilePath);
        }

        public void WriteOCProfilePath(string filePath)
        {
            m_registryMgr.WriteStringValue(RegistryHive.LocalMachine, REG_SUBKEY_EASYTUNE, REG_OVERCLOCK_PROFILE_PATH, filePath);
        }

        #endregion
    }

    /// <summary>
    /// ATU's view of the same status and profile path.
    /// </summary>
    public class AtuOverclockStatus : AutoOverclockStatus
    {
        public new AtuOverclockState Read()
        {
            return (AtuOverclockState)base.Read();
        }

        public void Write(AtuOverclockState state)
        {
            Write((AutoOverclockState)state);
        }
    }

    /// <summary>
    /// What the automatic tuning is asked to do.
    /// </summary>
    public class RegAutoTuningStatus
    {
        private const string REG_SUBKEY_EASYTUNE = @"SOFTWARE\NORRANO\EasyTune";
        private const string REG_AUTOTUNING_STATUS = "AutoTuningStatus";

        public void SetStatus(AutoTuningStatus status)
        {
            new RegistryKeyHandle().WriteDwordValue(RegistryHive.LocalMachine, REG_SUBKEY_EASYTUNE, REG_AUTOTUNING_STATUS, (UInt32)status);
        }
    }
}
