/*
 * Shows live charts of voltage, temperature and fan readings taken from a hardware monitor
 * control. The constructor reads the sensors once to build one chart line per sensor, and keeps
 * each line's point collection in a per-type list in the order the sensors appeared; later updates
 * rely on that order staying the same. On load the window takes two readings and starts two
 * timers. One timer samples all sensors at the monitor's cycle time; the other rechecks that cycle
 * time every ten seconds and stops, retimes or restarts sampling. Unloading stops both timers, and
 * loading again restarts them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Norrano.EnvironemntControl.HwMonitor;
using HwMonitoredData = Norrano.EnvironemntControl.HwMonitor.HardwareMonitoredData;
using HwMonitoredDataCollection = Norrano.EnvironemntControl.HwMonitor.HardwareMonitoredDataCollection;
using System.Windows.Threading;
using Microsoft.Research.DynamicDataDisplay;
using Microsoft.Research.DynamicDataDisplay.ViewportRestrictions;
using Microsoft.Research.DynamicDataDisplay.DataSources;
using ctrllib;

namespace EasyTune
{
    public partial class HardwareMonitorWindow : CustomChromeWindow
    {
        // const variable
        private const int VAL_DISABLE_HARDWARE_MONITOR = 0;
        private const int VAL_DEFAULT_HW_MONITOR_CYCLE_DETECTION_TIME = 3;
        private const int VAL_DEFAULT_ALERT_SETTING_CYCLE_DETECTION_TIME = 10;
        private const int VAL_MAX_VOLTAGE_SENSOR = 4;
        private const int VAL_MAX_TEMPERATURE_SENSOR = 3;
        private const int VAL_MAX_FAN_SENSOR = 5;

        // global variable
        HardwareMonitorControl m_hwmMgr = new HardwareMonitorControl();
        /// <summary>
        /// Drives periodic sampling; its interval is the monitor's cycle time in seconds.
        /// </summary>
        DispatcherTimer m_dispatcherTimer = new DispatcherTimer();
        /// <summary>
        /// Polls the monitor's cycle time so that changes made elsewhere take effect while the
        /// window is open.
        /// </summary>
        DispatcherTimer m_alertFileDispatcherTimer = new DispatcherTimer();

        /// <summary>
        /// Seconds between samples as reported by the monitor; 0 means monitoring is disabled,
        /// which IsEnableHardwareMonitor tests.
        /// </summary>
        int m_scanTimeInterval = 0;

        /// <summary>
        /// One point collection per sensor of each type, indexed in the order those sensors appear
        /// in a reading; each list stays null if the first reading was empty.
        /// </summary>
        List<VoltagePointCollection> m_voltageSource;
        List<TemperaturePointCollection> m_temperatureSource;
        List<FanPointCollection> m_fanSource;

        public HardwareMonitorWindow()
        {
            InitializeComponent();
            this.ApplicationName = ProjectName.INTEL_OVERCLOCKING_UTILITY;
            this.ResizeMode = ResizeMode.CanResizeWithGrip;

            this.Loaded += new RoutedEventHandler(HardwareMonitorWindow_Loaded);
            this.Unloaded += new RoutedEventHandler(HardwareMonitorWindow_Unloaded);

            // The monitor must be initialized before any reading or cycle-time query below.
            m_hwmMgr.Initialize(HardwareMonitorSourceTypes.HwRegister);

            // This first reading only decides how many lines each chart gets and their titles; its
            // values are not plotted.
            HwMonitoredDataCollection temp = new HwMonitoredDataCollection();
            m_hwmMgr.GetCurrentMonitoredData(ref temp);

            InitVoltageSource(ref temp);
            InitTemperatureSource(ref temp);
            InitFanSource(ref temp);

            // Read once here; later changes are picked up by AlertFileDispatcherTimer_Tick.
            m_hwmMgr.GetCycleDetectionTime(ref m_scanTimeInterval);

            m_dispatcherTimer.Tick += new EventHandler(DispatcherTimer_Tick);
            // For zero or a negative value the interval keeps the timer's default; with zero,
            // Loaded does not start the timer at all.
            if (m_scanTimeInterval > 0)
            {
                m_dispatcherTimer.Interval = new TimeSpan(0, 0, m_scanTimeInterval);
            }

            m_alertFileDispatcherTimer.Tick += new EventHandler(AlertFileDispatcherTimer_Tick);
            // The recheck period is fixed at ten seconds and does not depend on the cycle time.
            m_alertFileDispatcherTimer.Interval = new TimeSpan(0, 0, VAL_DEFAULT_ALERT_SETTING_CYCLE_DETECTION_TIME);
        }

        /// <summary>
        /// Seeds the charts and starts the timers each time the window is loaded.
        /// </summary>
        void HardwareMonitorWindow_Loaded(object sender, RoutedEventArgs e)
        {
            HwMonitoredDataCollection temp = new HwMonitoredDataCollection();

            if (IsEnableHardwareMonitor() == true)
            {
                // Takes two readings 500 ms apart, so each line already holds two points before
                // the first timer tick.
                for (int i = 0; i < 2; i++)
                {
                    m_hwmMgr.GetCurrentMonitoredData(ref temp);
                    DateTime currentTime = DateTime.Now;

                    UpdateVoltageSource(ref temp, currentTime);
                    UpdateTemperatureSource(ref temp, currentTime);
                    UpdateFanSource(ref temp, currentTime);
                    System.Threading.Thread.Sleep(500);
                }
            }

            // The IsEnabled check avoids restarting a timer that is already running.
            if ((m_dispatcherTimer.IsEnabled == false) && (IsEnableHardwareMonitor() == true))
            {
                m_dispatcherTimer.Start();
            }

            // Started even when sampling is disabled, so a later nonzero cycle time can switch
            // sampling on.
            if (m_alertFileDispatcherTimer.IsEnabled == false)
            {
                m_alertFileDispatcherTimer.Start();
            }
        }

        /// <summary>
        /// Stops both timers so no ticks arrive while the window is unloaded; Loaded starts them
        /// again.
        /// </summary>
        void HardwareMonitorWindow_Unloaded(object sender, EventArgs e)
        {
            if (m_dispatcherTimer.IsEnabled == true)
            {
                m_dispatcherTimer.Stop();
            }

            if (m_alertFileDispatcherTimer.IsEnabled == true)
            {
                m_alertFileDispatcherTimer.Stop();
            }
        }

        /// <summary>
        /// Appends one sample per sensor, all stamped with the same time so the three charts stay
        /// aligned.
        /// </summary>
        void DispatcherTimer_Tick(object sender, EventArgs e)
        {
            // Stopping here and starting again at the end restarts the interval count, so the next
            // tick comes one full interval after this sample.
            m_dispatcherTimer.Stop();

            DateTime currentTime = DateTime.Now;
            HwMonitoredDataCollection temp = new HwMonitoredDataCollection();

            m_hwmMgr.GetCurrentMonitoredData(ref temp);
            UpdateVoltageSource(ref temp, currentTime);
            UpdateTemperatureSource(ref temp, currentTime);
            UpdateFanSource(ref temp, currentTime);

            m_dispatcherTimer.Start();
        }

        /// <summary>
        /// Applies a changed cycle time: zero stops sampling, and any other new value restarts the
        /// timer with that interval.
        /// </summary>
        void AlertFileDispatcherTimer_Tick(object sender, EventArgs e)
        {
            int temp = 0;
            try
            {
                m_hwmMgr.GetCycleDetectionTime(ref temp);

                if (temp == VAL_DISABLE_HARDWARE_MONITOR)
                {
                    m_dispatcherTimer.Stop();
                    m_scanTimeInterval = temp;
                }
                else
                {
                    // Example: if the interval was 3 and the monitor now reports 5, the timer is
                    // stopped, set to 5 seconds and started again; if it still reports 3, nothing
                    // changes.
                    if (temp != m_scanTimeInterval)
                    {
                        if (m_dispatcherTimer.IsEnabled == true)
                        {
                            m_dispatcherTimer.Stop();
                        }

                        m_scanTimeInterval = temp;
                        m_dispatcherTimer.Interval = new TimeSpan(0, 0, m_scanTimeInterval);

                        // This also resumes sampling after a period where the cycle time was 0.
                        m_dispatcherTimer.Start();
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure reading or applying the cycle time is shown to the user instead of
                // ending the tick.
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Any nonzero interval counts as enabled, including a negative one.
        /// </summary>
        private bool IsEnableHardwareMonitor()
        {
            bool res = false;

            int value = (m_scanTimeInterval == 0) ? 0 : 1;
            res = (0 != value);

            return res;
        }

        /// <summary>
        /// Initialize voltage source
        /// </summary>
        private void InitVoltageSource(ref HwMonitoredDataCollection pHwMonitoredDatas)
        {
            // initialize is called only once
            if (pHwMonitoredDatas.Count == 0)
            {
                // With an empty first reading the list stays null, and UpdateVoltageSource then
                // skips every sample.
                return;
            }

            // if voltage source is already initialized, return
            if (m_voltageSource != null)
            {
                // A second call keeps the existing lines instead of adding duplicate graphs.
                return;
            }

            m_voltageSource = new List<VoltagePointCollection>();

            foreach (HwMonitoredData data in pHwMonitoredDatas)
            {
                if (data.Type == SensorTypes.Voltage)
                {
                    VoltagePointCollection voltagesCollection = new VoltagePointCollection();

                    EnumerableDataSource<VoltagePoint> ds = new EnumerableDataSource<VoltagePoint>(voltagesCollection);
                    // X is the sample time converted through the date axis; Y is the reading.
                    ds.SetXMapping(x => _voltageDateAxis.ConvertToDouble(x.Date));
                    ds.SetYMapping(y => y.Voltage);

                    // Adds a line two pixels thick to the voltage chart, labelled with the
                    // sensor's title.
                    _voltageChartPlotter.AddLineGraph(ds, 2, data.Title);

                    // The list index is the order of this sensor among the voltage sensors, which
                    // the update methods rely on.
                    m_voltageSource.Add(voltagesCollection);
                }
            }
        }

        /// <summary>
        /// Initialize temperature source
        /// </summary>
        private void InitTemperatureSource(ref HwMonitoredDataCollection pHwMonitoredDatas)
        {
            // 초기화는 한 번만 돌린다.
            if (pHwMonitoredDatas.Count == 0)
            {
                return;
            }

            if (m_temperatureSource != null)
            {
                return;
            }

            // Built the same way as the voltage lines, but from temperature sensors and on the
            // temperature chart.
            m_temperatureSource = new List<TemperaturePointCollection>();

            foreach (HwMonitoredData data in pHwMonitoredDatas)
            {
                if (data.Type == SensorTypes.Temperature)
                {
                    TemperaturePointCollection tempsCollection = new TemperaturePointCollection();

                    EnumerableDataSource<TemperaturePoint> ds = new EnumerableDataSource<TemperaturePoint>(tempsCollection);
                    ds.SetXMapping(x => _voltageDateAxis.ConvertToDouble(x.Date));
                    ds.SetYMapping(y => y.Temperature);

                    _temperatureChartPlotter.AddLineGraph(ds, 2, data.Title);

                    m_temperatureSource.Add(tempsCollection);
                }
            }
        }

        /// <summary>
        /// Initialize fan source
        /// </summary>
        private void InitFanSource(ref HwMonitoredDataCollection pHwMonitoredDatas)
        {
            // 초기화는 한 번만 돌린다.
            if (pHwMonitoredDatas.Count == 0)
            {
                return;
            }

            if (m_fanSource != null)
            {
                return;
            }

            // Built the same way as the voltage lines, but from fan sensors and on the fan chart.
            m_fanSource = new List<FanPointCollection>();

            foreach (HwMonitoredData data in pHwMonitoredDatas)
            {
                if (data.Type == SensorTypes.Fan)
                {
                    FanPointCollection fansCollection = new FanPointCollection();

                    EnumerableDataSource<FanPoint> ds = new EnumerableDataSource<FanPoint>(fansCollection);
                    // The fan chart converts times through its own date axis.
                    ds.SetXMapping(x => _fanDateAxis.ConvertToDouble(x.Date));
                    ds.SetYMapping(y => y.Speed);

                    _fanChartPlotter.AddLineGraph(ds, 2, data.Title);

                    m_fanSource.Add(fansCollection);
                }
            }
        }

        /// <summary>
        /// Update voltage source
        /// </summary>
        private void UpdateVoltageSource(ref HwMonitoredDataCollection pHwMonitoredDatas, DateTime currentTime)
        {
            // Counts the voltage sensors seen so far; it is the index of the collection that
            // receives the next voltage point.
            int i = 0;
            if (m_voltageSource == null)
            {
                return;
            }

            foreach (HwMonitoredData data in pHwMonitoredDatas)
            {
                if (data.Type == SensorTypes.Voltage)
                {
                    // Example: for a reading ordered voltage, temperature, voltage, the first
                    // value goes to collection 0 and the second to collection 1.
                    VoltagePointCollection voltagesCollection = m_voltageSource[i];
                    voltagesCollection.Add(new VoltagePoint(data.Value, currentTime));

                    i++;
                    // Stops once every collection has a point; voltage sensors beyond the number
                    // found at start are not plotted.
                    if (i >= m_voltageSource.Count)
                    {
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Update temperature source
        /// </summary>
        private void UpdateTemperatureSource(ref HwMonitoredDataCollection pHwMonitoredDatas, DateTime currentTime)
        {
            // Indexes temperature collections by the order of temperature sensors in the reading,
            // as in UpdateVoltageSource.
            int i = 0;
            if (m_temperatureSource == null)
            {
                return;
            }

            foreach (HwMonitoredData data in pHwMonitoredDatas)
            {
                if (data.Type == SensorTypes.Temperature)
                {
                    TemperaturePointCollection tempsCollection = m_temperatureSource[i];
                    tempsCollection.Add(new TemperaturePoint(data.Value, currentTime));

                    i++;
                    // Temperature sensors beyond the number found at start are ignored.
                    if (i >= m_temperatureSource.Count)
                    {
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Update fan source
        /// </summary>
        private void UpdateFanSource(ref HwMonitoredDataCollection pHwMonitoredDatas, DateTime currentTime)
        {
            // Indexes fan collections by the order of fan sensors in the reading, as in
            // UpdateVoltageSource.
            int i = 0;
            if (m_fanSource == null)
            {
                return;
            }

            foreach (HwMonitoredData data in pHwMonitoredDatas)
            {
                if (data.Type == SensorTypes.Fan)
                {
                    FanPointCollection fansCollection = m_fanSource[i];
                    // The fan reading is stored as the point's speed, the value the fan chart
                    // plots.
                    fansCollection.Add(new FanPoint(data.Value, currentTime));

                    i++;
                    // Fan sensors beyond the number found at start are ignored.
                    if (i >= m_fanSource.Count)
                    {
                        break;
                    }
                }
            }
        }
    }
}
