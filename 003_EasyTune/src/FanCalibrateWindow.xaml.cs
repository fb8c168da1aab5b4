/*
 * Runs a fan calibration sweep on a background worker while this window is open. Loading the
 * window writes a start flag to the registry and starts the worker. Unloading the window or
 * pressing Cancel writes a stop flag and asks the worker to cancel. The worker sets every fan's
 * calibration PWM from 100% down to 0% in 10% steps and records the rounded RPM at each step.
 * Afterwards it stores each fan's curve, or deletes it for fans that did not spin, and re-applies
 * each fan's profile settings. Progress flows into DataContext, and completion closes the window.
 */
using Norrano.EnvironemntControl.CoolingDevice.Fan;
using Norrano.SkinColor;
using Norrano.WinRegistry;
using Sensor = Norrano.EnvironemntControl.Sensor;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Interop;
using System.Threading;
using System.ComponentModel;
using System.Runtime.Remoting.Messaging;
using Microsoft.Win32;
using ctrllib;
using System.Security.Principal;
using Microsoft.Win32.SafeHandles;
using System.Windows.Threading;

namespace EasyTune
{
    public partial class FanCalibrateWindow : CustomChromeWindowNormal
    {
        #region Constants
        /// <summary>
        /// HKLM key that holds the calibration status DWORD: START_FLAG while a run is starting,
        /// STOP_FLAG once it is cancelled or the window unloads.
        /// </summary>
        private const string REG_SUBKEY_EASYTUNE = @"SOFTWARE\NORRANO\EasyTune";
        private const string REG_FAN_CALIBRATE_STATUS = "Calibrate_Status";
        /// <summary>
        /// Milliseconds to wait after each PWM change before reading speeds; retries of a bad step
        /// use 1000 ms instead.
        /// </summary>
        private const int VAL_WAIT_TIME = 5000;
        private const int STOP_FLAG = 0;
        private const int START_FLAG = 1;
        #endregion

        /// <summary>
        /// Non-null only while a run is active: set in StartWork and cleared in
        /// OnOperationCompleted, so CancelWork skips CancelAsync when nothing runs.
        /// </summary>
        private BackgroundWorker m_backgroundWorker;

        #region Constructors
        public FanCalibrateWindow()
        {
            this.InitializeComponent();

            // Opening the window starts calibration at once, and unloading it always writes the
            // stop flag.
            this.Loaded += new RoutedEventHandler(FanCalibrateWindow_Loaded);
            this.Unloaded += new RoutedEventHandler(FanCalibrateWindow_Unloaded);

            m_backgroundWorker = null;

            ChangeWindowIcon();
        }
        #endregion

        #region Event Handler
        private void FanCalibrateWindow_Loaded(object sender, RoutedEventArgs e)
        {
            StartWork(sender, e);
        }


        private void FanCalibrateWindow_Unloaded(object sender, RoutedEventArgs e)
        {
            CancelWork(sender, e);
        }


        private void btnCancelButton_Click(object sender, RoutedEventArgs e)
        {
            CancelWork(sender, e);
        }


        /// <summary>
        /// Runs after DoWork ends, whether it finished, was cancelled or threw; the result in e is
        /// not examined here.
        /// </summary>
        private void OnOperationCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            //
            // Free background worker instance here.
            //
            m_backgroundWorker = null;
            _btnCancelButton.IsEnabled = false;

            // Closing raises Unloaded, whose CancelWork finds the worker already null and so only
            // writes the stop flag.
            this.Close();
        }


        private void ReportOperationProgress(object sender, ProgressChangedEventArgs e)
        {
            // The percentage itself becomes the DataContext, so the XAML binds directly to an int
            // from 0 to 100.
            DataContext = e.ProgressPercentage;
        }


