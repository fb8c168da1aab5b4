/*
 * Reads and writes registry values by hive, subkey path and value name, in the 32-bit view unless
 * another view is given. Writes create the subkey when it is missing. A read of a missing key or
 * value leaves a DWORD unchanged and gives an empty string.
 */
using System;

using Microsoft.Win32;

namespace Norrano.WinRegistry
{
    public class RegistryKeyHandle
    {
        #region FIELD VARS
        private RegistryView m_view;
        #endregion

        #region CONSTRUCTORS
        public RegistryKeyHandle()
            : this(RegistryView.Registry32)
        {
        }

        public RegistryKeyHandle(RegistryView view)
        {
            m_view = view;
        }
        #endregion

        #region PUBLIC METHODS
        public Boolean IsSubkeyExist(RegistryHive hive, String subkey)
        {
            using (RegistryKey key = OpenSubKey(hive, subkey, false))
            {
                return key != null;
            }
        }

        public void CreateSubKey(RegistryHive hive, String subkey)
        {
            OpenSubKey(hive, subkey, true).Dispose();
        }

        public Boolean IsValueNameExist(RegistryHive hive, String subkey, String valueName)
        {
            using (RegistryKey key = OpenSubKey(hive, subkey, false))
            {
                return key != null && key.GetValue(valueName) != null;
            }
        }

        public void ReadDwordValue(RegistryHive hive, String subkey, String valueName, ref UInt32 pValue)
        {
            using (RegistryKey key = OpenSubKey(hive, subkey, false))
            {
                Object value = (key == null) ? null : key.GetValue(valueName);
                if (value != null)
                {
                    pValue = unchecked((UInt32)(Int32)value);
                }
            }
        }

        public void WriteDwordValue(RegistryHive hive, String subkey, String valueName, UInt32 newValue)
        {
            using (RegistryKey key = OpenSubKey(hive, subkey, true))
            {
                key.SetValue(valueName, unchecked((Int32)newValue), RegistryValueKind.DWord);
            }
        }

        public void ReadStringValue(RegistryHive hive, String subkey, String valueName, out String pValue)
        {
            using (RegistryKey key = OpenSubKey(hive, subkey, false))
            {
                pValue = ((key == null) ? null : key.GetValue(valueName) as String) ?? String.Empty;
            }
        }

        public void WriteStringValue(RegistryHive hive, String subkey, String valueName, String newValue)
        {
            using (RegistryKey key = OpenSubKey(hive, subkey, true))
            {
                key.SetValue(valueName, newValue, RegistryValueKind.String);
            }
        }
        #endregion

        #region PRIVATE METHODS
        /// <summary>
        /// The subkey, created when bWritable is set; null when it is missing and not writable.
        /// </summary>
        private RegistryKey OpenSubKey(RegistryHive hive, String subkey, Boolean bWritable)
        {
            using (RegistryKey baseKey = RegistryKey.OpenBaseKey(hive, m_view))
            {
                return bWritable ? baseKey.CreateSubKey(subkey) : baseKey.OpenSubKey(subkey);
            }
        }
        #endregion
    }
}
