/*
 * Shows three groups of power-protection settings (frequency, voltage, phase) as sliders, lets the
 * user edit them, and sends applied values to the power-protection module and the overclock
 * profile. For each group, raw TuningConfigData is read from the module into a list, converted
 * into a ControlConfigDataCollection, and that collection is bound to a ListView. Slider moves
 * re-check every item's IsChanged flag to enable or disable Apply and Cancel. Apply converts the
 * edited collections into save data, pushes it to hardware, then writes the profile. Cancel undoes
 * items. When the module raises Changed, all three groups are re-read on the UI dispatcher.
 */
namespace EasyTune.Features
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Windows;
    using System.Windows.Controls;
    using Norrano.Diagnostics;
    using Norrano.EasyTune.Common;
    using Norrano.EasyTune.Common.Profiles;
    using Norrano.Engine.EasyTune.Overclock;
    using Norrano.EasyTune.Common.Overclock.Voltage;
    using Norrano.EasyTune.Common.Overclock.QuickBoost;
    using System.Windows.Media;

    /// <summary>
    /// Interaction logic for AdvancedPowerUserControl.xaml
    /// </summary>
    public partial class AdvancedPowerUserControl : UserControl, IDisposable
    {

        #region Vars;

        // Private static;
        private const string STR_MESSAGEBOX_TITLE = "Easy Tune";

        // ReadOnly;
        private PowerProtectionControlModule m_powerProtectionMgr;
        /// <summary>
        /// Shared converter between raw TuningConfigData lists and the bound ControlConfigData
        /// collections, in both directions. It also builds save data and resets items to their
        /// defaults.
        /// </summary>
        private TuningConfigDataConverter m_configDataConverter;
        /// <summary>
        /// Created on the first Apply click and reused after that.
        /// </summary>
        OverclockProfileManagement m_profileManager;
        /// <summary>
        /// Raw frequency data from the last read of the power-protection module. Apply passes it
        /// with the edited collection when building save data.
        /// </summary>
        private List<TuningConfigData> m_frequencySrcOrg;
        /// <summary>
        /// Bound to _frequencyListView; each item's CurrentIndex is two-way bound to its slider.
        /// </summary>
        private ControlConfigDataCollection m_frequencySrc;
        /// <summary>
        /// Raw voltage data from the last read, used the same way as m_frequencySrcOrg.
        /// </summary>
        private List<TuningConfigData> m_voltageSrcOrg;
        /// <summary>
        /// Bound to _voltageListView once InitVoltageData has run.
        /// </summary>
        private ControlConfigDataCollection m_voltageSrc;
        /// <summary>
        /// Raw phase data from the last read, used the same way as m_frequencySrcOrg.
        /// </summary>
        private List<TuningConfigData> m_phaseSrcOrg;
        /// <summary>
        /// Bound to _phaseListView once InitPhaseData has run.
        /// </summary>
        private ControlConfigDataCollection m_phaseSrc;

        #endregion

        #region Constructor\Destructor And Dispose;

        public AdvancedPowerUserControl()
        {
            // Must come first, because InitObjects disables applyButton and cancelButton through
            // ResetUnsavedChangeFlag, and those fields exist only after the XAML is loaded.
            InitializeComponent();
            // Hardware data is not read here. It is read on the first Loaded event, which this
            // flag guards.
            this.HasLoaded = false;
            InitEventHandlers();
            InitObjects();
        }

        #endregion

        #region Public Interface;

        /// <summary>
        /// Set once on the first Loaded event and never cleared, so the control reads its data only
        /// once even if it is unloaded and loaded again.
        /// </summary>
        public bool HasLoaded { get; protected set; }

        public bool IsDisposed { get; protected set; }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
        
        /// <summary>
        /// Only the module's Changed subscription is released. After that, IsDisposed makes repeat
        /// calls do nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!this.IsDisposed)
            {
                if (disposing)
                {
                    FreeObjectEvents();
                }
                this.IsDisposed = true;
            }
        }

        #endregion

        #region Private Interface;
        /// <summary>
        /// Hooks the control's Loaded and Unloaded events.
        /// </summary>
        private void InitEventHandlers()
        {
            this.Loaded += AdvancedPowerUserControl_Loaded;
            this.Unloaded += AdvancedPowerUserControl_Unloaded;
        }

        /// <summary>
        /// Initiates objects
        /// </summary>
        private void InitObjects()
        {
            // Running again after a successful init would add a second Changed subscription, so
            // the call returns at once if the module already exists.
            if (m_powerProtectionMgr != null)
            {
                return;
            }

            // If any step throws, the error is logged and the fields after it stay null. The later
            // Refresh methods return early when m_powerProtectionMgr is null.
            try
            {
                ResetUnsavedChangeFlag();

                m_configDataConverter = new TuningConfigDataConverter();

                m_powerProtectionMgr = new PowerProtectionControlModule();
                // Subscribed before any data is read, so module changes raised during loading
                // still reach PowerProtectionControl_Changed.
                m_powerProtectionMgr.Changed += PowerProtectionControl_Changed;

                //frequency
                m_frequencySrcOrg = new List<TuningConfigData>();
                m_frequencySrc = new ControlConfigDataCollection();
                //voltage
                m_voltageSrcOrg = new List<TuningConfigData>();
                m_voltageSrc = new ControlConfigDataCollection();
                //phase
                m_phaseSrcOrg = new List<TuningConfigData>();
                m_phaseSrc = new ControlConfigDataCollection();
            }
            catch (Exception ex)
            {
                DebugConsole.WriteLine(ex, EventLogEntryType.Error);
            }
        }

        private void FreeObjectEvents()
        {
            if (m_powerProtectionMgr != null)
            {
                m_powerProtectionMgr.Changed -= PowerProtectionControl_Changed;
            }
        }

        private void ResetUnsavedChangeFlag()
        {
            this.applyButton.IsEnabled = false;
            this.cancelButton.IsEnabled = false;
        }

        /// <summary>
        /// Apply and Cancel are enabled together and disabled together, so both always reflect the
        /// same check: whether any item is edited.
        /// </summary>
        private void RefreshUnsavedChangeFlag()
        {
            bool isEnabled = false;

            isEnabled = IsConfigurationChange();
            this.applyButton.IsEnabled = isEnabled;
            this.cancelButton.IsEnabled = isEnabled;
        }

        /// <summary>
        /// Checks the groups in the order frequency, voltage, phase and returns true at the first
        /// item with IsChanged set. It returns false only when every item in all three collections
        /// is unchanged; empty collections count as unchanged.
        /// </summary>
        private bool IsConfigurationChange()
        {
            bool isChange = false;

            //Frequency
            foreach (ControlConfigData data in m_frequencySrc)
            {
                if (data.IsChanged)
                {
                    isChange = true;
                    break;
                }
            }

            if (isChange)
            {
                return isChange;
            }

            //Voltage
            foreach (ControlConfigData data in m_voltageSrc)
            {
                if (data.IsChanged)
                {
                    isChange = true;
                    break;
                }
            }

            if (isChange)
            {
                return isChange;
            }

            //Phase
            foreach (ControlConfigData data in m_phaseSrc)
            {
                if (data.IsChanged)
                {
                    isChange = true;
                    break;
                }
            }

            return isChange;
        }

        /// <summary>
        /// Returns true when every item in all three groups has CurrentIndex equal to DefaultIndex,
        /// or when any collection is null; each return negates the changed flag. Example: one
        /// voltage item at index 2 with default 1 sets the flag and the method returns false
        /// without checking phase.
        /// </summary>
        private bool CheckDefaultConfiguration()
        {
            bool isChanged = false;

            // A missing collection is reported as being at default.
            if (m_frequencySrc == null)
            {
                return !isChanged;
            }

            if (m_voltageSrc == null)
            {
                return !isChanged;
            }

            if (m_phaseSrc == null)
            {
                return !isChanged;
            }

            //Frequency
            foreach (ControlConfigData data in m_frequencySrc)
            {
                if (data.CurrentIndex != data.DefaultIndex)
                {
                    isChanged = true;
                    break;
                }
            }

            if (isChanged)
            {
                return !isChanged;
            }

            //Voltage
            foreach (ControlConfigData data in m_voltageSrc)
            {
                if (data.CurrentIndex != data.DefaultIndex)
                {
                    isChanged = true;
                    break;
                }
            }

            if (isChanged)
            {
                return !isChanged;
            }

            //Phase
            foreach (ControlConfigData data in m_phaseSrc)
            {
                if (data.CurrentIndex != data.DefaultIndex)
                {
                    isChanged = true;
                    break;
                }
            }

            return !isChanged;
        }


        /// <summary>
        /// Run after Apply so that each item's CurrentIndex ends up equal to its ActiveIndex, the
        /// value the items hold after the new settings have been sent.
        /// </summary>
        private void RefreshGroupListView(ref ControlConfigDataCollection pControlConfigDatas)
        {
            int CurrentIndex = 0;
            foreach (ControlConfigData data in pControlConfigDatas)
            {
                CurrentIndex = 0;
                if (data.ActiveIndex == 0 && data.CurrentIndex == 0)
                {
                    CurrentIndex = 1;
                }

                data.CurrentIndex = CurrentIndex;
                data.CurrentIndex = data.ActiveIndex;
            }

        }
        #endregion

        #region Event Handlers

        private void AdvancedPowerUserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!this.HasLoaded)
                {
                    this.HasLoaded = true;

                    // Runs at Normal dispatcher priority after this handler returns, so the
                    // surrounding try only covers the scheduling; each Init method catches its own
                    // errors. The order matters: ResetUnsavedChangeFlag runs last so that binding
                    // the new collections leaves Apply and Cancel disabled.
                    Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                        () =>
                        {
                            //frequency
                            InitFrequencyData();

                            //voltage
                            InitVoltageData();

                            //phase
                            InitPhaseData();

                            ResetUnsavedChangeFlag();
                        }));

                }
            }
            catch (Exception ex)
            {
                DebugConsole.WriteLine(ex, EventLogEntryType.Error);
            }
        }


        private void AdvancedPowerUserControl_Unloaded(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Moves every item in all three groups to its default index through the converter. Button
        /// states are not set here, and nothing is sent to hardware until Apply is clicked.
        /// </summary>
        private void defaultButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                //frequency
                m_configDataConverter.ToDefaultIndex(ref m_frequencySrc);

                //voltage
                m_configDataConverter.ToDefaultIndex(ref m_voltageSrc);

                //phase
                m_configDataConverter.ToDefaultIndex(ref m_phaseSrc);
            }
            catch (Exception ex)
            {
                DebugConsole.WriteLine(ex, EventLogEntryType.Error);
            }
        }

        private void applyButton_Click(object sender, RoutedEventArgs e)
        {
            List<SaveTunningConfigData> freqSaveDatas = new List<SaveTunningConfigData>();
            List<SaveTunningConfigData> phaseSaveDatas = new List<SaveTunningConfigData>();
            List<SaveTunningConfigData> voltSaveDatas = new List<SaveTunningConfigData>();

            // Created lazily, so the profile manager exists only once Apply is used.
            if (m_profileManager == null)
            {
                m_profileManager = new OverclockProfileManagement();
            }

            try
            {
                //frequency
                foreach (ControlConfigData data in m_frequencySrc)
                {
                    // Builds the save list from the original raw data and the edited collection;
                    // the converter fills freqSaveDatas by ref.
                    m_configDataConverter.ToSaveTunningConfigData(ref m_frequencySrcOrg, ref m_frequencySrc, ref freqSaveDatas);
                    m_powerProtectionMgr.SetData(PowerProtectionTypes.TYPE_FREQUENCY, ref freqSaveDatas);
                    break;
                }
                //phase
                foreach (ControlConfigData data in m_phaseSrc)
                {
                    m_configDataConverter.ToSaveTunningConfigData(ref m_phaseSrcOrg, ref m_phaseSrc, ref phaseSaveDatas);
                    m_powerProtectionMgr.SetData(PowerProtectionTypes.TYPE_PHASE, ref phaseSaveDatas);
                    break;
                }
                //voltage
                foreach (ControlConfigData data in m_voltageSrc)
                {
                    m_configDataConverter.ToSaveTunningConfigData(ref m_voltageSrcOrg, ref m_voltageSrc, ref voltSaveDatas);
                    m_powerProtectionMgr.SetData(PowerProtectionTypes.TYPE_VOLTAGE, ref voltSaveDatas);
                    break;
                }

                //Frequency
                RefreshFrequencyListView();
                
                //Phase
                RefreshPhaseListView();
                
                //Voltage
                RefreshVoltageListView();

                //Reset UnsavedChange flag
                ResetUnsavedChangeFlag();

                //Write to config
                m_profileManager.WritePowerConfig(ref freqSaveDatas, ref phaseSaveDatas, ref voltSaveDatas);
            }
            catch (Exception ex)
            {
                DebugConsole.WriteLine(ex, EventLogEntryType.Error);
            }
        }

        /// <summary>
        /// Only items with IsChanged set are undone. Buttons are then disabled without calling
        /// IsConfigurationChange, on the basis that Undo has cleared every change.
        /// </summary>
        private void cancelButton_Click(object sender, RoutedEventArgs e)
        {
            //Frequency
            foreach (ControlConfigData data in m_frequencySrc)
            {
                if (data.IsChanged)
                {
                    data.Undo();
                }
            }

            //Phase
            foreach (ControlConfigData data in m_phaseSrc)
            {
                if (data.IsChanged)
                {
                    data.Undo();
                }
            }

            //Voltage
            foreach (ControlConfigData data in m_voltageSrc)
            {
                if (data.IsChanged)
                {
                    data.Undo();
                }
            }

            //Reset UnsavedChange flag
            ResetUnsavedChangeFlag();
        }

        /// <summary>
        /// Runs for each item container in all three lists. It finds the first Slider in the
        /// container's visual tree and limits it to the item's parameter indices. Example: 4
        /// parameters give a slider range of 0 to 3, with Minimum 0 and snapping to whole ticks set
        /// in XAML.
        /// </summary>
        private void ListViewItem_Loaded(object sender, RoutedEventArgs e)
        {
            if (!(sender is ListViewItem))
            {
                return;
            }

            ListViewItem lvi = sender as ListViewItem;

            ControlConfigData data = lvi.DataContext as ControlConfigData;
            if (data == null)
            {
                return;
            }

            Slider odSlider = GetVisualChild<Slider>(lvi);
            if (odSlider == null)
            {
                return;
            }

            // An item with no parameters keeps the slider's default maximum and gets no
            // ValueChanged handler, so moving it never updates the button states.
            if (data.Parameters.Count > 0)
            {
                odSlider.Maximum = data.Parameters.Count - 1;
                odSlider.ValueChanged += Slider_ValueChanged;
            }


        }

        /// <summary>
        /// Mirrors ListViewItem_Loaded so that each container's slider loses the handler it gained.
        /// The same Parameters.Count condition must hold here, or the subscribe and unsubscribe
        /// would no longer pair up.
        /// </summary>
        private void ListViewItem_Unloaded(object sender, RoutedEventArgs e)
        {
            if (!(sender is ListViewItem))
            {
                return;
            }

            ListViewItem lvi = sender as ListViewItem;

            ControlConfigData data = lvi.DataContext as ControlConfigData;
            if (data == null)
            {
                return;
            }

            Slider odSlider = GetVisualChild<Slider>(lvi);
            if (odSlider == null)
            {
                return;
            }

            if (data.Parameters.Count > 0)
            {
                odSlider.Maximum = data.Parameters.Count - 1;
                odSlider.ValueChanged -= Slider_ValueChanged;
            }
        }

        /// <summary>
        /// Recomputes the button states across all three groups on every slider move, not just for
        /// the group that moved.
        /// </summary>
        private void Slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (!(sender is Slider))
            {
                return;
            }

            RefreshUnsavedChangeFlag();
        }
        #endregion

        #region Call Back;
        
        /// <summary>
        /// The Refresh methods touch bound collections, so the work is sent to the application
        /// dispatcher. It runs after this handler returns, and failures inside it are written to
        /// the console.
        /// </summary>
        private void PowerProtectionControl_Changed(object sender, EventArgs e)
        {
           Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                () =>
                {
                    try
                    {
                        //Frequency
                        RefreshFrequencyData();

                        //Voltage
                        RefreshVoltageData();

                        //Phase
                        RefreshPhaseData();

                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex);
                    }

                }));
        }

        /// <summary>
        /// Only writes a trace line to the console.
        /// </summary>
        private void QuickBoostControl_LevelChanged(object sender, QuickBoostLevelChangedEventArgs e)
        {
            Console.WriteLine("QuickBoostControl_LevelChanged enter");
        }
        #endregion
        #region Frequency;

        /// <summary>
        /// Reads raw frequency data from the module by ref, converts it into the bound collection,
        /// then assigns it as ItemsSource. This runs once, on the first Loaded event.
        /// </summary>
        private void InitFrequencyData()
        {
            if (m_powerProtectionMgr == null)
            {
                return;
            }

            try
            {
                m_powerProtectionMgr.GetData(PowerProtectionTypes.TYPE_FREQUENCY, ref m_frequencySrcOrg);
                m_configDataConverter.ToControlConfigData(ref m_frequencySrcOrg, ref m_frequencySrc);
                _frequencyListView.ItemsSource = m_frequencySrc;
            }
            catch (Exception ex)
            {
                DebugConsole.WriteLine(ex, EventLogEntryType.Error);
            }
        }

        /// <summary>
        /// Same read and convert as InitFrequencyData, but without reassigning ItemsSource, so the
        /// list keeps its current source object.
        /// </summary>
        private void RefreshFrequencyData()
        {
            if (m_powerProtectionMgr == null)
            {
                return;
            }

            try
            {
                m_powerProtectionMgr.GetData(PowerProtectionTypes.TYPE_FREQUENCY, ref m_frequencySrcOrg);
                m_configDataConverter.ToControlConfigData(ref m_frequencySrcOrg, ref m_frequencySrc);
            }
            catch (Exception ex)
            {
                DebugConsole.WriteLine(ex, EventLogEntryType.Error);
            }
        }
        /// <summary>
        /// Used after Apply; see RefreshGroupListView.
        /// </summary>
        private void RefreshFrequencyListView()
        {
            RefreshGroupListView(ref m_frequencySrc);
        }

        #endregion

        #region Voltage;

        /// <summary>
        /// Same steps as InitFrequencyData for the voltage group, but with no null check on the
        /// module. If the module is null, the exception lands in the catch and is logged.
        /// </summary>
        private void InitVoltageData()
        {
            try
            {
                m_powerProtectionMgr.GetData(PowerProtectionTypes.TYPE_VOLTAGE, ref m_voltageSrcOrg);
                m_configDataConverter.ToControlConfigData(ref m_voltageSrcOrg, ref m_voltageSrc);
                _voltageListView.ItemsSource = m_voltageSrc;
            }
            catch (Exception ex)
            {
                DebugConsole.WriteLine(ex, EventLogEntryType.Error);
            }
        }

        /// <summary>
        /// Re-reads voltage data after a module change without rebinding the list.
        /// </summary>
        private void RefreshVoltageData()
        {
            if (m_powerProtectionMgr == null)
            {
                return;
            }

            try
            {
                m_powerProtectionMgr.GetData(PowerProtectionTypes.TYPE_VOLTAGE, ref m_voltageSrcOrg);
                m_configDataConverter.ToControlConfigData(ref m_voltageSrcOrg, ref m_voltageSrc);
            }
            catch (Exception ex)
            {
                DebugConsole.WriteLine(ex, EventLogEntryType.Error);
            }
        }

        /// <summary>
        /// Used after Apply to align voltage items with their active index.
        /// </summary>
        private void RefreshVoltageListView()
        {
            RefreshGroupListView(ref m_voltageSrc);
        }

        #endregion

        #region Pahse;

        /// <summary>
        /// Same steps as InitVoltageData, for the phase group; runs last in the Loaded sequence.
        /// </summary>
        private void InitPhaseData()
        {
            try
            {
                m_powerProtectionMgr.GetData(PowerProtectionTypes.TYPE_PHASE, ref m_phaseSrcOrg);
                m_configDataConverter.ToControlConfigData(ref m_phaseSrcOrg, ref m_phaseSrc);
                _phaseListView.ItemsSource = m_phaseSrc;
            }
            catch (Exception ex)
            {
                DebugConsole.WriteLine(ex, EventLogEntryType.Error);
            }
        }

        /// <summary>
        /// Re-reads phase data after a module change without rebinding the list.
        /// </summary>
        private void RefreshPhaseData()
        {
            if (m_powerProtectionMgr == null)
            {
                return;
            }

            try
            {
                m_powerProtectionMgr.GetData(PowerProtectionTypes.TYPE_PHASE, ref m_phaseSrcOrg);
                m_configDataConverter.ToControlConfigData(ref m_phaseSrcOrg, ref m_phaseSrc);
            }
            catch (Exception ex)
            {
                DebugConsole.WriteLine(ex, EventLogEntryType.Error);
            }
        }

        /// <summary>
        /// Used after Apply to align phase items with their active index.
        /// </summary>
        private void RefreshPhaseListView()
        {
            RefreshGroupListView(ref m_phaseSrc);
        }

        #endregion

        #region Utilities;

        /// <summary>
        /// Depth-first search that returns the first descendant of type T, taking children in index
        /// order and checking each child's subtree before moving to its next sibling. Returns null
        /// if no match exists. Example: for a ListViewItem containing a Border, then a
        /// ContentPresenter, then a Slider, the search descends through each single child and
        /// returns the Slider.
        /// </summary>
        private static T GetVisualChild<T>(DependencyObject parent) where T : Visual
        {
            T child = default(T);

            int numVisuals = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < numVisuals; i++)
            {
                // The cast assumes every child in the tree is a Visual.
                Visual v = (Visual)VisualTreeHelper.GetChild(parent, i);
                child = v as T;
                if (child == null)
                {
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
