/*
 * Finds the ITE hardware monitor chip at construction and later decides which fan tachometer
 * inputs to switch on and how many fans and temperature inputs the board has. SetupFanTachometers
 * first asks EasySmartFanComWrapper for a board group number. A non-zero number selects a fixed
 * per-model table and may also enable smart fan control on the secondary controller. Zero falls
 * back to counting the sensors that HardwareMonitorSmi reports, enabling tachometers by that count
 * and storing the counts through FanRelatedWinRegistry. The public tachometer get and enable
 * methods do nothing until a chip is found and FanCount is non-zero, so SetupFanTachometers must
 * run first.
 */
using System;
using System.Threading;

using Norrano;
using Norrano.EasyFunctions;

using Norrano.EnvironemntControl.Sensor;
using Norrano.EnvironemntControl.HwMonitor;

namespace Norrano.EnvironemntControl.CoolingDevice.Fan
{
    public class FanSwitchControl
    {
        /// <summary>
        /// Six tries with 1000 ms sleeps mean construction can block for about six seconds when no
        /// chip is found, because a sleep follows the last failed try as well.
        /// </summary>
        protected const int VAL_MAX_IT87XXFINDER_RETRY_TIMES = 6;
        protected const int VAL_MAX_IT87XXFINDER_RETRY_WAITTIME = 1000;	// ms
        protected const int VAL_MAX_IT8790FINDER_RETRY_TIMES = 2;

        /// <summary>
        /// Used as the product name when none, or an empty one, is given.
        /// </summary>
        const string REG_SUBKEY_DEFAULT_ROOT_FOLDER = "ThermalConsole";

        /// <summary>
        /// Kept after the search because the secondary controller methods go through the finder,
        /// not the chip object.
        /// </summary>
        private IT87XXFinder m_iteFinder;
        /// <summary>
        /// Stays null when the finder never returns a chip; every method that touches the chip
        /// checks for this.
        /// </summary>
        private IT87XX m_iteMgr;
        private EasySmartFanComWrapper m_ezSmartFanReader;

        public string ProductName { get; protected set; }
        public int FanCount { get; protected set; }
        public int TemperatureInputCount { get; protected set; }
        /// <summary>
        /// Set only on the group number path, and only when a usable chip was found; otherwise it
        /// stays MHID_Unknown.
        /// </summary>
        public MotherboardHealthIdentification HealthId { get; protected set; }

        public FanSwitchControl()
        {
            InitObjects(FanSwitchControl.REG_SUBKEY_DEFAULT_ROOT_FOLDER);
        }

        /// <summary>
        /// ProductName is only stored here. The counts written on the SMI path go to the
        /// ThermalConsole folder whatever name is given.
        /// </summary>
        public FanSwitchControl(string productName)
        {
            string _productName = productName;

            if (string.IsNullOrEmpty(productName))
            {
                _productName = FanSwitchControl.REG_SUBKEY_DEFAULT_ROOT_FOLDER;
            }

            InitObjects(_productName);
        }

        /// <summary>
        /// All three outputs stay false when no chip was found or FanCount is still 0.
        /// </summary>
        public void GetFanTachometerEnableStatus(out bool fanTac1Enable, out bool fanTac2Enable, out bool fanTac3Enable)
        {
            fanTac1Enable = false;
            fanTac2Enable = false;
            fanTac3Enable = false;

            if (m_iteMgr == null)
            {
                return;
            }

            if (this.FanCount == 0)
            {
                return;
            }

            m_iteMgr.GetFanTachometerEnableStatus(out fanTac1Enable, out fanTac2Enable, out fanTac3Enable);
        }

        /// <summary>
        /// Ignored without notice until a chip is found and SetupFanTachometers has set a non-zero
        /// FanCount.
        /// </summary>
        public void EnableFanTachometerEnableStatus(bool fanTac1Enable, bool fanTac2Enable, bool fanTac3Enable)
        {

            if (m_iteMgr == null)
            {
                return;
            }

            if (this.FanCount == 0)
            {
                return;
            }

            m_iteMgr.EnableFanTachometer(fanTac1Enable, fanTac2Enable, fanTac3Enable);
        }

