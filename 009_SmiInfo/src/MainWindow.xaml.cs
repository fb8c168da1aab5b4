/*
 * Performs a one-time start-up sequence inside the window constructor and then closes the window.
 * Three separate try blocks run in order: register a run-once entry, reapply tuning settings, then
 * start the background service. A failure in one block is written to the console and the next
 * block still runs. The tuning block first creates the shared manager fields through
 * UpdateSmiDataFile, InitialObj and UpdateQuickBoostData, so those calls must come before any
 * helper that reads the fields. A stored AutoOverclockState acts as a marker around profile
 * loading and boost changes, and that work runs only while the marker reads None.
 */
using Norrano.EasyTune.AutoTuning;
using Norrano.EasyTune.Common;
using Norrano.EasyTune.DataStructure;
using Norrano.EnvironemntControl.EasyFunctions;
using Norrano.EasyTune.Overclock;
using Norrano.EasyTune.Overclock.QuickBoost;
using Norrano.EasyTune.Preferences;
using Norrano.EasyTune.Service;
using Norrano.NativeAPI;
using Norrano.SystemManagement;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows;

namespace SmiInfo
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        #region Data Members
        private const string STR_REG_VALUENAME_PROJECT = "EasyTune";
        /// <summary>
        /// Only Write4RegRunOnce uses this name; the constructor registers etro.exe under the same
        /// value name instead.
        /// </summary>
        private const string STR_RUNONCETASK_FILENAME = "RunOnceTask.exe";
        /// <summary>
        /// CheckZSeriesChipsets compares the 32-bit value it reads back against these two IDs; any
        /// other non-zero value means no match.
        /// </summary>
        private const uint VAL_Z97SERIES = 0x8cc48086;
        private const uint VAL_Z87SERIES = 0x8c448086;

        /// <summary>
        /// UpdateQuickBoostData builds this from m_overclockMgr, and it stays null until then; the
        /// constructor and RetrieveVCore read the boost state and per-level frequencies from it.
        /// </summary>
        private RegQuickBoost regqb;
        // ----- ----- ----- ----- ----- ----- ----- ----- ----- -----

        protected float voltage_precision = 1024;
        // voltage_vcore_base: unit in Voltage = (PRECISION)
        // "1.1V" / 1024 * 1024 = 1.1
        protected float voltage_vcore_base = ((float)1.1);
        // voltage_vcore_increament: unit in Voltage
        // "0.025" / 1024 * 1024 = 0.025 (25mV)
        protected float voltage_vcore_increament = ((float)0.025);

        #endregion Data Members

        #region Non-UI Memebers
        // ----- ----- ----- ----- ----- ----- ----- ----- ----- -----
        OverclockControl m_overclockMgr;
        /// <summary>
        /// The voltage methods read and write voltage data through this; m_overclockMgr supplies
        /// the IsPentiumK and IsAutoQuickBoost flags and handles profiles.
        /// </summary>
        OverclockControlEx m_ocMgr;
        PreferencesControl prefMgr;
        /// <summary>
        /// Whichever of UpdateSmiDataFile or InitialObj runs first creates this; the constructor
        /// calls UpdateSmiDataFile first, and InitialObj then keeps that instance.
        /// </summary>
        EasyTableControl ezTableMgr;
        /// <summary>
        /// Each voltage method replaces this with a new converter when it starts.
        /// </summary>
        TuningConfigDataConverter m_tcdConverter;
        /// <summary>
        /// AutoLoadProfile and AutoAdjustQuickBoost read and write this marker; each acts only when
        /// it reads None, writes its own state while working, and writes None at the end.
        /// </summary>
        AutoOverclockStatus ocInfo;
        QuickBoostControl m_quickBoostMgr;
        /// <summary>
        /// Only AutoAdjustQuickBoost_OCP assigns this, and it creates a new instance on every call.
        /// </summary>
        PowerProtectionControl m_powerControl;
        // ----- ----- ----- ----- ----- ----- ----- ----- ----- -----
        protected List<TuningConfigData> m_ezSetupDatas;
        #endregion
        public MainWindow()
        {
            InitializeComponent();
            #region Write Register to RunOnce mechanism as an Backup Method
            {
                // AppRunOnce registers etro.exe from the executable's folder under
                // STR_REG_VALUENAME_PROJECT; workDir.Change2ExeDirectory is called before the path
                // is built from workDir.ExeDirectory, and errors are only logged.
                try
                {
                    string pathName;
                    Norrano.SystemManagement.AppRunOnce objRunOnce;
                    WorkingDirectory workDir = new WorkingDirectory(false);
                    workDir.Change2ExeDirectory();
                    pathName = Path.Combine(workDir.ExeDirectory, "etro.exe");
                    objRunOnce = new Norrano.SystemManagement.AppRunOnce();
                    objRunOnce.Write(STR_REG_VALUENAME_PROJECT, pathName);
                }
                catch (Exception Ex)
                {
                    Console.WriteLine(Ex);
                }
            }
            #endregion
            #region For <KTPWR-14>Voltage Control for Pentium K model + <KTPWR-18>Quick Boost
            {
                try
                {
                    bool blIsZSeriesChipset = false;
                    // currentLevel keeps NORMAL unless regqb reports boost enabled or
                    // IsAutoQuickBoost is set; with NORMAL, both AdjustVoltageForPentiumK and
                    // AutoAdjustQuickBoost return at once and change nothing.
                    QUICK_BOOST_LEVEL currentLevel = QUICK_BOOST_LEVEL.NORMAL;  // default value without Enable Quick Boost
                    // UpdateSmiDataFile rethrows on failure, which skips the rest of this block
                    // before InitialObj runs.
                    UpdateSmiDataFile();
                    InitialObj();

                    blIsZSeriesChipset = CheckZSeriesChipsets();

                    // This must come after InitialObj, because RegQuickBoost is built from
                    // m_overclockMgr, and before the regqb checks below.
                    UpdateQuickBoostData();
                    // When this preference is set, the saved profile is reapplied and the boost
                    // and voltage steps below are skipped; the two paths never both run.
                    if (prefMgr.IsOverclockConfigAlwaysRunAfterReboot())
                    {
                        AutoLoadProfile();
                    }
                    else
                    {
                        if (regqb.IsEnableQuickBoost() || m_overclockMgr.IsAutoQuickBoost)
                        {
                            regqb.GetCurrentLevel(out currentLevel);
                        }

                        // For PentiumK
                        if (m_overclockMgr.IsPentiumK)
                        {
                            // The voltage change needs both IsPentiumK and a matching chipset; the
                            // chipset was read earlier on either path.
                            if (blIsZSeriesChipset)
                            {
                                AdjustVoltageForPentiumK(currentLevel);
                            }
                        }
                        if (m_overclockMgr.IsAutoQuickBoost)
                        {
                            // Auto boost needs both IsAutoQuickBoost and
                            // QuickBoostControl.IsSupport; AutoAdjustQuickBoost rethrows, so its
                            // failures end up in the catch below.
                            if (m_quickBoostMgr.IsSupport)
                            {
                                AutoAdjustQuickBoost(currentLevel);
                            }
                        }
                    }
                }
                catch (Exception Ex)
                {
                    // An exception from any helper above ends this block here and is written to
                    // the console; the service section still runs.
                    Console.WriteLine(Ex);
                }
            }
            #endregion
            #region Start OC Service
            {
                try
                {
                    EasyTuneService ezService = new EasyTuneService();
                    // The service is started only when it is installed and exactly Stopped; a
                    // running, paused or pending service is left alone, and a failed Start is only
                    // logged.
                    if ((ezService != null) && (ezService.IsInstall()))
                    {
                        if (ezService.Status == System.ServiceProcess.ServiceControllerStatus.Stopped)
                        {
                            ezService.Start();
                        }
                    }
                }
                catch (Exception Ex)
                {
                    Console.WriteLine(Ex);
                }
            }
            #endregion
            // All three sections have finished synchronously by this point, so the window closes
            // before it is ever shown.
            this.Close();
        }
        #region Sub Program 
        /// <summary>
        /// Sets the process current directory to newWorkDirectory. An empty string is ignored, and
        /// a null one throws on Length. A path equal to the current one, ignoring case, is not set
        /// again.
        /// </summary>
        private void ChangeWorkDirectory(string newWorkDirectory)
        {
            string oldWorkDirectory;

            if (newWorkDirectory.Length == 0) {
                return;
            }
            oldWorkDirectory = System.IO.Directory.GetCurrentDirectory();
            if (String.Compare(oldWorkDirectory, newWorkDirectory, true) == 0) {
                return;
            }
            System.IO.Directory.SetCurrentDirectory(newWorkDirectory);
        }
        /// <summary>
        /// Overwrites pWorkDirectory with the folder of the executing assembly's file; if that
        /// folder name is empty, the caller's value is kept, so pass in a fallback.
        /// </summary>
        private void RetrieveWorkDirectory(ref string pWorkDirectory)
        {
            string currentDir = string.Empty;
            string exeDir = string.Empty;
            string executingAssemblyLocation = string.Empty;

            currentDir = Directory.GetCurrentDirectory();
            executingAssemblyLocation = System.Reflection.Assembly.GetExecutingAssembly().Location;
            exeDir = Path.GetDirectoryName(executingAssemblyLocation); 
            if (exeDir.Length > 0)
            {
                pWorkDirectory = exeDir;
            }
        }
        /// <summary>
        /// Registers RunOnceTask.exe inside workDirectory under STR_REG_VALUENAME_PROJECT; an empty
        /// directory writes nothing, and errors are logged and swallowed rather than rethrown.
        /// </summary>
        private void Write4RegRunOnce(string workDirectory)
        {
            if (workDirectory.Length == 0)
            {
                return;
            }
            try
            {
                string pathName;
                Norrano.SystemManagement.AppRunOnce objRunOnce = new Norrano.SystemManagement.AppRunOnce();
                pathName = Path.Combine(workDirectory, STR_RUNONCETASK_FILENAME);
                objRunOnce.Write(STR_REG_VALUENAME_PROJECT, pathName);
            }
            catch (Exception Ex)
            {
                Console.WriteLine(Ex.Message);
            }
        }

        /// <summary>
        /// Creates ezTableMgr on first use and asks it to refresh its data file; exceptions are
        /// logged and rethrown, so the caller stops before InitialObj.
        /// </summary>
        private void UpdateSmiDataFile()
        {
            try
            {
                if (ezTableMgr == null) ezTableMgr = new EasyTableControl();
                ezTableMgr.UpdateSmiDataFile();
            }
            catch (Exception Ex)
            {
                Console.WriteLine(Ex.Message);
                throw;
            }
        }
        /// <summary>
        /// Replaces regqb with a new RegQuickBoost tied to m_overclockMgr and calls
        /// EstermateAllFrequency, so the per-level frequencies exist before RetrieveVCore calls
        /// GetFrequency.
        /// </summary>
        private void UpdateQuickBoostData()
        {
            //----- ----- ----- ----- ----- ----- ----- ----- ----- -----
            regqb = new RegQuickBoost(m_overclockMgr);
            regqb.EstermateAllFrequency();
        }

        /// <summary>
        /// Reapplies the overclock profile whose path ocInfo stores. It works only when the marker
        /// reads None: it writes AutoTuning, loads and applies the profile, then writes None. If
        /// the marker already holds another state, the profile is skipped and the marker is reset
        /// to None. There is no catch here, so an exception after AutoTuning is written leaves that
        /// state stored and reaches the constructor.
        /// </summary>
        private void AutoLoadProfile()
        {
            string strProfilePath;
            AutoOverclockState state = AutoOverclockState.None;
            state = ocInfo.Read();
            if (state == AutoOverclockState.None)
            {
                ocInfo.Write(AutoOverclockState.AutoTuning);

                strProfilePath = string.Empty;
                ocInfo.ReadOCProfilePath(ref strProfilePath);
                
                // An empty stored path means there is no profile, so only the marker is reset.
                if (strProfilePath != string.Empty)
                {
                    List<SaveTunningConfigData> autoTCDsFromProfile = new List<SaveTunningConfigData>();
                    List<SaveTunningConfigData> ownerTCDsFromProfile = new List<SaveTunningConfigData>();
                    List<SaveTunningConfigData> currentOwnerTCDs = new List<SaveTunningConfigData>();
                    List<SaveTunningConfigData> eztButtonTCDsFromProfile = new List<SaveTunningConfigData>();
                    List<SaveTunningConfigData> firstEzTunerTCDsFromProfile = new List<SaveTunningConfigData>();
                    bool blWillCheckWholeSystemIsStable = false;
                    // ReadDataFromProfile fills five lists from the profile file; SetData takes
                    // them in a different parameter order, with eztButtonTCDsFromProfile first and
                    // autoTCDsFromProfile second.
                    m_overclockMgr.ReadDataFromProfile(strProfilePath,
                                                       ref autoTCDsFromProfile,
                                                       ref ownerTCDsFromProfile,
                                                       ref currentOwnerTCDs,
                                                       ref eztButtonTCDsFromProfile,
                                                       ref firstEzTunerTCDsFromProfile);
                    
                    // Entries with ApplicationId 9 are taken out of the owner list before it is
                    // passed to SetData.
                    for (int i = 0; i < ownerTCDsFromProfile.Count; ++i)
                    {
                        if (ownerTCDsFromProfile[i].ApplicationId == 9)
                        { ownerTCDsFromProfile.Remove(ownerTCDsFromProfile[i]); --i; }
                    }
                    // blWillCheckWholeSystemIsStable starts false and is passed by ref; its value
                    // after the call is not used here.
                    m_overclockMgr.SetData(ref eztButtonTCDsFromProfile, ref autoTCDsFromProfile, ref ownerTCDsFromProfile, ref currentOwnerTCDs, ref firstEzTunerTCDsFromProfile, ref blWillCheckWholeSystemIsStable);
                }
            }
            ocInfo.Write(AutoOverclockState.None);
        }

        /// <summary>
        /// Rewrites voltages in two passes for any level except HIGH, MINI and NORMAL. Pass one
        /// resets 0x1103, and 0x1105 unless TURBO, to their defaults and makes them editable, locks
        /// 0x1102 and 0x1104, then saves. Pass two locks the reset items, sets 0x1102 and 0x1104 to
        /// index 1176, then saves again. On TURBO, 0x1104 and 0x1105 are untouched in both passes.
        /// Exceptions are logged and rethrown.
        /// </summary>
        private void AdjustVoltageForPentiumK(QUICK_BOOST_LEVEL pLevel)
        {
            if (pLevel == QUICK_BOOST_LEVEL.HIGH || pLevel == QUICK_BOOST_LEVEL.MINI || pLevel == QUICK_BOOST_LEVEL.NORMAL)
            {
                return;
            }

            List<TuningConfigData> tcdVoltageControlList = new List<TuningConfigData>();
            ControlConfigDataCollection ccds = new ControlConfigDataCollection();
            List<SaveTunningConfigData> STCDs = new List<SaveTunningConfigData>();

            try
            {
                // Both loops index ccds and tcdVoltageControlList by the same i, so they rely on
                // ToControlConfigData producing one control entry per voltage entry, in the same
                // order.
                this.m_tcdConverter = new TuningConfigDataConverter();
                this.m_ocMgr.GetVoltageData(ref tcdVoltageControlList);
                //---
                if (tcdVoltageControlList.Count > 0)
                {
                    this.m_tcdConverter.ToControlConfigData(ref tcdVoltageControlList, ref ccds);
                }
                //---
                if (tcdVoltageControlList.Count == 0) { return; }
                // Without voltage data or converted controls, nothing is written.
                if (ccds == null || ccds.Count == 0) { return; }

                //---

                for (int i = 0; i < ccds.Count; ++i)
                {
                    //config code 0X1102
                    if (tcdVoltageControlList[i].ApplicationId == 0x1102)
                    {
                        ccds[i].IsEditable = false;
                    }
                    //config code 0X1104
                    if (tcdVoltageControlList[i].ApplicationId == 0x1104 && pLevel != QUICK_BOOST_LEVEL.TURBO)
                    {
                        ccds[i].IsEditable = false;
                    }
                    //config code 0X1103
                    if (tcdVoltageControlList[i].ApplicationId == 0x1103)
                    {
                        ccds[i].CurrentIndex = ccds[i].DefaultIndex;
                        ccds[i].IsEditable = true;
                    }
                    //config code 0X1105
                    if (tcdVoltageControlList[i].ApplicationId == 0x1105 && pLevel != QUICK_BOOST_LEVEL.TURBO)
                    {
                        ccds[i].CurrentIndex = ccds[i].DefaultIndex;
                        ccds[i].IsEditable = true;
                    }
                }

                // The first save commits the defaults of the unlocked items before the second pass
                // changes which items are editable.
                this.m_tcdConverter.ToSaveTunningConfigData(ref tcdVoltageControlList, ref ccds, ref STCDs);
                if (STCDs.Count == 0) { return; }
                this.m_ocMgr.SetVoltageData(ref STCDs);

                //---

                for (int i = 0; i < ccds.Count; ++i)
                {
                    //config code 0X1103 -> Disable Editable
                    if (tcdVoltageControlList[i].ApplicationId == 0x1103)
                    {
                        ccds[i].IsEditable = false;
                    }
                    //config code 0X1105 -> Disable Editable
                    if (tcdVoltageControlList[i].ApplicationId == 0x1105 && pLevel != QUICK_BOOST_LEVEL.TURBO)
                    {
                        ccds[i].IsEditable = false;
                    }
                    //config code 0X1102, Index = 1176
                    if (tcdVoltageControlList[i].ApplicationId == 0x1102)
                    {
                        ccds[i].CurrentIndex = 1176;
                        ccds[i].IsEditable = true;
                    }
                    //config code 0X1104, Index = 1176
                    if (tcdVoltageControlList[i].ApplicationId == 0x1104 && pLevel != QUICK_BOOST_LEVEL.TURBO)
                    {
                        ccds[i].CurrentIndex = 1176;
                        ccds[i].IsEditable = true;
                    }
                }

                //save STCDs
                this.m_tcdConverter.ToSaveTunningConfigData(ref tcdVoltageControlList, ref ccds, ref STCDs);
                if (STCDs.Count == 0) { return; }
                // The second save writes the 1176 indices; an empty STCDs list at either save ends
                // the method with nothing more written.
                this.m_ocMgr.SetVoltageData(ref STCDs);
            }
            catch (Exception Ex)
            {
                Console.WriteLine(Ex.Message);
                throw;
            }
        }
        /// <summary>
        /// Runs the frequency and GPU boost steps for any level except HIGH and NORMAL, so MINI is
        /// included. The ocInfo marker guards the steps: only when it reads None is AutoQuickBoost
        /// written and the steps run. None is written afterwards unless a step throws; in that case
        /// the exception is rethrown and the marker still reads AutoQuickBoost.
        /// </summary>
        private void AutoAdjustQuickBoost(QUICK_BOOST_LEVEL pLevel)
        {
            if (pLevel == QUICK_BOOST_LEVEL.HIGH || pLevel == QUICK_BOOST_LEVEL.NORMAL)
            {
                return;
            }
            try
            {
                AutoOverclockState state = AutoOverclockState.None;
                state = ocInfo.Read();
                if (state == AutoOverclockState.None)
                {
                    ocInfo.Write(AutoOverclockState.AutoQuickBoost);
                    AutoAdjustQuickBoost_Frequency(pLevel);
                    AutoAdjustQuickBoost_GPU(pLevel);
                }
                ocInfo.Write(AutoOverclockState.None);
            }
            catch (Exception Ex)
            {
                Console.WriteLine(Ex.Message);
                throw;
            }
        }
        private void AutoAdjustQuickBoost_GPU(QUICK_BOOST_LEVEL pLevel)
        {
        }

        /// <summary>
        /// Applies the level at once through SetLevel_RealTime; failures are logged and rethrown to
        /// AutoAdjustQuickBoost.
        /// </summary>
        private void AutoAdjustQuickBoost_Frequency(QUICK_BOOST_LEVEL pLevel)
        { 
            try
            {
                m_quickBoostMgr.SetLevel_RealTime(pLevel);
            }
            catch (Exception Ex)
            {
                Console.WriteLine(Ex.Message);
                throw;
            }
        }
        /// <summary>
        /// For any level but MINI, moves the power-control item with ApplicationId 34 to its
        /// highest range index; for example, an entry with 5 ValueRanges gets CurrentIndex 4.
        /// newOcpIndex counts entries up to the first match, so it relies on the converted controls
        /// keeping input order. With no match, nothing changes, but the data is still saved back.
        /// </summary>
        void AutoAdjustQuickBoost_OCP(QUICK_BOOST_LEVEL pLevel)
        {
            if (pLevel == QUICK_BOOST_LEVEL.MINI)
            {
                return;
            }
            m_powerControl = new PowerProtectionControl();

            int newOcpIndex = 0;
            TuningConfigDataConverter converter = new TuningConfigDataConverter();
            List<TuningConfigData> tcdVoltageControlList = new List<TuningConfigData>(); // cfg format
            ControlConfigDataCollection ctrlCfgs = new ControlConfigDataCollection();    // ee format
            List<SaveTunningConfigData> STCDs = new List<SaveTunningConfigData>();       // ee format

            // The loop edits CurrentIndex on the converted controls; ToSaveTunningConfigData turns
            // them back into the list passed to SetData.
            m_powerControl.GetData(VoltageControlTypes.PowerControl, ref tcdVoltageControlList);
            converter.ToControlConfigData(ref tcdVoltageControlList, ref ctrlCfgs);
            foreach (TuningConfigData data in tcdVoltageControlList)
            {
                if (data.ApplicationId == 34 && data.ValueRanges.Count > 0)
                {
                    ctrlCfgs[newOcpIndex].CurrentIndex = data.ValueRanges.Count - 1; 
                    break;
                }
                newOcpIndex++;
            }
            converter.ToSaveTunningConfigData(ref tcdVoltageControlList, ref ctrlCfgs, ref STCDs);
            m_powerControl.SetData(VoltageControlTypes.PowerControl, ref STCDs);
        }
        /// <summary>
        /// Derives a Vcore index from the default CPU multiplier and the level. Levels at or below
        /// HIGH in enum order give 0. Otherwise the multiplier is (DefaultValue + 2 × steps above
        /// HIGH) / 10, minus 3.7, rounded to 0.1 steps. Each step adds 0.025 V to the 1.1 V base,
        /// and the total is scaled by 1024. Example: DefaultValue 35 two steps above HIGH gives
        /// 3.9, then 0.2, then 2 steps, and (1.1 + 0.05) × 1024 = 1177.6 truncates to 1177.
        /// </summary>
        void RetrieveNewVCore(QUICK_BOOST_LEVEL pLevel, out int newIndex)
        {
            if (( int)pLevel<= (int)QUICK_BOOST_LEVEL.HIGH)
            {
                newIndex = 0;
                return;
            }

            float sourceCPUMultiplier = 0.0f;
            float minCPUMultiplier = (float)3.7;
            double checkPoint = 1;
            List<TuningConfigData> cpuMultiplierData = new List<TuningConfigData>();

            // Only the first entry's DefaultValue is used, so this list must hold at least one
            // entry.
            m_overclockMgr.GetData(OVERCLOCK_CONTROL_TYPE.MULTIPLIER_CONTROL, ref cpuMultiplierData);

            sourceCPUMultiplier = ((((long)cpuMultiplierData[0].DefaultValue)
                                    + (((int)pLevel - (int)QUICK_BOOST_LEVEL.HIGH) * 2)) / 10f);

            sourceCPUMultiplier -= minCPUMultiplier;

            checkPoint = Math.Round((sourceCPUMultiplier / 0.1));

            newIndex = (int)((voltage_vcore_base + (checkPoint) * voltage_vcore_increament) * voltage_precision);
        }
        /// <summary>
        /// Reports whether the boost voltage change is needed. It returns true when item 0x1100's
        /// CurrentValue is below the index from RetrieveVCore, or when item 0x1101 is editable.
        /// MINI, empty voltage data or no converted controls give false. It only reads and never
        /// saves.
        /// </summary>
        bool CheckQuickBoost_CPUVoltage(QUICK_BOOST_LEVEL pLevel)
        {
            if (pLevel == QUICK_BOOST_LEVEL.MINI)
            {
                return false;
            }

            List<TuningConfigData> tcdVoltageControlList = new List<TuningConfigData>();
            ControlConfigDataCollection ccds = new ControlConfigDataCollection();
            List<SaveTunningConfigData> STCDs = new List<SaveTunningConfigData>();

            try
            {
                bool result = false;
                this.m_tcdConverter = new TuningConfigDataConverter();
                this.m_ocMgr.GetVoltageData(ref tcdVoltageControlList);
                //---
                if (tcdVoltageControlList.Count > 0)
                {
                    this.m_tcdConverter.ToControlConfigData(ref tcdVoltageControlList, ref ccds);
                }
                //---
                if (tcdVoltageControlList.Count == 0) { return result; }
                if (ccds == null || ccds.Count == 0) { return result; }

                bool flag1 = false;

                int voltageIndex = 0;
                // RetrieveVCore reads from regqb, so UpdateQuickBoostData must have run; the index
                // is computed once, before the loop.
                RetrieveVCore(pLevel, out voltageIndex);

                for(int i =0;i<ccds.Count;++i)
                {
                    //config code 0X1100
                    if (tcdVoltageControlList[i].ApplicationId == 0x1100)
                    {
                        if ((long)tcdVoltageControlList[i].CurrentValue < voltageIndex)
                        {
                            flag1 = true;                            
                        }
                    }
                    // config code 0X1101
                    if (tcdVoltageControlList[i].ApplicationId == 0x1101)
                    {
                        if (tcdVoltageControlList[i].IsEditable)
                        {
                            flag1 = true;
                        }
                    }
                }

                if (flag1)
                {
                    result = true;
                }

                return result;
            }
            catch (Exception Ex)
            {
                Console.WriteLine(Ex.Message);
                throw;
            }
        }
        /// <summary>
        /// Sets up boost voltages in two passes for any level but MINI. Pass one resets 0x1101,
        /// 0x1103 and 0x1105 to their defaults and makes them editable, locks 0x1100, 0x1102 and
        /// 0x1104, then saves. Pass two locks the first group, sets 0x1102 and 0x1104 to index 0,
        /// and sets 0x1100 to the index from RetrieveVCore. It also moves item 93 one above its
        /// default without touching its editable flag, then saves again.
        /// </summary>
        void AutoAdjustQuickBoost_Voltage(QUICK_BOOST_LEVEL pLevel)
        {
            if (pLevel == QUICK_BOOST_LEVEL.MINI)
            {
                return;
            }

            List<TuningConfigData> tcdVoltageControlList = new List<TuningConfigData>();
            ControlConfigDataCollection ccds = new ControlConfigDataCollection();
            List<SaveTunningConfigData> STCDs = new List<SaveTunningConfigData>();

            try
            {
                this.m_tcdConverter = new TuningConfigDataConverter();
                this.m_ocMgr.GetVoltageData(ref tcdVoltageControlList);
                //---
                if (tcdVoltageControlList.Count > 0)
                {
                    this.m_tcdConverter.ToControlConfigData(ref tcdVoltageControlList, ref ccds);
                }
                //---
                if (tcdVoltageControlList.Count == 0) { return; }
                if (ccds == null || ccds.Count == 0) { return; }

                //---

                for (int i = 0; i < ccds.Count; ++i)
                {
                    //config code 0X1101, 0X1103, 0X1105
                    if (tcdVoltageControlList[i].ApplicationId == 0x1101 ||
                        tcdVoltageControlList[i].ApplicationId == 0x1103 ||
                        tcdVoltageControlList[i].ApplicationId == 0x1105)
                    {
                        ccds[i].CurrentIndex = ccds[i].DefaultIndex;
                        ccds[i].IsEditable = true;
                    }
                    //config code 0X1100, 0X1102, 0X1104
                    if (tcdVoltageControlList[i].ApplicationId == 0x1100 ||
                        tcdVoltageControlList[i].ApplicationId == 0x1102 ||
                        tcdVoltageControlList[i].ApplicationId == 0x1104)
                    {
                        ccds[i].IsEditable = false;
                    }
                }

                this.m_tcdConverter.ToSaveTunningConfigData(ref tcdVoltageControlList, ref ccds, ref STCDs);
                if (STCDs.Count == 0) { return; }
                this.m_ocMgr.SetVoltageData(ref STCDs);

                //---

                for (int i = 0; i < ccds.Count; ++i)
                {
                    //config code 0X1101, 0X1103, 0X1105
                    if (tcdVoltageControlList[i].ApplicationId == 0x1101 ||
                        tcdVoltageControlList[i].ApplicationId == 0x1103 ||
                        tcdVoltageControlList[i].ApplicationId == 0x1105)
                    {
                        ccds[i].IsEditable = false;
                    }
                    //config code 0X1102, 0X1104
                    if (tcdVoltageControlList[i].ApplicationId == 0x1102 ||
                        tcdVoltageControlList[i].ApplicationId == 0x1104)
                    {
                        ccds[i].CurrentIndex = 0;
                        ccds[i].IsEditable = true;
                    }
                    //config code 0X1100
                    if (tcdVoltageControlList[i].ApplicationId == 0x1100)
                    {
                        int voltageIndex = 0;
                        RetrieveVCore(pLevel, out voltageIndex);
                        ccds[i].CurrentIndex = voltageIndex;
                        ccds[i].IsEditable = true;
                    }
                    
                    if (tcdVoltageControlList[i].ApplicationId == 93)
                    {
                        ccds[i].CurrentIndex = ccds[i].DefaultIndex + 1;
                    }
                }

                //save STCDs
                this.m_tcdConverter.ToSaveTunningConfigData(ref tcdVoltageControlList, ref ccds, ref STCDs);
                if (STCDs.Count == 0) { return; }
                this.m_ocMgr.SetVoltageData(ref STCDs);
            }
            catch (Exception Ex)
            {
                Console.WriteLine(Ex.Message);
                throw;
            }
        }
        /// <summary>
        /// Turns the frequency string regqb holds for pLevel into a Vcore index. Levels at or below
        /// HIGH give 0. The text before the first space is parsed with Convert.ToSingle and 3.7 is
        /// subtracted. Each 0.1 above that adds 0.025 V to the 1.1 V base, and the result is scaled
        /// by 1024 and truncated. Example: a leading token "4.2" gives 0.5, about 5 steps, and (1.1
        /// + 5 × 0.025) × 1024 = 1254. Unlike RetrieveNewVCore, the step count is not rounded.
        /// </summary>
        void RetrieveVCore(QUICK_BOOST_LEVEL pLevel,out int newIndex)
        {
            if( (int)pLevel<=(int)QUICK_BOOST_LEVEL.HIGH)
            {
                newIndex = 0;
                return;
            }
            string currentCPUMultiplier = null;
            Char[] separator = new Char[] { ' ' };
            String[] strAry = null;
            float sourceCPUMultiplier = 0.0f;
            float minCPUMultiplier = (float)3.7;
            float checkPoint = 1;

            regqb.GetFrequency(pLevel, out currentCPUMultiplier);
            strAry = currentCPUMultiplier.Split(separator);
            sourceCPUMultiplier = Convert.ToSingle(strAry[0]);
            sourceCPUMultiplier -= minCPUMultiplier;
            checkPoint = sourceCPUMultiplier / 0.1f;

            newIndex = (int)((voltage_vcore_base + (checkPoint) * voltage_vcore_increament) * voltage_precision);
        }

        /// <summary>
        /// Creates the manager objects the other helpers share; QuickBoostControl is built on the
        /// same m_overclockMgr instance, and an existing ezTableMgr is kept. Any failure is logged
        /// and rethrown.
        /// </summary>
        void InitialObj()
        {
            try
            {
                prefMgr = new PreferencesControl();
                m_overclockMgr = new OverclockControl();
                m_ocMgr = new OverclockControlEx();
                if (ezTableMgr == null) ezTableMgr = new EasyTableControl();
                ocInfo = new AutoOverclockStatus();
                m_quickBoostMgr = new QuickBoostControl(m_overclockMgr);
            }
            catch (Exception Ex)
            {
                Console.WriteLine(Ex.Message);
                throw;
            }
        }
        /// <summary>
        /// Reads a 32-bit ID for bus 0, device 0x1f, function 0, register 0, and reports whether it
        /// equals VAL_Z87SERIES or VAL_Z97SERIES. A zero read gives false, and exceptions from the
        /// native calls are logged and rethrown.
        /// </summary>
        bool CheckZSeriesChipsets()
        {
            bool flag = false ;
            uint address = 0;
            uint Bus = 0;
            uint Device = 0;
            uint Function = 0;
            uint Register = 0;
            uint Enable = 0x80000000;
            UInt32 Config_Reg = 0x00000000;
            UInt32 value = 0x00000000;
            try
            {
                address = 0x0cf8;
                Bus = 0;
                Device = 0x1f;
                Function = 0;
                Register = 0;
                Config_Reg = Enable;
                // Packs the selector as Enable (bit 31) | bus << 16 | device << 11 | function << 8
                // | register; here that is 0x80000000 | (0x1f << 11) = 0x8000F800.
                Config_Reg |= ( Bus << 16 )
                            | ( Device << 11 )
                            | ( Function << 8 )
                            | Register;
                // The selector is written with gb_outpd to address, and the result is read with
                // gb_inpd from address + 4, so the write must come first.
                NativeYccMethods.gb_outpd(address, Config_Reg);
                value = NativeYccMethods.gb_inpd(address + 4);
                if (value == 0)
                {
                    return flag;
                }

                if (value == VAL_Z87SERIES ||
                    value == VAL_Z97SERIES)
                {
                    flag = true;
                }
            }
            catch (Exception Ex)
            {
                Console.WriteLine(Ex.Message);
                throw;
            }
            return flag;
        }
        #endregion Sub Program
    }
}
