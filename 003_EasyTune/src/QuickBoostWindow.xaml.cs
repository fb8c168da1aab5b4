/*
 * Code-behind for a WPF user control that lets the user pick a CPU quick-boost level, switch on
 * power saving, move to an advanced page or start an external auto-tuning tool. On load, a
 * one-shot 500 ms DispatcherTimer reads the stored level and each level's state through
 * RegQuickBoost, then checks the matching toggle button, enables each level button and fills its
 * frequency hint. Each level click compares the stored level with the one requested and stops if
 * they match; otherwise it checks the button, applies the level through QuickBoostControl, stores
 * the new level and offers a reboot. The power-saving and default clicks share the profile index
 * and four tuning-data caches, which they read from the current overclock profile, reset and write
 * back whole.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Threading;

using Norrano.EasyTune.Common;
using Norrano.EasyTune.Common.Overclock.QuickBoost;
using Norrano.EasyTune.DataStructure;
using Norrano.EasyTune.Overclock;
using Norrano.EasyTune.Overclock.QuickBoost;
using Norrano.MultiLanguage;
using Norrano.SystemManagement;
using Norrano.UserControls;
using Norrano.Diagnostics;
using System.Windows;
using System.Windows.Navigation;
using System.Diagnostics;
using System.IO;
using System.ComponentModel;

namespace EasyTune
{
    /// <summary>
    /// QuickBoostWindow.xaml 的互動邏輯
    /// </summary>
    public partial class QuickBoostWindow : UserControl
    {
        #region Const

        /// <summary>
        /// Caption for every message box this control opens, both the reboot prompts and the
        /// missing-tool error.
        /// </summary>
        private const string STR_MESSAGEBOX_TITLE           = "Easy Tune";
        /// <summary>
        /// Keys looked up in the language resource: the reboot question after a level change and
        /// the error shown when the auto-tuning executable is absent.
        /// </summary>
        private const string STR_NODE_REBOOT                = "RebootSystem";
        private const string STR_NODE_AUTOTUNING_NOT_EXIST  = "AutotuningNotExist";

        private const byte APPID_CPU_BCLK = 0x01;
        private const byte APPID_CPU_RATIO = 0x02;
        private const byte APPID_CPU_1C = 0x03;
        private const byte APPID_CPU_2C = 0x04;
        private const byte APPID_CPU_3C = 0x05;
        private const byte APPID_CPU_4C = 0x06;
        private const byte APPID_CPU_5C = 0x07;
        private const byte APPID_CPU_6C = 0x08;

        /// <summary>
        /// A relative path, so File.Exists resolves it against the process's current working
        /// directory, not against the folder of the running executable.
        /// </summary>
        private const string STR_IXTELIO_AUTOTUNING_EXE = @"AutoTune\Run.exe";
        /// <summary>
        /// Passed unchanged as the whole argument string when the tool is started.
        /// </summary>
        private const string STR_IXTELIO_AUTOTUNING_ARG = @"GBTAUTO";
        private const string STR_DEFAULT_LANGUAGE = @"ENG";

        #endregion Const

        #region Variables

        /// <summary>
        /// Applies quick-boost levels; it comes from the constructor or is created on the first
        /// level click, always after m_overclockMgr, because its constructor takes that manager.
        /// </summary>
        private QuickBoostControl m_quickBoostMgr;
        /// <summary>
        /// Reads and writes overclock profiles, switches energy saving, reports IsAutoQuickBoost
        /// and the CPU check used by the hint text; created lazily by the click handlers when the
        /// constructor got null.
        /// </summary>
        private OverclockAdvancedControl m_overclockMgr;
        /// <summary>
        /// One-shot timer that defers the UI refresh by 500 ms after each Loaded event; it is
        /// created once and its Tick handler stops it again.
        /// </summary>
        private DispatcherTimer m_initObjectDispatcherTimer;
        /// <summary>
        /// Core tuning entries of the current profile, filled by ReadDataFromProfile and reset to
        /// each entry's first base value before being written back; InitObjects ensures the list is
        /// not null.
        /// </summary>
        private List<TuningConfigData> m_ptCores;
        /// <summary>
        /// The remaining three caches pass through every read, convert and write together with
        /// m_ptCores without being changed here, so the profile is rewritten with their current
        /// values.
        /// </summary>
        private List<TuningConfigData> m_ptFreqs;
        private List<TuningConfigData> m_ptGraps;
        private List<TuningConfigData> m_ptVolts;
        /// <summary>
        /// Index of the profile last reported by GetCurrentProfileIndex; within one click the read
        /// and the write both use this same index.
        /// </summary>
        private int m_profileIndex;

        #endregion Variables

        public event EventHandler SaveConfigurationCompleted;

        /// <summary>
        /// Lets the control be created without managers, for example from XAML; both are then
        /// created on first use by the click handlers.
        /// </summary>
        public QuickBoostWindow() : this(null, null) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="QuickBoostWindow"/> class.
        /// </summary>
        public QuickBoostWindow(OverclockAdvancedControl oOverclockManager, QuickBoostControl oQuickBoostManager)
        {
            InitializeComponent();
            // Starts at 0 until a power-saving or default click asks the overclock manager for the
            // current profile.
            m_profileIndex = 0;

            // =============================
            // Initialize Objects
            // =============================
            InitObjects(oOverclockManager, oQuickBoostManager);
        }

        /// <summary>
        /// Energy-saving flag last passed to SetSaving: 1 after a power-saving click, 0 after
        /// leaving power saving through the default click, and 0 before either runs.
        /// </summary>
        public int EnergySavingMode { get; private set; }

        /// <summary>
        /// Controls Initialization
        /// </summary>
        /// <param name="oOverclockManager">The o overclock manager.</param>
        /// <param name="oQuickBoostManager">The o quick boost manager.</param>
        private void InitObjects(OverclockAdvancedControl oOverclockManager, QuickBoostControl oQuickBoostManager)
        {
            // =============================
            // Initialize InitializeComponent
            // =============================
            InitializeComponent();

            // In the designer the sizes from XAML are kept; at run time NaN means Auto, so the
            // control sizes itself to its host and content.
            if (LicenseManager.UsageMode != LicenseUsageMode.Designtime)
            {
                Width = double.NaN;
                Height = double.NaN;
            }

            // =============================
            // Register Events.
            // =============================
            Loaded += new RoutedEventHandler(QuickBoostWindow_Loaded);

            // =============================
            // Initialize Values.
            // =============================
            if (oOverclockManager != null)
            {
                // A null argument leaves the field as it is, so the lazy creation in the click
                // handlers takes over later.
                m_overclockMgr = oOverclockManager;
            }

            if (oQuickBoostManager != null)
            {
                m_quickBoostMgr = oQuickBoostManager;
            }
            // Overclock cores configuration cache
            if (m_ptCores == null)
                m_ptCores = new List<TuningConfigData>();

            // Overclock frequencys configuration cache
            if (m_ptFreqs == null)
                m_ptFreqs = new List<TuningConfigData>();

            // Overclock graps configuration cache
            if (m_ptGraps == null)
                m_ptGraps = new List<TuningConfigData>();

            // Overclock volts configuration cache
            if (m_ptVolts == null)
                m_ptVolts = new List<TuningConfigData>();

            // =============================
            // Init DispatcherTimer Objects.
            // =============================
            if (m_initObjectDispatcherTimer == null)
            {
                // Created only once; because the Tick handler stops the timer, each start yields
                // exactly one refresh.
                m_initObjectDispatcherTimer = new DispatcherTimer();
                m_initObjectDispatcherTimer.Tick += new EventHandler(InitObjectDispatcherTimer_Tick);
                m_initObjectDispatcherTimer.Interval = new TimeSpan(0, 0, 0, 0, 500);
            }
        }

        /// <summary>
        /// Event handling for some process
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void QuickBoostWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // =============================
            // Initialize Objects delay 500ms.
            // =============================
            if (!m_initObjectDispatcherTimer.IsEnabled)
            {
                // Loaded can fire again when the control re-enters the visual tree, for example
                // after navigating back; the IsEnabled check avoids restarting a pending tick, and
                // each new start refreshes the buttons from storage.
                m_initObjectDispatcherTimer.Start();
            }
        }

        /// <summary>
        /// Handles the Unloaded event of the QuickBoostWindow control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void QuickBoostWindow_Unloaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Initialize objects timer tick.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void InitObjectDispatcherTimer_Tick(object sender, EventArgs e)
        {
            bool bIsQuickBoostEnable = false;
            string strQuickBoostFrequency = string.Empty;
            // Zero is the only integer that converts implicitly to an enum; the out call below
            // overwrites it.
            QuickBoostLevels QuickBoostCurrentLevel = 0;

            // =============================
            // Stop DispatcherTimer
            // =============================
            m_initObjectDispatcherTimer.Stop();

            EnableAdvanceButton(true);

            // Each handler creates its own RegQuickBoost instance; none is kept in a field.
            RegQuickBoost oRegQuickBoost = new RegQuickBoost();
            oRegQuickBoost.GetCurrentLevel(out QuickBoostCurrentLevel);
            // Checks the button of the stored level; a stored DISABLE clears all five checks, and
            // a level without a case leaves the checks as they were.
            SelectQuickBoostButton(QuickBoostCurrentLevel);

            // Level 2 - Boost ALL
            bIsQuickBoostEnable = oRegQuickBoost.IsEnable(QuickBoostLevels.BOOST_LEVEL_ALL);
            // Each level repeats three steps: enable or disable its button, show or hide its hint,
            // and fill the hint text only when enabled, so a disabled level keeps its hidden text
            // untouched.
            EnableQuickBoostButton(QuickBoostLevels.BOOST_LEVEL_ALL, bIsQuickBoostEnable);
            EnableQuickBoostHintControl(QuickBoostLevels.BOOST_LEVEL_ALL, bIsQuickBoostEnable);
            if (bIsQuickBoostEnable)
            {
                // The frequency arrives as text; UpdateQuickBoostHintControl strips the " GHz"
                // suffix and writes the unit into a separate label.
                oRegQuickBoost.GetFrequency(QuickBoostLevels.BOOST_LEVEL_ALL, out strQuickBoostFrequency);
                UpdateQuickBoostHintControl(QuickBoostLevels.BOOST_LEVEL_ALL, strQuickBoostFrequency);
            }


            // Level 1 - Power Saving
            bIsQuickBoostEnable = oRegQuickBoost.IsEnable(QuickBoostLevels.BOOST_LEVEL_1);
            // Power-saving level, shown on _btnQuickBoostPowerSaving.
            EnableQuickBoostButton(QuickBoostLevels.BOOST_LEVEL_1, bIsQuickBoostEnable);
            EnableQuickBoostHintControl(QuickBoostLevels.BOOST_LEVEL_1, bIsQuickBoostEnable);
            if (bIsQuickBoostEnable)
            {
                oRegQuickBoost.GetFrequency(QuickBoostLevels.BOOST_LEVEL_1, out strQuickBoostFrequency);
                UpdateQuickBoostHintControl(QuickBoostLevels.BOOST_LEVEL_1, strQuickBoostFrequency);
            }


            // Level 3 - 1 Core
            bIsQuickBoostEnable = oRegQuickBoost.IsEnable(QuickBoostLevels.BOOST_LEVEL_3);
            // Level 3 belongs to the button named LevelOne; the offset One→3, Two→4, Three→5 holds
            // throughout this control.
            EnableQuickBoostButton(QuickBoostLevels.BOOST_LEVEL_3, oRegQuickBoost.IsEnable(QuickBoostLevels.BOOST_LEVEL_3));
            EnableQuickBoostHintControl(QuickBoostLevels.BOOST_LEVEL_3, bIsQuickBoostEnable);
            if (bIsQuickBoostEnable)
            {
                oRegQuickBoost.GetFrequency(QuickBoostLevels.BOOST_LEVEL_3, out strQuickBoostFrequency);
                UpdateQuickBoostHintControl(QuickBoostLevels.BOOST_LEVEL_3, strQuickBoostFrequency);
            }


            // Level 4 - 2 Core
            bIsQuickBoostEnable = oRegQuickBoost.IsEnable(QuickBoostLevels.BOOST_LEVEL_4);
            // Level 4 belongs to the button named LevelTwo.
            EnableQuickBoostButton(QuickBoostLevels.BOOST_LEVEL_4, bIsQuickBoostEnable);
            EnableQuickBoostHintControl(QuickBoostLevels.BOOST_LEVEL_4, bIsQuickBoostEnable);
            if (bIsQuickBoostEnable)
            {
                oRegQuickBoost.GetFrequency(QuickBoostLevels.BOOST_LEVEL_4, out strQuickBoostFrequency);
                UpdateQuickBoostHintControl(QuickBoostLevels.BOOST_LEVEL_4, strQuickBoostFrequency);
            }


            // Level 5 - 3 Core
            bIsQuickBoostEnable = oRegQuickBoost.IsEnable(QuickBoostLevels.BOOST_LEVEL_5);
            // Level 5 belongs to the button named LevelThree.
            EnableQuickBoostButton(QuickBoostLevels.BOOST_LEVEL_5, bIsQuickBoostEnable);
            EnableQuickBoostHintControl(QuickBoostLevels.BOOST_LEVEL_5, bIsQuickBoostEnable);
            if (bIsQuickBoostEnable)
            {
                oRegQuickBoost.GetFrequency(QuickBoostLevels.BOOST_LEVEL_5, out strQuickBoostFrequency);
                UpdateQuickBoostHintControl(QuickBoostLevels.BOOST_LEVEL_5, strQuickBoostFrequency);
            }

            // The auto-tuning button depends only on IsEnableAutoTuning, not on the level checks
            // above; the click handler separately checks that the executable exists.
            bIsQuickBoostEnable = oRegQuickBoost.IsEnableAutoTuning();
            _btnAutoTuning.IsEnabled = bIsQuickBoostEnable;
        }

        /// <summary>
        /// Returns the CPU to BOOST_LEVEL_ALL and, when leaving power saving, first turns energy
        /// saving off and restores core base values in the current profile. When ALL is already
        /// stored, it only re-checks the button. A failure creating the managers is logged and ends
        /// the click; any later exception is logged and keeps whatever steps already ran.
        /// </summary>
        private void QuickBoostLevelDefault_Click(object sender, RoutedEventArgs e)
        {
            string strValue = string.Empty;
            RegQuickBoost oRegQuickBoost = new RegQuickBoost();
            QuickBoostLevels prevQuickBoostLevel;

            // Reading the stored level before anything else lets a repeated click just restore the
            // check state the press may have changed.
            oRegQuickBoost.GetCurrentLevel(out prevQuickBoostLevel);
            // 判斷前後選取值，沒有改變則不進行切換
            if (prevQuickBoostLevel == QuickBoostLevels.BOOST_LEVEL_ALL)
            {
                // Nothing is applied, stored or prompted in this case.
                SelectQuickBoostButton(prevQuickBoostLevel);
                return;
            }

            // =============================
            // Initialize Objects
            // =============================
            try
            {
                // The overclock manager must exist before QuickBoostControl, whose constructor
                // takes it.
                if (m_overclockMgr == null)
                {
                    m_overclockMgr = new OverclockAdvancedControl();
                }

                if (m_quickBoostMgr == null)
                {
                    m_quickBoostMgr = new QuickBoostControl(m_overclockMgr);
                }
            }
            catch (Exception ex)
            {
                // Logged as a warning; the click then ends with the UI untouched.
                DebugConsole.WriteLine(ex, System.Diagnostics.EventLogEntryType.Warning);
                return;
            }

            // =============================
            // Exception.
            // =============================
            try
            {
                oRegQuickBoost.IsEnableQuickBoost();

                // ==========================================
                // Setting & Lock User Interface.
                // ==========================================
                SelectQuickBoostButton(QuickBoostLevels.BOOST_LEVEL_ALL);
                // Read again before SetCurrentLevel runs, so it still holds the level being left,
                // for example BOOST_LEVEL_1 when coming from power saving.
                oRegQuickBoost.GetCurrentLevel(out prevQuickBoostLevel);

                // 判斷前一個模式，如果是省電則需重設成預設頻率
                if (prevQuickBoostLevel == QuickBoostLevels.BOOST_LEVEL_1)
                {
                    // 還原時，一併還原EnergySaving
                    m_overclockMgr.GetCurrentProfileIndex(out m_profileIndex);
                    // Fills the four caches from the current profile by ref, so the manager may
                    // fill or replace the list objects.
                    m_overclockMgr.ReadDataFromProfile(m_profileIndex, ref m_ptCores, ref m_ptFreqs, ref m_ptGraps, ref m_ptVolts);
                    EnergySavingMode = 0; //ENERGY_SAVING_DISABLE
                    // Each core entry goes back to the BaseValue of its first value range; an
                    // entry with an empty ValueRanges throws, and the catch below logs it before
                    // SetSaving or any write runs.
                    foreach (TuningConfigData p in m_ptCores)
                    {
                        p.CurrentValue = p.ValueRanges[0].BaseValue;
                    }
                    // The second argument is the number of core entries, e.g. a profile with 8
                    // core entries gives SetSaving(0, 8).
                    m_overclockMgr.SetSaving(EnergySavingMode, m_ptCores.Count);

                    // Save to Register
                    List<SaveTunningConfigData> oPTCores = new List<SaveTunningConfigData>();
                    List<SaveTunningConfigData> oPTFreqs = new List<SaveTunningConfigData>();
                    List<SaveTunningConfigData> oPTGraps = new List<SaveTunningConfigData>();
                    List<SaveTunningConfigData> oPTVolts = new List<SaveTunningConfigData>();
                    // All four caches are converted to the save format because the profile is
                    // written back whole, with only the core values changed here.
                    TuningConfigDataConverter converter = new TuningConfigDataConverter();
                    converter.ToSaveTunningConfigData(ref m_ptCores, ref oPTCores);
                    converter.ToSaveTunningConfigData(ref m_ptFreqs, ref oPTFreqs);
                    converter.ToSaveTunningConfigData(ref m_ptGraps, ref oPTGraps);
                    converter.ToSaveTunningConfigData(ref m_ptVolts, ref oPTVolts);
                    // Written to the same index that was read, so other profiles stay untouched.
                    m_overclockMgr.WriteDataToProfile(m_profileIndex, ref oPTCores, ref oPTFreqs, ref oPTGraps, ref oPTVolts);
                }

                // ==========================================
                // Application QuickBoost Util.
                // ==========================================
                if (m_overclockMgr.IsAutoQuickBoost)
                {
                    // With IsAutoQuickBoost set the level goes through SetLevel_RealTime,
                    // otherwise through SetLevel; both receive the same level.
                    m_quickBoostMgr.SetLevel_RealTime(QuickBoostLevels.BOOST_LEVEL_ALL);
                }
                else
                {
                    m_quickBoostMgr.SetLevel(QuickBoostLevels.BOOST_LEVEL_ALL);
                }

                // Stored only after the level was applied, so an exception above leaves the old
                // level recorded and a later click tries again.
                oRegQuickBoost.SetCurrentLevel(QuickBoostLevels.BOOST_LEVEL_ALL);

                // =================================
                // Do you wish to reboot you system
                // =================================
                if (prevQuickBoostLevel != QuickBoostLevels.BOOST_LEVEL_1)
                {
                    // Load MultiLanguage
                    MultiLanguageResource oResource = new MultiLanguageResource(this, "_xmlLanguage", "data.xml");
                    // Only when the previous level was not power saving is a reboot offered; the
                    // prompt text is read from data.xml under the RebootSystem key.
                    oResource.GetString(MessageType.EasyTune, STR_NODE_REBOOT, out strValue);

                    // =================================
                    // Do you wish to reboot you system
                    // =================================
                    CustomMessageBoxResult oResult;
                    // YesNo with a warning icon; only Yes leads to a reboot.
                    oResult = CustomMessageBox.Show(STR_MESSAGEBOX_TITLE, strValue,
                        CustomMessageBoxButton.YesNo, CustomMessageBoxImage.Warn);
                    if (oResult == CustomMessageBoxResult.Yes)
                    {
                        // On Yes a reboot is requested and this application then shuts down; on No
                        // the new level stays stored.
                        ComputerControl oComputerControl = new ComputerControl();
                        oComputerControl.Reboot();
                        System.Windows.Application.Current.Shutdown();
                    }
                }

            }
            catch (Exception ex)
            {
                DebugConsole.WriteLine(ex, System.Diagnostics.EventLogEntryType.Warning);
                return;
            }
        }

        /// <summary>
        /// Switches to power saving by turning on energy saving in the current profile, resetting
        /// every core entry to its first base value and storing BOOST_LEVEL_1. Unlike the other
        /// level clicks it never calls QuickBoostControl and shows no reboot prompt.
        /// </summary>
        private void QuickBoostPowerSaving_Click(object sender, RoutedEventArgs e)
        {
            RegQuickBoost oRegQuickBoost = new RegQuickBoost();
            QuickBoostLevels prevQuickBoostLevel = 0;
            // ================================
            // Initialize Objects
            // ================================
            try
            {
                // Only the overclock manager is needed on this path.
                if (m_overclockMgr == null)
                {
                    m_overclockMgr = new OverclockAdvancedControl();
                }
            }
            catch (Exception ex)
            {
                DebugConsole.WriteLine(ex, System.Diagnostics.EventLogEntryType.Warning);
                return;
            }

            // =============================
            // Exception.
            // =============================
            try
            {
                // If power saving is already stored, only the button check is restored and nothing
                // is written.
                oRegQuickBoost.GetCurrentLevel(out prevQuickBoostLevel);
                // 判斷前後選取值，沒有改變則不進行切換
                if (prevQuickBoostLevel == QuickBoostLevels.BOOST_LEVEL_1)
                {
                    SelectQuickBoostButton(QuickBoostLevels.BOOST_LEVEL_1);
                    return;
                }

                // ==========================================
                // Setting & Lock User Interface Util.
                // ==========================================
                SelectQuickBoostButton(QuickBoostLevels.BOOST_LEVEL_1);

                // 設定CPU EnergySaving開啟，一併關閉PBO
                m_overclockMgr.GetCurrentProfileIndex(out m_profileIndex);
                // Loads the current profile into the shared caches before altering the core
                // values.
                m_overclockMgr.ReadDataFromProfile(m_profileIndex, ref m_ptCores, ref m_ptFreqs, ref m_ptGraps, ref m_ptVolts);
                // 1 turns energy saving on; the default click sends 0 when leaving this level.
                EnergySavingMode = 1;   //ENERGY_SAVING_ENABLE
                foreach (TuningConfigData p in m_ptCores)
                {
                    // Same reset as in the default click; an empty ValueRanges throws before
                    // anything is saved.
                    p.CurrentValue = p.ValueRanges[0].BaseValue;
                }

                // Save to Register
                List<SaveTunningConfigData> oPTCores = new List<SaveTunningConfigData>();
                List<SaveTunningConfigData> oPTFreqs = new List<SaveTunningConfigData>();
                List<SaveTunningConfigData> oPTGraps = new List<SaveTunningConfigData>();
                List<SaveTunningConfigData> oPTVolts = new List<SaveTunningConfigData>();
                TuningConfigDataConverter converter = new TuningConfigDataConverter();
                converter.ToSaveTunningConfigData(ref m_ptCores, ref oPTCores);
                converter.ToSaveTunningConfigData(ref m_ptFreqs, ref oPTFreqs);
                converter.ToSaveTunningConfigData(ref m_ptGraps, ref oPTGraps);
                converter.ToSaveTunningConfigData(ref m_ptVolts, ref oPTVolts);
                // Here SetSaving runs after the conversion and just before the profile write; with
                // 6 core entries it receives (1, 6).
                m_overclockMgr.SetSaving(EnergySavingMode, m_ptCores.Count);
                m_overclockMgr.WriteDataToProfile(m_profileIndex, ref oPTCores, ref oPTFreqs, ref oPTGraps, ref oPTVolts);
                // Stored last, so any exception above leaves the previous level recorded.
                oRegQuickBoost.SetCurrentLevel(QuickBoostLevels.BOOST_LEVEL_1);
            }
            catch (Exception ex)
            {
                DebugConsole.WriteLine(ex, System.Diagnostics.EventLogEntryType.Warning);
                return;
            }
        }

        /// <summary>
        /// Moves to the next page in the hosting navigation journal only when a forward entry
        /// exists; otherwise the click does nothing. Errors are logged as warnings and not
        /// rethrown.
        /// </summary>
        private void QuickBoostLevelAdvance_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                NavigationService NavigationService = NavigationService.GetNavigationService(this);
                if (NavigationService.CanGoForward)
                {
                    NavigationService.GoForward();
                }
            }
            catch (Exception ex)
            {
                DebugConsole.WriteLine(ex, System.Diagnostics.EventLogEntryType.Warning);
            }
        }

        /// <summary>
        /// Applies BOOST_LEVEL_3 from the button named LevelOne; the LevelTwo and LevelThree
        /// handlers follow the same steps for levels 4 and 5. Manager creation sits inside the same
        /// try, so a creation failure is logged like any other error.
        /// </summary>
        private void QuickBoostLevelOne_Click(object sender, RoutedEventArgs e)
        {
            string strValue = string.Empty;
            RegQuickBoost oRegQuickBoost = new RegQuickBoost();
            QuickBoostLevels prevQuickBoostLevel = 0;

            try
            {
                // =================================
                // Initialize Objects
                // =================================
                if (m_overclockMgr == null)
                {
                    m_overclockMgr = new OverclockAdvancedControl();
                }

                if (m_quickBoostMgr == null)
                {
                    m_quickBoostMgr = new QuickBoostControl(m_overclockMgr);
                }

                // A repeated choice only restores the button's check state.
                oRegQuickBoost.GetCurrentLevel(out prevQuickBoostLevel);
                // 判斷前後選取值，沒有改變則不進行切換
                if (prevQuickBoostLevel == QuickBoostLevels.BOOST_LEVEL_3)
                {
                    SelectQuickBoostButton(QuickBoostLevels.BOOST_LEVEL_3);
                    return;
                }

                // =================================
                // Setting & Lock User Interface Util.
                // =================================
                SelectQuickBoostButton(QuickBoostLevels.BOOST_LEVEL_3);

                // =================================
                // Application QuickBoost Util.
                // =================================
                if (m_overclockMgr.IsAutoQuickBoost)
                {
                    // Applied in real time when IsAutoQuickBoost is set, otherwise through
                    // SetLevel.
                    m_quickBoostMgr.SetLevel_RealTime(QuickBoostLevels.BOOST_LEVEL_3);
                }
                else
                {
                    m_quickBoostMgr.SetLevel(QuickBoostLevels.BOOST_LEVEL_3);
                }

                // Stored after applying, so the next refresh on load shows the level that was
                // sent.
                oRegQuickBoost.SetCurrentLevel(QuickBoostLevels.BOOST_LEVEL_3);

                // =================================
                // Do you wish to reboot you system
                // =================================
                // Load MultiLanguage
                MultiLanguageResource oResource = new MultiLanguageResource(this, "_xmlLanguage", "data.xml");
                // Unlike the default click, these levels always ask about a reboot after a change.
                oResource.GetString(MessageType.EasyTune, STR_NODE_REBOOT, out strValue);

                // =================================
                // Do you wish to reboot you system
                // =================================
                CustomMessageBoxResult oResult;
                // Only Yes leads to the reboot; No keeps the stored level for a later restart.
                oResult = CustomMessageBox.Show(STR_MESSAGEBOX_TITLE, strValue,
                    CustomMessageBoxButton.YesNo, CustomMessageBoxImage.Warn);
                if (oResult == CustomMessageBoxResult.Yes)
                {
                    //
                    // Reboot system.
                    //
                    ComputerControl oComputerControl = new ComputerControl();
                    // Shutdown ends this application right after the reboot request.
                    oComputerControl.Reboot();
                    System.Windows.Application.Current.Shutdown();
                }
            }
            catch (Exception ex)
            {
                DebugConsole.WriteLine(ex, System.Diagnostics.EventLogEntryType.Warning);
                return;
            }
        }

        /// <summary>
        /// Applies BOOST_LEVEL_4 from the button named LevelTwo, with the same sequence as
        /// QuickBoostLevelOne_Click.
        /// </summary>
        private void QuickBoostLevelTwo_Click(object sender, RoutedEventArgs e)
        {
            string strValue = string.Empty;
            RegQuickBoost oRegQuickBoost = new RegQuickBoost();
            QuickBoostLevels prevQuickBoostLevel = 0;

            try
            {
                // =================================
                // Initialize Objects
                // =================================
                if (m_overclockMgr == null)
                {
                    m_overclockMgr = new OverclockAdvancedControl();
                }

                if (m_quickBoostMgr == null)
                {
                    m_quickBoostMgr = new QuickBoostControl(m_overclockMgr);
                }

                // Returns early when level 4 is already stored.
                oRegQuickBoost.GetCurrentLevel(out prevQuickBoostLevel);
                // 判斷前後選取值，沒有改變則不進行切換
                if (prevQuickBoostLevel == QuickBoostLevels.BOOST_LEVEL_4)
                {
                    SelectQuickBoostButton(QuickBoostLevels.BOOST_LEVEL_4);
                    return;
                }
                // =================================
                // Setting & Lock User Interface Util.
                // =================================
                SelectQuickBoostButton(QuickBoostLevels.BOOST_LEVEL_4);

                // =================================
                // Application QuickBoost Util.
                // =================================
                if (m_overclockMgr.IsAutoQuickBoost)
                {
                    // Applied in real time or through SetLevel, depending on IsAutoQuickBoost.
                    m_quickBoostMgr.SetLevel_RealTime(QuickBoostLevels.BOOST_LEVEL_4);
                }
                else
                {
                    m_quickBoostMgr.SetLevel(QuickBoostLevels.BOOST_LEVEL_4);
                }

                // Stored only after the level was applied without an exception.
                oRegQuickBoost.SetCurrentLevel(QuickBoostLevels.BOOST_LEVEL_4);

                // =================================
                // Do you wish to reboot you system
                // =================================
                // Load MultiLanguage
                MultiLanguageResource oResource = new MultiLanguageResource(this, "_xmlLanguage", "data.xml");
                oResource.GetString(MessageType.EasyTune, STR_NODE_REBOOT, out strValue);

                // =================================
                // Do you wish to reboot you system
                // =================================
                CustomMessageBoxResult oResult;
                // Same YesNo reboot prompt as the other level changes.
                oResult = CustomMessageBox.Show(STR_MESSAGEBOX_TITLE, strValue,
                    CustomMessageBoxButton.YesNo, CustomMessageBoxImage.Warn);
                if (oResult == CustomMessageBoxResult.Yes)
                {
                    //
                    // Reboot system.
                    //
                    ComputerControl oComputerControl = new ComputerControl();
                    oComputerControl.Reboot();
                    System.Windows.Application.Current.Shutdown();
                }

            }
            catch (Exception ex)
            {
                DebugConsole.WriteLine(ex, System.Diagnostics.EventLogEntryType.Warning);
                return;
            }
        }

        /// <summary>
        /// Applies BOOST_LEVEL_5 from the button named LevelThree, with the same sequence as the
        /// other level clicks.
        /// </summary>
        private void QuickBoostLevelThree_Click(object sender, RoutedEventArgs e)
        {
            string strValue = string.Empty;
            RegQuickBoost oRegQuickBoost = new RegQuickBoost();
            QuickBoostLevels prevQuickBoostLevel = 0;

            try
            {
                // =================================
                // Initialize Objects
                // =================================
                if (m_overclockMgr == null)
                {
                    m_overclockMgr = new OverclockAdvancedControl();
                }

                if (m_quickBoostMgr == null)
                {
                    m_quickBoostMgr = new QuickBoostControl(m_overclockMgr);
                }

                // Returns early when level 5 is already stored.
                oRegQuickBoost.GetCurrentLevel(out prevQuickBoostLevel);
                // 判斷前後選取值，沒有改變則不進行切換
                if (prevQuickBoostLevel == QuickBoostLevels.BOOST_LEVEL_5)
                {
                    SelectQuickBoostButton(QuickBoostLevels.BOOST_LEVEL_5);
                    return;
                }
                // =================================
                // Setting & Lock User Interface Util.
                // =================================
                SelectQuickBoostButton(QuickBoostLevels.BOOST_LEVEL_5);

                // =================================
                // Application QuickBoost Util.
                // =================================
                if (m_overclockMgr.IsAutoQuickBoost)
                {
                    m_quickBoostMgr.SetLevel_RealTime(QuickBoostLevels.BOOST_LEVEL_5);
                }
                else
                {
                    m_quickBoostMgr.SetLevel(QuickBoostLevels.BOOST_LEVEL_5);
                }

                // Stored only after the level was applied without an exception.
                oRegQuickBoost.SetCurrentLevel(QuickBoostLevels.BOOST_LEVEL_5);

                // =================================
                // Do you wish to reboot you system
                // =================================
                // Load MultiLanguage
                MultiLanguageResource oResource = new MultiLanguageResource(this, "_xmlLanguage", "data.xml");
                oResource.GetString(MessageType.EasyTune, STR_NODE_REBOOT, out strValue);

                // =================================
                // Do you wish to reboot you system
                // =================================
                CustomMessageBoxResult oResult;
                oResult = CustomMessageBox.Show(STR_MESSAGEBOX_TITLE, strValue,
                    CustomMessageBoxButton.YesNo, CustomMessageBoxImage.Warn);
                if (oResult == CustomMessageBoxResult.Yes)
                {
                    //
                    // Reboot system.
                    //
                    ComputerControl oComputerControl = new ComputerControl();
                    oComputerControl.Reboot();
                    System.Windows.Application.Current.Shutdown();
                }

            }
            catch (Exception ex)
            {
                DebugConsole.WriteLine(ex, System.Diagnostics.EventLogEntryType.Warning);
                return;
            }
        }

        /// <summary>
        /// Starts the auto-tuning executable with its fixed argument, or shows a localized error
        /// when the file is not found at the relative path.
        /// </summary>
        private void AutoTuning_Click(object sender, RoutedEventArgs e)
        {
            string strMessage = string.Empty;

            // File.Exists also returns false when the path cannot be checked, for example when
            // access is denied, so that case shows the same error.
            if (!System.IO.File.Exists(STR_IXTELIO_AUTOTUNING_EXE))
            {
                MultiLanguageResource oResource = new MultiLanguageResource(this, "_xmlLanguage", "data.xml");
                oResource.GetString(MessageType.EasyTune, STR_NODE_AUTOTUNING_NOT_EXIST, out strMessage);
                CustomMessageBox.Show(STR_MESSAGEBOX_TITLE, strMessage, CustomMessageBoxButton.OK, CustomMessageBoxImage.Error);
                return;
            }

            try
            {
                // The started process is neither awaited nor kept, so this handler returns at
                // once.
                ProcessStartInfo ProcessInformation = new ProcessStartInfo();
                ProcessInformation.FileName = STR_IXTELIO_AUTOTUNING_EXE;
                ProcessInformation.Arguments = STR_IXTELIO_AUTOTUNING_ARG;
                ProcessInformation.CreateNoWindow = true;
                // With UseShellExecute the file is launched through the operating-system shell.
                ProcessInformation.UseShellExecute = true;
                ProcessInformation.WindowStyle = ProcessWindowStyle.Normal;
                new System.Diagnostics.Process { StartInfo = ProcessInformation }.Start();
            }
            catch (Exception ex)
            {
                // A start failure is only logged; the user sees no message.
                DebugConsole.WriteLine(ex, System.Diagnostics.EventLogEntryType.Warning);
            }
        }

        /// <summary>
        /// Enables the advance button.
        /// </summary>
        /// <param name="bEnable">if set to <c>true</c> [b enable].</param>
        private void EnableAdvanceButton(Boolean bEnable)
        {
        }

        /// <summary>
        /// Enables the QuickBoost button.
        /// </summary>
        /// <param name="bEnable">if set to <c>true</c> [b enable].</param>
        private void EnableQuickBoostButton(Boolean bEnable)
        {
            // Sets all five level buttons at once, unlike the per-level overload below.
            _btnQuickBoostLevelOne.IsEnabled = bEnable;
            _btnQuickBoostLevelTwo.IsEnabled = bEnable;
            _btnQuickBoostLevelThree.IsEnabled = bEnable;
            _btnQuickBoostLevelDefault.IsEnabled = bEnable;
            _btnQuickBoostPowerSaving.IsEnabled = bEnable;
        }

        /// <summary>
        /// Enables the QuickBoost button.
        /// </summary>
        /// <param name="bEnable">if set to <c>true</c> [b enable].</param>
        private void EnableQuickBoostButton(QuickBoostLevels level, Boolean bEnable)
        {
            // Maps a level to its button: ALL→Default, 1→PowerSaving, 3→LevelOne, 4→LevelTwo,
            // 5→LevelThree; any other level changes nothing.
            switch (level)
            {
                case QuickBoostLevels.BOOST_LEVEL_ALL:
                    _btnQuickBoostLevelDefault.IsEnabled = bEnable;
                    break;
                case QuickBoostLevels.BOOST_LEVEL_1:
                    _btnQuickBoostPowerSaving.IsEnabled = bEnable;
                    break;
                case QuickBoostLevels.BOOST_LEVEL_3:
                    _btnQuickBoostLevelOne.IsEnabled = bEnable;
                    break;
                case QuickBoostLevels.BOOST_LEVEL_4:
                    _btnQuickBoostLevelTwo.IsEnabled = bEnable;
                    break;
                case QuickBoostLevels.BOOST_LEVEL_5:
                    _btnQuickBoostLevelThree.IsEnabled = bEnable;
                    break;
                default:
                    break;
            }
        }

        private void SelectQuickBoostButton(QuickBoostLevels level)
        {
            // For each known level exactly one of the five buttons ends up checked; DISABLE
            // unchecks all, and any other value leaves the checks as they are.
            switch (level)
            {
                case QuickBoostLevels.BOOST_LEVEL_3:
                    _btnQuickBoostLevelOne.IsChecked = true;
                    _btnQuickBoostLevelTwo.IsChecked = false;
                    _btnQuickBoostLevelThree.IsChecked = false;
                    _btnQuickBoostLevelDefault.IsChecked = false;
                    _btnQuickBoostPowerSaving.IsChecked = false;
                    break;

                case QuickBoostLevels.BOOST_LEVEL_4:
                    _btnQuickBoostLevelOne.IsChecked = false;
                    _btnQuickBoostLevelTwo.IsChecked = true;
                    _btnQuickBoostLevelThree.IsChecked = false;
                    _btnQuickBoostLevelDefault.IsChecked = false;
                    _btnQuickBoostPowerSaving.IsChecked = false;
                    break;

                case QuickBoostLevels.BOOST_LEVEL_5:
                    _btnQuickBoostLevelOne.IsChecked = false;
                    _btnQuickBoostLevelTwo.IsChecked = false;
                    _btnQuickBoostLevelThree.IsChecked = true;
                    _btnQuickBoostLevelDefault.IsChecked = false;
                    _btnQuickBoostPowerSaving.IsChecked = false;
                    break;

                case QuickBoostLevels.BOOST_LEVEL_ALL:
                    _btnQuickBoostLevelOne.IsChecked = false;
                    _btnQuickBoostLevelTwo.IsChecked = false;
                    _btnQuickBoostLevelThree.IsChecked = false;
                    _btnQuickBoostLevelDefault.IsChecked = true;
                    _btnQuickBoostPowerSaving.IsChecked = false;
                    break;

                case QuickBoostLevels.BOOST_LEVEL_1:
                    _btnQuickBoostLevelOne.IsChecked = false;
                    _btnQuickBoostLevelTwo.IsChecked = false;
                    _btnQuickBoostLevelThree.IsChecked = false;
                    _btnQuickBoostLevelDefault.IsChecked = false;
                    _btnQuickBoostPowerSaving.IsChecked = true;
                    break;

                case QuickBoostLevels.BOOST_LEVEL_DISABLE:
                    _btnQuickBoostLevelOne.IsChecked = false;
                    _btnQuickBoostLevelTwo.IsChecked = false;
                    _btnQuickBoostLevelThree.IsChecked = false;
                    _btnQuickBoostLevelDefault.IsChecked = false;
                    _btnQuickBoostPowerSaving.IsChecked = false;
                    break;

                default:
                    break;
            }
        }

        private void EnableQuickBoostHintControl(QuickBoostLevels level, Boolean bEnable)
        {
            // Hidden rather than Collapsed keeps the hint's layout space, so the buttons do not
            // shift when a level is unavailable.
            Visibility visibility = Visibility.Hidden;
            visibility = bEnable ? Visibility.Visible : Visibility.Hidden;
            // Each level's value and unit labels are shown or hidden together, using the same
            // level-to-control mapping as the buttons.
            switch (level)
            {
                case QuickBoostLevels.BOOST_LEVEL_ALL:
                    _txtQuickBoostLevelDefaultValue.Visibility = visibility;
                    _txtQuickBoostLevelDefaultUnit.Visibility = visibility;
                    break;

                case QuickBoostLevels.BOOST_LEVEL_1:
                    _txtQuickBoostLevelPowerSavingValue.Visibility = visibility;
                    _txtQuickBoostLevelPowerSavingUnit.Visibility = visibility;
                    break;

                case QuickBoostLevels.BOOST_LEVEL_3:
                    _txtQuickBoostLevelOneValue.Visibility = visibility;
                    _txtQuickBoostLevelOneUnit.Visibility = visibility;
                    break;

                case QuickBoostLevels.BOOST_LEVEL_4:
                    _txtQuickBoostLevelTwoValue.Visibility = visibility;
                    _txtQuickBoostLevelTwoUnit.Visibility = visibility;
                    break;

                case QuickBoostLevels.BOOST_LEVEL_5:
                    _txtQuickBoostLevelThreeValue.Visibility = visibility;
                    _txtQuickBoostLevelThreeUnit.Visibility = visibility;
                    break;

                default:
                    break;
            }
        }

        private void UpdateQuickBoostHintControl(QuickBoostLevels level, string frequencyText)
        {
            // Strips the " GHz" suffix because the unit has its own label, e.g. "4.70 GHz" becomes
            // "4.70"; only the exact text with a leading space is removed, and a null argument
            // throws.
            string FreqText = frequencyText.Replace(" GHz", "");
            switch (level)
            {
                case QuickBoostLevels.BOOST_LEVEL_ALL:
                    // The default level's text depends on the CPU check and support flag: with
                    // "4.70" it reads "1Core 4.70" when the overclock manager's CPU check passes,
                    // plain "4.70" when there is no quick-boost manager or it is unsupported, and
                    // "CPB 4.70" otherwise.
                    if (m_overclockMgr != null && m_overclockMgr.IsIntelCPU())
                    {
                        _txtQuickBoostLevelDefaultValue.Text = string.Format("1Core {0}", FreqText);
                    }
                    else if (m_quickBoostMgr == null || !m_quickBoostMgr.IsSupported)
                    {
                        _txtQuickBoostLevelDefaultValue.Text = string.Format("{0}", FreqText);
                    }
                    else
                    {
                        _txtQuickBoostLevelDefaultValue.Text = string.Format("CPB {0}", FreqText);
                    }
                    // The unit label is written on every update, so it matches even if XAML gave
                    // it other text.
                    _txtQuickBoostLevelDefaultUnit.Text = string.Format("GHz");
                    break;
                case QuickBoostLevels.BOOST_LEVEL_1:
                    // The power-saving and per-core levels show the bare number with no prefix.
                    _txtQuickBoostLevelPowerSavingValue.Text = string.Format("{0}", FreqText);
                    _txtQuickBoostLevelPowerSavingUnit.Text = string.Format("GHz");
                    break;

                case QuickBoostLevels.BOOST_LEVEL_3:
                    _txtQuickBoostLevelOneValue.Text = string.Format("{0}", FreqText);
                    _txtQuickBoostLevelOneUnit.Text = string.Format("GHz");
                    break;

                case QuickBoostLevels.BOOST_LEVEL_4:
                    _txtQuickBoostLevelTwoValue.Text = string.Format("{0}", FreqText);
                    _txtQuickBoostLevelTwoUnit.Text = string.Format("GHz");
                    break;

                case QuickBoostLevels.BOOST_LEVEL_5:
                    _txtQuickBoostLevelThreeValue.Text = string.Format("{0}", FreqText);
                    _txtQuickBoostLevelThreeUnit.Text = "GHz";
                    break;

                default:
                    break;
            }
        }
    }
}