        /// <summary>
        /// Same guards as for the first three tachometers; both outputs stay false when the call is
        /// skipped.
        /// </summary>
        public void GetFanTachometer4And5EnableStatus(out bool fanTac4Enable, out bool fanTac5Enable)
        {
            fanTac4Enable = false;
            fanTac5Enable = false;

            if (m_iteMgr == null)
            {
                return;
            }

            if (this.FanCount == 0)
            {
                return;
            }

            m_iteMgr.GetFanTachometer4And5EnableStatus(out fanTac4Enable, out fanTac5Enable);
        }

        public void EnableFanTachometer4And5(bool fanTac4Enable, bool fanTac5Enable)
        {
            if (m_iteMgr == null)
            {
                return;
            }

            if (this.FanCount == 0)
            {
                return;
            }

            m_iteMgr.EnableFanTachometer4And5(fanTac4Enable, fanTac5Enable);
        }

        /// <summary>
        /// Example: group number 0 leads to the SMI path. With four fan sensors and an IT8728F
        /// chip, tachometers 1 to 4 are switched on, FanCount becomes 4 and the three counts are
        /// written to the registry. On any exception both counts are reset to 0 before it is
        /// rethrown.
        /// </summary>
        public void SetupFanTachometers()
        {
            if (m_ezSmartFanReader == null)
            {
                return;
            }

            int _fanCount = 0;
            int _temperatureInputCount = 0;
            int _fanCountViaSmi = 0;
            int _temperatureInputCountSmi = 0;
            int _voltageInputCountSmi = 0;
            MotherboardHealthIdentification _healthId = MotherboardHealthIdentification.MHID_Unknown;
            UInt32 _healthNumber = 0;

            try
            {
                m_ezSmartFanReader.GetGroupNumber(out _healthNumber);
                // A non-zero number is cast directly to MotherboardHealthIdentification; a value
                // with no matching case in the per-model table yields zero counts.
                if (_healthNumber > 0)
                {
                    _healthId = (MotherboardHealthIdentification)_healthNumber;
                    SetupFanTachometers4GroupNumber(_healthId, ref _fanCount, ref _temperatureInputCount);
                    this.FanCount = _fanCount;
                    this.TemperatureInputCount = _temperatureInputCount;
                    SetupFSPI4SecondaryEnvironmentController(_healthId);
                }
                else
                {
                    RetrieveFanAndTemperatureCountViaSmiCommand(ref _fanCountViaSmi, ref _temperatureInputCountSmi, ref _voltageInputCountSmi);
                    // FanCount must be assigned before SetupFanTachometers4Smi runs, because that
                    // method returns early while this.FanCount is 0.
                    this.FanCount = _fanCountViaSmi;
                    this.TemperatureInputCount = _temperatureInputCountSmi;
                    SetupFanTachometers4Smi(_fanCountViaSmi);

                    // Only this path stores the counts in the registry; the group number path does
                    // not.
                    UpdateFanAndTemperatureInputCount4Smi(_fanCountViaSmi, _temperatureInputCountSmi, _voltageInputCountSmi);
                }
            }
            catch
            {
                this.FanCount = 0;
                this.TemperatureInputCount = 0;
                throw;
            }
        }

        /// <summary>
        /// Depends only on the finder, so it runs even when no chip object was returned.
        /// </summary>
        public void EnableFSPI4SecondaryEnvironmentController()
        {
            if (m_iteFinder == null)
            {
                return;
            }

            m_iteFinder.EnableFSPI4Secondary(true, true);	// BIOS Independance
        }

        /// <summary>
        /// Also depends only on the finder. SetupFSPI4SecondaryEnvironmentController makes the same
        /// finder call for the A-group boards.
        /// </summary>
        public void EnableSmartFanControl4Secondary(bool bEnable)
        {
            if (this.m_iteFinder == null)
            {
                return;
            }

            this.m_iteFinder.EnableSmartFanControl4Secondary(bEnable);
        }


