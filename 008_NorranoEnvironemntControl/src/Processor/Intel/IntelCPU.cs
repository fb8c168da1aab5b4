/*
 * Extends the base CPU data with Intel-specific readings taken from model-specific registers. The
 * constructor maps the CPUID signature to a die code name and socket, stores the code name in the
 * registry and reads the energy unit. Core and package temperatures are computed from the thermal
 * status MSRs relative to the TCC activation temperature. Energy use comes from successive
 * readings of energy-status counters: the first GetEnergyConsumption call builds the sensor-to-MSR
 * table and a baseline, and each later call reports the rate since the previous reading and moves
 * the baseline forward.
 */
namespace Norrano.EnvironemntControl.Processor.Intel
{
    using System;
    using System.Collections.Generic;
    using System.Threading;

    using Norrano.WinRegistry;
    using Microsoft.Win32;

    using Norrano.NativeAPI;

    internal class IntelCPU : GenericCPU
    {

        /// <summary>
        /// The thermal status readout sits in bits 16–22, and this code only uses it when bit 31 is
        /// set.
        /// </summary>
        private const uint MSR_IA32_THERM_STATUS = 0x19C;                  //if this MSR exists in this processor , thre is temperature detection function.
        /// <summary>
        /// Bits 16–23 give the activation temperature that thermal readouts are subtracted from.
        /// </summary>
        private const uint MSR_IA32_TEMPERATURE_TARGET = 0x1a2;            //if this MSR exists in this processor , thre is TCC Activation Temperature.(!IMPORTANT)
        private const uint MSR_IA32_PACKAGE_THERM_STATUS = 0x1b1;          //if this MSR exisit in this processor, there is package temperature detection.

        /// <summary>
        /// Holds the power, energy and time unit fields decoded by RetrievePowerUnitMultiplier.
        /// </summary>
        private const uint MSR_PACKAGE_POWER_SKU_UNIT = 0x606;




        /// <summary>
        /// Maps each sensor type to its energy-status MSR address. It stays null until the full
        /// energy initialisation, and its being non-null is what marks that initialisation as done.
        /// </summary>
        List<KeyValuePair<IntelEnergySensorTypes, uint>> m_energyStatusMsrs;
        /// <summary>
        /// Holds the baseline reading per sensor; entries are updated in place after each
        /// consumption calculation.
        /// </summary>
        List<IntelEnergyCounter> m_lastEnergCounters;

        /// <summary>
        /// The base constructor has already filled the properties, so a zero signature is read
        /// again here before being decoded. Only the partial energy initialisation runs, which
        /// leaves the MSR table for the first GetEnergyConsumption call.
        /// </summary>
        public IntelCPU()
        {
            UInt32 pProcessorSignature = 0;
            IntelCodeName pCodeName = IntelCodeName.Unknown;
            IntelSocketType pSocketType = IntelSocketType.Unknown;

            if (this.ProcessorSignature == 0)
            {
                Opcode.Open();
                    this.RetrieveProcessorSignature(out pProcessorSignature);
                Opcode.Close();

                this.ProcessorSignature = pProcessorSignature;
            }
            else
            {
                pProcessorSignature = this.ProcessorSignature;
            }

            //判断CPU规格        
            RetrieveCodeName(this.ProcessorSignature, out pCodeName);
            this.DieCodeName = pCodeName;

            // Stores the enum name, e.g. "Haswell", under REG_CPU_NAME; this also runs when the
            // name is Unknown.
            UpdateCodeName4Register(pCodeName);

            RetrieveSocketType(pCodeName, out pSocketType);
            this.SocketType = pSocketType;

            InitPowerEnergyStatus(false);
        }

        #region Property Declarations
        public IntelCodeName DieCodeName { get; protected set; }

        public IntelSocketType SocketType { get; protected set; }

        public uint FlexRatio { get; protected set; }

        public bool SupportPowerEnergyStatus { get; protected set; }

        /// <summary>
        /// Scale applied to a raw counter increase; it is 0 when the unit register could not be
        /// read.
        /// </summary>
        public float EnergyUnitMultiplier { get; protected set; }
        #endregion

        #region GetCPU Parameters Methods


