/*
 * A WPF user control that lets the user edit frequency, voltage and phase settings, each item
 * shown with one slider in one of three list views. When the control loads, each group is read
 * from PowerProtectionControl into an original TuningConfigData list and converted into a
 * ControlConfigDataCollection bound to its list view. Moving a slider restyles it and checks
 * whether any item in any group reports IsChanged, which drives the Apply and Cancel buttons and
 * the UnsavedChanges recorder. Apply converts each changed group back and writes it through
 * SetData, and Cancel undoes the changed items. SaveConfiguration reuses Apply when the recorder
 * reports a save flag and raises SaveConfigurationCompleted only if Apply succeeded.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Shapes;
using System.Windows.Media;

using Microsoft.Win32;

using Norrano.Themes;
using Norrano.UserControls;
using Norrano.Diagnostics;

using Norrano.EasyTune;
using Norrano.EasyTune.Common;
using Norrano.EasyTune.DataStructure;
using Norrano.EasyTune.Overclock;


namespace EasyTune
{
    /// <summary>
    /// Interaction logic for PowerControlWindow.xaml
    /// </summary>
    public partial class PowerControlWindow : UserControl
    {
        #region Parameters
        #region Constant
        const String STR_MESSAGEBOX_TITLE = "Easy Tune";
        #endregion

        #region Events
        public event EventHandler SaveConfigurationCompleted;

        #endregion

        #region Member
        /// <summary>
        /// Converts in both directions between the raw TuningConfigData lists and the
        /// ControlConfigData items the list views bind to.
        /// </summary>
        private TuningConfigDataConverter m_configDataConverter = new TuningConfigDataConverter();

        /// <summary>
        /// Frequency items exactly as read from PowerProtectionControl, kept so Apply can give the
        /// converter both the original and the edited collection.
        /// </summary>
        private List<TuningConfigData> m_frequencySrcOrg = new List<TuningConfigData>();

        /// <summary>
        /// Frequency items bound to _frequencyListView; their IsChanged values decide whether Apply
        /// writes this group.
        /// </summary>
        private ControlConfigDataCollection m_frequencySrc = new ControlConfigDataCollection();

        /// <summary>
        /// The voltage and phase fields below pair an original list with a bound collection in the
        /// same way as the frequency pair.
        /// </summary>
        private List<TuningConfigData> m_voltageSrcOrg = new List<TuningConfigData>();

        private ControlConfigDataCollection m_voltageSrc = new ControlConfigDataCollection();

        private List<TuningConfigData> m_phaseSrcOrg = new List<TuningConfigData>();

        private ControlConfigDataCollection m_phaseSrc = new ControlConfigDataCollection();


        /// <summary>
        /// The source and target of all three groups through GetData and SetData; created once in
        /// the constructor.
        /// </summary>
        private PowerProtectionControl m_powerControl = null;

        /// <summary>
        /// Holds the change and save flags; ResetUnsavedChangeFlag creates it on first use.
        /// </summary>
        private UnsavedChanges m_unsavedChangesRecorder = null;

        /// <summary>
        /// Set by btnApplyButton_Click when writing throws, so SaveConfiguration can stop before it
        /// clears the flags and raises SaveConfigurationCompleted.
        /// </summary>
        private Boolean m_applyFailed = false;
        #endregion
        #endregion

        #region Initialization
        public PowerControlWindow()
        {
            this.InitializeComponent();
            // Setting data is read in the Loaded handler, not here, so the constructor only
            // creates the power control and clears the flags; an exception from those steps is
            // shown in a message box instead of being thrown.
            this.Loaded += PowerControlWindow_Loaded;
            this.Unloaded += PowerControlWindow_Unloaded;

            try
            {
                if (this.m_powerControl == null)
                {
                    this.m_powerControl = new PowerProtectionControl();
                }

                this.ResetUnsavedChangeFlag();
            }
            catch (Exception ex)
            {
                CustomMessageBox.Show(STR_MESSAGEBOX_TITLE, ex.Message);
            }
        }
        #endregion

        #region Public
        /// <summary>
        /// When the recorder's save flag is false, the flags are cleared and nothing is written.
        /// Otherwise the Apply handler does the writing, and if it fails the method returns with
        /// the flags untouched, so the changes stay pending.
        /// </summary>
        public void SaveConfiguration()
        {
            Boolean isSave = false;


            this.m_unsavedChangesRecorder.GetSaveFlag(out isSave);

            if (!isSave)
            {
                this.m_unsavedChangesRecorder.SetFlags(false, false);

                return;
            }


            // The null sender and event arguments are harmless because the handler reads neither.
            this.btnApplyButton_Click(null, null);

            if (this.m_applyFailed)
            {
                return;
            }


            this.m_unsavedChangesRecorder.SetFlags(false, false);

            if (this.SaveConfigurationCompleted != null)
            {
                this.SaveConfigurationCompleted(this, null);
            }
        }
        #endregion

        #region Private
        /// <summary>
        /// Creates the recorder if needed, clears both flags and disables Apply and Cancel; it runs
        /// after construction, after a successful Apply and after Cancel.
        /// </summary>
        private void ResetUnsavedChangeFlag()
        {
            if (m_unsavedChangesRecorder == null)
            {
                m_unsavedChangesRecorder = new UnsavedChanges();
            }


            m_unsavedChangesRecorder.SetFlags(false, false);


            this._btnApplySetting.IsEnabled = false;
            this._btnCancelSetting.IsEnabled = false;
        }

        /// <summary>
        /// Apply and Cancel are enabled exactly when IsConfigurationChange finds at least one
        /// changed item, and the recorder's change flag gets the same value.
        /// </summary>
        private void RefreshUnsavedChangeFlag()
        {
            Boolean isChange = false;

            isChange = IsConfigurationChange();

            m_unsavedChangesRecorder.SetChangeFlag(isChange);

            this._btnApplySetting.IsEnabled = isChange;
            this._btnCancelSetting.IsEnabled = isChange;
        }

        /// <summary>
        /// Scans frequency, then voltage, then phase, and returns true at the first item whose
        /// IsChanged is set. It returns false when every group is empty or unchanged.
        /// </summary>
        private Boolean IsConfigurationChange()
        {
            Boolean isChange = false;


            foreach (ControlConfigData m_controlConfigData in m_frequencySrc)
            {
                if (m_controlConfigData.IsChanged)
                {
                    isChange = true;

                    break;
                }
            }
            if (isChange)
            {
                return isChange;
            }


            foreach (ControlConfigData m_controlConfigData in m_voltageSrc)
            {
                if (m_controlConfigData.IsChanged)
                {
                    isChange = true;

                    break;
                }
            }
            if (isChange)
            {
                return isChange;
            }


            foreach (ControlConfigData m_controlConfigData in m_phaseSrc)
            {
                if (m_controlConfigData.IsChanged)
                {
                    isChange = true;

                    break;
                }
            }
            if (isChange)
            {
                return isChange;
            }


            return isChange;
        }

        /// <summary>
        /// Called after a successful Apply. It sets each item's CurrentIndex to its ActiveIndex and
        /// clears IsStyleChanged, so the next slider event can restyle from a clean state.
        /// </summary>
        private void RefreshGroupListView(ref ControlConfigDataCollection pControlConfigDatas)
        {
            Int32 m_foundIndex = 0;


            foreach (ControlConfigData m_controlConfigData in pControlConfigDatas)
            {
                m_foundIndex = 0;


                if (m_controlConfigData.ActiveIndex == 0 && m_controlConfigData.CurrentIndex == 0)
                {
                    m_foundIndex = 1;
                }


                // When ActiveIndex and CurrentIndex are both 0, CurrentIndex goes to 1 here and
                // back to 0 on the next line, so the property does change in between. Otherwise it
                // is set to 0 and then to ActiveIndex.
                m_controlConfigData.CurrentIndex = m_foundIndex;
                m_controlConfigData.CurrentIndex = m_controlConfigData.ActiveIndex;

                m_controlConfigData.IsStyleChanged = false;
            }
        }
        #endregion

        #region Event Handler
        private void PowerControlWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Each Init method catches and logs its own failure, so one group failing to load does
            // not stop the other groups from loading.
            this.InitFrequencyData();
            this.InitVoltageData();
            this.InitPhaseData();
        }

        private void PowerControlWindow_Unloaded(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// For each group that has at least one changed item, the converter builds a save list from
        /// the original and edited collections, and SetData writes the whole group in one call.
        /// Groups are written in the order frequency, phase, voltage. If any step throws, later
        /// groups are not written, the views and flags are not reset, m_applyFailed is set, and the
        /// error is logged to the event log and shown in a message box.
        /// </summary>
        private void btnApplyButton_Click(object sender, RoutedEventArgs e)
        {
            List<SaveTunningConfigData> m_saveParameters_FrequencyArrayList = new List<SaveTunningConfigData>();
            List<SaveTunningConfigData> m_saveParameters_PhaseArrayList = new List<SaveTunningConfigData>();
            List<SaveTunningConfigData> m_saveParameters_VoltageArrayList = new List<SaveTunningConfigData>();
            WindowsEventLog m_logger = null;

            this.m_applyFailed = false;


            try
            {
                // The loop only tests whether the group has any change; the break makes the
                // conversion and write happen once per group rather than once per changed item.
                foreach (ControlConfigData m_controlConfigData in m_frequencySrc)
                {
                    if (m_controlConfigData.IsChanged)
                    {
                        m_configDataConverter.ToSaveTunningConfigData(ref m_frequencySrcOrg, ref m_frequencySrc, ref m_saveParameters_FrequencyArrayList);


                        this.m_powerControl.SetData(VoltageControlTypes.Frequency, ref m_saveParameters_FrequencyArrayList);


                        break;
                    }
                }


                foreach (ControlConfigData m_controlConfigData in m_phaseSrc)
                {
                    if (m_controlConfigData.IsChanged)
                    {
                        m_configDataConverter.ToSaveTunningConfigData(ref m_phaseSrcOrg, ref m_phaseSrc, ref m_saveParameters_PhaseArrayList);


                        this.m_powerControl.SetData(VoltageControlTypes.Phase, ref m_saveParameters_PhaseArrayList);


                        break;
                    }
                }


                foreach (ControlConfigData m_controlConfigData in m_voltageSrc)
                {
                    if (m_controlConfigData.IsChanged)
                    {
                        m_configDataConverter.ToSaveTunningConfigData(ref m_voltageSrcOrg, ref m_voltageSrc, ref m_saveParameters_VoltageArrayList);


                        this.m_powerControl.SetData(VoltageControlTypes.Voltage, ref m_saveParameters_VoltageArrayList);


                        break;
                    }
                }


                // Runs only after all writes succeed, so the sliders' alternate styling and the
                // pending flags are cleared only when the settings were saved.
                RefreshFrequencyListView();
                RefreshPhaseListView();
                RefreshVoltageListView();

                ResetUnsavedChangeFlag();
            }
            catch (Exception ex)
            {
                this.m_applyFailed = true;

                m_logger = new WindowsEventLog();

                m_logger.Write(ex.Message, EventLogEntryType.Error);

                CustomMessageBox.Show(STR_MESSAGEBOX_TITLE, ex.Message);
            }
        }

        /// <summary>
        /// Calls Undo on each changed item in all three groups and leaves unchanged items as they
        /// are, then clears the flags and disables both buttons.
        /// </summary>
        private void btnCancelButton_Click(object sender, RoutedEventArgs e)
        {
            foreach (ControlConfigData m_controlConfigData in m_frequencySrc)
            {
                if (m_controlConfigData.IsChanged)
                {
                    m_controlConfigData.Undo();
                }
            }

            foreach (ControlConfigData m_controlConfigData in m_phaseSrc)
            {
                if (m_controlConfigData.IsChanged)
                {
                    m_controlConfigData.Undo();
                }
            }

            foreach (ControlConfigData m_controlConfigData in m_voltageSrc)
            {
                if (m_controlConfigData.IsChanged)
                {
                    m_controlConfigData.Undo();
                }
            }


            this.ResetUnsavedChangeFlag();
        }



        #region Frequency

        /// <summary>
        /// GetData fills m_frequencySrcOrg, the converter builds m_frequencySrc from it, and the
        /// result is bound to the list view. A failure is only logged, which leaves the view
        /// without new items.
        /// </summary>
        private void InitFrequencyData()
        {
            try
            {
                this.m_powerControl.GetData(VoltageControlTypes.Frequency, ref this.m_frequencySrcOrg);


                m_configDataConverter.ToControlConfigData(ref m_frequencySrcOrg, ref m_frequencySrc);


                this._frequencyListView.ItemsSource = m_frequencySrc;
            }
            catch (Exception ex)
            {
                WindowsEventLog m_logger = new WindowsEventLog();

                m_logger.Write(ex.Message, EventLogEntryType.Error);
            }
        }

        private void RefreshFrequencyListView()
        {
            RefreshGroupListView(ref m_frequencySrc);
        }

        /// <summary>
        /// Runs for each list item's container. It finds the first Slider in the item's visual tree
        /// and sets its range to the indices of data.Parameters, so 5 parameters give slider
        /// positions 0 to 4. It then subscribes the frequency ValueChanged handler.
        /// </summary>
        private void FrequencyListViewItem_Loaded(object sender, RoutedEventArgs e)
        {
            ListViewItem container = sender as ListViewItem;


            if (container == null)
            {
                return;
            }


            ControlConfigData data = container.DataContext as ControlConfigData;


            if (data == null)
            {
                return;
            }


            Slider m_slider = GetVisualChild<Slider>(container);


            if (m_slider == null)
            {
                return;
            }


            m_slider.Maximum = data.Parameters.Count - 1;
            m_slider.ValueChanged += FrequencySlider_ValueChanged;
        }

        /// <summary>
        /// The slider's Tag holds the ApplicationId of its item, and a linear search locates that
        /// item in m_frequencySrc. The styling changes only on a transition: a changed item not yet
        /// styled gets the alternate colours, and an unchanged item still styled gets the normal
        /// ones.
        /// </summary>
        private void FrequencySlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<System.Double> e)
        {
            Slider m_slider = null;
            Int32 m_foundIndex = 0;
            Boolean found = false;
            Int32 id = 0;
            ControlConfigData m_controlConfigData = null;


            m_slider = sender as Slider;


            if (m_slider == null)
            {
                return;
            }


            id = Convert.ToInt32(m_slider.Tag);


            foreach (ControlConfigData m_frequency in this.m_frequencySrc)
            {
                if (m_frequency.ApplicationId != id)
                {
                    m_foundIndex++;
                }
                else
                {
                    found = true;

                    break;
                }
            }


            if (!found)
            {
                return;
            }


            // m_foundIndex counts the items skipped before the match, so a match on the third item
            // gives index 2.
            m_controlConfigData = this.m_frequencySrc[m_foundIndex];

            // An item whose CurrentIndex is -1 is left alone: no restyling and no flag refresh.
            if (m_controlConfigData.CurrentIndex == -1)
            {
                return;
            }


            if (m_controlConfigData.IsChanged)
            {
                // IsStyleChanged records that this slider already shows the alternate look, so
                // repeated ValueChanged events while the item stays changed do not apply it again.
                if (!m_controlConfigData.IsStyleChanged)
                {
                    RepeatButton m_repeatButton = SliderParser.GetDecreaseRepeatButton(m_slider);

                    m_repeatButton.Style = (Style)this.FindResource("SliderLeftRepeatButtonStyleEx");


                    Border m_track = SliderParser.GetTrackBackground(m_slider);

                    m_track.BorderBrush = new SolidColorBrush(SliderParser.GetAlterColor());


                    Ellipse m_thumb = SliderParser.GetThumbBackground(m_slider);

                    m_thumb.Fill = new SolidColorBrush(SliderParser.GetAlterColor());


                    m_controlConfigData.IsStyleChanged = true;
                }
            }
            else
            {
                // The item has returned to an unchanged state, so the normal repeat-button style,
                // track colour and thumb colour are restored.
                if (m_controlConfigData.IsStyleChanged)
                {
                    RepeatButton m_repeatButton = SliderParser.GetDecreaseRepeatButton(m_slider);

                    m_repeatButton.Style = (Style)this.FindResource("SliderLeftRepeatButtonStyleEx2");


                    Border m_track = SliderParser.GetTrackBackground(m_slider);

                    m_track.BorderBrush = new SolidColorBrush(SliderParser.GetNormalColor());


                    Ellipse m_thumb = SliderParser.GetThumbBackground(m_slider);

                    m_thumb.Fill = new SolidColorBrush(SliderParser.GetNormalColor());


                    m_controlConfigData.IsStyleChanged = false;
                }
            }


            // Runs for every handled event, so the Apply and Cancel buttons always follow the
            // current state of all three groups.
            this.RefreshUnsavedChangeFlag();
        }

        #endregion



        #region Voltage

        /// <summary>
        /// Same flow as InitFrequencyData, using the voltage list, collection and list view.
        /// </summary>
        private void InitVoltageData()
        {
            try
            {
                this.m_powerControl.GetData(VoltageControlTypes.Voltage, ref this.m_voltageSrcOrg);


                m_configDataConverter.ToControlConfigData(ref m_voltageSrcOrg, ref m_voltageSrc);


                this._voltageListView.ItemsSource = m_voltageSrc;
            }
            catch (Exception ex)
            {
                WindowsEventLog m_logger = new WindowsEventLog();

                m_logger.Write(ex.Message, EventLogEntryType.Error);
            }
        }

        /// <summary>
        /// Resets the voltage items after Apply through the shared group routine.
        /// </summary>
        private void RefreshVoltageListView()
        {
            RefreshGroupListView(ref m_voltageSrc);
        }

        /// <summary>
        /// Same as the frequency version: the slider range comes from the voltage item's Parameters
        /// count, and VoltageSlider_ValueChanged is attached.
        /// </summary>
        private void VoltageListViewItem_Loaded(object sender, RoutedEventArgs e)
        {
            ListViewItem container = sender as ListViewItem;


            if (container == null)
            {
                return;
            }


            ControlConfigData data = container.DataContext as ControlConfigData;


            if (data == null)
            {
                return;
            }


            Slider m_slider = GetVisualChild<Slider>(container);


            if (m_slider == null)
            {
                return;
            }


            m_slider.Maximum = data.Parameters.Count - 1;
            m_slider.ValueChanged += VoltageSlider_ValueChanged;
        }

        /// <summary>
        /// Mirrors FrequencySlider_ValueChanged, but looks up the Tag's ApplicationId in
        /// m_voltageSrc.
        /// </summary>
        private void VoltageSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<System.Double> e)
        {
            Slider m_slider = null;
            Int32 m_foundIndex = 0;
            Boolean found = false;
            Int32 id = 0;
            ControlConfigData m_controlConfigData = null;


            m_slider = sender as Slider;


            if (m_slider == null)
            {
                return;
            }


            id = Convert.ToInt32(m_slider.Tag);


            foreach (ControlConfigData m_voltage in this.m_voltageSrc)
            {
                if (m_voltage.ApplicationId != id)
                {
                    m_foundIndex++;
                }
                else
                {
                    found = true;

                    break;
                }
            }


            if (!found)
            {
                return;
            }


            // Index found by the same skip count as in the frequency handler.
            m_controlConfigData = this.m_voltageSrc[m_foundIndex];

            if (m_controlConfigData.CurrentIndex == -1)
            {
                return;
            }


            if (m_controlConfigData.IsChanged)
            {
                if (!m_controlConfigData.IsStyleChanged)
                {
                    RepeatButton m_repeatButton = SliderParser.GetDecreaseRepeatButton(m_slider);

                    m_repeatButton.Style = (Style)this.FindResource("SliderLeftRepeatButtonStyleEx");


                    Border m_track = SliderParser.GetTrackBackground(m_slider);

                    m_track.BorderBrush = new SolidColorBrush(SliderParser.GetAlterColor());


                    Ellipse m_thumb = SliderParser.GetThumbBackground(m_slider);

                    m_thumb.Fill = new SolidColorBrush(SliderParser.GetAlterColor());


                    m_controlConfigData.IsStyleChanged = true;
                }
            }
            else
            {
                if (m_controlConfigData.IsStyleChanged)
                {
                    RepeatButton m_repeatButton = SliderParser.GetDecreaseRepeatButton(m_slider);

                    m_repeatButton.Style = (Style)this.FindResource("SliderLeftRepeatButtonStyleEx2");


                    Border m_track = SliderParser.GetTrackBackground(m_slider);

                    m_track.BorderBrush = new SolidColorBrush(SliderParser.GetNormalColor());


                    Ellipse m_thumb = SliderParser.GetThumbBackground(m_slider);

                    m_thumb.Fill = new SolidColorBrush(SliderParser.GetNormalColor());


                    m_controlConfigData.IsStyleChanged = false;
                }
            }


            this.RefreshUnsavedChangeFlag();
        }

        #endregion



        #region Phase

        /// <summary>
        /// Same flow as InitFrequencyData, using the phase list, collection and list view.
        /// </summary>
        private void InitPhaseData()
        {
            try
            {
                this.m_powerControl.GetData(VoltageControlTypes.Phase, ref this.m_phaseSrcOrg);


                m_configDataConverter.ToControlConfigData(ref m_phaseSrcOrg, ref m_phaseSrc);


                this._phaseListView.ItemsSource = m_phaseSrc;
            }
            catch (Exception ex)
            {
                WindowsEventLog m_logger = new WindowsEventLog();

                m_logger.Write(ex.Message, EventLogEntryType.Error);
            }
        }

        /// <summary>
        /// Resets the phase items after Apply through the shared group routine.
        /// </summary>
        private void RefreshPhaseListView()
        {
            RefreshGroupListView(ref m_phaseSrc);
        }

        /// <summary>
        /// Same as the frequency version: the slider range comes from the phase item's Parameters
        /// count, and PhaseSlider_ValueChanged is attached.
        /// </summary>
        private void PhaseListViewItem_Loaded(object sender, RoutedEventArgs e)
        {
            ListViewItem container = sender as ListViewItem;


            if (container == null)
            {
                return;
            }


            ControlConfigData data = container.DataContext as ControlConfigData;


            if (data == null)
            {
                return;
            }


            Slider m_slider = GetVisualChild<Slider>(container);


            if (m_slider == null)
            {
                return;
            }


            m_slider.Maximum = data.Parameters.Count - 1;
            m_slider.ValueChanged += PhaseSlider_ValueChanged;
        }

        /// <summary>
        /// Mirrors FrequencySlider_ValueChanged, but looks up the Tag's ApplicationId in
        /// m_phaseSrc.
        /// </summary>
        private void PhaseSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<System.Double> e)
        {
            Slider m_slider = null;
            Int32 m_foundIndex = 0;
            Boolean found = false;
            Int32 id = 0;
            ControlConfigData m_controlConfigData = null;


            m_slider = sender as Slider;


            if (m_slider == null)
            {
                return;
            }


            id = Convert.ToInt32(m_slider.Tag);


            foreach (ControlConfigData m_phase in this.m_phaseSrc)
            {
                if (m_phase.ApplicationId != id)
                {
                    m_foundIndex++;
                }
                else
                {
                    found = true;

                    break;
                }
            }


            if (!found)
            {
                return;
            }


            m_controlConfigData = this.m_phaseSrc[m_foundIndex];

            if (m_controlConfigData.CurrentIndex == -1)
            {
                return;
            }


            // Same transition rule as the other groups: the alternate look is applied once when
            // the item becomes changed and removed once when it is no longer changed.
            if (m_controlConfigData.IsChanged)
            {
                if (!m_controlConfigData.IsStyleChanged)
                {
                    RepeatButton m_repeatButton = SliderParser.GetDecreaseRepeatButton(m_slider);

                    m_repeatButton.Style = (Style)this.FindResource("SliderLeftRepeatButtonStyleEx");


                    Border m_track = SliderParser.GetTrackBackground(m_slider);

                    m_track.BorderBrush = new SolidColorBrush(SliderParser.GetAlterColor());


                    Ellipse m_thumb = SliderParser.GetThumbBackground(m_slider);

                    m_thumb.Fill = new SolidColorBrush(SliderParser.GetAlterColor());


                    m_controlConfigData.IsStyleChanged = true;
                }
            }
            else
            {
                if (m_controlConfigData.IsStyleChanged)
                {
                    RepeatButton m_repeatButton = SliderParser.GetDecreaseRepeatButton(m_slider);

                    m_repeatButton.Style = (Style)this.FindResource("SliderLeftRepeatButtonStyleEx2");


                    Border m_track = SliderParser.GetTrackBackground(m_slider);

                    m_track.BorderBrush = new SolidColorBrush(SliderParser.GetNormalColor());


                    Ellipse m_thumb = SliderParser.GetThumbBackground(m_slider);

                    m_thumb.Fill = new SolidColorBrush(SliderParser.GetNormalColor());


                    m_controlConfigData.IsStyleChanged = false;
                }
            }


            // Keeps the buttons and the recorder in step after a phase slider change.
            this.RefreshUnsavedChangeFlag();
        }

        #endregion

        #endregion

        #region Helper
        /// <summary>
        /// Depth-first, pre-order search. Each child is tested for T, and if it is not a T, its own
        /// subtree is searched before the next sibling. The first match is returned, or null when
        /// no descendant is a T.
        /// </summary>
        private static T GetVisualChild<T>(DependencyObject parent) where T : Visual
        {
            T child;


            child = default(T);


            Int32 numVisuals = VisualTreeHelper.GetChildrenCount(parent);


            for (Int32 index = 0; index < numVisuals; index++)
            {
                Visual v = (Visual)VisualTreeHelper.GetChild(parent, index);


                child = v as T;


                if (child == null)
                {
                    // The recursion lets the slider be found however deeply the item template
                    // nests it inside the container.
                    child = GetVisualChild<T>(v);
                }

                if (child != null)
                {
                    break;
                }
            }


            return child;
        }
        #endregion
    }
}
