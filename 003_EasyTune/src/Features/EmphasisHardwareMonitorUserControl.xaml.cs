/*
 * Shows live hardware readings in four groups (clock, voltage, temperature and fan), each in a
 * summary control that puts the first sorted reading in a separate emphasis area and lists the
 * rest. The constructor sets up a temperature-unit preferences object, a hardware monitor module
 * (falling back to a WMI source when none or an invalid one is given) and a DispatcherTimer. On
 * the first Loaded event the groups are built on a deferred dispatcher call and the timer is
 * started. Each tick then pulls fresh data and updates the existing group items in place. Unloaded
 * stops the timer, and dispatcher shutdown disposes both managers.
 */
using System;
using System.Threading;
using System.Windows;
using System.Diagnostics;
using System.Windows.Threading;
using System.Windows.Controls;

using MeasurementSystemManagement = Norrano.EnvironemntControl.Preferences.ThermalConsolePreferencesControl;
using Norrano.Engine.EnvironmentControl.HardwareMonitor;
using Norrano.EnvironemntControl.HwMonitor;
using TemperatureUnitConverter = Norrano.EnvironemntControl.DataStructure.TemperatureConvert;
using Norrano.Diagnostics;
using EasyTune.Features.CustomUserControls;
using EasyTune.Utilities.HardwareMonitor;

using MessageBox = System.Windows.MessageBox;
using Norrano.EnvironemntControl.DataStructure;
namespace EasyTune.Features
{
    /// <summary>
    /// EmphasisHardwareMonitorUserControl.xaml 的互動邏輯
    /// </summary>
    public partial class EmphasisHardwareMonitorUserControl : UserControl
    {
        /// <summary>
        /// Set true before the first deferred group build is queued and reset to false when that
        /// build fails, so a later Loaded event retries the build instead of only restarting the
        /// timer.
        /// </summary>
        public static readonly DependencyProperty HasLoadedProperty =
            DependencyProperty.Register("HasLoaded", typeof(bool), typeof(EmphasisHardwareMonitorUserControl),
                new PropertyMetadata(false));

        /// <summary>
        /// Defaults to three seconds, the period the timer gets in the constructor; later changes
        /// reach the timer through OnIntervalChanged.
        /// </summary>
        public static readonly DependencyProperty IntervalProperty =
            DependencyProperty.Register("Interval",
                typeof(TimeSpan),
                typeof(EmphasisHardwareMonitorUserControl),
                new UIPropertyMetadata(TimeSpan.FromSeconds(3), OnIntervalChanged));

        /// <summary>
        /// Asked whether temperatures are shown in Celsius; when it says no, temperature values are
        /// converted to Fahrenheit before display.
        /// </summary>
        private MeasurementSystemManagement m_measurementSystemManager = null;
        /// <summary>
        /// Either passed in or created by InitObjects; when it is null, group building, timer start
        /// and shutdown disposal all do nothing.
        /// </summary>
        private HardwareMonitorControlModule m_hardwareMonitorMgr = null;
        /// <summary>
        /// Created once in the constructor and never replaced, so Interval changes act on this one
        /// instance.
        /// </summary>
        private DispatcherTimer m_hardwareMonitorDispatcherTimer = null;
        /// <summary>
        /// Each of these four lists stays null until a refresh sees data. The instance becomes the
        /// ItemsSource of its summary control, and later refreshes write into its items rather than
        /// rebinding.
        /// </summary>
        private HardwareMonitoredControlConfigDataCollection m_clockDatas = null;
        private HardwareMonitoredControlConfigDataCollection m_voltageDatas = null;
        private HardwareMonitoredControlConfigDataCollection m_temperatureDatas = null;
        private HardwareMonitoredControlConfigDataCollection m_fanSpeedDatas = null;

        /// <summary>
        /// Passing null makes InitObjects create its own monitor module with a WMI source.
        /// </summary>
        public EmphasisHardwareMonitorUserControl() : this(null) {           
        }

        /// <summary>
        /// InitializeComponent must run first because the group refresh code uses the named summary
        /// controls it creates, and InitObjects must run before the handlers so the timer exists
        /// when Loaded fires.
        /// </summary>
        public EmphasisHardwareMonitorUserControl(HardwareMonitorControlModule oHardwareMonitorManager)
        {
            this.InitializeComponent();
            this.InitObjects(oHardwareMonitorManager);
            this.InitEventHandlers();
        }

