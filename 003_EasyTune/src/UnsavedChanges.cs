/*
 * Stores two on/off flags, one marking that tuning settings were changed and one marking that they
 * were saved, as DWORD values under a fixed key in the 32-bit view of HKEY_LOCAL_MACHINE. The
 * constructor makes sure both values exist, and the public getters and setters pass straight
 * through to private helpers that reopen the key on every call and convert between bool and a
 * stored 0 or 1. Every helper opens the key with CreateSubKey, so even a read creates the key if
 * it is absent. Nothing is cached, so each call sees whatever another process last wrote to the
 * same values.
 */
using System;
using System.Linq;
using System.Management;
using System.Windows;

namespace EasyTune
{
    class UnsavedChanges
    {
        // Unsaved Changes Configuration Registry Operation
        private const string REG_SUBKEY_EASY_TUNE = @"SOFTWARE\NORRANO\EasyTune";
        private const string REG_WQL_HIV = @"HKEY_LOCAL_MACHINE";
        private const string REG_WQL_EASY_TUNE_KEY = @"SOFTWARE\\NORRANO\\EasyTune";
        private const string REG_CONFIGURE_CHANGE_FLAG = @"ConfigureChangeFlag";
        private const string REG_CONFIGURE_SAVE_FLAG = @"ConfigureSaveFlag";
        /// <summary>
        /// Only 0 and 1 are ever written here; reads count any stored number other than exactly 1
        /// as false.
        /// </summary>
        private const int VAL_FLAG_ENABLE = 1;
        private const int VAL_FLAG_DISABLE = 0;

        /// <summary>
        /// If either value is missing, both are rewritten as 0, so an existing flag is reset too:
        /// with ConfigureChangeFlag at 1 and ConfigureSaveFlag absent, both end up as 0.
        /// </summary>
        public UnsavedChanges()
        {
            if (!IsKeyExist())
            {
                CreateUnsavedChangesKey();
            }  
        }

        /// <summary>
        /// True only when both values are present; a key holding just one of them counts as
        /// missing.
        /// </summary>
        public bool FileExists
        {
            get { return IsKeyExist(); }
        }

        /// <summary>
        /// The existence check matters because DeleteUnsavedChangesKey throws when a value is
        /// absent.
        /// </summary>
        public void DeleteFile()
        {
            if (IsKeyExist())
            {
                DeleteUnsavedChangesKey();
            }
        }
        
