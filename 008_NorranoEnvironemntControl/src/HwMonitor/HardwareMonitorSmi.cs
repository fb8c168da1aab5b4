/*
 * Builds hardware monitor readings from an EasyHealthComWrapper, turning each raw device reading
 * into a typed HardwareMonitoredData entry. Construction creates the wrapper, marks the monitor
 * supported and counts fans, voltages and temperatures by taking one full read and filtering it by
 * type. A read clears the caller's collection, leaves it empty when the wrapper is missing or
 * unsupported, and otherwise adds sensor entries sorted by DeviceUUID, then optional frequency and
 * energy entries from the base class. Read errors are swallowed, and setup errors are swallowed
 * after Supported is set false, so callers learn of failures through Supported and the counts
 * rather than exceptions.
 */
namespace Norrano.EnvironemntControl.HwMonitor
{
    using System;
    using System.Collections.Generic;
    using Norrano.EasyFunctions;
    using System.Management;

    /// <summary>
    /// Unlike HardwareMonitorHwRegister, the one-argument read here includes frequency entries but
    /// no energy entries, and DeviceUUID is the wrapper's own device id rather than a per-type
    /// index.
    /// </summary>
    internal class HardwareMonitorSmi : HardwareMonitor
    {
        #region Constructor and Destructor
        /// <summary>
        /// Initializes a new instance of the <see cref="HardwareMonitorSmi"/> class.
        /// </summary>
        public HardwareMonitorSmi()
        {
            try
            {
                this.EnableMultiLanguage = true;

                // InitObjects rethrows after setting Supported false; the empty catch swallows
                // that, so construction itself does not fail.
                this.InitObjects(true);
            }
            catch
            {
            }

        }

