using System;
using System.Collections.Generic;
using System.Globalization;
using Norrano.EnvironemntControl.DataStructure;
using Norrano.EnvironemntControl.EasyFunctions;
using Norrano.EnvironemntControl.Processor;
using Norrano.EnvironemntControl.Processor.Intel;

namespace Norrano.EnvironemntControl.HwMonitor
{
    /// <summary>
    /// This class has basic operations for different hardware requirements.
    /// </summary>
    abstract partial class HardwareMonitor
    {
        #region Members
        /// <summary>
        /// The data are reserved as static data
        /// </summary>
        protected const string STR_TITLE_CPU_FREQUENCY = "CPU";

        /// <summary>
        /// The data are reserved as static data
        /// </summary>
        protected const string STR_TITLE_BCLK_FREQUENCY = "BCLK";

        /// <summary>
        /// The data are reserved as static data
        /// </summary>
        protected const string STR_TITLE_MULTIPILIER = "Multipilier";

        /// <summary>
        /// The data are reserved as static data
        /// </summary>
        protected const string STR_TITLE_MEMORY_FREQUENCY = "DDR";
        #endregion

        #region Protected Member Variables
        /// <summary>
        /// This object is used to operate processor's information. (Only allow have one generic CPU object)
        /// </summary>
        protected GenericCPU m_cpuInfo = null;

        /// <summary>
        /// This object is used to operate intel processor's information.
        /// </summary>
        protected IntelCPU m_intelCpuInfo = null;

        /// <summary>
        /// This object is used to operate easy setup settings relative data.
        /// </summary>
        protected EasySetupTable m_ezSetupTableMgr = null;
        #endregion

        #region Properties
        /// <summary>
        /// This property can get whether current platform supports this spec. (Default value is false)
        /// </summary>
        public bool Supported { get; protected set; }

        /// <summary>
        /// This property is used to identify multi-language is supported.
        /// </summary>
        public bool EnableMultiLanguage { get; protected set; } 
           
        /// <summary>
        /// This property can get the available FAN count. (Default value is zero).
        /// </summary>
        public int FanCount { get; protected set; }

        /// <summary>
        /// This property can get the available voltage count. (Default value is zero).
        /// </summary>
        public int VoltageCount { get; protected set; }

        /// <summary>
        /// This property can get the available temperature count. (Default value is zero).
        /// </summary>
        public int TemperatureCount { get; protected set; }

        /// <summary>
        /// This property can get the memory ratio. (Default value is zero)
        /// </summary>
        public float MemoryRatio { get; protected set; }
        #endregion

        #region Core Methods
        /// <summary>
        /// This method can get current hardware monitored datas.
        /// </summary>
        /// <param name="pHwMonitoredDatas">A collection to save hardware monitored data.</param>
        public abstract void GetCurrentMonitoredData(ref HardwareMonitoredDataCollection pHwMonitoredDatas);

        /// <summary>
        /// This method can get current hardware monitored datas.
        /// </summary>
        /// <param name="pHwMonitoredDatas">A collection to save hardware monitored data.</param>
        /// <param name="bFrequencyDatas">True: Analyze and return frequency data which is not included in the hardware monitored data.</param>
        public abstract void GetCurrentMonitoredData(ref HardwareMonitoredDataCollection pHwMonitoredDatas, bool bFrequencyDatas);

        /// <summary>
        /// This method can get current hardware monitored datas.
        /// </summary>
        /// <param name="pHwMonitoredDatas">A collection to save hardware monitored data.</param>
        /// <param name="bFrequencyDatas">True: Analyze and return frequency data which is not included in the hardware monitored data.</param>
        /// <param name="bProcessorEnergyDatas">True: Analyze and return processor energy data which is not included in the hardware monitored data.</param>
        public abstract void GetCurrentMonitoredData(ref HardwareMonitoredDataCollection pHwMonitoredDatas, bool bFrequencyDatas, bool bProcessorEnergyDatas);

        /// <summary>
        /// This method can get current hardware monitored datas by specifying a sensor type.
        /// </summary>
        /// <param name="sensorType">Specify a sensort type (Fan, Voltage, Temperature, or Frequency).</param>
        /// <param name="pHwMonitoredDatas">A collection to save hardware monitored data.</param>
        public abstract void GetCurrentMonitoredData(SensorTypes sensorType, ref HardwareMonitoredDataCollection pHwMonitoredDatas);
        #endregion