        /// <summary>
        /// Worker-thread body; NotSupportedException when fan control is unsupported or no fans
        /// exist reaches OnOperationCompleted as an error.
        /// </summary>
        private void PerformLongRunningOperation(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker bgWorker = sender as BackgroundWorker;
            int iCurProgress = 0;
            int CalPwm = 100;
            float CalRPM = 0;
            bool IsCalException = false;
            FanControl Fan = new FanControl();
            if (Fan.Support == false)
                throw new NotSupportedException();

            if (Fan.FanControlCount == 0)
                throw new NotSupportedException();

            // Per-fan flag passed to every GetFanSpeed call; it is decided once at the 100% step
            // and kept for the lower steps.
            bool[] PreIsSpin4Spec = new bool[Fan.FanControlCount];
            FanSpeedDataCollection[] Fans = new FanSpeedDataCollection[Fan.FanControlCount];
            for (int idx = 0; idx < Fans.Count(); idx++)
            {
                Fans[idx] = new FanSpeedDataCollection();
                PreIsSpin4Spec[idx] = false;
            }
            try
            {
                #region Timer/counter
                bool IsPreviousRPMBad = false;
                int MaximumRetryOfNoZeroRPM = 0;
                int SleepTime = VAL_WAIT_TIME;
                CalPwm = 100;
                iCurProgress = 0;
                #endregion


                // Progress and PWM move together, so progress 0 pairs with PWM 100 and progress
                // 100 with PWM 0, for 11 steps in all.
                for (; iCurProgress <= 100; iCurProgress += 10)
                {
                    // Cancellation is seen only at the top of a step, so a pending request can
                    // wait out a full sleep first.
                    if (bgWorker.CancellationPending == true)
                    {
                        break;
                    }

                    for (int idx = 0; idx < Fan.FanControlCount; idx++)
                    {
                        Fan.SetCalibrationPwm(idx, (byte)CalPwm);
                    }

                    bgWorker.ReportProgress(iCurProgress);
                    Thread.Sleep(SleepTime);

                    //
                    // Get fan speed
                    //
                    for (int idx = 0; idx < Fan.FanControlCount; idx++)
                    {
                        FanSpeedData OneSpeedData = new FanSpeedData();
                        // The first read uses the stored flag, which is still false during the
                        // 100% step.
                        Fan.GetFanSpeed(idx, PreIsSpin4Spec[idx], out CalRPM);
                        if (CalPwm == 100)
                        {
                            // A zero reading at full PWM flips this fan's flag to true and reads
                            // again with it; every later step reuses that flag.
                            PreIsSpin4Spec[idx] = (CalRPM == 0.0f);
                            Fan.GetFanSpeed(idx, PreIsSpin4Spec[idx], out CalRPM);
                        }

                        //
                        // Add
                        //
                        OneSpeedData.PwmPercetage = (float)CalPwm;
                        OneSpeedData.RPM = (float)Math.Round(CalRPM);
                        // Readings are rounded first, then anything below 500 counts as stopped;
                        // for example, 480.6 rounds to 481 and is stored as 0.
                        if (OneSpeedData.RPM < 500)
                        {
                            OneSpeedData.RPM = 0;
                        }

                        Fans[idx].Add(OneSpeedData);
                    }

                    //
                    // Adjust test condition
                    //
                    IsPreviousRPMBad = false;
                    // The check needs a previous sample, so it is skipped at the 100% step, and it
                    // applies only from 90% down to 50% PWM.
                    if ((CalPwm > 40) && (Fans[0].Count > 1))
                    {
                        int PreviousIndex = 0;
                        int CurIndex = 0;

                        PreviousIndex = Fans[0].Count - 2;
                        CurIndex = Fans[0].Count - 1;
                        for (int idx = 0; idx < Fan.FanControlCount; idx++)
                        {
                            // A fan that spun at the previous step but reads 0 now marks the step
                            // as suspect.
                            if ((Fans[idx][PreviousIndex].RPM != 0) && (Fans[idx][CurIndex].RPM <= 0))
                            {
                                IsPreviousRPMBad = true;
                                break;
                            }
                        }

                        if (IsPreviousRPMBad == true)
                        {
                            // Up to two retries: drop this step's sample from every fan, wait 1 s,
                            // and undo the progress increment. The continue also skips the PWM
                            // decrement, so the same PWM is measured again. On a third bad reading
                            // the zero is kept and the retry counter is reset.
                            if (MaximumRetryOfNoZeroRPM < 2)
                            {
                                for (int idx = 0; idx < Fan.FanControlCount; idx++)
                                {
                                    Fans[idx].RemoveAt(CurIndex);
                                }

                                SleepTime = 1000;
                                MaximumRetryOfNoZeroRPM++;
                                iCurProgress -= 10;
                                continue;
                            }
                            else
                            {
                                SleepTime = VAL_WAIT_TIME;
                                MaximumRetryOfNoZeroRPM = 0;
                            }
                        }
                        else
                        {
                            SleepTime = VAL_WAIT_TIME;
                            MaximumRetryOfNoZeroRPM = 0;
                        }
                    }

                    // After the 0% step PWM becomes -10 and the loop ends with iCurProgress still
                    // at 100.
                    CalPwm -= 10;
                    if (CalPwm < 0)
                    {
                        break;
                    }
                }


                // Nothing is written or deleted if cancellation was requested at any point during
                // the sweep.
                if (bgWorker.CancellationPending == false)
                {
                    //
                    // Write calibration data
                    //
                    for (int idx = 0; idx < Fans.Count(); idx++)
                    {
                        // Index 0 is the 100% sample; zero there means the fan never reached 500
                        // RPM at full PWM. Such a fan is moved from fixed-RPM mode to smart mode,
                        // its old calibration is deleted, and no curve is stored.
                        if (Fans[idx][0].RPM == 0)
                        {
                            Sensor.SmartFanConfig ExtFanConfig = new Sensor.SmartFanConfig();

                            Fan.ReadFanConfigFromProfile(idx, ref ExtFanConfig);
                            if (ExtFanConfig.Mode == Sensor.FanConfigMode.RpmFixedMode)
                            {
                                ExtFanConfig.Mode = Sensor.FanConfigMode.SmartFanMode;
                                Fan.WriteFanConfigInProfile(idx, ref ExtFanConfig);
                            }

                            Fan.DeleteCalibrateData(idx);


                            continue;
                        }

                        // The curve is cleaned up first so the stored data has low-PWM spikes
                        // zeroed.
                        RearrangeTestResult(ref Fans[idx]);
                        Fan.WriteCalibrateData(idx, ref Fans[idx]);
                    }
                }
            }
            catch (Exception)
            {
                // Marks the failure so the finally block skips re-applying profiles; the rethrow
                // lets the worker report the exception.
                IsCalException = true;
                throw;
            }
            finally
            {
                // After a normal finish or a cancel, each fan's saved profile is re-applied. Smart
                // mode sends its three SmartModeConfig entries with extended temperature on; any
                // other mode converts the fixed start PWM to a percentage and sets it.
                if (IsCalException == false)
                {
                    for (int idx = 0; idx < Fan.FanControlCount; idx++)
                    {
                        Sensor.SmartFanConfig ExtFanConfig = new Sensor.SmartFanConfig();

                        Fan.ReadFanConfigFromProfile(idx, ref ExtFanConfig);
                        if (ExtFanConfig.Mode == Sensor.FanConfigMode.SmartFanMode)
                        {
                            Sensor.SmartGuardianFanConfig Way1 = new Sensor.SmartGuardianFanConfig();
                            Sensor.SmartGuardianFanConfig Way2 = new Sensor.SmartGuardianFanConfig();
                            Sensor.SmartGuardianFanConfig Way3 = new Sensor.SmartGuardianFanConfig();

                            Way1 = ExtFanConfig.SmartModeConfig[0];
                            Way2 = ExtFanConfig.SmartModeConfig[1];
                            Way3 = ExtFanConfig.SmartModeConfig[2];

                            Fan.UsingExtendedTemperature = true;
                            Fan.SetProtectValue(idx, true, ref Way1, ref Way2, ref Way3);
                        }
                        else
                        {
                            int pefPwmVal = 0;
                            Fan.ConvertPwm2Percetage((int)ExtFanConfig.FixedModeConfig.StartPWM, out pefPwmVal);
                            Fan.SetFanSpeedFixedMode(idx, (byte)pefPwmVal);
                        }
                    }
                }

				// Reset even after an exception, so the extended-temperature setting never
				// outlives the run.
				Fan.UsingExtendedTemperature = false;
            }


            // Only a cancelled run ends below 100, so the bar is still completed before the window
            // closes.
            if (iCurProgress != 100)
            {
                bgWorker.ReportProgress(100);
            }
        }


