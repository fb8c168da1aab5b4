/*
 * Keeps two on/off flags as DWORD values, ConfigureChangeFlag and ConfigureSaveFlag, under
 * HKLM\SOFTWARE\NORRANO\EasyTune in the 32-bit registry view. Each public method wraps a private
 * worker. Every worker reopens the base key and opens or creates the EasyTune subkey, so any call
 * can create that key and needs write access to it. A flag counts as set only when its stored
 * value is exactly 1. The pair is treated as present only when both values exist.
 */
using System;
using System.Linq;
using Microsoft.Win32;

namespace ETCall
{
    internal class UnsavedChanges
    {
        #region Constant
        /// <summary>
        /// Opened with RegistryView.Registry32, so on 64-bit Windows the values land in the 32-bit
        /// view of HKLM.
        /// </summary>
        private const string REG_SUBKEY_EASY_TUNE = @"SOFTWARE\NORRANO\EasyTune";

        private const string REG_WQL_HIV = "HKEY_LOCAL_MACHINE";
        private const string REG_WQL_EASY_TUNE_KEY = @"SOFTWARE\\NORRANO\\EasyTune";
        private const string REG_CONFIGURE_CHANGE_FLAG = @"ConfigureChangeFlag";
        private const string REG_CONFIGURE_SAVE_FLAG = @"ConfigureSaveFlag";

        /// <summary>
        /// Written as 1 for set and 0 for clear. When read, any stored number other than 1, such as
        /// 2, reads as clear.
        /// </summary>
        private const Int32 VAL_FLAG_ENABLE = 0x01;
        private const Int32 VAL_FLAG_DISABLE = 00;     
        #endregion Constant


        #region Constructor
        public UnsavedChanges()
        {
            // If either value is missing, both are rewritten as 0. For example, a stored change
            // flag of 1 with no save flag present leaves both at 0.
            if (!IsKeyExist())
            {
                CreateUnsavedChangesKey();
            }
        }

        #endregion Constructor
        #region Public Methods