        /// <summary>
        /// The setter is protected, so outside code can read this flag but cannot set it.
        /// </summary>
        public bool HasLoaded
        {
            get { return (bool)this.GetValue(HasLoadedProperty); }
            protected set { this.SetValue(HasLoadedProperty, value); }
        }

        public TimeSpan Interval
        {
            get { return (TimeSpan)this.GetValue(IntervalProperty); }
            set { this.SetValue(IntervalProperty, value); }
        }

        /// <summary>
        /// Set in InitObjects, either from a valid source of the given module or to WMI.
        /// </summary>
        public HardwareMonitorSourceTypes SourceType
        {
            get;
            protected set;
        }

        /// <summary>
        /// Subject to the same guards as StartHardwareMonitorTimer: it does nothing with no monitor
        /// module or while the control is hidden or collapsed.
        /// </summary>
        public void StartTimer() {
            this.StartHardwareMonitorTimer();
        }

        public void StopTimer() {
            this.StopHardwareMonitorTimer();
        }

        /// <summary>
        /// Returns false when no timer was created.
        /// </summary>
        public bool IsStartTimer() {
            return CheckHardwareMonitorTimerRunning();
        }

        /// <summary>
        /// Runs on every Loaded, not only the first; a control that is unloaded and loaded again
        /// resumes the timer without rebuilding its groups.
        /// </summary>
        private void EmphasisHardwareMonitorUserControl_Loaded(object sender, RoutedEventArgs e)
        {
            bool bSuccess = false;
            try
            {
                // Removing before adding keeps a single shutdown subscription even though
                // InitEventHandlers has already added one and Loaded can fire many times.
                this.Dispatcher.ShutdownStarted -= new EventHandler(Dispatcher_ShutdownStarted);
                this.Dispatcher.ShutdownStarted += new EventHandler(Dispatcher_ShutdownStarted);

                if (!this.HasLoaded)
                {
                    // Setting the flag before queuing the work keeps a second Loaded, arriving
                    // while the first build is still pending, from queuing a second build.
                    this.HasLoaded = true;

                    // Because OnLoad procedure is a lengthy procedure, 
                    // so executes it asynchronously on UIThread to speed up
                    // the UI response.
                    System.Windows.Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(delegate()
                    {
                        try
                        {                            
                            // The build and the first timer start run inside the queued delegate,
                            // so the timer only starts once the groups are built; the outer try
                            // cannot catch failures here, hence the inner catch.
                            bSuccess = this.InitGroupInfos();
                            if(bSuccess)
                            {
                                this.StartHardwareMonitorTimer();
                            }
                            else
                            {
                                // A failed build leaves the flag false, so the next Loaded tries
                                // again.
                                this.HasLoaded = false;
                            }
                        }
                        catch (Exception oInitEx)
                        {
                            Norrano.Diagnostics.DebugConsole.WriteLine(oInitEx, EventLogEntryType.Error);
                            this.HasLoaded = false;
                            this.StopHardwareMonitorTimer();
                        }
                    }));
                }
                else
                {
                    // Reached on a reload after an earlier successful or pending first load; only
                    // the timer is resumed.
                    if (m_hardwareMonitorMgr != null)
                    {
                        this.StartHardwareMonitorTimer();
                    }
                }
            }
            catch (Exception oEx)
            {
                Norrano.Diagnostics.DebugConsole.WriteLine(oEx, EventLogEntryType.Error);
                this.StopHardwareMonitorTimer();
            }
        }

        /// <summary>
        /// Drops the shutdown subscription so an unloaded control takes no part in disposal, and
        /// stops polling while the control is not in the tree.
        /// </summary>
        private void EmphasisHardwareMonitorUserControl_Unloaded(object sender, RoutedEventArgs e) {
            try
            {
                this.Dispatcher.ShutdownStarted -= new EventHandler(Dispatcher_ShutdownStarted);
                this.StopHardwareMonitorTimer();
            }
            catch (Exception oEx)
            {
                Norrano.Diagnostics.DebugConsole.WriteLine(oEx, EventLogEntryType.Error);
            }
        }