        #region Protected Core Methods
        /// <summary>
        /// Analysis current freqency - CPU, BCLK, Multipilier
        /// </summary>
        /// <param name="pHwMonitoredDatas">A collection to save hardware monitored data.</param>
        protected internal void RetrieveCurrentFrequency(ref HardwareMonitoredDataCollection pHwMonitoredDatas)
        {
            if (pHwMonitoredDatas.Count > 0)
            {
                pHwMonitoredDatas.Clear();
            }

            // Analysis HardwareMonitoredData Objects.
            string cpuFreq = string.Empty;
            string bclkFreq = string.Empty;
            string cpuMultipilier = string.Empty;

            float val1 = 0, val2 = 0, val3 = 0;
            string unit1 = string.Empty, unit2 = string.Empty, unit3 = string.Empty;
            DateTime dtDetectionTime;

            try
            {
                if (null == m_cpuInfo)
                {
                    m_cpuInfo = new GenericCPU();
                }

                // The frequency is represented as "####.## MHZ".
                m_cpuInfo.GetCurrentFrequency(out cpuFreq, out bclkFreq, out cpuMultipilier);

                dtDetectionTime = DateTime.Now;

                // CPU Clock
                HardwareMonitoredData cpuFreData = new HardwareMonitoredData();
                cpuFreData.Title = STR_TITLE_CPU_FREQUENCY; 
                cpuFreData.DeviceUUID = 1001;
                cpuFreData.DisplayItem = true;
                cpuFreData.DetectionTime = dtDetectionTime;
                cpuFreData.Type = SensorTypes.Frequency; 
                val1 = 0;
                unit1 = string.Empty;
                ConvertBaseDataType.ToSingle(cpuFreq, out val1, out unit1);
                cpuFreData.Value = val1;
                cpuFreData.Unit = unit1;

                // Base Clock
                HardwareMonitoredData bclkFreqData = new HardwareMonitoredData();
                bclkFreqData.Title = STR_TITLE_BCLK_FREQUENCY; 
                bclkFreqData.DeviceUUID = 1002;
                bclkFreqData.DisplayItem = true;
                bclkFreqData.DetectionTime = dtDetectionTime; 
                bclkFreqData.Type = SensorTypes.Frequency; 
                val2 = 0;
                unit2 = string.Empty;
                ConvertBaseDataType.ToSingle(bclkFreq, out val2, out unit2);
                bclkFreqData.Value = val2;
                bclkFreqData.Unit = unit2;

                // CPU Multipilier
                HardwareMonitoredData multipilierData = new HardwareMonitoredData();
                multipilierData.Title = STR_TITLE_MULTIPILIER; 
                multipilierData.DeviceUUID = 1003;
                multipilierData.DisplayItem = true;
                multipilierData.DetectionTime = dtDetectionTime; 
                multipilierData.Type = SensorTypes.Frequency; 
                val3 = 0;
                unit3 = string.Empty;
                ConvertBaseDataType.ToSingle(cpuMultipilier, out val3, out unit3);
                multipilierData.Value = val3;
                multipilierData.Unit = unit3;

                // Append data into collection
                pHwMonitoredDatas.Add(cpuFreData);
                pHwMonitoredDatas.Add(bclkFreqData);
                pHwMonitoredDatas.Add(multipilierData);
            }
            catch
            {
                throw;
            }

            // Analyze Memory Frequency
            // Memory Frequency = (BCLK) * (Memory Ratio)
            try
            {
                string strMemoryFrequency = string.Empty;
                RetrieveMemoryFrequency(bclkFreq, ref strMemoryFrequency);

                HardwareMonitoredData memFreData = new HardwareMonitoredData();
                memFreData.Title = STR_TITLE_MEMORY_FREQUENCY;
                memFreData.DeviceUUID = 1004;
                memFreData.DisplayItem = true;
                memFreData.DetectionTime = dtDetectionTime;
                memFreData.Type = SensorTypes.Frequency;
                val1 = 0;
                unit1 = string.Empty;
                ConvertBaseDataType.ToSingle(strMemoryFrequency, out val1, out unit1);
                memFreData.Value = val1;
                memFreData.Unit = unit1;
                pHwMonitoredDatas.Add(memFreData);
            }
            catch
            {
                // Do nothing
            }
        }
        
