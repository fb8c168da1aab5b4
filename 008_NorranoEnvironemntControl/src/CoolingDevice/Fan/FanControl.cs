/*
 * Wraps a processor-specific fan regulator behind one fan-control object, and keeps fan profiles
 * and calibration data on disk. At construction the CPU vendor and signature pick which regulator
 * backend is created, and that backend must exist before any property or hardware call can run.
 * Most hardware methods pass their arguments straight to the backend. A calibrate-status flag is
 * kept as a DWORD in the LocalMachine registry. Profile and calibration work goes through helper
 * objects created fresh on each call, each given the current FanControlCount so its index checks
 * match the hardware. Those helpers build per-index XML file paths inside a hidden "Profile"
 * folder under the working directory.
 */
namespace Norrano.EnvironemntControl.CoolingDevice.Fan
{
    using Norrano.EasyFunctions;
    using Norrano.EnvironemntControl.Sensor;
    using System;
    using System.Collections.Generic;
    using Norrano.EnvironemntControl.Processor;
    using Microsoft.Win32;
    using Norrano.SystemManagement;
    using Norrano.WinRegistry;


	/// <summary>
	/// Every hardware call is delegated to m_fanMgr. Catch blocks here rethrow with a bare throw,
	/// so callers get the backend's original exception and stack trace unchanged.
	/// </summary>
	public class FanControl : Norrano.EnvironemntControl.CoolingDevice.Fan.IFanProfile, Norrano.EnvironemntControl.CoolingDevice.Fan.IFanCalibrate, Norrano.EnvironemntControl.CoolingDevice.Fan.IFanCalibrateFile
    {
        /// <summary>
        /// Backend chosen in InitIntelObjects or InitAmdObjects. Every forwarding property and
        /// method dereferences it, so it must be assigned before any of them runs.
        /// </summary>
        private FanCooler m_fanMgr = null;
        /// <summary>
        /// Created on first use in InitObjects; its Vendor and ProcessorSignature decide which
        /// backend class is built.
        /// </summary>
        private GenericCPU m_processorInfo = null;

        #region ..2012/04/13 SmartFanTask calibration..
        private const uint VAL_FLAG_STOP = 0;
        private const uint VAL_FLAG_START = 1;
        /// <summary>
        /// Created only on the Intel path when the processor signature meets the threshold; there
        /// it supplies the group number that picks the backend and HealthId.
        /// </summary>
        private EasySmartFanComWrapper m_smartFanMgr = null;
        #endregion

        #region ..2014/05/06 PlateController..
        /// <summary>
        /// Registry root joined with ProductName to form the subkey
        /// "&lt;root&gt;\&lt;ProductName&gt;" under LocalMachine, used by the calibrate-status
        /// methods.
        /// </summary>
        private const string REG_SUBKEY_ROOT_COMPANY = @"SOFTWARE\NORRANO";
        /// <summary>
        /// Product folder name the parameterless constructor passes to InitObjects; it becomes
        /// ProductName and so the second registry path segment.
        /// </summary>
        private const string REG_SUBKEY_DEFAULT_ROOT_FOLDER = "ThermalConsole";
        /// <summary>
        /// Name of the DWORD value holding the calibrate flag, written as 1 or 0.
        /// </summary>
        private const string REG_FAN_CALIBRATE_STATUS = "FanCalibrateStatus";
        #endregion

        #region ..Constructor Functions..
        /// <summary>
        /// Backend selection runs inside the constructor, so any failure while probing the
        /// processor or creating the backend propagates out of construction and no usable object is
        /// returned.
        /// </summary>
        public FanControl()
        {

            // using default folder to store the m_registry entries
            InitObjects(REG_SUBKEY_DEFAULT_ROOT_FOLDER);
        }
        #endregion
        #region ..Properties Functions..
        /// <summary>
        /// Set only through InitObjects here; read when building the registry subkey for the
        /// calibrate status.
        /// </summary>
        public string ProductName 
        { 
            get; 
            protected set; 
        }
        /// <summary>
        /// Copied into every profile and calibration helper; those helpers throw
        /// IndexOutOfRangeException when it is zero.
        /// </summary>
        public int FanControlCount
        {
            get
            {
                return m_fanMgr.FanControlCount;
            }
        }
        public int FanCount
        {
            get
            {
                return m_fanMgr.FanCount;
            }
        }

        public int TemperatureCount
        {
            get
            {
                return m_fanMgr.TemperatureCount;
            }
        }
        public int MaxPwmValue
        {
            get
            {
                return m_fanMgr.MaxPwmValue;
            }
        }
        public bool Support
        {
            get
            {
                return m_fanMgr.Support;
            }
        }
        /// <summary>
        /// InitIntelObjects forces this to false after choosing a backend; the AMD path leaves the
        /// backend's own default in place.
        /// </summary>
        public bool UsingExtendedTemperature
        {
            get
            {
                return m_fanMgr.UsingExtendedTemperature;
            }
            set
            {
                m_fanMgr.UsingExtendedTemperature = value;
            }

        }
        /// <summary>
        /// Assigned only on the Intel path when the signature meets the threshold, by casting the
        /// group number; on the other paths it keeps the enum's default value.
        /// </summary>
        public MotherboardHealthIdentification HealthId
        {
            get;
            protected set;
        }
        #endregion
        #region ..Method Functions..

        #region ..Automatic Control..
        /// <summary>
        /// The SetProtectValue overloads differ only in which backend overload they reach; the
        /// slope index and calibrate-mode flag are passed through without checks here.
        /// </summary>
        public void SetProtectValue(int fanCtrlIndex, ref SmartGuardianFanConfigCollection smartGuardianFanConfigs)
        {
            try
            {
                m_fanMgr.SetProtectValue(fanCtrlIndex, ref  smartGuardianFanConfigs);
            }
            catch (Exception e)
            {
                
                throw ;
            }

        }

