/*
 * Keeps the system-alert settings in a profile file whose path the constructor fixes under a
 * Profile folder of the working directory. The settings are a cycle detection time plus per-sensor
 * alert entries for frequency, voltage, fan and temperature. Loading reads the file when it
 * exists; otherwise it builds default entries from a live sensor snapshot and writes them, so the
 * first load also creates the file. Saving rewrites the file from the caller's lists, and renewing
 * copies current fan and temperature readings into matching entries. If the cycle-time read hits
 * an XML error, the file is deleted and rebuilt. One lazily created hardware monitor serves every
 * call that needs readings.
 */
using System;
using System.IO;
using System.Xml;
using System.Collections.Generic;
using System.Reflection;

using Norrano.NativeAPI;
using Norrano.SystemManagement;
using Norrano.EnvironemntControl;
using Norrano.EnvironemntControl.HwMonitor;

namespace Norrano.EnvironemntControl.HwMonitor.SystemAlert
{
    public class SystemAlertDataConfigManager
    {
        /// <summary>
        /// Resolving the path also creates the Profile folder when it is missing, so constructing
        /// an instance touches the file system and can throw if the folder cannot be created.
        /// </summary>
        public SystemAlertDataConfigManager()
        {
            string strConfigFilepath = String.Empty;

            // create profile folder 
            this.RetrieveProfileFilePath(out strConfigFilepath);

            this.SystemAlertConfigFilePath = strConfigFilepath;
            
        }
        
        /// <summary>
        /// Every load, save and create uses this path. An empty value makes the create and read
        /// helpers throw ArgumentException, while CreateAlertConfig only skips its delete.
        /// </summary>
        public String SystemAlertConfigFilePath
        {
            get;
            set;
        }