        /// <summary>
        /// Analysis current freqency - CPU, BCLK, Multipilier
        /// </summary>
        /// <param name="cpuFrequency">The unit is MHz.</param>
        /// <param name="bclkFrequency">The unit is MHz.</param>
        /// <param name="multipilier"></param>
        protected void RetrieveCurrentFrequency(out string cpuFrequency, out string bclkFrequency, out string multipilier)
        {
            cpuFrequency = bclkFrequency = multipilier = string.Empty;

            // Analysis HardwareMonitoredData Objects.

            try
            {
                if (null == m_cpuInfo)
                {
                    m_cpuInfo = new GenericCPU();
                }

                // The frequency is represented as "####.## MHZ".
                m_cpuInfo.GetCurrentFrequency(out cpuFrequency, out bclkFrequency, out multipilier);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Retrieve specific monitored datas for specified sensor type.
        /// </summary>
        /// <param name="type">A sensor type specified.</param>
        /// <param name="pAllHwMonitoredDatas">All hardware monitored datas.</param>
        /// <param name="pHwMonitoredDatas">The monitored data retrieved based on the specified sensor type.</param>
        protected void RetrieveCurrentMonitoredData(
            SensorTypes type,
            ref HardwareMonitoredDataCollection pAllHwMonitoredDatas,
            ref HardwareMonitoredDataCollection pHwMonitoredDatas)
        {
            if (pHwMonitoredDatas.Count > 0)
            {
                pHwMonitoredDatas.Clear();
            }
            if (0 == pAllHwMonitoredDatas.Count)
            {
                return;
            }

            try
            {
                foreach (HardwareMonitoredData item in pAllHwMonitoredDatas)
                {
                    if (type == item.Type)
                    {
                        pHwMonitoredDatas.Add(item);
                    }
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Calculate current DDR frequency
        /// </summary>
        /// <param name="bclkFrequency">The string is represented as "####.## MHz"</param>
        /// <param name="pMemoryFrequency">The string is represented as "#### MHz".</param>
        /// <remarks>
        /// The design is as following below:
        /// 1. Retrieve BCLK value.
        /// 2. Retrieve memory ratio.
        /// 3. Calculate the memory frequency.
        /// Memory Frequency = (BCLK) * (Memory Ratio)
        /// </remarks>
        protected void RetrieveMemoryFrequency(string bclkFrequency, ref string pMemoryFrequency)
        {
            float memoryFre = 0;
            float memoryRatio = 0;
            pMemoryFrequency = "0.00 MHZ";

            if (0 == bclkFrequency.Length)
            {
                return;
            }

            memoryRatio = MemoryRatio;
            if (0 == memoryRatio)
            {
                RetrieveMemoryRatioFromEasySetupTable(ref memoryRatio);
                MemoryRatio = memoryRatio;
            }
            CalculateMemoryFrequency(bclkFrequency, memoryRatio, ref memoryFre);
            CultureInfo enCultureInfo = CultureInfo.CreateSpecificCulture("en-US");
            pMemoryFrequency = string.Format(enCultureInfo, "{0} MHZ", memoryFre);
        }

        /// <summary>
        /// Calculate memory frequency with given BCLK and Memory Ratio
        /// </summary>
        /// <param name="bclkFrequency">The representing format is "####.## MHZ"</param>
        /// <param name="memoryRatio">The value is equal or greater than zero.</param>
        /// <param name="pMemoryFrequency">The memory frequency in MHz, rounded to two decimals.</param>
        protected void CalculateMemoryFrequency(string bclkFrequency, float memoryRatio, ref float pMemoryFrequency)
        {
            pMemoryFrequency = 0;

            if (0 == bclkFrequency.Length)
            {
                return;
            }

            if (0 == memoryRatio)
            {
                return;
            }

            try
            {
                string bclkUnit = string.Empty;
                float bclk = 0;
                ConvertBaseDataType.ToSingle(bclkFrequency, out bclk, out bclkUnit);
                if (0 == bclk)
                {
                    return;
                }

                float memoryFre = bclk * memoryRatio;
                pMemoryFrequency = Convert.ToSingle(Math.Round(memoryFre, 2));
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Analysis DDR Ratio from easy setup table.
        /// </summary>
        /// <param name="pMemoryRatio"></param>
        protected void RetrieveMemoryRatioFromEasySetupTable(ref float pMemoryRatio)
        {
            pMemoryRatio = 0;

            try
            {
                if (null == m_ezSetupTableMgr)
                {
                    m_ezSetupTableMgr = new EasySetupTable();
                }
                m_ezSetupTableMgr.GetMemoryRatio(out pMemoryRatio);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// This method would detect CPU's power for Intel and AMD processors.
        /// </summary>
        /// <param name="pHwMonitoredDatas">A collection to save hardware monitored data.</param>
        protected void RetrieveCurrentEnergy(ref HardwareMonitoredDataCollection pHwMonitoredDatas)
        {
            if (m_cpuInfo == null)
            {
                m_cpuInfo = new GenericCPU();
            }

            switch (m_cpuInfo.Vendor)
            {
                case ProcessorVender.Intel:
                    RetrieveCurrentEnergy4Intel(ref pHwMonitoredDatas);
                    break;
                case ProcessorVender.AMD:
                    RetrieveCurrentEnergy4Amd(ref pHwMonitoredDatas);
                    break;
                default:
                    // Energy status is not retrieved for other vendors.
                    break;
            }
        }

        /// <summary>
        /// This method could detect CPU's power for Intel processors.
        /// </summary>
        /// <param name="pHwMonitoredDatas"></param>
        protected void RetrieveCurrentEnergy4Intel(ref HardwareMonitoredDataCollection pHwMonitoredDatas)
        {
            string strTitle = string.Empty;
            HardwareMonitorCustomDeviceUUID customDeviceUUID = HardwareMonitorCustomDeviceUUID.None;
            if (null == pHwMonitoredDatas)
            {
                return;
            }
            if (pHwMonitoredDatas.Count > 0)
            {
                pHwMonitoredDatas.Clear();
            }
            try
            {
                if (m_intelCpuInfo == null)
                {
                    m_intelCpuInfo = new IntelCPU();
                }
                List<IntelEnergyConsumption> energyConsumptions = new List<IntelEnergyConsumption>();
                if (!m_intelCpuInfo.SupportPowerEnergyStatus)
                {
                    return;
                }

                m_intelCpuInfo.GetEnergyConsumption(ref energyConsumptions);
                foreach (IntelEnergyConsumption item in energyConsumptions)
                {
                    m_intelCpuInfo.GetTitle(item.Type, ref strTitle);
                    if (!string.IsNullOrEmpty(strTitle))
                    {
                        RetrieveCustomDeviceUUID(item.Type, ref customDeviceUUID);
                        if (customDeviceUUID == HardwareMonitorCustomDeviceUUID.None)
                        {
                            continue;
                        }

                        HardwareMonitoredData hwMonitoredData = new HardwareMonitoredData();
                        hwMonitoredData.Title = strTitle;
                        hwMonitoredData.DeviceUUID = (ushort)customDeviceUUID;
                        hwMonitoredData.DisplayItem = true;
                        hwMonitoredData.DetectionTime = item.DetectTime;
                        hwMonitoredData.Type = SensorTypes.Power;
                        hwMonitoredData.Value = Convert.ToSingle(Math.Round(item.EnergyConsumed, 2));
                        hwMonitoredData.Unit = "W";

                        pHwMonitoredDatas.Add(hwMonitoredData);
                    }
                }
            }
            catch
            {

            }

        }

        /// <summary>
        /// This method would detect CPU's power for AMD processors. AmdCPU reads no energy
        /// counters and HardwareMonitorCustomDeviceUUID names only Intel's energy sensors, so the
        /// collection is left empty.
        /// </summary>
        /// <param name="pHwMonitoredDatas"></param>
        protected void RetrieveCurrentEnergy4Amd(ref HardwareMonitoredDataCollection pHwMonitoredDatas)
        {
            if (null != pHwMonitoredDatas)
            {
                pHwMonitoredDatas.Clear();
            }
        }

        /// <summary>
        /// Analysis Power Energy Status (Intel)
        /// </summary>
        /// <param name="type"></param>
        /// <param name="pTargetDeviceUUID"></param>
        protected void RetrieveCustomDeviceUUID(IntelEnergySensorTypes type, ref HardwareMonitorCustomDeviceUUID pTargetDeviceUUID)
        {
            switch (type)
            {
                case IntelEnergySensorTypes.CpuPackage:
                    pTargetDeviceUUID = HardwareMonitorCustomDeviceUUID.CpuEnergyPackage;
                    break;
                case IntelEnergySensorTypes.CpuDRAM:
                    pTargetDeviceUUID = HardwareMonitorCustomDeviceUUID.CpuEnergyDram;
                    break;
                case IntelEnergySensorTypes.CpuCores:
                    pTargetDeviceUUID = HardwareMonitorCustomDeviceUUID.CpuEnergyCores;
                    break;
                case IntelEnergySensorTypes.CpuGraphics:
                    pTargetDeviceUUID = HardwareMonitorCustomDeviceUUID.CpuEnergyGraphics;
                    break;
                default:
                    pTargetDeviceUUID = HardwareMonitorCustomDeviceUUID.None;
                    break;
            }
        }
        #endregion
    }
}