        public void SetProtectValue(int fanCtrlIndex, int slopeIndex, ref SmartGuardianFanConfigCollection smartGuardianFanConfigs)
        {
            try
            {
                m_fanMgr.SetProtectValue(fanCtrlIndex, slopeIndex, ref  smartGuardianFanConfigs);
            }
            catch (Exception e)
            {
                throw;
            }
        }
        public void SetProtectValue(int fanCtrlIndex, bool bCalibrateMode, ref SmartGuardianFanConfigCollection smartGuardianFanConfigs)
        {
            try
            {
                m_fanMgr.SetProtectValue(fanCtrlIndex, bCalibrateMode, ref  smartGuardianFanConfigs);
            }
            catch (Exception e)
            {

                throw ;
            }

        }
        public void SetProtectValue(int fanCtrlIndex, int slopeIndex, bool bCalibrateMode, ref SmartGuardianFanConfigCollection smartGuardianFanConfigs)
        {
            try
            {
                m_fanMgr.SetProtectValue(fanCtrlIndex, slopeIndex, bCalibrateMode, ref  smartGuardianFanConfigs);
            }
            catch (Exception e)
            {

                throw ;
            }

        }
        /// <summary>
        /// Sets the three slopes of a smart fan curve, in order, as one collection.
        /// </summary>
        public void SetProtectValue(int fanCtrlIndex, bool bCalibrateMode, ref SmartGuardianFanConfig slope1, ref SmartGuardianFanConfig slope2, ref SmartGuardianFanConfig slope3)
        {
            // slope1, slope2 and slope3 become entries 0, 1 and 2 of the collection. The call goes
            // through the calibrate-mode collection overload, so it behaves exactly as that
            // overload does.
            SmartGuardianFanConfigCollection smartGuardianFanConfigs = new SmartGuardianFanConfigCollection() { slope1, slope2, slope3 };

            SetProtectValue(fanCtrlIndex, bCalibrateMode, ref smartGuardianFanConfigs);
        }
        /// <summary>
        /// The backend fills the caller's collection through the ref parameter; no defaults are
        /// applied here.
        /// </summary>
        public void GetProtectValue(int fanCtrlIndex, ref SmartGuardianFanConfigCollection pSmartGuardianFanConfigs)
        {
            try
            {
                m_fanMgr.GetProtectValue(fanCtrlIndex, ref  pSmartGuardianFanConfigs);
            }
            catch (Exception)
            {
                
                throw ;
            }

        }
        public void SetProtectValue(int fanCtrlIndex, ref SmartGuardianFanConfig smartGuardianFanConfig)
        {
            try
            {
                m_fanMgr.SetProtectValue(fanCtrlIndex, ref  smartGuardianFanConfig);
            }
            catch (Exception e)
            {
                
                throw ;
            }
        }
        public void GetProtectValue(int fanCtrlIndex, ref SmartGuardianFanConfig pSmartGuardianFanConfig)
        {
            try
            {
                m_fanMgr.GetProtectValue(fanCtrlIndex, ref  pSmartGuardianFanConfig);
            }
            catch (Exception)
            {
                
                throw ;
            }
        }

        /// <summary>
        /// Picks the highest slope whose start temperature is strictly below the current
        /// temperature, scanning from the last slope down. Slope 0 is the fallback, and its own
        /// threshold is never tested. With start temperatures 30, 50 and 70: a reading of 60 fails
        /// at index 2 (60 &gt; 70 is false) and matches at index 1. A reading of 50 matches
        /// nothing, because the test is strict, and yields 0. A reading of 80 yields 2.
        /// </summary>
        public void GetSlopeIndex(float currentTemperature, ref SmartGuardianFanConfigCollection smartGuardianFanConfigs, ref int pSmartGuardianFanConfigIndex)
        {
            int i = 0;

            // Reset before any exit, so an empty collection or a temperature below every threshold
            // reports 0 rather than the caller's earlier value.
            pSmartGuardianFanConfigIndex = 0;
            if (smartGuardianFanConfigs.Count == 0)
            {
                return;
            }

            // The loop stops before index 0, which is why slope 0 is the default and not a
            // compared entry.
            for (i = (smartGuardianFanConfigs.Count - 1); i > 0; i--)
            {
                if (currentTemperature > smartGuardianFanConfigs[i].TemperatureLimitValueOfFanStart)
                {
                    pSmartGuardianFanConfigIndex = i;
                    break;
                }
            }
        }
        #endregion
        #region ..Get Information Functions..
        public void GetCpuFanSpeed(out float fanSpeed)
        {
            try
            {
                m_fanMgr.GetCpuFanSpeed(out fanSpeed);
            }
            catch (Exception)
            {
                
                throw ;
            }
        }
        public void GetFanSpeed(int fanIndex, out float fanSpeed)
        {
            try
            {
                m_fanMgr.GetFanSpeed(fanIndex, out fanSpeed);
            }
            catch (Exception)
            {
                
                throw ;
            }
        }

        /// <summary>
        /// The bSwitchFanIndex flag is passed on as-is; IsFanStop uses this overload with true as
        /// its second reading.
        /// </summary>
        public void GetFanSpeed(int fanIndex, bool bSwitchFanIndex, out float fanSpeed)
        {
            try
            {
                m_fanMgr.GetFanSpeed(fanIndex, bSwitchFanIndex, out fanSpeed);
            }
            catch (Exception)
            {
                
                throw ;
            }
        }
        public void GetFanDisplayName(int fanIndex, out string displayName)
        {
            try
            {
                m_fanMgr.GetFanDisplayName(fanIndex, out displayName);
            }
            catch (Exception)
            {
                throw ;
            }

        }

        public void GetFanControlDisplayName(int fanCtrlIndex, out string displayName)
        {
            try
            {
                m_fanMgr.GetFanControlDisplayName(fanCtrlIndex, out displayName);
            }
            catch (Exception)
            {
                throw ;
            }

        }
        public void GetTemperature(int temperatureIndex, out float targetTemperature)
        {
            try
            {
                m_fanMgr.GetTemperature(temperatureIndex, out targetTemperature);
            }
            catch (Exception)
            {
                
                throw ;
            }
        }
        /// <summary>
        /// Treats the control index as a fan index. A fan counts as stopped only when both the
        /// plain reading and the switched-index reading are exactly 0.0. Any nonzero first reading
        /// returns false without the second query.
        /// </summary>
        public bool IsFanStop(int fanCtrlIndex)
        {
            bool bFanStatus = false;
            float fanspeed = 0.0F;
            try
            {
                m_fanMgr.GetFanSpeed(fanCtrlIndex, out fanspeed);
                // The second lookup runs only for an exact zero. A small nonzero float reading
                // counts as spinning.
                if (fanspeed == 0.0F)
                {
                    m_fanMgr.GetFanSpeed(fanCtrlIndex, true, out fanspeed);
                }
                bFanStatus = (fanspeed == 0.0F);
            }
            catch (Exception)
            {
                throw ;
            }


            return bFanStatus;
        }