        /// <summary>
        /// Writes both flags, creating either value if needed; see UpdateFlags for the write order.
        /// </summary>
        public void SetFlags( Boolean bDataChanges, Boolean bSaveChanges)
        {
            try
            {
                UpdateFlags(bDataChanges, bSaveChanges);
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Yields false for both flags, without creating anything, when either value is missing.
        /// </summary>
        public void GetFlags(out Boolean bDataChanges, out Boolean bSaveChanges)
        {
            try
            {
                RetieveFlags(out bDataChanges, out bSaveChanges);
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Unlike GetFlags, this creates a missing ConfigureChangeFlag as 0 and reports false.
        /// </summary>
        public void GetChangeFlag(out Boolean bDataChanges)
        {
            try
            {
                RetieveChangeFlag(out bDataChanges);
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        public void SetChangeFlag(Boolean bDataChanges)
        {
            try
            {
                UpdateChangeFlag(bDataChanges);
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Creates a missing ConfigureSaveFlag as 0 and reports false, like GetChangeFlag.
        /// </summary>
        public void GetSaveFlag(out Boolean bSaveChanges )
        {
            try
            {
                RetrieveSaveFlag(out bSaveChanges);
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        public void SetSaveFlag(Boolean bSaveChanges)
        {
            try
            {
                UpdateSaveFlag(bSaveChanges);
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Checks the change flag first and stops at the first missing value, so the save flag is
        /// only looked up when the change flag exists.
        /// </summary>
        private Boolean IsKeyExist()
        {
            Boolean bValue = false;

            bValue = IsKeyExist(REG_CONFIGURE_CHANGE_FLAG);
            if (!bValue) return bValue;

            bValue = IsKeyExist(REG_CONFIGURE_SAVE_FLAG);
            if (!bValue) return bValue;

            return bValue;
        }


        /// <summary>
        /// Checking the registry keyname exists or not
        /// </summary>
        private Boolean IsKeyExist(string keyName)
        {
            Microsoft.Win32.RegistryKey Hklm = null, Key = null;
            string valName = string.Empty;
            Boolean bKeyExist = false;

            // An empty name throws here, whereas the read and update helpers below return quietly
            // for it.
            if (keyName.Length == 0)
            {
                throw new System.ArgumentException();
            }

            try
            {
                // Registry32 selects the 32-bit registry view, so on 64-bit Windows the same key
                // is used whether the process runs as 32-bit or 64-bit.
                Hklm = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry32);
                // CreateSubKey opens the key for writing and creates it if missing; without write
                // access to HKEY_LOCAL_MACHINE it throws instead.
                Key = Hklm.CreateSubKey(REG_SUBKEY_EASY_TUNE);

                valName = keyName;

                string[] valueNames = Key.GetValueNames();
                if (valueNames.Count() != 0)
                {
                    foreach (string valueName in valueNames)
                    {
                        // The comparison ignores case, matching how the registry treats value
                        // names.
                        if (string.Compare(valueName, valName, true) == 0)
                        {
                            bKeyExist = true;
                            break;
                        }
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                if (Key != null) Key.Dispose();
                if (Hklm != null) Hklm.Dispose();
            }

            return bKeyExist;
            
        }

        private void CreateUnsavedChangesKey()
        {
            Microsoft.Win32.RegistryKey Hklm = null, Key = null;
            string valName = string.Empty;
            int currentFlag = 0;

            try
            {
                Hklm = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry32);
                Key = Hklm.CreateSubKey(REG_SUBKEY_EASY_TUNE);

                valName = REG_CONFIGURE_CHANGE_FLAG;
                currentFlag = VAL_FLAG_DISABLE;
                // Both values are stored as DWORD so RetieveFlagRegistry can later cast them
                // straight to int.
                Key.SetValue(valName, currentFlag, Microsoft.Win32.RegistryValueKind.DWord);

                valName = REG_CONFIGURE_SAVE_FLAG;
                currentFlag = VAL_FLAG_DISABLE;
                Key.SetValue(valName, currentFlag, Microsoft.Win32.RegistryValueKind.DWord);
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                if (Key != null) Key.Dispose();
                if (Hklm != null) Hklm.Dispose();
            }
            
        }

        private void DeleteUnsavedChangesKey()
        {
            try
            {
                using (Microsoft.Win32.RegistryKey Hklm = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry32))
                using (Microsoft.Win32.RegistryKey subKey = Hklm.CreateSubKey(REG_SUBKEY_EASY_TUNE))
                {

                // Only the two values are removed; the key itself stays, and DeleteValue throws if
                // a value is absent.
                    subKey.DeleteValue(REG_CONFIGURE_CHANGE_FLAG);
                    subKey.DeleteValue(REG_CONFIGURE_SAVE_FLAG);
                }
            }
            catch (System.Exception)
            {
                throw;
            }
            
        }


        private void RetieveFlags(out Boolean bDataChanges, out Boolean bSaveChanges)
        {
            int intValue = 0;

            bDataChanges = false;
            bSaveChanges = false;

            // Returns both flags as false without creating values; the individual getters instead
            // create a missing value.
            if (!IsKeyExist())
            {
                return;
            }

            try
            {
                
                RetieveFlagRegistry(REG_CONFIGURE_CHANGE_FLAG, out intValue);
                // A stored 1 gives true; a stored 0 or any other number, say 2, gives false.
                bDataChanges = (intValue == 1) ? true : false;

                RetieveFlagRegistry(REG_CONFIGURE_SAVE_FLAG, out intValue);
                bSaveChanges = (intValue == 1) ? true : false;
            }
            catch (System.Exception)
            {
                throw;
            }

            return;
        }

        private void RetieveChangeFlag(out Boolean bDataChanges)
        {
            int intValue = 0;

            try
            {
                // Assigned inside the try because an out parameter must be set before the method
                // returns normally.
                bDataChanges = false;
                RetieveFlagRegistry(REG_CONFIGURE_CHANGE_FLAG, out intValue);
                bDataChanges = (intValue == 1) ? true : false;

                return;
            }
            catch (System.Exception)
            {
                throw;
            }

        }

        private void RetrieveSaveFlag(out Boolean bSaveChanges)
        {
            int intValue = 0;

            try
            {
                bSaveChanges = false;
                RetieveFlagRegistry(REG_CONFIGURE_SAVE_FLAG, out intValue);
                bSaveChanges = (intValue == 1) ? true : false;
        
                return;
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Obtaining the registry value by specified keyname
        /// </summary>
        private void RetieveFlagRegistry(string keyName, out int pValue)
        {
            Microsoft.Win32.RegistryKey Hklm = null, Key = null;
            string valName = string.Empty;

            // Defaulted to 0 so callers get a defined value even on the early return for an empty
            // name.
            pValue = 0;

            if (keyName.Length == 0)
            {
                return;
            }

            valName = keyName;

            try
            {
                Hklm = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry32);
                Key = Hklm.CreateSubKey(REG_SUBKEY_EASY_TUNE);

                // Scans the names rather than calling GetValue alone so that a missing value can
                // be created instead of read as null.
                Boolean bKeyExist = false;
                string[] valueNames = Key.GetValueNames();
                if (valueNames.Count() != 0)
                {
                    foreach (string valueName in valueNames)
                    {
                        if (string.Compare(valueName, valName, true) == 0)
                        {
                            bKeyExist = true;
                            break;
                        }
                    }
                }
                if (!bKeyExist)
                {           
                        // A missing value is created as 0 and reported as 0, so reading a flag can
                        // also write to the registry.
                        Key.SetValue(valName, 0, Microsoft.Win32.RegistryValueKind.DWord);
                        pValue = 0;
                        return;
                    
                }

                // Unboxes the stored DWORD; a value of another kind, such as a string, makes this
                // cast throw.
                pValue = (int)Key.GetValue(valName);
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                if (Key != null) Key.Dispose();
                if (Hklm != null) Hklm.Dispose();
            }
        }

        private void UpdateFlags(Boolean bDataChanges, Boolean bSaveChanges)
        {
            int changeFlag = 0;
            int saveFlag = 0;

            try
            {
                changeFlag = (bDataChanges) ? 1 : 0;
                saveFlag = (bSaveChanges) ? 1 : 0;

                // The two writes are separate calls, so if the second throws, the change flag has
                // already been updated.
                UpdateFlagRegistry(REG_CONFIGURE_CHANGE_FLAG, changeFlag);
                UpdateFlagRegistry(REG_CONFIGURE_SAVE_FLAG, saveFlag);
            }
            catch (System.Exception)
            {
                throw;
            }

            return;
        }

        private void UpdateChangeFlag(Boolean bDataChanges)
        {
            int changeFlag = 0;

            try
            {
                changeFlag = (bDataChanges) ? 1 : 0;

                UpdateFlagRegistry(REG_CONFIGURE_CHANGE_FLAG, changeFlag);
            }
            catch (System.Exception)
            {
                throw;
            }

            return;
        }

        private void UpdateSaveFlag(Boolean bSaveChanges)
        {
            int saveFlag = 0;

            try
            {
                saveFlag = (bSaveChanges) ? 1 : 0;
                UpdateFlagRegistry(REG_CONFIGURE_SAVE_FLAG, saveFlag);
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// SetValue creates the value or overwrites it, so no existence check is needed; an empty
        /// name writes nothing.
        /// </summary>
        private void UpdateFlagRegistry(string keyName, int newValue)
        {
            Microsoft.Win32.RegistryKey Hklm = null, Key = null;
            string valName = string.Empty;

            if (keyName.Length == 0)
            {
                return;
            }

            try
            {
                Hklm = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry32);
                Key = Hklm.CreateSubKey(REG_SUBKEY_EASY_TUNE);
                // Stored as DWORD, the kind the readers expect when they cast to int.
                Key.SetValue(keyName, newValue, Microsoft.Win32.RegistryValueKind.DWord);
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                if (Key != null) Key.Dispose();
                if (Hklm != null) Hklm.Dispose();
            }

        }

    }

    /// <summary>
    /// Holds the two flags as plain booleans.
    /// </summary>
    public class UnsavedChangesData
    {
        public bool ChangeFlag { get; set; }
        public bool SaveFlag { get; set; }
    }
}