        /// <summary>
        /// The counts start at 0 and HealthId at MHID_Unknown, so the guarded methods do nothing
        /// until SetupFanTachometers runs. A missing chip is not an error here; m_iteMgr simply
        /// stays null.
        /// </summary>
        private void InitObjects(string productName)
        {
            this.FanCount = 0;
            this.TemperatureInputCount = 0;
            this.HealthId = MotherboardHealthIdentification.MHID_Unknown;
            this.ProductName = productName;

            if (m_iteFinder == null)
            {
                m_iteFinder = new IT87XXFinder();
            }

            for (int i = 0; i < VAL_MAX_IT87XXFINDER_RETRY_TIMES; i++)
            {
                this.m_iteFinder.Find(true, out m_iteMgr);
                if (m_iteMgr != null)
                {
                    break;
                }
                Thread.Sleep(FanSwitchControl.VAL_MAX_IT87XXFINDER_RETRY_WAITTIME);
            }

            // The reader is created even when no chip was found, so SetupFanTachometers can still
            // take the SMI path to obtain counts.
            m_ezSmartFanReader = new EasySmartFanComWrapper();
        }

        /// <summary>
        /// A new FanRelatedWinRegistry is built on each call, which also creates the key and
        /// zero-valued entries if they are missing.
        /// </summary>
        private void UpdateFanAndTemperatureInputCount4Smi(int fanCount, int temperatureInputCount, int voltageInputCount)
        {
            FanRelatedWinRegistry regVal = new FanRelatedWinRegistry();

            regVal.WriteFanCount(fanCount);
            regVal.WriteTemperatureInputCount(temperatureInputCount);
            regVal.WriteVoltageInputCount(voltageInputCount);
        }

        /// <summary>
        /// Only IT8620E and IT8728F are configured. Counts 3 and 6 enable tachometers 1 to 3,
        /// counts 4 and 7 enable 1 to 4, count 2 enables 1 and 2, and count 1 enables only
        /// tachometer 1. A count of 5, or any other count, leaves the chip settings unchanged.
        /// </summary>
        private void SetupFanTachometers4Smi(int fanCount)
        {
            if (this.FanCount == 0)
            {
                return;
            }

            if (this.m_iteMgr == null)
            {
                return;
            }

            if (!CheckIteChipSupported(this.m_iteMgr.chip))
            {
                return;
            }


            switch (fanCount)
            {
                case 3:
                case 6:
                    /* Three Fans: SYS1, SYS2 and SYS3*/
                    this.m_iteMgr.EnableFanTachometer(true, true, true);
                    this.m_iteMgr.EnableFanTachometer4And5(false, false);
                    break;
                case 4:
                    /* Four Fans: SYS1, SYS2, SYS3 and SYS4 */
                    this.m_iteMgr.EnableFanTachometer(true, true, true);
                    this.m_iteMgr.EnableFanTachometer4And5(true, false);
                    break;
                case 2:
                    /* Two Fans: SYS1 and SYS2 */
                    this.m_iteMgr.EnableFanTachometer(true, true, false);
                    this.m_iteMgr.EnableFanTachometer4And5(false, false);
                    break;
                case 1:
                    /* One Fan: SYS1 */
                    this.m_iteMgr.EnableFanTachometer(true, false, false);
                    this.m_iteMgr.EnableFanTachometer4And5(false, false);
                    break;
                case 5:
                    break;
                case 7:
                    this.m_iteMgr.EnableFanTachometer(true, true, true);
                    this.m_iteMgr.EnableFanTachometer4And5(true, false);
                    break;
            }


        }

        /// <summary>
        /// Returns true only for IT8620E and IT8728F.
        /// </summary>
        private bool CheckIteChipSupported(Chip chipIdentifier)
        {
            bool findChipFlag = false;

            switch (chipIdentifier)
            {
                case Chip.IT8620E:
                case Chip.IT8728F:
                    findChipFlag = true;
                    break;
                default:
                    findChipFlag = false;
                    break;
            }

            return findChipFlag;
        }