        /// <summary>
        /// Clears the list and fills it with one value per index 0..CoreCount-1. An index whose
        /// thermal status lacks bit 31 gets 0, so positions stay aligned with the index. Example:
        /// an activation temperature of 100 and a readout of 35 give 65. Each MSR read pins the
        /// process to the processor with that index.
        /// </summary>
        public void GetCoreTemperature(ref List<float> pCoreTemperatures)
        {
            ulong thermStatus = 0;
            List<float> pTccActivationTemperatures;
            float pTccActivationTemperature = 0;
            float pTempValue = 0;


            if (pCoreTemperatures.Count > 0)
            {
                pCoreTemperatures.Clear();
            }

            pTccActivationTemperatures = new List<float>();
            RetriveTccActivationTemperatureFromMSR(ref pTccActivationTemperatures);
            for (int iCount = 0; iCount < this.CoreCount; iCount++)
            {
                MsrModule.ReadMSR(MSR_IA32_THERM_STATUS, out thermStatus, iCount);
                if ((thermStatus & 0x80000000) == 0)
                {
                    pCoreTemperatures.Add(0);
                    continue;
                }

                pTccActivationTemperature = pTccActivationTemperatures[iCount];
                // Bits 16–22 hold how far below the activation temperature the sensor reads.
                pTempValue = (float)((thermStatus & 0x7F0000) >> 16);

                pTempValue = (pTccActivationTemperature -pTempValue);

                pCoreTemperatures.Add(pTempValue);

            }
        }

        /// <summary>
        /// Uses the same calculation as GetCoreTemperature, with the package thermal status and the
        /// activation temperature both read on processor 0. The result stays 0 when bit 31 is
        /// clear.
        /// </summary>
        public void GetPackageTemperature(ref float pPackageTemperature)
        {
            ulong thermStatus = 0;
            float pTccActivationTemperature = 0;
            float pTempValue = 0;

            pPackageTemperature = 0;

            RetriveTccActivationTemperatureFromMSR(ref pTccActivationTemperature);

            MsrModule.ReadMSR(MSR_IA32_PACKAGE_THERM_STATUS, out thermStatus, 0);
            if ((thermStatus & 0x80000000) == 0)
            {
                return;
            }

            pTempValue = (float)((thermStatus & 0x7F0000) >> 16);

            pPackageTemperature = (pTccActivationTemperature - pTempValue);
        }

        /// <summary>
        /// The first call builds the MSR table and the baseline counters, then waits 500 ms so the
        /// first reading covers a non-zero interval. Later calls go straight to the calculation.
        /// </summary>
        public void GetEnergyConsumption(ref List<IntelEnergyConsumption> pEnergyConsumptions)
        {
            if (this.CheckInitInitPowerEnergyStatus() == false)
            {
                this.InitPowerEnergyStatus(true);
                Thread.Sleep(500);
            }

            this.RetrieveEnergyConsumption(ref pEnergyConsumptions);
        }

        /// <summary>
        /// Maps a sensor type to its display text; any other value leaves pTypeText as it was.
        /// </summary>
        public void GetTitle(IntelEnergySensorTypes type, ref string pTypeText)
        {
            switch (type)
            {
                case IntelEnergySensorTypes.CpuPackage:
                    pTypeText = "CPU Package";
                    break;
                case IntelEnergySensorTypes.CpuDRAM:
                    pTypeText = "CPU DRAM";
                    break;
                case IntelEnergySensorTypes.CpuCores:
                    pTypeText = "CPU Cores";
                    break;
                case IntelEnergySensorTypes.CpuGraphics:
                    pTypeText = "CPU Graphics";
                    break;
            }
        }

        #endregion

        #region Driver-Format Retrieve Methods

