/*
 * Regulates fans and reads hardware monitor data through one required chip manager, m_iteMgr, and
 * an optional second one, m_h2ramMgr, plus an IT8790 instance built from it. The constructor
 * zeroes the counters. InitObjects then locates the chips, counts the controllable fans and sets
 * H2RamFlag, and InitObjectsInternal sets TemperatureCount from the registry and fills the
 * temperature input table. Most public operations then use H2RamFlag to route a caller index:
 * indices below the second manager's register or tachometer count go to it, and higher ones are
 * rebased by subtracting that count and go to m_iteMgr. Fan curves travel as
 * SmartGuardianFanConfig values, either singly or as collections of slope entries.
 */
namespace Norrano.EnvironemntControl.CoolingDevice.Fan
{
    using Norrano.EnvironemntControl.Sensor;
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Members not declared here, such as m_iteMgr, Support, MaxPwmValue and the
    /// RetrieveProtectValue helpers, come from FanCooler; the overrides below dereference m_iteMgr
    /// without null checks, which relies on the constructor having found it.
    /// </summary>
    internal class FanRegulatorEx : FanCooler
    {
        /// <summary>
        /// Stays null when the finder does not locate the second chip; H2RamFlag is set only when
        /// it is found.
        /// </summary>
        protected ITH2RamSmartFan m_h2ramMgr = null;
        /// <summary>
        /// Built in InitObjects from the chip, addresses and version of m_h2ramMgr; when not null
        /// it is preferred over m_h2ramMgr for reading fan speeds and the extra temperature input.
        /// </summary>
        protected IT87XX m_ite879xMgr = null;
        /// <summary>
        /// Number of slope entries requested when a fan control's curve is read as a collection,
        /// both from m_h2ramMgr and when expanding a single m_iteMgr config.
        /// </summary>
        private const int VAL_MAX_SLOPE = 3;
        /// <summary>
        /// Holds exactly three entries once the constructor finishes; position 1 is Unknown only
        /// when the registry reports two temperature inputs, and several readers test that position
        /// to skip or remap the middle input.
        /// </summary>
        protected List<FanTemperatureInput> m_temperatureInputTable = null;

        /// <summary>
        /// The counters must be zeroed before InitObjects, because it increments FanControlCount
        /// and FanCount rather than assigning them. InitObjectsInternal runs afterwards and
        /// replaces the TemperatureCount that InitObjects accumulated with the registry value. If
        /// no m_iteMgr chip is found, InitObjects throws NotSupportedException and construction
        /// fails.
        /// </summary>
        public FanRegulatorEx()
        {
            Support = false;
            H2RamFlag = false;
            FanControlCount = 0;
            FanCount = 0;
            TemperatureCount = 0;
            UsingExtendedTemperature = false;
            this.InitObjects();
            this.InitObjectsInternal();
        }

        /// <summary>
        /// Set true in InitObjects once the second chip is found; it selects the index-splitting
        /// branches in the public methods.
        /// </summary>
        public bool H2RamFlag
        {
            get;
            protected set;
        }

        /// <summary>
        /// Only fan controls served by m_h2ramMgr report false; with no second chip, or for rebased
        /// m_iteMgr controls, the answer is true. Example: with a register count of 3, index 2
        /// gives false and index 3 gives true.
        /// </summary>
        public override bool IsRequireSoftwareMonitor(int fanControlIndex)
        {
            bool needSM = false;
            if (H2RamFlag)
            {
                if (fanControlIndex < m_h2ramMgr.FanControlRegisterCount)
                {
                    needSM = false;
                }
                else
                {
                    needSM = true;
                }
            }
            else
            {
                needSM = true;
            }

            return (needSM);
        }

        /// <summary>
        /// Reads one fan control's curve into an existing caller object. The caller's fields are
        /// zeroed first, so if m_h2ramMgr returns an empty collection the result stays all zero
        /// instead of keeping stale values. For m_h2ramMgr only one slope entry is requested and
        /// copied.
        /// </summary>
        public override void GetProtectValue(int fanControlIndex, ref SmartGuardianFanConfig pSmartGuardianFanConfig)
        {
            int index = 0;
            SmartGuardianFanConfig SGfanConfig = null;
            SmartGuardianFanConfigCollection SGfanConfigs = null;

            // Only the upper bound is checked, against the combined control count of both chips.
            if (fanControlIndex >= FanControlCount)
            {
                throw new ArgumentOutOfRangeException();
            }

            pSmartGuardianFanConfig.DeltaTemperature = 0;
            pSmartGuardianFanConfig.FanSpeed = 0;
            pSmartGuardianFanConfig.Slope = 0.0f;
            pSmartGuardianFanConfig.StartPWM = 0;
            pSmartGuardianFanConfig.TargetZoneBoundary = 0;
            pSmartGuardianFanConfig.TemperatureLimitValueOfFanFullSpeed = 0;
            pSmartGuardianFanConfig.TemperatureLimitValueOfFanOff = 0;
            pSmartGuardianFanConfig.TemperatureLimitValueOfFanStart = 0;

            try
            {
                index = fanControlIndex;
                if (H2RamFlag)
                {
                    index = fanControlIndex;
                    if (fanControlIndex < m_h2ramMgr.FanControlRegisterCount)
                    {
                        SGfanConfigs = new SmartGuardianFanConfigCollection();
                        m_h2ramMgr.GetFanSmartGuardianConfig(index, 1, ref SGfanConfigs);
                        if (SGfanConfigs.Count > 0)
                        {
                            SGfanConfig = SGfanConfigs[0];
                        }
                    }
                    else
                    {
                        SGfanConfig = new SmartGuardianFanConfig();
                        // Rebases onto m_iteMgr numbering: with a register count of 3, caller
                        // index 4 becomes m_iteMgr index 1.
                        index = fanControlIndex - m_h2ramMgr.FanControlRegisterCount;
                        m_iteMgr.GetFanSmartGuardianConfig(index, ref SGfanConfig);
                    }
                }
                else
                {
                    SGfanConfig = new SmartGuardianFanConfig();
                    m_iteMgr.GetFanSmartGuardianConfig(index, ref SGfanConfig);
                }
                if (SGfanConfig != null)
                {
                    pSmartGuardianFanConfig.DeltaTemperature = SGfanConfig.DeltaTemperature;
                    pSmartGuardianFanConfig.FanSpeed = SGfanConfig.FanSpeed;
                    pSmartGuardianFanConfig.Slope = SGfanConfig.Slope;
                    pSmartGuardianFanConfig.StartPWM = SGfanConfig.StartPWM;
                    pSmartGuardianFanConfig.TargetZoneBoundary = SGfanConfig.TargetZoneBoundary;
                    pSmartGuardianFanConfig.TemperatureLimitValueOfFanFullSpeed = SGfanConfig.TemperatureLimitValueOfFanFullSpeed;
                    pSmartGuardianFanConfig.TemperatureLimitValueOfFanOff = SGfanConfig.TemperatureLimitValueOfFanOff;
                    pSmartGuardianFanConfig.TemperatureLimitValueOfFanStart = SGfanConfig.TemperatureLimitValueOfFanStart;
                }
            }
            catch (Exception /*ex*/)
            {
                // Rethrows the original exception unchanged; the same catch pattern in the other
                // methods adds no handling either.
                throw;
            }
        }

