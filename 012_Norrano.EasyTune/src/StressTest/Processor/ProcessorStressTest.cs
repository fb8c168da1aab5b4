using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Norrano.EnvironemntControl.DataStructure;
using Norrano.EnvironemntControl.HwMonitor;

namespace Norrano.StressTest.Processor
{
    /// <summary>
    /// One pass of the processor stress test, run in the background: every logical processor is
    /// loaded for Duration while the CPU temperature of the hardware monitor is watched. A reading
    /// past MaximumTemperature ends the pass with Overheat; a pass that lasts, or that CancelAsync
    /// stops (Cancelled set), ends with TestCompleted.
    /// </summary>
    public class ProcessorStressTest : BackgroundWorker
    {
        #region Constants

        private const string STR_CPU_TEMPERATURE_TITLE = "CPU";
        private const int VAL_WATCH_INTERVAL = 100;

        #endregion

        #region Constructors

        public ProcessorStressTest()
        {
            Duration = TimeSpan.FromSeconds(60);
            MaximumTemperature = 100;
            WorkerSupportsCancellation = true;
        }

        #endregion

        #region Events

        public event RunWorkerCompletedEventHandler TestCompleted;

        public event RunWorkerCompletedEventHandler Overheat;

        #endregion

        #region Properties

        public TimeSpan Duration { get; set; }

        /// <summary>
        /// The highest CPU temperature, in degrees Celsius, that a pass tolerates.
        /// </summary>
        public double MaximumTemperature { get; set; }

        #endregion

        #region Protected Methods

        /// <summary>
        /// The result is true when the pass overheated.
        /// </summary>
        protected override void OnDoWork(DoWorkEventArgs e)
        {
            HardwareMonitorControl monitor = new HardwareMonitorControl();
            Stopwatch watch = Stopwatch.StartNew();
            bool bLoading = true;
            Thread[] loads = Enumerable.Range(0, Environment.ProcessorCount).Select(index => new Thread(() =>
            {
                double value = index;
                while (Volatile.Read(ref bLoading))
                {
                    value = Math.Sqrt(value + 1.0);
                }
            }) { IsBackground = true }).ToArray();

            monitor.Initialize(HardwareMonitorSourceTypes.SMI, false);
            e.Result = false;

            foreach (Thread load in loads)
            {
                load.Start();
            }

            try
            {
                while (watch.Elapsed < Duration)
                {
                    if (CancellationPending)
                    {
                        e.Cancel = true;
                        break;
                    }

                    if (ReadTemperature(monitor) > MaximumTemperature)
                    {
                        e.Result = true;
                        break;
                    }

                    Thread.Sleep(VAL_WATCH_INTERVAL);
                }
            }
            finally
            {
                Volatile.Write(ref bLoading, false);
                foreach (Thread load in loads)
                {
                    load.Join();
                }
            }
        }

        protected override void OnRunWorkerCompleted(RunWorkerCompletedEventArgs e)
        {
            RunWorkerCompletedEventHandler handler = (e.Error == null && !e.Cancelled && (bool)e.Result) ? Overheat : TestCompleted;

            base.OnRunWorkerCompleted(e);
            if (handler != null)
            {
                handler(this, e);
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// The CPU temperature; 0 when the hardware monitor has none.
        /// </summary>
        private static float ReadTemperature(HardwareMonitorControl monitor)
        {
            HardwareMonitoredDataCollection datas = new HardwareMonitoredDataCollection();
            int index = 0;

            monitor.GetCurrentMonitoredData(SensorTypes.Temperature, ref datas);
            index = FindData.IndexOf(SensorTypes.Temperature, STR_CPU_TEMPERATURE_TITLE, ref datas);

            return (index < 0) ? 0 : datas[index].Value;
        }

        #endregion
    }
}
