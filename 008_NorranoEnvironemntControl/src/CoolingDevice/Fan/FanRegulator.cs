using System;
using System.Collections.Generic;
using System.Linq;
using Norrano.EnvironemntControl.Sensor;
using System.Threading;

namespace Norrano.EnvironemntControl.CoolingDevice.Fan
{
    /// <summary>
    /// Class name: FanRegulator
    /// Function  : Supply realization of IT87XX FAN Cooling Device.
    /// </summary>
    internal class FanRegulator : FanCooler
    {
        private const int VAL_MAX_SLOPE = 3;
        protected bool[] m_fanControlMode;
        protected int[] m_fanControlTable;


        public FanRegulator()
        {
            InitObjects();
        }


        /// <summary>
        /// Set the protect value of specified fan control.
        /// </summary>
        /// <param name="fanControlIndex">
        /// It is zero base value that indicate what cooler device to control.
        /// </param>
        /// <param name="smartGuardianFanConfigs">
        /// The pointer to a list of fan control protect value.
        /// </param>
        public override void SetProtectValue(int fanControlIndex, ref SmartGuardianFanConfigCollection smartGuardianFanConfigs)
        {
            try
            {
                SetProtectValue(fanControlIndex, 0, ref smartGuardianFanConfigs);
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Set the specified fan control's specified slope settings
        /// </summary>
        /// <param name="fanControlIndex">
        /// It is zero base value that indicate what cooler device to control.
        /// </param>
        /// <param name="slopeIndex">
        /// It is zero base value that indicate the slope to control.
        /// </param>
        /// <param name="smartGuardianFanConfigs">
        /// The pointer to a list of fan control protect value.
        /// </param>
        public override void SetProtectValue(int fanControlIndex, int slopeIndex, ref SmartGuardianFanConfigCollection smartGuardianFanConfigs)
        {
            int ite87Index = 0;

            if (slopeIndex >= smartGuardianFanConfigs.Count)
            {
                throw new System.ArgumentOutOfRangeException();
            }

            try
            {
                ite87Index = TranslateIT87FanControlIndex(fanControlIndex);
                SmartGuardianFanConfig ite87SmartGuardianFanConfig = smartGuardianFanConfigs[slopeIndex];
                m_iteMgr.SetFanSmartGuardianConfig(ite87Index, ref ite87SmartGuardianFanConfig);
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Set the protect value of specified fan control.
        /// </summary>
        /// <param name="fanControlIndex">
        /// It is zero base value that indicate what cooler device to control.
        /// </param>
        /// <param name="bCalibrateMode">
        /// Indicate if temperature sensor is in calibration.
        /// </param>
        /// <param name="smartGuardianFanConfigs">
        /// The pointer to a list of fan control protect value.
        /// </param>
        public override void SetProtectValue(int fanControlIndex, bool bCalibrateMode, ref SmartGuardianFanConfigCollection smartGuardianFanConfigs)
        {
            try
            {
                SetProtectValue(fanControlIndex, 0, bCalibrateMode, ref smartGuardianFanConfigs);
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Set the specified fan control's specified slope settings
        /// </summary>
        /// <param name="fanControlIndex">
        /// It is zero base value that indicate what cooler device to control.
        /// </param>
        /// <param name="slopeIndex">
        /// It is zero base value that indicate the slope to control.
        /// </param>
        /// <param name="bCalibrateMode">
        /// Indicate if temperature sensor is in calibration.
        /// </param>
        /// <param name="smartGuardianFanConfigs">
        /// The pointer to a list of fan control protect value.
        /// </param>
        public override void SetProtectValue(int fanControlIndex, int slopeIndex, bool bCalibrateMode, ref SmartGuardianFanConfigCollection smartGuardianFanConfigs)
        {
            int ite87Index = 0;

            if (slopeIndex >= smartGuardianFanConfigs.Count)
            {
                throw new System.ArgumentOutOfRangeException();
            }

            try
            {
                ite87Index = TranslateIT87FanControlIndex(fanControlIndex);
                SmartGuardianFanConfig ite87SmartGuardianFanConfig = smartGuardianFanConfigs[slopeIndex];
                m_iteMgr.SetFanSmartGuardianConfig(ite87Index, ref ite87SmartGuardianFanConfig);
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Get the protect value of specified fan control
        /// </summary>
        /// <param name="fanControlIndex">
        /// It is zero base value that indicate what cooler device to control.
        /// </param>
        /// <param name="pSmartGuardianFanConfigs">
        /// The pointer to a list of fan control protect value.
        /// </param>
        public override void GetProtectValue(int fanControlIndex, ref SmartGuardianFanConfigCollection pSmartGuardianFanConfigs)
        {
            int ite87Index = 0;
            SmartGuardianFanConfig ite87SmartGuardianFanConfig = new SmartGuardianFanConfig();

            try
            {
                ite87Index = TranslateIT87FanControlIndex(fanControlIndex);
                m_iteMgr.GetFanSmartGuardianConfig(ite87Index, ref ite87SmartGuardianFanConfig);
                RetrieveProtectValue(ref ite87SmartGuardianFanConfig, VAL_MAX_SLOPE, ref pSmartGuardianFanConfigs);
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Set the protect value of specified fan control.
        /// </summary>
        /// <param name="fanControlIndex">
        /// It is zero base value that indicate what cooler device to control.
        /// </param>
        /// <param name="smartGuardianFanConfig">
        /// The pointer to fan control protect value.
        /// </param>
        public override void SetProtectValue(int fanControlIndex, ref SmartGuardianFanConfig smartGuardianFanConfig)
        {
            int ite87Index = 0;

            try
            {
                ite87Index = TranslateIT87FanControlIndex(fanControlIndex);
                m_iteMgr.SetFanSmartGuardianConfig(ite87Index, ref smartGuardianFanConfig);
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Get the protect value of specified fan control
        /// </summary>
        /// <param name="fanControlIndex">
        /// It is zero base value that indicate what cooler device to control.
        /// </param>
        /// <param name="pSmartGuardianFanConfig">
        /// The pointer to fan control protect value.
        /// </param>
        public override void GetProtectValue(int fanControlIndex, ref SmartGuardianFanConfig pSmartGuardianFanConfig)
        {
            int ite87Index = 0;

            try
            {
                ite87Index = (byte)TranslateIT87FanControlIndex(fanControlIndex);
                m_iteMgr.GetFanSmartGuardianConfig(ite87Index, ref pSmartGuardianFanConfig);
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Get the current cpu fan speed.
        /// </summary>
        /// <param name="fanSpeed">
        /// It is a real number that indicate the current cpu fan speed count.
        /// </param>
        public override void GetCpuFanSpeed(out float fanSpeed)
        {
            fanSpeed = 0;

            if (!Support)
            {
                throw new System.NotSupportedException();
            }
            
            try
            {
                List<float> pFanSpeedDataList = new List<float>();
                List<float> pTemperatureDataList = new List<float>();
                List<float> pVoltageDataList = new List<float>();

                pVoltageDataList = new List<float>();
                
                m_iteMgr.Update();
                m_iteMgr.GetHardwareMonitorDatas(ref pFanSpeedDataList, ref pTemperatureDataList, ref pVoltageDataList);

                if (pFanSpeedDataList.Count > 0)
                {
                    fanSpeed = pFanSpeedDataList[0];
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Get the current fan speed.
        /// </summary>
        /// <param name="fanIndex">
        /// It is zero base value that indicate what cooler device to control.
        /// </param>
        /// <param name="fanSpeed">
        /// It is a real number that indicate the current fan speed count.
        /// </param>
        public override void GetFanSpeed(int fanIndex, out float fanSpeed)
        {
            fanSpeed = 0;

            if (!Support)
            {
                throw new System.NotSupportedException();
            }

            if (fanIndex >= m_iteMgr.FanTachometerCount)
            {
                throw new System.IndexOutOfRangeException();
            }

            try
            {
                List<float> fanSpeedlist = new List<float>();

                m_iteMgr.Update();
                m_iteMgr.GetFanHardwareMonitorDatas(ref fanSpeedlist);

                if (fanIndex < fanSpeedlist.Count)
                {
                    fanSpeed = fanSpeedlist[fanIndex];
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        public override void GetFanSpeed(int fanIndex, bool bSwitchFanIndex, out float fanSpeed)
        {
            try
            {
                GetFanSpeed(fanIndex, out fanSpeed);
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Get the display name of specified Fan Control Device.
        /// </summary>
        /// <param name="fanIndex">
        /// It is zero base value that indicate what cooler device to control.
        /// </param>
        /// <param name="pDisplayName">
        /// The pointer to OSD display name of specified Cooling Device
        /// </param>
        public override void GetFanDisplayName(int fanIndex, out string pDisplayName)
        {
            int ite87Index = 0;

            pDisplayName = string.Empty;

            if (!Support)
            {
                throw new System.NotSupportedException();
            }

            ite87Index = TranslateIT87FanControlIndex(fanIndex);

            if (ite87Index == (int)IT87FanControlDefine.eCpuFanControl)
            {
                pDisplayName = "CPU FAN";
            }
            else
            {
                pDisplayName = "SYSTEM FAN";
            }
        }

        /// <summary>
        /// Get the display name of specified Fan Control Device.
        /// </summary>
        /// <param name="fanControlIndex">
        /// It is zero base value that indicate what cooler device to control.
        /// </param>
        /// <param name="displayName">
        /// The pointer to OSD display name of specified Cooling Device
        /// </param>
        public override void GetFanControlDisplayName(int fanControlIndex, out string displayName)
        {
            int ite87Index = 0;

            displayName = string.Empty;

            if (!Support)
            {
                throw new System.NotSupportedException();
            }

            ite87Index = TranslateIT87FanControlIndex(fanControlIndex);

            if (ite87Index == (int)IT87FanControlDefine.eCpuFanControl)
            {
                displayName = "CPU FAN";
            }
            else
            {
                displayName = "SYSTEM FAN";
            }
        }

        /// <summary>
        /// To set the specified fan output power to calibrate its speed. 
        /// This mode is to fix the cooling device to operate in max duty cycle 
        /// output for calibrate fan speed; 
        /// but when leave the mode, the cooling device will keep the last output. 
        /// </summary>
        /// <param name="pwmPercentage">
        /// DUTY to be main fixed for calibration cooling device speed, 
        /// e.g. 50% means output 50% max duty cycle of the cooling device.
        /// </param> 
        /// <param name="fanControlIndex">
        /// It is zero base value that indicate what cooler device to control.
        /// </param>
        public override void SetCalibrationPwm(int fanControlIndex, byte pwmPercentage)
        {
            byte temp_RegisterIndex = 0;
            SmartGuardianFanConfig temp_smartGuardianFanConfig = new SmartGuardianFanConfig();

            float maxPwmValue = 0.0f;
            float temperatureOfStartPoint = 0.0f;
            float temperatureOfFullSpeedPoint = 0.0f;
            float startPwmValue = 0.0f;
            float maxPwmValue2 = 0.0f;
            float slope = 0.0f;


            temp_RegisterIndex = (byte)TranslateIT87FanControlIndex(fanControlIndex);


            try
            {
                maxPwmValue = (float)m_iteMgr.MaxPwmValue;
                startPwmValue = pwmPercentage * (maxPwmValue / 100.0f);
                temperatureOfStartPoint = 50;
                temperatureOfFullSpeedPoint = 80;
                maxPwmValue2 = (float)m_iteMgr.MaxPwmValue;
                slope = (maxPwmValue2 - startPwmValue) / (temperatureOfFullSpeedPoint - temperatureOfStartPoint);

                temp_smartGuardianFanConfig.TemperatureLimitValueOfFanOff = 0;
                temp_smartGuardianFanConfig.TemperatureLimitValueOfFanStart = (byte)temperatureOfStartPoint;
                temp_smartGuardianFanConfig.TemperatureLimitValueOfFanFullSpeed = (byte)temperatureOfFullSpeedPoint;
                temp_smartGuardianFanConfig.StartPWM = (byte)Math.Floor(startPwmValue);
                temp_smartGuardianFanConfig.Slope = slope;
                temp_smartGuardianFanConfig.DeltaTemperature = 3;
                temp_smartGuardianFanConfig.TargetZoneBoundary = 0;

                m_iteMgr.SetFanSmartGuardianConfig(temp_RegisterIndex, ref temp_smartGuardianFanConfig);
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Recover the value which changed by SetCalibrationPWM.
        /// </summary>
        public override void ResetCalibrationPwm()
        {
            // No need to resume for IT87XX.
            return;
        }

        /// <summary>
        /// To set the specified fan output power to specified speed. 
        /// This mode is to fix the cooling device to operate in certain duty cycle output to make a fixed-speed cooling device; 
        /// when leave the mode, the other cooling device protect value will replace its value. 
        /// </summary>
        /// <param name="pwmPercentage">
        /// Fixed speed percentage for cooling device, 
        /// e.g. 50% means output 50% max duty cycle of the cooling device.
        /// </param> 
        /// <param name="fanControlIndex">
        /// It is zero base value that indicate what cooler device to control.
        /// </param>
        public override void SetFanSpeedFixedMode(int fanControlIndex, byte pwmPercentage)
        {
            byte temp_RegisterIndex = 0;
            SmartGuardianFanConfig temp_smartGuardianFanConfig = new SmartGuardianFanConfig();

            float maxPwmValue = 0.0f;
            float temperatureOfStartPoint = 0.0f;
            float temperatureOfFullSpeedPoint = 0.0f;
            float startPwmValue = 0.0f;
            float maxPwmValue2 = 0.0f;
            float slope = 0.0f;

            temp_RegisterIndex = (byte)TranslateIT87FanControlIndex(fanControlIndex);

            try
            {
                maxPwmValue = (float)m_iteMgr.MaxPwmValue;
                startPwmValue = pwmPercentage * (maxPwmValue / 100.0f);
                temperatureOfStartPoint = 70;
                temperatureOfFullSpeedPoint = 71;
                maxPwmValue2 = (float)m_iteMgr.MaxPwmValue;
                slope = (maxPwmValue2 - startPwmValue) / (temperatureOfFullSpeedPoint - temperatureOfStartPoint);

                temp_smartGuardianFanConfig.TemperatureLimitValueOfFanOff = 0;
                temp_smartGuardianFanConfig.TemperatureLimitValueOfFanStart = (byte)temperatureOfStartPoint;
                temp_smartGuardianFanConfig.TemperatureLimitValueOfFanFullSpeed = (byte)temperatureOfFullSpeedPoint;
                temp_smartGuardianFanConfig.StartPWM = (byte)Math.Floor(startPwmValue);
                temp_smartGuardianFanConfig.Slope = slope == 0 ? 0 : 1;
                temp_smartGuardianFanConfig.DeltaTemperature = 3;
                temp_smartGuardianFanConfig.TargetZoneBoundary = 0;

                m_iteMgr.SetFanSmartGuardianConfig(temp_RegisterIndex, ref temp_smartGuardianFanConfig);

            }
            catch (System.Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Check if current stage need Software Monitor Function
        /// </summary>
        /// <returns>
        /// False if Confirm don't  need
        /// </returns>
        public override bool IsRequireSoftwareMonitor(int fanControlIndex)
        {
            return true;
        }

        #region TemperatureIntake Interface Member

        /// <summary>
        /// Get the current temperature of specified intake.
        /// </summary>
        /// <param name="targetTemperature">
        /// It is a real number that indicate the current temperature.
        /// </param> 
        /// <param name="temperatureIndex">
        /// It is zero base value that indicate what Temperature Sensor to read.
        /// </param>
        public override void GetTemperature(int temperatureIndex, out float targetTemperature)
        {
            targetTemperature = 0;

            if (!Support)
            {
                throw new System.NotSupportedException();
            }

            if (temperatureIndex >= m_iteMgr.TemperatureCount)
            {
                throw new System.IndexOutOfRangeException();
            }

            List<float> pTemperatureDataList = new List<float>();

            try
            {
                m_iteMgr.Update();
                m_iteMgr.GetTemperatureHardwareMonitorDatas(ref pTemperatureDataList);

                if (temperatureIndex < pTemperatureDataList.Count)
                {
                    targetTemperature = pTemperatureDataList[temperatureIndex];
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Retreive what the temperature sensor by a specified fan control
        /// </summary>
        /// <param name="pTemperatureInputSelection">
        /// The pointer to the retreived result
        /// </param>
        public override void GetTemperatureInputSelection(int fanControlIndex, ref FanTemperatureInput pTemperatureInputSelection)
        {
            int ite87Index = 0;
            SmartGuardianFanConfig ite87SmartGuardianFanConfig = new SmartGuardianFanConfig();

            try
            {
                ite87Index = TranslateIT87FanControlIndex(fanControlIndex);
                m_iteMgr.GetTemperatureInputSelection(ite87Index, ref pTemperatureInputSelection);
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Get the display name of specified intake.
        /// </summary>
        /// <param name="temperatureIndex">
        /// It is zero base value that indicate what intake device.
        /// </param>
        /// <param name="pDisplayName">
        /// The pointer of OSD display name of specified Cooling Device
        /// </param>
        public override void GetTemperatureDisplayName(int temperatureIndex, out string pDisplayName)
        {
            if(temperatureIndex == (int)IT87TemperatureInput.eTD2Temperature)
            {
                pDisplayName = "CPU";
            }
            else if (temperatureIndex == (int)IT87TemperatureInput.eTD1Temperature)
            {
                pDisplayName = "PCH";
            }
            else
            {
                pDisplayName = "SYSTEM";
            }
        }

        public override void GetHardwareMonitorDatas(ref List<float> pTemperatureDatas, ref List<float> pFanSpeedDatas)
        {
            if (pTemperatureDatas.Count > 0)
            {
                pTemperatureDatas.Clear();
            }

            try
            {
                if (pTemperatureDatas.Count > 0)
                {
                    pTemperatureDatas.Clear();
                }

                m_iteMgr.Update();
                m_iteMgr.GetTemperatureHardwareMonitorDatas(ref pTemperatureDatas);
            }
            catch (System.Exception)
            {
                throw;
            }

            try
            {
                if (pFanSpeedDatas.Count > 0)
                {
                    pFanSpeedDatas.Clear();
                }

                m_iteMgr.Update();
                m_iteMgr.GetFanHardwareMonitorDatas(ref pFanSpeedDatas);
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        #endregion

        #region Helper Method

        protected virtual void InitObjects()
        {
            int fanCountEnable = 0;


            // Init Member Value
            Support = false;
            FanControlCount = 0;
            FanCount = 0;
            TemperatureCount = 0;
            UsingExtendedTemperature = false;

            try
            {
                //Init HardwareMonitor
                IT87XXFinder IT87XXFinderObj = new IT87XXFinder();
                for (int i = 0; i < 6; i++)
                {
                    IT87XXFinderObj.Find(true, out m_iteMgr);
                    if (m_iteMgr != null)
                    {
                        break;
                    }
                    else
                    {
                        Thread.Sleep(VAL_MAX_IT87XXFINDER_RETRY_WAITTIME);
                    }
                }

                if (m_iteMgr == null)
                {
                    throw new System.NotSupportedException();
                }

                m_fanControlMode = new bool[m_iteMgr.FanControlRegisterCount];

                for (byte i = 0; i < (int)m_iteMgr.FanControlRegisterCount; i++)
                {
                    IT87XX_MODE_SELECTION pIT87XX_MODE_SELECTION;
                    bool pTachometerEnableStatus = false;

                    pIT87XX_MODE_SELECTION = IT87XX_MODE_SELECTION.OnOffMode;

                    m_iteMgr.GetFanTachometerEnableStatus(i, out pTachometerEnableStatus);

                    if (pTachometerEnableStatus)
                    {
                        m_iteMgr.GetFanCtrlOutputSelection(i, out pIT87XX_MODE_SELECTION);
                        if (pIT87XX_MODE_SELECTION == IT87XX_MODE_SELECTION.SmartGuardianMode)
                        {
                            m_fanControlMode[i] = true;
                            fanCountEnable += 1;
                        }
                        else
                        {
                            m_fanControlMode[i] = false;
                        }
                    }
                }

                this.Support = true;
                this.MaxPwmValue = m_iteMgr.MaxPwmValue;
                this.TemperatureCount = m_iteMgr.TemperatureCount;
                m_fanControlTable = new int[fanCountEnable];
                this.FanControlCount = fanCountEnable;
                this.FanCount = fanCountEnable;
                bool enable4 = false;
                bool enable5 = false;

                m_iteMgr.GetFanTachometer4And5EnableStatus(out enable4, out enable5);

                if (enable4)
                {
                    this.FanCount += 1;
                }

                if (enable5)
                {
                    this.FanCount += 1;
                }

                CreateIT87FanControlTable(ref m_fanControlMode, ref m_fanControlTable);
            }
            catch (System.Exception)
            {
                throw;
            }
        }
        
        protected virtual void CreateIT87FanControlTable(ref bool[] fanControlMode, ref int[] fanControlTable)
        {
            int numOfSystemFan = 0;

            if (fanControlMode.Count() == 0)
            {
                throw new System.ArgumentException();
            }

            if (fanControlTable.Count() == 0)
            {
                throw new System.ArgumentException();
            }

            numOfSystemFan = 3;

            for (int i = 0, j = 0; i < numOfSystemFan; i++)
            {
                if (!fanControlMode[i])
                {
                    if (i == 0)
                    {
                        fanControlTable[j] = 2;
                        j++;

                        if (j >= fanControlTable.Count())
                        {
                            break;
                        }
                    }

                    continue;
                }

                fanControlTable[j] = i;
                j++;

                if (j >= fanControlTable.Count())
                {
                    break;
                }
            }
        }

        protected virtual int TranslateIT87FanControlIndex(int fanControlIndex)
        {
            int ite87Index = 0;

            if (fanControlIndex >= FanControlCount)
            {
                throw new System.IndexOutOfRangeException();
            }

            if (fanControlIndex >= m_fanControlTable.Count())
            {
                throw new System.IndexOutOfRangeException();
            }

            ite87Index = m_fanControlTable[fanControlIndex];

            return ite87Index;
        }

        #endregion
    }
}