        /// <summary>
        /// Reads the group number itself and writes any read failure to the console instead of
        /// rethrowing. When the number is 0, both outputs are left as the caller passed them.
        /// </summary>
        private void SetupFanTachometers4GroupNumber(ref int pFanCount, ref int pTemperatureInputCount)
        {
            UInt32 _healthNumber = 0;
            MotherboardHealthIdentification _healthId = MotherboardHealthIdentification.MHID_Unknown;

            try
            {
                if (m_ezSmartFanReader == null)
                {
                    m_ezSmartFanReader = new EasySmartFanComWrapper();
                }
                m_ezSmartFanReader.GetGroupNumber(out _healthNumber);
            }
            catch (Exception ex)
            {
                Console.WriteLine("[{0}] Error: {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message);
            }

            if (_healthNumber == 0)
            {
                return;
            }

            _healthId = (MotherboardHealthIdentification)_healthNumber;
            SetupFanTachometers4GroupNumber(_healthId, ref pFanCount, ref pTemperatureInputCount);
        }

        /// <summary>
        /// Returns with the outputs untouched when no chip was found or the chip is IT8790F or
        /// unknown; past that point both outputs are reset to 0. An IT8620E is used as IT8620 and
        /// any other chip as IT8728; if that cast does not match, the chosen case breaks with zero
        /// counts. Example: MHID_C001 on an IT8620E switches on tachometers 1 to 4 and reports 4
        /// fans and 2 temperature inputs, while MHID_A001 reports 3 temperature inputs.
        /// </summary>
        private void SetupFanTachometers4GroupNumber(MotherboardHealthIdentification healthNumber, ref int pFanCount, ref int pTemperatureInputCount)
        {
            IT8728 it8728 = null;
            IT8620 it8620 = null;


            if (m_iteMgr == null)
            {
                return;
            }

            if (m_iteMgr.chip == Chip.IT8790F ||
                m_iteMgr.chip == Chip.Unknown)
            {
                return;
            }

            // HealthId is recorded even when the model then has no matching case or a mismatched
            // chip.
            this.HealthId = healthNumber;

            if (m_iteMgr.chip == Chip.IT8620E)
            {
                it8620 = m_iteMgr as IT8620;
            }
            else
            {
                it8728 = m_iteMgr as IT8728;
            }

            pFanCount = 0;
            pTemperatureInputCount = 0;

            switch (healthNumber)
            {
                case MotherboardHealthIdentification.MHID_A001:
                case MotherboardHealthIdentification.MHID_C001:
                    if (it8620 == null)
                    {
                        break;
                    }

                    it8620.EnableFanTachometer(true, true, true);
                    it8620.EnableFanTachometer4And5(true, false);
                    pFanCount = 4;  // SYSTEM FAN 1/ SYSTEM FAN 2/ SYSTEM FAN 3/ CPU FAN
                    pTemperatureInputCount = (healthNumber == MotherboardHealthIdentification.MHID_C001) ? 2 : 3;   // MB Temperature / CPU Temperature / SYSTEM Temperature
                    break;
                case MotherboardHealthIdentification.MHID_A002:
                case MotherboardHealthIdentification.MHID_C002:
                    if (it8620 == null)
                    {
                        break;
                    }

                    it8620.EnableFanTachometer(true, true, true);
                    it8620.EnableFanTachometer4And5(false, false);
                    pFanCount = 3;  // SYSTEM FAN 1/ SYSTEM FAN 2/ SYSTEM FAN 3
                    pTemperatureInputCount = healthNumber == MotherboardHealthIdentification.MHID_C002 ? 2 : 3;   // MB Temperature / CPU Temperature / SYSTEM Temperature
                    break;
                case MotherboardHealthIdentification.MHID_A003:
                case MotherboardHealthIdentification.MHID_C003:
                    if (it8620 == null)
                    {
                        break;
                    }

                    it8620.EnableFanTachometer(true, true, false);
                    it8620.EnableFanTachometer4And5(false, false);
                    pFanCount = 2;  // SYSTEM FAN 1/ SYSTEM FAN 2
                    pTemperatureInputCount = 2;     // CPU Temperature / SYSTEM Temperature
                    break;
                // The B group is the only one that also enables tachometer 5, giving five fans.
                case MotherboardHealthIdentification.MHID_B001:
                case MotherboardHealthIdentification.MHID_B002:
                case MotherboardHealthIdentification.MHID_B003:
                    if (it8620 == null)
                    {
                        break;
                    }

                    it8620.EnableFanTachometer(true, true, true);
                    it8620.EnableFanTachometer4And5(true, true);
                    pFanCount = 5;
                    pTemperatureInputCount = healthNumber == MotherboardHealthIdentification.MHID_B003 ? 2 : 3;
                    break;
                // D001 is the only model handled through the IT8728 object.
                case MotherboardHealthIdentification.MHID_D001:
                    if (it8728 == null)
                    {
                        break;
                    }

                    it8728.EnableFanTachometer(true, true, true);
                    it8728.EnableFanTachometer4And5(true, false);
                    pFanCount = 4;  // SYSTEM FAN 1/ SYSTEM FAN 2/ SYSTEM FAN 3/ CPU FAN
                    pTemperatureInputCount = 2;     // Motherboard Temperature / CPU Temperature
                    break;
                default:
                    pFanCount = 0;
                    pTemperatureInputCount = 0;
                    break;
            }
        }

        /// <summary>
        /// Only A001 to A003 enable smart fan control on the secondary controller; every other
        /// model leaves it as it is.
        /// </summary>
        private void SetupFSPI4SecondaryEnvironmentController(MotherboardHealthIdentification healthNumber)
        {
            if (m_iteFinder == null)
            {
                return;
            }

            switch (healthNumber)
            {
                case MotherboardHealthIdentification.MHID_A001:
                case MotherboardHealthIdentification.MHID_A002:
                case MotherboardHealthIdentification.MHID_A003:
                    m_iteFinder.EnableSmartFanControl4Secondary(true);
                    break;
            }
        }

        /// <summary>
        /// Counts each monitored item by sensor type in a single pass. All three outputs are 0 when
        /// the SMI interface reports itself unsupported. Example: two fans, three temperatures and
        /// five voltages give 2, 3 and 5.
        /// </summary>
        private void RetrieveFanAndTemperatureCountViaSmiCommand(ref int pFanCount, ref int pTemperatureInputCount, ref int pVoltageInputCount)
        {
            pFanCount = 0;
            pTemperatureInputCount = 0;
            pVoltageInputCount = 0;

            HardwareMonitoredDataCollection _hwDatas = new HardwareMonitoredDataCollection();
            HardwareMonitorSmi _hwSmi = new HardwareMonitorSmi();

            if (!_hwSmi.Supported)
            {
                return;
            }

            _hwSmi.GetCurrentMonitoredData(ref _hwDatas, false);

            foreach (HardwareMonitoredData _hwData in _hwDatas)
            {
                if (_hwData.Type == SensorTypes.Fan)
                {
                    pFanCount++;
                }
                if (_hwData.Type == SensorTypes.Temperature)
                {
                    pTemperatureInputCount ++;
                }
                if (_hwData.Type == SensorTypes.Voltage)
                {
                    pVoltageInputCount ++;
                }
            }
        }

        /// <summary>
        /// Requests only fan readings and uses how many come back; the result is 0 when SMI is
        /// unsupported or nothing is returned.
        /// </summary>
        private void RetrieveFanCountViaSmiCommand(ref int pFanCount)
        {
            pFanCount = 0;

            HardwareMonitoredDataCollection _hwDatas = new HardwareMonitoredDataCollection();
            HardwareMonitorSmi _hwSmi = new HardwareMonitorSmi();

            if (!_hwSmi.Supported)
            {
                return;
            }

            _hwSmi.GetCurrentMonitoredData(SensorTypes.Fan, ref _hwDatas);

            if (_hwDatas.Count > 0)
            {
                pFanCount = _hwDatas.Count;
            }
        }

        /// <summary>
        /// Requests only temperature readings and uses how many come back; the result is 0 when SMI
        /// is unsupported or nothing is returned.
        /// </summary>
        private void RetrieveTemperatureInputCountViaSmiCommand(ref int pTemperatureInputCount)
        {
            pTemperatureInputCount = 0;

            HardwareMonitoredDataCollection _hwDatas = new HardwareMonitoredDataCollection();
            HardwareMonitorSmi _hwSmi = new HardwareMonitorSmi();

            if (!_hwSmi.Supported)
            {
                return;
            }

            _hwSmi.GetCurrentMonitoredData(SensorTypes.Temperature, ref _hwDatas);

            if (_hwDatas.Count > 0)
            {
                pTemperatureInputCount = _hwDatas.Count;
            }
        }
    }
}
