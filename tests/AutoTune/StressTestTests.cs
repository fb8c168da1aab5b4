/*
 * Runs the processor stress test as a background worker and checks how a pass ends: after its
 * duration, on overheat, or on cancellation. RunPass waits up to ten seconds for either end event,
 * then reports which handler fired and the args it got. The auto-tune tests reuse it.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading;
using Xunit;

using Norrano.StressTest.Processor;

namespace Tests.AutoTune
{
    public class StressTestTests
    {
        /// <summary>
        /// Runs one pass, cancelled at once or not, and tells which event ended it.
        /// </summary>
        public static string RunPass(double maximumTemperature, TimeSpan duration, bool bCancel, out RunWorkerCompletedEventArgs pArgs)
        {
            ProcessorStressTest test = new ProcessorStressTest { Duration = duration, MaximumTemperature = maximumTemperature };
            ManualResetEventSlim ended = new ManualResetEventSlim();
            string endedBy = null;
            RunWorkerCompletedEventArgs args = null;

            // Both handlers set the same event, so whichever ends the pass first releases the
            // wait. endedBy and args are stored before Set, so they are in place once Wait
            // returns.
            test.TestCompleted += (sender, e) => { endedBy = "TestCompleted"; args = e; ended.Set(); };
            test.Overheat += (sender, e) => { endedBy = "Overheat"; args = e; ended.Set(); };
            test.RunWorkerAsync();
            if (bCancel)
            {
                test.CancelAsync();
            }

            // A pass with no end event within ten seconds fails here instead of hanging.
            Assert.True(ended.Wait(TimeSpan.FromSeconds(10)));
            pArgs = args;
            return endedBy;
        }

        [Theory]
        [InlineData(50, 300, false, "TestCompleted", false)]
        [InlineData(95, 30000, false, "Overheat", false)]
        [InlineData(50, 30000, true, "TestCompleted", true)]
        public void PassLastsItsDurationUnlessTheCpuOverheatsOrItIsCancelled(int cpuTemperature, int durationMs, bool bCancel, string expected, bool bCancelled)
        {
            RunWorkerCompletedEventArgs args;
            Stopwatch watch = Stopwatch.StartNew();

            TestMachine.Start(String.Format("<Sensor DeviceUUID=\"1\" Type=\"Temperature\" Title=\"CPU\" Value=\"{0}\" Resolution=\"1\"/>", cpuTemperature));
            // The limit is 90. A sensor at 95 has to end the 30 s pass with Overheat, while 50
            // lets the pass run on. A cancelled pass still ends through TestCompleted, but with
            // Cancelled set to true.
            Assert.Equal(expected, RunPass(90, TimeSpan.FromMilliseconds(durationMs), bCancel, out args));
            Assert.Equal(bCancelled, args.Cancelled);
            Assert.Null(args.Error);
            // The short pass lasts its duration; the long ones end well before theirs.
            Assert.InRange(watch.ElapsedMilliseconds, (durationMs < 5000) ? durationMs : 0, 5000);
        }
    }
}