        /// <summary>
        /// Clears the low four bits of the signature (the stepping field) and compares the rest
        /// against the listed values. For example, 0x306C3 becomes 0x306C0, which is Haswell. Any
        /// unlisted value gives Unknown.
        /// </summary>
        protected void RetrieveCodeName(UInt32 processorSignature, out IntelCodeName pDieCodeName)
        {
            uint dieCode = 0;

            pDieCodeName = IntelCodeName.Unknown;

            dieCode = processorSignature & 0xFFFFFFF0;

            if (dieCode == 0x206a0)
            {
                pDieCodeName = IntelCodeName.SandyBridge;
                return;
            }
            else if (dieCode == 0x30670)
            {
                pDieCodeName = IntelCodeName.Silvermont;
                return;
            }
            else if (dieCode == 0x306a0)
            {
                pDieCodeName = IntelCodeName.IvyBridge;
                return;
            }
            else if (dieCode == 0x206d0)
            {
                pDieCodeName = IntelCodeName.SandyBridgeE;
                return;
            }
            else if (dieCode == 0x306e0)
            {
                pDieCodeName = IntelCodeName.IvyBridgeE;
                return;
            }
            else if (dieCode == 0x306c0)
            {
                pDieCodeName = IntelCodeName.Haswell;
                return;
            }
            else if (dieCode == 0x306f0)
            {
                pDieCodeName = IntelCodeName.HaswellE;
                return;
            }
            else
            {
                pDieCodeName = IntelCodeName.Unknown;
                return;
            }
        }

        /// <summary>
        /// SandyBridge and IvyBridge share LGA1155, and SandyBridgeE and IvyBridgeE share LGA2011;
        /// Silvermont and Unknown fall through to Unknown.
        /// </summary>
        protected void RetrieveSocketType(IntelCodeName dieCodeName, out IntelSocketType pSocketType)
        {
            pSocketType = IntelSocketType.Unknown;
            switch (dieCodeName)
            {
                case IntelCodeName.SandyBridgeE:
                case IntelCodeName.IvyBridgeE:
                    pSocketType = IntelSocketType.LGA2011;
                    break;

                case IntelCodeName.Haswell:
                    pSocketType = IntelSocketType.LGA1150;
                    break;
                case IntelCodeName.HaswellE:
                    pSocketType = IntelSocketType.LGA2011_3;
                    break;

                case IntelCodeName.SandyBridge:
                case IntelCodeName.IvyBridge:

                    pSocketType = IntelSocketType.LGA1155;
                    break;

                default:

                    pSocketType = IntelSocketType.Unknown;
                    break;

            }
        }

        /// <summary>
        /// Rebuilds the list with one activation temperature per index 0..CoreCount-1, so
        /// GetCoreTemperature can look it up by the same counter. For example, a raw value of
        /// 0x00640000 gives 0x64, which is 100.
        /// </summary>
        protected void RetriveTccActivationTemperatureFromMSR(ref List<float> pTccActivationTemperatures)
        {

            if (pTccActivationTemperatures.Count > 0)
            {
                pTccActivationTemperatures.Clear();
            }

            for (int i = 0; i < this.CoreCount; ++i)
            {
                ulong rawTccActivationTemperature;
                float tccActivationTemperature;


                MsrModule.ReadMSR(MSR_IA32_TEMPERATURE_TARGET, out rawTccActivationTemperature, i);

                tccActivationTemperature = (uint)((rawTccActivationTemperature >> 16) & 0xFF);
                pTccActivationTemperatures.Add(tccActivationTemperature);

            }
        }

        /// <summary>
        /// Single-value form read on processor 0 only, used for the package temperature.
        /// </summary>
        protected void RetriveTccActivationTemperatureFromMSR(ref float pTccActivationTemperature)
        {
            ulong rawTccActivationTemperature = 0;
            float tccActivationTemperature = 0;

            MsrModule.ReadMSR(MSR_IA32_TEMPERATURE_TARGET, out rawTccActivationTemperature, 0);

            tccActivationTemperature = (uint)((rawTccActivationTemperature >> 16) & 0xFF);
            pTccActivationTemperature = tccActivationTemperature;
        }

        #endregion

        #region Registry Retrieve And Update Methods

        protected void UpdateCodeName4Register(IntelCodeName dieCodeName)
        {
            RegistryKeyHandle regKey = new RegistryKeyHandle();

            regKey.WriteStringValue(RegistryHive.LocalMachine, REG_EASYTUNE_KEY, REG_CPU_NAME,
                                    dieCodeName.ToString());
        }

        #endregion


        #region PowerEnergy Status Private Methods

        /// <summary>
        /// Returns true once the full initialisation has created the MSR table, even if that table
        /// ended up with no entries.
        /// </summary>
        private bool CheckInitInitPowerEnergyStatus()
        {
            return (this.m_energyStatusMsrs != null) ? true : false;
        }

