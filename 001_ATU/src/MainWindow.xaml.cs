/*
 * Does all of its work in the window constructor. It reads the stored overclock status and acts
 * only when no apply is marked as in progress. In that case it marks one, loads the last profile
 * path, reads that profile into four lists, drops LED entries with ApplicationId 9, and passes the
 * rest to SetData. On every path that returns normally, it then resets the status and shuts the
 * application down.
 */
using System;
using System.Windows;
using Norrano.EasyTune.AutoTuning;
using Norrano.EasyTune.Overclock;
using Norrano.EasyTune.Preferences;
using Norrano.EasyTune.Common;
using Norrano.EasyTune.DataStructure;
using System.Collections.Generic;

namespace ATU
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();

            new PreferencesControl();

            // start AutoTuning
            OverclockControl oc;

            string uLastOCProfileFilePath;
            AtuOverclockStatus cOCStatus = new AtuOverclockStatus();

            AtuOverclockState uOCState = new AtuOverclockState();
            // If the status already reads in-progress, the apply step is skipped entirely, so an
            // apply that never finished before is not tried again.
            uOCState = cOCStatus.Read();    //get OC status, 0= notInOC, 1=inOC

            // only if notInOC
            if(uOCState == AtuOverclockState.NotInOverclocking)
            {
                oc = new OverclockControl();
                // write status (inOC=1)
                cOCStatus.Write(AtuOverclockState.InOverclocking);
                                        
                uLastOCProfileFilePath = string.Empty;
                cOCStatus.ReadOCProfilePath(ref uLastOCProfileFilePath); // get last time load profile
                if (uLastOCProfileFilePath != string.Empty)
                {
                    List<SaveTunningConfigData> dataClock = new List<SaveTunningConfigData>();    // parameters of page 1 in OC
                    List<SaveTunningConfigData> dataLED = new List<SaveTunningConfigData>();      // parameters of page 2 in OC
                    List<SaveTunningConfigData> dataFan = new List<SaveTunningConfigData>();      // parameters of page 3 in OC
                    List<SaveTunningConfigData> dataSetting = new List<SaveTunningConfigData>();  // parameters of page 4 in OC
                    bool bReApply = false;

                    oc.ReadDataFromProfile(uLastOCProfileFilePath, ref dataClock, ref dataLED, ref dataFan, ref dataSetting);

                    for (int i = 0; i < dataLED.Count; i++)
                    {
                        if (dataLED[i].ApplicationId == 9)
                        {
                            dataLED.Remove(dataLED[i]);
                            // Stepping back after a removal keeps the element that shifted into
                            // index i from being skipped.
                            i--;
                        }
                    }
                    oc.SetData(ref dataSetting, ref dataClock, ref dataLED, ref dataFan, ref bReApply);    // apply OC settings
                }
            }

            // end AutoTuning

            // all done. lets quit
            cOCStatus.Write(AtuOverclockState.NotInOverclocking);               //mark status as 0
            // Because this runs in the constructor, the application ends as soon as the apply step
            // is done.
            System.Windows.Application.Current.Shutdown();
        }
    }
}