        /// <summary>
        /// Initializes a new instance of the <see cref="HardwareMonitorSmi"/> class.
        /// </summary>
        public HardwareMonitorSmi(bool bEnableMultiLanguage)
        {
            try
            {
                this.EnableMultiLanguage = bEnableMultiLanguage;

                this.InitObjects(bEnableMultiLanguage);
            }
            catch
            {
            }

        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Get current hardware monitored informations
        /// </summary>
        /// <param name="pHwMonitoredDatas">The monitored informations reference.</param>
        public override void GetCurrentMonitoredData(ref HardwareMonitoredDataCollection pHwMonitoredDatas)
        {
            try
            {
                // Includes frequency entries but no energy, since
                // RetrieveCurrentMonitoredData(ref) passes true and false.
                this.RetrieveCurrentMonitoredData(ref pHwMonitoredDatas);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Get current hardware monitored informations
        /// </summary>
        /// <param name="pHwMonitoredDatas">The monitored informations reference including CPU throttling and frequency.</param>
        public override void GetCurrentMonitoredData(ref HardwareMonitoredDataCollection pHwMonitoredDatas, bool bFrequencyDatas)
        {
            try
            {
                this.RetrieveCurrentMonitoredData(ref pHwMonitoredDatas, bFrequencyDatas, false);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Get current hardware monitored informations
        /// </summary>
        /// <param name="pHwMonitoredDatas">The monitored informations reference including CPU throttling and frequency and processor energy.</param>
        public override void GetCurrentMonitoredData(ref HardwareMonitoredDataCollection pHwMonitoredDatas, bool bFrequencyDatas, bool bProcessorEnergyDatas)
        {
            try
            {
                this.RetrieveCurrentMonitoredData(ref pHwMonitoredDatas, bFrequencyDatas, bProcessorEnergyDatas);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Get current hardware monitored informations
        /// </summary>
        /// <param name="pHwMonitoredDatas">The monitored informations reference including CPU throttling and frequency.</param>
        public override void GetCurrentMonitoredData(SensorTypes sensorType, ref HardwareMonitoredDataCollection pHwMonitoredDatas)
        {
            try
            {
                // Refills m_allDataCollection with sensor and frequency entries, then passes it
                // and the sensor type to the overload that fills the caller's collection.
                this.RetrieveCurrentMonitoredData(ref this.m_allDataCollection);
                this.RetrieveCurrentMonitoredData(sensorType, ref this.m_allDataCollection, ref pHwMonitoredDatas);
            }
            catch
            {
                throw;
            }
        }

        #endregion

        #region Private Methods & Member Variables
        /// <summary>
        /// Creates the wrapper only on the first call and sets Supported true before
        /// InitMemberVariables, which performs a real read; if anything here throws, Supported goes
        /// back to false before the rethrow.
        /// </summary>
        private void InitObjects(bool bEnableMultiLanguage)
        {
            try
            {
                this.EnableMultiLanguage = bEnableMultiLanguage;

                if (this.m_easyHealthMgr == null)
                {
                    this.m_easyHealthMgr = new EasyHealthComWrapper(bEnableMultiLanguage);
                }
                if (this.m_allDataCollection == null)
                {
                    this.m_allDataCollection = new HardwareMonitoredDataCollection();
                }
                this.Supported = true;

                this.InitMemberVariables();
            }
            catch
            {
                this.Supported = false;
                throw;
            }
        }

        /// <summary>
        /// Counts each sensor type by reading everything once into HwLiveDatas and filtering that
        /// same snapshot three times into HwInterestedDatas, taking the count after each pass. An
        /// unsupported wrapper gives an empty snapshot while Supported stays true.
        /// </summary>
        private void InitMemberVariables()
        {
            #region Local variables
            HardwareMonitoredDataCollection HwLiveDatas = null;
            HardwareMonitoredDataCollection HwInterestedDatas = null;
            #endregion

            try
            {
                HwLiveDatas = new HardwareMonitoredDataCollection();
                HwInterestedDatas = new HardwareMonitoredDataCollection();

                this.RetrieveCurrentMonitoredData(ref HwLiveDatas);
                this.RetrieveCurrentMonitoredData(SensorTypes.Fan, ref HwLiveDatas, ref HwInterestedDatas);
                this.FanCount = HwInterestedDatas.Count;

                this.RetrieveCurrentMonitoredData(SensorTypes.Voltage, ref HwLiveDatas, ref HwInterestedDatas);
                this.VoltageCount = HwInterestedDatas.Count;

                this.RetrieveCurrentMonitoredData(SensorTypes.Temperature, ref HwLiveDatas, ref HwInterestedDatas);
                this.TemperatureCount = HwInterestedDatas.Count;
            }
            catch
            {
                this.Supported = false;
                throw;
            }
        }

        private void RetrieveCurrentMonitoredData(ref HardwareMonitoredDataCollection pHwMonitoredDatas)
        {
            this.RetrieveCurrentMonitoredData(ref pHwMonitoredDatas, true, false);
        }

        /// <summary>
        /// The caller's collection is cleared even when the wrapper is unavailable and nothing else
        /// is added; a null collection throws here and reaches the caller.
        /// </summary>
        private void RetrieveCurrentMonitoredData(ref HardwareMonitoredDataCollection pHwMonitoredDatas, bool bFrequencyDatas, bool bProcessorEnergyDatas)
        {
            #region Clear Before Added Collection
            if (pHwMonitoredDatas.Count > 0)
            {
                pHwMonitoredDatas.Clear();
            }
            #endregion

            #region Status is NOT supported
            // With no usable wrapper the method returns before the frequency and energy steps, so
            // the result is empty whatever the flags say.
            if (this.m_easyHealthMgr == null)
            {
                return;
            }
            if (this.m_easyHealthMgr.Supported == false)
            {
                return;
            }
            #endregion

            #region Local Variables
            List<EasyHealthDeviceDescription> hwDevices;
            

            
            #endregion

            #region Retrieve Sensor Datas
            // An exception in this block is swallowed, keeping the entries already added and still
            // running the frequency and energy steps.
            try
            {
                hwDevices = new List<EasyHealthDeviceDescription>();

                #region Retrieve sensor current value
                this.m_easyHealthMgr.GetCurrentValue(ref hwDevices);
                #endregion
                
                #region Sort values
                // Sorting by DeviceUUID keeps the output order the same from one read to the next.
                if (hwDevices.Count > 1)
                {
                    hwDevices.Sort(delegate(EasyHealthDeviceDescription x, EasyHealthDeviceDescription y)
                    {
                        return x.DeviceUUID.CompareTo(y.DeviceUUID);
                    });
                }
                #endregion

                #region Construct HardwareMonitoredData Object
                foreach (EasyHealthDeviceDescription hwDevice in hwDevices)
                {
                    EASY_HEALTH_DEVICE_TYPE devType = EASY_HEALTH_DEVICE_TYPE.EASY_HEALTH_DEVICE_VOLTAGE_SENSOR;
                    HardwareMonitoredData nData = new HardwareMonitoredData();
                    #region Common Part
                    // Each entry gets its own timestamp, so entries within one read can differ
                    // slightly.
                    nData.DetectionTime = DateTime.Now;
                    // Classification is cast straight to the enum; any value outside the three
                    // cases below hits continue, which moves on to the next device without adding
                    // an entry.
                    devType = (EASY_HEALTH_DEVICE_TYPE)hwDevice.Attribute.Classification;
                    #endregion

                    #region check type
                    switch (devType)
                    {
                        case EASY_HEALTH_DEVICE_TYPE.EASY_HEALTH_DEVICE_FAN_SENSOR:
                            nData.Type = SensorTypes.Fan;
                            nData.Unit = "RPM";
                            break;
                        case EASY_HEALTH_DEVICE_TYPE.EASY_HEALTH_DEVICE_TEMPERATURE_SENSOR:
                            nData.Type = SensorTypes.Temperature;
                            nData.Unit = "℃";
                            break;
                        case EASY_HEALTH_DEVICE_TYPE.EASY_HEALTH_DEVICE_VOLTAGE_SENSOR:
                            nData.Type = SensorTypes.Voltage;
                            nData.Unit = "V";
                            break;

                        default:
                            continue;
                    }
                    #endregion

                    #region Title Handling
                    string title = string.Empty;
                    // The title is looked up with the device's own DeviceUUID, which is copied
                    // unchanged into the entry.
                    this.m_easyHealthMgr.GetTitle(hwDevice.DeviceUUID, ref title);
                    
                    nData.Title = title;
                    nData.DeviceUUID = hwDevice.DeviceUUID;
                    #endregion

                    #region  Check Resolution
                    // Only a positive reading with a positive resolution is scaled; zero or
                    // negative raw values and a zero resolution all give 0, which also avoids
                    // dividing by zero.
                    if (hwDevice.CurrentValue > 0 && hwDevice.Resolution > 0)
                    {
                        float fTmpValue = (float)hwDevice.CurrentValue;
                        float fTmpResolution = (float)hwDevice.Resolution;

                        //  temperature Workaround, 
                        if (devType == EASY_HEALTH_DEVICE_TYPE.EASY_HEALTH_DEVICE_TEMPERATURE_SENSOR)
                        {
                            // A raw temperature above 1280 is treated as a wrapped negative by
                            // subtracting 2560: with Resolution 10, raw 2550 gives -10 and a value
                            // of -1.0 ℃, while raw 452 stays as is and gives 45.2 ℃. The 1280 and
                            // 2560 are fixed whatever Resolution is.
                            if (fTmpValue > 128 * 10)//this means temp > 128
                            { fTmpValue -= 256 * 10; }
                        }

                        nData.Value = fTmpValue / fTmpResolution;
                    }
                    else
                    {
                        nData.Value = 0;
                    }
                    #endregion


                    pHwMonitoredDatas.Add(nData);
                }
                #endregion
            }
            catch
            {
            }
            #endregion

            #region Frequency Datas
            // Frequency entries are gathered separately and appended after the sensor entries;
            // with only bProcessorEnergyDatas set, this block adds nothing.
            if (bFrequencyDatas == false && bProcessorEnergyDatas == false)
            {
                return;
            }

            try
            {
                HardwareMonitoredDataCollection tmpData = new HardwareMonitoredDataCollection();

                if (bFrequencyDatas)
                {
                    this.RetrieveCurrentFrequency(ref tmpData);
                }

                foreach (HardwareMonitoredData data in tmpData)
                {
                    pHwMonitoredDatas.Add(data);
                }
            }
            catch
            {
            }
            #endregion

            #region Energy Datas
            if (bProcessorEnergyDatas == false)
            {
                return;
            }

            try
            {
                HardwareMonitoredDataCollection tmpData = new HardwareMonitoredDataCollection();

                // Energy entries are appended last.
                this.RetrieveCurrentEnergy(ref tmpData);
                foreach (HardwareMonitoredData data in tmpData)
                {
                    pHwMonitoredDatas.Add(data);
                }
            }
            catch
            {
            }
            #endregion
        }
        #endregion

        #region Member Variables
        /// <summary>
        /// Created once in InitObjects; it stays null only if that creation threw, in which case
        /// every read returns an empty collection.
        /// </summary>
        private EasyHealthComWrapper m_easyHealthMgr;
        /// <summary>
        /// Initialized here so it is never null; serves as the scratch snapshot for the sensor-type
        /// overload.
        /// </summary>
        private HardwareMonitoredDataCollection m_allDataCollection = new HardwareMonitoredDataCollection();
        #endregion
    }


}