        /// <summary>
        /// Writes the first slope entry (slopeIndex 0) through the fuller overload, which also
        /// validates the collection.
        /// </summary>
        public override void SetProtectValue(int fanControlIndex, ref SmartGuardianFanConfigCollection smartGuardianFanConfigs)
        {
            try
            {
                this.SetProtectValue(fanControlIndex, 0, ref smartGuardianFanConfigs);
            }
            catch (Exception /*ex*/)
            {
                throw;
            }
        }

        /// <summary>
        /// Validates before touching hardware: the collection must be non-empty and slopeIndex must
        /// point inside it. m_h2ramMgr controls receive the whole collection and ignore slopeIndex;
        /// m_iteMgr controls receive only the entry at slopeIndex.
        /// </summary>
        public override void SetProtectValue(int fanControlIndex, int slopeIndex, ref SmartGuardianFanConfigCollection smartGuardianFanConfigs)
        {
            if (fanControlIndex >= FanControlCount)
            {
                throw new ArgumentOutOfRangeException();
            }

            if (smartGuardianFanConfigs.Count == 0)
            {
                throw new ArgumentOutOfRangeException();
            }

            if (slopeIndex >= smartGuardianFanConfigs.Count)
            {
                throw new ArgumentOutOfRangeException();
            }

            try
            {
                SmartGuardianFanConfig managedSGConfig, tmpSGConfig;

                int index = 0;
                index = fanControlIndex;
                if (H2RamFlag)
                {
                    if (fanControlIndex < m_h2ramMgr.FanControlRegisterCount)
                    {
                        m_h2ramMgr.SetFanSmartGuardianConfig(index, ref smartGuardianFanConfigs);
                    }
                    else
                    {
                        index = fanControlIndex - m_h2ramMgr.FanControlRegisterCount;
                        // With UsingExtendedTemperature set, the entry goes through
                        // RetrieveProtectValueForExtendedTemperature into a fresh config, and that
                        // config is what gets written.
                        if (UsingExtendedTemperature)
                        {
                            tmpSGConfig = new SmartGuardianFanConfig();
                            managedSGConfig = smartGuardianFanConfigs[slopeIndex];
                            RetrieveProtectValueForExtendedTemperature(ref managedSGConfig, ref tmpSGConfig);
                            m_iteMgr.SetFanSmartGuardianConfig(index, ref tmpSGConfig);
                        }
                        else
                        {
                            managedSGConfig = smartGuardianFanConfigs[slopeIndex];
                            m_iteMgr.SetFanSmartGuardianConfig(index, ref managedSGConfig);
                        }
                    }
                }
                else if (UsingExtendedTemperature)
                {
                    // Same choice as the rebased branch above, but the caller's index is used
                    // directly because there is no second chip.
                    tmpSGConfig = new SmartGuardianFanConfig();
                    managedSGConfig = smartGuardianFanConfigs[slopeIndex];
                    RetrieveProtectValueForExtendedTemperature(ref managedSGConfig, ref tmpSGConfig);
                    m_iteMgr.SetFanSmartGuardianConfig(index, ref tmpSGConfig);
                }
                else
                {
                    managedSGConfig = smartGuardianFanConfigs[slopeIndex];
                    m_iteMgr.SetFanSmartGuardianConfig(index, ref managedSGConfig);
                }
            }
            catch (Exception /*ex*/)
            {
                throw;
            }
        }

        /// <summary>
        /// Single-config form. For m_h2ramMgr controls the config is wrapped in a one-entry
        /// collection, because that manager's setter is called with collections here. m_iteMgr
        /// controls take it directly or after extended-temperature conversion.
        /// </summary>
        public override void SetProtectValue(int fanControlIndex, ref SmartGuardianFanConfig smartGuardianFanConfig)
        {
            if (fanControlIndex >= FanControlCount)
            {
                throw new ArgumentOutOfRangeException();
            }

            try
            {
                int index = 0;
                index = fanControlIndex;
                if (H2RamFlag)
                {

                    if (fanControlIndex < m_h2ramMgr.FanControlRegisterCount)
                    {
                        SmartGuardianFanConfigCollection managedSGConfigList = new SmartGuardianFanConfigCollection();
                        managedSGConfigList.Add(smartGuardianFanConfig);
                        m_h2ramMgr.SetFanSmartGuardianConfig(fanControlIndex, ref managedSGConfigList);
                    }
                    else
                    {
                        index = fanControlIndex - m_h2ramMgr.FanControlRegisterCount;
                        if (UsingExtendedTemperature)
                        {
                            SmartGuardianFanConfig tmpSGConfig = new SmartGuardianFanConfig();
                            RetrieveProtectValueForExtendedTemperature(ref smartGuardianFanConfig, ref tmpSGConfig);
                            m_iteMgr.SetFanSmartGuardianConfig(index, ref tmpSGConfig);
                        }
                        else
                        {
                            m_iteMgr.SetFanSmartGuardianConfig(index, ref smartGuardianFanConfig);
                        }
                    }
                }
                else if (UsingExtendedTemperature)
                {
                    SmartGuardianFanConfig tmpSGConfig = new SmartGuardianFanConfig();
                    RetrieveProtectValueForExtendedTemperature(ref smartGuardianFanConfig, ref tmpSGConfig);
                    m_iteMgr.SetFanSmartGuardianConfig(index, ref tmpSGConfig);
                }
                else
                {
                    m_iteMgr.SetFanSmartGuardianConfig(index, ref smartGuardianFanConfig);
                }
            }
            catch (Exception /*ex*/)
            {
                throw;
            }
        }