        /// <summary>
        /// Stops polling before disposing, so no tick uses the managers after they are released.
        /// </summary>
        private void Dispatcher_ShutdownStarted(object sender, EventArgs e)
        {
            // With no monitor module this returns before either disposal, so the preferences
            // object is then left undisposed too.
            if (this.m_hardwareMonitorMgr == null) {
                return;
            }
            
            this.StopHardwareMonitorTimer();

            if (this.m_measurementSystemManager != null) {
                this.m_measurementSystemManager.Dispose();
            }
            
            if (this.m_hardwareMonitorMgr != null) {
                this.m_hardwareMonitorMgr.Dispose();
            }
        }

        /// <summary>
        /// Two separate try blocks let the timer be created even when manager setup throws, so the
        /// timer methods still work with a null module.
        /// </summary>
        private void InitObjects(HardwareMonitorControlModule oHardwareMonitorManager)
        {
            try
            {
                if (this.m_measurementSystemManager == null)
                {
                    this.m_measurementSystemManager = new MeasurementSystemManagement();
                }

                // With no module given, a new one is created and set to WMI; Initialize is called
                // only when its source differs, so a module that already reports WMI is not set up
                // twice.
                if (oHardwareMonitorManager == null)
                {
                    this.m_hardwareMonitorMgr = new HardwareMonitorControlModule();
                    this.SourceType = HardwareMonitorSourceTypes.WMI;

                    if (this.m_hardwareMonitorMgr.SourceType != this.SourceType)
                    {
                        this.m_hardwareMonitorMgr.Initialize(this.SourceType, false);
                    }
                }
                else
                {
                    this.m_hardwareMonitorMgr = oHardwareMonitorManager;

                    // A given module keeps its own source unless it reports Invalid, in which case
                    // it is switched to WMI the same way as a newly created one.
                    if (this.m_hardwareMonitorMgr.SourceType != HardwareMonitorSourceTypes.Invalid)
                    {
                        this.SourceType = this.m_hardwareMonitorMgr.SourceType;                        
                    }
                    else
                    {
                        this.SourceType = HardwareMonitorSourceTypes.WMI;

                        if (this.m_hardwareMonitorMgr.SourceType != this.SourceType)
                        {
                            this.m_hardwareMonitorMgr.Initialize(this.SourceType, false);
                        }
                    }
                }
            }
            catch (Exception oEx)
            {
                DebugConsole.WriteLine(oEx, EventLogEntryType.Error);
            }

            try
            {
                // Initializes HardwareMonitor Timer.
                this.InitHardwareMonitorTimer(this.Interval);
            }
            catch (Exception oEx)
            {
                Norrano.Diagnostics.DebugConsole.WriteLine(oEx, EventLogEntryType.Error);
            }
        }

        /// <summary>
        /// Returns false when there is no monitor module or when reading or refreshing throws. It
        /// returns true even when no data came back; in that case the groups stay null and the
        /// first tick that gets data builds them.
        /// </summary>
        private bool InitGroupInfos()
        {
            bool bRet = false;
            if (this.m_hardwareMonitorMgr == null)
            {return bRet;}

            try
            {
                HardwareMonitoredDataCollection oHardwareMonitorDatas = new HardwareMonitoredDataCollection();
                this.m_hardwareMonitorMgr.GetCurrentMonitoredData(ref oHardwareMonitorDatas);

                // The group lists are passed by ref because a null list is replaced with a new
                // collection inside the refresh.
                this.RefreshGroupData4HighlightItem(SensorTypes.Clock, oHardwareMonitorDatas, ref this.m_clockDatas);
                this.RefreshGroupData4HighlightItem(SensorTypes.Volt, oHardwareMonitorDatas, ref this.m_voltageDatas);
                this.RefreshGroupData4HighlightItem(SensorTypes.Temperature, oHardwareMonitorDatas, ref this.m_temperatureDatas);
                this.RefreshGroupData4HighlightItem(SensorTypes.Fan, oHardwareMonitorDatas, ref this.m_fanSpeedDatas);

                bRet = true;
            }
            catch
            {
                bRet = false;
            }

            return bRet;
        }

        /// <summary>
        /// Loaded and Unloaded drive the timer; the shutdown handler added here is kept single by
        /// the remove-then-add in the Loaded handler.
        /// </summary>
        private void InitEventHandlers()
        {
            this.Loaded += new RoutedEventHandler(this.EmphasisHardwareMonitorUserControl_Loaded);
            this.Unloaded += new RoutedEventHandler(EmphasisHardwareMonitorUserControl_Unloaded);
            this.Dispatcher.ShutdownStarted += new EventHandler(Dispatcher_ShutdownStarted);
        }

