/*
 * Fills the panel's clock, memory, motherboard and processor groups, mostly through one shared
 * SystemInfoControl of 008. Each constructor picks how clocks refresh. If the hardware monitor is
 * off, it creates a DispatcherTimer that is started on Loaded, stopped on Unloaded, and re-reads
 * the clocks each tick. If the monitor is on, it reads the clocks once and starts a WMI event
 * watcher that pushes new clock values. Watcher events arrive off the UI thread, so their values
 * are marshalled back with Dispatcher.Invoke. Choosing a memory slot in the combo box fills that
 * slot's detail fields.
 */
using System;
using System.Resources;
using System.Management;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Windows.Media.Effects;
using Norrano.EnvironemntControl.Mainboard;
using Norrano.EnvironemntControl.Memory;

namespace EasyTune
{
    /// <summary>
    /// SystemInfoWindow.xaml 的互動邏輯
    /// </summary>
    public partial class SystemInfoWindow : UserControl
    {
        /// <summary>
        /// Signature of HandleOnClockInfoChange, so Dispatcher.Invoke can call it with the three
        /// clock strings read on the watcher thread.
        /// </summary>
        delegate void OnClockInfoChange(string coreFrequency, string bclkFrequency, string multipilier);
        const string STR_MESSAGEBOX_TITLE = "Easy Tune";
        /// <summary>
        /// Timer interval in seconds, used only in the polling mode.
        /// </summary>
        const int VAL_MAX_SECONDS_UPDATE_CLOCK_INFO = 3;

        #region Properties
        /// <summary>
        /// Source for clock, DDR, memory-slot and processor data; either supplied by the caller or
        /// created here, and never null after construction.
        /// </summary>
        private SystemInfoControl m_systemInfoMgr;
        /// <summary>
        /// Stays null when the hardware monitor is enabled, which is why Loaded and Unloaded
        /// null-check it.
        /// </summary>
        private DispatcherTimer m_clockInfoTimer;
        /// <summary>
        /// Set only once InitCpuClockNotification builds a watcher; a non-null value makes later
        /// calls return early so handlers are not attached twice.
        /// </summary>
        private ManagementEventWatcher m_clockInfoWatcher;
        #endregion

        public SystemInfoWindow()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(SystemInfoWindow_Loaded);
            this.Unloaded += new RoutedEventHandler(SystemInfoWindow_Unloaded);
            _cboMemorySlotValue.SelectionChanged += new SelectionChangedEventHandler(MemorySlotValue_SelectionChanged);

            // 先確認特定硬體監控是否有啟動，如果有則使用Event方式來自動取得資訊的變化，
            //    若否則每3秒自動更新CPU & DDR資訊。

            m_systemInfoMgr = new SystemInfoControl();

            RegCpuClockSummary regCCSummary = new RegCpuClockSummary();
           // Exactly one refresh mode is set up: the timer here, or the event watcher in the else
           // branch, never both.
           if (!regCCSummary.IsEnableHardwareMonitor())
            {
                m_clockInfoTimer = new System.Windows.Threading.DispatcherTimer();
                m_clockInfoTimer.Tick += new EventHandler(DispatcherTimer_Tick);
                m_clockInfoTimer.Interval = new TimeSpan(0, 0, VAL_MAX_SECONDS_UPDATE_CLOCK_INFO);
            }
            else
            {
                // No timer exists in this mode, so clocks are read right away; Loaded reads them
                // again later.
                UpdateClocksGroupInfo();
                InitCpuClockNotification();
            }
        }

        /// <summary>
        /// Lets the caller pass in an existing SystemInfoControl; a null argument falls back to a
        /// new one, and the rest matches the parameterless constructor.
        /// </summary>
        public SystemInfoWindow(SystemInfoControl systemInfoManager)
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(SystemInfoWindow_Loaded);
            this.Unloaded += new RoutedEventHandler(SystemInfoWindow_Unloaded);
            _cboMemorySlotValue.SelectionChanged += new SelectionChangedEventHandler(MemorySlotValue_SelectionChanged);
            if (systemInfoManager != null)
            {
                m_systemInfoMgr = systemInfoManager;
            }
            else
            {
                m_systemInfoMgr = new SystemInfoControl();
            }

            // 先確認特定硬體監控是否有啟動，如果有則使用Event方式來自動取得資訊的變化，
            //    若否則每3秒自動更新CPU & DDR資訊。