        /// <summary>
        /// Returns true for the six SandyBridge, IvyBridge and Haswell code names, including their
        /// E variants; Unknown and Silvermont give false.
        /// </summary>
        private bool CheckSupport4EnergyStatus(IntelCodeName codeName)
        {
            bool bSupported = false;

            if (codeName == IntelCodeName.Unknown)
            {
                return bSupported;
            }

            switch (codeName)
            {
                case IntelCodeName.SandyBridge:
                case IntelCodeName.IvyBridge:
                case IntelCodeName.Haswell:
                    bSupported = true;
                    break;
                case IntelCodeName.SandyBridgeE:
                case IntelCodeName.IvyBridgeE:
                case IntelCodeName.HaswellE:
                    bSupported = true;
                    break;
                default:
                    {
                        bSupported = false;
                    }
                    break;
            }


            return bSupported;
        }

        /// <summary>
        /// Passing false runs only the support check and the energy unit read, as the constructor
        /// does. Passing true also builds the MSR table and the baseline.
        /// </summary>
        private void InitPowerEnergyStatus(bool bInitEntireMemberVariables)
        {
            if (bInitEntireMemberVariables == true)
            {
                this.InitPowerEnergyStatus4MemberVariables();
            }
            else
            {
                this.InitPowerEnergyStatus4PartialMemberVariables();
            }

        }

        /// <summary>
        /// SupportPowerEnergyStatus here reflects only the code-name check, and the energy unit is
        /// read whether or not the code name is supported.
        /// </summary>
        private void InitPowerEnergyStatus4PartialMemberVariables()
        {

            float energyUnitMultiplier = 0;

            this.SupportPowerEnergyStatus = this.CheckSupport4EnergyStatus(this.DieCodeName);
            //initial unit value
            this.RetrievePowerUnitMultiplier(IntelPackagePowerSkuUnits.Energy, out energyUnitMultiplier);
            this.EnergyUnitMultiplier = energyUnitMultiplier;

        }

        /// <summary>
        /// Returns at once if the table already exists. Otherwise it resets support and the unit,
        /// fills the table for the code name, reads the unit and takes a baseline of counters. The
        /// finally block sets SupportPowerEnergyStatus to true only when the table and baseline are
        /// both non-empty and the unit is positive, so an early return or an exception leaves it
        /// false.
        /// </summary>
        private void InitPowerEnergyStatus4MemberVariables()
        {
            float energyUnitMultiplier = 0;

            if (this.m_energyStatusMsrs != null)
            {
                return;
            }

            this.SupportPowerEnergyStatus = false;
            this.EnergyUnitMultiplier = 0;


            if (this.CheckSupport4EnergyStatus(this.DieCodeName) == false)
            {
                return;
            }

            try
            {
                // The table is created only after the support check passes; from here on,
                // CheckInitInitPowerEnergyStatus reports true even if the table stays empty.
                this.m_energyStatusMsrs = new List<KeyValuePair<IntelEnergySensorTypes, uint>>();
                //<MSR Flag, MSR register number>
                this.InitEnergyStatusMsrTable(this.DieCodeName, ref this.m_energyStatusMsrs);
                if (this.m_energyStatusMsrs.Count == 0)
                {
                    return;
                }

                //initial unit value
                this.RetrievePowerUnitMultiplier(IntelPackagePowerSkuUnits.Energy, out energyUnitMultiplier);
                this.EnergyUnitMultiplier = energyUnitMultiplier;

                //initial for energy counters
                this.m_lastEnergCounters = new List<IntelEnergyCounter>();
                this.RetrieveEnergyCounters(ref this.m_lastEnergCounters);

            }
            catch
            {
                throw;
            }
            finally
            {
                if (this.m_energyStatusMsrs != null && this.m_energyStatusMsrs.Count > 0 &&
                    this.m_lastEnergCounters != null && this.m_lastEnergCounters.Count > 0 &&
                    this.EnergyUnitMultiplier > 0)
                {
                    this.SupportPowerEnergyStatus = true;
                }
            }
        }