        /// <summary>
        /// Takes a fresh sensor snapshot and copies each reading's value into CurrentLimitValue of
        /// every fan or temperature entry with the same type and DeviceUUID. When several readings
        /// match, the last one wins; unmatched entries keep their value, and nothing is written to
        /// the file.
        /// </summary>
        public virtual void RenewSensorDataInAlertConfig
            (ref List<SystemAlertDataConfig> pFanAlertConfigs, 
             ref List<SystemAlertDataConfig> pTemperatureAlertConfigs)
        {
            HardwareMonitoredDataCollection hwMonitoredDataCollection = new HardwareMonitoredDataCollection();

            try
            {
                // Created on first use and kept for later calls here and in
                // CreateDefaultAlertProbeConfigFile.
                if (m_hardwareMonitorMgr == null)
                {
                    m_hardwareMonitorMgr = new HardwareMonitorHwRegister();
                }

                m_hardwareMonitorMgr.GetCurrentMonitoredData(ref hwMonitoredDataCollection, false, false);

                foreach (SystemAlertDataConfig alertConfig in pFanAlertConfigs)
                {
                    foreach (HardwareMonitoredData hwData in hwMonitoredDataCollection)
                    {
                        if ((hwData.Type == SensorTypes.Fan) &&

                            (alertConfig.DeviceUUID == hwData.DeviceUUID))
                        {
                            alertConfig.CurrentLimitValue = hwData.Value;
                        }
                    }
                }

                foreach (SystemAlertDataConfig alertConfig in pTemperatureAlertConfigs)
                {
                    foreach (HardwareMonitoredData hwData in hwMonitoredDataCollection)
                    {
                        if ((hwData.Type == SensorTypes.Temperature) &&

                            (alertConfig.DeviceUUID == hwData.DeviceUUID))
                        {
                            alertConfig.CurrentLimitValue = hwData.Value;
                        }
                    }
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Delegates to UpdateAlertConfigFile, which clamps a negative cycle time to 0. It returns
        /// without writing, and without any error, when any of the four lists is empty.
        /// </summary>
        public virtual void SaveAlertConfig(int cycleDetectionTime,
                                            ref List<SystemAlertDataConfig> pFrequencyAlertConfigs, 
                                            ref List<SystemAlertDataConfig> pVoltageAlertConfigs, 
                                            ref List<SystemAlertDataConfig> pFanAlertConfigs, 
                                            ref List<SystemAlertDataConfig> pTemperatureAlertConfigs)
        {
            try
            {
                this.UpdateAlertConfigFile(cycleDetectionTime,
                                           ref pFrequencyAlertConfigs,  
                                           ref pVoltageAlertConfigs, 
                                           ref pFanAlertConfigs, 
                                           ref pTemperatureAlertConfigs);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Yields VAL_MAX_CYCLE_DETECTION (3) when the file does not exist, and otherwise the
        /// stored value. A file that fails XML parsing is replaced by defaults along the way.
        /// </summary>
        public virtual void GetCycleDetectionTime(ref int cycleDetectionTime)
        {
            try
            {
                this.RetrieveCycleDetectionTime(ref cycleDetectionTime);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Fills only the fan and temperature lists. Like the five-list overload, it reads the file
        /// when one exists and writes a default file when none does.
        /// </summary>
        public virtual void LoadAlertConfig(ref int cycleDetectionTime, 
                                            ref List<SystemAlertDataConfig> pFanAlertConfigs, 
                                            ref List<SystemAlertDataConfig> pTemperatureAlertConfigs)
        {
            try
            {
                LoadAlertDefaultConfig(ref cycleDetectionTime, ref pFanAlertConfigs, ref pTemperatureAlertConfigs);
            }
            catch
            {
                throw;
            }
        }

        public virtual void LoadAlertDefaultConfig(ref int cycleDetectionTime,
                                                            ref List<SystemAlertDataConfig> pFanAlertConfigs,
                                                            ref List<SystemAlertDataConfig> pTemperatureAlertConfigs)
        {
            try
            {
                // Frequency and voltage entries land in these local lists and are discarded,
                // although a freshly built default file still contains them.
                List<SystemAlertDataConfig> pTempFrequencyAlertConfigs = new List<SystemAlertDataConfig>();
                List<SystemAlertDataConfig> pTempVoltageAlertConfigs = new List<SystemAlertDataConfig>();
                
                //result to only retrieve fan and temp config
                RetrieveAlertConfigFromFile(ref cycleDetectionTime, ref pTempFrequencyAlertConfigs, ref pTempVoltageAlertConfigs, ref pFanAlertConfigs, ref pTemperatureAlertConfigs);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Refills all four lists and the cycle time from the file, creating the file from live
        /// sensor data first when it does not exist.
        /// </summary>
        public virtual void LoadAlertConfig(ref int cycleDetectionTime, 
                                            ref List<SystemAlertDataConfig> pFrequencyAlertConfigs, 
                                            ref List<SystemAlertDataConfig> pVoltageAlertConfigs, 
                                            ref List<SystemAlertDataConfig> pFanAlertConfigs, 
                                            ref List<SystemAlertDataConfig> pTemperatureAlertConfigs)
        {
            try
            {
                RetrieveAlertConfigFromFile(ref cycleDetectionTime, ref pFrequencyAlertConfigs, ref pVoltageAlertConfigs, ref pFanAlertConfigs, ref pTemperatureAlertConfigs);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Deleting first is what makes RetrieveAlertConfigFromFile take its create branch; without
        /// it, the existing file would simply be read. The lists it fills are thrown away, so the
        /// new file is the only result. With an empty path, the delete is skipped and the create
        /// step throws ArgumentException.
        /// </summary>
        public virtual void CreateAlertConfig()
        {
            String strFileName = String.Empty;
            int iCycleDetectionTime = 0;
            List<SystemAlertDataConfig> freqAlertConfigs;
            List<SystemAlertDataConfig> voltAlertConfigs;
            List<SystemAlertDataConfig> fanAlertConfigs; 
            List<SystemAlertDataConfig> tempAlertConfigs; 

            // remove existing config file
            strFileName = this.SystemAlertConfigFilePath;

            if (strFileName.Length > 0)
            {
                if (System.IO.File.Exists(strFileName))
                {
                    System.IO.File.Delete(strFileName);
                }
            }

            freqAlertConfigs = new List<SystemAlertDataConfig>();
            voltAlertConfigs = new List<SystemAlertDataConfig>();
            fanAlertConfigs = new List<SystemAlertDataConfig>();
            tempAlertConfigs = new List<SystemAlertDataConfig>();
                
            // create the config file
            this.RetrieveAlertConfigFromFile(ref iCycleDetectionTime, ref freqAlertConfigs, ref voltAlertConfigs, ref fanAlertConfigs, ref tempAlertConfigs);
        }

        private void RetrieveCycleDetectionTime(ref int cycleDetectionTime)
        {
           
            string strConfigFilepath = String.Empty;
           
            try
            {
                // Set before the existence check, so a missing file leaves the default of 3.
                cycleDetectionTime = VAL_MAX_CYCLE_DETECTION;

                strConfigFilepath = this.SystemAlertConfigFilePath;

                if (System.IO.File.Exists(strConfigFilepath))
                {
                    // The reader zeroes the value before reading, so an exception after that point
                    // leaves 0 in the caller's variable.
                    ReadCycleDetectionTimeFromFile(strConfigFilepath, ref cycleDetectionTime);
                }
                
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Chooses between reading and creating by File.Exists alone; both branches clear the lists
        /// before they fill them.
        /// </summary>
        private void RetrieveAlertConfigFromFile(ref int cycleDetection, 
                                                 ref List<SystemAlertDataConfig> pFrequencyAlertConfigs, 
                                                 ref List<SystemAlertDataConfig> pVoltageAlertConfigs, 
                                                 ref List<SystemAlertDataConfig> pFanAlertConfigs, 
                                                 ref List<SystemAlertDataConfig> pTemperatureAlertConfigs)
        {
            string strConfigFilepath = String.Empty;

            try
            {
                strConfigFilepath = this.SystemAlertConfigFilePath;

                if (System.IO.File.Exists(strConfigFilepath))
                {
                    this.ReadAlertProbeConfigFromFile(strConfigFilepath, ref cycleDetection, ref pFrequencyAlertConfigs, ref pVoltageAlertConfigs, ref pFanAlertConfigs, ref pTemperatureAlertConfigs);
                }
                else
                {
                    this.CreateDefaultAlertProbeConfigFile(strConfigFilepath, ref cycleDetection, ref pFrequencyAlertConfigs, ref pVoltageAlertConfigs, ref pFanAlertConfigs, ref pTemperatureAlertConfigs);
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Builds one entry per live reading and keeps only frequency, voltage, fan and temperature
        /// entries. It numbers them and writes the file, replacing any file that exists. The lists
        /// and the cycle time, reset to 3, come back filled with the same data. The empty-path
        /// check runs before the lists are touched.
        /// </summary>
        private void CreateDefaultAlertProbeConfigFile(String xmlFilePath, 
                                                        ref int cycleDection, 
                                                        ref List<SystemAlertDataConfig> pFrequencyAlertConfigs, 
                                                        ref List<SystemAlertDataConfig> pVoltageAlertConfigs, 
                                                        ref List<SystemAlertDataConfig> pFanAlertConfigs, 
                                                        ref List<SystemAlertDataConfig> pTemperatureAlertConfigs)
        {
            if (xmlFilePath.Length == 0)
                throw new ArgumentException();

            if (pFrequencyAlertConfigs.Count > 0)
                pFrequencyAlertConfigs.Clear();

            if (pVoltageAlertConfigs.Count > 0)
                pVoltageAlertConfigs.Clear();

            if (pFanAlertConfigs.Count > 0)
                pFanAlertConfigs.Clear();

            if (pTemperatureAlertConfigs.Count > 0)
                pTemperatureAlertConfigs.Clear();

            try
            {
                SystemAlertDataConfigFile alertXmlFile = new SystemAlertDataConfigFile(xmlFilePath);
                HardwareMonitoredDataCollection hwMonitoredDataCollection = new HardwareMonitoredDataCollection();

                cycleDection = VAL_MAX_CYCLE_DETECTION;

                if (alertXmlFile.Exists)
                {
                    // delete the configure file
                    alertXmlFile.Delete();
                }

                if (m_hardwareMonitorMgr == null)
                {
                    m_hardwareMonitorMgr = new HardwareMonitorHwRegister();
                }

                // This snapshot decides which entries exist, so a sensor that does not report now
                // gets no entry in the file.
                m_hardwareMonitorMgr.GetCurrentMonitoredData(ref hwMonitoredDataCollection);

                SystemAlertDataConfig tempSysAlertProbeDataConfig;

                // instantial the data config according to monitored data
                foreach (HardwareMonitoredData hwData in hwMonitoredDataCollection)
                {
                    // A new object is created for each reading; a reading of any other type is
                    // built but added to no list.
                    tempSysAlertProbeDataConfig = new SystemAlertDataConfig();

                    tempSysAlertProbeDataConfig.Title           = hwData.Title;
                    tempSysAlertProbeDataConfig.DeviceUUID      = hwData.DeviceUUID;
                    tempSysAlertProbeDataConfig.CurrentLimitValue = hwData.Value;
                    tempSysAlertProbeDataConfig.Unit            = hwData.Unit;
                    tempSysAlertProbeDataConfig.DisplayItem     = true;
                    tempSysAlertProbeDataConfig.Type            = hwData.Type;

                    // Frequency and voltage entries become read-only, with limit 0 and an all-zero
                    // range, so the reading copied above is overwritten.
                    if (hwData.Type == SensorTypes.Frequency)
                    {
                        tempSysAlertProbeDataConfig.EnableAudio = false;
                        tempSysAlertProbeDataConfig.CurrentLimitValue = 0;

                        //Change for make read only setting
                        tempSysAlertProbeDataConfig.ReadOnly = true;
                        tempSysAlertProbeDataConfig.LimitValueRange.MaximumValue = 0;
                        tempSysAlertProbeDataConfig.LimitValueRange.BaseValue = 0;
                        tempSysAlertProbeDataConfig.LimitValueRange.Increment = 0;
                        tempSysAlertProbeDataConfig.LimitValueRange.Precision = 0;

                        pFrequencyAlertConfigs.Add(tempSysAlertProbeDataConfig);
                    }

                    if (hwData.Type == SensorTypes.Voltage)
                    {
                        tempSysAlertProbeDataConfig.EnableAudio = false;
                        tempSysAlertProbeDataConfig.CurrentLimitValue = 0;

                        //Change for make read only setting
                        tempSysAlertProbeDataConfig.ReadOnly = true;
                        tempSysAlertProbeDataConfig.LimitValueRange.MaximumValue = 0;
                        tempSysAlertProbeDataConfig.LimitValueRange.BaseValue = 0;
                        tempSysAlertProbeDataConfig.LimitValueRange.Increment = 0;
                        tempSysAlertProbeDataConfig.LimitValueRange.Precision = 0;

                        pVoltageAlertConfigs.Add(tempSysAlertProbeDataConfig);
                    }

                    // Fan entries start at 1500 within a range of 600 to 10000, with step 100 and
                    // precision 1, replacing the live reading.
                    if (hwData.Type == SensorTypes.Fan)
                    {
                        tempSysAlertProbeDataConfig.EnableAudio = false;
                        tempSysAlertProbeDataConfig.CurrentLimitValue = VAL_FAN_DEFAULT_LIMIT;

                        tempSysAlertProbeDataConfig.ReadOnly = false;
                        tempSysAlertProbeDataConfig.LimitValueRange.MaximumValue = VAL_FAN_MAX_LIMIT;
                        tempSysAlertProbeDataConfig.LimitValueRange.BaseValue = VAL_FAN_MIN_LIMIT;
                        tempSysAlertProbeDataConfig.LimitValueRange.Increment = VAL_FAN_DEFAULT_STEP;
                        tempSysAlertProbeDataConfig.LimitValueRange.Precision = 1;

                        pFanAlertConfigs.Add(tempSysAlertProbeDataConfig);
                    }

                    // Temperature entries start at 40 within a range of 0 to 100, with step 1 and
                    // precision 1, replacing the live reading.
                    if (hwData.Type == SensorTypes.Temperature)
                    {
                        tempSysAlertProbeDataConfig.EnableAudio = false;
                        tempSysAlertProbeDataConfig.CurrentLimitValue = VAL_TEMPERATURE_DEFAULT_LIMIT;

                        tempSysAlertProbeDataConfig.ReadOnly = false;
                        tempSysAlertProbeDataConfig.LimitValueRange.MaximumValue = VAL_TEMPERATURE_MAX_LIMIT;
                        tempSysAlertProbeDataConfig.LimitValueRange.BaseValue = VAL_TEMPERATURE_MIN_LIMIT;
                        tempSysAlertProbeDataConfig.LimitValueRange.Increment = VAL_TEMPERATURE_DEFAULT_STEP;
                        tempSysAlertProbeDataConfig.LimitValueRange.Precision = 1;

                        pTemperatureAlertConfigs.Add(tempSysAlertProbeDataConfig);
                    }
                }

                {
                    // One counter runs across all the lists in the order frequency, voltage,
                    // temperature, fan, which differs from the parameter order. For example, lists
                    // of 2, 3, 4 and 2 entries get numbers 0–1, 2–4, 5–8 and 9–10.
                    int i = 0;

                    foreach (SystemAlertDataConfig config in pFrequencyAlertConfigs)
                    {
                        config.SequenceNumber = i++;
                    }

                    foreach (SystemAlertDataConfig config in pVoltageAlertConfigs)
                    {
                        config.SequenceNumber = i++;
                    }

                    foreach (SystemAlertDataConfig config in pTemperatureAlertConfigs)
                    {
                        config.SequenceNumber = i++;
                    }

                    foreach (SystemAlertDataConfig config in pFanAlertConfigs)
                    {
                        config.SequenceNumber = i++;
                    }

                    // Writes the lists even when some are empty. UpdateAlertConfigFile writes
                    // nothing when any list is empty, so a later SaveAlertConfig with such a list
                    // leaves this file as it is.
                    alertXmlFile.Write(cycleDection, 
                                    ref pFrequencyAlertConfigs, 
                                    ref pVoltageAlertConfigs, 
                                    ref pFanAlertConfigs, 
                                    ref pTemperatureAlertConfigs);
                }

            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Zeroes the value, then throws ArgumentException for an empty path and
        /// FileNotFoundException for a missing file. An XmlException is logged, and the file is
        /// deleted and rebuilt with defaults, which sets the value to 3. Any other exception
        /// propagates.
        /// </summary>
        private void ReadCycleDetectionTimeFromFile(String xmlFilePath, ref int cycleDetectionTime)
        {

            cycleDetectionTime = 0;

            if (xmlFilePath.Length == 0)
                throw new ArgumentException();
           
            SystemAlertDataConfigFile alertProbeXmlFile = new SystemAlertDataConfigFile(xmlFilePath);

            if (!alertProbeXmlFile.Exists)
                throw new FileNotFoundException();

            try
            {
                alertProbeXmlFile.Read(ref cycleDetectionTime);
            }
            catch (XmlException e)
            {
                // MethodBase.GetCurrentMethod().Name puts this method's name in front of the
                // parser message.
                Console.WriteLine("[{0}] Error: {1}", MethodBase.GetCurrentMethod().Name, e.Message);

                // file is incorrectly formatted, remove it, reload default config
                if (alertProbeXmlFile.Exists)
                {
                    // If the file has already gone by this point, the Exists guard skips the
                    // rebuild and the value stays 0.
                    alertProbeXmlFile.Delete();

                    List<SystemAlertDataConfig> pFrequencyAlertConfigs = new List<SystemAlertDataConfig>();
                    List<SystemAlertDataConfig> pVoltageAlertConfigs = new List<SystemAlertDataConfig>();
                    List<SystemAlertDataConfig> pFanAlertConfigs = new List<SystemAlertDataConfig>();
                    List<SystemAlertDataConfig> pTemperatureAlertConfigs = new List<SystemAlertDataConfig>();

                    // create the config file
                    CreateDefaultAlertProbeConfigFile(xmlFilePath, ref cycleDetectionTime, ref pFrequencyAlertConfigs, ref pVoltageAlertConfigs, ref pFanAlertConfigs, ref pTemperatureAlertConfigs);
                }

            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Checks for the file again, because the caller's check and this read are separate steps.
        /// Unlike the cycle-time reader, this method does not catch an XmlException, so it reaches
        /// the caller.
        /// </summary>
        private void ReadAlertProbeConfigFromFile(String xmlFilePath, 
                                                  ref int cycleDetectionTime, 
                                                  ref List<SystemAlertDataConfig> pFrequencyAlertConfigs, 
                                                  ref List<SystemAlertDataConfig> pVoltageAlertConfigs, 
                                                  ref List<SystemAlertDataConfig> pFanAlertConfigs, 
                                                  ref List<SystemAlertDataConfig> pTemperatureAlertConfigs)
        {
            if (xmlFilePath.Length == 0)
                throw new ArgumentException();

            if (pFrequencyAlertConfigs.Count > 0)
                pFrequencyAlertConfigs.Clear();

            if (pVoltageAlertConfigs.Count > 0)
                pVoltageAlertConfigs.Clear();

            if (pFanAlertConfigs.Count > 0)
                pFanAlertConfigs.Clear();

            if (pTemperatureAlertConfigs.Count > 0)
                pTemperatureAlertConfigs.Clear();

            try
            {
                SystemAlertDataConfigFile alertProbeXmlFile = new SystemAlertDataConfigFile(xmlFilePath);

                if (!alertProbeXmlFile.Exists)
                    throw new FileNotFoundException();

                alertProbeXmlFile.Read(ref cycleDetectionTime, ref pFrequencyAlertConfigs, ref pVoltageAlertConfigs, ref pFanAlertConfigs, ref pTemperatureAlertConfigs);

            }
            catch 
            {
                throw;
            }
        }
      
        private void UpdateAlertConfigFile(int cycleDetection, 
                                            ref List<SystemAlertDataConfig> pFrequencyAlertConfigs, 
                                            ref List<SystemAlertDataConfig> pVoltageAlertConfigs, 
                                            ref List<SystemAlertDataConfig> pFanAlertConfigs, 
                                            ref List<SystemAlertDataConfig> pTemperatureAlertConfigs)
        {
            string strXmlFilePath = String.Empty;


            // Only the local copy is clamped; for example, -5 is written as 0.
            if (cycleDetection < 0)
                cycleDetection = 0;

            // Any empty list cancels the save silently and leaves the existing file untouched.
            if((pFrequencyAlertConfigs.Count == 0) || (pVoltageAlertConfigs.Count == 0) || (pFanAlertConfigs.Count == 0) || (pTemperatureAlertConfigs.Count == 0))
            {
                return;
            }
            
            try
            {
                strXmlFilePath = this.SystemAlertConfigFilePath;

                SystemAlertDataConfigFile alertProbeConfigFile = new SystemAlertDataConfigFile(strXmlFilePath);

                alertProbeConfigFile.Write(cycleDetection, 
                                        ref pFrequencyAlertConfigs, 
                                        ref pVoltageAlertConfigs, 
                                        ref pFanAlertConfigs,
                                        ref pTemperatureAlertConfigs);

            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Joins the folder Profile to the directory from
        /// WorkingDirectory.GetCurrentDirectory(true) and adds the name SystemAlertConfig.xml,
        /// giving &lt;dir&gt;/Profile/SystemAlertConfig.xml with the platform separator. The folder
        /// is marked hidden only when this call creates it; an existing folder's attributes are
        /// left alone.
        /// </summary>
        private void RetrieveProfileFilePath(out String pProfileFilePath)
        {
            String _currentWorkDir = String.Empty;
            String FolderPath = String.Empty;
            String profileFilepath = String.Empty;

            pProfileFilePath = String.Empty;

            _currentWorkDir = WorkingDirectory.GetCurrentDirectory(true);

            FolderPath = Path.Combine(_currentWorkDir, STR_PROFILE_FOLDER_NAME);

            if (!Directory.Exists(FolderPath))
            {
                DirectoryInfo di = Directory.CreateDirectory(FolderPath);

                //Set directory attribute to hidden
                di.Attributes = FileAttributes.Hidden | FileAttributes.Directory;

                Console.WriteLine("The directory was created successfully at {0}.",
                                                    Directory.GetCreationTime(FolderPath));
            }

            profileFilepath = String.Format("{0}.{1}", STR_SYSTEMALERT_PROFILE_PREFIX_NAME, STR_SYSTEMALERT_PROFILE_EXTENSION_NAME);

            pProfileFilePath = Path.Combine(FolderPath, profileFilepath);
        }

        /// <summary>
        /// Returns the same folder path without checking for it or creating it.
        /// </summary>
        private void RetrieveProfileDirectoryPath(out String pProfilePath)
        {
            String _currentWorkDir = String.Empty;

            pProfilePath = String.Empty;

            _currentWorkDir = WorkingDirectory.GetCurrentDirectory(true);

            pProfilePath = Path.Combine(_currentWorkDir, STR_PROFILE_FOLDER_NAME);
        }

        // Type Defines
        protected const int VAL_MAX_CYCLE_DETECTION = 3;

        /// <summary>
        /// Defaults for fan entries: the default limit of 1500 lies inside the 600 to 10000 range
        /// and is nine steps of 100 above the base.
        /// </summary>
        protected const int VAL_FAN_DEFAULT_LIMIT = 1500;
        protected const int VAL_FAN_DEFAULT_STEP = 100;
        protected const int VAL_FAN_MAX_LIMIT = 10000;
        protected const int VAL_FAN_MIN_LIMIT = 600;

        /// <summary>
        /// Defaults for temperature entries: 40 lies inside the 0 to 100 range with step 1.
        /// </summary>
        protected const int VAL_TEMPERATURE_DEFAULT_LIMIT = 40;
        protected const int VAL_TEMPERATURE_DEFAULT_STEP = 1;
        protected const int VAL_TEMPERATURE_MAX_LIMIT = 100;
        protected const int VAL_TEMPERATURE_MIN_LIMIT = 0;

        private const String STR_PROFILE_FOLDER_NAME = "Profile";
        private const String STR_SYSTEMALERT_PROFILE_EXTENSION_NAME = "xml";
        private const String STR_SYSTEMALERT_PROFILE_PREFIX_NAME = "SystemAlertConfig";

        /// <summary>
        /// Declared as HardwareMonitor but created only as HardwareMonitorHwRegister, by the two
        /// lazy checks; it stays null until the first renew or default build.
        /// </summary>
        private HardwareMonitor m_hardwareMonitorMgr;
    }
}
