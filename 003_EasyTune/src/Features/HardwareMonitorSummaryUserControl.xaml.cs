/*
 * Shows one of two hardware-monitor panels at a time, an emphasis panel or a clock panel, inside
 * an expander, and starts or stops the timer of the panel that is in view. StartTimer, StopTimer
 * and IsStartTimer pick their panel from the navigation bar's CurrentNavigationButtonType:
 * Previous maps to the emphasis panel and Next to the clock panel. The bar's Previous and Next
 * clicks swap which panel is visible, and they restart a timer only while the expander is open.
 * Loaded, Unloaded, Expanded and Collapsed drive the same timer calls. Setting
 * MotherboardProductType can change the background brush, and the system-information click
 * launches an external console with a hardware-monitor argument.
 */
namespace EasyTune.Features
{
    #region Using Directives

    using EasyTune.Features.CustomUserControls;
    using AutoTune.Themes;
    using EasyTune.Themes;
    using Norrano.SkinColor;
    using Norrano.SystemManagement;
    using System;
    using System.IO;
    using System.Windows;
    using System.Windows.Controls;

    #endregion

    /// <summary>
    /// Interaction logic for HardwareMonitorSummaryUserControl.xaml
    /// </summary>
    public partial class HardwareMonitorSummaryUserControl : UserControl
    {
        #region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        public HardwareMonitorSummaryUserControl()
        {
            // InitializeComponent must run before anything else, because every later method
            // reaches the named parts it creates: the navigation bar, both panels and the
            // expander.
            this.InitializeComponent();

            // Hooking Loaded and Unloaded makes the active timer run only while the control is in
            // the visual tree.
            this.Loaded += this.HardwareMonitorSummaryUserControl_Loaded;
            this.Unloaded += this.HardwareMonitorSummaryUserControl_Unloaded;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Defaults to MotherboardProductTypes.Default, which the change handler ignores. Every
        /// change raises OnMotherboardProductTypeChanged, whether it comes from the wrapper, a
        /// binding or a style.
        /// </summary>
        public static readonly DependencyProperty MotherboardProductTypeProperty = DependencyProperty.Register("MotherboardProductType", typeof(MotherboardProductTypes), typeof(HardwareMonitorSummaryUserControl), new UIPropertyMetadata(MotherboardProductTypes.Default, OnMotherboardProductTypeChanged));

        #region MotherboardProductType
        /// <summary>
        /// Gets or sets the MotherboardProductType.
        /// </summary>
        /// <returns>Returns the MotherboardProductType.</returns>
        public MotherboardProductTypes MotherboardProductType
        {
            get { return (MotherboardProductTypes)GetValue(MotherboardProductTypeProperty); }
            set
            {
                SetValue(MotherboardProductTypeProperty, value);
            }
        }
        #endregion

        /// <summary>
        /// Start timer.
        /// </summary>
        public void StartTimer()
        {
            // Without the navigation bar there is no way to tell which panel is active, so nothing
            // is started.
            if (null == this.summaryNavigationBar)
                return;

            // Previous starts the emphasis panel and Next starts the clock panel. Any other button
            // type starts nothing.
            switch (this.summaryNavigationBar.CurrentNavigationButtonType)
            {
                case HardwareMonitorNavigationButtonTypes.Previous:
                    
                    this.emphasisMonitorPanel.StartTimer();
                    break;
                    
                case HardwareMonitorNavigationButtonTypes.Next:

                    this.clockMonitorPanel.StartTimer();
                    break;
            }
        }

        /// <summary>
        /// Stop timer.
        /// </summary>
        public void StopTimer()
        {
            if (null == this.summaryNavigationBar)
                return;

            // Uses the same mapping as StartTimer, so StopTimer stops whichever panel StartTimer
            // would have started.
            switch (this.summaryNavigationBar.CurrentNavigationButtonType)
            {
                case HardwareMonitorNavigationButtonTypes.Previous:

                    this.emphasisMonitorPanel.StopTimer();
                    break;
    
                case HardwareMonitorNavigationButtonTypes.Next:
                    
                    this.clockMonitorPanel.StopTimer();
                    break;
            }
        }

        /// <summary>
        /// Start timer.
        /// </summary>
        /// <returns>Returns true - have been running, or returns false - not running.</returns>
        public bool IsStartTimer()
        {
            // Stays false when the bar is missing or the button type is neither Previous nor Next.
            bool presult = false;

            if (null == this.summaryNavigationBar)
                return presult;

            switch (this.summaryNavigationBar.CurrentNavigationButtonType)
            {
                case HardwareMonitorNavigationButtonTypes.Previous:

                    presult = this.emphasisMonitorPanel.IsStartTimer();
                    break;
                    
                case HardwareMonitorNavigationButtonTypes.Next:
                    
                    presult = this.clockMonitorPanel.IsStartTimer();
                    break;
            }

            return presult;
        }

        #endregion
        #region Event Handlers

        #region Private Event Handlers
                       
        /// <summary>
        /// On loaded.
        /// </summary>
        /// <param name="sender">Event sender object.</param>
        /// <param name="e">Event parameter object.</param>
        private void HardwareMonitorSummaryUserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Checking first avoids a second start when the control is loaded again while the
            // timer still runs.
            if (false == IsStartTimer())
                StartTimer();
        }

        /// <summary>
        /// On unloaded.
        /// </summary>
        /// <param name="sender">Event sender object.</param>
        /// <param name="e">Event parameter object.</param>
        private void HardwareMonitorSummaryUserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Stops the active panel when the control leaves the tree, so no timer keeps firing
            // for a control that is not shown.
            if (IsStartTimer())
                StopTimer();
        }