        /// <summary>
        /// Calibration-aware form. In calibrate mode an m_h2ramMgr control triggers
        /// ResetCalibrationPwm and the collection is not written. m_iteMgr controls ignore
        /// bCalibrateMode and are written exactly as in the non-calibrate overload.
        /// </summary>
        public override void SetProtectValue(int fanControlIndex, int slopeIndex, bool bCalibrateMode, ref SmartGuardianFanConfigCollection smartGuardianFanConfigs)
        {
            if (fanControlIndex >= FanControlCount)
            {
                throw new ArgumentOutOfRangeException();
            }

            try
            {
                SmartGuardianFanConfig managedSGConfig, tmpSGConfig;

                int index = 0;

                index = fanControlIndex;
                if (H2RamFlag)
                {
                    if (fanControlIndex < m_h2ramMgr.FanControlRegisterCount)
                    {
                        if (bCalibrateMode)
                        {
                            // The reset replaces writing a curve; the call carries no fan control
                            // index.
                            m_h2ramMgr.ResetCalibrationPwm();
                        }
                        else
                        {
                            m_h2ramMgr.SetFanSmartGuardianConfig(index, ref smartGuardianFanConfigs);
                        }
                    }
                    else
                    {
                        index = fanControlIndex - m_h2ramMgr.FanControlRegisterCount;
                        if (UsingExtendedTemperature)
                        {
                            tmpSGConfig = new SmartGuardianFanConfig();
                            managedSGConfig = smartGuardianFanConfigs[slopeIndex];
                            RetrieveProtectValueForExtendedTemperature(ref managedSGConfig, ref tmpSGConfig);
                            m_iteMgr.SetFanSmartGuardianConfig(index, ref tmpSGConfig);
                        }
                        else
                        {
                            managedSGConfig = smartGuardianFanConfigs[slopeIndex];
                            m_iteMgr.SetFanSmartGuardianConfig(index, ref managedSGConfig);
                        }
                    }
                }
                else if (UsingExtendedTemperature)
                {
                    tmpSGConfig = new SmartGuardianFanConfig();
                    managedSGConfig = smartGuardianFanConfigs[slopeIndex];
                    RetrieveProtectValueForExtendedTemperature(ref managedSGConfig, ref tmpSGConfig);
                    m_iteMgr.SetFanSmartGuardianConfig(index, ref tmpSGConfig);
                }
                else
                {
                    managedSGConfig = smartGuardianFanConfigs[slopeIndex];
                    m_iteMgr.SetFanSmartGuardianConfig(index, ref managedSGConfig);
                }
            }
            catch (Exception /*ex*/)
            {
                throw;
            }
        }

        /// <summary>
        /// Delegates with slopeIndex 0.
        /// </summary>
        public override void SetProtectValue(int fanControlIndex, bool bCalibrateMode, ref SmartGuardianFanConfigCollection smartGuardianFanConfigs)
        {
            try
            {
                this.SetProtectValue(fanControlIndex, 0, bCalibrateMode, ref smartGuardianFanConfigs);
            }
            catch (Exception /*ex*/)
            {
                throw;
            }
        }

        /// <summary>
        /// Fills a caller collection with up to VAL_MAX_SLOPE slope entries. m_h2ramMgr controls
        /// are read straight into the collection. For m_iteMgr controls a single config is read,
        /// and retriveValue makes RetrieveProtectValue expand it into the collection afterwards.
        /// </summary>
        public override void GetProtectValue(int fanControlIndex, ref SmartGuardianFanConfigCollection pSmartGuardianFanConfigs)
        {
            int index = 0;
            bool retriveValue = false;
            SmartGuardianFanConfig managedSGConfig = new SmartGuardianFanConfig();

            if (fanControlIndex >= FanControlCount)
            {
                throw new ArgumentOutOfRangeException();
            }

            try
            {
                index = fanControlIndex;
                if (H2RamFlag)
                {
                    index = fanControlIndex;
                    if (fanControlIndex < m_h2ramMgr.FanControlRegisterCount)
                    {
                        m_h2ramMgr.GetFanSmartGuardianConfig(index, VAL_MAX_SLOPE, ref pSmartGuardianFanConfigs);
                    }
                    else
                    {
                        index = fanControlIndex - m_h2ramMgr.FanControlRegisterCount;
                        m_iteMgr.GetFanSmartGuardianConfig(index, ref managedSGConfig);
                        retriveValue = true;
                    }

                }
                else
                {
                    m_iteMgr.GetFanSmartGuardianConfig(index, ref managedSGConfig);
                    retriveValue = true;
                }
                if (retriveValue)
                {
                    RetrieveProtectValue(ref managedSGConfig, VAL_MAX_SLOPE, ref pSmartGuardianFanConfigs);
                }
            }
            catch (Exception /*ex*/)
            {
                throw;
            }
        }

        /// <summary>
        /// Builds a calibration curve from a percentage: start PWM = percentage × MaxPwmValue /
        /// 100, rising linearly from 50 to 80 degrees. Example with a MaxPwmValue of 200 and 40
        /// percent: start 80, slope (200 − 80) / 30 = 4 per degree.
        /// </summary>
        public override void SetCalibrationPwm(int fanControlIndex, byte pwmPercentage)
        {
            int index = 0;
            SmartGuardianFanConfig tmpSGCfg = new SmartGuardianFanConfig();


            float maxPWMValue = 0;
            float fixedTemperature = 0;
            float fullSpeedTemperature = 0;
            float startPWMValue = 0;
            float unmanagedSlope = 0;
            float maxpwm = 0;

            try
            {
                maxPWMValue = m_iteMgr.MaxPwmValue;
                startPWMValue = (pwmPercentage * (maxPWMValue / 100));
                // the default of calibrate
                fixedTemperature = 50;
                fullSpeedTemperature = 80;
                maxpwm = m_iteMgr.MaxPwmValue;
                unmanagedSlope = (float)(maxpwm - startPWMValue) / (fullSpeedTemperature - fixedTemperature);

                tmpSGCfg.TemperatureLimitValueOfFanOff = 0;
                tmpSGCfg.TemperatureLimitValueOfFanStart = (byte)fixedTemperature;
                tmpSGCfg.TemperatureLimitValueOfFanFullSpeed = (byte)fullSpeedTemperature;
                // Flooring before the byte cast drops the fraction, so a start value of 101.9 is
                // written as 101.
                tmpSGCfg.StartPWM = (byte)Math.Floor(startPWMValue);
                tmpSGCfg.Slope = unmanagedSlope;
                tmpSGCfg.DeltaTemperature = 3;
                tmpSGCfg.TargetZoneBoundary = 0;

                // calibration mode pwm
                index = fanControlIndex;
                if (H2RamFlag)
                {
                    if (fanControlIndex < m_h2ramMgr.FanControlRegisterCount)
                    {
                        // Calibration pwm is valid only CPU and CPU_OPT.
                        m_h2ramMgr.SetCalibrationPwm(tmpSGCfg.StartPWM);
                    }
                    else
                    {
                        index = fanControlIndex - m_h2ramMgr.FanControlRegisterCount;
                        m_iteMgr.SetFanSmartGuardianConfig(index, ref tmpSGCfg);
                    }
                }
                else
                {
                    m_iteMgr.SetFanSmartGuardianConfig(index, ref tmpSGCfg);
                }
            }
            catch (Exception /*ex*/)
            {
                throw;
            }
        }

