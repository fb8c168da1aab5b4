/*
 * Drives fan control and hardware monitoring for a set of boards identified by
 * MotherboardHealthIdentification, splitting the work between an ITE chip manager (m_iteMgr) and,
 * on some boards, an H2RAM manager (m_h2ramMgr) plus an IT8790 reader built from it. Construction
 * picks the board id, rejects unsupported ones, then runs the Init steps in a fixed order: find
 * the chips, build the virtual-to-physical fan control table and the temperature input table, and
 * finally set per-board counts. Public calls take one flat index. When H2RamFlag is set, low
 * indexes address H2RAM registers directly and the rest are shifted down and mapped through the
 * table to ITE registers. Protect values, calibration and fixed-speed settings are carried as
 * SmartGuardianFanConfig objects and written through whichever manager owns the index.
 */
using System;
using System.Collections.Generic;
using Norrano.EasyFunctions;
using Norrano.EnvironemntControl.Sensor;

namespace Norrano.EnvironemntControl.CoolingDevice.Fan
{
    /// <summary>
    /// Relies on state inherited from FanRegulatorEx: m_iteMgr, m_h2ramMgr, m_ite879xMgr,
    /// m_temperatureInputTable, FanControlCount, FanCount, TemperatureCount, H2RamFlag, Support and
    /// UsingExtendedTemperature. The Init methods here fill most of it in, so every public method
    /// assumes construction completed without an exception.
    /// </summary>
    internal class FanRegulatorEx2 : FanRegulatorEx
    {
        #region	Constants
        /// <summary>
        /// Number of slope entries requested when a whole protect-value collection is read in
        /// GetProtectValue; both the direct H2RAM read and the call to RetrieveProtectValue for ITE
        /// controls receive it.
        /// </summary>
        private const int VAL_MAX_SLOPE = 3;
        /// <summary>
        /// Written into the DeltaTemperature field of the configs built by SetCalibrationPwm and
        /// SetFanSpeedFixedMode; nothing in this class uses it as a count.
        /// </summary>
        private const int VAL_MAX_EC_FANCONTROL = 3;
        #endregion

        #region Member Variables
        /// <summary>
        /// Used only by the parameterless constructor, which asks it for the board group number;
        /// the constructor that takes an id never creates it.
        /// </summary>
        private EasySmartFanComWrapper m_smartFanReader;
        /// <summary>
        /// Maps a zero-based virtual ITE fan control index to the physical ITE register index.
        /// InitFanMappingTable fills it per board; for example, on MHID_B001 virtual 2 maps to
        /// physical 4 and virtual 3 maps to physical 2.
        /// </summary>
        private VirtualToPhysicalIndexTable m_virtual2PhysicalFanControlTable;
        /// <summary>
        /// One flag per fan control index, rebuilt by InitFanControlSupportTable; false marks a
        /// control whose owning manager was not found.
        /// </summary>
        private List<bool> m_fanControlEnableTable;
        #endregion

        #region Constructor and Destructor
        /// <summary>
        /// Asks the wrapper for the board group number and casts it straight to
        /// MotherboardHealthIdentification, so the wrapper's numbering must line up with the enum's
        /// values. An id outside CheckSupport's list makes InitObjectsInternal throw
        /// NotSupportedException, and construction fails.
        /// </summary>
        public FanRegulatorEx2()
        {
            UInt32 groupNumber = 0;

            // Set to MHID_Unknown before the query; InitObjectsInternal replaces it only after
            // CheckSupport accepts the id.
            this.HealthNumber = MotherboardHealthIdentification.MHID_Unknown;
            if (null == m_smartFanReader)
            {
                m_smartFanReader = new EasySmartFanComWrapper();
            }
            // groupNumber keeps its initial 0 only if GetGroupNumber leaves its out value at 0.
            m_smartFanReader.GetGroupNumber(out groupNumber);
            MotherboardHealthIdentification healthid = (MotherboardHealthIdentification)groupNumber;
            this.InitObjectsInternal(healthid);
        }