        public Boolean FileExists
        {
            // True only when both flag values exist under the EasyTune key.
            get { return IsKeyExist(); }
        }
        public void DeleteFile()
        {
            // The guard is needed because DeleteValue throws when a value is missing. With only
            // one value present, nothing is deleted.
            if (IsKeyExist())
            {
                DeleteUnsavedChangesKey();
            }
        }
        public void SetFlags(bool bDataChanges, bool bSaveChanges)
        {
            try
            {
                // The change flag is written before the save flag. If the first write throws, the
                // save flag stays as it was.
                UpdateFlags(bDataChanges, bSaveChanges);
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        public void GetFlags(out bool bDataChanges, out bool bSaveChanges)
        {
            try
            {
                // Returns false for both flags when either value is missing, and creates nothing
                // in that case.
                RetieveFlags(out bDataChanges, out bSaveChanges);
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        public void GetChangeFlag(out bool bDataChanges)
        {
            try
            {
                // Unlike GetFlags, this creates a missing value as 0 before reporting false.
                RetieveChangeFlag(out bDataChanges);
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public void SetChangeFlag(bool bDataChanges)
        {
            try
            {
                // Writes only ConfigureChangeFlag and leaves the save flag untouched.
                UpdateChangeFlag(bDataChanges);
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public void GetSaveFlag(out bool bSaveChanges)
        {
            try
            {
                RetrieveSaveFlag(out bSaveChanges);
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public void SetSaveFlag(bool bSaveChanges)
        {
            try
            {
                UpdateSaveFlag(bSaveChanges);
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Checks the change flag first and stops there if it is absent, so the save flag is looked
        /// up only when the change flag exists.
        /// </summary>
        private Boolean IsKeyExist()
        {
            Boolean isExist = false;
            isExist = IsKeyExist(REG_CONFIGURE_CHANGE_FLAG);
            if (!isExist)
            {
                return isExist;
            }
            isExist = IsKeyExist(REG_CONFIGURE_SAVE_FLAG);
            if (!isExist)
            {
                return isExist;
            }

            return isExist;
        }
        private Boolean IsKeyExist(string keyName)
        {
            Microsoft.Win32.RegistryKey localMachine = null;
            Microsoft.Win32.RegistryKey easyTuneKey = null;
            String[] subKeys = null;
            bool isExist = false;

            // An empty name throws here, whereas the read and write workers return quietly on an
            // empty name.
            if (keyName.Length == 0)
            {
                throw new ArgumentException();
            }

            try
            {
                //open the local machine key
                localMachine = Microsoft.Win32.RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);

                // open the easy tune subkey
                easyTuneKey = localMachine.CreateSubKey(REG_SUBKEY_EASY_TUNE);

                // retrieve the value names under easy tune key
                subKeys = easyTuneKey.GetValueNames();

                // Registry value names are case-insensitive, so the comparison ignores case. A
                // stored "configurechangeflag" matches.
                if (subKeys.Count() != 0)
                {
                    foreach (String nextSubKey in subKeys)
                    {
                        if (string.Compare(nextSubKey, keyName,true) == 0)
                        {
                            isExist = true;
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
            finally
            {
                if (easyTuneKey != null) easyTuneKey.Dispose();
                if (localMachine != null) localMachine.Dispose();
            }

            return isExist;
        }
        private void CreateUnsavedChangesKey()
        {
            try
            {
                //open the local machine key
                using (Microsoft.Win32.RegistryKey localMachine = Microsoft.Win32.RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
                // open the easy tune key
                using (Microsoft.Win32.RegistryKey easyTuneKey = localMachine.CreateSubKey(REG_SUBKEY_EASY_TUNE))
                {

                // Both values start cleared. Any earlier value with the same name is overwritten.
                string keyName = REG_CONFIGURE_CHANGE_FLAG;
                Int32 value = VAL_FLAG_DISABLE;
                easyTuneKey.SetValue(keyName, value, RegistryValueKind.DWord);
                keyName = REG_CONFIGURE_SAVE_FLAG;
                value = VAL_FLAG_DISABLE;
                easyTuneKey.SetValue(keyName, value, RegistryValueKind.DWord);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        private void DeleteUnsavedChangesKey()
        {
            try
            {
                //open the local machine key
                using (Microsoft.Win32.RegistryKey localMachine = Microsoft.Win32.RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
                // open the easy tune key
                using (Microsoft.Win32.RegistryKey easyTuneKey = localMachine.CreateSubKey(REG_SUBKEY_EASY_TUNE))
                {
                // Each call throws if its value is absent. If the first value is missing, the
                // second is not deleted.
                easyTuneKey.DeleteValue(REG_CONFIGURE_CHANGE_FLAG);
                easyTuneKey.DeleteValue(REG_CONFIGURE_SAVE_FLAG);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        private void RetieveFlags(out bool bDataChanges, out bool bSaveChanges)
        {
            Int32 value = 0;
            Int32 value2 = 0;
            bDataChanges = false;
            bSaveChanges = false;
            // Checks that both values exist before reading, so the reads below never create a
            // missing value.
            if (!IsKeyExist())
            {
                return;
            }
            try
            {
                RetieveFlagRegistry(REG_CONFIGURE_CHANGE_FLAG, out value);
                // Only exactly 1 gives true. Any other stored number gives false.
                bDataChanges = ((value == VAL_FLAG_ENABLE) ? true : false);
                RetieveFlagRegistry(REG_CONFIGURE_SAVE_FLAG, out value2);
                bSaveChanges = ((value2 == VAL_FLAG_ENABLE) ? true : false);
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        private void RetieveChangeFlag(out bool bDataChanges)
        {
            Int32 value = 0;
            try
            {
                bDataChanges = false;
                // A missing value is created as 0 here, so a first read leaves ConfigureChangeFlag
                // in the registry.
                RetieveFlagRegistry(REG_CONFIGURE_CHANGE_FLAG, out value);
                bDataChanges = ((value == VAL_FLAG_ENABLE) ? true : false);
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        private void RetrieveSaveFlag(out bool bSaveChanges)
        {
            Int32 value = 0;
            try
            {
                bSaveChanges = false;
                // A missing ConfigureSaveFlag is created as 0, the same way as for the change
                // flag.
                RetieveFlagRegistry(REG_CONFIGURE_SAVE_FLAG, out value);
                bSaveChanges = ((value == VAL_FLAG_ENABLE) ? true : false);
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        private void RetieveFlagRegistry(string keyName, out Int32 pValue)
        {
            Microsoft.Win32.RegistryKey localMachine = null;
            Microsoft.Win32.RegistryKey easyTuneKey = null;
            string keyImage = string.Empty;

            // With an empty name, the caller gets 0 and the registry is not touched.
            pValue = 0;

            if (keyName.Length == 0)
            {
                return;
            }
            keyImage = keyName;
            try
            {
                //open the local machine key
                localMachine = Microsoft.Win32.RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
                // open the easy tune key
                easyTuneKey = localMachine.CreateSubKey(REG_SUBKEY_EASY_TUNE);
                Boolean isExist = false;
                // retrieve the value names under easy tune key
                string[] subKeys = easyTuneKey.GetValueNames();
                if (subKeys.Count() != 0)
                {
                    foreach (String nextSubKey in subKeys)
                    {
                        if (string.Compare(nextSubKey, keyImage, true) == 0)
                        {
                            isExist = true;
                            break;
                        }
                    }
                }
                // A missing value is written as 0 and reported as 0, so later reads find it
                // present.
                if (isExist == false)
                {
                    //creating the registry value
                    easyTuneKey.SetValue(keyImage, VAL_FLAG_DISABLE, RegistryValueKind.DWord);
                    pValue = VAL_FLAG_DISABLE;
                    return;
                }
                //get the registry value
                pValue = (int)easyTuneKey.GetValue(keyImage);
            }
            catch (Exception ex)
            {
                throw;
            }
            finally
            {
                if (easyTuneKey != null) easyTuneKey.Dispose();
                if (localMachine != null) localMachine.Dispose();
            }
        }
        private void UpdateFlags(bool bDataChanges, bool bSaveChanges)
        {
            Int32 changeValue = 0;
            Int32 saveValue = 0;

            try
            {
                // Both values are worked out before either write, so a true/false pair becomes 1
                // and 0.
                changeValue = (bDataChanges) ? VAL_FLAG_ENABLE : VAL_FLAG_DISABLE;
                saveValue = (bSaveChanges) ? VAL_FLAG_ENABLE : VAL_FLAG_DISABLE;
                UpdateFlagRegistry(REG_CONFIGURE_CHANGE_FLAG, changeValue);
                UpdateFlagRegistry(REG_CONFIGURE_SAVE_FLAG, saveValue);
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        private void UpdateChangeFlag(bool bDataChanges)
        {
            Int32 changeValue = 0;
            try
            {
                changeValue = (bDataChanges) ? VAL_FLAG_ENABLE : VAL_FLAG_DISABLE;
                UpdateFlagRegistry(REG_CONFIGURE_CHANGE_FLAG, changeValue);
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        private void UpdateSaveFlag(bool bSaveChanges)
        {
            Int32 saveValue = 0;
            try
            {
                // Writes only ConfigureSaveFlag and leaves the change flag untouched.
                saveValue = (bSaveChanges) ? VAL_FLAG_ENABLE : VAL_FLAG_DISABLE;
                UpdateFlagRegistry(REG_CONFIGURE_SAVE_FLAG, saveValue);
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        private void UpdateFlagRegistry(string keyName, Int32 newValue)
        {
            string keyImage = string.Empty;

            // An empty name writes nothing and raises no error.
            if (keyName.Length == 0)
            {
                return;
            }



            try
            {
                //open the local machine key
                using (Microsoft.Win32.RegistryKey localMachine =(RegistryKey)Microsoft.Win32.RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
                // open the easy tune key
                using (Microsoft.Win32.RegistryKey easyTuneKey = localMachine.CreateSubKey(REG_SUBKEY_EASY_TUNE))
                {
                // SetValue creates the value if it is absent and otherwise overwrites it, always
                // as a DWORD.
                easyTuneKey.SetValue(keyName, newValue, RegistryValueKind.DWord);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }



        #endregion Private Methods
    }


    #region ##, Press_Enter
    /// <summary>
    /// Holds the same two flags as plain booleans, without any registry access.
    /// </summary>
    public class UnsavedChangesData
    {
        public Boolean ChangeFlag { get; set; }
        public Boolean SaveFlag { get; set; }
    }
    #endregion (##)
}