        /// <summary>
        /// Has an effect only when the second chip is present; m_iteMgr controls get no calibration
        /// reset here.
        /// </summary>
        public override void ResetCalibrationPwm()
        {
            try
            {
                if (H2RamFlag)
                {
                    m_h2ramMgr.ResetCalibrationPwm();
                }

            }
            catch (Exception /*ex*/)
            {
                throw;
            }
        }

        /// <summary>
        /// Encodes the requested percentage as StartPWM on a curve whose start (70) and full-speed
        /// (71) temperatures are one degree apart. The stored Slope is reduced to 0 or 1: it is 0
        /// only when the computed start PWM equals MaxPwmValue, and 1 otherwise.
        /// </summary>
        public override void SetFanSpeedFixedMode(int fanControlIndex, byte pwmPercentage)
        {
            int index = 0;
            SmartGuardianFanConfig tmpSGCfg = new SmartGuardianFanConfig();
            float maxPWMValue = 0;
            float fixedTemperature = 0;
            float fullSpeedTemperature = 0;
            float startPWMValue = 0;
            float unmanagedSlope = 0;
            float maxpwm = 0;

            try
            {
                maxPWMValue = m_iteMgr.MaxPwmValue;
                startPWMValue = (pwmPercentage * (maxPWMValue / 100));
                fixedTemperature = 70;
                fullSpeedTemperature = 71;
                maxpwm = m_iteMgr.MaxPwmValue;
                unmanagedSlope = (float)(maxpwm - startPWMValue) / (fullSpeedTemperature - fixedTemperature);

                tmpSGCfg.TemperatureLimitValueOfFanOff = 0;
                tmpSGCfg.TemperatureLimitValueOfFanStart = (byte)fixedTemperature;
                tmpSGCfg.TemperatureLimitValueOfFanFullSpeed = (byte)fullSpeedTemperature;
                tmpSGCfg.StartPWM = (byte)Math.Floor(startPWMValue);
                tmpSGCfg.Slope = unmanagedSlope == 0 ? 0 : 1;
                tmpSGCfg.DeltaTemperature = 3;
                tmpSGCfg.TargetZoneBoundary = 0;

                // fixed mode drive pwm
                index = fanControlIndex;
                if (H2RamFlag)
                {
                    if (fanControlIndex < m_h2ramMgr.FanControlRegisterCount)
                    {
                        // m_h2ramMgr controls take only the start PWM, as an integer, through a
                        // separate SetFanSmartGuardianConfig overload.
                        m_h2ramMgr.SetFanSmartGuardianConfig(index, (int)tmpSGCfg.StartPWM);
                    }
                    else
                    {
                        index = fanControlIndex - m_h2ramMgr.FanControlRegisterCount;
                        m_iteMgr.SetFanSmartGuardianConfig(index, ref tmpSGCfg);
                    }
                }
                else
                {
                    m_iteMgr.SetFanSmartGuardianConfig(index, ref tmpSGCfg);
                }
            }
            catch (Exception /*ex*/)
            {
                throw;
            }
        }

        /// <summary>
        /// Refreshes the relevant chip with Update, reads its full list of speeds and picks one; an
        /// index past the returned list yields 0. Tachometer indices below
        /// m_h2ramMgr.FanTachometerCount are read from the IT8790 instance when it exists,
        /// otherwise from m_h2ramMgr; higher ones are rebased onto m_iteMgr. Example: with a
        /// tachometer count of 3, fanIndex 5 reads m_iteMgr entry 2.
        /// </summary>
        public override void GetFanSpeed(int fanIndex, out float fanSpeed)
        {
            int index = 0;
            try
            {
                fanSpeed = 0.0f;

                index = fanIndex;
                List<float> fanSpeeds = new List<float>();
                if (H2RamFlag)
                {
                    if (index < m_h2ramMgr.FanTachometerCount)
                    {
                        // If ex is IT8790, then using IT8790 instance.
                        if (m_ite879xMgr != null)
                        {
                            m_ite879xMgr.Update();
                            m_ite879xMgr.GetFanHardwareMonitorDatas(ref fanSpeeds);
                        }
                        else
                        {
                            m_h2ramMgr.Update();
                            m_h2ramMgr.GetFanHardwareMonitorDatas(ref fanSpeeds);
                        }
                    }
                    else
                    {
                        index = index - m_h2ramMgr.FanTachometerCount;
                        m_iteMgr.Update();
                        m_iteMgr.GetFanHardwareMonitorDatas(ref fanSpeeds);
                    }
                }
                else
                {
                    m_iteMgr.Update();
                    m_iteMgr.GetFanHardwareMonitorDatas(ref fanSpeeds);
                }

                // The index is relative to the chip that was read, after any rebasing.
                if (index < fanSpeeds.Count)
                {
                    fanSpeed = fanSpeeds[index];
                }
            }
            catch (Exception /*ex*/)
            {
                throw;
            }
        }