        /// <summary>
        /// This method and GetHardwareMonitorDatas have no try/catch; backend exceptions reach the
        /// caller directly, with the same effect as the bare rethrows elsewhere.
        /// </summary>
        public void GetTemperatureDisplayName(int temperatureIndex, out string pDisplayName)
        {
            m_fanMgr.GetTemperatureDisplayName(temperatureIndex, out pDisplayName);
        }

        /// <summary>
        /// Both lists are passed by ref, so the backend may fill the caller's lists or replace
        /// them.
        /// </summary>
        public void GetHardwareMonitorDatas(ref List<float> pTemperatureDatas, ref List<float> pFanSpeedDatas)
        {
            m_fanMgr.GetHardwareMonitorDatas(ref pTemperatureDatas, ref pFanSpeedDatas);
        }
        #endregion
        #region ..Manual Control Functions..
        /// <summary>
        /// The byte value goes to the backend unchanged; no range check or percentage conversion is
        /// done here.
        /// </summary>
        public void SetCalibrationPwm(int fanCtrlIndex, byte pwmPercentage)
        {
            try
            {
                m_fanMgr.SetCalibrationPwm(fanCtrlIndex, pwmPercentage);
            }
            catch (Exception)
            {
                throw ;
            }

        }

        /// <summary>
        /// Takes no index and forwards directly to the backend.
        /// </summary>
        public void ResetCalibrationPwm()
        {
            try
            {
                m_fanMgr.ResetCalibrationPwm();
            }
            catch (Exception)
            {
                throw ;
            }
        }

