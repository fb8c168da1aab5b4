/*
 * Tests the monitor log. LogRecordTimeRange keeps a recording schedule, and
 * HardwareMonitorRecorder starts, stops and continues recording. LogRecord writes readings to a
 * daily CSV, and LogRecordDecoder, LogRecordDirectory and MonitorLogRecordFileChange read, list
 * and watch those files. Readings returns three items of different types, so the CSV header has
 * one column for each type.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

using Norrano.EnvironemntControl.HwMonitor;
using Norrano.EnvironemntControl.HwMonitor.Log;

namespace Tests.EnvironemntControl
{
    public class LogTests
    {
        private static HardwareMonitoredDataCollection Readings()
        {
            return new HardwareMonitoredDataCollection
            {
                new HardwareMonitoredData { Type = SensorTypes.Fan, Title = "CPU FAN", Value = 1500, Unit = "RPM" },
                new HardwareMonitoredData { Type = SensorTypes.Temperature, Title = "CPU", Value = 40.5f, Unit = "C" },
                new HardwareMonitoredData { Type = SensorTypes.Power, Title = "CPU Package", Value = 35.25f, Unit = "W" },
            };
        }

        [Fact]
        public void RecorderRunsOnTheScheduleThatTheRegistryKeeps()
        {
            TestMachine.Start(EnvBoard.Board("0xC001"));
            var range = new LogRecordTimeRange();
            // The start goes through its text form so it has no sub-second part and can equal the
            // read-back values.
            DateTime start = DateTime.Parse(DateTime.Now.AddMinutes(-30).ToString());
            DateTime readStart, retrievedStart;
            int interval, duration, retrievedInterval, retrievedDuration, newInterval = 0;
            TimeSpan remain, cleared;

            range.WriteConfig(start, 5, 2);
            range.ReadConfig(out readStart, out interval, out duration, out remain);
            range.RetrieveConfig(out retrievedStart, out retrievedInterval, out retrievedDuration);
            range.WriteInterval(10);
            range.ReadInterval(ref newInterval);
            range.Clear();
            range.ReadRemainTime(out cleared);

            Assert.Equal(new[] { start, start }, new[] { readStart, retrievedStart });
            Assert.Equal(new[] { 5, 2, 5, 2, 10 }, new[] { interval, duration, retrievedInterval, retrievedDuration, newInterval });
            // The start is 30 minutes back and the duration is 2. Read as hours, that leaves 120 -
            // 30 = 90 minutes, less the seconds the test has already used.
            Assert.InRange(remain.TotalMinutes, 89, 90);
            Assert.Equal(TimeSpan.Zero, cleared);

            var recorder = new HardwareMonitorRecorder();
            var completed = new List<HardwareMonitorRecorderStatus>();
            recorder.RunRecorderCompleted += (sender, status) => completed.Add(status);
            // After Clear, Start() without arguments returns false, while Start(1, 1) and Continue
            // return true and set the recorder running.
            var results = new List<bool> { recorder.Start() };
            results.Add(recorder.Start(1, 1));
            results.Add(recorder.IsRunning());
            recorder.Stop();
            results.Add(recorder.IsRunning());
            results.Add(recorder.Continue());
            results.Add(recorder.IsRunning());
            recorder.Stop();
            // The timed start with 200 ms ends within the one-second sleep, so IsRunning is false
            // and the remaining time is zero again. RunRecorderCompleted fired twice, with
            // intervals 5 and 2.
            results.Add(recorder.Start(DateTime.Now, 2, 1, TimeSpan.FromMilliseconds(200)));
            Thread.Sleep(1000);
            results.Add(recorder.IsRunning());
            range.ReadRemainTime(out cleared);

            Assert.Equal(new[] { false, true, true, false, true, true, true, false }, results);
            Assert.Equal(new[] { 5, 2 }, completed.Select(c => c.Interval));
            Assert.Equal(TimeSpan.Zero, cleared);
        }
        /// <summary>
        /// ClearProfiles removes the Log folder first, so today's file starts empty. The two Log
        /// calls leave four lines, three of them headers: types, units, and quoted titles. Reading
        /// by date string and by DateTime both return the three readings.
        /// </summary>
        [Fact]
        public void DailyLogIsWrittenListedWatchedAndReadBack()
        {
            EnvBoard.ClearProfiles();
            var log = new LogRecord();
            var changes = new List<string>();
            var watcher = new MonitorLogRecordFileChange(log.WorkingDirectory, "*.csv");
            watcher.FileChanged += (sender, e) => changes.Add(e.Name);
            var readings = Readings();
            var readBack = new HardwareMonitoredDataCollection();
            var byDate = new HardwareMonitoredDataCollection();
            var files = new List<string>();
            var sorted = new SortedList<string, string>();
            var decoder = new LogRecordDecoder();
            string today = DateTime.Today.ToString("yyyy-MM-dd"), path;
            int year, month, day;

            log.Log(ref readings);
            log.Log(ref readings);
            string[] lines = File.ReadAllLines(log.FileName);
            decoder.GetHardwareMonitorDatas(today, ref readBack);
            decoder.GetHardwareMonitorDatas(DateTime.Today, ref byDate);
            new LogRecordDirectory().GetFiles(ref files);
            new LogRecordDirectory().GetFiles(ref sorted);
            // ToFilePath gives the same path that the directory listing holds, and ToDateString
            // with ToYearMonthDay turns it back into today's year, month and day.
            LogFile.ToFilePath(DateTime.Today, out path);
            decoder.ToYearMonthDay(decoder.ToDateString(path), out year, out month, out day);
            // The change event can arrive after Log returns, so the test polls for up to five
            // seconds (50 × 100 ms) before disposing the watcher.
            for (int i = 0; i < 50 && changes.Count == 0; i++)
            {
                Thread.Sleep(100);
            }
            watcher.Dispose();
            // IsFileExist is checked before and after DeleteFile, which removes today's file.
            bool existed = decoder.IsFileExist(DateTime.Today);
            decoder.DeleteFile(DateTime.Today);

            Assert.Equal(log.FileName, Path.Combine(log.WorkingDirectory, "siv-" + today + ".csv"));
            Assert.Equal(new[] { ",Fan,Temperature,Power", ",RPM,C,W", "Time,\"CPU FAN\",\"CPU\",\"CPU Package\"" }, lines.Take(3));
            Assert.Equal(4, lines.Length);
            Assert.Equal(HardwareMonitorTests.Summary(readings), HardwareMonitorTests.Summary(readBack));
            Assert.Equal(3, byDate.Count);
            Assert.Equal(new[] { path }, files);
            Assert.Equal(path, sorted[today]);
            Assert.Equal(new[] { DateTime.Today.Year, DateTime.Today.Month, DateTime.Today.Day }, new[] { year, month, day });
            Assert.Contains("siv-" + today + ".csv", changes);
            Assert.Equal(new[] { true, false }, new[] { existed, decoder.IsFileExist(DateTime.Today) });
        }
    }
}
