/*
 * Applies an overclock profile named on the command line. It fills six lists with the current
 * values of each control type and lets the profile file update them. It then converts four of the
 * lists to the save format and passes them to SetData. The argument is resolved against the
 * directory the tool was started from, while the process then runs from its own executable folder.
 * A missing argument, a missing file or a failed load prints a message and returns before SetData
 * is reached.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Linq;
using System.Collections.Generic;
using Norrano.EasyTune.Overclock;
using Norrano.EasyTune.Common;
using Norrano.EasyTune.Common.Profiles;
using Norrano.EasyTune.Common.Overclock;

namespace etocprofile
{
    class Program
    {
        static void Main(string[] args)
        {
            bool bLoaded = false;
            bool bTuning = false;
            string path = string.Empty;
            var overclockAdvCtrl = default(OverclockAdvancedControl);
            var ocProfileManager = default(OverclockProfileManagement);
            var tuningDataConvert = default(TuningConfigDataConverter);

            string str = Process.GetCurrentProcess().MainModule.FileName;
            string dir = Path.GetDirectoryName(str);
            // The caller's directory is captured before switching to the executable's folder,
            // because the profile argument is resolved against it further down.
            string startDir = System.IO.Directory.GetCurrentDirectory();
            System.IO.Directory.SetCurrentDirectory(dir);

            if (args.Count() == 0)
            {
                Console.Write("Enter file name for OC profile, please.\n\r");
                return;
            }

            if (string.IsNullOrEmpty(args[0]) || string.IsNullOrWhiteSpace(args[0]))
            {
                Console.Write("Enter file name for OC profile, please.\n\r");
                return;
            }

            // Path.Combine returns the argument unchanged when it is absolute. Otherwise, started
            // in D:\tune with argument p.xml, this checks D:\tune\p.xml.
            if (!File.Exists(Path.Combine(startDir, args[0])))
            {
                Console.Write("File not found.\n\r");
                return;
            }

            path = Path.Combine(startDir, args[0]);

            Console.Write("Initialize OC objects...\n\r");

            overclockAdvCtrl = new OverclockAdvancedControl();
            ocProfileManager = new OverclockProfileManagement();
            tuningDataConvert = new TuningConfigDataConverter();

            List<TuningConfigData> listHardwareMonitor = new List<TuningConfigData>();
            List<TuningConfigData> listCPUVolt = new List<TuningConfigData>();
            List<TuningConfigData> listMemVolt = new List<TuningConfigData>();
            List<TuningConfigData> listAWP = new List<TuningConfigData>();
            List<TuningConfigData> listDRAM = new List<TuningConfigData>();
            List<TuningConfigData> listMemSafetyVolt = new List<TuningConfigData>();

            List<SaveTunningConfigData> saveHardwareMonitor = new List<SaveTunningConfigData>();
            List<SaveTunningConfigData> saveCPUVolt = new List<SaveTunningConfigData>();
            List<SaveTunningConfigData> saveMemVolt = new List<SaveTunningConfigData>();
            List<SaveTunningConfigData> saveAWP = new List<SaveTunningConfigData>();

            // Each list starts from the current values of its control type before ReadConfig gets
            // the lists by ref; note that the DRAM frequency values land in listMemVolt.
            overclockAdvCtrl.GetData(OverClockControlTypes.OVERCLOCK_CPUFREQUENCY, ref listHardwareMonitor);
            overclockAdvCtrl.GetData(OverClockControlTypes.VOLT_SETUP, ref listCPUVolt);
            overclockAdvCtrl.GetData(OverClockControlTypes.OVERCLOCK_DRAMFREQUENCY, ref listMemVolt);
            overclockAdvCtrl.GetData(OverClockControlTypes.OVERCLOCK_AWP, ref listAWP);
            overclockAdvCtrl.GetData(OverClockControlTypes.VOLT_DRAM_VOLTAGE, ref listDRAM);
            overclockAdvCtrl.GetData(OverClockControlTypes.VOLT_MEM_SAFETY_VOLT, ref listMemSafetyVolt);

            Console.Write("Load profile\n\r");

            bLoaded = false;
            // The six lists must be passed in this order; bLoaded decides whether anything gets
            // applied.
            ocProfileManager.ReadConfig(path, ref listHardwareMonitor, ref listCPUVolt, ref listMemVolt, ref listAWP, ref listDRAM, ref listMemSafetyVolt, true, false, out bLoaded);

            if (!bLoaded)
            {
                Console.Write("Failed to load profile.\n\r");
                return;
            }

            Console.Write("Tuning\n\r");

            bTuning = false;

            // Only the AWP, CPU frequency, CPU voltage and DRAM frequency lists are converted; the
            // DRAM voltage and memory safety lists are not used after loading.
            tuningDataConvert.ToSaveTunningConfigData(ref listAWP, ref saveAWP);
            tuningDataConvert.ToSaveTunningConfigData(ref listHardwareMonitor, ref saveHardwareMonitor);
            tuningDataConvert.ToSaveTunningConfigData(ref listCPUVolt, ref saveCPUVolt);
            tuningDataConvert.ToSaveTunningConfigData(ref listMemVolt, ref saveMemVolt);

            // SetData takes the four converted lists in this argument order, plus bTuning by ref.
            overclockAdvCtrl.SetData(ref saveAWP, ref saveHardwareMonitor, ref saveCPUVolt, ref saveMemVolt, ref bTuning);

            Console.Write("Completed!\n\r");
        }
    }
}