        /// <summary>
        /// Applies an index remap when bSwitchFanIndex is set, then delegates. With the second chip
        /// only index 5 moves, to 6. Without it, 0 reads 4 and 2 reads 3, and other indices pass
        /// through unchanged. Without the flag the index is used as given.
        /// </summary>
        public override void GetFanSpeed(int fanIndex, bool bSwitchFanIndex, out float fanSpeed)
        {
            int index = 0;
            try
            {
                index = fanIndex;

                if (H2RamFlag)
                {
                    // work around X79's layout issue.
                    if (bSwitchFanIndex && (5 == fanIndex))
                    {
                        index = 6;
                    }
                    this.GetFanSpeed(index, out fanSpeed);
                }
                else
                {
                    if (bSwitchFanIndex)
                    {
                        if (0 == fanIndex)
                        {
                            index = 4;
                        }
                        else if (2 == fanIndex)
                        {
                            index = 3;
                        }
                        this.GetFanSpeed(index, out fanSpeed);
                    }
                    else
                    {
                        this.GetFanSpeed(index, out fanSpeed);
                    }
                }
            }
            catch (Exception /*ex*/)
            {
                throw;
            }
        }

        public override void GetCpuFanSpeed(out float fanSpeed)
        {
            try
            {
                // The CPU fan is fan 0 in both modes.
                this.GetFanSpeed(0, out fanSpeed);
            }
            catch (Exception /*ex*/)
            {
                throw;
            }
        }

        /// <summary>
        /// Unlike the fan control variant, no upper bound is checked here; the table for the
        /// current mode maps any index either to a name or to empty.
        /// </summary>
        public override void GetFanDisplayName(int fanIndex, out string pDisplayName)
        {
            int index = 0;

            pDisplayName = string.Empty;

            if (!Support)
            {
                throw new NotSupportedException();
            }

            index = fanIndex;
            if (H2RamFlag)
            {
                this.RetrieveFanDisplayName4H2RamFlag(index, out pDisplayName);
            }
            else
            {
                this.RetrieveFanDisplayName(index, out pDisplayName);
            }
        }

        /// <summary>
        /// Checks support and range, then names the control from the table for the current mode.
        /// </summary>
        public override void GetFanControlDisplayName(int fanControlIndex, out string pDisplayName)
        {
            int index = 0;
            pDisplayName = string.Empty;

            if (!Support)
            {
                throw new NotSupportedException();
            }

            if (fanControlIndex >= FanControlCount)
            {
                throw new ArgumentOutOfRangeException();
            }
            index = fanControlIndex;
            if (H2RamFlag)
            {
                this.RetrieveFanControlDisplayName4H2RamFlag(index, out pDisplayName);
            }
            else
            {
                this.RetrieveFanControlDisplayName(fanControlIndex, out pDisplayName);
            }
        }

        /// <summary>
        /// Validates against m_iteMgr.TemperatureCount rather than this class's TemperatureCount,
        /// and throws IndexOutOfRangeException rather than ArgumentOutOfRangeException. With the
        /// second chip, input 2 is the first value read from IT8790 or m_h2ramMgr, and the other
        /// inputs are m_iteMgr readings at the same index. Without it, every index reads m_iteMgr.
        /// Missing readings leave 0.
        /// </summary>
        public override void GetTemperature(int temperatureIndex, out float targetTemperature)
        {
            int index = 0;
            targetTemperature = 0.0f;

            if (!Support)
            {
                throw new NotSupportedException();
            }

            if (temperatureIndex >= m_iteMgr.TemperatureCount)
            {
                throw new IndexOutOfRangeException();
            }
            List<float> temperatures = new List<float>();
            try
            {
                if (H2RamFlag)
                {
                    // If temp sensor input is IH8790 then using IT8790 instance.
                    if (2 == temperatureIndex)
                    {
                        // Need to call Update and then get temperature value.
                        if (m_ite879xMgr != null)
                        {
                            m_ite879xMgr.Update();
                            m_ite879xMgr.GetTemperatureHardwareMonitorDatas(ref temperatures);
                        }
                        else
                        {
                            m_h2ramMgr.Update();
                            m_h2ramMgr.GetTemperatureHardwareMonitorDatas(ref temperatures);
                        }

                        // Only the first reading in the second chip's list is used for input 2.
                        if (temperatures.Count > 0)
                        {
                            targetTemperature = temperatures[0];
                        }
                    }
                    else
                    {
                        index = temperatureIndex;
                        m_iteMgr.Update();
                        m_iteMgr.GetTemperatureHardwareMonitorDatas(ref temperatures);
                        if (index < temperatures.Count)
                        {
                            targetTemperature = temperatures[index];
                        }
                    }
                }
                else
                {
                    m_iteMgr.Update();
                    m_iteMgr.GetTemperatureHardwareMonitorDatas(ref temperatures);
                    if (temperatureIndex < temperatures.Count)
                    {
                        targetTemperature = temperatures[temperatureIndex];
                    }
                }
            }
            catch (Exception /*ex*/)
            {
                throw;
            }
        }

        /// <summary>
        /// Reports which source drives a fan control. With the second chip, the lookup is split and
        /// rebased as for fan curves. Without it and with a TemperatureCount of 2, the answer is
        /// fixed without asking the chip: control 0 is CPU and every other control SYSTEM.
        /// Otherwise m_iteMgr is asked.
        /// </summary>
        public override void GetTemperatureInputSelection(int fanControlIndex, ref FanTemperatureInput pTemperatureInputSelection)
        {
            int index = 0;
            pTemperatureInputSelection = FanTemperatureInput.Unknown;

            if (!Support)
            {
                throw new NotSupportedException();
            }

            if (fanControlIndex >= FanControlCount)
            {
                throw new ArgumentOutOfRangeException();
            }

            try
            {
                index = fanControlIndex;
                if (H2RamFlag)
                {
                    index = fanControlIndex;
                    if (fanControlIndex < m_h2ramMgr.FanControlRegisterCount)
                    {
                        m_h2ramMgr.GetTemperatureInputSelection(index, ref pTemperatureInputSelection);
                    }
                    else
                    {
                        index = fanControlIndex - m_h2ramMgr.FanControlRegisterCount;
                        m_iteMgr.GetTemperatureInputSelection(index, ref pTemperatureInputSelection);
                    }

                }
                else if (TemperatureCount == 2)
                {
                    if (index == 0)
                    {
                        pTemperatureInputSelection = FanTemperatureInput.CPU;
                    }
                    else
                    {
                        pTemperatureInputSelection = FanTemperatureInput.SYSTEM;
                    }
                }
                else
                {
                    m_iteMgr.GetTemperatureInputSelection(index, ref pTemperatureInputSelection);
                }
            }
            catch (Exception /*ex*/)
            {
                throw;
            }
        }

