/*
 * Keeps an XML file of per-sensor alert settings in step with the machine's hardware monitor.
 * Every full load goes through RetrieveAlertConfigFromFile. That method reads the file at
 * SystemAlertConfigFilePath when it exists, and otherwise polls the sensors, builds defaults per
 * sensor type and writes them out, so the first full read creates the file. Saves go through
 * UpdateAlertConfigFile, which writes only when all five sensor lists are non-empty. The hardware
 * monitor is created lazily and shared between the default builder and the live fan and
 * temperature refresh.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.IO;
using System.Reflection;
using Norrano.SystemManagement;

namespace Norrano.EnvironemntControl.HwMonitor.SystemAlert
{
    /// <summary>
    /// The overrides handle at most four sensor lists and keep the power settings internal, while
    /// the six-list overloads expose the power list directly.
    /// </summary>
    public class SystemAlertDataConfigManagerEx : SystemAlertDataConfigManager
    {
        /// <summary>
        /// Created as a HardwareMonitorHwRegister on first need, then reused by both
        /// RenewSensorDataInAlertConfig and CreateDefaultAlertProbeConfigFile.
        /// </summary>
        private HardwareMonitor m_hardwareMonitorMgr;

        public SystemAlertDataConfigManagerEx()
        {
        }

        /// <summary>
        /// Overwrites CurrentLimitValue of each fan and temperature setting with the live reading
        /// whose type and DeviceUUID both match, and neither reads nor writes the file. A setting
        /// with no matching reading keeps its value, and if several readings match, the last one in
        /// the collection wins.
        /// </summary>
        public override void RenewSensorDataInAlertConfig(ref List<SystemAlertDataConfig> pFanAlertConfigs, ref List<SystemAlertDataConfig> pTemperatureAlertConfigs)
        {
            HardwareMonitoredDataCollection dataCollection = new HardwareMonitoredDataCollection();
            try
            {   
                if (m_hardwareMonitorMgr == null)
                    m_hardwareMonitorMgr = new HardwareMonitorHwRegister();
                // Polls the sensors once up front so both loops below match against the same
                // snapshot.
                m_hardwareMonitorMgr.GetCurrentMonitoredData(ref dataCollection, false, false);
                foreach (SystemAlertDataConfig alertConfig in pFanAlertConfigs)
                {
                    foreach (HardwareMonitoredData hwData in dataCollection)
                    {
                        // Requiring both type and UUID to match means a temperature reading that
                        // shares a fan's UUID cannot land in the fan setting.
                        if (SensorTypes.Fan == hwData.Type && alertConfig.DeviceUUID == hwData.DeviceUUID)
                            alertConfig.CurrentLimitValue = hwData.Value;
                    }
                }
                foreach (SystemAlertDataConfig alertConfig in pTemperatureAlertConfigs)
                {
                    foreach (HardwareMonitoredData hwData in dataCollection)
                    {
                        if (SensorTypes.Temperature == hwData.Type && alertConfig.DeviceUUID == hwData.DeviceUUID)
                            alertConfig.CurrentLimitValue = hwData.Value;
                    }
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// The caller's four lists and cycle time are written as given. The stored file is read
        /// only to recover its power list, and its stored cycle time and other four lists are
        /// thrown away.
        /// </summary>
        public override void SaveAlertConfig(int cycleDetectionTime, ref List<SystemAlertDataConfig> pFrequencyAlertConfigs, ref List<SystemAlertDataConfig> pVoltageAlertConfigs, ref List<SystemAlertDataConfig> pFanAlertConfigs, ref List<SystemAlertDataConfig> pTemperatureAlertConfigs)                                                                                                                            
        {
            try
            {
                // This form carries no power settings, so the stored ones are kept.
                int storedCycleDetectionTime = 0;
                List<SystemAlertDataConfig> storedFrequencyAlertConfigs = new List<SystemAlertDataConfig>();
                List<SystemAlertDataConfig> storedVoltageAlertConfigs = new List<SystemAlertDataConfig>();
                List<SystemAlertDataConfig> storedFanAlertConfigs = new List<SystemAlertDataConfig>();
                List<SystemAlertDataConfig> storedTemperatureAlertConfigs = new List<SystemAlertDataConfig>();
                List<SystemAlertDataConfig> powerAlertConfigs = new List<SystemAlertDataConfig>();
                // If the file is missing, this call first builds and writes defaults, so
                // powerAlertConfigs then holds the power sensors just detected.
                RetrieveAlertConfigFromFile(ref storedCycleDetectionTime, ref storedFrequencyAlertConfigs, ref storedVoltageAlertConfigs, ref storedFanAlertConfigs, ref storedTemperatureAlertConfigs, ref powerAlertConfigs);
                // When no power sensor is present, powerAlertConfigs is empty and
                // UpdateAlertConfigFile returns without writing anything.
                UpdateAlertConfigFile(cycleDetectionTime, ref pFrequencyAlertConfigs, ref pVoltageAlertConfigs, ref pFanAlertConfigs, ref pTemperatureAlertConfigs, ref powerAlertConfigs);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Yields 3 when no file exists and the stored value otherwise. A file that fails XML
        /// parsing is regenerated with defaults.
        /// </summary>
        public override void GetCycleDetectionTime(ref int cycleDetectionTime)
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

        /// <summary>
        /// This reads the stored fan and temperature settings from the file. Defaults are built and
        /// written only when the file is absent.
        /// </summary>
        public override void LoadAlertConfig(ref int cycleDetectionTime, ref List<SystemAlertDataConfig> pFanAlertConfigs, ref List<SystemAlertDataConfig> pTemperatureAlertConfigs)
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

        /// <summary>
        /// Runs the full six-list read and keeps only the cycle time and the fan and temperature
        /// lists. The other three lists are throwaway buffers. Defaults appear only when no file
        /// exists.
        /// </summary>
        public override void LoadAlertDefaultConfig(ref int cycleDetectionTime, ref List<SystemAlertDataConfig> pFanAlertConfigs, ref List<SystemAlertDataConfig> pTemperatureAlertConfigs)
        {
            try
            {
                List<SystemAlertDataConfig> dummyFrequencyAlertConfigs = new List<SystemAlertDataConfig>();
                List<SystemAlertDataConfig> dummyoltageAlertConfigs = new List<SystemAlertDataConfig>();
                List<SystemAlertDataConfig> dummyPowerAlertConfigs = new List<SystemAlertDataConfig>();
                RetrieveAlertConfigFromFile(ref cycleDetectionTime, ref dummyFrequencyAlertConfigs, ref dummyoltageAlertConfigs, ref pFanAlertConfigs, ref pTemperatureAlertConfigs, ref dummyPowerAlertConfigs);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Same as the full six-list load, except that the power list is read into a throwaway
        /// buffer and dropped.
        /// </summary>
        public override void LoadAlertConfig(ref int cycleDetectionTime, ref List<SystemAlertDataConfig> pFrequencyAlertConfigs, ref List<SystemAlertDataConfig> pVoltageAlertConfigs, ref List<SystemAlertDataConfig> pFanAlertConfigs, ref List<SystemAlertDataConfig> pTemperatureAlertConfigs)
        {
            try
            {
                List<SystemAlertDataConfig> dummyPowerAlertConfigs = new List<SystemAlertDataConfig>();
                RetrieveAlertConfigFromFile(ref cycleDetectionTime, ref pFrequencyAlertConfigs, ref pVoltageAlertConfigs, ref pFanAlertConfigs, ref pTemperatureAlertConfigs, ref dummyPowerAlertConfigs);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Deleting the file first forces the following retrieve into the default builder, so a
        /// fresh file is built from the current sensors. The rebuilt values are not returned to the
        /// caller.
        /// </summary>
        public override void CreateAlertConfig()
        {
            string xmlFilePath = string.Empty;
            int cycleDection = 0;

            xmlFilePath = SystemAlertConfigFilePath;
            // The length check keeps an empty configured path away from File.Exists and
            // File.Delete.
            if (xmlFilePath.Length > 0 && System.IO.File.Exists(xmlFilePath))
                System.IO.File.Delete(xmlFilePath);

            List<SystemAlertDataConfig> pFrequencyAlertConfigs = new List<SystemAlertDataConfig>();
            List<SystemAlertDataConfig> pVoltageAlertConfigs = new List<SystemAlertDataConfig>();
            List<SystemAlertDataConfig> pFanAlertConfigs = new List<SystemAlertDataConfig>();
            List<SystemAlertDataConfig> pTemperatureAlertConfigs = new List<SystemAlertDataConfig>();
            List<SystemAlertDataConfig> pPowerAlertConfigs = new List<SystemAlertDataConfig>();
            
            RetrieveAlertConfigFromFile(ref cycleDection, ref pFrequencyAlertConfigs, ref pVoltageAlertConfigs, ref pFanAlertConfigs, ref pTemperatureAlertConfigs, ref pPowerAlertConfigs);            
        }

        /// <summary>
        /// Writes the caller's five lists directly, with no merge against the stored file. Nothing
        /// is written if any list is empty.
        /// </summary>
        public void SaveAlertConfig(int cycleDetectionTime, ref List<SystemAlertDataConfig> pFrequencyAlertConfigs, ref List<SystemAlertDataConfig> pVoltageAlertConfigs, ref List<SystemAlertDataConfig> pFanAlertConfigs, ref List<SystemAlertDataConfig> pTemperatureAlertConfigs, ref List<SystemAlertDataConfig> pPowerAlertConfigs)
        {
            try
            {
                UpdateAlertConfigFile(cycleDetectionTime, ref pFrequencyAlertConfigs, ref pVoltageAlertConfigs, ref pFanAlertConfigs, ref pTemperatureAlertConfigs, ref pPowerAlertConfigs);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Fills all five lists and the cycle time from the file, or from freshly written defaults
        /// if the file is missing.
        /// </summary>
        public void LoadAlertConfig(ref int cycleDetectionTime, ref List<SystemAlertDataConfig> pFrequencyAlertConfigs, ref List<SystemAlertDataConfig> pVoltageAlertConfigs, ref List<SystemAlertDataConfig> pFanAlertConfigs, ref List<SystemAlertDataConfig> pTemperatureAlertConfigs, ref List<SystemAlertDataConfig> pPowerAlertConfigs)
        {
            try
            {
                RetrieveAlertConfigFromFile(ref cycleDetectionTime, ref pFrequencyAlertConfigs, ref pVoltageAlertConfigs, ref pFanAlertConfigs, ref pTemperatureAlertConfigs, ref pPowerAlertConfigs);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// A missing file is not created here, and the caller simply gets the preset of 3. A file
        /// that exists but fails XML parsing is still rebuilt.
        /// </summary>
        private void RetrieveCycleDetectionTime(ref int cycleDetectionTime)
        {
            string xmlFilePath = string.Empty;

            try
            {
                cycleDetectionTime = 3;
                xmlFilePath = SystemAlertConfigFilePath;
                if (File.Exists(xmlFilePath) == true)
                    ReadCycleDetectionTimeFromFile(xmlFilePath, ref cycleDetectionTime);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Central read path. An existing file is parsed, and a missing one is replaced by defaults
        /// built from the live sensors and written back. Either way the lists come back filled.
        /// </summary>
        private void RetrieveAlertConfigFromFile(ref int cycleDetection, ref List<SystemAlertDataConfig> pFrequencyAlertConfigs, ref List<SystemAlertDataConfig> pVoltageAlertConfigs, ref List<SystemAlertDataConfig> pFanAlertConfigs, ref List<SystemAlertDataConfig> pTemperatureAlertConfigs, ref List<SystemAlertDataConfig> pPowerAlertConfigs)
        {
            string xmlFilePath = string.Empty;

            try
            {
                xmlFilePath = SystemAlertConfigFilePath;                
                if (File.Exists(xmlFilePath) == true)
                    ReadAlertProbeConfigFromFile(xmlFilePath, ref cycleDetection, ref pFrequencyAlertConfigs, ref pVoltageAlertConfigs, ref pFanAlertConfigs, ref pTemperatureAlertConfigs, ref pPowerAlertConfigs);
                else
                    CreateDefaultAlertProbeConfigFile(xmlFilePath, ref cycleDetection, ref pFrequencyAlertConfigs, ref pVoltageAlertConfigs, ref pFanAlertConfigs, ref pTemperatureAlertConfigs, ref pPowerAlertConfigs);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Rebuilds the file from scratch: one setting per sensor reading, sorted into lists by
        /// type, numbered, and written with a cycle time of 3. An empty path throws
        /// ArgumentException.
        /// </summary>
        private void CreateDefaultAlertProbeConfigFile(string xmlFilePath, ref int cycleDection, ref List<SystemAlertDataConfig> pFrequencyAlertConfigs, ref List<SystemAlertDataConfig> pVoltageAlertConfigs, ref List<SystemAlertDataConfig> pFanAlertConfigs, ref List<SystemAlertDataConfig> pTemperatureAlertConfigs, ref List<SystemAlertDataConfig> pPowerAlertConfigs)
        {
            if(xmlFilePath.Length == 0)
                throw new ArgumentException();

            // Clearing first means the lists hold only freshly detected sensors, even when the
            // caller passes populated lists.
            if (pFrequencyAlertConfigs.Count > 0)
                pFrequencyAlertConfigs.Clear();
            if (pVoltageAlertConfigs.Count > 0)
                pVoltageAlertConfigs.Clear();
            if (pFanAlertConfigs.Count > 0)
                pFanAlertConfigs.Clear();
            if (pTemperatureAlertConfigs.Count > 0)
                pTemperatureAlertConfigs.Clear();
            if (pPowerAlertConfigs.Count > 0)
                pPowerAlertConfigs.Clear();

            
            try
            {
                SystemAlertDataConfigFile alertConfigFile = new SystemAlertDataConfigFile(xmlFilePath);
                HardwareMonitoredDataCollection hwDataCollection = new HardwareMonitoredDataCollection();
                cycleDection = 3;

                // Deleting before writing means the new file holds only the current defaults.
                if (alertConfigFile.Exists == true)
                    alertConfigFile.Delete();

                if (m_hardwareMonitorMgr == null)
                    m_hardwareMonitorMgr = new HardwareMonitorHwRegister();
                // This poll alone decides which sensors get a setting at all.
                m_hardwareMonitorMgr.GetCurrentMonitoredData(ref hwDataCollection);

                SystemAlertDataConfig setting;
                foreach (HardwareMonitoredData hwData in hwDataCollection)
                {
                    setting = new SystemAlertDataConfig();
                    setting.Title = hwData.Title;
                    setting.DeviceUUID = hwData.DeviceUUID;
                    setting.CurrentLimitValue = hwData.Value;
                    setting.Unit = hwData.Unit;
                    setting.DisplayItem = true;
                    setting.Type = hwData.Type;
                    // A reading of any type not listed here gets a setting built, but it is added
                    // to no list and so never reaches the file.
                    switch (hwData.Type)
                    {
                        // Frequency, power and voltage settings are display-only: read-only, with
                        // a limit of 0 and an all-zero range. Only fan and temperature get
                        // editable thresholds.
                        case SensorTypes.Frequency:
                            setting.EnableAudio = false;
                            setting.CurrentLimitValue = 0;
                            setting.ReadOnly = true;
                            setting.LimitValueRange.MaximumValue = 0;
                            setting.LimitValueRange.BaseValue = 0;
                            setting.LimitValueRange.Increment = 0;
                            setting.LimitValueRange.Precision = 0;
                            pFrequencyAlertConfigs.Add(setting);
                            break;
                        case SensorTypes.Power:
                            setting.EnableAudio = false;
                            setting.CurrentLimitValue = 0;
                            setting.ReadOnly = true;
                            setting.LimitValueRange.MaximumValue = 0;
                            setting.LimitValueRange.BaseValue = 0;
                            setting.LimitValueRange.Increment = 0;
                            setting.LimitValueRange.Precision = 0;
                            pPowerAlertConfigs.Add(setting);
                            break;
                        case SensorTypes.Voltage:
                            setting.EnableAudio = false;
                            setting.CurrentLimitValue = 0;
                            setting.ReadOnly = true;
                            setting.LimitValueRange.MaximumValue = 0;
                            setting.LimitValueRange.BaseValue = 0;
                            setting.LimitValueRange.Increment = 0;
                            setting.LimitValueRange.Precision = 0;            
                            pVoltageAlertConfigs.Add(setting);
                            break;
                        // The fan default threshold is 1500, with a range of 600 to 10000 in steps
                        // of 100. This replaces the live reading copied above.
                        case SensorTypes.Fan:
                            setting.EnableAudio = false;
                            setting.CurrentLimitValue = 1500;
                            setting.ReadOnly = false;
                            setting.LimitValueRange.MaximumValue = 10000;
                            setting.LimitValueRange.BaseValue = 600;
                            setting.LimitValueRange.Increment = 100;
                            setting.LimitValueRange.Precision = 1;                                                                                              
                            pFanAlertConfigs.Add(setting);
                            break;
                        // The temperature default threshold is 40, within 0 to 100 in steps of 1.
                        case SensorTypes.Temperature:
                            setting.EnableAudio = false;
                            setting.CurrentLimitValue = 40;
                            setting.ReadOnly = false;
                            setting.LimitValueRange.MaximumValue = 100;
                            setting.LimitValueRange.BaseValue = 0;
                            setting.LimitValueRange.Increment = 1;
                            setting.LimitValueRange.Precision = 1;
                            pTemperatureAlertConfigs.Add(setting);
                            break;
                    }
                }
                { //Sorting
                    // Numbers run on across the lists in the order frequency, power, voltage,
                    // temperature, fan. With 2, 1, 3, 2 and 2 sensors, they get 0-1, 2, 3-5, 6-7
                    // and 8-9.
                    int sequenceNumber = 0;
                    foreach (SystemAlertDataConfig alertConfig in pFrequencyAlertConfigs)
                        alertConfig.SequenceNumber = sequenceNumber++;
                    foreach (SystemAlertDataConfig alertConfig in pPowerAlertConfigs)
                        alertConfig.SequenceNumber = sequenceNumber++;
                    foreach (SystemAlertDataConfig alertConfig in pVoltageAlertConfigs)
                        alertConfig.SequenceNumber = sequenceNumber++;
                    foreach (SystemAlertDataConfig alertConfig in pTemperatureAlertConfigs)
                        alertConfig.SequenceNumber = sequenceNumber++;
                    foreach (SystemAlertDataConfig alertConfig in pFanAlertConfigs)
                        alertConfig.SequenceNumber = sequenceNumber++;
                    
                    // This write goes ahead even when some lists are empty, whereas
                    // UpdateAlertConfigFile needs all five non-empty.
                    alertConfigFile.Write(cycleDection, ref pFrequencyAlertConfigs, ref pVoltageAlertConfigs, ref pFanAlertConfigs, ref pTemperatureAlertConfigs, ref pPowerAlertConfigs);
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Reads only the cycle time. A malformed file is logged, deleted and replaced with
        /// defaults, after which cycleDetectionTime is 3.
        /// </summary>
        private void ReadCycleDetectionTimeFromFile(string xmlFilePath, ref int cycleDetectionTime)
        {
            // Overwrites the caller's preset of 3 before reading; on the XML-error path the
            // rebuild sets it back to 3.
            cycleDetectionTime = 0;
            if (xmlFilePath.Length == 0)
                throw new ArgumentException();
            SystemAlertDataConfigFile alertConfigFile = new SystemAlertDataConfigFile(xmlFilePath);
            if (alertConfigFile.Exists == false)
                throw new FileNotFoundException();
            try
            {
                alertConfigFile.Read(ref cycleDetectionTime);
            }
            catch (System.Xml.XmlException ex)
            {                
                // Only an XmlException triggers recovery; any other exception is rethrown by the
                // catch below.
                Console.WriteLine("[{0}] Error: {1}", MethodBase.GetCurrentMethod().Name, ex.Message);
                if (alertConfigFile.Exists == true)
                {
                    alertConfigFile.Delete();
                    List<SystemAlertDataConfig> pFrequencyAlertConfigs = new List<SystemAlertDataConfig>();
                    List<SystemAlertDataConfig> pVoltageAlertConfigs = new List<SystemAlertDataConfig>();
                    List<SystemAlertDataConfig> pFanAlertConfigs = new List<SystemAlertDataConfig>();
                    List<SystemAlertDataConfig> pTemperatureAlertConfigs = new List<SystemAlertDataConfig>();
                    List<SystemAlertDataConfig> pPowerAlertConfigs = new List<SystemAlertDataConfig>();
                    // The rebuild writes all five default lists to disk, but only the cycle time
                    // is kept here.
                    CreateDefaultAlertProbeConfigFile(xmlFilePath, ref cycleDetectionTime, 
                                                       ref pFrequencyAlertConfigs, 
                                                       ref pVoltageAlertConfigs,
                                                       ref pFanAlertConfigs, 
                                                       ref pTemperatureAlertConfigs, 
                                                       ref pPowerAlertConfigs);
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Clears the lists, then fills them from the file. Unlike the cycle-time read, a malformed
        /// file is not regenerated here and the exception propagates to the caller.
        /// </summary>
        private void ReadAlertProbeConfigFromFile(string xmlFilePath, ref int cycleDetectionTime, ref List<SystemAlertDataConfig> pFrequencyAlertConfigs, ref List<SystemAlertDataConfig> pVoltageAlertConfigs, ref List<SystemAlertDataConfig> pFanAlertConfigs, ref List<SystemAlertDataConfig> pTemperatureAlertConfigs, ref List<SystemAlertDataConfig> pPowerAlertConfigs)
        {
            if(xmlFilePath.Length == 0)
                throw new ArgumentException();
            if (pFrequencyAlertConfigs.Count > 0)
                pFrequencyAlertConfigs.Clear();
            if (pVoltageAlertConfigs.Count > 0)
                pVoltageAlertConfigs.Clear();
            if (pFanAlertConfigs.Count > 0)
                pFanAlertConfigs.Clear();
            if (pTemperatureAlertConfigs.Count > 0)
                pTemperatureAlertConfigs.Clear();
            if (pPowerAlertConfigs.Count > 0)
                pPowerAlertConfigs.Clear();

            try
            {
                SystemAlertDataConfigFile alertConfigFile = new SystemAlertDataConfigFile(xmlFilePath);
                if (alertConfigFile.Exists == false)
                    throw new FileNotFoundException();
                alertConfigFile.Read(ref cycleDetectionTime, 
                                     ref pFrequencyAlertConfigs, 
                                     ref pVoltageAlertConfigs,
                                     ref pFanAlertConfigs, 
                                     ref pTemperatureAlertConfigs,
                                     ref pPowerAlertConfigs);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Single write path for saves. A negative cycle time is clamped to 0, so -5 is stored as
        /// 0.
        /// </summary>
        private void UpdateAlertConfigFile(int cycleDetection, ref List<SystemAlertDataConfig> pFrequencyAlertConfigs, ref List<SystemAlertDataConfig> pVoltageAlertConfigs, ref List<SystemAlertDataConfig> pFanAlertConfigs, ref List<SystemAlertDataConfig> pTemperatureAlertConfigs, ref List<SystemAlertDataConfig> pPowerAlertConfigs)
        {
            string alertProbeConfigFilePath = string.Empty;
            if (cycleDetection < 0)
                cycleDetection = 0;
            // Every list needs at least one entry. If any is empty, the method returns without
            // writing and without error, and the old file stays as it was.
            if (pFrequencyAlertConfigs.Count == 0 || pVoltageAlertConfigs.Count == 0 || pFanAlertConfigs.Count == 0 || pTemperatureAlertConfigs.Count == 0 || pPowerAlertConfigs.Count == 0)
                return;
            try
            {
                alertProbeConfigFilePath = SystemAlertConfigFilePath;
                SystemAlertDataConfigFile alertConfigFile = new SystemAlertDataConfigFile(alertProbeConfigFilePath);
                alertConfigFile.Write(cycleDetection, 
                                      ref pFrequencyAlertConfigs, 
                                      ref pVoltageAlertConfigs, 
                                      ref pFanAlertConfigs, 
                                      ref pTemperatureAlertConfigs, 
                                      ref pPowerAlertConfigs);
            }
            catch
            {
                throw;
            }
        }
    }
}
