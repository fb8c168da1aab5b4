/*
 * Runs a startup sequence in three stages, timing each with a stopwatch and catching any exception
 * so that it is printed and the next stage still runs. First it registers etro.exe from the
 * executable's directory as a RunOnce entry named "EasyTune". Then it chooses an overclock path:
 * when the processor record reports the voltage reset flag, it may reset settings and launches
 * AutoTune.exe. Otherwise it launches etocfile.exe only if preferences ask for the overclock
 * config after every reboot. Last, it launches EasyTuneHotkeyd.exe when profile hotkeys are
 * enabled.
 */
using System;
using System.Diagnostics;
using System.Linq;
using Norrano.SystemManagement;
using Norrano.EasyTune.Common.Preferences;
using Norrano.EasyTune.Preferences;
using Norrano.StressTest.SettingRecords;
using System.IO;

namespace etinit
{
    class Program
    {
        static void Main(string[] args)
        {
            Stopwatch sw_entire, sw_sub;
            ProfileHotkeyPreferences pkp = null;

            sw_entire = Stopwatch.StartNew();

            WorkingDirectory wd = new WorkingDirectory(false);
            wd.Change2ExeDirectory();

            // Only the first argument is checked, case-insensitively, so "-DEBUG" also matches.
            if (args.Count() > 0 && String.Compare("-debug", args[0], true) == 0)
            {
                Console.WriteLine("debug, wait for space key");
                // Blocks until a line is entered on the console, and that wait is counted in the
                // total time.
                Console.ReadLine();
            }

            #region - run once -

            Console.WriteLine("RunOnce initialization ...");
            sw_sub = Stopwatch.StartNew();
            try
            {
                string path = Path.Combine(wd.ExeDirectory, "etro.exe");
                AppRunOnce runonce = new AppRunOnce();
                runonce.Write("EasyTune", path);
            }
            catch (Exception ex)
            {
                // The failure is only printed, so the overclock and hotkey stages still run.
                Console.WriteLine(ex);
            }
            finally
            {
                sw_sub.Stop();
                Console.WriteLine(String.Format("  Time: {0}ms", sw_sub.Elapsed.TotalMilliseconds));
            }

            #endregion

            #region - overclock by profile -

            Console.WriteLine("overclock by profile ...");
            sw_sub = Stopwatch.StartNew();
            try
            {
                ProcessorSettingRecord ps = new ProcessorSettingRecord();

                // Set whenever the voltage reset flag is found, and it then picks AutoTune.exe
                // over the etocfile.exe path.
                bool is_reset_setting_by_vsreset = false;
                uint multi;
                if (ps.IsEnableVoltageResetFlag())
                {
                    ps.ReadRatio(out multi);
                    // A ratio of 8 or lower triggers Reset, and 9 or higher skips it. AutoTune.exe
                    // is launched in both cases.
                    if (multi <= 8)
                    {
                        ps.Reset();
                    }
                    is_reset_setting_by_vsreset = true;
                }

                PreferencesControl ap = null;
                if (!is_reset_setting_by_vsreset)
                {
                    ap = new PreferencesControl();
                    if (ap.IsOverclockConfigAlwaysRunAfterReboot())
                    {
                        System.Console.WriteLine("  run etocfile.exe");
                        AppProcess proc = new AppProcess();
                        // Every launched executable is located in wd.ExeDirectory, not the current
                        // directory.
                        string path = Path.Combine(new string[] { wd.ExeDirectory, "etocfile.exe" });
                        proc.Initialize(path);
                        proc.Start();
                    }
                    else
                    {
                        System.Console.WriteLine("  no overclock by oc profile");
                    }
                }
                else
                {
                    System.Console.WriteLine("  run AutoTune.exe");
                    AppProcess proc = new AppProcess();
                    string path = Path.Combine(new string[] { wd.ExeDirectory, "AutoTune.exe" });
                    proc.Initialize(path);
                    proc.Start();
                }

            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
            finally
            {
                sw_sub.Stop();
                Console.WriteLine(String.Format("  Time: {0}ms", sw_sub.Elapsed.TotalMilliseconds));
            }

            #endregion

            #region - hotkey for profile switch -

            Console.WriteLine("Run EasyTuneHotkeyd.exe ...");
            // Restart zeroes the stopwatch that was stopped in the previous finally, so this stage
            // reports only its own time.
            sw_sub.Restart();
            try
            {
                if (pkp == null)
                {
                    pkp = new ProfileHotkeyPreferences();
                }

                if (pkp.IsEnable())
                {
                    AppProcess proc = new AppProcess();
                    string path = Path.Combine(new string[] { wd.ExeDirectory, "EasyTuneHotkeyd.exe" });
                    proc.Initialize(path);
                    proc.Start();
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
            finally
            {
                sw_sub.Stop();
                Console.WriteLine(String.Format("  Time: {0}ms", sw_sub.Elapsed.TotalMilliseconds));
            }

            #endregion

            sw_entire.Stop();
            // The total covers all three stages plus any debug pause.
            Console.WriteLine(String.Format("Main Time: {0}ms", sw_entire.Elapsed.TotalMilliseconds));
        }
    }
}