        /// <summary>
        /// Stop monitor.
        /// </summary>
        /// <param name="sender">Event sender object.</param>
        /// <param name="e">Event parameter object.</param>
        private void expanderButton_Collapsed(object sender, RoutedEventArgs e)
        {
            // Collapsing the expander halts polling for the active panel. Expanding it again
            // restarts that panel.
            this.StopTimer();
        }

        /// <summary>
        /// Start monitor.
        /// </summary>
        /// <param name="sender">Event sender object.</param>
        /// <param name="e">Event parameter object.</param>
        private void expanderButton_Expanded(object sender, RoutedEventArgs e)
        {
            this.StartTimer();
        }

        /// <summary>
        /// Previous click.
        /// </summary>
        /// <param name="sender">Event sender object.</param>
        /// <param name="e">Event parameter object.</param>
        private void summaryNavigationBar_PreviousClick(object sender, RoutedEventArgs e)
        {
            // Ignores the event unless the navigation bar raised it.
            if (!(sender is HardwareMonitorNavigationBar))
                return;

            // The emphasis timer is stopped before the panel is hidden, so a hidden panel is not
            // left polling.
            this.emphasisMonitorPanel.StopTimer();

            this.emphasisMonitorPanel.Visibility = Visibility.Hidden;
            
            this.clockMonitorPanel.Visibility = Visibility.Visible;

            // The clock timer is started only when the expander is open. A collapsed summary stays
            // idle until expanderButton_Expanded runs.
            if (true == this.expanderButton.IsExpanded)
                this.clockMonitorPanel.StartTimer();
        }

        /// <summary>
        /// Next click.
        /// </summary>
        /// <param name="sender">Event sender object.</param>
        /// <param name="e">Event parameter object.</param>
        private void summaryNavigationBar_NextClick(object sender, RoutedEventArgs e)
        {
            // Mirror of the Previous handler, with the two panels swapped.
            if (!(sender is HardwareMonitorNavigationBar))
                return;

            this.clockMonitorPanel.StopTimer();

            this.clockMonitorPanel.Visibility = Visibility.Hidden;
            
            this.emphasisMonitorPanel.Visibility = Visibility.Visible;

            if (true == this.expanderButton.IsExpanded)
                this.emphasisMonitorPanel.StartTimer();
        }

        /// <summary>
        /// Show SIV.
        /// </summary>
        /// <param name="sender">Event sender object.</param>
        /// <param name="e">Event parameter object.</param>
        private void summaryNavigationBar_ShowSystemInformationClick(object sender, RoutedEventArgs e)
        {
            string strProcessName = string.Empty;
            string strProcessFullPath = string.Empty;

            // Builds <Program Files>\NORRANO\SIV\ThermalConsole.exe and returns quietly when the
            // file is absent.
            strProcessFullPath = Path.Combine(this.RetrieveProgramFilesx86(), "NORRANO", "SIV", "ThermalConsole.exe");
            if (false == File.Exists(strProcessFullPath))
                return;

            AppProcess appProcess = new AppProcess(strProcessFullPath);

            // Asks the console to open in its hardware-monitor mode.
            appProcess.Arguments = "-hardwaremonitor";

            if (false == appProcess.Exists)
                return;

            appProcess.Start();
        }

        /// <summary>
        /// Retrieve PROGRAMFILES(X86).
        /// </summary>
        /// <returns>Return location or else empty.</returns>
        private string RetrieveProgramFilesx86()
        {
            // IntPtr.Size of 8 means a 64-bit process. PROCESSOR_ARCHITEW6432 is set for a 32-bit
            // process running under WOW64. In both cases the OS is 64-bit, so the x86 folder is
            // used; otherwise plain ProgramFiles is used.
            if ((IntPtr.Size == 8) || (!String.IsNullOrEmpty(Environment.GetEnvironmentVariable("PROCESSOR_ARCHITEW6432"))))
            {
                return Environment.GetEnvironmentVariable("ProgramFiles(x86)");
            }
            return Environment.GetEnvironmentVariable("ProgramFiles");
        }

        /// <summary>
        /// Handles the motherboard product type change event.
        /// </summary>
        /// <param name="newMotherboardProductType">New motherboard product type.</param>
        private void HandleOnMotherboardProductTypeChanged(MotherboardProductTypes newMotherboardProductType)
        {
            // Relies on enum ordering. Only values from G1Sniper through G1SniperX inclusive
            // change the brush; Default and values outside that range leave Background as it is.
            if ((newMotherboardProductType != MotherboardProductTypes.Default) && (MotherboardProductTypes.G1Sniper <= newMotherboardProductType) && (newMotherboardProductType <= MotherboardProductTypes.G1SniperX))
                this.Background = AppColorThemeFinder.FindWindowBackgroundBrush(this, newMotherboardProductType, false);
        }
        #endregion

        #region Private Static Event Handlers

        /// <summary>
        /// Triggered on MotherboardProductType changed.
        /// </summary>
        /// <param name="obj">Event sender object.</param>
        /// <param name="args">Event parameter object.</param>
        private static void OnMotherboardProductTypeChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            HardwareMonitorSummaryUserControl currentUserControl = null;
            MotherboardProductTypes motherboardProductType = MotherboardProductTypes.Default;

            // The callback is static, so it recovers the instance from obj and ignores any other
            // object type.
            currentUserControl = obj as HardwareMonitorSummaryUserControl;
            if (null == currentUserControl)
                return;

            // Failures in the cast or the theme lookup are swallowed, which leaves the previous
            // background in place.
            try
            {
                motherboardProductType = (MotherboardProductTypes)args.NewValue;
                currentUserControl.HandleOnMotherboardProductTypeChanged(motherboardProductType);
            }
            catch
            {
            }
        }
        #endregion

        #endregion
    }
}