        /// <summary>
        /// The placeholder is replaced whenever RetrieveTemperatureDisplayName runs, because that
        /// helper assigns its own out value and returns empty for indices past its table.
        /// </summary>
        public override void GetTemperatureDisplayName(int temperatureIndex, out string pDisplayName)
        {
            // default display name
            pDisplayName = "Temperature";

            if (!Support)
            {
                throw new NotSupportedException();
            }

            if (temperatureIndex >= TemperatureCount)
            {
                throw new ArgumentOutOfRangeException();
            }

            // set display name
            RetrieveTemperatureDisplayName(temperatureIndex, out pDisplayName);
        }

        /// <summary>
        /// Temperatures are gathered before fan speeds. Each helper clears the caller's list first,
        /// except that the fan helper leaves its list untouched when m_iteMgr reports no
        /// tachometers.
        /// </summary>
        public override void GetHardwareMonitorDatas(ref List<float> pTemperatureDatas, ref List<float> pFanSpeedDatas)
        {
            if (!Support)
            {
                throw new NotSupportedException();
            }

            try
            {
                // get temeprature datas
                this.RetrieveTemperatureHardwareMonitorDatas(ref pTemperatureDatas);

                // get fan speed datas
                this.RetrieveFanHardwareMonitorDatas(ref pFanSpeedDatas);
            }
            catch (Exception /*ex*/)
            {
                throw;
            }
        }

