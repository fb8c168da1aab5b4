/*
 * Builds on one hardware-monitor backend to read live sensor data, save it to XML or load it back,
 * and keep a per-installation system alert profile of fan and temperature limits. The constructor
 * works out the profile path and creates a hidden Profile folder if needed. Initialize must run
 * before any data read or default-profile creation, because those calls go through the backend it
 * stores. Loading alerts reads the profile when it exists; when it does not, a default profile is
 * built from a fresh reading of all sensors, written to disk and returned. Saving writes
 * caller-edited lists back to the same path, which callers may replace through
 * SystemAlertConfigFilePath.
 */
using System;
using System.Collections.Generic;
using Norrano.EnvironemntControl.CoolingDevice.Fan;
using Norrano.EnvironemntControl.HwMonitor.SystemAlert;
using Norrano.SystemManagement;
using System.Xml;
using System.IO;
using System.Reflection;

namespace Norrano.EnvironemntControl.HwMonitor
{
    public class HardwareMonitorControl
    {
        /// <summary>
        /// Together these give the profile file name "SystemAlertConfig.xml" inside the "Profile"
        /// subfolder; see RetrieveProfileFilePath.
        /// </summary>
        private const string STR_PROFILE_FOLDER_NAME = "Profile";
        private const string STR_SYSTEMALERT_PROFILE_EXTENSION_NAME = "xml";
        private const string STR_SYSTEMALERT_PROFILE_PREFIX_NAME = "SystemAlertConfig";

        /// <summary>
        /// Scan time in seconds used when no profile exists and written into every newly built
        /// default profile.
        /// </summary>
        private const int VAL_MAX_CYCLE_DETECTION = 3;

        /// <summary>
        /// Fan alert defaults in the sensor's own unit: the limit starts at 1500 and can be set
        /// from 600 to 10000 in steps of 100.
        /// </summary>
        private const int VAL_FAN_DEFAULT_LIMIT = 1500;
        private const int VAL_FAN_DEFAULT_STEP = 100;
        private const int VAL_FAN_MAX_LIMIT = 10000;
        private const int VAL_FAN_MIN_LIMIT = 600;
        /// <summary>
        /// Temperature alert defaults: the limit starts at 40 and can be set from 0 to 100 in steps
        /// of 1.
        /// </summary>
        private const int VAL_TEMPERATURE_DEFAULT_LIMIT = 40;
        private const int VAL_TEMPERATURE_DEFAULT_STEP = 1;
        private const int VAL_TEMPERATURE_MAX_LIMIT = 100;
        private const int VAL_TEMPERATURE_MIN_LIMIT = 0;

        /// <summary>
        /// Stays null until Initialize; every data read and the default-profile builder call
        /// through it, so using them before Initialize throws NullReferenceException.
        /// </summary>
        private HardwareMonitor m_hwMonitorMgr;
        /// <summary>
        /// Touches the file system at construction: the profile folder is created (hidden) if
        /// missing, although the profile file itself is not created here. SourceType stays None
        /// until Initialize picks a backend.
        /// </summary>
        public HardwareMonitorControl()
        {
            string systemAlertFilePath = string.Empty;
            RetrieveProfileFilePath(out systemAlertFilePath);
            SystemAlertConfigFilePath = systemAlertFilePath;
            SourceType = HardwareMonitorSourceTypes.None;
        }
        public HardwareMonitorSourceTypes SourceType { get; protected set; }
        public string SystemAlertConfigFilePath { get; set; }