            RegCpuClockSummary regCCSummary = new RegCpuClockSummary();
            if (!regCCSummary.IsEnableHardwareMonitor())
            {
                m_clockInfoTimer = new System.Windows.Threading.DispatcherTimer();
                m_clockInfoTimer.Tick += new EventHandler(DispatcherTimer_Tick);
                m_clockInfoTimer.Interval = new TimeSpan(0, 0, VAL_MAX_SECONDS_UPDATE_CLOCK_INFO);
            }
            else
            {
                UpdateClocksGroupInfo();
                InitCpuClockNotification();
            }
        }

        #region Event Method

        /// <summary>
        /// The groups are filled in order inside one try block, so an exception from any of them
        /// skips the remaining groups and the timer start, and only its message is shown.
        /// </summary>
        private void SystemInfoWindow_Loaded(object sender, EventArgs e)
        {
            try
            {
                UpdateClocksGroupInfo();
                UpdateMemoryGroupInfo();
                UpdateMotherboardGroupInfo();
                UpdateProcessorGroupInfo();
                if (m_clockInfoTimer != null)
                {
                    // Loaded can fire again when the control is re-added to the visual tree; this
                    // check skips Start when the timer is already running.
                    if (!m_clockInfoTimer.IsEnabled)
                    {
                        m_clockInfoTimer.Start();
                    }
                }
            }
            catch (Exception ex)
            {
                Norrano.UserControls.CustomMessageBox.Show(SystemInfoWindow.STR_MESSAGEBOX_TITLE, ex.Message);
            }
        }

        /// <summary>
        /// Only the timer is stopped here; the event watcher keeps running until the dispatcher
        /// shuts down.
        /// </summary>
        private void SystemInfoWindow_Unloaded(object sender, EventArgs e)
        {
            if (m_clockInfoTimer != null)
            {
                if (m_clockInfoTimer.IsEnabled)
                {
                    m_clockInfoTimer.Stop();
                }
            }
        }


        private void DispatcherTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                UpdateClocksGroupInfo();
            }
            catch (Exception)
            {
                // 因為時間為背景取得，故Timeout時不則訊息直接3秒後更新即可。
            }
        }
        #endregion

        #region ControlEvent

        /// <summary>
        /// Reads the core, BCLK and multiplier strings first and checks them before any text is
        /// changed. A "0.00" multiplier returns early without reading DDR, so the previous values
        /// stay on screen, or the fields stay empty on the very first read.
        /// </summary>
        private void UpdateClocksGroupInfo()
        {
            string strCoreFrequency = string.Empty;
            string strBclkFrequency = string.Empty;
            string strMultiplier = string.Empty;
            string strDDRFrequency = string.Empty;

            try
            {
                m_systemInfoMgr.GetCurrentProcessorFrequency(out strCoreFrequency, out strBclkFrequency, out strMultiplier);

                // 為解決COM物件第一次取值為0問題。如為0則略過，待下次更新再取。
                if (strMultiplier == "0.00")
                {
                    return;
                }

                // DDR is read only after a usable multiplier, so all four clock fields are always
                // updated together.
                m_systemInfoMgr.GetDDRCurrentFrequency(out strDDRFrequency);
                _txtCpuFrequencyValue.Text = strCoreFrequency;
                _txtBclkFrequencyValue.Text = strBclkFrequency;
                _txtMultiplierValue.Text = strMultiplier;
                _txtDDRValue.Text = strDDRFrequency;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Model and BIOS version are read once per Loaded and are not refreshed afterwards.
        /// </summary>
        private void UpdateMotherboardGroupInfo()
        {
            try
            {
                RegMotherboard regMB = new RegMotherboard();
                _txtModelValue.Text = regMB.Model;
                _txtBiosVersionValue.Text = regMB.BiosVersion;
            }
            catch (Exception)
            {
                throw;
            }
        }

        private void UpdateProcessorGroupInfo()
        {
            ProcessorInfo objProcessorInfo = new ProcessorInfo();
            try
            {
                // The empty ProcessorInfo is passed by ref to be filled; core and thread counts
                // are converted to text for display.
                m_systemInfoMgr.GetProcessorInfo(ref objProcessorInfo);
                _txtCpuNameValue.Text = objProcessorInfo.Name;
                _txtCodeNameValue.Text = objProcessorInfo.CodeName;
                _txtSocketValue.Text = objProcessorInfo.Socket;
                _txtTechnologyValue.Text = objProcessorInfo.Technology;
                _txtSpecificationValue.Text = objProcessorInfo.Specification;
                _txtCoreValue.Text = objProcessorInfo.CoreCount.ToString();
                _txtThreadValue.Text = objProcessorInfo.ThreadCount.ToString();
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Binds the slot list with Title as the visible text. Setting SelectedIndex to 0 raises
        /// SelectionChanged, which fills the detail fields for the first slot.
        /// </summary>
        private void UpdateMemoryGroupInfo()
        {
            MemoryInfoCollection collectMemInfos = new MemoryInfoCollection();
            try
            {
                m_systemInfoMgr.GetMemoryInfos(ref collectMemInfos);
                _cboMemorySlotValue.ItemsSource = collectMemInfos;
                _cboMemorySlotValue.DisplayMemberPath = "Title";
                _cboMemorySlotValue.SelectedIndex = 0;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Only newly added items are read, so a selection that adds nothing leaves the last slot's
        /// details in place; the combo box selects one item at a time.
        /// </summary>
        private void MemorySlotValue_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            foreach (MemoryInfo item in e.AddedItems)
            {
                _txtMemoryTypeValue.Text = item.Type;
                _txtMemorySizeValue.Text = item.Capacity;
                _txtMemoryMaxBandwidthValue.Text = item.MaxFrequency;
                _txtMemoryManufacturerValue.Text = item.Manufacture;
                _txtMemoryManufactureDateValue.Text = item.Date;
            }
        }
        #endregion

        #region Hardware Monitor

        /// <summary>
        /// Builds the WMI event query from the string that RegCpuClockSummary returns. Only
        /// ManagementException is caught and shown; any other exception propagates to the
        /// constructor.
        /// </summary>
        private void InitCpuClockNotification()
        {
            if (m_clockInfoWatcher != null)
            {
                return;
            }

            string rootPath = string.Empty;

            try
            {
                RegCpuClockSummary regCCSummary = new RegCpuClockSummary();
                regCCSummary.GetWqlSyntaxForRegisterKeyPath(out rootPath);
                WqlEventQuery scopeQuery = new WqlEventQuery(rootPath);
                m_clockInfoWatcher = new ManagementEventWatcher(scopeQuery);
                // Writes only to the console, not to the panel.
                Console.WriteLine("Waiting for an event...");

                // Set a handler for the EventArrived event
                m_clockInfoWatcher.EventArrived += new EventArrivedEventHandler(HandleClockInfoChangeEvent);

                // Handle GUI dispatcher shutdown
                this.Dispatcher.ShutdownStarted += new EventHandler(Dispatcher_ShutdownStarted);

                // Both handlers are attached before Start, so the first event already has a
                // subscriber.
                m_clockInfoWatcher.Start();
            }
            catch (ManagementException ex)
            {
                Norrano.UserControls.CustomMessageBox.Show(SystemInfoWindow.STR_MESSAGEBOX_TITLE, "An error occurred while trying to receive an event: " + ex.Message);
            }
        }

        /// <summary>
        /// Runs on the watcher's thread and reads fresh values through RegCpuClockSummary rather
        /// than m_systemInfoMgr. Dispatcher.Invoke blocks until the UI thread has applied them. Any
        /// failure is ignored, leaving the old values shown. The DDR field is not touched on this
        /// path.
        /// </summary>
        private void HandleClockInfoChangeEvent(object sender, EventArrivedEventArgs e)
        {
            RegCpuClockSummary regCCSummary = new RegCpuClockSummary();
            string strCoreFrequency = string.Empty;
            string strBckFrequency = string.Empty;
            string strMultipilier = string.Empty;
            try
            {
                regCCSummary.ReadProcessorCurrentFrequency(out strCoreFrequency, out strBckFrequency, out strMultipilier);
                Dispatcher.Invoke(new OnClockInfoChange(HandleOnClockInfoChange), new object[]{
                    strCoreFrequency, strBckFrequency, strMultipilier
                });
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Runs on the UI thread through Dispatcher.Invoke and writes the three strings unchanged.
        /// </summary>
        private void HandleOnClockInfoChange(string coreFrequency, string bclkFrequency, string multipilier)
        {
            _txtCpuFrequencyValue.Text = coreFrequency;
            _txtBclkFrequencyValue.Text = bclkFrequency;
            _txtMultiplierValue.Text = multipilier;
        }

        /// <summary>
        /// Stops the watcher when the dispatcher shuts down; nothing else in this class stops it.
        /// </summary>
        private void Dispatcher_ShutdownStarted(object sender, EventArgs e)
        {
            if (m_clockInfoWatcher != null)
            {
                m_clockInfoWatcher.Stop();
            }
        }
        #endregion
    }
}