        /// <summary>
        /// SandyBridge, IvyBridge and Haswell get four sensors: package, DRAM, cores and graphics.
        /// The E code names get only the package. A null list or an unsupported code name leaves
        /// the list untouched.
        /// </summary>
        private void InitEnergyStatusMsrTable(IntelCodeName codeName,
            ref List<KeyValuePair<IntelEnergySensorTypes, uint>> pEnergyStatusMsrs)
        {
            if (this.CheckSupport4EnergyStatus(codeName) == false)
            {
                return;
            }

            if (pEnergyStatusMsrs == null)
            {
                return;
            }

            if (pEnergyStatusMsrs.Count > 0)
            {
                pEnergyStatusMsrs.Clear();
            }

            switch (codeName)
            {
                case IntelCodeName.SandyBridge:
                case IntelCodeName.IvyBridge:
                case IntelCodeName.Haswell:
                    //Package, DRAM, cores and graphics
                    pEnergyStatusMsrs.Add(
                    new KeyValuePair<IntelEnergySensorTypes, uint>(IntelEnergySensorTypes.CpuPackage, 0x611));
                    pEnergyStatusMsrs.Add(
                        new KeyValuePair<IntelEnergySensorTypes, uint>(IntelEnergySensorTypes.CpuDRAM, 0x619));
                    pEnergyStatusMsrs.Add(
                        new KeyValuePair<IntelEnergySensorTypes, uint>(IntelEnergySensorTypes.CpuCores, 0x639));
                    pEnergyStatusMsrs.Add(
                        new KeyValuePair<IntelEnergySensorTypes, uint>(IntelEnergySensorTypes.CpuGraphics, 0x641));
                    break;
                case IntelCodeName.SandyBridgeE:
                case IntelCodeName.IvyBridgeE:
                    //Package
                    pEnergyStatusMsrs.Add(
                        new KeyValuePair<IntelEnergySensorTypes, uint>(IntelEnergySensorTypes.CpuPackage, 0x611));
                    break;
                case IntelCodeName.HaswellE:
                    //Package
                    pEnergyStatusMsrs.Add(
                        new KeyValuePair<IntelEnergySensorTypes, uint>(IntelEnergySensorTypes.CpuPackage, 0x611));

                    break;

                default:
                    pEnergyStatusMsrs.Add(
                        new KeyValuePair<IntelEnergySensorTypes, uint>(IntelEnergySensorTypes.CpuPackage, 0x611));
                    break;
            }
        }

        /// <summary>
        /// Reads every MSR in the table on processor 0 and stamps each reading with the current UTC
        /// time. An exception ends the loop silently, so the list may hold fewer entries than the
        /// table.
        /// </summary>
        private void RetrieveEnergyCounters(ref List<IntelEnergyCounter> pEnergyCounters)
        {
            ulong rawValue;

            if (this.m_energyStatusMsrs == null || this.m_energyStatusMsrs.Count == 0)
            {
                return;
            }

            if (pEnergyCounters == null)
            {
                return;
            }

            if (pEnergyCounters.Count > 0)
            {
                pEnergyCounters.Clear();
            }

            try
            {
                foreach (KeyValuePair<IntelEnergySensorTypes, uint> value in this.m_energyStatusMsrs)
                {
                    rawValue = 0;
                    MsrModule.ReadMSR(value.Value, out rawValue, 0);

                    pEnergyCounters.Add(new IntelEnergyCounter() { Type = value.Key, DetectTime = DateTime.UtcNow, Value = rawValue });

                }
            }
            catch
            {
                
              
            }
          
        }

        /// <summary>
        /// Reads the unit MSR on processor 0 and turns the selected field n into 1/2^n: energy uses
        /// bits 8–12, time bits 16–24 and power bits 0–8. For example, energy bits holding 14 give
        /// 1/16384, about 0.000061. A failed read or the Unknown type gives 0.
        /// </summary>
        private void RetrievePowerUnitMultiplier(IntelPackagePowerSkuUnits unitType, out float pPowerUnit)
        {
            ulong rawValue = 0;
            float powerUnit = 0;

            pPowerUnit = 0;

            try
            {
                MsrModule.ReadMSR(MSR_PACKAGE_POWER_SKU_UNIT, out rawValue, 0);

                switch (unitType)
                {
                    case IntelPackagePowerSkuUnits.Time:
                        powerUnit = 1f / (1 << (int)((rawValue >> 16) & 0x01FF));
                        break;
                    case IntelPackagePowerSkuUnits.Energy:
                        powerUnit = 1f / (1 << (int)((rawValue >> 8) & 0x1F));
                        break;
                    case IntelPackagePowerSkuUnits.Power:
                        powerUnit = 1f / (1 << (int)(rawValue & 0x01FF));
                        break;
                    case IntelPackagePowerSkuUnits.Unknown:
                        break;
                }
            }
            catch
            {
                powerUnit = 0;
            }

            pPowerUnit = powerUnit;

        }