        /// <summary>
        /// Fixed-speed mode goes directly to the backend with the given control index and byte
        /// value.
        /// </summary>
        public void SetFanSpeedFixedMode(int fanCtrlIndex, byte pwmPercentage)
        {
            try
            {
                m_fanMgr.SetFanSpeedFixedMode(fanCtrlIndex, pwmPercentage);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Both conversions are computed by the backend; this class does no arithmetic on duty
        /// cycles.
        /// </summary>
        public void ConvertPwm2Percetage(int dutyCycle, out int dutyCyclePercetage)
        {
            try
            {
                m_fanMgr.ConvertPwm2Percetage(dutyCycle, out dutyCyclePercetage);
            }
            catch (Exception)
            {
                
                throw ;
            }

        }
        public void ConvertPercetage2Pwm(int dutyCyclePercetage, out int dutyCycle)
        {
            try
            {
                m_fanMgr.ConvertPercetage2Pwm(dutyCyclePercetage, out dutyCycle);
            }
            catch (Exception)
            {
                throw;
            }

        }

        /// <summary>
        /// Stores the flag as DWORD 1 or 0 in LocalMachine under
        /// "&lt;root&gt;\&lt;ProductName&gt;". The write targets the machine-wide hive, so it
        /// depends on the process being allowed to write there.
        /// </summary>
        public void EnableCalibrateStatus(bool bEnable)
        {
            // The initial 1 is always overwritten from bEnable.
            uint dwValue = 1;
            RegistryKeyHandle regHandle = new RegistryKeyHandle();

            string databaseSubKey = string.Format("{0}\\{1}", Norrano.EnvironemntControl.CoolingDevice.Fan.FanControl.REG_SUBKEY_ROOT_COMPANY,
                                                                   this.ProductName);

            dwValue = (uint)(bEnable ? 1 : 0);
            regHandle.WriteDwordValue(RegistryHive.LocalMachine,
                                      databaseSubKey,
                                      Norrano.EnvironemntControl.CoolingDevice.Fan.FanControl.REG_FAN_CALIBRATE_STATUS,
                                      dwValue);
        }

        /// <summary>
        /// Reads the same DWORD that EnableCalibrateStatus writes. If the read leaves dwValue at
        /// its starting 0, the result is false.
        /// </summary>
        public bool IsEnableCalibrateStatus()
        {
            bool bEnable = false;
            uint dwValue = 0;
            RegistryKeyHandle regHandle = new RegistryKeyHandle();

            string databaseSubKey = string.Format("{0}\\{1}", Norrano.EnvironemntControl.CoolingDevice.Fan.FanControl.REG_SUBKEY_ROOT_COMPANY,
                                                                   this.ProductName);

            regHandle.ReadDwordValue(RegistryHive.LocalMachine,
                                     databaseSubKey,
                                     Norrano.EnvironemntControl.CoolingDevice.Fan.FanControl.REG_FAN_CALIBRATE_STATUS, 
                                     ref dwValue);

            // Only exactly 1 means enabled. For example, a stored 1 gives true, while 0 or 2 give
            // false.
            bEnable = (dwValue == 1) ? true: false;

            return bEnable;
        }

        #endregion
        #region ..Fan Configuration Profile..
        /// <summary>
        /// Each call builds a new FanControlProfileEx and copies the current control count into it,
        /// so nothing is cached between calls.
        /// </summary>
        public bool IsProfileExist()
        {
            bool bExist = false;
            FanControlProfileEx profileControl = new FanControlProfileEx();
            profileControl.FanControlCount = this.FanControlCount;
            bExist = profileControl.IsProfileExist();

            return bExist;
        }

        public bool IsProfileExist(int fanControlIndex)
        {
            bool bExist = false;
            FanControlProfileEx profileControl = new FanControlProfileEx();
            profileControl.FanControlCount = this.FanControlCount;
            bExist = profileControl.IsProfileExist(fanControlIndex);

            return bExist;
        }

        /// <summary>
        /// Returns false without reading a file when the index is greater than FanControlCount,
        /// when the current config has no smart slopes, or when no profile exists for the index.
        /// Otherwise it compares mode, then smart slopes, then the fixed-mode config, and returns
        /// true at the first difference. It returns false only when all compared fields match.
        /// </summary>
        public bool IsFanConfigChange4Profile(int fanControlIndex, ref SmartFanConfig currentFanConfig)
        {
            bool bChange = false;
            SmartFanConfig profileFanConfig = null;
            FanControlProfileEx profileControl = null;

            if (fanControlIndex > this.FanControlCount)
            {
                return bChange;
            }

            if (currentFanConfig.SmartModeConfig.Count == 0)
                return bChange;

            profileControl = new FanControlProfileEx();
            profileControl.FanControlCount = this.FanControlCount;
            if (!profileControl.IsProfileExist(fanControlIndex))
                return bChange;


            profileFanConfig = new SmartFanConfig();
            profileControl.ReadFanConfig(fanControlIndex, ref profileFanConfig);
            // Set to true before the mode test, so an early return on a mode mismatch reports a
            // change.
            bChange = true;

            // 1. get check mode
            if (currentFanConfig.Mode != profileFanConfig.Mode)
                return bChange;

            // Cleared before the slope loop so that only a field difference sets it again.
            bChange = false;
            // 2. get smart mode config
            SmartGuardianFanConfig currentModeConfig = null;
            SmartGuardianFanConfig profileModeConfig = null;
            // A profile with more slopes than the current config counts as changed. If the current
            // config has more slopes, only the first profile-count slopes are compared. For
            // example, 2 profile slopes against 3 current slopes compares indices 0 and 1 only.
            if (profileFanConfig.SmartModeConfig.Count > currentFanConfig.SmartModeConfig.Count)
                return true;

            // Each slope compares five fields: Slope, StartPWM and the full-speed, off and start
            // temperature limits. DeltaTemperature and TargetZoneBoundary are not part of the
            // comparison.
            for (int i = 0; i < profileFanConfig.SmartModeConfig.Count; i++)
            {
                currentModeConfig = currentFanConfig.SmartModeConfig[i];
                profileModeConfig = profileFanConfig.SmartModeConfig[i];

                if (currentModeConfig.Slope != profileModeConfig.Slope)
                {
                    bChange = true;
                    break;
                }

                if (currentModeConfig.StartPWM != profileModeConfig.StartPWM)
                {
                    bChange = true;
                    break;
                }

                if (currentModeConfig.TemperatureLimitValueOfFanFullSpeed != profileModeConfig.TemperatureLimitValueOfFanFullSpeed)
                {
                    bChange = true;
                    break;
                }

                if (currentModeConfig.TemperatureLimitValueOfFanOff != profileModeConfig.TemperatureLimitValueOfFanOff)
                {
                    bChange = true;
                    break;
                }

                if (currentModeConfig.TemperatureLimitValueOfFanStart != profileModeConfig.TemperatureLimitValueOfFanStart)
                {
                    bChange = true;
                    break;
                }
            }

            if (bChange)
                return bChange;

            // Set to true so each early return in the fixed-mode checks below reports a change.
            bChange = true;

            // 3. get check fix mode config
            currentModeConfig = currentFanConfig.FixedModeConfig;
            profileModeConfig = profileFanConfig.FixedModeConfig;

            if (currentModeConfig.Slope != profileModeConfig.Slope)
                return bChange;
            if (currentModeConfig.StartPWM != profileModeConfig.StartPWM)
                return bChange;

            if (currentModeConfig.TemperatureLimitValueOfFanFullSpeed != profileModeConfig.TemperatureLimitValueOfFanFullSpeed)
                return bChange;

            if (currentModeConfig.TemperatureLimitValueOfFanOff != profileModeConfig.TemperatureLimitValueOfFanOff)
                return bChange;

            if (currentModeConfig.TemperatureLimitValueOfFanStart != profileModeConfig.TemperatureLimitValueOfFanStart)
                return bChange;

            // Reached only when mode, every compared slope and the fixed-mode config all match.
            bChange = false;

            return bChange;
        }

        /// <summary>
        /// Writes one profile per control index from 0 up to FanControlCount - 1. With a zero count
        /// the loop body never runs. If one index fails, the exception stops the loop and profiles
        /// already written for lower indices stay on disk.
        /// </summary>
        public void CreateNewProfiles()
        {
            for (int i = 0; i < this.FanControlCount; i++)
            {
                CreateNewProfile(i);
            }
        }

        /// <summary>
        /// Collects the backend's current protect values, software-monitor requirement, control
        /// display name and temperature input, then hands them to FanControlProfileEx to write. A
        /// zero control count raises ArgumentException. Any failure is printed to the console and
        /// rethrown.
        /// </summary>
        public void CreateNewProfile(int fanControlIndex)
        {
            FanControlProfileEx profileControl = new FanControlProfileEx();
            profileControl.FanControlCount = this.FanControlCount;
            if (this.FanControlCount == 0)
            {
                throw new ArgumentException();
            }

            string displayName = string.Empty;
            // Passed by ref to the backend; if the backend leaves it unchanged, Unknown is what
            // the profile records.
            FanTemperatureInput rearFanTemperInput = FanTemperatureInput.Unknown;
            bool bSoftwareHwMonitoring = false;

            SmartGuardianFanConfigCollection fanConfigs = new SmartGuardianFanConfigCollection();
            try
            {
                m_fanMgr.GetProtectValue(fanControlIndex, ref fanConfigs);
                bSoftwareHwMonitoring = m_fanMgr.IsRequireSoftwareMonitor(fanControlIndex);
                m_fanMgr.GetFanControlDisplayName(fanControlIndex, out displayName);
                m_fanMgr.GetTemperatureInputSelection(fanControlIndex, ref rearFanTemperInput);

                profileControl.CreateNewProfile(fanControlIndex, bSoftwareHwMonitoring, displayName, rearFanTemperInput, ref fanConfigs);
            }
            catch (System.Exception e)
            {
                Console.WriteLine("Error: {0}", e.Message);
                throw;
            }
        }

        /// <summary>
        /// Delegates to FanControlProfileEx, which decides how a missing profile is reported.
        /// </summary>
        public void GetProfileLastWriteTime(int fanControlIndex, out DateTime lastWriteTime)
        {
            FanControlProfileEx profileControl = new FanControlProfileEx();
            profileControl.FanControlCount = this.FanControlCount;
            profileControl.GetLastWriteTime(fanControlIndex, out lastWriteTime);
        }

        /// <summary>
        /// The helper fills the caller's config object through the ref parameter.
        /// </summary>
        public void ReadFanConfigFromProfile(int fanControlIndex, ref SmartFanConfig pFanConfig)
        {
            FanControlProfileEx profileControl = new FanControlProfileEx();
            profileControl.FanControlCount = this.FanControlCount;

            profileControl.ReadFanConfig(fanControlIndex, ref pFanConfig);
        }

        /// <summary>
        /// The caller's SwHardwareMonitor value is replaced by the backend's answer before writing.
        /// The stored profile always reflects the hardware, and the caller's object is changed as a
        /// side effect.
        /// </summary>
        public void WriteFanConfigInProfile(int fanControlIndex, ref SmartFanConfig pFanConfig)
        {
            pFanConfig.SwHardwareMonitor = m_fanMgr.IsRequireSoftwareMonitor(fanControlIndex);
            FanControlProfileEx profileControl = new FanControlProfileEx();
            profileControl.FanControlCount = this.FanControlCount;

            profileControl.WriteFanConfig(fanControlIndex, ref pFanConfig);
        }
        #endregion

        #region ..Calibration Data File..
        /// <summary>
        /// True only when every control index has a calibration file. A zero control count makes
        /// the helper throw IndexOutOfRangeException.
        /// </summary>
        public bool IsCalibrateFileExist()
        {
            bool bExist = false;
            FanControlCalibrateFile fanCalibrate = new FanControlCalibrateFile();
            fanCalibrate.FanControlCount = this.FanControlCount;

            bExist = fanCalibrate.IsCalibrateFileExist();

            return bExist;
        }
        public bool IsCalibrateFileExist(int fanControlIndex)
        {
            bool bExist = false;
            FanControlCalibrateFile fanCalibrate = new FanControlCalibrateFile();
            fanCalibrate.FanControlCount = this.FanControlCount;

            bExist = fanCalibrate.IsCalibrateFileExist(fanControlIndex);

            return bExist;
        }
        /// <summary>
        /// Turns any read failure into FileNotFoundException after deleting the bad file, so the
        /// next existence check reports no calibration. An out-of-range index is different: the
        /// existence check inside the catch throws IndexOutOfRangeException again, and that is what
        /// the caller receives.
        /// </summary>
        public void ReadCalibrateData(int fanControlIndex, ref FanSpeedDataCollection pFanSpeedDatas)
        {
            FanControlCalibrateFile fanCalibrate = new FanControlCalibrateFile();
            try
            {
                fanCalibrate.FanControlCount = this.FanControlCount;
                fanCalibrate.ReadCalibrateData(fanControlIndex, ref pFanSpeedDatas);
            }
            catch (System.Exception)
            {
                // calibrate data is invalid and unnecessary
                if (fanCalibrate.IsCalibrateFileExist(fanControlIndex))
                {
                    // Removing the unreadable file makes IsCalibrateFileExist return false for
                    // this index until WriteCalibrateData writes it again.
                    fanCalibrate.DeleteCalibrateData(fanControlIndex);
                }

                // A new exception is thrown without the original attached, so the cause of the
                // read failure is not passed on.
                throw new System.IO.FileNotFoundException();
            }
        }
        /// <summary>
        /// The helper rejects an empty collection with ArgumentException before anything is
        /// written.
        /// </summary>
        public void WriteCalibrateData(int fanControlIndex, ref FanSpeedDataCollection pFanSpeedDatas)
        {
            FanControlCalibrateFile fanCalibrate = new FanControlCalibrateFile();
            fanCalibrate.FanControlCount = this.FanControlCount;

            fanCalibrate.WriteCalibrateData(fanControlIndex, ref pFanSpeedDatas);

        }
        /// <summary>
        /// Deleting an index with no file is not an error; the helper checks for the file first.
        /// </summary>
        public void DeleteCalibrateData(int fanControlIndex)
        {
            FanControlCalibrateFile fanCalibrate = new FanControlCalibrateFile();
            fanCalibrate.FanControlCount = this.FanControlCount;

            fanCalibrate.DeleteCalibrateData(fanControlIndex);
        }
        #endregion
        /// <summary>
        /// Sets ProductName before picking a backend. Any vendor other than Intel, including an
        /// unrecognized one, takes the AMD path.
        /// </summary>
        private void InitObjects(string productName)
        {
            this.ProductName = productName;

            if (m_processorInfo == null)
            {
                m_processorInfo = new GenericCPU();
            }

            if (m_processorInfo.Vendor == ProcessorVender.Intel)
            {
                InitIntelObjects();
            }
            else
            {
                InitAmdObjects();
            }
        }

        /// <summary>
        /// For signatures at or above the threshold, the group number from m_smartFanMgr picks the
        /// backend: 0 builds FanRegulatorEx, and any other value builds FanRegulatorEx2 with that
        /// id. Older signatures get FanRegulator, and HealthId stays unset.
        /// </summary>
        private void InitIntelObjects()
        {
            uint groupId = 0;
            try
            {
                if (m_processorInfo.ProcessorSignature >= 0x000306C0)
                {
                    if (m_smartFanMgr == null)
                    {
                        m_smartFanMgr = new EasySmartFanComWrapper();
                    }

                    m_smartFanMgr.GetGroupNumber(out groupId);
                    // The cast runs even when groupId is 0, so HealthId then holds the enum's zero
                    // value.
                    this.HealthId = (MotherboardHealthIdentification)groupId;

                    if (groupId == 0)
                    {
                        m_fanMgr = new FanRegulatorEx();
                    }
                    else
                    {
                        m_fanMgr = new FanRegulatorEx2(this.HealthId);
                    }

                }
                else
                {
                    m_fanMgr = new FanRegulator();
                }

                // Runs after every Intel branch; the AMD path does not touch this setting.
                m_fanMgr.UsingExtendedTemperature = false;
            }
            catch (Exception)
            {

                throw;
            }
        }
        /// <summary>
        /// Always builds FanRegulatorEx3. This path sets neither HealthId nor
        /// UsingExtendedTemperature.
        /// </summary>
        private void InitAmdObjects()
        {
            try
            {
                m_fanMgr = new FanRegulatorEx3();
            }
            catch (Exception)
            {

                throw;
            }
        }

        #endregion
	}

    /// <summary>
    /// Manages one calibration file per control index, named FanCalibrate&lt;index&gt;.xml, in the
    /// hidden Profile folder. Each public method first throws IndexOutOfRangeException when
    /// FanControlCount is zero or the index is not below it.
    /// </summary>
    internal class FanControlCalibrateFile
    {
        #region ..constant value..
        private const string STR_PROFILE_FOLDER_NAME = "Profile";
        private const string STR_FAN_CALIBRATE_EXTENSION_NAME = "xml";
        private const string STR_FAN_CALIBRATE_PREFIX_NAME = "FanCalibrate";
        #endregion
        #region ..properties..
        public int FanControlCount
        {
            get;
            set;
        }
        #endregion

        #region ..public method..
        /// <summary>
        /// Stops at the first missing file. For example, with a count of 3 and files only for
        /// indices 0 and 2, it returns false after checking index 1, and index 2 is never checked.
        /// </summary>
        public bool IsCalibrateFileExist()
        {
            bool bExist = false;
            if (FanControlCount == 0)
            {
                throw new IndexOutOfRangeException();    
            }

            for (int i = 0; i < FanControlCount; i++)
            {
                bExist = IsCalibrateFileExist(i);
                if (!bExist)
                {
                    break;
                }
            }

            return bExist;
        }
        /// <summary>
        /// Building the path creates the Profile folder if it is missing, so even this existence
        /// query can create a hidden directory.
        /// </summary>
        public bool IsCalibrateFileExist(int fanControlIndex)
        {
            string profileFilePath = string.Empty;
            if (FanControlCount == 0)
            {
                throw new IndexOutOfRangeException();
            }

            if (fanControlIndex >= FanControlCount)
            {
                throw new IndexOutOfRangeException();
            }

            RetrieveProfileFilePath(fanControlIndex, out profileFilePath);
            return System.IO.File.Exists(profileFilePath);

        }
        /// <summary>
        /// A missing file is reported as FileNotFoundException before any read, using the
        /// FanSpeedDataFile check rather than File.Exists.
        /// </summary>
        public void ReadCalibrateData(int fanControlIndex, ref FanSpeedDataCollection pFanSpeedDatas)
        {
            string profileFilePath = string.Empty;
            if (FanControlCount == 0)
            {
                throw new IndexOutOfRangeException();
            }

            if (fanControlIndex >= FanControlCount)
            {
                throw new IndexOutOfRangeException();
            }

            try
            {
                RetrieveProfileFilePath(fanControlIndex, out profileFilePath);
                FanSpeedDataFile fanSpeedDataFile = new FanSpeedDataFile(profileFilePath);
                if (!fanSpeedDataFile.FileExist)
                {
                    throw new System.IO.FileNotFoundException();
                }

                fanSpeedDataFile.Read(ref pFanSpeedDatas);
            }
            catch (System.Exception )
            {
                throw ;
            }
        }

        /// <summary>
        /// An empty collection is rejected before disk access. After the write, the Hidden
        /// attribute is added if missing and any existing attributes are kept.
        /// </summary>
        public void WriteCalibrateData(int fanControlIndex, ref FanSpeedDataCollection pFanSpeedDatas)
        {
            string profileFilePath = string.Empty;
            if (FanControlCount == 0)
            {
                throw new IndexOutOfRangeException();
            }

            if (fanControlIndex >= FanControlCount)
            {
                throw new IndexOutOfRangeException();
            }

            if (pFanSpeedDatas.Count == 0)
            {
                throw new System.ArgumentException();
            }

            try
            {
                RetrieveProfileFilePath(fanControlIndex, out profileFilePath);
                FanSpeedDataFile fanSpeedDataFile = new FanSpeedDataFile(profileFilePath);
                fanSpeedDataFile.Write(ref pFanSpeedDatas);

                System.IO.FileAttributes attributes = System.IO.File.GetAttributes(profileFilePath);
                // The bitwise test skips SetAttributes when Hidden is already set. The OR then
                // keeps attributes such as ReadOnly in place.
                if ((attributes & System.IO.FileAttributes.Hidden) != System.IO.FileAttributes.Hidden)
                {
                    System.IO.File.SetAttributes(profileFilePath, System.IO.File.GetAttributes(profileFilePath) | System.IO.FileAttributes.Hidden);
                }
            }
            catch (System.Exception e)
            {
                throw ;
            }
        }
        /// <summary>
        /// Checks for the file before deleting it, so a missing file makes the call a no-op.
        /// </summary>
        public void DeleteCalibrateData(int fanControlIndex)
        {
            string profileFilePath = string.Empty;
            if (FanControlCount == 0)
            {
                throw new IndexOutOfRangeException();
            }

            if (fanControlIndex >= FanControlCount)
            {
                throw new IndexOutOfRangeException();
            }

            try
            {
                RetrieveProfileFilePath(fanControlIndex, out profileFilePath);
                if (System.IO.File.Exists(profileFilePath))
                {
                    System.IO.File.Delete(profileFilePath);
                }

            }
            catch (System.Exception e)
            {
                throw ;
            }
        }
        #endregion

        #region ..private helper method..
        /// <summary>
        /// Builds "&lt;working dir&gt;\Profile\FanCalibrate&lt;index&gt;.xml"; for example, index 2
        /// gives FanCalibrate2.xml. Creates the folder if needed, which makes every path lookup a
        /// possible write to disk.
        /// </summary>
        private void RetrieveProfileFilePath(int fanControlIndex, out string pProfileFilePath)
        {
            string profileDirectoryPath = string.Empty;
            string currentPath = string.Empty;
            string fileName = string.Empty;
            pProfileFilePath = string.Empty;

            // using current path as start
            currentPath = WorkingDirectory.GetCurrentDirectory(true);
            profileDirectoryPath = System.IO.Path.Combine(currentPath, STR_PROFILE_FOLDER_NAME);

            if (!System.IO.Directory.Exists(profileDirectoryPath))
            {
                System.IO.DirectoryInfo directoryInfo = System.IO.Directory.CreateDirectory(profileDirectoryPath);
                // Assigning the attribute set replaces the folder's attributes with exactly Hidden
                // plus Directory.
                directoryInfo.Attributes = System.IO.FileAttributes.Hidden | System.IO.FileAttributes.Directory;
                System.Console.WriteLine("The directory was created successfully at {0}.", System.IO.Directory.GetCreationTime(profileDirectoryPath));
            }

            fileName = string.Format("{0}{1}.{2}", STR_FAN_CALIBRATE_PREFIX_NAME, fanControlIndex, STR_FAN_CALIBRATE_EXTENSION_NAME);
            pProfileFilePath = System.IO.Path.Combine(profileDirectoryPath, fileName);

        }

        /// <summary>
        /// Returns the same Profile folder path as RetrieveProfileFilePath, but does not create the
        /// folder.
        /// </summary>
        private void RetrieveProfileDirectoryPath(out string pProfilePath)
        {
            string currentPath = string.Empty;
            pProfilePath = string.Empty;

            // using current path as start
            currentPath = WorkingDirectory.GetCurrentDirectory(true);

            pProfilePath = System.IO.Path.Combine(currentPath, STR_PROFILE_FOLDER_NAME);
        }

        #endregion
    }


    /// <summary>
    /// Stores two fan-curve slopes per control index in FanConfig&lt;index&gt;.xml, in the same
    /// Profile folder as the calibration files. The different prefix keeps the two kinds of file
    /// apart.
    /// </summary>
    internal class FanControlProfile
    {
        #region ..constant value..
        private const string STR_PROFILE_FOLDER_NAME = "Profile";
        private const string STR_FAN_PROFILE_EXTENSION_NAME = "xml";
        private const string STR_FAN_PROFILE_PREFIX_NAME = "FanConfig";
        #endregion
        #region ..private value..
        /// <summary>
        /// Number of slopes per file: a read ignores files with fewer entries and stops after this
        /// many.
        /// </summary>
        private const int MAX_SLOPE_COUNT = 2;
        #endregion


        #region ..properties..
        public int FanControlCount 
        {
            get; 
            set; 
        }
        #endregion

        #region ..public method..
        /// <summary>
        /// Same rule as the calibration check: true only if every index has a file, stopping at the
        /// first missing one.
        /// </summary>
        public bool IsProfileExist()
        {
            bool bExist = false;
            if (FanControlCount == 0)
            {
                throw new IndexOutOfRangeException();
            }

            for (int i = 0; i < FanControlCount; i++)
            {
                bExist = IsProfileExist(i);
                if (!bExist)
                {
                    break;
                }
            }

            return bExist;
        }

        public bool IsProfileExist(int fanControlIndex)
        {
            string profileFilePath = string.Empty;
            if (FanControlCount == 0)
            {
                throw new IndexOutOfRangeException();
            }

            if (fanControlIndex >= FanControlCount)
            {
                throw new IndexOutOfRangeException();
            }

            RetrieveProfileFilePath(fanControlIndex, out profileFilePath);
            return System.IO.File.Exists(profileFilePath);

        }

        /// <summary>
        /// Expands each incoming slope into a two-slope profile and writes item k to file index k.
        /// Only a zero FanControlCount and an empty collection are rejected up front.
        /// </summary>
        public void CreateNewProfiles(ref SmartGuardianFanConfigCollection fanConfigs)
        {
            int fanControlIndex = 0;
            SmartGuardianFanConfig config1 = new SmartGuardianFanConfig();
            SmartGuardianFanConfig config2 = new SmartGuardianFanConfig();

            if (FanControlCount == 0)
            {
                throw new ArgumentOutOfRangeException();
            }

            if (fanConfigs.Count == 0)
            {
                throw new ArgumentException();
            }

            try
            {
                foreach (var item in fanConfigs)
                {
                    // step 1
                    config1.TemperatureLimitValueOfFanOff = item.TemperatureLimitValueOfFanOff;
                    config1.TemperatureLimitValueOfFanStart = item.TemperatureLimitValueOfFanStart;
                    config1.TemperatureLimitValueOfFanFullSpeed = item.TemperatureLimitValueOfFanFullSpeed;
                    config1.StartPWM = item.StartPWM;
                    config1.Slope = item.Slope;
                    config1.DeltaTemperature = item.DeltaTemperature;
                    config1.TargetZoneBoundary = item.TargetZoneBoundary;

                    // step 2
                    config2.TemperatureLimitValueOfFanOff = item.TemperatureLimitValueOfFanOff;
                    // The second slope begins where the first reaches full speed and has slope 0,
                    // so the duty cycle stays flat from that temperature upward.
                    config2.TemperatureLimitValueOfFanStart = item.TemperatureLimitValueOfFanFullSpeed;
                    config2.TemperatureLimitValueOfFanFullSpeed = item.TemperatureLimitValueOfFanFullSpeed;
                    config2.Slope = 0;
                    config2.DeltaTemperature = item.DeltaTemperature;
                    config2.TargetZoneBoundary = item.TargetZoneBoundary;
                    // The second slope's start PWM is the value the first slope reaches at its
                    // full-speed temperature. For example, Slope 2, start 40, full speed 70 and
                    // StartPWM 50 give 2 × (70 − 40) + 50 = 110. Math.Round uses banker's rounding
                    // by default, so 12.5 becomes 12.
                    double result = ((item.Slope * (item.TemperatureLimitValueOfFanFullSpeed - item.TemperatureLimitValueOfFanStart)) + item.StartPWM);
                    config2.StartPWM = (byte)Math.Round(result);
                    

                    // config1 and config2 are the same two objects on every pass; their fields are
                    // overwritten on the next iteration after this pair has been written.
                    WriteFanConfig(fanControlIndex, ref config1, ref config2);
                    fanControlIndex++;
                }
            }
            catch (System.Exception e)
            {

                throw ;
            }

        }

        /// <summary>
        /// No count or index check is made here. A missing file raises FileNotFoundException, and
        /// the time comes from File.GetLastWriteTime, which reports local time.
        /// </summary>
        public void GetLastWriteTime(int fanControlIndex, out DateTime lastWriteTime)
        {
            string workingPath = string.Empty;

            RetrieveProfileFilePath(fanControlIndex, out workingPath);
            if (!System.IO.File.Exists(workingPath))
            {
                throw new System.IO.FileNotFoundException();
            }
            lastWriteTime = System.IO.File.GetLastWriteTime(workingPath);
        }
        #region ..Read/Write Profile..
        /// <summary>
        /// S1 is written first and S2 second, and ReadFanConfig relies on that order. The index is
        /// not validated here.
        /// </summary>
        public void WriteFanConfig(int fanControlIndex, ref SmartGuardianFanConfig fanConfigS1, ref SmartGuardianFanConfig fanConfigS2)
        {
            SmartGuardianFanConfigCollection configs = new SmartGuardianFanConfigCollection();
            string profileFilePath = string.Empty;

            try
            {
                configs.Add(fanConfigS1);
                configs.Add(fanConfigS2);

                RetrieveProfileFilePath(fanControlIndex, out profileFilePath);
                SmartGuardianFanConfigFile configFile = new SmartGuardianFanConfigFile(profileFilePath);
                configFile.Write(ref configs);
            }
            catch (System.Exception e)
            {
                throw ;
            }
        }

        /// <summary>
        /// Copies fields into the caller's existing objects, so both must be non-null. A file with
        /// fewer than two entries returns silently and leaves both untouched. Entries after the
        /// second are ignored.
        /// </summary>
        public void ReadFanConfig(int fanControlIndex, ref SmartGuardianFanConfig fanConfigS1, ref SmartGuardianFanConfig fanConfigS2)
        {
            SmartGuardianFanConfigCollection configs = new SmartGuardianFanConfigCollection();
            string profileFilePath = string.Empty;
            int i = 0;

            try
            {
                RetrieveProfileFilePath(fanControlIndex, out profileFilePath);
                SmartGuardianFanConfigFile configFile = new SmartGuardianFanConfigFile(profileFilePath);
                configFile.Read(ref configs);
                if (configs.Count < MAX_SLOPE_COUNT)
                {
                    return;
                }

                foreach (var item in configs)
                {
                    // Entry position decides the target: position 0 fills S1 and position 1 fills
                    // S2.
                    if (i == 0)
                    {
                        fanConfigS1.TemperatureLimitValueOfFanOff = item.TemperatureLimitValueOfFanOff;
                        fanConfigS1.TemperatureLimitValueOfFanStart = item.TemperatureLimitValueOfFanStart;
                        fanConfigS1.TemperatureLimitValueOfFanFullSpeed = item.TemperatureLimitValueOfFanFullSpeed;
                        fanConfigS1.StartPWM = item.StartPWM;
                        fanConfigS1.Slope = item.Slope;
                        fanConfigS1.DeltaTemperature = item.DeltaTemperature;
                        fanConfigS1.TargetZoneBoundary = item.TargetZoneBoundary;
                    }
                    else if (i == 1)
                    {
                        fanConfigS2.TemperatureLimitValueOfFanOff = item.TemperatureLimitValueOfFanOff;
                        fanConfigS2.TemperatureLimitValueOfFanStart = item.TemperatureLimitValueOfFanStart;
                        fanConfigS2.TemperatureLimitValueOfFanFullSpeed = item.TemperatureLimitValueOfFanFullSpeed;
                        fanConfigS2.StartPWM = item.StartPWM;
                        fanConfigS2.Slope = item.Slope;
                        fanConfigS2.DeltaTemperature = item.DeltaTemperature;
                        fanConfigS2.TargetZoneBoundary = item.TargetZoneBoundary;
                    }

                    i++;

                    if (i >= MAX_SLOPE_COUNT)
                        break;
                }
                

               
            }
            catch (System.Exception)
            {
                throw ;
            }
        }
        #endregion
        #endregion
        #region ..private helper method..
        /// <summary>
        /// Builds "&lt;working dir&gt;\Profile\FanConfig&lt;index&gt;.xml"; for example, index 0
        /// gives FanConfig0.xml. Like the calibration helper, it creates the hidden folder when
        /// missing and prints its creation time.
        /// </summary>
        private void RetrieveProfileFilePath(int fanControlIndex, out string pProfileFilePath)
        {
            string profileDirectoryPath = string.Empty;
            string currentPath = string.Empty;
            string fileName = string.Empty;
            pProfileFilePath = string.Empty;

            // using current path as start
            currentPath = WorkingDirectory.GetCurrentDirectory(true);
            profileDirectoryPath = System.IO.Path.Combine(currentPath, STR_PROFILE_FOLDER_NAME);

            if (!System.IO.Directory.Exists(profileDirectoryPath))
            {
                System.IO.DirectoryInfo directoryInfo = System.IO.Directory.CreateDirectory(profileDirectoryPath);
                directoryInfo.Attributes = System.IO.FileAttributes.Hidden | System.IO.FileAttributes.Directory;
                System.Console.WriteLine("The directory was created successfully at {0}.", System.IO.Directory.GetCreationTime(profileDirectoryPath));
            }

            fileName = string.Format("{0}{1}.{2}", STR_FAN_PROFILE_PREFIX_NAME, fanControlIndex, STR_FAN_PROFILE_EXTENSION_NAME);
            pProfileFilePath = System.IO.Path.Combine(profileDirectoryPath, fileName);

        }

        /// <summary>
        /// Gives the Profile folder path without checking for the folder or creating it.
        /// </summary>
        private void RetrieveProfileDirectoryPath(out string pProfilePath)
        {
            string currentPath = string.Empty;
            pProfilePath = string.Empty;

            // using current path as start
            currentPath = WorkingDirectory.GetCurrentDirectory(true);

            pProfilePath = System.IO.Path.Combine(currentPath, STR_PROFILE_FOLDER_NAME);
        }
        #endregion
    }
}