        /// <summary>
        /// Locates the chips and derives the counters. m_iteMgr is tried up to six times and
        /// m_h2ramMgr up to twice, sleeping VAL_MAX_IT87XXFINDER_RETRY_WAITTIME after each miss;
        /// only a missing m_iteMgr throws. Any exception is written to the console with the method
        /// name and rethrown, so construction fails.
        /// </summary>
        protected virtual void InitObjects()
        {
            bool fanCfgReadStatus = false;
            try
            {
                IT87XXFinder finder = new IT87XXFinder();
                for (int i = 0; i < 6; ++i)
                {
                    finder.Find(true, out m_iteMgr);
                    if (m_iteMgr != null)
                    {
                        break;
                    }
                    else
                    {
                        System.Threading.Thread.Sleep(VAL_MAX_IT87XXFINDER_RETRY_WAITTIME);
                    }   
                }

                for (int i = 0; i < 2; i++)
                {
                    finder.Find(out m_h2ramMgr);
                    if (m_h2ramMgr != null)
                    {
                        break;
                    }
                    System.Threading.Thread.Sleep(VAL_MAX_IT87XXFINDER_RETRY_WAITTIME);
                }

                if (m_iteMgr == null)
                {
                    throw new NotSupportedException();
                }

                if (m_h2ramMgr != null)
                {
                    // The IT8790 instance reuses the chip, base address, GPIO address and version
                    // already found for m_h2ramMgr instead of running another search.
                    m_ite879xMgr = new IT8790(m_h2ramMgr.chip, m_h2ramMgr.BaseAddress, m_h2ramMgr.GpioAddress, m_h2ramMgr.Version);
                }

                // Counts only m_iteMgr control registers whose tachometer is enabled, so disabled
                // registers drop out. Example: three registers with two enabled give 2, and a
                // second chip with three registers then raises the count to 5.
                for (byte i = 0; i < m_iteMgr.FanControlRegisterCount; ++i)
                {
                    fanCfgReadStatus = false;
                    m_iteMgr.GetFanTachometerEnableStatus(i, out fanCfgReadStatus);
                    if (fanCfgReadStatus)
                    {
                        ++FanControlCount;
                    }
                }

                // Support becomes true only here, after m_iteMgr is known to exist; most public
                // methods check it before touching the chips.
                this.Support = true;
                this.MaxPwmValue = m_iteMgr.MaxPwmValue;
                this.FanCount += FanControlCount;

                if (null != m_h2ramMgr)
                {
                    // This combined count is the upper bound checked by the public fan control
                    // methods; the first m_h2ramMgr.FanControlRegisterCount indices route to the
                    // second chip.
                    this.FanControlCount += m_h2ramMgr.FanControlRegisterCount;
                    this.H2RamFlag = true;
                    // Workaround: H2ram的SIO在查詢 MotorSpeed 時，開始查詢的 index 不代表 FANIN1/2/3，是 index2/3/4。
                    this.FanCount += 3;
                    // With the second chip the later addition is 2, so both modes reach 3 here;
                    // InitObjectsInternal later replaces this value from the registry.
                    this.TemperatureCount += 1;
                }

                bool isEnabled4 = false, isEnabled5 = false;
                // Tachometers 4 and 5 are counted apart from the control registers, adding one fan
                // each when enabled.
                m_iteMgr.GetFanTachometer4And5EnableStatus(out isEnabled4, out isEnabled5);

                if (isEnabled4)
                {
                    this.FanCount += 1;
                }
                if (isEnabled5)
                {
                    this.FanCount += 1;
                }

                //// Since when smartguardian enabled, we only have 2 temperature inputs
                //// There are two meanings according current smartguardian:
                //// 1. When no external sensor connects, second temperature input is unknown.
                //// 2. When external sensor connect, we can NOT knwo the adapter is connected to which temperature input.
                //// Therefore, the temperature count is temporarily dicided by manufacture.
                this.TemperatureCount += (null != m_h2ramMgr) ? 2 : 3;
            }
            catch (Exception ex)
            {
                Console.WriteLine("[{0}] Error: {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Builds the reported temperature list. With the second chip, m_iteMgr readings except its
        /// last are copied, skipping position 1 when the input table marks it Unknown, and the
        /// first reading from IT8790 or m_h2ramMgr is appended at the end. Without the second chip,
        /// m_iteMgr readings are copied with a separate rule for an Unknown position 1.
        /// </summary>
        protected virtual void RetrieveTemperatureHardwareMonitorDatas(ref List<float> pTemperatureDatas)
        {
            if (!Support)
            {
                throw new NotSupportedException();
            }

            if (pTemperatureDatas.Count > 0)
            {
                pTemperatureDatas.Clear();
            }

            try
            {
                List<float> temperatures = new List<float>();
                if (H2RamFlag)
                {
                    // SIO內建軟體不提供內建sensor，僅回傳MB和PCH，所以還是需要先抓回來，再辨別是否要放到list中

                    m_iteMgr.Update();

                    m_iteMgr.GetTemperatureHardwareMonitorDatas(ref temperatures); // 第三個temperature input從此取得

                    for (int i = 0; i < temperatures.Count - 1; ++i) // temperatures.Count - 1 !! 在這邊-1，因為SIO內建軟體不會回傳內建的Temperature Input (0x26)
                    {
                        // Reading m_temperatureInputTable[1] stays in range because the table
                        // always holds three entries.
                        if (1 == i && FanTemperatureInput.Unknown == m_temperatureInputTable[i])
                        {
                            continue;
                        }

                        pTemperatureDatas.Add(temperatures[i]);
                    }

                    // If ex is IT8790, then using IT8790 instance to get Temperature data.
                    // IT8790 可以自己取得 Temperature input，不需要使用不正確的資料
                    // IT879x 正式版 無論是否位於Calibration mode，都應取得 IT8790 的 Temperature input 才正確
                    if (m_ite879xMgr != null)
                    {
                        // Need to call Update and then get temperature value.
                        m_ite879xMgr.Update();
                        m_ite879xMgr.GetTemperatureHardwareMonitorDatas(ref temperatures);
                    }
                    else
                    {
                        // Need to call Update and then get temperature value.
                        m_h2ramMgr.Update();
                        m_h2ramMgr.GetTemperatureHardwareMonitorDatas(ref temperatures);
                    }
                    // Only the first reading of the second chip is appended, so it always ends the
                    // list.
                    if (temperatures.Count > 0)
                    {
                        pTemperatureDatas.Add(temperatures[0]);
                    }
                }
                else
                {
                    m_iteMgr.Update();
                    m_iteMgr.GetTemperatureHardwareMonitorDatas(ref temperatures);

                    for (int i = 0; i < temperatures.Count; ++i)
                    {
                        // When position 1 is Unknown, a zero reading there is dropped and the loop
                        // carries on, but a nonzero reading is kept and ends the loop. Example:
                        // readings 30, 0, 45 give 30, 45, while 30, 25, 45 give 30, 25.
                        if (1 == i && FanTemperatureInput.Unknown == m_temperatureInputTable[i])
                        {
                            if (temperatures[i] == 0)
                            {
                                continue;
                            }
                            else
                            {
                                pTemperatureDatas.Add(temperatures[i]);
                                break;
                            }
                        }

                        pTemperatureDatas.Add(temperatures[i]);
                    }
                }
            }
            catch (Exception /*ex*/)
            {
                throw;
            }
        }

        /// <summary>
        /// Builds the reported fan speed list. With the second chip, its speeds (from IT8790 if
        /// present, otherwise m_h2ramMgr) come first and m_iteMgr speeds follow; without it only
        /// m_iteMgr is read. The early return happens before the list is cleared, so with no
        /// m_iteMgr tachometers the caller's list is left as passed.
        /// </summary>
        protected virtual void RetrieveFanHardwareMonitorDatas(ref List<float> pFanSpeeds)
        {
            float fanSpeed = 0.0f;
            if (m_iteMgr.FanTachometerCount == 0)
            {
                return;
            }

            if (pFanSpeeds.Count > 0)
            {
                pFanSpeeds.Clear();
            }

            try
            {
                List<float> speeds = new List<float>();

                // If IT8790 is detected, then get fan information from IT8790.
                if (H2RamFlag)
                {
                    // When in H2ram mode, the first three fan tachomter from IT8790. (CPU, CPUOPT, and 1 SYSFAN)
                    if (m_ite879xMgr != null)
                    {
                        m_ite879xMgr.Update();
                        m_ite879xMgr.GetFanHardwareMonitorDatas(ref speeds);
                    }
                    else
                    {
                        m_h2ramMgr.Update();
                        m_h2ramMgr.GetFanHardwareMonitorDatas(ref speeds);
                    }

                    for (int i = 0; i < speeds.Count; ++i)
                    {
                        pFanSpeeds.Add(speeds[i]);
                    }

                    // The second chip's speeds are already copied into pFanSpeeds before this read
                    // reuses the speeds list.
                    m_iteMgr.Update();
                    m_iteMgr.GetFanHardwareMonitorDatas(ref speeds);
                }
                else
                {
                    m_iteMgr.Update();
                    m_iteMgr.GetFanHardwareMonitorDatas(ref speeds);
                }

                // fill in all speeds to list without any condition limitation.
                // Get fan speed for all known fans.
                if (speeds.Count > 0)
                {
                    // Exactly m_iteMgr.FanTachometerCount entries are taken from the start of
                    // speeds, whatever the list holds beyond that.
                    for (int i = 0; i < m_iteMgr.FanTachometerCount; ++i)
                    {
                        fanSpeed = speeds[i];
                        pFanSpeeds.Add(fanSpeed);
                    }
                }
            }
            catch (Exception /*ex*/)
            {
                throw;
            }
        }

        /// <summary>
        /// Maps a temperature index to the enum name in m_temperatureInputTable, returning empty
        /// for an empty table or an index past it. A position 1 marked Unknown (the two-input
        /// layout) is redirected to position 2, so index 1 then reads CPU, the same as index 2.
        /// </summary>
        protected virtual void RetrieveTemperatureDisplayName(int temperatureIndex, out string pDisplayName)
        {
            int index = 0;
            pDisplayName = string.Empty;

            if (m_temperatureInputTable.Count == 0)
            {
                return;
            }

            // Check input index.
            if (temperatureIndex >= m_temperatureInputTable.Count)
            {
                return;
            }

            index = temperatureIndex;

            // There is no connection of external temperature sensor
            if (temperatureIndex == 1 && m_temperatureInputTable[temperatureIndex] == FanTemperatureInput.Unknown)
            {
                index++;
            }

            pDisplayName = m_temperatureInputTable[index].ToString();
        }
        
        /// <summary>
        /// Names for the second-chip layout. Below m_h2ramMgr.FanTachometerCount, indices 0 to 2
        /// get fixed names and any other index stays empty. Higher indices are numbered fanIndex −
        /// 1, so 4 becomes System Fan 3 and 6 becomes System Fan 5.
        /// </summary>
        private void RetrieveFanDisplayName4H2RamFlag(int fanIndex, out string pDisplayName)
        {
            int step = 0;
            pDisplayName = string.Empty;

            // For H2ram mode.
            if (!H2RamFlag)
            {
                return;
            }

            // [0]: CPU Fan
            // [1]: CPU OPT
            // [2]: System Fan 1
            // [3]: System Fan 2
            // [4]: System Fan 3
            // [5]: System Fan 4
            // [6]: System Fan 5
            if (fanIndex < m_h2ramMgr.FanTachometerCount)
            {
                if (0 == fanIndex)
                {
                    pDisplayName = "CPU Fan";
                }
                else if (1 == fanIndex)
                {
                    pDisplayName = "CPU OPT";
                }
                else if (2 == fanIndex)
                {
                    pDisplayName = "System Fan 1";
                }
            }
            else
            {
                step = fanIndex - 1;
                pDisplayName = "System Fan " + step.ToString();
            }
        }

        /// <summary>
        /// Names for the m_iteMgr-only layout: 0 is the CPU fan, 4 the CPU OPT, and any other index
        /// is numbered by itself, so 1 gives SYSTEM FAN 1 and 5 gives SYSTEM FAN 5.
        /// </summary>
        private void RetrieveFanDisplayName(int fanIndex, out string pDisplayName)
        {
            int step = 0;
            pDisplayName = string.Empty;

            // For IT87xx mode.
            if (H2RamFlag)
            {
                return;
            }

            if (0 == fanIndex)
            {
                pDisplayName = "CPU FAN";
            }
            else if (4 == fanIndex)
            {
                pDisplayName = "CPU OPT";
            }
            else
            {
                step = fanIndex;
                pDisplayName = "SYSTEM FAN " + step.ToString();
            }
        }

        /// <summary>
        /// Control names for the second-chip layout. Control 5 queries m_iteMgr on each call and is
        /// named for fans 4 and 5 when tachometer 4 is enabled. Indices past 5 all share the
        /// generic name.
        /// </summary>
        private void RetrieveFanControlDisplayName4H2RamFlag(int fanControlIndex, out string pDisplayName)
        {
            pDisplayName = string.Empty;

            // For H2ram mode.
            if (!H2RamFlag)
            {
                return;
            }

            if (0 == fanControlIndex)
            {
                pDisplayName = "CPU FAN";
            }
            else if (1 == fanControlIndex)
            {
                pDisplayName = "CPU OPT";
            }
            else if (2 == fanControlIndex)
            {
                pDisplayName = "SYSTEM FAN 1";
            }
            else if (3 == fanControlIndex)
            {
                pDisplayName = "SYSTEM FAN 2";
            }
            else if (4 == fanControlIndex)
            {
                pDisplayName = "SYSTEM FAN 3";
            }
            else if (5 == fanControlIndex)
            {
                bool isEnabled4 = false, isEnabled5 = false;
                m_iteMgr.GetFanTachometer4And5EnableStatus(out isEnabled4, out isEnabled5);
                pDisplayName = isEnabled4 ? "SYSTEM FAN 4 & 5" : "SYSTEM FAN 4";
            }
            else
            {
                pDisplayName = "SYSTEM FAN";
            }
        }

        /// <summary>
        /// Control names for the m_iteMgr-only layout depend on the detected counts. Example:
        /// FanControlCount 3 with FanCount 5 names control 0 CPU FAN &amp; OPT and control 2 SYSTEM
        /// FAN 2 &amp; 3; with FanCount 4, control 0 is CPU FAN while control 2 keeps the combined
        /// name. Any control count other than 3 gives control 2 and above the generic name.
        /// </summary>
        private void RetrieveFanControlDisplayName(int fanControlIndex, out string pDisplayName)
        {
            pDisplayName = string.Empty;

            // For IT87XX mode.
            if (H2RamFlag)
            {
                return;
            }

            if (0 == fanControlIndex)
            {
                if (FanControlCount == 3 && FanCount == 5)
                {
                    pDisplayName = "CPU FAN & OPT";
                }
                else
                {
                    pDisplayName = "CPU FAN";
                }
            }
            else if (1 == fanControlIndex)
            {
                pDisplayName = "SYSTEM FAN 1";
            }
            else if (2 == fanControlIndex)
            {
                if (FanControlCount == 3)
                {
                    if (FanCount == 5 || FanCount == 4)
                    {
                        pDisplayName = "SYSTEM FAN 2 & 3";
                    }
                    else
                    {
                        pDisplayName = "SYSTEM FAN 2";
                    }
                }
                else
                {
                    pDisplayName = "SYSTEM FAN";
                }
            }
            else
            {
                pDisplayName = "SYSTEM FAN";
            }
        }

        /// <summary>
        /// Reads the temperature input count from the registry and falls back to 3 when it reports
        /// 0. The value is stored as-is in TemperatureCount, but the mapping table only tells 2
        /// apart from every other value.
        /// </summary>
        private void InitObjectsInternal()
        {
            int tempInputCount = 0;
            FanRelatedWinRegistry reg = new FanRelatedWinRegistry();
            reg.ReadTemperatureInputCount(ref tempInputCount);
            if (0 == tempInputCount)
            {
                tempInputCount = 3;
            }

            this.TemperatureCount = tempInputCount;
            this.InitTemperatureMappingTable(tempInputCount);
        }

        /// <summary>
        /// Rebuilds the table in place, creating it on first use. Both layouts list SYSTEM, then a
        /// middle entry, then CPU. Only the two-input layout puts Unknown in the middle, which the
        /// temperature readers and RetrieveTemperatureDisplayName skip or redirect.
        /// </summary>
        private void InitTemperatureMappingTable(int nTemperatureInputCount)
        {
            if (null == m_temperatureInputTable)
            {
                m_temperatureInputTable = new List<FanTemperatureInput>();
            }

            if (m_temperatureInputTable.Count > 0)
            {
                m_temperatureInputTable.Clear();
            }

            switch (nTemperatureInputCount)
            {
                case 2:
                    m_temperatureInputTable.Add(FanTemperatureInput.SYSTEM);
                    m_temperatureInputTable.Add(FanTemperatureInput.Unknown);
                    m_temperatureInputTable.Add(FanTemperatureInput.CPU);
                    break;
                case 3:
                default:
                    m_temperatureInputTable.Add(FanTemperatureInput.SYSTEM);
                    m_temperatureInputTable.Add(FanTemperatureInput.PCH);
                    m_temperatureInputTable.Add(FanTemperatureInput.CPU);
                    break;
            }            
        }
    }
}