        /// <summary>
        /// Same two-path pattern as RefreshGroupData4HighlightItem, but it binds every matching
        /// reading to the list with no emphasis item and no temperature unit conversion.
        /// </summary>
        private void RefreshGroupData(SensorTypes targetType, HardwareMonitoredDataCollection sourceDatas, ref HardwareMonitoredControlConfigDataCollection destinationDatas)
        {
            int iIndex = 0;

            // Returns before creating the destination list, so a ref argument that was null stays
            // null.
            if (sourceDatas.Count == 0)
            {
                return;
            }

            if (destinationDatas == null)
            {
                destinationDatas = new HardwareMonitoredControlConfigDataCollection();
            }

            // destinationDatas.Count == 0 代表第一次，要全部重新建立
            if (destinationDatas.Count == 0)
            {
                // An empty destination list marks the first build: every reading of the target
                // type is copied into a new display item.
                foreach (HardwareMonitoredData oData in sourceDatas)
                {
                    if (oData.Type == targetType)
                    {
                        destinationDatas.Add(new HardwareMonitoredControlConfigData()
                        {
                            Type = oData.Type,
                            Title = oData.Title,
                            DeviceUUID = oData.DeviceUUID,
                            Value = oData.Value,
                            Unit = oData.Unit,
                            DetectionTime = oData.DetectionTime,
                            DisplayItem = oData.DisplayItem,
                        });
                    }
                }

                // Sorting before binding fixes the order the summary control shows.
                HardwareMonitorDataSorter.Sort(targetType, ref destinationDatas);

                switch (targetType)
                {
                    case SensorTypes.Clock:
                        this.clockSummary.ItemsSource = destinationDatas;
                        break;
                    case SensorTypes.Volt:
                        this.voltageSummary.ItemsSource = destinationDatas;
                        break;
                    case SensorTypes.Temperature:
                        this.temperatureSummary.ItemsSource = destinationDatas;
                        break;
                    case SensorTypes.Fan:
                        this.fanSpeedSummary.ItemsSource = destinationDatas;
                        break;
                }
            }
            else //只refresh他們的value
            {                
                // Later calls only copy the new Value onto the item with the same type and device
                // UUID; readings with no matching item are skipped, not added.
                foreach (HardwareMonitoredData oData in sourceDatas)
                {                    
                    //Update value
                    if(oData.Type == targetType)
                    {
                        iIndex = 0;
                        iIndex = FindControlConfigData.IndexOf(oData.Type, oData.DeviceUUID, ref destinationDatas);
                        if (iIndex != -1)
                        {
                            destinationDatas[iIndex].Value = oData.Value;
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Builds or refreshes one group whose first sorted item is shown as the emphasis reading
        /// and the rest as a list. An empty destination list triggers a full build; otherwise only
        /// values and units are updated, and the emphasis reading is refreshed separately.
        /// </summary>
        private void RefreshGroupData4HighlightItem(SensorTypes targetType, HardwareMonitoredDataCollection sourceDatas, ref HardwareMonitoredControlConfigDataCollection destinationDatas)
        {
            int iIndex = 0;
            HardwareComponentEmphasisSummaryUserControl oUserCtrl = null;
            HardwareMonitoredControlConfigData oHighlightData = null;
            HardwareMonitoredControlConfigData oCloneData = null;
            HardwareMonitoredData oMonitoredData = null;
            double dbRoundValue = 0;

            // An empty read changes nothing and leaves the previous values on screen.
            if (sourceDatas.Count == 0)
            {
                return;
            }

            if (destinationDatas == null)
            {
                destinationDatas = new HardwareMonitoredControlConfigDataCollection();
            }

            // Picks the summary control for the sensor type; any other type leaves it null and the
            // method returns without touching the list.
            switch (targetType)
            {
                case SensorTypes.Clock:
                    oUserCtrl = this.clockSummary;
                    break;
                case SensorTypes.Volt:
                    oUserCtrl = this.voltageSummary;
                    break;
                case SensorTypes.Temperature:
                    oUserCtrl = this.temperatureSummary;
                    break;
                case SensorTypes.Fan:
                    oUserCtrl = this.fanSpeedSummary;
                    break;
                default:
                    break;
            }
            // This check comes after a null list has already been replaced, so the ref argument is
            // non-null even on this early return.
            if (oUserCtrl == null)
            {
                return;
            }

            // destinationDatas.Count == 0 代表第一次，要全部重新建立
            if (destinationDatas.Count == 0)
            {
                foreach (HardwareMonitoredData oData in sourceDatas)
                {
                    // Only readings of the target type are copied; the source collection holds all
                    // sensor types together.
                    if (oData.Type == targetType)
                    {
                        // Temperatures are converted when the preferences say the display unit is
                        // not Celsius; all other types, and Celsius temperatures, are copied as
                        // read.
                        if (targetType == SensorTypes.Temperature
                            && this.m_measurementSystemManager != null
                            && this.m_measurementSystemManager.IsCelsiusTemperatureUnit() == false)
                        {
                            HardwareMonitoredControlConfigData correctedData = new HardwareMonitoredControlConfigData();
                            correctedData.Type = oData.Type;
                            correctedData.Title = oData.Title;
                            correctedData.DeviceUUID = oData.DeviceUUID;
                            correctedData.DetectionTime = oData.DetectionTime;
                            correctedData.DisplayItem = oData.DisplayItem;

                            // A zero reading is not converted, and Value on the new item is left
                            // unassigned, while Unit is still set to Fahrenheit below.
                            if (oData.Value != 0)
                            {
                                // The reading is rounded to five decimals, away from zero on a
                                // midpoint, before conversion; for example 37.1234567 becomes
                                // 37.12346 and is then passed to ToFahrenheit.
                                dbRoundValue = Convert.ToDouble(Math.Round(oData.Value, 5, MidpointRounding.AwayFromZero));
                                correctedData.Value = Convert.ToSingle(TemperatureUnitConverter.ToFahrenheit(dbRoundValue));
                            }
                            
                            correctedData.Unit = TemperatureUnitConverter.FahrenheitUnit;
                            destinationDatas.Add(correctedData);
                        }
                        else
                        {
                            destinationDatas.Add(new HardwareMonitoredControlConfigData()
                            {
                                Type = oData.Type,
                                Title = oData.Title,
                                DeviceUUID = oData.DeviceUUID,
                                Value = oData.Value,
                                Unit = oData.Unit,
                                DetectionTime = oData.DetectionTime,
                                DisplayItem = oData.DisplayItem,
                            });
                        }
                    }
                }

                // The emphasis item is taken from index 0, so the sort must run before it is
                // picked.
                HardwareMonitorDataSorter.Sort(targetType, ref destinationDatas);       //<--先sort後才抓第一筆資料才正確

                // A type with no sensors leaves the list empty, so each later call comes back
                // through this full-build path.
                if (destinationDatas.Count == 0)
                {
                    return;
                }
               
                // The first sorted item is copied into a new object before removal, so the
                // emphasis fields are read from that copy.
                oHighlightData = destinationDatas[0];
                if (oHighlightData == null)
                {
                    return;
                }

                // Cloned
                oCloneData = new HardwareMonitoredControlConfigData()
                {
                    Type = oHighlightData.Type,
                    Title = oHighlightData.Title,
                    DeviceUUID = oHighlightData.DeviceUUID,
                    Value = oHighlightData.Value,
                    Unit = oHighlightData.Unit,
                    DetectionTime = oHighlightData.DetectionTime,
                    DisplayItem = oHighlightData.DisplayItem,
                };

                // The emphasis item is removed from the bound list so it is not shown twice. A
                // group with only one sensor ends up empty here, so each later call rebuilds it
                // and picks the emphasis item again.
                destinationDatas.RemoveAt(0);
                oUserCtrl.EmphasisTitle = oCloneData.Title;
                oUserCtrl.EmphasisDeviceUUID = oCloneData.DeviceUUID;
                oUserCtrl.EmphasisValue = Convert.ToDouble(Math.Round(oCloneData.Value, 5, MidpointRounding.AwayFromZero));
                oUserCtrl.EmphasisUnit = oCloneData.Unit;
                // The same collection instance is bound here and kept in the caller's field, so
                // later value updates land in the bound items.
                oUserCtrl.ItemsSource = destinationDatas;
            }
            else //只refresh他們的value
            {
                // Update path: each reading of the target type is matched to a list item by type
                // and device UUID. The emphasis device was removed from the list, so its reading
                // finds no item here and is handled further down.
                foreach (HardwareMonitoredData oData in sourceDatas)
                {
                    //Update value
                    if (oData.Type == targetType)
                    {
                        iIndex = 0;
                        iIndex = FindControlConfigData.IndexOf(oData.Type, oData.DeviceUUID, ref destinationDatas);
                        if (iIndex != -1)
                        {
                            // When showing Fahrenheit, a zero reading leaves the item's previous
                            // Value in place but still sets the Fahrenheit unit.
                            if (targetType == SensorTypes.Temperature
                                && this.m_measurementSystemManager != null
                                && this.m_measurementSystemManager.IsCelsiusTemperatureUnit() == false )
                            {
                                // Same five-decimal rounding as the build path, so built and
                                // refreshed values convert the same way.
                                if (oData.Value != 0)
                                {
                                    dbRoundValue = Convert.ToDouble(Math.Round(oData.Value, 5, MidpointRounding.AwayFromZero));
                                    destinationDatas[iIndex].Value = Convert.ToSingle(TemperatureUnitConverter.ToFahrenheit(dbRoundValue));
                                }
                              
                                destinationDatas[iIndex].Unit = TemperatureUnitConverter.FahrenheitUnit;
                            }
                            else
                            {
                                // Non-converted readings copy both Value and Unit, so a unit
                                // change coming from the monitor also reaches the display.
                                destinationDatas[iIndex].Value = oData.Value;
                                destinationDatas[iIndex].Unit = oData.Unit;
                            }
                        }
                    }
                }

                // Updates the EmphasisValue and EmphasisUnit;
                iIndex = 0;
                // The emphasis reading is found in the raw source data by the stored device UUID,
                // cast to int, because it no longer has an item in the destination list; if it is
                // not found, the emphasis area keeps its old values.
                iIndex = FindData.IndexOf(targetType, (int)oUserCtrl.EmphasisDeviceUUID, ref sourceDatas);
                if (iIndex >= 0)
                {
                    oMonitoredData = sourceDatas[iIndex];
                    if (oMonitoredData != null)
                    {
                        oUserCtrl.EmphasisTitle = oMonitoredData.Title;

                        if (targetType == SensorTypes.Temperature
                            && this.m_measurementSystemManager != null
                            && this.m_measurementSystemManager.IsCelsiusTemperatureUnit() == false)
                        {
                            // As in the list path, a zero reading keeps the previous emphasis
                            // value and only the unit is forced to Fahrenheit.
                            if (oMonitoredData.Value != 0)
                            {
                                dbRoundValue = Convert.ToDouble(Math.Round(oMonitoredData.Value, 5, MidpointRounding.AwayFromZero));
                                oUserCtrl.EmphasisValue = Convert.ToDouble(TemperatureUnitConverter.ToFahrenheit(dbRoundValue));
                            }
                            
                            oUserCtrl.EmphasisUnit = TemperatureUnitConverter.FahrenheitUnit;
                        }
                        else
                        {
                            oUserCtrl.EmphasisValue = Convert.ToDouble(Math.Round(oMonitoredData.Value, 5, MidpointRounding.AwayFromZero));
                            oUserCtrl.EmphasisUnit = oMonitoredData.Unit;
                        }
                        
                    }

                }
            }

        }

        /// <summary>
        /// Creates the timer without starting it; starting is left to StartHardwareMonitorTimer so
        /// it only runs once the groups are built and the control is visible.
        /// </summary>
        private void InitHardwareMonitorTimer(TimeSpan newInterval)
        {
            try
            {
                this.m_hardwareMonitorDispatcherTimer = new DispatcherTimer();
                this.m_hardwareMonitorDispatcherTimer.Tick += new EventHandler(this.HardwareMonitorDispatcherTimer_Tick);
                this.m_hardwareMonitorDispatcherTimer.Interval = newInterval;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Does nothing without a monitor module or while the control is Collapsed or Hidden.
        /// Visibility is only checked here, so a control hidden later keeps polling until
        /// StopHardwareMonitorTimer is called.
        /// </summary>
        private void StartHardwareMonitorTimer()
        {
            if (this.m_hardwareMonitorMgr == null)
            {
                return;
            }

            if (this.Visibility == System.Windows.Visibility.Collapsed || this.Visibility == System.Windows.Visibility.Hidden)
            {
                return;
            }

            // Starting only when not enabled makes repeated calls from Loaded and StartTimer
            // harmless.
            if ( (this.m_hardwareMonitorDispatcherTimer != null) && !this.m_hardwareMonitorDispatcherTimer.IsEnabled)
            {
                this.m_hardwareMonitorDispatcherTimer.Start();
            }
        }

        /// <summary>
        /// Safe to call when no timer exists or it is already stopped, which the error paths and
        /// Unloaded rely on.
        /// </summary>
        private void StopHardwareMonitorTimer()
        {
            if ( (this.m_hardwareMonitorDispatcherTimer != null) && this.m_hardwareMonitorDispatcherTimer.IsEnabled)
            {
                this.m_hardwareMonitorDispatcherTimer.Stop();
            }
        }

        /// <summary>
        /// Reports the timer's IsEnabled state, which is false after Stop and before the first
        /// Start.
        /// </summary>
        private bool CheckHardwareMonitorTimerRunning()
        {
            bool bRet = false;

            if (this.m_hardwareMonitorDispatcherTimer == null)
            {
                return bRet;
            }

            bRet = this.m_hardwareMonitorDispatcherTimer.IsEnabled;
            return bRet;
        }

        // Updates the monitored values dynamically
        private void HardwareMonitorDispatcherTimer_Tick(object sender, EventArgs e)
        {
            // Each tick reads a fresh snapshot into a new collection and runs the same refresh as
            // InitGroupInfos. Groups still empty from the first load are built here, and the
            // others are updated in place.
            if (this.m_hardwareMonitorMgr == null)
            {
                return;
            }

            try
            { 
                HardwareMonitoredDataCollection oHardwareMonitorDatas = new HardwareMonitoredDataCollection();
                this.m_hardwareMonitorMgr.GetCurrentMonitoredData(ref oHardwareMonitorDatas);

                // An empty snapshot skips the refresh, so the last values stay on screen.
                if (oHardwareMonitorDatas.Count == 0)
                {
                    return;
                }

                this.RefreshGroupData4HighlightItem(SensorTypes.Clock, oHardwareMonitorDatas, ref this.m_clockDatas);
                this.RefreshGroupData4HighlightItem(SensorTypes.Volt, oHardwareMonitorDatas, ref this.m_voltageDatas);
                this.RefreshGroupData4HighlightItem(SensorTypes.Temperature, oHardwareMonitorDatas, ref this.m_temperatureDatas);
                this.RefreshGroupData4HighlightItem(SensorTypes.Fan, oHardwareMonitorDatas, ref this.m_fanSpeedDatas);
            }
            catch (Exception oEx)
            {
                // Catching here keeps one failed read or refresh from escaping the Tick handler
                // into the dispatcher; the timer keeps running and tries again on the next tick.
                Console.WriteLine(oEx);
            }
        }       

        /// <summary>
        /// Sets the new period on the existing timer and does not start or stop it; with no timer
        /// the change is dropped.
        /// </summary>
        private void ChangeInterval4HardwareMonitor(TimeSpan newInterval)
        {
            if (this.m_hardwareMonitorDispatcherTimer == null)
            {
                return;
            }

            this.m_hardwareMonitorDispatcherTimer.Interval = newInterval;
        }

        /// <summary>
        /// Static property-change callback for Interval; it forwards the new value to the instance
        /// whose property changed.
        /// </summary>
        private static void OnIntervalChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            EmphasisHardwareMonitorUserControl oEmphasisHardwareMonitorUserControl = null;
            TimeSpan newValue = TimeSpan.Zero;

            // Returns when the owner is not this control type, so only instances of this control
            // get their timers changed.
            oEmphasisHardwareMonitorUserControl = obj as EmphasisHardwareMonitorUserControl;
            if (oEmphasisHardwareMonitorUserControl == null)
            {
                return;
            }

            try
            {
                // The cast follows the TimeSpan type of the registered property; any exception
                // from the cast or the update is logged and the old interval stays.
                newValue = (TimeSpan)args.NewValue;
                oEmphasisHardwareMonitorUserControl.ChangeInterval4HardwareMonitor(newValue);
            }
            catch (Exception oEx)
            {
                Norrano.Diagnostics.DebugConsole.WriteLine(oEx.ToString());
            }
        }

        
    }
}