        /// <summary>
        /// Skips the group-number query and uses the caller's id. It still throws
        /// NotSupportedException from InitObjectsInternal for ids that CheckSupport does not list.
        /// </summary>
        public FanRegulatorEx2(MotherboardHealthIdentification healthid)
        {
            this.InitObjectsInternal(healthid);
        }
        #endregion
        #region	Protected Properties
        /// <summary>
        /// Set by the constructors and InitObjectsInternal. The display-name helpers, the
        /// temperature-input patch and RetrieveTemperatureHardwareMonitorDatas branch on it.
        /// </summary>
        public MotherboardHealthIdentification HealthNumber { get; protected set; }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Writes the protect values for one fan control. For an H2RAM index the whole collection
        /// goes to the H2RAM manager. For an ITE index only the entry at slopeIndex is used: either
        /// as it is, or, when UsingExtendedTemperature is set, converted by
        /// RetrieveProtectValueForExtendedTemperature into a fresh config. The physical ITE
        /// register comes from the mapping table.
        /// </summary>
        public override void SetProtectValue(int fanControlIndex, int slopeIndex, ref SmartGuardianFanConfigCollection smartGuardianFanConfigs)
        {
            SmartGuardianFanConfig slope1SmartGuardianFanConfig, fanControlSmartGuardianFanConfig;
            int physicalIndex = 0, virtualIndex = 0;


            // Rejects indexes at or past FanControlCount. After InitFanRelativeVariables, that
            // count is the per-board total of H2RAM plus ITE controls.
            if (fanControlIndex >= this.FanControlCount)
            {
                throw new ArgumentOutOfRangeException();
            }
            // An empty collection is rejected even on the H2RAM path, which would otherwise pass
            // it through whole.
            if (smartGuardianFanConfigs.Count == 0)
            {
                throw new ArgumentOutOfRangeException();
            }
            // slopeIndex must select an existing entry because the ITE paths index the collection
            // with it.
            if (slopeIndex >= smartGuardianFanConfigs.Count)
            {
                throw new ArgumentOutOfRangeException();
            }
            try
            {
                if (true == this.H2RamFlag)//H2Ram only
                {
                    // Flat index split: with H2RamFlag set, indexes below FanControlRegisterCount
                    // are H2RAM registers used unchanged. For example, if the H2RAM manager
                    // reports 3 registers, index 5 becomes virtual ITE index 2, which the table
                    // then maps to a physical register.
                    if (fanControlIndex < this.m_h2ramMgr.FanControlRegisterCount)
                    {
                        physicalIndex = fanControlIndex;
                        this.m_h2ramMgr.SetFanSmartGuardianConfig(physicalIndex, ref smartGuardianFanConfigs);
                    }
                    else
                    {
                        virtualIndex = fanControlIndex - this.m_h2ramMgr.FanControlRegisterCount;
                        physicalIndex = this.m_virtual2PhysicalFanControlTable.Virtual2PhysicalIndex(virtualIndex);
                        if (true == this.UsingExtendedTemperature)
                        {
                            // The extended-temperature values go into a separate new config, and
                            // that object, not the slope entry, is what the ITE manager receives.
                            fanControlSmartGuardianFanConfig = new SmartGuardianFanConfig();
                            slope1SmartGuardianFanConfig = smartGuardianFanConfigs[slopeIndex];
                            this.RetrieveProtectValueForExtendedTemperature(ref slope1SmartGuardianFanConfig, ref fanControlSmartGuardianFanConfig);
                            this.m_iteMgr.SetFanSmartGuardianConfig(physicalIndex, ref fanControlSmartGuardianFanConfig);
                        }
                        else
                        {
                            slope1SmartGuardianFanConfig = smartGuardianFanConfigs[slopeIndex];
                            this.m_iteMgr.SetFanSmartGuardianConfig(physicalIndex, ref slope1SmartGuardianFanConfig);
                        }
                    }
                }
                else
                {
                    // Without H2RAM the flat index is itself the virtual ITE index.
                    physicalIndex = this.m_virtual2PhysicalFanControlTable.Virtual2PhysicalIndex(fanControlIndex);
                    if (true == this.UsingExtendedTemperature)
                    {
                        fanControlSmartGuardianFanConfig = new SmartGuardianFanConfig();
                        slope1SmartGuardianFanConfig = smartGuardianFanConfigs[slopeIndex];
                        this.RetrieveProtectValueForExtendedTemperature(ref slope1SmartGuardianFanConfig, ref fanControlSmartGuardianFanConfig);
                        this.m_iteMgr.SetFanSmartGuardianConfig(physicalIndex, ref fanControlSmartGuardianFanConfig);
                    }
                    else
                    {
                        slope1SmartGuardianFanConfig = smartGuardianFanConfigs[slopeIndex];
                        this.m_iteMgr.SetFanSmartGuardianConfig(physicalIndex, ref slope1SmartGuardianFanConfig);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Uses the same routing as the overload without bCalibrateMode, but the flag matters only
        /// for H2RAM indexes. In calibrate mode the H2RAM manager's calibration PWM is reset
        /// instead of writing the collection; ITE indexes are written the same way in either mode.
        /// The collection's count is not checked here, so a slopeIndex outside it is left to the
        /// collection's indexer on the ITE paths.
        /// </summary>
        public override void SetProtectValue(int fanControlIndex, int slopeIndex, bool bCalibrateMode, ref SmartGuardianFanConfigCollection smartGuardianFanConfigs)
        {
            SmartGuardianFanConfig slope1SmartGuardianFanConfig, fanControlSmartGuardianFanConfig;
            int physicalIndex = 0, virtualIndex = 0;


            if (fanControlIndex >= this.FanControlCount)
            {
                throw new ArgumentOutOfRangeException();
            }
            try
            {
                if (true == this.H2RamFlag)//H2Ram only
                {
                    if (fanControlIndex < this.m_h2ramMgr.FanControlRegisterCount)//H2RAM
                    {
                        physicalIndex = fanControlIndex;
                        // ResetCalibrationPwm takes no index, so it acts on the H2RAM manager as a
                        // whole rather than on physicalIndex.
                        if (true == bCalibrateMode)
                        {
                            this.m_h2ramMgr.ResetCalibrationPwm();
                        }
                        else
                        {
                            this.m_h2ramMgr.SetFanSmartGuardianConfig(physicalIndex, ref smartGuardianFanConfigs);
                        }
                    }
                    else//EC/SIO
                    {
                        virtualIndex = fanControlIndex - this.m_h2ramMgr.FanControlRegisterCount;
                        physicalIndex = this.m_virtual2PhysicalFanControlTable.Virtual2PhysicalIndex(virtualIndex);
                        if (true == this.UsingExtendedTemperature)
                        {
                            fanControlSmartGuardianFanConfig = new SmartGuardianFanConfig();
                            slope1SmartGuardianFanConfig = smartGuardianFanConfigs[slopeIndex];
                            this.RetrieveProtectValueForExtendedTemperature(ref slope1SmartGuardianFanConfig, ref fanControlSmartGuardianFanConfig);
                            this.m_iteMgr.SetFanSmartGuardianConfig(physicalIndex, ref fanControlSmartGuardianFanConfig);
                        }
                        else
                        {
                            slope1SmartGuardianFanConfig = smartGuardianFanConfigs[slopeIndex];
                            this.m_iteMgr.SetFanSmartGuardianConfig(physicalIndex, ref slope1SmartGuardianFanConfig);
                        }
                    }
                }
                else
                {
                    physicalIndex = this.m_virtual2PhysicalFanControlTable.Virtual2PhysicalIndex(fanControlIndex);
                    if (true == this.UsingExtendedTemperature)
                    {
                        fanControlSmartGuardianFanConfig = new SmartGuardianFanConfig();
                        slope1SmartGuardianFanConfig = smartGuardianFanConfigs[slopeIndex];
                        this.RetrieveProtectValueForExtendedTemperature(ref slope1SmartGuardianFanConfig, ref fanControlSmartGuardianFanConfig);
                        this.m_iteMgr.SetFanSmartGuardianConfig(physicalIndex, ref fanControlSmartGuardianFanConfig);
                    }
                    else
                    {
                        slope1SmartGuardianFanConfig = smartGuardianFanConfigs[slopeIndex];
                        this.m_iteMgr.SetFanSmartGuardianConfig(physicalIndex, ref slope1SmartGuardianFanConfig);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Fills the caller's collection with the protect values for one control. H2RAM indexes
        /// read VAL_MAX_SLOPE entries straight from the H2RAM manager. ITE indexes read one
        /// register config into h2OemSmartGuardianFanConfig and then pass it, along with
        /// VAL_MAX_SLOPE and the caller's collection, to RetrieveProtectValue. oemProtectValue
        /// records which path ran, so only the ITE result goes through that last step.
        /// </summary>
        public override void GetProtectValue(int fanControlIndex, ref SmartGuardianFanConfigCollection pSmartGuardianFanConfigs)
        {
            int physicalIndex = 0, virtualIndex = 0;
            bool oemProtectValue = false;
            // Created up front so the ITE read has a target; it is not read on the H2RAM path.
            SmartGuardianFanConfig h2OemSmartGuardianFanConfig = new SmartGuardianFanConfig();


            if (fanControlIndex >= this.FanControlCount)
            {
                throw new ArgumentOutOfRangeException();
            }
            try
            {
                if (true == this.H2RamFlag)//H2Ram only
                {
                    if (fanControlIndex < this.m_h2ramMgr.FanControlRegisterCount)
                    {
                        physicalIndex = fanControlIndex;
                        this.m_h2ramMgr.GetFanSmartGuardianConfig(physicalIndex, VAL_MAX_SLOPE, ref pSmartGuardianFanConfigs);
                    }
                    else
                    {
                        virtualIndex = fanControlIndex - this.m_h2ramMgr.FanControlRegisterCount;
                        physicalIndex = this.m_virtual2PhysicalFanControlTable.Virtual2PhysicalIndex(virtualIndex);
                        this.m_iteMgr.GetFanSmartGuardianConfig(physicalIndex, ref h2OemSmartGuardianFanConfig);
                        oemProtectValue = true;
                    }
                }
                else
                {
                    physicalIndex = this.m_virtual2PhysicalFanControlTable.Virtual2PhysicalIndex(fanControlIndex);
                    this.m_iteMgr.GetFanSmartGuardianConfig(physicalIndex, ref h2OemSmartGuardianFanConfig);
                    oemProtectValue = true;
                }


                if (true == oemProtectValue)
                {
                    this.RetrieveProtectValue(ref h2OemSmartGuardianFanConfig, VAL_MAX_SLOPE, ref pSmartGuardianFanConfigs);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Single-config variant of SetProtectValue. The H2RAM manager's setter takes a collection,
        /// so the config is wrapped in a new one-element collection. ITE indexes receive either the
        /// config directly or its extended-temperature conversion, as in the collection overloads.
        /// </summary>
        public override void SetProtectValue(int fanControlIndex, ref SmartGuardianFanConfig smartGuardianFanConfig)
        {
            int physicalIndex = 0, virtualIndex = 0;


            if (fanControlIndex >= this.FanControlCount)
            {
                throw new ArgumentOutOfRangeException();
            }
            try
            {
                if (true == this.H2RamFlag)//H2Ram only
                {
                    if (fanControlIndex < this.m_h2ramMgr.FanControlRegisterCount)//H2RAM
                    {
                        physicalIndex = fanControlIndex;
                        SmartGuardianFanConfigCollection sourceSmartGuardianFanConfigs = new SmartGuardianFanConfigCollection();
                        sourceSmartGuardianFanConfigs.Add(smartGuardianFanConfig);
                        this.m_h2ramMgr.SetFanSmartGuardianConfig(physicalIndex, ref sourceSmartGuardianFanConfigs);
                    }
                    else
                    {
                        virtualIndex = fanControlIndex - this.m_h2ramMgr.FanControlRegisterCount;
                        physicalIndex = this.m_virtual2PhysicalFanControlTable.Virtual2PhysicalIndex(virtualIndex);
                        if (true == this.UsingExtendedTemperature)
                        {
                            // A new object receives the converted values, and the ITE manager is
                            // given that object rather than the caller's config.
                            SmartGuardianFanConfig extendedSmartGuardianFanConfig = new SmartGuardianFanConfig();
                            this.RetrieveProtectValueForExtendedTemperature(ref smartGuardianFanConfig, ref extendedSmartGuardianFanConfig);
                            this.m_iteMgr.SetFanSmartGuardianConfig(physicalIndex, ref extendedSmartGuardianFanConfig);
                        }
                        else
                        {
                            this.m_iteMgr.SetFanSmartGuardianConfig(physicalIndex, ref smartGuardianFanConfig);
                        }
                    }
                }
                else
                {
                    physicalIndex = this.m_virtual2PhysicalFanControlTable.Virtual2PhysicalIndex(fanControlIndex);
                    if (true == this.UsingExtendedTemperature)
                    {
                        SmartGuardianFanConfig extendedSmartGuardianFanConfig = new SmartGuardianFanConfig();
                        this.RetrieveProtectValueForExtendedTemperature(ref smartGuardianFanConfig, ref extendedSmartGuardianFanConfig);
                        this.m_iteMgr.SetFanSmartGuardianConfig(physicalIndex, ref extendedSmartGuardianFanConfig);
                    }
                    else
                    {
                        this.m_iteMgr.SetFanSmartGuardianConfig(physicalIndex, ref smartGuardianFanConfig);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Copies one control's current protect values into the caller's existing object field by
        /// field, so pSmartGuardianFanConfig must be non-null or the first assignment throws
        /// NullReferenceException. Every field is zeroed first, so if the H2RAM read returns an
        /// empty collection the caller gets an all-zero config rather than stale values.
        /// </summary>
        public override void GetProtectValue(int fanControlIndex, ref SmartGuardianFanConfig pSmartGuardianFanConfig)
        {
            int physicalIndex = 0;
            int virtualIndex = 0;
            SmartGuardianFanConfig sourceSmartGuardianFanConfig = null;
            SmartGuardianFanConfigCollection sourceSmartGuardianFanConfigs = null;


            if (fanControlIndex >= this.FanControlCount)
            {
                throw new ArgumentOutOfRangeException();
            }
            pSmartGuardianFanConfig.DeltaTemperature = 0;
            pSmartGuardianFanConfig.FanSpeed = 0;
            pSmartGuardianFanConfig.Slope = 0f;
            pSmartGuardianFanConfig.StartPWM = 0;
            pSmartGuardianFanConfig.TargetZoneBoundary = 0;
            pSmartGuardianFanConfig.TemperatureLimitValueOfFanFullSpeed = 0;
            pSmartGuardianFanConfig.TemperatureLimitValueOfFanOff = 0;
            pSmartGuardianFanConfig.TemperatureLimitValueOfFanStart = 0;


            try
            {
                if (true == this.H2RamFlag)//H2Ram only
                {
                    if (fanControlIndex < this.m_h2ramMgr.FanControlRegisterCount)
                    {
                        physicalIndex = fanControlIndex;
                        sourceSmartGuardianFanConfigs = new SmartGuardianFanConfigCollection();
                        // Requests a single slope entry; only element 0 is kept.
                        this.m_h2ramMgr.GetFanSmartGuardianConfig(physicalIndex, 1, ref sourceSmartGuardianFanConfigs);
                        if (sourceSmartGuardianFanConfigs.Count > 0)
                        {
                            sourceSmartGuardianFanConfig = sourceSmartGuardianFanConfigs[0];
                        }
                    }
                    else
                    {
                        sourceSmartGuardianFanConfig = new SmartGuardianFanConfig();
                        virtualIndex = fanControlIndex - this.m_h2ramMgr.FanControlRegisterCount;
                        physicalIndex = this.m_virtual2PhysicalFanControlTable.Virtual2PhysicalIndex(virtualIndex);
                        this.m_iteMgr.GetFanSmartGuardianConfig(physicalIndex, ref sourceSmartGuardianFanConfig);
                    }
                }
                else
                {
                    physicalIndex = this.m_virtual2PhysicalFanControlTable.Virtual2PhysicalIndex(fanControlIndex);
                    sourceSmartGuardianFanConfig = new SmartGuardianFanConfig();
                    this.m_iteMgr.GetFanSmartGuardianConfig(physicalIndex, ref sourceSmartGuardianFanConfig);
                }


                // Reached only when the H2RAM collection came back empty, because the other paths
                // always assign a new object; the zeroed output then stands.
                if (null == sourceSmartGuardianFanConfig)
                {
                    return;
                }
                // Copies field by field, so the caller keeps its own object and the source config
                // is not handed out.
                pSmartGuardianFanConfig.DeltaTemperature = sourceSmartGuardianFanConfig.DeltaTemperature;
                pSmartGuardianFanConfig.FanSpeed = sourceSmartGuardianFanConfig.FanSpeed;
                pSmartGuardianFanConfig.Slope = sourceSmartGuardianFanConfig.Slope;
                pSmartGuardianFanConfig.StartPWM = sourceSmartGuardianFanConfig.StartPWM;
                pSmartGuardianFanConfig.TargetZoneBoundary = sourceSmartGuardianFanConfig.TargetZoneBoundary;
                pSmartGuardianFanConfig.TemperatureLimitValueOfFanFullSpeed = sourceSmartGuardianFanConfig.TemperatureLimitValueOfFanFullSpeed;
                pSmartGuardianFanConfig.TemperatureLimitValueOfFanOff = sourceSmartGuardianFanConfig.TemperatureLimitValueOfFanOff;
                pSmartGuardianFanConfig.TemperatureLimitValueOfFanStart = sourceSmartGuardianFanConfig.TemperatureLimitValueOfFanStart;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Reads the current speed of one fan into fanSpeed, leaving 0 when the index falls past
        /// the list the manager returns. With H2RamFlag set, the split uses FanTachometerCount
        /// rather than FanControlRegisterCount. Lower indexes read H2RAM tachometers, using the
        /// IT8790 reader when it exists; higher ones are shifted and mapped through the fan control
        /// table into the ITE list. Each call refreshes the relevant manager with Update before
        /// reading.
        /// </summary>
        public override void GetFanSpeed(int fanIndex, out float fanSpeed)
        {
            int index = 0;
            int virtualIndex = 0;
            fanSpeed = 0f;


            try
            {
                List<float> fanHardwareMonitorDatas = new List<float>();
                if (true == this.H2RamFlag)//H2Ram only
                {
                    if (fanIndex < this.m_h2ramMgr.FanTachometerCount)
                    {
                        if (null != this.m_ite879xMgr)
                        {
                            this.m_ite879xMgr.Update();
                            this.m_ite879xMgr.GetFanHardwareMonitorDatas(ref fanHardwareMonitorDatas);
                        }
                        else
                        {
                             this.m_h2ramMgr.Update();
                             this.m_h2ramMgr.GetFanHardwareMonitorDatas(ref fanHardwareMonitorDatas);
                        }
                        if (fanIndex < fanHardwareMonitorDatas.Count)
                        {
                            fanSpeed = fanHardwareMonitorDatas[fanIndex];
                        }
                    }
                    else//EC
                    {
                        // For example, if the H2RAM manager reports 3 tachometers, fanIndex 4
                        // becomes virtual 1 and is looked up through the control mapping table, so
                        // ITE tachometer positions follow the same mapping as the control
                        // registers.
                        virtualIndex = fanIndex - this.m_h2ramMgr.FanTachometerCount;
                        index = this.m_virtual2PhysicalFanControlTable.Virtual2PhysicalIndex(virtualIndex);
                        this.m_iteMgr.Update();
                        this.m_iteMgr.GetFanHardwareMonitorDatas(ref fanHardwareMonitorDatas);
                        if (index < fanHardwareMonitorDatas.Count)
                        {
                            fanSpeed = fanHardwareMonitorDatas[index];
                        }
                    }
                }
                else//EC
                {
                    this.m_iteMgr.Update();
                    this.m_iteMgr.GetFanHardwareMonitorDatas(ref fanHardwareMonitorDatas);
                    // The mapped index, not fanIndex, is what gets bounds-checked against the
                    // returned list.
                    index = this.m_virtual2PhysicalFanControlTable.Virtual2PhysicalIndex(fanIndex);
                    if (index < fanHardwareMonitorDatas.Count)
                    {
                        fanSpeed = fanHardwareMonitorDatas[index];
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// bSwitchFanIndex has no effect here; the call forwards to the two-argument GetFanSpeed.
        /// </summary>
        public override void GetFanSpeed(int fanIndex, bool bSwitchFanIndex, out float fanSpeed)
        {
            this.GetFanSpeed(fanIndex, out fanSpeed);
        }

        /// <summary>
        /// Requires Support, which InitFanObjects sets once an ITE manager is found. fanIndex is
        /// not range-checked; each per-board helper produces some label for any index, e.g.
        /// "Unknown FAN" past 4 on MHID_D001.
        /// </summary>
        public override void GetFanDisplayName(int fanIndex, out string pDisplayName)
        {
            pDisplayName = string.Empty;
            if (false == this.Support)
            {
                throw new NotSupportedException();
            }
            this.RetrieveFanDisplayName(this.HealthNumber, fanIndex, out pDisplayName);
        }

        /// <summary>
        /// Like GetFanDisplayName, but bounds-checks against FanControlCount and uses the
        /// control-name helpers. These differ from the fan-name ones only on MHID_D001.
        /// </summary>
        public override void GetFanControlDisplayName(int fanControlIndex, out string pDisplayName)
        {
            pDisplayName = string.Empty;
            if (false == this.Support)
            {
                throw new NotSupportedException();
            }
            if (fanControlIndex >= this.FanControlCount)
            {
                throw new ArgumentOutOfRangeException();
            }
            this.RetrieveFanControlDisplayName(this.HealthNumber, fanControlIndex, out pDisplayName);
        }

        /// <summary>
        /// Builds a linear curve for calibration between temperature limits 50 and 80. StartPWM is
        /// the requested percentage of MaxPwmValue, floored, and slope spreads the remaining PWM
        /// over the 30-step span. For example, with MaxPwmValue 255 and pwmPercentage 40:
        /// destFanPwm is 102, StartPWM is 102, and slope is (255-102)/30 = 5.1. H2RAM indexes
        /// receive only StartPWM through SetCalibrationPwm; ITE indexes get the whole config.
        /// fanControlIndex is not checked against FanControlCount.
        /// </summary>
        public override void SetCalibrationPwm(int fanControlIndex, byte pwmPercentage)
        {
            int index = 0, virtualIndex = 0;
            SmartGuardianFanConfig fanControlSmartGuardianFanConfig = new SmartGuardianFanConfig();
            float sourceFanPwm = 0.0f, temp_TFO = 0.0f, temp_TFF = 0.0f, maxPwm = 0.0f, destFanPwm = 0.0f, slope = 0.0f;


            try
            {
                // Both sourceFanPwm and maxPwm come from the ITE manager, even when the target is
                // an H2RAM register.
                sourceFanPwm = this.m_iteMgr.MaxPwmValue;
                destFanPwm = pwmPercentage * (sourceFanPwm / 100.0f);
                temp_TFO = 50.0f;
                temp_TFF = 80.0f;
                maxPwm = this.m_iteMgr.MaxPwmValue;
                // At 100 percent destFanPwm equals maxPwm, giving a slope of 0.
                slope = (maxPwm - destFanPwm) / (temp_TFF - temp_TFO);
                fanControlSmartGuardianFanConfig.TemperatureLimitValueOfFanOff = 0;
                fanControlSmartGuardianFanConfig.TemperatureLimitValueOfFanStart = (byte)temp_TFO;
                fanControlSmartGuardianFanConfig.TemperatureLimitValueOfFanFullSpeed = (byte)temp_TFF;
                fanControlSmartGuardianFanConfig.StartPWM = (byte)Math.Floor(destFanPwm);
                fanControlSmartGuardianFanConfig.Slope = slope;
                fanControlSmartGuardianFanConfig.DeltaTemperature = VAL_MAX_EC_FANCONTROL;
                fanControlSmartGuardianFanConfig.TargetZoneBoundary = 0;


                if (true == this.H2RamFlag)
                {
                    if (fanControlIndex < this.m_h2ramMgr.FanControlRegisterCount)
                    {
                        this.m_h2ramMgr.SetCalibrationPwm(fanControlSmartGuardianFanConfig.StartPWM);
                    }
                    else
                    {
                        virtualIndex = fanControlIndex - this.m_h2ramMgr.FanControlRegisterCount;
                        index = this.m_virtual2PhysicalFanControlTable.Virtual2PhysicalIndex(virtualIndex);
                        this.m_iteMgr.SetFanSmartGuardianConfig(index, ref fanControlSmartGuardianFanConfig);
                    }
                }
                else
                {
                    index = this.m_virtual2PhysicalFanControlTable.Virtual2PhysicalIndex(fanControlIndex);
                    this.m_iteMgr.SetFanSmartGuardianConfig(index, ref fanControlSmartGuardianFanConfig);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Builds a config whose start and full-speed temperature limits are 70 and 71, with
        /// StartPWM set to the requested percentage of the ITE manager's MaxPwmValue, floored.
        /// H2RAM indexes get only that PWM value; ITE indexes get the whole config through the
        /// mapping table.
        /// </summary>
        public override void SetFanSpeedFixedMode(int fanControlIndex, byte pwmPercentage)
        {
            int index = 0, virtualIndex = 0;
            SmartGuardianFanConfig fanControlSmartGuardianFanConfig = new SmartGuardianFanConfig();
            float sourceFanPwm = 0.0f, temp_TFO = 0.0f, temp_TFF = 0.0f, maxPwm = 0.0f, destFanPwm = 0.0f, slope = 0.0f;


            try
            {
                sourceFanPwm = this.m_iteMgr.MaxPwmValue;
                destFanPwm = pwmPercentage * (sourceFanPwm / 100.0f);
                temp_TFO = 70.0f;
                temp_TFF = 71.0f;
                maxPwm = this.m_iteMgr.MaxPwmValue;
                slope = (maxPwm - destFanPwm) / (temp_TFF - temp_TFO);
                fanControlSmartGuardianFanConfig.TemperatureLimitValueOfFanOff = 0;
                fanControlSmartGuardianFanConfig.TemperatureLimitValueOfFanStart = (byte)temp_TFO;
                fanControlSmartGuardianFanConfig.TemperatureLimitValueOfFanFullSpeed = (byte)temp_TFF;
                fanControlSmartGuardianFanConfig.StartPWM = (byte)Math.Floor(destFanPwm);
                // The computed slope is only tested for zero. Slope is stored as 0 when the
                // request equals MaxPwmValue and as 1 otherwise. For example, with MaxPwmValue 255
                // and 50 percent: destFanPwm is 127.5, StartPWM is 127, the computed slope is
                // 127.5 and the stored Slope is 1. At 100 percent destFanPwm is 255, the slope is
                // 0 and 0 is stored.
                fanControlSmartGuardianFanConfig.Slope = (slope == 0) ? 0 : 1;
                fanControlSmartGuardianFanConfig.DeltaTemperature = VAL_MAX_EC_FANCONTROL;
                fanControlSmartGuardianFanConfig.TargetZoneBoundary = 0;


                if (true == this.H2RamFlag)
                {
                    if (fanControlIndex < this.m_h2ramMgr.FanControlRegisterCount)
                    {
                        // This H2RAM manager overload takes the control index and StartPWM as an
                        // int, not the config object.
                        this.m_h2ramMgr.SetFanSmartGuardianConfig(fanControlIndex, (int)fanControlSmartGuardianFanConfig.StartPWM);
                    }
                    else
                    {
                        virtualIndex = fanControlIndex - this.m_h2ramMgr.FanControlRegisterCount;
                        index = this.m_virtual2PhysicalFanControlTable.Virtual2PhysicalIndex(virtualIndex);
                        this.m_iteMgr.SetFanSmartGuardianConfig(index, ref fanControlSmartGuardianFanConfig);
                    }
                }
                else
                {
                    index = this.m_virtual2PhysicalFanControlTable.Virtual2PhysicalIndex(fanControlIndex);
                    this.m_iteMgr.SetFanSmartGuardianConfig(index, ref fanControlSmartGuardianFanConfig);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Range check uses m_iteMgr.TemperatureCount rather than this class's TemperatureCount,
        /// and throws IndexOutOfRangeException where other methods throw
        /// ArgumentOutOfRangeException. In H2RAM mode, temperature index 2 is served from the H2RAM
        /// side and every other index from the ITE list. Without H2RAM the ITE list is read at
        /// temperatureIndex, and the result stays 0 when the index is past the list's end.
        /// </summary>
        public override void GetTemperature(int temperatureIndex, out float targetTemperature)
        {
            int index = 0;
            targetTemperature = 0f;


            if (false == this.Support)
            {
                throw new NotSupportedException();
            }
            if (temperatureIndex >= this.m_iteMgr.TemperatureCount)
            {
                throw new IndexOutOfRangeException();
            }

            List<float> temperatureHardwareMonitorDatas = new List<float>();
            try
            {
                if (true == this.H2RamFlag)//H2Ram only
                {
                    if (2 == temperatureIndex)
                    {
                        if (null != this.m_ite879xMgr)
                        {
                            this.m_ite879xMgr.Update();
                            this.m_ite879xMgr.GetTemperatureHardwareMonitorDatas(ref temperatureHardwareMonitorDatas);
                        }
                        else
                        {
                            this.m_h2ramMgr.Update();
                            this.m_h2ramMgr.GetTemperatureHardwareMonitorDatas(ref temperatureHardwareMonitorDatas);
                        }
                        // Reads position 0 without a count check; an empty list here throws
                        // ArgumentOutOfRangeException from the List indexer.
                        targetTemperature = temperatureHardwareMonitorDatas[0];
                    }
                    else
                    {
                        index = temperatureIndex;
                        this.m_iteMgr.Update();
                        this.m_iteMgr.GetTemperatureHardwareMonitorDatas(ref temperatureHardwareMonitorDatas);
                        if (index < temperatureHardwareMonitorDatas.Count)
                        {
                            targetTemperature = temperatureHardwareMonitorDatas[index];
                        }
                    }
                }
                else
                {
                    this.m_iteMgr.Update();
                    this.m_iteMgr.GetTemperatureHardwareMonitorDatas(ref temperatureHardwareMonitorDatas);

                    if (temperatureIndex < temperatureHardwareMonitorDatas.Count)
                    {
                        targetTemperature = temperatureHardwareMonitorDatas[temperatureIndex];
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Reports which temperature source drives a fan control. H2RAM indexes ask the H2RAM
        /// manager. ITE indexes ask the ITE manager at the mapped physical index, but only on the
        /// H2RAM board branch is that answer passed through PatchTemperatureInputSelection.
        /// </summary>
        public override void GetTemperatureInputSelection(int fanControlIndex, ref FanTemperatureInput pTemperatureInputSelection)
        {
            int index = 0, virtualIndex = 0;
            pTemperatureInputSelection = FanTemperatureInput.Unknown;


            if (false == this.Support)
            {
                throw new NotSupportedException();
            }
            if (fanControlIndex >= this.FanControlCount)
            {
                throw new ArgumentOutOfRangeException();
            }
            try
            {
                if (true == this.H2RamFlag)
                {
                    if (fanControlIndex < this.m_h2ramMgr.FanControlRegisterCount)
                    {
                        this.m_h2ramMgr.GetTemperatureInputSelection(fanControlIndex, ref pTemperatureInputSelection);
                    }
                    else
                    {
                        virtualIndex = fanControlIndex - this.m_h2ramMgr.FanControlRegisterCount;
                        index = this.m_virtual2PhysicalFanControlTable.Virtual2PhysicalIndex(virtualIndex);
                        this.m_iteMgr.GetTemperatureInputSelection(index, ref pTemperatureInputSelection);
                        // Passing the same variable as both source and destination works because
                        // the source parameter is taken by value before the ref is written. On
                        // MHID_A003, SYSTEM becomes SYSTEM2.
                        this.PatchTemperatureInputSelection(this.HealthNumber, pTemperatureInputSelection, ref pTemperatureInputSelection);
                    }
                }
                else
                {
                    index = this.m_virtual2PhysicalFanControlTable.Virtual2PhysicalIndex(fanControlIndex);
                    this.m_iteMgr.GetTemperatureInputSelection(index, ref pTemperatureInputSelection);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Fills both caller lists in one call, temperatures first. Each helper clears its list
        /// before adding, so earlier contents are discarded.
        /// </summary>
        public override void GetHardwareMonitorDatas(ref List<float> pTemperatureDatas, ref List<float> pFanSpeedDatas)
        {
            if (false == this.Support)
            {
                throw new NotSupportedException();
            }
            try
            {
                this.RetrieveTemperatureHardwareMonitorDatas(ref pTemperatureDatas);
                this.RetrieveFanHardwareMonitorDatas(ref pFanSpeedDatas);
            }
            catch (Exception)
            {
                throw;
            }
        }
        #endregion
        #region Private Methods
        protected override void InitObjects()
        {

        }

        /// <summary>
        /// Order matters. CheckSupport rejects unknown ids; InitFanObjects finds the chips and sets
        /// H2RamFlag; then the mapping and temperature tables are built. InitFanRelativeVariables
        /// runs last because it replaces the FanControlCount and FanCount values that
        /// InitFanObjects derived from the chips, choosing the new values by H2RamFlag.
        /// </summary>
        protected void InitObjectsInternal(MotherboardHealthIdentification healthNumber)
        {
            if (false == this.CheckSupport(healthNumber))
            {
                throw new NotSupportedException();
            }
            this.HealthNumber = healthNumber;
            this.InitFanObjects(this.HealthNumber);
            this.InitFanMappingTable(this.HealthNumber);
            this.InitTemperatureMappingTable(this.HealthNumber);
            this.InitFanRelativeVariables(this.HealthNumber);
        }

        /// <summary>
        /// Returns at once if the ITE manager already exists, so repeated calls do not search
        /// again. Boards MHID_A001 to MHID_A003 search for both an ITE manager and an H2RAM
        /// manager; all other boards search only for the ITE one.
        /// </summary>
        protected void InitFanObjects(MotherboardHealthIdentification healthNumber)
        {
            if (null != this.m_iteMgr)
            {
                return;
            }
            try
            {
                IT87XXFinder it87Finder = new IT87XXFinder();
                bool bFind4EC = false;
                bool bFind4H2ram = false;
                int index;


                switch (healthNumber)
                {
                    case MotherboardHealthIdentification.MHID_A001:
                    case MotherboardHealthIdentification.MHID_A002:
                    case MotherboardHealthIdentification.MHID_A003:
                        bFind4EC = true;
                        bFind4H2ram = true;
                        break;
                    default:
                        bFind4EC = true;
                        bFind4H2ram = false;
                        break;
                }

                if (true == bFind4EC)
                {
                    // Makes up to 6 ITE search attempts, sleeping
                    // VAL_MAX_IT87XXFINDER_RETRY_WAITTIME after each miss, including the last one;
                    // the H2RAM search below gets 2 attempts.
                    for (index = 0; index < 6; index++)
                    {
                        it87Finder.Find(true, out this.m_iteMgr);
                        if (null != this.m_iteMgr)
                        {
                            break;
                        }
                        System.Threading.Thread.Sleep(VAL_MAX_IT87XXFINDER_RETRY_WAITTIME);
                    }
                }
                if (true == bFind4H2ram)
                {
                    for (index = 0; index < 2; index++)
                    {
                        it87Finder.Find(out this.m_h2ramMgr);
                        if (null != this.m_h2ramMgr)
                        {
                            break;
                        }
                        System.Threading.Thread.Sleep(VAL_MAX_IT87XXFINDER_RETRY_WAITTIME);
                    }
                }

                // An ITE manager is mandatory. A missing H2RAM manager only leaves H2RamFlag
                // unset, and the board then runs on the ITE manager alone.
                if (null == this.m_iteMgr)
                {
                    throw new NotSupportedException();
                }
                if (null != this.m_h2ramMgr)
                {
                    // The IT8790 reader is built from the H2RAM manager's chip, base address, GPIO
                    // address and version. When it exists, fan and temperature reads use it
                    // instead of the H2RAM manager.
                    this.m_ite879xMgr = new IT8790(this.m_h2ramMgr.chip, this.m_h2ramMgr.BaseAddress, this.m_h2ramMgr.GpioAddress, this.m_h2ramMgr.Version);
                }


                // These counts come from the chips: FanCount is incremented rather than assigned,
                // and it grows by 3 more when an H2RAM manager is found. InitFanRelativeVariables
                // later replaces both counts for every id CheckSupport accepts.
                this.FanControlCount = this.m_iteMgr.ActualFanControlRegisterCount;
                this.Support = true;
                this.MaxPwmValue = this.m_iteMgr.MaxPwmValue;
                this.FanCount += this.m_iteMgr.FanTachometerCount;
                if (null != this.m_h2ramMgr)
                {
                    this.FanControlCount += this.m_h2ramMgr.FanControlRegisterCount;
                    this.H2RamFlag = true;
                    this.FanCount += 3;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Sets the per-board counts. On MHID_A boards the H2RAM variant adds 3 controls (A001: 7
        /// instead of 4), and FanCount follows FanControlCount. MHID_D001 is the only board where
        /// FanCount (4) exceeds FanControlCount (3). That lets the IT8728 control name read "SYSTEM
        /// FAN 2 &amp; 3", and on an IT8728F chip it makes RetrieveFanHardwareMonitorDatas4IT8728F
        /// append one extra reading.
        /// </summary>
        protected virtual void InitFanRelativeVariables(MotherboardHealthIdentification healthid)
        {
            switch (healthid)
            {
                case MotherboardHealthIdentification.MHID_A001:
                    this.FanControlCount = (true == this.H2RamFlag) ? 7 : 4;
                    this.FanCount = this.FanControlCount;
                    break;
                case MotherboardHealthIdentification.MHID_A002:
                    this.FanControlCount = (true == this.H2RamFlag) ? 6 : 3;
                    this.FanCount = this.FanControlCount;
                    break;
                case MotherboardHealthIdentification.MHID_A003:
                    this.FanControlCount = (true == this.H2RamFlag) ? 5 : 2;
                    this.FanCount = this.FanControlCount;
                    break;
                case MotherboardHealthIdentification.MHID_B001:
                case MotherboardHealthIdentification.MHID_B002:
                case MotherboardHealthIdentification.MHID_B003:
                    this.FanControlCount = 5;
                    this.FanCount = 5;
                    break;
                case MotherboardHealthIdentification.MHID_C001:
                    this.FanControlCount = 4;
                    this.FanCount = 4;
                    break;
                case MotherboardHealthIdentification.MHID_D001:
                    this.FanControlCount = 3;
                    this.FanCount = 4;
                    break;
                case MotherboardHealthIdentification.MHID_C002:
                    this.FanControlCount = 3;
                    this.FanCount = 3;
                    break;
                case MotherboardHealthIdentification.MHID_C003:
                    this.FanControlCount = 2;
                    this.FanCount = 2;
                    break;
            }
        }

        /// <summary>
        /// Rebuilds the enable list with FanControlCount entries set to true, then clears the flags
        /// for any missing manager. On MHID_A boards the first 3 indexes belong to H2RAM and the
        /// rest to the ITE manager; on other boards every index belongs to the ITE manager. A
        /// FanControlCount of 0 leaves the list empty.
        /// </summary>
        protected virtual void InitFanControlSupportTable(MotherboardHealthIdentification healthid)
        {
            if (null == this.m_fanControlEnableTable)
            {
                this.m_fanControlEnableTable = new List<bool>();
            }
            if (this.m_fanControlEnableTable.Count > 0)
            {
                this.m_fanControlEnableTable.Clear();
            }
            if (0 == this.FanControlCount)
            {
                return;
            }

            int index;
            for (index = 0; index < this.FanControlCount; index++)
            {
                this.m_fanControlEnableTable.Add(true);
            }
            switch (healthid)
            {
                case MotherboardHealthIdentification.MHID_A001:
                case MotherboardHealthIdentification.MHID_A002:
                case MotherboardHealthIdentification.MHID_A003:
                    if (null == this.m_h2ramMgr)//H2Ram
                    {
                        for (index = 0; index < 3; index++)
                        {
                            this.m_fanControlEnableTable[index] = false;
                        }
                    }
                    if (null == this.m_iteMgr)//EC/SIO
                    {
                        for (index = 3; index < this.m_fanControlEnableTable.Count; index++)
                        {
                            this.m_fanControlEnableTable[index] = false;
                        }
                    }
                    break;
                default:
                    if (null == this.m_iteMgr)//EC/SIO
                    {
                        for (index = 0; index < this.m_fanControlEnableTable.Count; index++)
                        {
                            this.m_fanControlEnableTable[index] = false;
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// For every board, the entry count equals the FanControlCount that
        /// InitFanRelativeVariables sets without H2RAM, so the table covers exactly the ITE
        /// controls. Entries are listed in virtual order; MHID_B boards map to physical 0, 1, 4, 2,
        /// 3. Ids without a case leave the table empty and raise NotSupportedException.
        /// </summary>
        protected virtual void InitFanMappingTable(MotherboardHealthIdentification healthid)
        {
            if (null == this.m_virtual2PhysicalFanControlTable)
            {
                this.m_virtual2PhysicalFanControlTable = new VirtualToPhysicalIndexTable();
            }
            if (this.m_virtual2PhysicalFanControlTable.Count > 0)
            {
                this.m_virtual2PhysicalFanControlTable.Clear();
            }
            switch (healthid)
            {
                case MotherboardHealthIdentification.MHID_A001:
                    this.m_virtual2PhysicalFanControlTable.Add(0);
                    this.m_virtual2PhysicalFanControlTable.Add(1);
                    this.m_virtual2PhysicalFanControlTable.Add(2);
                    this.m_virtual2PhysicalFanControlTable.Add(3);
                    break;
                case MotherboardHealthIdentification.MHID_A002:
                    this.m_virtual2PhysicalFanControlTable.Add(0);
                    this.m_virtual2PhysicalFanControlTable.Add(1);
                    this.m_virtual2PhysicalFanControlTable.Add(2);
                    break;
                case MotherboardHealthIdentification.MHID_A003:
                    this.m_virtual2PhysicalFanControlTable.Add(0);
                    this.m_virtual2PhysicalFanControlTable.Add(1);
                    break;
                case MotherboardHealthIdentification.MHID_B001:
                case MotherboardHealthIdentification.MHID_B002:
                case MotherboardHealthIdentification.MHID_B003:
                    this.m_virtual2PhysicalFanControlTable.Add(0);
                    this.m_virtual2PhysicalFanControlTable.Add(1);
                    this.m_virtual2PhysicalFanControlTable.Add(4);
                    this.m_virtual2PhysicalFanControlTable.Add(2);
                    this.m_virtual2PhysicalFanControlTable.Add(3);
                    break;
                case MotherboardHealthIdentification.MHID_C001:
                    this.m_virtual2PhysicalFanControlTable.Add(0);
                    this.m_virtual2PhysicalFanControlTable.Add(1);
                    this.m_virtual2PhysicalFanControlTable.Add(2);
                    this.m_virtual2PhysicalFanControlTable.Add(3);
                    break;
                case MotherboardHealthIdentification.MHID_C002:
                case MotherboardHealthIdentification.MHID_D001:
                    this.m_virtual2PhysicalFanControlTable.Add(0);
                    this.m_virtual2PhysicalFanControlTable.Add(1);
                    this.m_virtual2PhysicalFanControlTable.Add(2);
                    break;
                case MotherboardHealthIdentification.MHID_C003:
                    this.m_virtual2PhysicalFanControlTable.Add(0);
                    this.m_virtual2PhysicalFanControlTable.Add(1);
                    break;
            }
            if (0 == this.m_virtual2PhysicalFanControlTable.Count)
            {
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Also sets TemperatureCount from the table length: 3 for most boards, 4 for MHID_A003,
        /// whose table puts SYSTEM2 first and SYSTEM last. Positions match the ITE temperature list
        /// read by the non-H2RAM branch of RetrieveTemperatureHardwareMonitorDatas. Unlisted ids
        /// throw NotSupportedException.
        /// </summary>
        protected virtual void InitTemperatureMappingTable(MotherboardHealthIdentification healthid)
        {
            if (null == this.m_temperatureInputTable)
            {
                this.m_temperatureInputTable = new List<FanTemperatureInput>();
            }
            if (this.m_temperatureInputTable.Count > 0)
            {
                this.m_temperatureInputTable.Clear();
            }
            switch (healthid)
            {
                case MotherboardHealthIdentification.MHID_A001:
                case MotherboardHealthIdentification.MHID_A002:
                case MotherboardHealthIdentification.MHID_B001:
                case MotherboardHealthIdentification.MHID_B002:
                    this.m_temperatureInputTable.Add(FanTemperatureInput.SYSTEM);
                    this.m_temperatureInputTable.Add(FanTemperatureInput.PCH);
                    this.m_temperatureInputTable.Add(FanTemperatureInput.CPU);
                    break;
                case MotherboardHealthIdentification.MHID_A003:
                    this.m_temperatureInputTable.Add(FanTemperatureInput.SYSTEM2);
                    this.m_temperatureInputTable.Add(FanTemperatureInput.PCH);
                    this.m_temperatureInputTable.Add(FanTemperatureInput.CPU);
                    this.m_temperatureInputTable.Add(FanTemperatureInput.SYSTEM);
                    break;
                case MotherboardHealthIdentification.MHID_B003:
                case MotherboardHealthIdentification.MHID_C001:
                case MotherboardHealthIdentification.MHID_C002:
                case MotherboardHealthIdentification.MHID_C003:
                case MotherboardHealthIdentification.MHID_D001:
                    this.m_temperatureInputTable.Add(FanTemperatureInput.SYSTEM);
                    this.m_temperatureInputTable.Add(FanTemperatureInput.Unknown);
                    this.m_temperatureInputTable.Add(FanTemperatureInput.CPU);
                    break;
                default:
                    throw new NotSupportedException();
            }
            this.TemperatureCount = this.m_temperatureInputTable.Count;
        }

        /// <summary>
        /// Each Init and display-name switch in this class has a case for these ten ids; anything
        /// else, including MHID_Unknown, returns false.
        /// </summary>
        protected virtual bool CheckSupport(MotherboardHealthIdentification healthid)
        {
            bool bSupport = false;

            switch (healthid)
            {
                case MotherboardHealthIdentification.MHID_A001:
                case MotherboardHealthIdentification.MHID_A002:
                case MotherboardHealthIdentification.MHID_A003:
                case MotherboardHealthIdentification.MHID_B001:
                case MotherboardHealthIdentification.MHID_B002:
                case MotherboardHealthIdentification.MHID_B003:
                case MotherboardHealthIdentification.MHID_C001:
                case MotherboardHealthIdentification.MHID_C002:
                case MotherboardHealthIdentification.MHID_C003:
                case MotherboardHealthIdentification.MHID_D001:
                    bSupport = true;
                    break;
                default:
                    bSupport = false;
                    break;
            }
            return bSupport;
        }

        /// <summary>
        /// Dispatches by board. The parameter is named fanControlIndex, but GetFanDisplayName
        /// passes it a fan index. MHID_D001 uses a fan-specific table, other boards share the
        /// control-name helpers, and unlisted ids leave the name empty.
        /// </summary>
        protected virtual void RetrieveFanDisplayName(MotherboardHealthIdentification healthid, int fanControlIndex, out string pDdisplayName)
        {
            pDdisplayName = string.Empty;
            switch (healthid)
            {
                case MotherboardHealthIdentification.MHID_Unknown:
                    break;
                case MotherboardHealthIdentification.MHID_A001:
                case MotherboardHealthIdentification.MHID_A002:
                case MotherboardHealthIdentification.MHID_A003:
                case MotherboardHealthIdentification.MHID_B001:
                case MotherboardHealthIdentification.MHID_B002:
                case MotherboardHealthIdentification.MHID_B003:
                    this.RetrieveFanControlDisplayName(fanControlIndex, out pDdisplayName);
                    break;
                case MotherboardHealthIdentification.MHID_C001:
                case MotherboardHealthIdentification.MHID_C002:
                case MotherboardHealthIdentification.MHID_C003:
                    this.RetrieveFanControlDisplayName4NonProcessorOption(fanControlIndex, out pDdisplayName);
                    break;
                case MotherboardHealthIdentification.MHID_D001:
                    this.RetrieveFanDisplayName4It8728(fanControlIndex, out pDdisplayName);
                    break;
            }
        }

        /// <summary>
        /// For example, 0 gives "CPU FAN", 2 gives "SYSTEM FAN 2" and 4 gives "CPU OPT"; any index
        /// above 4 or below 0 gives "Unknown FAN".
        /// </summary>
        protected virtual void RetrieveFanDisplayName4It8728(int fanlIndex, out string pDdisplayName)
        {
            pDdisplayName = string.Empty;
            switch (fanlIndex)
            {
                case 0:
                    pDdisplayName = "CPU FAN";
                    break;
                case 1:
                case 2:
                case 3:
                    pDdisplayName = string.Format("SYSTEM FAN {0}", fanlIndex);
                    break;
                case 4:
                    pDdisplayName = "CPU OPT";
                    break;
                default:
                    pDdisplayName = "Unknown FAN";
                    break;
            }
        }

        /// <summary>
        /// Same dispatch as RetrieveFanDisplayName, except MHID_D001, which uses the control-name
        /// table where a single control can cover two headers.
        /// </summary>
        protected virtual void RetrieveFanControlDisplayName(MotherboardHealthIdentification healthid, int fanControlIndex, out string pDdisplayName)
        {
            pDdisplayName = string.Empty;
            switch (healthid)
            {
                case MotherboardHealthIdentification.MHID_Unknown:
                    break;
                case MotherboardHealthIdentification.MHID_A001:
                case MotherboardHealthIdentification.MHID_A002:
                case MotherboardHealthIdentification.MHID_A003:
                case MotherboardHealthIdentification.MHID_B001:
                case MotherboardHealthIdentification.MHID_B002:
                case MotherboardHealthIdentification.MHID_B003:
                    this.RetrieveFanControlDisplayName(fanControlIndex, out pDdisplayName);
                    break;
                case MotherboardHealthIdentification.MHID_C001:
                case MotherboardHealthIdentification.MHID_C002:
                case MotherboardHealthIdentification.MHID_C003:
                    this.RetrieveFanControlDisplayName4NonProcessorOption(fanControlIndex, out pDdisplayName);
                    break;
                case MotherboardHealthIdentification.MHID_D001:
                    this.RetrieveFanControlDisplayName4It8728(fanControlIndex, out pDdisplayName);
                    break;
            }
        }

        /// <summary>
        /// Index 1 is the CPU OPT control, so system numbering starts at index 2: 2 gives "System
        /// fan 1" and 4 gives "System fan 3".
        /// </summary>
        protected virtual void RetrieveFanControlDisplayName(int fanControlIndex, out string pDdisplayName)
        {
            int systemIndex = 0;
            pDdisplayName = string.Empty;
            switch (fanControlIndex)
            {
                case 0:
                    pDdisplayName = "CPU fan";
                    break;
                case 1:
                    pDdisplayName = "CPU OPT";
                    break;
                default:
                    systemIndex = fanControlIndex - 1;
                    pDdisplayName = string.Format("System fan {0}", systemIndex);
                    break;
            }
        }

        /// <summary>
        /// Has no CPU OPT slot, so the index is used directly as the system fan number: 3 gives
        /// "SYSTEM FAN 3".
        /// </summary>
        protected virtual void RetrieveFanControlDisplayName4NonProcessorOption(int fanControlIndex, out string pDdisplayName)
        {
            int systemIndex = 0;
            pDdisplayName = string.Empty;


            if (0 == fanControlIndex)
            {
                pDdisplayName = "CPU FAN";
                return;
            }
            else
            {
                systemIndex = fanControlIndex;
                pDdisplayName = string.Format("SYSTEM FAN {0}", systemIndex);
            }
        }

        /// <summary>
        /// Labels depend on FanCount: with 5 fans, control 0 is "CPU FAN &amp; OPT", and with 4 or
        /// more, control 2 is "SYSTEM FAN 2 &amp; 3". With MHID_D001's FanCount of 4, control 0
        /// reads "CPU FAN" and control 2 reads "SYSTEM FAN 2 &amp; 3".
        /// </summary>
        protected virtual void RetrieveFanControlDisplayName4It8728(int fanControlIndex, out string pDdisplayName)
        {
            pDdisplayName = string.Empty;
            switch (fanControlIndex)
            {
                case 0:
                    pDdisplayName = (5 == this.FanCount) ? "CPU FAN & OPT" : "CPU FAN";
                    break;
                case 1:
                    pDdisplayName = "SYSTEM FAN 1";
                    break;
                case 2:
                    pDdisplayName = (this.FanCount >= 4) ? "SYSTEM FAN 2 & 3" : "SYSTEM FAN 2";
                    break;
                default:
                    pDdisplayName = "SYSTEM FAN";
                    break;
            }
        }

        /// <summary>
        /// Builds the caller's temperature list. The H2RAM branch adds every ITE reading except the
        /// last, then readings from the IT8790 reader or the H2RAM manager: MHID_A003 appends two
        /// (positions 0 and 1 from IT8790, or 0 and 2 from the H2RAM manager), and other boards
        /// append one. The non-H2RAM branch adds one ITE reading per entry in
        /// m_temperatureInputTable, by position.
        /// </summary>
        protected override void RetrieveTemperatureHardwareMonitorDatas(ref List<float> pTemperatureDatas)
        {
            if (false == this.Support)
            {
                throw new NotSupportedException();
            }


            if (pTemperatureDatas.Count > 0)
            {
                pTemperatureDatas.Clear();
            }
            try
            {
                List<float> temperatureHardwareMonitorDatas = new List<float>();
                int index;


                if (true == this.H2RamFlag)
                {
                    this.m_iteMgr.Update();
                    this.m_iteMgr.GetTemperatureHardwareMonitorDatas(ref temperatureHardwareMonitorDatas);
                    // The loop stops one short of the ITE list's end; with 3 ITE readings, only
                    // positions 0 and 1 are copied.
                    for (index = 0; index < (temperatureHardwareMonitorDatas.Count - 1); index++)
                    {
                        // Skips position 1 when the temperature table marks it SYSTEM2.
                        if ((index == 1) && (this.m_temperatureInputTable[index] == FanTemperatureInput.SYSTEM2))
                        {
                            continue;
                        }
                        pTemperatureDatas.Add(temperatureHardwareMonitorDatas[index]);
                    }

                    if (null != this.m_ite879xMgr)
                    {
                        this.m_ite879xMgr.Update();
                        // The same local list is passed again by ref, so the positions read below
                        // refer to whatever this call leaves in it.
                        this.m_ite879xMgr.GetTemperatureHardwareMonitorDatas(ref temperatureHardwareMonitorDatas);
                    }
                    else
                    {
                        this.m_h2ramMgr.Update();
                        this.m_h2ramMgr.GetTemperatureHardwareMonitorDatas(ref temperatureHardwareMonitorDatas);
                    }

                    switch (this.HealthNumber)
                    {
                        case MotherboardHealthIdentification.MHID_A003:
                            if (temperatureHardwareMonitorDatas.Count > 0)
                            {
                                if (null != this.m_ite879xMgr)
                                {
                                    pTemperatureDatas.Add(temperatureHardwareMonitorDatas[0]);
                                    pTemperatureDatas.Add(temperatureHardwareMonitorDatas[1]);
                                }
                                else
                                {
                                    pTemperatureDatas.Add(temperatureHardwareMonitorDatas[0]);
                                    pTemperatureDatas.Add(temperatureHardwareMonitorDatas[2]);
                                }
                            }
                            break;
                        default:
                            if (temperatureHardwareMonitorDatas.Count > 0)
                            {
                                pTemperatureDatas.Add(temperatureHardwareMonitorDatas[0]);
                            }
                            break;
                    }
                }
                else
                {
                    this.m_iteMgr.Update();
                    this.m_iteMgr.GetTemperatureHardwareMonitorDatas(ref temperatureHardwareMonitorDatas);

                    // The ITE list must hold at least as many readings as the table has entries,
                    // or the List indexer throws ArgumentOutOfRangeException.
                    for (index = 0; index < this.m_temperatureInputTable.Count; index++)
                    {
                        if ((index == 1) && (this.m_temperatureInputTable[index] == FanTemperatureInput.SYSTEM2))
                        {
                            continue;
                        }
                        pTemperatureDatas.Add(temperatureHardwareMonitorDatas[index]);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Same as the non-H2RAM branch of RetrieveTemperatureHardwareMonitorDatas, but without the
        /// Support check or the try block; it reads only the ITE manager.
        /// </summary>
        protected virtual void RetrieveTemperatureHardwareMonitorDatasEx(ref List<float> pTemperatureDatas)
        {
            if (pTemperatureDatas.Count > 0)
            {
                pTemperatureDatas.Clear();
            }

            List<float> temperatureHardwareMonitorDatas = new List<float>();
            int index;

            this.m_iteMgr.Update();
            this.m_iteMgr.GetTemperatureHardwareMonitorDatas(ref temperatureHardwareMonitorDatas);

            for (index = 0; index < this.m_temperatureInputTable.Count; index++)
            {
                if ((index == 1) && (this.m_temperatureInputTable[index] == FanTemperatureInput.SYSTEM2))
                {
                    continue;
                }
                pTemperatureDatas.Add(temperatureHardwareMonitorDatas[index]);
            }
        }

        /// <summary>
        /// Builds the caller's fan speed list. With H2RAM, the H2RAM tachometers come first: the
        /// first FanTachometerCount values from the IT8790 reader, or every value from the H2RAM
        /// manager. ITE readings follow in virtual control order. Without H2RAM, the ITE chip type
        /// picks the helper: IT8728F gets its own, and any other chip uses the IT8620E one.
        /// </summary>
        protected override void RetrieveFanHardwareMonitorDatas(ref List<float> pFanSpeeds)
        {
            int index = 0;
            float rpm = 0f;


            if (pFanSpeeds.Count > 0)
            {
                pFanSpeeds.Clear();
            }
            try
            {
                List<float> fanHardwareMonitorDatas = new List<float>();
                if (true == this.H2RamFlag)
                {
                    if (null != this.m_ite879xMgr)
                    {
                        this.m_ite879xMgr.Update();
                        this.m_ite879xMgr.GetFanHardwareMonitorDatas(ref fanHardwareMonitorDatas);
                        for (int i = 0; i < this.m_h2ramMgr.FanTachometerCount; i++)
                        {
                            pFanSpeeds.Add(fanHardwareMonitorDatas[i]);
                        }
                    }
                    else
                    {
                        this.m_h2ramMgr.Update();
                        this.m_h2ramMgr.GetFanHardwareMonitorDatas(ref fanHardwareMonitorDatas);
                        for (int i = 0; i < fanHardwareMonitorDatas.Count; i++)
                        {
                            pFanSpeeds.Add(fanHardwareMonitorDatas[i]);
                        }
                    }

                    this.m_iteMgr.Update();
                    // The same local list receives the ITE readings.
                    this.m_iteMgr.GetFanHardwareMonitorDatas(ref fanHardwareMonitorDatas);

                    // Adds one reading per mapping entry, picked by physical index; for example,
                    // MHID_A001 adds ITE positions 0 to 3 after the H2RAM values.
                    for (int i = 0; i < this.m_virtual2PhysicalFanControlTable.Count; i++)
                    {
                        index = this.m_virtual2PhysicalFanControlTable.Virtual2PhysicalIndex(i);
                        rpm = fanHardwareMonitorDatas[index];
                        pFanSpeeds.Add(rpm);
                    }
                }
                else if (this.m_iteMgr.chip == Chip.IT8728F)
                {
                    this.RetrieveFanHardwareMonitorDatas4IT8728F(ref pFanSpeeds);
                }
                else
                {
                    this.RetrieveFanHardwareMonitorDatas4IT8620E(ref pFanSpeeds);
                }                
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Adds the mapped ITE readings first, then raw positions from 3 up to FanCount minus 1.
        /// For MHID_D001 (table 0, 1, 2 and FanCount 4) that yields readings 0, 1, 2 and then 3,
        /// four values in all.
        /// </summary>
        protected void RetrieveFanHardwareMonitorDatas4IT8728F(ref List<float> pFanSpeeds)
        {
            int index = 0;
            float rpm = 0f;


            if (pFanSpeeds.Count > 0)
            {
                pFanSpeeds.Clear();
            }
            try
            {
                List<float> fanHardwareMonitorDatas = new List<float>();
                this.m_iteMgr.Update();
                this.m_iteMgr.GetFanHardwareMonitorDatas(ref fanHardwareMonitorDatas);

                for (int i = 0; i < this.m_virtual2PhysicalFanControlTable.Count; i++)
                {
                    index = this.m_virtual2PhysicalFanControlTable.Virtual2PhysicalIndex(i);
                    rpm = fanHardwareMonitorDatas[index];
                    pFanSpeeds.Add(rpm);
                }

                // Extra readings are taken only when FanCount exceeds 3, and they are indexed
                // directly rather than through the mapping table.
                if ((this.m_iteMgr.chip == Chip.IT8728F) && (this.FanCount > 3))
                {
                    // Add Aux fan rpm.
                    for (int i = 3; i < this.FanCount; i++)
                    {
                        rpm = fanHardwareMonitorDatas[i];
                        pFanSpeeds.Add(rpm);
                    }
                }                
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Adds only the mapped readings; on MHID_B boards the list comes out in physical order 0,
        /// 1, 4, 2, 3.
        /// </summary>
        protected void RetrieveFanHardwareMonitorDatas4IT8620E(ref List<float> pFanSpeeds)
        {
            int index = 0;
            float rpm = 0f;


            if (pFanSpeeds.Count > 0)
            {
                pFanSpeeds.Clear();
            }
            try
            {
                List<float> fanHardwareMonitorDatas = new List<float>();
                this.m_iteMgr.Update();
                this.m_iteMgr.GetFanHardwareMonitorDatas(ref fanHardwareMonitorDatas);

                for (int i = 0; i < this.m_virtual2PhysicalFanControlTable.Count; i++)
                {
                    index = this.m_virtual2PhysicalFanControlTable.Virtual2PhysicalIndex(i);
                    rpm = fanHardwareMonitorDatas[index];
                    pFanSpeeds.Add(rpm);
                }           
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Only MHID_A003 is patched. Its temperature table carries both SYSTEM and SYSTEM2, and a
        /// SYSTEM selection reported by the ITE manager is returned as SYSTEM2. Other boards and
        /// other values pass through unchanged.
        /// </summary>
        private void PatchTemperatureInputSelection(MotherboardHealthIdentification healthNumber, FanTemperatureInput sourceInputSelection, ref FanTemperatureInput destinationInputSelection)
        {
            switch (healthNumber)
            {
                case MotherboardHealthIdentification.MHID_A003:
                    switch (sourceInputSelection)
                    {
                        case FanTemperatureInput.SYSTEM:
                            destinationInputSelection = FanTemperatureInput.SYSTEM2;
                            break;
                        default:
                            destinationInputSelection = sourceInputSelection;
                            break;
                    }
                    break;
                default:
                    destinationInputSelection = sourceInputSelection;
                    break;
            }
        }
        /// <summary>
        /// Copies the source selection unchanged for every board.
        /// </summary>
        private void PatchTemperatureInputSelection4H2Ram(MotherboardHealthIdentification healthNumber, FanTemperatureInput sourceInputSelection, ref FanTemperatureInput destinationInputSelection)
        {
            destinationInputSelection = sourceInputSelection;
        }
        #endregion
    }
}
