/*
 * Asks whether to keep the current settings and, on OK, exports an overclocking profile and
 * records its path for automatic tuning. Then it switches to the launcher's own folder and starts
 * EasyTune.exe through the shell, or shows an error if the file is absent. Cancel skips only the
 * saving; the launch runs either way.
 */
using System;
using System.IO;
using System.Diagnostics;


using Norrano.UserControls;
using Norrano.EasyTune.Overclock;
using Norrano.EasyTune.AutoTuning;

namespace ETCall
{
    public class Program
    {
        const String STR_MESSAGEBOX_TITLE = "Easy Tune";
        const String STR_EASYTUNE_EXE = "EasyTune.exe";
        const String STR_LOSTEASYTUNE_EXE = "Lost EasyTune.exe";



        const String STR_SAVECHANGE = "Do you want to save current settings?";
        [STAThread]
        static void Main()
        {
             if (CustomMessageBox.Show(STR_MESSAGEBOX_TITLE, STR_SAVECHANGE, CustomMessageBoxButton.OKCancel, CustomMessageBoxImage.Warning)
                == CustomMessageBoxResult.OK
            )
            {
                RegAutoTuningStatus regACPU = new RegAutoTuningStatus();
                regACPU.SetStatus(AutoTuningStatus.CPU_T_OC);
                string ocprofilepath = string.Empty;
                // The profile is written to the working directory the launcher was started in,
                // because the switch to the executable's folder happens only later. Started from
                // C:\Tools, the file is C:\Tools\ocProfile.xml.
                ocprofilepath = System.IO.Directory.GetCurrentDirectory();
                ocprofilepath += @"\ocProfile.xml";
                OverclockControl pOverclockControl = new OverclockControl();
                pOverclockControl.CreateExportProfile(ocprofilepath);


                AutoOverclockStatus pAutoOC = new AutoOverclockStatus();
                // Receives the same path the profile was just exported to.
                pAutoOC.WriteOCProfilePath(ocprofilepath);

            }
            string exe = string.Empty;
            Directory.GetCurrentDirectory();
            exe= System.Reflection.Assembly.GetExecutingAssembly().Location;
            exe = Path.GetDirectoryName(exe);
            // From here on, the relative name EasyTune.exe resolves against the launcher's folder,
            // for both the existence check and the launch.
            Directory.SetCurrentDirectory(exe);

            string str = string.Empty;

            if(!File.Exists(STR_EASYTUNE_EXE))
             {
                 str = STR_LOSTEASYTUNE_EXE;

                 CustomMessageBox.Show(STR_MESSAGEBOX_TITLE, str, CustomMessageBoxButton.OK, CustomMessageBoxImage.Error);
                 return;
             }

            ProcessStartInfo startInfo = new ProcessStartInfo();


            startInfo.FileName = STR_EASYTUNE_EXE;
            startInfo.CreateNoWindow = true;
            startInfo.UseShellExecute = true;
            startInfo.WindowStyle = ProcessWindowStyle.Normal;

            Process process = new Process();
            process.StartInfo = startInfo;
            process.Start();
        }
    }
}