        /// <summary>
        /// Samples are ordered from 100% PWM downward, and only the first sample's RPM is kept as
        /// the reference. Any later sample below 40% PWM that reads faster than the reference is
        /// zeroed in place. For example, with 2000 RPM at 100%, a reading of 2100 at 30% becomes 0.
        /// </summary>
        private void RearrangeTestResult(ref FanSpeedDataCollection pFanSpeedDatas)
        {
            float PreRPM = 0;
            bool IsSpin4Spec = false;

            // An empty list, or a fan stopped at full PWM, is left unchanged.
            if (pFanSpeedDatas.Count == 0) return;
            if (pFanSpeedDatas[0].RPM == 0) return;

            foreach (FanSpeedData OneSpeedData in pFanSpeedDatas)
            {
                if (IsSpin4Spec == false)
                {
                    PreRPM = OneSpeedData.RPM;
                    IsSpin4Spec = true;
                }
                else
                {
                    if ((OneSpeedData.RPM > PreRPM) && (OneSpeedData.PwmPercetage < 40))
                    {
                        OneSpeedData.RPM = 0;
                    }
                }
            }
        }
        #endregion

        #region Work methods
        /// <summary>
        /// Writes the start flag before the worker exists, then enables progress and cancellation,
        /// wires the three handlers and enables Cancel before starting.
        /// </summary>
        private void StartWork(object sender, RoutedEventArgs e)
        {
            RegistryKeyHandle rk = new RegistryKeyHandle();
            uint flag = START_FLAG;

            rk.WriteDwordValue(RegistryHive.LocalMachine, REG_SUBKEY_EASYTUNE, REG_FAN_CALIBRATE_STATUS, flag);

            m_backgroundWorker = new BackgroundWorker();
            m_backgroundWorker.WorkerSupportsCancellation = true;
            m_backgroundWorker.WorkerReportsProgress = true;
            m_backgroundWorker.DoWork += new DoWorkEventHandler(PerformLongRunningOperation);
            m_backgroundWorker.ProgressChanged += new ProgressChangedEventHandler(ReportOperationProgress);
            m_backgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(OnOperationCompleted);

            _btnCancelButton.IsEnabled = true;

            m_backgroundWorker.RunWorkerAsync();
        }


