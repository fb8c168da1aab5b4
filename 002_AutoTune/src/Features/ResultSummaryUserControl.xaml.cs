/*
 * Displays the processor's base clock, ratio, resulting frequency and percentage gain over the
 * default ratio after a tuning run, and can save the current tuning values to an overclock
 * profile. The constructor keeps or creates an OverclockAdvancedControlModule and a
 * ProcessorSettingRecord. RefreshOverclockStatusEx then optionally lowers the ratio after a failed
 * run and reads the live values back through RetrieveProcessorSettings, before
 * ShowProcessorFrequency and ShowImporveResult4Ratio fill the text blocks. Refresh repeats that
 * read using the stored AutoTuneFailed flag, and RenewModules swaps in a fresh control module.
 * Save writes all five setting groups to a profile unless the enabled switch is off, and back and
 * exit clicks are re-raised as events with this control as sender.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;

using Norrano.Engine.EasyTune.Overclock;
using Norrano.EasyTune.Common.Overclock;
using Norrano.EasyTune.Common;
using Norrano.EasyTune.Common.Profiles;
using Norrano.StressTest.SettingRecords;


namespace AutoTune.Features
{
    /// <summary>
    /// Interaction logic for ResultSummaryUserControl.xaml
    /// </summary>
    public partial class ResultSummaryUserControl : UserControl
    {
        /// <summary>
        /// This is the hardware tuning module used for every read and write. It may come from the
        /// constructor's caller, yet RenewModules disposes whichever instance is held.
        /// </summary>
        private OverclockAdvancedControlModule m_overclockAdvancedManager;
        /// <summary>
        /// This is the record of a pending tuning run; its run flag and stored ratio drive the
        /// failed-run ratio adjustment.
        /// </summary>
        private ProcessorSettingRecord m_processorSettingRecordManager;

        public event System.EventHandler BackButtonClicked;
        public event System.EventHandler ExitButtonClicked;

        /// <summary>
        /// Passing null makes InitObjects create its own control module.
        /// </summary>
        public ResultSummaryUserControl() : this(null, false)
        {
        }

        public ResultSummaryUserControl( OverclockAdvancedControlModule oOverclockAdvancedControlManager, bool bAutoTuneFailed )
        {
            InitializeComponent();

            double baseClock = 0;
            double ratio = 0;
            double defaultRatio = 0;

            // These placeholder values stay in place only if InitObjects fails and the constructor
            // returns early.
            this.BaseClock = 100;
            this.DefaultRatio = 40;
            this.Ratio = 40;

            this.AutoTuneFailed = bAutoTuneFailed;

            if (!InitObjects(oOverclockAdvancedControlManager))
            {
                return;
            }

            // The values come back through out parameters and are copied into the properties. The
            // fallbacks inside are a 100 base clock and ratio 35, not the 40 set above.
            RefreshOverclockStatusEx( bAutoTuneFailed, out baseClock, out ratio, out defaultRatio);

            BaseClock = baseClock;
            Ratio = ratio;
            DefaultRatio = defaultRatio;
        }

        public double BaseClock
        {
            get;
            set;
        }

        public double Ratio
        {
            get;
            set;
        }

        public double DefaultRatio
        {
            get;
            set;
        }

        public bool AutoTuneFailed
        {
            get;
            set;
        }

        /// <summary>
        /// Nothing is written while the enabled switch is off; otherwise the current hardware
        /// values of all setting groups go to a profile.
        /// </summary>
        public void Save()
        {
            int profileIndex = 0;

            if (this.enabledSwitch.IsChecked == false)
            {
                return;
            }

            UpdateOverclockProfile(out profileIndex);
        }

        /// <summary>
        /// Only the control module is replaced. The processor setting record and the shown values
        /// stay as they are until Refresh runs.
        /// </summary>
        public void RenewModules()
        {
            if (this.m_overclockAdvancedManager != null)
            {
                this.m_overclockAdvancedManager.Dispose();
            }

            this.m_overclockAdvancedManager = new OverclockAdvancedControlModule();
        }

        /// <summary>
        /// Because the stored AutoTuneFailed is passed, Refresh can run the failed-run ratio
        /// adjustment again if the record's run flag is still set.
        /// </summary>
        public void Refresh()
        {
            double baseClock = 0;
            double ratio = 0;
            double defaultRatio = 0;

            RefreshOverclockStatusEx( this.AutoTuneFailed, out baseClock, out ratio, out defaultRatio);

            BaseClock = baseClock;
            Ratio = ratio;
            DefaultRatio = defaultRatio;
        }

        /// <summary>
        /// This returns false only if creating the module or the record throws. The record is
        /// created once and kept across calls.
        /// </summary>
        private bool InitObjects(OverclockAdvancedControlModule oOverclockAdvancedControlManager)
        {
            bool bResult = false;

            try
            {
                if (oOverclockAdvancedControlManager != null)
                {
                    this.m_overclockAdvancedManager = oOverclockAdvancedControlManager;
                }
                else
                {
                    this.m_overclockAdvancedManager = new OverclockAdvancedControlModule();
                }

                if (m_processorSettingRecordManager == null)
                {
                    this.m_processorSettingRecordManager = new ProcessorSettingRecord();
                }
 
                bResult = true;
            }
            catch
            {
                bResult = false;
            }

            return (bResult);
        }

        /// <summary>
        /// The fallbacks of 100 for base clock and 35 for both ratios apply when there is no
        /// module, when data is missing or non-positive, or when any call throws.
        /// </summary>
        private void RetrieveProcessorSettings(out double pBaseClock, out double pRatio, out double pDefaultRatio)
        {
            pBaseClock = 100;
            pRatio = 35;
            pDefaultRatio = 35;

            if ( this.m_overclockAdvancedManager == null)
            {
                return;
            }

            try
            {
                List<TuningConfigData> oConfigDataList = new List<TuningConfigData>();

                this.m_overclockAdvancedManager.GetData(OverClockControlTypes.BCLKControl, ref oConfigDataList);
                foreach (TuningConfigData data in oConfigDataList)
                {
                    // Only the first BCLK entry with ApplicationId 1 counts. Its raw value is
                    // scaled by the first range's Precision, so CurrentValue 10000 with Precision
                    // 100 gives 100.
                    if (data.ApplicationId == 1)
                    {
                        pBaseClock = 0;
                        if (data.CurrentValue > 0 && data.ValueRanges[0].Precision > 0)
                        {
                            pBaseClock = data.CurrentValue / data.ValueRanges[0].Precision;
                        }
                        break;
                    }
                }

                // This covers a matching entry with a zero value or precision, which set
                // pBaseClock to 0 above.
                if (pBaseClock == 0)
                {
                    pBaseClock = 100;
                }

                List<TuningConfigData> oConfigDataList2 = new List<TuningConfigData>();
                this.m_overclockAdvancedManager.GetData(OverClockControlTypes.RatioControl, ref oConfigDataList2);
                // Only the first RatioControl entry is read; an empty list leaves both ratio
                // fallbacks at 35.
                if (oConfigDataList2.Count > 0)
                {
                    if (oConfigDataList2[0].DefaultValue > 0)
                    {
                        pDefaultRatio = oConfigDataList2[0].DefaultValue;
                    }
                    else
                    {
                        pDefaultRatio = 35;
                    }

                    // A non-positive current value falls back to 35 independently of the default
                    // ratio.
                    if (oConfigDataList2[0].CurrentValue > 0)
                    {
                        pRatio = oConfigDataList2[0].CurrentValue;
                    }
                    else
                    {
                        pRatio = 35;
                    }
                }
            }
            catch
            {
                pBaseClock = 100;
                pRatio = 35;
                pDefaultRatio = 35;
            }
        }

        /// <summary>
        /// This writes one step below the ratio stored in the record to every CpuRatio entry of the
        /// ratio group; for example, a recorded 45 becomes 44. It returns false without writing
        /// when the record is missing, its run flag is off, the stored ratio is 0 or 1, or there is
        /// no ratio data. It also returns false when any step throws.
        /// </summary>
        private bool SetupProcessorRatio()
        {
            bool bResult = false;
            uint uiRatio = 0;
            uint uiSetupRatio = 0;
            bool bNeedReboot = false;

            if (m_processorSettingRecordManager == null)
            {
                return (bResult);
            }

            if (m_processorSettingRecordManager.IsEnableRunFlag() == false)
            {
                return (bResult);
            }

            m_processorSettingRecordManager.ReadRatio(out uiRatio);
            // uiRatio is unsigned, so this check keeps the subtraction below from wrapping around
            // to the largest uint.
            if (uiRatio == 0)
            {
                return (bResult);
            }

            uiSetupRatio = uiRatio - 1;
            if (uiSetupRatio == 0)
            {
                return (bResult);
            }

            try
            {
                List<TuningConfigData> oConfigDataList = new List<TuningConfigData>();
                this.m_overclockAdvancedManager.GetData(OverClockControlTypes.RatioControl, ref oConfigDataList);
                if (oConfigDataList.Count == 0)
                {
                    return (bResult);
                }

                for (int iIndex = 0; iIndex < oConfigDataList.Count; iIndex++)
                {
                    if (oConfigDataList[iIndex].Type == TuningConfigDataType.CpuRatio)
                    {
                        // Only entries typed CpuRatio are changed here; the other entries of the
                        // ratio group keep their read values.
                        oConfigDataList[iIndex].CurrentValue = uiSetupRatio;
                    }
                }

                TuningConfigDataConverter oConvert = new TuningConfigDataConverter();
                List<SaveTunningConfigData> oSaveConfigDataList = new List<SaveTunningConfigData>();
                // SetData takes the save form of the data, so the edited list is converted first.
                oConvert.ToSaveTunningConfigData(ref oConfigDataList, ref oSaveConfigDataList);

                this.m_overclockAdvancedManager.SetData(OverClockControlTypes.RatioControl, ref oSaveConfigDataList, out bNeedReboot);
                bResult = true;
            }
            catch
            {
                bResult = false;
            }

            return (bResult);
        }

        /// <summary>
        /// This reads all five setting groups from the module, converts each to its save form and
        /// writes them together as one profile. pProfileIndex stays 0 when there is no module or
        /// when any call throws.
        /// </summary>
        private bool UpdateOverclockProfile(out int pProfileIndex)
        {
            int nCurrentProfileIndex = 0;
            bool bResult = false;
            
            pProfileIndex = 0;
            if (this.m_overclockAdvancedManager == null)
            {
                return (bResult);
            }

            try
            {
                List<TuningConfigData> oRatioSettingDataList = new List<TuningConfigData>();
                List<TuningConfigData> oBCLKSettingDataList = new List<TuningConfigData>();
                List<TuningConfigData> oMemSettingDataList = new List<TuningConfigData>();
                List<TuningConfigData> oVoltageSettingDataList = new List<TuningConfigData>();
                List<TuningConfigData> oAdvanceSettingDataList = new List<TuningConfigData>();
                this.m_overclockAdvancedManager.GetData(OverClockControlTypes.RatioControl, ref oRatioSettingDataList);
                this.m_overclockAdvancedManager.GetData(OverClockControlTypes.BCLKControl, ref oBCLKSettingDataList);
                this.m_overclockAdvancedManager.GetData(OverClockControlTypes.MEMControl, ref oMemSettingDataList);
                this.m_overclockAdvancedManager.GetData(OverClockControlTypes.VoltageControl, ref oVoltageSettingDataList);
                this.m_overclockAdvancedManager.GetData(OverClockControlTypes.AdvanceControl, ref oAdvanceSettingDataList);

                List<SaveTunningConfigData> oRatioProfileDataList = new List<SaveTunningConfigData>();
                List<SaveTunningConfigData> oBCLKProfileDataList = new List<SaveTunningConfigData>();
                List<SaveTunningConfigData> oMemProfileDataList = new List<SaveTunningConfigData>();
                List<SaveTunningConfigData> oVoltageProfileDataList = new List<SaveTunningConfigData>();
                List<SaveTunningConfigData> oAdvanceProfileDataList = new List<SaveTunningConfigData>();
                TuningConfigDataConverter oTuningConfigDataConverter = new TuningConfigDataConverter();
                oTuningConfigDataConverter.ToSaveTunningConfigData(ref oRatioSettingDataList, ref oRatioProfileDataList, true, true);
                oTuningConfigDataConverter.ToSaveTunningConfigData(ref oBCLKSettingDataList, ref oBCLKProfileDataList, true, true);
                oTuningConfigDataConverter.ToSaveTunningConfigData(ref oMemSettingDataList, ref oMemProfileDataList, true, true);
                oTuningConfigDataConverter.ToSaveTunningConfigData(ref oVoltageSettingDataList, ref oVoltageProfileDataList, true, true);
                oTuningConfigDataConverter.ToSaveTunningConfigData(ref oAdvanceSettingDataList, ref oAdvanceProfileDataList, true, true);

                OverclockProfileManagement oOverclockProfileManagement = new OverclockProfileManagement();
                oOverclockProfileManagement.GetCurrentProfileIndex(out nCurrentProfileIndex);
                // A current index of 0 leads to the same data being written to every index from
                // MaxCount down to StartIndex, after which the index reported afterwards is
                // returned. Any other index has only that profile overwritten.
                if (nCurrentProfileIndex == 0)
                {
                    for (int index = oOverclockProfileManagement.MaxCount; index >= oOverclockProfileManagement.StartIndex; index--)
                    {
                        oOverclockProfileManagement.WriteConfig(index, ref oRatioProfileDataList, ref oBCLKProfileDataList,
                                                                ref oMemProfileDataList, ref oVoltageProfileDataList,
                                                                ref oAdvanceProfileDataList);
                    }
                    oOverclockProfileManagement.GetCurrentProfileIndex(out pProfileIndex);
                }
                else
                {
                    oOverclockProfileManagement.WriteConfig(nCurrentProfileIndex, ref oRatioProfileDataList, ref oBCLKProfileDataList,
                                                            ref oMemProfileDataList, ref oVoltageProfileDataList,
                                                            ref oAdvanceProfileDataList);
                    pProfileIndex = nCurrentProfileIndex;
                }

                bResult = true;
            }
            catch
            {
                bResult = false;
            }

            return (bResult);
        }

        private void RefreshOverclockStatus()
        {
            double baseClock = 0;
            double ratio = 0;
            double defaultRatio = 0;

            if ( this.AutoTuneFailed == false)
            {
                return;
            }

            if (m_processorSettingRecordManager.IsEnableRunFlag() == false)
            {
                return;
            }

            m_processorSettingRecordManager.Reset();

            RetrieveProcessorSettings( out baseClock, out ratio, out defaultRatio);

            BaseClock = baseClock;
            DefaultRatio = defaultRatio;
            Ratio = ratio;

            ChangeRatio4ControlObjects(this.DefaultRatio, this.Ratio);
        }

        /// <summary>
        /// After a failed tune with the run flag set, the ratio goes one step below the recorded
        /// one, at which the run stopped, and the record is marked completed and reset before
        /// reading, so the shown values reflect the hardware rather than a pending run.
        /// </summary>
        private void RefreshOverclockStatusEx( bool bAutoTuneFailed, out double pBaseClock, out double pRatio, out double pDefaultRatio)
        {
            double baseClock = 0;
            double ratio = 0;
            double defaultRatio = 0;

            pBaseClock = 0;
            pRatio = 0;
            pDefaultRatio = 0;

            // Both conditions are required. A failed flag without a recorded run leaves the
            // hardware ratio untouched.
            if ( bAutoTuneFailed == true && m_processorSettingRecordManager.IsEnableRunFlag() == true)
            {
                SetupProcessorRatio();
                // Completed and Reset run once the ratio write has been attempted, whether or not
                // SetupProcessorRatio returned true.
                m_processorSettingRecordManager.Completed();
                m_processorSettingRecordManager.Reset();
            }

            RetrieveProcessorSettings( out baseClock, out ratio, out defaultRatio);

            pBaseClock = baseClock;
            pDefaultRatio = defaultRatio;
            pRatio = ratio;

            // This must be set before ChangeRatio4ControlObjects, which shows the frequency from
            // this.BaseClock rather than from a parameter.
            this.BaseClock = baseClock;
            ChangeRatio4ControlObjects( defaultRatio, ratio);
        }

        /// <summary>
        /// Both click handlers re-raise with this control as sender and do nothing without
        /// subscribers.
        /// </summary>
        private void backButton_Click(object sender, RoutedEventArgs e)
        {
            if (BackButtonClicked == null) return;
            BackButtonClicked(this, e);
        }

        private void exitButton_Click(object sender, RoutedEventArgs e)
        {
            if (ExitButtonClicked == null) return;
            ExitButtonClicked(this, e);
        }

        private void ChangeRatio4ControlObjects( double newDefaultRatio, double newRatio )
        {
            ShowProcessorFrequency(this.BaseClock, newRatio);
            ShowImporveResult4Ratio(newDefaultRatio, newRatio );
        }

        private void ChangeBaseClock4ControlObjects(double newDefaultBaseClockFrequency, double newBaseClockFrequency)
        {
            ShowProcessorFrequency(newBaseClockFrequency, this.Ratio);
            ShowImporveResult4BaseClock( newDefaultBaseClockFrequency, newBaseClockFrequency );
        }

        /// <summary>
        /// The base clock and ratio are shown as given, and the frequency is shown as their
        /// product.
        /// </summary>
        private void ShowProcessorFrequency(double baseClockFrequency, double ratio)
        {
            double processorFrequency = 0;
            double oRatio = 0;
            CultureInfo oCultureInfo = null;

            cpuBaseclockFrequencyTextBlock.Text = baseClockFrequency.ToString();
            cpuRatioTextBlock.Text = ratio.ToString();

            // A ratio above 100 is taken as hundredths, so 4450 becomes 44.5, while the ratio text
            // keeps the raw value. With a 100 base clock, ratio 44 gives 4400.0 MHz.
            if (ratio > 100)
            {
                oRatio = ratio / 100;
            }
            else
            {
                oRatio = ratio;
            }

            // A zero base clock or ratio leaves the frequency at 0, shown as 0.0 MHz.
            if (baseClockFrequency != 0 && ratio != 0)
            {
                processorFrequency = baseClockFrequency * oRatio;
            }

            // A fixed en-US culture keeps a period as the decimal separator whatever the user's
            // locale.
            oCultureInfo = CultureInfo.CreateSpecificCulture("en-US");
            cpuFrequencyTextBlock.Text = string.Format(oCultureInfo, "{0:0.0} MHz", processorFrequency);
        }

        private void ShowImporveResult4Ratio(double defaultRatio, double newRatio )
        {
            double improveValue = 0;

            // The percentage change of the new ratio over the default is shown; a zero in either
            // value, or equal values, shows 0.
            if ( defaultRatio == 0 || newRatio == 0 )
            {
                improveResultTextBlock.Text = "0";
                return;
            }

            if ( newRatio == defaultRatio )
            {
                improveResultTextBlock.Text = "0";
                return;
            }

            // A default of 40 and a new ratio of 44 give 10. A default of 40 and a new ratio of 35
            // give -12.5, which the default round-half-to-even of Math.Round turns into -12.
            improveValue =  Math.Round((newRatio - defaultRatio) / defaultRatio * 100, 0);
            improveResultTextBlock.Text = improveValue.ToString();
        }

        private void ShowImporveResult4BaseClock(double defaultBaseClock, double newBaseClock)
        {
            double improveValue = 0;

            if (defaultBaseClock == 0 || newBaseClock == 0)
            {
                improveResultTextBlock.Text = "0";
                return;
            }

            if (defaultBaseClock == newBaseClock)
            {
                improveResultTextBlock.Text = "0";
                return;
            }

            improveValue = Math.Round((newBaseClock - defaultBaseClock) / defaultBaseClock * 100, 0);
            improveResultTextBlock.Text = improveValue.ToString();
        }
    }
}
