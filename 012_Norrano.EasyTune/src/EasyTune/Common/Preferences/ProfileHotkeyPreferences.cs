/*
 * Opens one registry key at construction and keeps it until Dispose. Every read and write then
 * goes straight to that key with nothing cached, so values written by another process show on the
 * next read. Slot combinations are stored under names built from the slot number. The exported
 * profile and its combination are a separate pair of values, and missing values read as zero or
 * empty.
 */
using System;
using System.IO;
using Microsoft.Win32;
using Norrano.SystemManagement;

namespace Norrano.EasyTune.Common.Preferences
{
    /// <summary>
    /// The profile hotkeys that EasyTuneHotkeyd.exe watches, kept under
    /// HKLM\SOFTWARE\NORRANO\EasyTune\ProfileHotkey: whether they are on, the key combination of
    /// each profile slot, and one exported profile with its combination. ConfigNow is set while a
    /// program writes them. The key stays open until Dispose.
    /// </summary>
    public class ProfileHotkeyPreferences : IDisposable
    {
        #region Constants

        private const string REG_SUBKEY_PROFILE_HOTKEY = @"SOFTWARE\NORRANO\EasyTune\ProfileHotkey";
        private const string REG_ENABLE = "Enable";
        private const string REG_CONFIG_NOW = "ConfigNow";
        private const string REG_PROFILE_SLOT = "Profile{0}";
        private const string REG_EXTERNAL_PROFILE = "ExternalProfile";
        private const string REG_EXTERNAL_PROFILE_HOTKEY = "ExternalProfileHotkey";
        private const string STR_PROFILE_FOLDER_NAME = "Profile";

        #endregion

        #region Variables

        private RegistryKey m_key;

        #endregion

        public ProfileHotkeyPreferences()
        {
            // Registry32 selects the 32-bit view, so on 64-bit Windows both 32-bit and 64-bit
            // programs reach the same key.
            using (RegistryKey baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
            {
                // CreateSubKey opens the key writable and creates it when absent; m_key is its own
                // handle, so disposing the base key here leaves it open.
                m_key = baseKey.CreateSubKey(REG_SUBKEY_PROFILE_HOTKEY);
            }
        }

        #region Properties

        public int MaxCount
        {
            // Slots run from 1 to this value, so there are two.
            get { return (int)EnumProfileSlotNumber.ProfileSlot02; }
        }

        /// <summary>
        /// The folder of the exported profiles.
        /// </summary>
        public string ExternalProfilePath
        {
            get { return Path.Combine(WorkingDirectory.GetCurrentDirectory(true), STR_PROFILE_FOLDER_NAME); }
        }

        #endregion

        #region Public Methods

        public bool IsEnable()
        {
            // A missing value counts as 0, so hotkeys stay off until Enable(true) writes 1.
            return (int)m_key.GetValue(REG_ENABLE, 0) == 1;
        }

        public void Enable(bool bEnable)
        {
            m_key.SetValue(REG_ENABLE, bEnable ? 1 : 0, RegistryValueKind.DWord);
        }

        public void EnableConfigNow(bool bEnable)
        {
            m_key.SetValue(REG_CONFIG_NOW, bEnable ? 1 : 0, RegistryValueKind.DWord);
        }

        public void Read(int profileSlot, out string pKeyCombinationText)
        {
            // Slot 1 reads the value named Profile1; an unset slot gives an empty string.
            pKeyCombinationText = (string)m_key.GetValue(String.Format(REG_PROFILE_SLOT, profileSlot), String.Empty);
        }

        public void Write(int profileSlot, string keyCombinationText)
        {
            // A null combination is stored as an empty string, which reads back the same as an
            // unset slot.
            m_key.SetValue(String.Format(REG_PROFILE_SLOT, profileSlot), keyCombinationText ?? String.Empty, RegistryValueKind.String);
        }

        /// <summary>
        /// The exported profile (its file name under ExternalProfilePath) and its key combination.
        /// </summary>
        public void ReadExternalProfile(out string pExternalTag, out string pKeyCombinationText)
        {
            pExternalTag = (string)m_key.GetValue(REG_EXTERNAL_PROFILE, String.Empty);
            pKeyCombinationText = (string)m_key.GetValue(REG_EXTERNAL_PROFILE_HOTKEY, String.Empty);
        }

        public void Write(string externalTag, string keyCombinationText)
        {
            m_key.SetValue(REG_EXTERNAL_PROFILE, externalTag, RegistryValueKind.String);
            m_key.SetValue(REG_EXTERNAL_PROFILE_HOTKEY, keyCombinationText ?? String.Empty, RegistryValueKind.String);
        }

        public void DeleteExternalProfiles()
        {
            // Passing false makes an absent value no error, so this can run when nothing was
            // exported.
            m_key.DeleteValue(REG_EXTERNAL_PROFILE, false);
            m_key.DeleteValue(REG_EXTERNAL_PROFILE_HOTKEY, false);
        }

        public void Dispose()
        {
            // Closes the key opened in the constructor.
            m_key.Dispose();
        }

        #endregion
    }
}
