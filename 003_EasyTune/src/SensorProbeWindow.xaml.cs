/*
 * Shows the fan and temperature alert settings from a HardwareMonitorControl in two list views,
 * along with a scan-interval slider and combo box, and lets the user apply or cancel edits.
 * InitObjects loads the saved alert configs into raw lists, converts them into bindable control
 * collections and takes a per-row snapshot of each EnableAudio flag. Slider, check-box and
 * scan-interval handlers each call RefreshUnsavedChangeFlag, which compares the controls against
 * the loaded baselines and enables the Apply and Cancel buttons. Apply converts the control data
 * back, saves it and resets the baselines, while Cancel restores the baselines. SaveConfiguration
 * runs the same apply path for callers outside the window.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Shapes;
using Norrano.EnvironemntControl.HwMonitor;
using Norrano.EnvironemntControl.HwMonitor.SystemAlert;
using Norrano.Themes;
using Norrano.UserControls;

namespace EasyTune
{
    /// <summary>
    /// Interaction logic for SensorProbeWindow.xaml
    /// </summary>
    public partial class SensorProbeWindow : UserControl
    {
        #region Message Definition
        /// <summary>
        /// Caption used for every error message box this window shows when apply or cancel throws.
        /// </summary>
        private const string STR_MESSAGEBOX_TITLE = "Easy Tune";

        #endregion

        #region private attributes
        /// <summary>
        /// Define the minimum second for updating HardwareMonitor information.
        /// </summary>
        private const int MIN_SECONDS_UPDATE_HW_MONITOR_INFO = 0;
        /// <summary>
        /// Define the maximum second for updating HardwareMonitor information.
        /// </summary>
        private const int MAX_SECONDS_UPDATE_HW_MONITOR_INFO = 60;

        /// <summary>
        /// Backing delegate for SaveConfigurationCompleted, invoked directly by SaveConfiguration
        /// when a save succeeds.
        /// </summary>
        private EventHandler m_saveConfigurationCompletedHandler;
        /// <summary>
        /// Scan interval as last loaded or saved, used as the baseline against which the slider
        /// value is compared to detect a change.
        /// </summary>
        private int m_scanIntervalTimeOrg;
        /// <summary>
        /// Hardware monitor that alert configs are loaded from and saved to, either passed in or
        /// created by InitObjects.
        /// </summary>
        private HardwareMonitorControl m_hwmMgr;
        /// <summary>
        /// Bindable fan rows shown in _fanAlertListView, converted from m_fanAlertProbeConfigsOrg
        /// and converted back on apply.
        /// </summary>
        private ControlSystemAlertDataConfigCollection m_fanAlertProbeConfigs;
        /// <summary>
        /// Raw fan configs that LoadAlertConfig fills and SaveAlertConfig receives after the
        /// control rows are converted back into them.
        /// </summary>
        private List<SystemAlertDataConfig> m_fanAlertProbeConfigsOrg;
        /// <summary>
        /// EnableAudio value of each fan row at load or the last apply, kept in the same order as
        /// m_fanAlertProbeConfigs so index i refers to the same row.
        /// </summary>
        private List<bool> m_enableAudio4Fan;
        private ControlSystemAlertDataConfigCollection m_temperatureAlertProbeConfigs;
        private List<SystemAlertDataConfig> m_temperatureAlertProbeConfigsOrg;
        private List<bool> m_enableAudio4Temperature;

        /// <summary>
        /// Holds the change and save flags; SaveConfiguration reads the save flag and clears both
        /// flags after a successful save.
        /// </summary>
        private UnsavedChanges m_unsavedChangesRecorder;
        /// <summary>
        /// Set by btnApplyProfile_Click when saving throws, so that SaveConfiguration can stop
        /// before clearing flags or raising its event.
        /// </summary>
        private bool m_applyFailed = false;
        #endregion

        #region public event
        public event EventHandler SaveConfigurationCompleted
        {
            // Synchronized on an instance accessor locks on this object, so concurrent subscribe
            // and unsubscribe calls are serialized.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                m_saveConfigurationCompletedHandler += value;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                m_saveConfigurationCompletedHandler -= value;
            }
        }
        #endregion

        public SensorProbeWindow()
        {
            InitializeComponent();
            // Passing null makes InitObjects create and use its own HardwareMonitorControl.
            InitObjects(null);
        }

        public SensorProbeWindow(HardwareMonitorControl oHardwareMonitorManager)
        {
            InitializeComponent();
            InitObjects(oHardwareMonitorManager);
        }

        public int ScanIntervalTimeOrg
        {
            get
            {
                return (m_scanIntervalTimeOrg);
            }
            set
            {
                m_scanIntervalTimeOrg = value;
            }
        }

        /// <summary>
        /// Lets a caller outside the window persist pending edits. If the save flag is not set, it
        /// clears the flags and returns without saving. Otherwise it runs the Apply handler with
        /// null event args. If that apply failed, the flags stay set and no event is raised. On
        /// success it clears both flags and raises SaveConfigurationCompleted with null EventArgs.
        /// </summary>
        public void SaveConfiguration()
        {
            bool hasUnsavedChanges = false;
            m_unsavedChangesRecorder.GetSaveFlag(out hasUnsavedChanges);

            if (!hasUnsavedChanges)
            {
                m_unsavedChangesRecorder.SetFlags(false, false);
                return;
            }
            // Calling the click handler directly reuses its whole save path, including the message
            // box and the m_applyFailed flag.
            btnApplyProfile_Click(this, null);
            if (m_applyFailed)
            {
                return;
            }
            m_unsavedChangesRecorder.SetFlags(false, false);

            if (m_saveConfigurationCompletedHandler == null)
            {
                return;
            }
            m_saveConfigurationCompletedHandler(this, null);
        }

        /// <summary>
        /// Order matters here: the monitor is initialized before configs are loaded, the conversion
        /// fills the control collections, the EnableAudio snapshot is then taken from them, and the
        /// buttons are reset before the slider, combo and list views are wired up.
        /// </summary>
        private void InitObjects(HardwareMonitorControl oHardwareMonitorManager)
        {
            if (oHardwareMonitorManager != null)
            {
                m_hwmMgr = oHardwareMonitorManager;
            }
            else
            {
                m_hwmMgr = new HardwareMonitorControl();
            }
            m_fanAlertProbeConfigs = new ControlSystemAlertDataConfigCollection();
            m_fanAlertProbeConfigsOrg = new List<SystemAlertDataConfig>();
            m_enableAudio4Fan = new List<bool>();
            m_temperatureAlertProbeConfigs = new ControlSystemAlertDataConfigCollection();
            m_temperatureAlertProbeConfigsOrg = new List<SystemAlertDataConfig>();
            m_enableAudio4Temperature = new List<bool>();
            int cycleDetection = 0;
            // Must run before LoadAlertConfig, which reads through the same monitor.
            m_hwmMgr.Initialize(HardwareMonitorSourceTypes.HwRegister);
            // Fills the scan interval and the raw fan and temperature lists by ref. cycleDetection
            // starts at 0 and keeps that value if nothing is written back.
            m_hwmMgr.LoadAlertConfig(ref cycleDetection, 
                ref m_fanAlertProbeConfigsOrg, 
                ref m_temperatureAlertProbeConfigsOrg);
            SystemAlertDataConfigConverter converter = new SystemAlertDataConfigConverter();
            converter.ToControlConfigData(ref m_fanAlertProbeConfigsOrg,
                ref m_fanAlertProbeConfigs);
            converter.ToControlConfigData(ref m_temperatureAlertProbeConfigsOrg, 
                ref m_temperatureAlertProbeConfigs);

            // The loaded interval becomes the baseline that IsConfigurationChange compares the
            // slider against.
            m_scanIntervalTimeOrg = cycleDetection;
            InitEnableAudioTempArray(ref m_fanAlertProbeConfigs, 
                ref m_temperatureAlertProbeConfigs);
            // Creates the recorder on first use and disables Apply and Cancel, since nothing has
            // been edited yet.
            ResetUnsavedChangeFlag();
            Loaded += new RoutedEventHandler(SensorProbeWindow_Loaded);
            Unloaded += new RoutedEventHandler(SensorProbeWindow_Unloaded);
            // The slider is set to the loaded value before the change handler is attached, so
            // loading does not count as an edit.
            InitCycleDetectionGroup(cycleDetection);
            _fanAlertListView.ItemsSource = m_fanAlertProbeConfigs;
            _temperatureAlertListView.ItemsSource = m_temperatureAlertProbeConfigs;
        }

        /// <summary>
        /// Rebuilds the two EnableAudio snapshots from the current rows, one bool per row and in
        /// row order. It checks only the first element of each collection for its sensor type and
        /// throws ArgumentException on a mismatch. Empty collections yield empty snapshots.
        /// </summary>
        private void InitEnableAudioTempArray(
            ref ControlSystemAlertDataConfigCollection pFanDatas, 
            ref ControlSystemAlertDataConfigCollection pTemperatureDatas)
        {
            if (pFanDatas.Count > 0 && pFanDatas[0].Type != SensorTypes.Fan)
            {
                throw (new ArgumentException());
            }

            if (pTemperatureDatas.Count > 0 && pTemperatureDatas[0].Type != SensorTypes.Temperature)
            {
                throw (new ArgumentException());
            }

            if (m_enableAudio4Fan == null)
            {
                m_enableAudio4Fan = new List<bool>();
            }

            if (m_enableAudio4Temperature == null)
            {
                m_enableAudio4Temperature = new List<bool>();
            }
            // Clearing before refilling keeps each snapshot the same length as its collection when
            // it is rebuilt after apply or cancel.
            if (m_enableAudio4Fan.Count > 0)
            {
                m_enableAudio4Fan.Clear();
            }

            if (m_enableAudio4Temperature.Count > 0)
            {
                m_enableAudio4Temperature.Clear();
            }

            foreach(ControlSystemAlertDataConfig fanData in pFanDatas)
            {
                m_enableAudio4Fan.Add(fanData.EnableAudio);
            }

            foreach (ControlSystemAlertDataConfig temperatureData in pTemperatureDatas)
            {
                m_enableAudio4Temperature.Add(temperatureData.EnableAudio);
            }
        }

        /// <summary>
        /// Returns true as soon as any row's EnableAudio differs from its snapshot at the same
        /// index, checking fan rows before temperature rows. It returns false at once when both
        /// snapshots are empty or both collections are empty.
        /// </summary>
        private bool IsConfigurationChange4EnableAudio()
        {
            bool hasChanges = false;

            if (m_enableAudio4Fan.Count == 0 && m_enableAudio4Temperature.Count == 0)
            {
                return (hasChanges);
            }

            if (m_fanAlertProbeConfigs.Count == 0 && m_temperatureAlertProbeConfigs.Count == 0)
            {
                return (hasChanges);
            }
            for (int i = 0; i < m_enableAudio4Fan.Count; i++)
            {
                if (m_enableAudio4Fan[i] != m_fanAlertProbeConfigs[i].EnableAudio)
                {
                    hasChanges = true;
                    break;
                }
            }

            if (hasChanges)
            {
                return (hasChanges);
            }

            for (int i = 0; i < m_enableAudio4Temperature.Count; i++)
            {
                if (m_enableAudio4Temperature[i] != m_temperatureAlertProbeConfigs[i].EnableAudio)
                {
                    hasChanges = true;
                    break;
                }
            }

            if (hasChanges)
            {
                return (hasChanges);
            }
            return (hasChanges);
        }

        /// <summary>
        /// Also creates the recorder when it is null, so it must run before any method that calls
        /// SetChangeFlag or GetSaveFlag on it.
        /// </summary>
        private void ResetUnsavedChangeFlag()
        {
            if (m_unsavedChangesRecorder == null)
            {
                m_unsavedChangesRecorder = new UnsavedChanges();
            }
            m_unsavedChangesRecorder.SetFlags(false, false);
            _btnApplyProfile.IsEnabled = false;
            _btnCancelSetting.IsEnabled = false;
        }

        /// <summary>
        /// Central refresh point called after every edit, apply and cancel: it records whether
        /// anything differs from the baselines and enables or disables Apply and Cancel to match.
        /// </summary>
        private void RefreshUnsavedChangeFlag()
        {
            bool hasChanges = false;
            hasChanges = this.IsConfigurationChange();
            m_unsavedChangesRecorder.SetChangeFlag(hasChanges);
            _btnApplyProfile.IsEnabled = hasChanges;
            _btnCancelSetting.IsEnabled = hasChanges;
        }

        /// <summary>
        /// Checks for changes in a fixed order and stops at the first hit: scan interval, then any
        /// fan row's IsChanged, then any temperature row's IsChanged, then the EnableAudio
        /// snapshots.
        /// </summary>
        private bool IsConfigurationChange()
        {
            bool hasChanges = false;

            // The cast truncates the slider's double value, so a value of 12.7 compares as 12.
            int cycleDetection = (int)_sldCycleDetection.Value;
            if (cycleDetection != this.ScanIntervalTimeOrg)
            {
                hasChanges = true;
                return (hasChanges);
            }

            foreach(ControlSystemAlertDataConfig fanConfig in m_fanAlertProbeConfigs)
            {
                if (fanConfig.IsChanged)
                {
                    hasChanges = true;
                    break;
                }
            }
            if (hasChanges)
            {
                return (hasChanges);
            }

            foreach (ControlSystemAlertDataConfig temperatureConfig in m_temperatureAlertProbeConfigs)
            {
                if (temperatureConfig.IsChanged)
                {
                    hasChanges = true;
                    break;
                }
            }
            if (hasChanges)
            {
                return (hasChanges);
            }

            hasChanges = this.IsConfigurationChange4EnableAudio();
            if (hasChanges)
            {
                return (hasChanges);
            }
            return (hasChanges);
        }

        #region Event Handlers
        private void SensorProbeWindow_Loaded(object sender, RoutedEventArgs e)
        {
            
        }

        private void SensorProbeWindow_Unloaded(object sender, RoutedEventArgs e)
        {
            
        }

        /// <summary>
        /// Converts the control rows back into the raw lists and saves them with the slider's
        /// interval. It then resets the row styles, retakes the EnableAudio snapshot, makes the
        /// saved interval the new baseline and refreshes the buttons. Any exception sets
        /// m_applyFailed and is shown in a message box instead of being rethrown.
        /// </summary>
        private void btnApplyProfile_Click(object sender, RoutedEventArgs e)
        {
            int cycleDetection = 0;
            SystemAlertDataConfigConverter converter = new SystemAlertDataConfigConverter();
            // Cleared on every attempt so that SaveConfiguration only sees the result of the
            // current call.
            m_applyFailed = false;
            try
            {
                cycleDetection = (int)_sldCycleDetection.Value;
                converter.ToSaveTunningConfigData(ref m_fanAlertProbeConfigs,
                    ref m_fanAlertProbeConfigsOrg);
                converter.ToSaveTunningConfigData(ref m_temperatureAlertProbeConfigs,
                    ref m_temperatureAlertProbeConfigsOrg);
                m_hwmMgr.SaveAlertConfig(cycleDetection, 
                    ref m_fanAlertProbeConfigsOrg,
                    ref m_temperatureAlertProbeConfigsOrg);
                // These run only after SaveAlertConfig returns without throwing, so a failed save
                // leaves the baselines and snapshots as they were.
                this.RefreshFanAlertGroup();
                this.RefreshTemperatureAlertGroup();
                this.InitEnableAudioTempArray(ref m_fanAlertProbeConfigs,
                    ref m_temperatureAlertProbeConfigs);
                // Must be set before RefreshUnsavedChangeFlag, otherwise the saved slider value
                // would still count as a change.
                this.ScanIntervalTimeOrg = cycleDetection;
                this.RefreshUnsavedChangeFlag();
            }
            catch (Exception ex)
            {
                m_applyFailed = true;
                CustomMessageBox.Show(SensorProbeWindow.STR_MESSAGEBOX_TITLE, ex.Message);
            }
        }

        /// <summary>
        /// Restores every edited row with Undo, puts EnableAudio back from the snapshot and moves
        /// the slider back to the saved interval, then refreshes the buttons. Exceptions are shown
        /// in a message box.
        /// </summary>
        private void btnCancelSetting_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                foreach (ControlSystemAlertDataConfig fanConfig in m_fanAlertProbeConfigs)
                {
                    if (fanConfig.IsChanged)
                    {
                        fanConfig.Undo();
                    }
                }
                // EnableAudio is restored separately from Undo, by matching each row to its
                // snapshot entry at the same index.
                for (int i = 0; i < m_fanAlertProbeConfigs.Count; i++)
                {
                    if (m_fanAlertProbeConfigs[i].EnableAudio != m_enableAudio4Fan[i])
                    {
                        m_fanAlertProbeConfigs[i].EnableAudio = m_enableAudio4Fan[i];
                    }
                }

                foreach (ControlSystemAlertDataConfig temperatureConfig in m_temperatureAlertProbeConfigs)
                {
                    if (temperatureConfig.IsChanged)
                    {
                        temperatureConfig.Undo();
                    }
                }
                for (int i = 0; i < m_temperatureAlertProbeConfigs.Count; i++) 
                {
                    if (m_temperatureAlertProbeConfigs[i].EnableAudio != m_enableAudio4Temperature[i])
                    {
                        m_temperatureAlertProbeConfigs[i].EnableAudio = m_enableAudio4Temperature[i];
                    }
                }
                this.InitEnableAudioTempArray(ref m_fanAlertProbeConfigs,
                    ref m_temperatureAlertProbeConfigs);
                // If this changes the slider value, it also raises ScanTimeSlider_ValueChanged,
                // which refreshes the flags once more.
                _sldCycleDetection.Value = this.ScanIntervalTimeOrg;
                this.RefreshUnsavedChangeFlag();
            }
            catch (Exception ex)
            {
                CustomMessageBox.Show(SensorProbeWindow.STR_MESSAGEBOX_TITLE, ex.Message);
            }
        }
        #endregion

        /// <summary>
        /// Sets the slider range to 0–60 and its value to the loaded interval, then fills the combo
        /// with "Disable" followed by "1" to "60", so that each combo index equals its interval in
        /// seconds: index 15 is "15". Setup is skipped when the combo's AlternationCount is above
        /// zero.
        /// </summary>
        private void InitCycleDetectionGroup(int cycleDetection)
        {
            if (_cmbCycleDetection.AlternationCount > 0)
            {
                return;
            }

            _sldCycleDetection.Minimum = 0;
            _sldCycleDetection.Maximum = 60;
            _sldCycleDetection.Value = cycleDetection;
            _sldCycleDetection.ValueChanged += new RoutedPropertyChangedEventHandler<double>(ScanTimeSlider_ValueChanged);

            for (int i = 0; i <= MAX_SECONDS_UPDATE_HW_MONITOR_INFO; i += 1)
            {
                if (i == 0)
                {
                    _cmbCycleDetection.Items.Add("Disable");
                }
                else
                {
                    _cmbCycleDetection.Items.Add(i.ToString());
                }
            }
            // Works because the item at index n is the entry for n seconds, with index 0 being
            // "Disable".
            _cmbCycleDetection.SelectedIndex = cycleDetection;
        }

        private void RefreshFanAlertGroup()
        {
            RefreshAlertGroup(ref m_fanAlertProbeConfigs);
        }

        private void RefreshTemperatureAlertGroup()
        {
            RefreshAlertGroup(ref m_temperatureAlertProbeConfigs);
        }

        /// <summary>
        /// Puts each row's CurrentIndex back to its ActiveIndex and clears IsStyleChanged after a
        /// save. The first write sets CurrentIndex to 1 when both indexes are 0, and to 0
        /// otherwise, so at least one of the two writes changes the value. For example, with
        /// ActiveIndex 0 and CurrentIndex 0 it goes 1 then 0, and with ActiveIndex 4 and
        /// CurrentIndex 4 it goes 0 then 4.
        /// </summary>
        private void RefreshAlertGroup(ref ControlSystemAlertDataConfigCollection pControlSystemAlertDataConfig)
        {
            int index = 0;
            foreach (ControlSystemAlertDataConfig controlSystemAlertDataConfigInfo in pControlSystemAlertDataConfig)
            {
                index = 0;
                if (controlSystemAlertDataConfigInfo.ActiveIndex == 0 && controlSystemAlertDataConfigInfo.CurrentIndex == 0)
                {
                    index = 1;
                }
                controlSystemAlertDataConfigInfo.CurrentIndex = index;
                controlSystemAlertDataConfigInfo.CurrentIndex = controlSystemAlertDataConfigInfo.ActiveIndex;
                controlSystemAlertDataConfigInfo.IsStyleChanged = false;
            }
        }
        #region Event handlers for ScanInterval
        #region ScanTime slider Event Handler
        /// <summary>
        /// Any movement of the scan-interval slider rechecks all pending changes, not only the
        /// interval.
        /// </summary>
        private void ScanTimeSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            RefreshUnsavedChangeFlag();
        }
        #endregion
        #endregion

        #region EventHandler for FanAlert
        /// <summary>
        /// Runs for each fan row container once it loads. It finds the row's first Slider and first
        /// CheckBox by a depth-first visual-tree search and attaches the change handlers. The
        /// method exits early if the row has no config data context or no slider, and a missing
        /// check box only skips the check-box handlers.
        /// </summary>
        private void FanAlertListViewItem_Loaded(object sender, RoutedEventArgs e)
        {
            ListViewItem selectedItem = sender as ListViewItem;
            if (selectedItem == null)
            {
                return;
            }

            ControlSystemAlertDataConfig selectedData = selectedItem.DataContext
                                                        as ControlSystemAlertDataConfig;
            if (selectedData == null)
            {
                return;
            }

            Slider alertProbeSlider = GetVisualChild<Slider>(selectedItem);
            if (alertProbeSlider == null)
            {
                return;
            }

            // The slider's positions index into Parameters, so 5 parameters give a range of 0 to
            // 4.
            alertProbeSlider.Maximum = selectedData.Parameters.Count - 1;
            alertProbeSlider.ValueChanged += new RoutedPropertyChangedEventHandler<double>(FanAlertSlider_ValueChanged);

            CheckBox enableAudioCheckBox = GetVisualChild<CheckBox>(selectedItem);
            if (enableAudioCheckBox == null)
            {
                return;
            }

            enableAudioCheckBox.Checked += new RoutedEventHandler(FanCheckBox_Checked);
            enableAudioCheckBox.Unchecked += new RoutedEventHandler(FanCheckBox_Unchecked);
        }

        /// <summary>
        /// Finds the row whose Title equals the slider's Tag text. When the row has unsaved edits,
        /// the slider switches once to the alternate colour and style; when it has none, it
        /// switches back once to the normal look. IsStyleChanged records the current look so that
        /// the restyling happens only on a transition. The handler then refreshes the
        /// unsaved-change flags.
        /// </summary>
        private void FanAlertSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            Slider selectedSlider;
            int index = 0;
            string string2Compare = string.Empty;
            ControlSystemAlertDataConfig targetSystemAlertDataConfig = null;

            selectedSlider = sender as Slider;
            if (selectedSlider == null)
            {
                return;
            }
            string2Compare = selectedSlider.Tag.ToString();
            index = this.SearchDataIndex(string2Compare, ref m_fanAlertProbeConfigs);
            if (index == -1)
            {
                return;
            }
            targetSystemAlertDataConfig = m_fanAlertProbeConfigs[index];
            // A CurrentIndex of -1 ends the handler before any restyle or flag refresh.
            if (targetSystemAlertDataConfig.CurrentIndex == -1)
            {
                return;
            }
            if (targetSystemAlertDataConfig.IsChanged)
            {
                if (!targetSystemAlertDataConfig.IsStyleChanged)
                {
                    RepeatButton decreaseRepeatButton = SliderParser.GetDecreaseRepeatButton(selectedSlider);
                    // FindResource looks the style up through this control's resource chain and
                    // throws if the key is not found.
                    decreaseRepeatButton.Style = (Style)this.FindResource("SliderLeftRepeatButtonStyleEx");

                    Border trackBackground = SliderParser.GetTrackBackground(selectedSlider);
                    trackBackground.BorderBrush = new SolidColorBrush(SliderParser.GetAlterColor());


                    Ellipse thumbBackground = SliderParser.GetThumbBackground(selectedSlider);
                    thumbBackground.Fill = new SolidColorBrush(SliderParser.GetAlterColor());

                    targetSystemAlertDataConfig.IsStyleChanged = true;
                }
            }
            else
            {
                if (targetSystemAlertDataConfig.IsStyleChanged)
                {
                    RepeatButton decreaseRepeatButton = SliderParser.GetDecreaseRepeatButton(selectedSlider);
                    decreaseRepeatButton.Style = (Style)this.FindResource("SliderLeftRepeatButtonStyleEx2");

                    Border trackBackground = SliderParser.GetTrackBackground(selectedSlider);
                    trackBackground.BorderBrush = new SolidColorBrush(SliderParser.GetNormalColor());

                    Ellipse thumbBackground = SliderParser.GetThumbBackground(selectedSlider);
                    thumbBackground.Fill = new SolidColorBrush(SliderParser.GetNormalColor());

                    targetSystemAlertDataConfig.IsStyleChanged = false;
                }
            }
            this.RefreshUnsavedChangeFlag();
        }

        /// <summary>
        /// Fan check-box changes only re-evaluate the pending changes, which include the
        /// EnableAudio snapshot comparison.
        /// </summary>
        private void FanCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            CheckBox selectedCheckBox = sender as CheckBox;
            if (selectedCheckBox == null)
            {
                return;
            }
            this.RefreshUnsavedChangeFlag();
        }

        private void FanCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            CheckBox selectedCheckBox = sender as CheckBox;
            if (selectedCheckBox == null)
            {
                return;
            }
            this.RefreshUnsavedChangeFlag();
        }

        /// <summary>
        /// Finds the element matches specified string.
        /// </summary>
        private int SearchDataIndex(string string2Compare, ref ControlSystemAlertDataConfigCollection pSourceDatas)
        {
            // Linear scan that returns the position of the first row whose Title equals
            // string2Compare, or -1 when none does. With duplicate titles the first match wins.
            // Plain string inequality makes the comparison ordinal and case-sensitive.
            bool hasFind = false;
            int index = 0;

            foreach(ControlSystemAlertDataConfig element in pSourceDatas)
            {
                if (element.Title != string2Compare)
                {
                    index++;
                    continue;
                }
                else
                {
                    hasFind =true;
                    break;
                }
            }
            index = hasFind?index:-1;
            return(index);
        }
        #endregion

        #region EventHandler for TemperatureAlert
        /// <summary>
        /// Temperature counterpart of FanAlertListViewItem_Loaded: it sets the slider range from
        /// the row's parameter count and attaches the temperature slider and check-box handlers.
        /// </summary>
        private void TemperatureAlertListViewItem_Loaded(object sender, RoutedEventArgs e)
        {
            ListViewItem selectedItem = sender as ListViewItem;
            if (selectedItem == null)
            {
                return;
            }

            ControlSystemAlertDataConfig selectedData = selectedItem.DataContext
                                                        as ControlSystemAlertDataConfig;
            if (selectedData == null)
            {
                return;
            }

            Slider alertProbeSlider = GetVisualChild<Slider>(selectedItem);
            if (alertProbeSlider == null)
            {
                return;
            }

            // Parameters.Count of 3 gives slider positions 0, 1 and 2.
            alertProbeSlider.Maximum = selectedData.Parameters.Count - 1;
            alertProbeSlider.ValueChanged += new RoutedPropertyChangedEventHandler<double>(TemperatureAlertSlider_ValueChanged);

            CheckBox enableAudioCheckBox = GetVisualChild<CheckBox>(selectedItem);
            if (enableAudioCheckBox == null)
            {
                return;
            }

            enableAudioCheckBox.Checked += new RoutedEventHandler(TemperatureCheckBox_Checked);
            enableAudioCheckBox.Unchecked += new RoutedEventHandler(TemperatureCheckBox_Unchecked);
        }

        /// <summary>
        /// Same restyle and refresh logic as FanAlertSlider_ValueChanged, but the Tag is looked up
        /// in the temperature collection.
        /// </summary>
        private void TemperatureAlertSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            Slider selectedSlider;
            int index = 0;
            string string2Compare = string.Empty;
            ControlSystemAlertDataConfig targetSystemAlertDataConfig = null;
            selectedSlider = sender as Slider;
            if (selectedSlider == null)
            {
                return;
            }
            string2Compare = selectedSlider.Tag.ToString();
            index = this.SearchDataIndex(string2Compare, ref m_temperatureAlertProbeConfigs);
            if (index == -1)
            {
                return;
            }
            targetSystemAlertDataConfig = m_temperatureAlertProbeConfigs[index];
            if (targetSystemAlertDataConfig.CurrentIndex == -1)
            {
                return;
            }
            if (targetSystemAlertDataConfig.IsChanged)
            {
                if (!targetSystemAlertDataConfig.IsStyleChanged)
                {
                    RepeatButton decreaseRepeatButton = SliderParser.GetDecreaseRepeatButton(selectedSlider);
                    decreaseRepeatButton.Style = (Style)this.FindResource("SliderLeftRepeatButtonStyleEx");

                    Border trackBackground = SliderParser.GetTrackBackground(selectedSlider);
                    trackBackground.BorderBrush = new SolidColorBrush(SliderParser.GetAlterColor());


                    Ellipse thumbBackground = SliderParser.GetThumbBackground(selectedSlider);
                    thumbBackground.Fill = new SolidColorBrush(SliderParser.GetAlterColor());

                    targetSystemAlertDataConfig.IsStyleChanged = true;
                }
            }
            else
            {
                if (targetSystemAlertDataConfig.IsStyleChanged)
                {
                    RepeatButton decreaseRepeatButton = SliderParser.GetDecreaseRepeatButton(selectedSlider);
                    decreaseRepeatButton.Style = (Style)this.FindResource("SliderLeftRepeatButtonStyleEx2");

                    Border trackBackground = SliderParser.GetTrackBackground(selectedSlider);
                    trackBackground.BorderBrush = new SolidColorBrush(SliderParser.GetNormalColor());

                    Ellipse thumbBackground = SliderParser.GetThumbBackground(selectedSlider);
                    thumbBackground.Fill = new SolidColorBrush(SliderParser.GetNormalColor());

                    targetSystemAlertDataConfig.IsStyleChanged = false;
                }
            }
            this.RefreshUnsavedChangeFlag();
        }

        /// <summary>
        /// Like the fan handlers, this only re-evaluates pending changes.
        /// </summary>
        private void TemperatureCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            CheckBox selectedCheckBox = sender as CheckBox;
            if (selectedCheckBox == null)
            {
                return;
            }
            this.RefreshUnsavedChangeFlag();
        }

        private void TemperatureCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            CheckBox selectedCheckBox = sender as CheckBox;
            if (selectedCheckBox == null)
            {
                return;
            }
            this.RefreshUnsavedChangeFlag();
        }

        #endregion

        /// <summary>
        /// Depth-first search that returns the first descendant of type T. Each child is tested
        /// before its own subtree, and children are visited in index order. It returns null when no
        /// match exists, including when the parent has no visual children.
        /// </summary>
        private static T GetVisualChild<T>(System.Windows.DependencyObject parent) where T : System.Windows.Media.Visual
        {
            T child = default(T);
            int numVisuals = System.Windows.Media.VisualTreeHelper.GetChildrenCount(parent);

            for (int i = 0; i < numVisuals; i++)
            {
                System.Windows.Media.Visual visualInfo =
                    (System.Windows.Media.Visual)System.Windows.Media.VisualTreeHelper.GetChild(parent, i);

                child = visualInfo as T;
                if (child == null)
                {
                    // Descends into a child that is not a T before moving on to the next sibling,
                    // so a nested match is found before a later sibling is tested.
                    child = GetVisualChild<T>(visualInfo);
                }
                if (child != null)
                {
                    break;
                }
            }

            return (child);
        }
    }
}