        /// <summary>
        /// Short form that turns multi-language support on and passes no fan manager.
        /// </summary>
        public void Initialize(HardwareMonitorSourceTypes sourceType)
        {
            try
            {
                Initialize(sourceType, true, null);
            }
            catch
            {
                throw;
            }
        }
        public void Initialize(HardwareMonitorSourceTypes sourceType, bool bEnableMultiLanguage)
        {
            try
            {
                Initialize(sourceType, bEnableMultiLanguage, null);
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// Only HwRegister gets the register-based backend and the fan manager; every other value,
        /// None included, falls back to the SMI backend and SourceType reports SMI, not the
        /// requested value. Calling it again replaces the backend.
        /// </summary>
        public void Initialize(HardwareMonitorSourceTypes sourceType, bool bEnableMultiLanguage, FanControl oFanManager)
        {
            try
            {
                if (sourceType == HardwareMonitorSourceTypes.HwRegister)
                {
                    m_hwMonitorMgr = new HardwareMonitorHwRegister(bEnableMultiLanguage, oFanManager);
                    SourceType = sourceType;
                }
                else
                {
                    m_hwMonitorMgr = new HardwareMonitorSmi(bEnableMultiLanguage);
                    SourceType = HardwareMonitorSourceTypes.SMI;
                }
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// Reads only the sensors of the given type; how the collection is filled is left to the
        /// backend.
        /// </summary>
        public void GetCurrentMonitoredData(SensorTypes sensorType, ref HardwareMonitoredDataCollection pHwMonitoredDatas)
        {
            try
            {
                m_hwMonitorMgr.GetCurrentMonitoredData(sensorType, ref pHwMonitoredDatas);
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// Same as the three-argument form with frequency and processor energy data both requested.
        /// </summary>
        public void GetCurrentMonitoredData(ref HardwareMonitoredDataCollection pHwMonitoredDatas)
        {
            try
            {
                GetCurrentMonitoredData(ref pHwMonitoredDatas, true, true);
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// Processor energy data is always requested by this form.
        /// </summary>
        public void GetCurrentMonitoredData(ref HardwareMonitoredDataCollection pHwMonitoredDatas, bool bFrequencyDatas)
        {
            try
            {
                GetCurrentMonitoredData(ref pHwMonitoredDatas, bFrequencyDatas, true);
            }
            catch 
            {
                throw;
            }
        }
        public void GetCurrentMonitoredData(ref HardwareMonitoredDataCollection pHwMonitoredDatas, bool bFrequencyDatas, bool bProcessorEnergyDatas)
        {             
            try
            {
                m_hwMonitorMgr.GetCurrentMonitoredData(ref pHwMonitoredDatas, bFrequencyDatas, bProcessorEnergyDatas);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// The file is replaced, not appended to, and ends up hidden; an empty collection throws
        /// ArgumentException (see HardwareMonitoredDataFile.Write).
        /// </summary>
        public void SaveXML(string xmlFilePath, ref HardwareMonitoredDataCollection pHwMonitoredDatas)
        {
            HardwareMonitoredDataFile hwMonitoredDataFile = new HardwareMonitoredDataFile(xmlFilePath);
            try
            {
                hwMonitoredDataFile.Write(ref pHwMonitoredDatas);
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// Clears the given collection and fills it from the file; a missing file throws
        /// FileNotFoundException.
        /// </summary>
        public void LoadXML(string xmlFilePath, ref HardwareMonitoredDataCollection pHwMonitoredDatas)
        {
            HardwareMonitoredDataFile hwMonitoredDataFile = new HardwareMonitoredDataFile(xmlFilePath);
            try
            {
                hwMonitoredDataFile.Read(ref pHwMonitoredDatas);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Produces the XML as a string without touching disk; an empty collection throws
        /// ArgumentException.
        /// </summary>
        public void ConvertToXmlFormat(ref HardwareMonitoredDataCollection sourceDatas, out string xmlDataBuffer)
        {
            try
            {
                HardwareMonitoredDataFile hwMonitoredDataFile = new HardwareMonitoredDataFile();
                hwMonitoredDataFile.ConvertToXmlFormat(ref sourceDatas, out xmlDataBuffer);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Reads the scan time and the fan and temperature alerts of the alert profile; a missing
        /// profile is first made from the current readings (needs Initialize).
        /// </summary>
        public void LoadAlertConfig(ref int cycleDetectionTime, ref List<SystemAlertDataConfig> pFanAlertConfigs, ref List<SystemAlertDataConfig> pTemperatureAlertConfigs)
        {
            try
            {
                RetrieveAlertConfigFromFile(ref cycleDetectionTime, ref pFanAlertConfigs, ref pTemperatureAlertConfigs);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Writes the scan time and the fan and temperature alerts into the alert profile.
        /// </summary>
        public void SaveAlertConfig(int cycleDetectionTime, ref List<SystemAlertDataConfig> pFanAlertConfigs, ref List<SystemAlertDataConfig> pTemperatureAlertConfigs)
        {
            try
            {
                UpdateAlertConfigFile(cycleDetectionTime, ref pFanAlertConfigs, ref pTemperatureAlertConfigs);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// The scan time of the alert profile in seconds (0: monitoring off); the default while
        /// there is no profile.
        /// </summary>
        public void GetCycleDetectionTime(ref int cycleDetectionTime)
        {
            try
            {
                RetrieveCycleDetectionTime(ref cycleDetectionTime);
            }
            catch
            {
                throw;
            }
        }

        //Manage system alert config files
        private void RetrieveCycleDetectionTime(ref int cycleDetectionTime)
        {
            string xmlFilePath = string.Empty;
            try
            {
                // Preset before the existence check so a missing profile still yields a usable
                // scan time of 3.
                cycleDetectionTime = VAL_MAX_CYCLE_DETECTION;

                xmlFilePath = SystemAlertConfigFilePath;

                if (File.Exists(xmlFilePath))
                {
                    ReadCycleDetectionTimeFromFile(xmlFilePath, ref cycleDetectionTime);
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Two-list path used by LoadAlertConfig: when the profile is missing, it builds a default
        /// one, which needs Initialize to have run.
        /// </summary>
        private void RetrieveAlertConfigFromFile(ref int cycleDetection, ref List<SystemAlertDataConfig> pFanAlertConfigs, ref List<SystemAlertDataConfig> pTemperatureAlertConfigs)
        {
            string xmlFilePath = string.Empty;
            try
            {
                xmlFilePath = SystemAlertConfigFilePath;

                if (File.Exists(xmlFilePath))
                {
                    ReadAlertProbeConfigFromFile(xmlFilePath, ref cycleDetection, ref pFanAlertConfigs, ref pTemperatureAlertConfigs);
                }
                else
                {
                    //Fail to read config file, replace it with default config file
                    List<SystemAlertDataConfig> defaultFanDataConfig = new List<SystemAlertDataConfig>();
                    List<SystemAlertDataConfig> defaultTemperatureDataConfig = new List<SystemAlertDataConfig>();
                    // The two scratch lists take the frequency and voltage slots of the builder
                    // and are dropped afterwards, so only fan and temperature entries reach the
                    // caller, while the written file still holds all four groups.
                    CreateDefaultAlertProbeConfigFile(xmlFilePath, ref cycleDetection, ref defaultFanDataConfig, ref defaultTemperatureDataConfig, ref pFanAlertConfigs, ref pTemperatureAlertConfigs);                      
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Four-list variant of the same read-or-create logic, returning frequency and voltage
        /// entries as well.
        /// </summary>
        private void RetrieveAlertConfigFromFile(ref int cycleDetection, ref List<SystemAlertDataConfig> pFrequencyAlertConfigs, ref List<SystemAlertDataConfig> pVoltageAlertConfigs, ref List<SystemAlertDataConfig> pFanAlertConfigs, ref List<SystemAlertDataConfig> pTemperatureAlertConfigs)
        {
            string xmlFilePath = string.Empty;
            try
            {
                xmlFilePath = SystemAlertConfigFilePath;

                if (File.Exists(xmlFilePath))
                {
                    ReadAlertProbeConfigFromFile(xmlFilePath, ref cycleDetection, ref pFrequencyAlertConfigs, ref pVoltageAlertConfigs, ref pFanAlertConfigs, ref pTemperatureAlertConfigs);
                }
                else
                {
                    CreateDefaultAlertProbeConfigFile(xmlFilePath, ref cycleDetection, ref pFrequencyAlertConfigs, ref pVoltageAlertConfigs, ref pFanAlertConfigs, ref pTemperatureAlertConfigs);                    
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Rebuilds the profile from scratch: clears the four lists, deletes any existing file,
        /// reads every sensor once through the backend, turns each reading into one alert entry by
        /// sensor type, numbers the entries and writes them all with the default scan time.
        /// </summary>
        private void CreateDefaultAlertProbeConfigFile(string xmlFilePath, ref int cycleDection, ref List<SystemAlertDataConfig> pFrequencyAlertConfigs, ref List<SystemAlertDataConfig> pVoltageAlertConfigs, ref List<SystemAlertDataConfig> pFanAlertConfigs, ref List<SystemAlertDataConfig> pTemperatureAlertConfigs)
        {
            // An empty path is rejected before any list is cleared, so the caller's lists are left
            // as they were.
            if (xmlFilePath.Length == 0) { throw new ArgumentException(); }

            //Clear old configs
            if (pFrequencyAlertConfigs.Count > 0) { pFrequencyAlertConfigs.Clear(); }
            if (pVoltageAlertConfigs.Count > 0) { pVoltageAlertConfigs.Clear(); }
            if (pFanAlertConfigs.Count > 0) { pFanAlertConfigs.Clear(); }
            if (pTemperatureAlertConfigs.Count > 0) { pTemperatureAlertConfigs.Clear(); }

            try
            {
                SystemAlertDataConfigFile oSysAlertDataCfgFile = new SystemAlertDataConfigFile(xmlFilePath);
                HardwareMonitoredDataCollection currentMonitoredDatas = new HardwareMonitoredDataCollection();

                // Written back through the ref parameter, so callers receive the default scan time
                // of 3 as well as the new file.
                cycleDection = VAL_MAX_CYCLE_DETECTION;
                if (oSysAlertDataCfgFile.Exists) { oSysAlertDataCfgFile.Delete(); }

                // Needs Initialize; the title, device id, unit and type of every entry come from
                // this single reading.
                m_hwMonitorMgr.GetCurrentMonitoredData(ref currentMonitoredDatas);

                foreach(HardwareMonitoredData objData in currentMonitoredDatas)
                {
                    SystemAlertDataConfig cfg = new SystemAlertDataConfig();
                    cfg.Title = objData.Title;
                    cfg.DeviceUUID = objData.DeviceUUID;
                    // Set from the live reading here, but each of the four handled sensor types
                    // overwrites it below.
                    cfg.CurrentLimitValue = objData.Value;
                    cfg.Unit = objData.Unit;                    
                    cfg.DisplayItem = true;
                    cfg.Type = objData.Type;

                    // Frequency and voltage entries are read-only with a zero limit and zeroed
                    // range, so they act as display-only rows; fan and temperature entries get
                    // editable limits from the constants; any other sensor type is dropped and
                    // never reaches the profile.
                    switch (objData.Type)
                    {
                        case SensorTypes.Frequency:
                            cfg.EnableAudio = false;
                            cfg.CurrentLimitValue = 0;
                            cfg.ReadOnly = true;
                            cfg.LimitValueRange.MaximumValue = 0;
                            cfg.LimitValueRange.BaseValue = 0;
                            cfg.LimitValueRange.Increment = 0;
                            cfg.LimitValueRange.Precision = 0;
                            pFrequencyAlertConfigs.Add(cfg);
                            break;

                        case SensorTypes.Voltage:
                            cfg.EnableAudio = false;
                            cfg.CurrentLimitValue = 0;
                            cfg.ReadOnly = true;
                            cfg.LimitValueRange.MaximumValue = 0;
                            cfg.LimitValueRange.BaseValue = 0;
                            cfg.LimitValueRange.Increment = 0;
                            cfg.LimitValueRange.Precision = 0;
                            pVoltageAlertConfigs.Add(cfg);
                            break;

                        case SensorTypes.Fan:
                            cfg.EnableAudio = false;
                            cfg.CurrentLimitValue = VAL_FAN_DEFAULT_LIMIT;
                            cfg.ReadOnly = false;
                            cfg.LimitValueRange.MaximumValue = VAL_FAN_MAX_LIMIT;
                            cfg.LimitValueRange.BaseValue = VAL_FAN_MIN_LIMIT;
                            cfg.LimitValueRange.Increment = VAL_FAN_DEFAULT_STEP;
                            cfg.LimitValueRange.Precision = 1;
                            pFanAlertConfigs.Add(cfg);
                            break;

                        case SensorTypes.Temperature:                                             
                            cfg.EnableAudio = false;
                            cfg.CurrentLimitValue = VAL_TEMPERATURE_DEFAULT_LIMIT;
                            cfg.ReadOnly = false;
                            cfg.LimitValueRange.MaximumValue = VAL_TEMPERATURE_MAX_LIMIT;
                            cfg.LimitValueRange.BaseValue = VAL_TEMPERATURE_MIN_LIMIT;
                            cfg.LimitValueRange.Increment = VAL_TEMPERATURE_DEFAULT_STEP;
                            cfg.LimitValueRange.Precision = 1;
                            pTemperatureAlertConfigs.Add(cfg);
                            break;
                        default:
                            break;
                    }
                }

                {
                    // Numbers run across all four lists in the order frequency, voltage,
                    // temperature, fan; for example 2 frequency, 0 voltage, 3 temperature and 2
                    // fan entries get 0-1, 2-4 and 5-6.
                    int seqNr = 0;
                    foreach (SystemAlertDataConfig cfg in pFrequencyAlertConfigs) { cfg.SequenceNumber = seqNr++; }
                    foreach (SystemAlertDataConfig cfg in pVoltageAlertConfigs) { cfg.SequenceNumber = seqNr++; }
                    foreach (SystemAlertDataConfig cfg in pTemperatureAlertConfigs) { cfg.SequenceNumber = seqNr++; }
                    foreach (SystemAlertDataConfig cfg in pFanAlertConfigs) { cfg.SequenceNumber = seqNr++; }
                    // Writes even when every list is empty, leaving a profile that holds only the
                    // scan time.
                    oSysAlertDataCfgFile.Write(cycleDection, ref pFrequencyAlertConfigs, ref pVoltageAlertConfigs, ref pFanAlertConfigs, ref pTemperatureAlertConfigs);
                }                
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Reads just the scan time. On an XmlException it logs to the console, deletes the file
        /// and rebuilds a default profile from live readings, which sets the scan time to 3; any
        /// other exception is passed on.
        /// </summary>
        private void ReadCycleDetectionTimeFromFile(string xmlFilePath, ref int cycleDetectionTime)
        {
            // Resets to 0 first, overwriting any default the caller preset before the file is
            // read.
            cycleDetectionTime = 0;

            if(xmlFilePath.Length == 0) { throw new ArgumentException(); }

            SystemAlertDataConfigFile oSysAlertDataCfgFile = new SystemAlertDataConfigFile(xmlFilePath);
            // Covers the file disappearing between the caller's existence check and this call.
            if(!oSysAlertDataCfgFile.Exists) { throw new FileNotFoundException(); }

            try
            {
                
                oSysAlertDataCfgFile.Read(ref cycleDetectionTime);
            }
            catch (XmlException ex)
            {
                //Fail to read config file, replace it with default config file
                Console.WriteLine("[{0}] Error: {1}", MethodBase.GetCurrentMethod().Name, ex.Message);

                // The rebuild needs Initialize; if it fails, that exception leaves this catch
                // block and reaches the caller.
                if (oSysAlertDataCfgFile.Exists)
                { 
                    oSysAlertDataCfgFile.Delete();
                    List<SystemAlertDataConfig> fanAlertConfigs = new List<SystemAlertDataConfig>();
                    List<SystemAlertDataConfig> temperatureAlertConfigs = new List<SystemAlertDataConfig>();
                    List<SystemAlertDataConfig> cpuFrquencyAlertDataConfigs = new List<SystemAlertDataConfig>();
                    List<SystemAlertDataConfig> cpuVoltageAlertDataConfigs = new List<SystemAlertDataConfig>();
                    CreateDefaultAlertProbeConfigFile(xmlFilePath, ref cycleDetectionTime, ref fanAlertConfigs, ref cpuFrquencyAlertDataConfigs, ref cpuVoltageAlertDataConfigs, ref temperatureAlertConfigs);         
                }
            }
            catch
            {            
                throw;
            }
        }

        /// <summary>
        /// Fills only the fan and temperature lists and the scan time. The lists are cleared before
        /// the existence check, so a missing file leaves them empty rather than unchanged.
        /// </summary>
        private void ReadAlertProbeConfigFromFile(string xmlFilePath, ref int cycleDetectionTime, ref List<SystemAlertDataConfig> pFanAlertConfigs, ref List<SystemAlertDataConfig> pTemperatureAlertConfigs)
        {
            if (xmlFilePath.Length == 0) { throw new ArgumentException(); }

            //Clear old configs
            if (pFanAlertConfigs.Count > 0) { pFanAlertConfigs.Clear(); }
            if (pTemperatureAlertConfigs.Count > 0) { pTemperatureAlertConfigs.Clear(); }

            try
            { 
                SystemAlertDataConfigFile oSysAlertDataCfgFile = new SystemAlertDataConfigFile(xmlFilePath);
                if(!oSysAlertDataCfgFile.Exists)
                {
                    throw new FileNotFoundException();
                }

                oSysAlertDataCfgFile.Read(ref cycleDetectionTime, ref pFanAlertConfigs, ref pTemperatureAlertConfigs);
            }
            catch
            {
                throw; 
            }
        }

        /// <summary>
        /// Four-list counterpart of the read above, filling frequency and voltage entries too; the
        /// same clear-before-check order applies.
        /// </summary>
        private void ReadAlertProbeConfigFromFile(string xmlFilePath, ref int cycleDetectionTime, ref List<SystemAlertDataConfig> pFrequencyAlertConfigs, ref List<SystemAlertDataConfig> pVoltageAlertConfigs, ref List<SystemAlertDataConfig> pFanAlertConfigs, ref List<SystemAlertDataConfig> pTemperatureAlertConfigs)
        {
            if (xmlFilePath.Length == 0) { throw new ArgumentException(); }

            //Clear old configs
            if (pFrequencyAlertConfigs.Count > 0) { pFrequencyAlertConfigs.Clear(); }
            if (pVoltageAlertConfigs.Count > 0) { pVoltageAlertConfigs.Clear(); }
            if (pFanAlertConfigs.Count > 0) { pFanAlertConfigs.Clear(); }
            if (pTemperatureAlertConfigs.Count > 0) { pTemperatureAlertConfigs.Clear(); }

            try
            { 
                SystemAlertDataConfigFile oSysAlertDataCfgFile = new SystemAlertDataConfigFile(xmlFilePath);
                if(!oSysAlertDataCfgFile.Exists)
                {
                    throw new FileNotFoundException();
                }

                oSysAlertDataCfgFile.Read(ref cycleDetectionTime, ref pFrequencyAlertConfigs, ref pVoltageAlertConfigs, ref pFanAlertConfigs, ref pTemperatureAlertConfigs);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Negative scan times are stored as 0. When either list is empty the method returns
        /// without writing anything, so the existing profile stays as it was.
        /// </summary>
        private void UpdateAlertConfigFile(int cycleDetection, ref List<SystemAlertDataConfig> pFanAlertConfigs, ref List<SystemAlertDataConfig> pTemperatureAlertConfigs)
        {
            string xmlFilePath = string.Empty;

            if(cycleDetection < 0) { cycleDetection = 0; }

            if((pFanAlertConfigs.Count == 0) || (pTemperatureAlertConfigs.Count == 0)) { return; }

            try
            {
                xmlFilePath = SystemAlertConfigFilePath;
                SystemAlertDataConfigFile oSysAlertDataCfgFile = new SystemAlertDataConfigFile(xmlFilePath);
                oSysAlertDataCfgFile.Write(cycleDetection, ref pFanAlertConfigs, ref pTemperatureAlertConfigs);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Same rules as the two-list update, but an empty list in any of the four groups cancels
        /// the write.
        /// </summary>
        private void UpdateAlertConfigFile(int cycleDetection, ref List<SystemAlertDataConfig> pFrequencyAlertConfigs, ref List<SystemAlertDataConfig> pVoltageAlertConfigs, ref List<SystemAlertDataConfig> pFanAlertConfigs, ref List<SystemAlertDataConfig> pTemperatureAlertConfigs)
        {
            string xmlFilePath = string.Empty;

            if(cycleDetection < 0) { cycleDetection = 0; }

            if((pFrequencyAlertConfigs.Count == 0) || 
               (pVoltageAlertConfigs.Count == 0) || 
               (pFanAlertConfigs.Count == 0) || 
               (pTemperatureAlertConfigs.Count == 0)) { return; }

            
            try
            {
                xmlFilePath = SystemAlertConfigFilePath;
                SystemAlertDataConfigFile oSysAlertDataCfgFile = new SystemAlertDataConfigFile(xmlFilePath);
                oSysAlertDataCfgFile.Write(cycleDetection, ref pFrequencyAlertConfigs, ref pVoltageAlertConfigs, ref pFanAlertConfigs, ref pTemperatureAlertConfigs);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// The path is built from WorkingDirectory.GetCurrentDirectory(true) plus Profile and the
        /// prefix and extension constants. A missing folder is created, marked hidden and its
        /// creation time logged to the console; the file itself is not checked or created.
        /// </summary>
        private void RetrieveProfileFilePath(out string pProfileFilePath)
        {
            const string STR_FOLDER_NAME = STR_PROFILE_FOLDER_NAME;
            const string STR_EXTENSION_NAME = STR_SYSTEMALERT_PROFILE_EXTENSION_NAME;
            const string STR_PREFIX_NAME = STR_SYSTEMALERT_PROFILE_PREFIX_NAME;

            string currentDirectory = string.Empty;
            string profileDirectory = string.Empty;
            string profileFileName = string.Empty;

            pProfileFilePath = string.Empty;

            currentDirectory = WorkingDirectory.GetCurrentDirectory(true);
            profileDirectory = Path.Combine(currentDirectory, STR_FOLDER_NAME);

            if(!Directory.Exists(profileDirectory))
            {
                DirectoryInfo oDirInfo = Directory.CreateDirectory(profileDirectory);
                oDirInfo.Attributes = FileAttributes.Hidden | FileAttributes.Directory;
                Console.WriteLine("The directory was created successfully at {0}.", Directory.GetCreationTime(profileDirectory));
            }

            profileFileName = string.Format("{0}.{1}", STR_PREFIX_NAME, STR_EXTENSION_NAME);
            pProfileFilePath = Path.Combine(profileDirectory, profileFileName);
        }

        /// <summary>
        /// Builds the same Profile folder path without creating the folder.
        /// </summary>
        private void RetrieveProfileDirectoryPath(out string pProfilePath)
        {
            const string STR_FOLDER_NAME = STR_PROFILE_FOLDER_NAME;

            string currentDirectory = string.Empty;
            pProfilePath = string.Empty;

            currentDirectory = WorkingDirectory.GetCurrentDirectory(true);
            pProfilePath = Path.Combine(currentDirectory, STR_FOLDER_NAME);
        }
    }
}