        /// <summary>
        /// Safe to call repeatedly, for example from Cancel and then from Unloaded; the stop flag
        /// is written on every call.
        /// </summary>
        private void CancelWork(object sender, RoutedEventArgs e)
        {
            RegistryKeyHandle rk = new RegistryKeyHandle();
            uint flag = STOP_FLAG;

            if (m_backgroundWorker != null)
            {
                m_backgroundWorker.CancelAsync();
            }

            rk.WriteDwordValue(RegistryHive.LocalMachine, REG_SUBKEY_EASYTUNE, REG_FAN_CALIBRATE_STATUS, flag);
        }
        #endregion

        #region Others
        private void ChangeWindowIcon()
        {
            // Blue is only the starting value; GetColor overwrites it through its out parameter.
            GuiSkinInfo skinInfo = new GuiSkinInfo();
            GuiSkinColor skinCurrectColor = GuiSkinColor.Blue;

            skinInfo.GetColor(out skinCurrectColor);
            ChangeWindowIcon(skinCurrectColor);
        }


        private void ChangeWindowIcon(GuiSkinColor skinColor)
        {
            Uri IconUri;
            switch (skinColor)
            {
                case GuiSkinColor.Green:
                    IconUri = new Uri("pack://application:,,,/EasyTune;component/Images/WindowIcon_Green.ico", UriKind.RelativeOrAbsolute);
                    break;

                case GuiSkinColor.Orange:
                    IconUri = new Uri("pack://application:,,,/EasyTune;component/Images/WindowIcon_Orange.ico", UriKind.RelativeOrAbsolute);
                    break;

                // Colors without their own case fall through to the Blue icon.
                default:
                case GuiSkinColor.Blue:
                    IconUri = new Uri("pack://application:,,,/EasyTune;component/Images/WindowIcon_Blue.ico", UriKind.RelativeOrAbsolute);
                    break;
            }

            // BitmapFrame loads the .ico from the application's pack resources.
            this.Icon = BitmapFrame.Create(IconUri);
        }
        #endregion
    }
}
