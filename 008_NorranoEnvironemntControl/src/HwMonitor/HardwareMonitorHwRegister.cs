/*
 * Builds hardware monitor readings from a fan controller and from a voltage detector created with
 * that controller's HealthId. Construction resets Supported and the three counts, picks the
 * supplied fan controller or creates one, then copies the fan, temperature and voltage counts from
 * the two helpers. Each read clears the caller's collection and refills it in a fixed order: fans,
 * temperatures, voltages, then optional frequency and processor energy entries from the base
 * class. A failure in any section is printed to the console and swallowed, so a read can return a
 * partial collection.
 */
namespace Norrano.EnvironemntControl.HwMonitor
{
    #region Namespace Reference
    using System;
    using System.Collections.Generic;

    using Norrano.EnvironemntControl.CoolingDevice.Fan;
    #endregion

    /// <summary>
    /// This class provide for developer to fast create hardware monitor object.
    /// </summary>
    internal class HardwareMonitorHwRegister : HardwareMonitor
    {
        #region Constructor and Destructor

        /// <summary>
        /// Initializes a new instance of the <see cref="HardwareMonitorHwRegister"/> class.
        /// </summary>
        public HardwareMonitorHwRegister()
        {
            try
            {
                this.EnableMultiLanguage = true;

                // Passing null makes InitObjects create its own FanControl.
                this.InitObjects(true, null);
            }
            catch
            {
                // InitObjects prints and swallows its own exceptions, so a failed setup normally
                // leaves Supported false and zero counts instead of reaching this rethrow.
                throw;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="HardwareMonitorHwRegister"/> class.
        /// </summary>
        public HardwareMonitorHwRegister(bool bEnableMultiLanguage)
        {
            try
            {
                this.EnableMultiLanguage = bEnableMultiLanguage;

                this.InitObjects(bEnableMultiLanguage, null);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="HardwareMonitorHwRegister"/> class.
        /// </summary>
        public HardwareMonitorHwRegister(bool bEnableMultiLanguage, FanControl oFanManager)
        {
            try
            {
                this.EnableMultiLanguage = bEnableMultiLanguage;

                // A non-null oFanManager is used as is, so this monitor and the caller share that
                // controller; null falls back to a new FanControl.
                this.InitObjects(bEnableMultiLanguage, oFanManager);
            }
            catch
            {
                throw;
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
                // The one-argument read includes both frequency and processor energy entries,
                // because RetrieveCurrentMonitoredData(ref) passes true for both flags.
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
                // Energy entries are never added through this overload.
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
                // First refills m_allDataCollection with the full set, frequency and energy
                // included, then hands that snapshot and the sensor type to the overload that
                // fills the caller's collection; m_allDataCollection is overwritten on every call.
                this.RetrieveCurrentMonitoredData(ref this.m_allDataCollection);
                this.RetrieveCurrentMonitoredData(sensorType, ref this.m_allDataCollection, ref pHwMonitoredDatas);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Reports 0 in this class without reading any sensor.
        /// </summary>
        protected void RetrieveProcessorPackageTemperature(ref float pPackageTemperature)
        {
            pPackageTemperature = 0;
        }

        #endregion

        #region Private Methods & Member Variables
        /// <summary>
        /// Supported and the three counts are reset before any helper is built, so if a helper
        /// constructor throws, the exception is only printed and the instance reports unsupported
        /// with zero sensors.
        /// </summary>
        private void InitObjects(bool bEnableMultiLanguage, FanControl oFanManager)
        {
            try
            {
                this.m_allDataCollection = new HardwareMonitoredDataCollection();
                this.m_voltageDetector = null;
                this.Supported = false;
                this.FanCount = 0;
                this.VoltageCount = 0;
                this.TemperatureCount = 0;

                if (oFanManager != null)
                {
                    this.m_fanMgr = oFanManager;
                }
                else if (this.m_fanMgr == null)
                {
                    this.m_fanMgr = new FanControl();
                }

                if (this.m_voltageDetector == null)
                {
                    // The voltage detector needs the fan controller's HealthId, so it can only be
                    // built after m_fanMgr is set.
                    this.m_voltageDetector = new VoltageDetector(this.m_fanMgr.HealthId);
                }

                if (this.m_allDataCollection == null)
                {
                    this.m_allDataCollection = new HardwareMonitoredDataCollection();
                }

                // Runs last because it reads counts from both helpers.
                this.InitMemberVariables();
            }
            catch(Exception ex)
            {
                Console.WriteLine(ex);
            }
        }

        private void InitMemberVariables()
        {
            // Supported becomes true whenever a fan controller exists, even one that reports zero
            // fans and zero temperatures.
            if (this.m_fanMgr != null)
            {
                this.Supported = true;
                this.FanCount = this.m_fanMgr.FanCount;
                this.TemperatureCount = this.m_fanMgr.TemperatureCount;
            }

            if (this.m_voltageDetector != null)
            {
                // VoltageCount stays 0 when no voltage detector was made.
                this.VoltageCount = this.m_voltageDetector.VoltageCount;
            }
        }

        private void RetrieveCurrentMonitoredData(ref HardwareMonitoredDataCollection pHwMonitoredDatas)
        {
            try
            {
                this.RetrieveCurrentMonitoredData(ref pHwMonitoredDatas, true, true);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// All entries from one read share the single NowTime timestamp. DeviceUUID is the index
        /// within each sensor type, so the first fan, first temperature and first voltage all carry
        /// 0; Type and DeviceUUID together identify a sensor.
        /// </summary>
        private void RetrieveCurrentMonitoredData(ref HardwareMonitoredDataCollection pHwMonitoredDatas, bool bFrequencyDatas, bool bProcessorEnergyDatas)
        {
            #region Local Variables
            string sDisplayName = string.Empty;
            DateTime NowTime = System.DateTime.Now;
            #endregion

            // The caller's old entries are discarded on every read; a null collection throws here,
            // outside any try, and reaches the caller.
            if (pHwMonitoredDatas.Count > 0)
            {
                pHwMonitoredDatas.Clear();
            }

            #region FAN and Temperature
            try
            {
                List<float> lFanDatas = new List<float>();
                List<float> lTempDatas = new List<float>();

                #region FAN
                if (this.m_fanMgr != null)
                {
                    // Fills both lists in one call; if m_fanMgr is null they stay empty, so the
                    // loops below, which call m_fanMgr, never run.
                    this.m_fanMgr.GetHardwareMonitorDatas(ref lTempDatas, ref lFanDatas);
                }

                for (int ix = 0; ix < lFanDatas.Count; ix++)
                {
                    sDisplayName = string.Empty;
                    this.m_fanMgr.GetFanDisplayName(ix, out sDisplayName);

                    // Fan speeds are rounded to whole RPM with Math.Round's default
                    // round-half-to-even rule, so 1234.5 becomes 1234 and 1235.5 becomes 1236.
                    pHwMonitoredDatas.Add(new HardwareMonitoredData()
                    {
                        DeviceUUID = Convert.ToUInt16(ix),
                        Value = Convert.ToSingle(Math.Round(lFanDatas[ix])),
                        Unit = "RPM",
                        DetectionTime = NowTime,
                        Type = SensorTypes.Fan,
                        Title = sDisplayName
                    });
                }
                #endregion

                #region Temperature
                sDisplayName = string.Empty;
                for (int ix = 0; ix < lTempDatas.Count; ix++)
                {
                    this.m_fanMgr.GetTemperatureDisplayName(ix, out sDisplayName);

                    // Temperatures are rounded the same way: 45.5 becomes 46 and 44.5 becomes 44.
                    pHwMonitoredDatas.Add(new HardwareMonitoredData()
                    {
                        DeviceUUID = Convert.ToUInt16(ix),
                        Value = Convert.ToSingle(Math.Round(lTempDatas[ix])),
                        Unit = "℃",
                        DetectionTime = NowTime,
                        Type = SensorTypes.Temperature,
                        Title = sDisplayName
                    });
                }
                #endregion
            }
            catch(Exception ex)
            {
                // An exception drops the remaining fan and temperature entries but keeps those
                // already added, and the voltage section still runs.
                Console.WriteLine(ex);
            }
            #endregion

            #region Voltage
            try
            {
                List<float> lVoltageDatas = new List<float>();

                #region Voltage Datas
                if (this.m_voltageDetector != null)
                {
                    // If there is no voltage detector the list stays empty and the loop below,
                    // which calls m_voltageDetector, never runs.
                    this.m_voltageDetector.GetHardwareMonitorDatas(ref lVoltageDatas);
                }

                if (lVoltageDatas.Count == 0)
                {
                    Console.WriteLine("Test volDatas");
                }

                for (int ix = 0; ix < lVoltageDatas.Count; ix++)
                {
                    this.m_voltageDetector.GetDisplayName(ix, out sDisplayName);

                    // Voltages keep their fractional value, unlike fan and temperature readings.
                    pHwMonitoredDatas.Add(new HardwareMonitoredData()
                    {
                        DeviceUUID = Convert.ToUInt16(ix),
                        Value = lVoltageDatas[ix],
                        Unit = "V",
                        DetectionTime = NowTime,
                        Type = SensorTypes.Voltage,
                        Title = sDisplayName
                    });
                }
                #endregion
            }
            catch(Exception ex)
            {
                Console.WriteLine(ex);
            }
            #endregion
                        
            #region Frequency Datas
            // With both flags false the read ends after the voltage entries.
            if (bFrequencyDatas == false && bProcessorEnergyDatas == false)
            {
                return;
            }

            try
            {
                // Frequency entries are gathered in a separate collection and then appended after
                // the sensor entries; when only bProcessorEnergyDatas is true, tmpData stays empty
                // and this block adds nothing.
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
            catch(Exception ex)
            {
                Console.WriteLine(ex);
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

                // Energy entries are appended last, after any frequency entries.
                this.RetrieveCurrentEnergy(ref tmpData);
                foreach (HardwareMonitoredData data in tmpData)
                {
                    pHwMonitoredDatas.Add(data);
                }
            }
            catch(Exception ex)
            {
                Console.WriteLine(ex);
            }
            #endregion
        }
        #endregion

        #region Member Variables

        /// <summary>
        /// Either supplied by the caller or created in InitObjects; the voltage detector is built
        /// from its HealthId.
        /// </summary>
        private FanControl m_fanMgr;
        /// <summary>
        /// Scratch snapshot refilled by the sensor-type overload of GetCurrentMonitoredData.
        /// </summary>
        private HardwareMonitoredDataCollection m_allDataCollection;
        private VoltageMeter m_voltageDetector;
        #endregion
    }
}