        /// <summary>
        /// Takes a fresh reading of each counter and, for each sensor also found in the baseline,
        /// divides the scaled counter increase by the seconds since the baseline reading. For
        /// example, an increase of 32768 ticks at 1/16384 over 0.5 s gives 4. The output list is
        /// cleared first, stays empty if the baseline, unit or new reading is missing, and
        /// exceptions are swallowed.
        /// </summary>
        private void RetrieveEnergyConsumption(ref List<IntelEnergyConsumption> pEnergyConsumptions)
        {
            float deltaSeconds = 0;
            int targetCounterIndex = 0;
            float energyUnitMultiplier = 0;
            float overAllEnegryConsumed = 0;

            if (this.m_lastEnergCounters == null || this.m_lastEnergCounters.Count == 0)
            {
                return;
            }

            if (this.EnergyUnitMultiplier == 0)
            {
                return;
            }

            if (pEnergyConsumptions == null)
            {
                return;
            }

            if (pEnergyConsumptions.Count > 0)
            {
                pEnergyConsumptions.Clear();
            }

            energyUnitMultiplier = this.EnergyUnitMultiplier;
            try
            {

                List<IntelEnergyCounter> currentEnergyCounters = new List<IntelEnergyCounter>();
                this.RetrieveEnergyCounters(ref currentEnergyCounters);

                if (currentEnergyCounters.Count == 0)
                {
                    return;
                }

                IntelEnergyCounter lastCounter;
                foreach (IntelEnergyCounter current in currentEnergyCounters)
                {

                    targetCounterIndex = FindData.IndexOf(current.Type, ref this.m_lastEnergCounters);
                    if (targetCounterIndex != -1)
                    {
                        lastCounter = this.m_lastEnergCounters[targetCounterIndex];
                        //calculate the seconds to be delta seconds

                        deltaSeconds = Convert.ToSingle((current.DetectTime - lastCounter.DetectTime).TotalSeconds);
                        // Skips a sensor whose clock did not advance, since dividing by zero
                        // seconds gives no rate; its baseline stays unchanged.
                        if (deltaSeconds <= 0)
                        {
                            continue;
                        }

                        // The difference is cut to 32 bits, so a counter that wrapped past
                        // 0xFFFFFFFF still gives the small forward step. For example, a last value
                        // of 0xFFFFFFF0 and a current value of 0x5 give 0x15.
                        overAllEnegryConsumed = energyUnitMultiplier * (uint)(current.Value - lastCounter.Value) / deltaSeconds;

                        pEnergyConsumptions.Add(new IntelEnergyConsumption()
                        {
                            DetectTime = current.DetectTime,
                            Type = current.Type,
                            EnergyConsumed = overAllEnegryConsumed
                        });

                        // lastCounter is the same object stored in m_lastEnergCounters, so these
                        // assignments move the baseline forward for the next call.
                        lastCounter.DetectTime = current.DetectTime;
                        lastCounter.Value = current.Value;

                    }
                }
            }
            catch
            {
                
               
            }
        }

        #endregion
    }//End Of Class

    /// <summary>
    /// One raw energy-status reading for a sensor, with the UTC time it was taken.
    /// </summary>
    internal class IntelEnergyCounter
    {
        public IntelEnergySensorTypes Type { get; set; }

        public DateTime DetectTime { get; set; }

        public ulong Value { get; set; }
    }


    /// <summary>
    /// One rate for a sensor: the scaled counter increase divided by the elapsed seconds, stamped
    /// with the newer reading's time.
    /// </summary>
    internal class IntelEnergyConsumption
    {
        public IntelEnergySensorTypes Type { get; set; }

        public DateTime DetectTime { get; set; }

        public float EnergyConsumed { get; set; }
    }
}
