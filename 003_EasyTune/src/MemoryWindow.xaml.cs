/*
 * Shows memory frequency and timing settings in editable list views and writes back only the
 * groups the user changed. Frequency rows come from an overclock manager and timing rows from a
 * timing manager. Converters turn raw records into bindable rows and back, and both directions
 * pass the raw lists m_frequencySrcOrg and m_memTimingSrcOrg by ref. Data is fetched on Loaded,
 * and moving a slider in a row re-enables Apply and Cancel. Apply sends each edited group to its
 * manager, re-syncs row indices and may offer a reboot, while Cancel undoes the edited rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Norrano.SystemManagement;
using Norrano.EasyTune.Overclock;
using Norrano.EasyTune.DataStructure;
using Norrano.EasyTune.Overclock.Memory;
namespace EasyTune
{
    using System;
    using System.Diagnostics;
    using System.Windows;
    using System.Windows.Media;
    using System.Windows.Media.Animation;
    using Norrano.SystemManagement;
    using Norrano.Diagnostics;
    using Norrano.EasyTune.DataStructure;
    using Norrano.EasyTune.Overclock;
    using Norrano.MultiLanguage;
    using System.Windows.Controls;
    using Norrano.Themes;
    using Norrano.UserControls;
    using Norrano.EasyTune.Common;
    using Norrano.EasyTune.Common.Overclock;
    using Norrano.EasyTune.Overclock.Memory;

    /// <summary>
    /// MemoryWindow.xaml 的互動邏輯
    /// </summary>
    public partial class MemoryWindow : System.Windows.Controls.UserControl
    {
        #region ===== CONST FIELDS =====
        /// <summary>
        /// Title for the message boxes this panel shows; the other constants are node names passed
        /// to the language resource to fetch localized message text.
        /// </summary>
        private const string STR_MESSAGEBOX_TITLE = "Easy Tune";
        private const string STR_NODE_REBOOT = "RebootSystem";
        private const string STR_NODE_REBOOT_CAUSE_BCLK = "RebootSystemBclkChangeGear";
        private const string STR_NODE_FREQUENCY_ALERT = "FrequencyAlert";
        private const string STR_NODE_SAVECHANGE = "SaveChange";
        private const string STR_NODE_PROFILE_DATA_ERROR = "ProfileDataError";
        #endregion

        #region ===== MEMBER VARIABLES =====
        /// <summary>
        /// Comes from the constructor or is created in InitObjects; GetData fills frequency
        /// records, and SetData sends them back and reports whether a reboot is needed.
        /// </summary>
        private OverclockAdvancedControl m_overclockMgr;
        private TuningConfigDataConverter m_configDataConverter;
        /// <summary>
        /// Raw frequency records; the converter builds m_frequencySrc from them and uses them again
        /// when building the save list and renewing rows after a save.
        /// </summary>
        private List<TuningConfigData> m_frequencySrcOrg;
        /// <summary>
        /// Bound to _frequencyListView; its rows expose IsChanged and Undo, which Apply, Cancel and
        /// the button-state check rely on.
        /// </summary>
        private ControlConfigDataCollection m_frequencySrc;
        private MemoryTimingConfigDataConverter m_memTimingConfigDataConverter;
        private MemoryTimingControl m_memTimingMgr;
        /// <summary>
        /// A single raw timing list feeds both m_memTimingSrcA and m_memTimingSrcB, and a save of
        /// either collection is converted into this list before the whole list is passed to
        /// SetMemoryTiming.
        /// </summary>
        private List<MemoryTimingConfigData> m_memTimingSrcOrg;
        /// <summary>
        /// Rows for _memoryAListView, filled by ToControlConfigDataAB when any raw entry is on
        /// Channel_C, otherwise by ToControlConfigDataA.
        /// </summary>
        private ControlMemoryTimingConfigDataCollection m_memTimingSrcA;
        /// <summary>
        /// Rows for _memoryBListView, filled by ToControlConfigDataCD or ToControlConfigDataB under
        /// the same Channel_C test.
        /// </summary>
        private ControlMemoryTimingConfigDataCollection m_memTimingSrcB;
        #endregion

        #region ===== CONSTRUCT, DESTRUCT =====
        /// <summary>
        /// Passing null makes InitObjects create its own overclock manager.
        /// </summary>
        public MemoryWindow()
            : this(null)
        {
        }

        public MemoryWindow(OverclockAdvancedControl oOverclockManager)
        {
            // The collections are created before InitObjects hooks Loaded, so the load and
            // change-check code iterates empty collections rather than null ones.
            this.InitializeComponent();
            this.m_configDataConverter = new TuningConfigDataConverter();
            this.m_frequencySrcOrg = new List<TuningConfigData>();
            this.m_frequencySrc = new ControlConfigDataCollection();

            this.m_memTimingConfigDataConverter = new MemoryTimingConfigDataConverter();
            this.m_memTimingSrcOrg = new List<MemoryTimingConfigData>();
            this.m_memTimingSrcA = new ControlMemoryTimingConfigDataCollection();
            this.m_memTimingSrcB = new ControlMemoryTimingConfigDataCollection();

            InitObjects(oOverclockManager);
        }
        #endregion

        #region ===== EVENT HANDLER =====
        /// <summary>
        /// 視窗加載事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void MemoryWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // WPF can raise Loaded more than once; the null checks here and the early returns in
            // the Init methods keep managers and rows from being rebuilt. A failure is only logged
            // as a warning, so rows bound before the failure stay shown.
            try
            {
                // Re-checked because InitObjects catches its own exceptions and may have returned
                // before assigning the managers.
                if (null == m_overclockMgr)
                {
                    m_overclockMgr = new OverclockAdvancedControl();
                }

                if (null == m_memTimingMgr)
                {
                    m_memTimingMgr = new MemoryTimingControl();
                }

                InitFrequencyData();

                // When timing is not supported, this leaves both timing collections empty and
                // hides the memory grids.
                InitMemoryTimingData();
            }
            catch (System.Exception ex)
            {
                DebugConsole.WriteLine(ex, System.Diagnostics.EventLogEntryType.Warning);
            }
        }

        /// <summary>
        /// 視窗卸載事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void MemoryWindow_Unloaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// 套用按鈕事件
        /// </summary>
        private void btnApplyButton_Click(object sender, RoutedEventArgs e)
        {
            SaveConfig(true, true);
        }

        /// <summary>
        /// Each of the three groups is saved on its own. A group is written only if one of its rows
        /// reports IsChanged, and that first row triggers conversion of the whole group; the loop
        /// then breaks, so each group is sent at most once. Afterwards frequency rows are renewed,
        /// timing row indices are re-synced, a reboot prompt appears if SetData asked for one, and
        /// Apply and Cancel are disabled. An exception skips the remaining steps and is shown in a
        /// message box, so the buttons stay enabled.
        /// </summary>
        private void SaveConfig(bool refreshListView, bool displayPreferencesWindow)
        {
            bool bReboot = false;
            bool bFrequency = false;
            bool bMemoryTimingA = false;
            bool bMemoryTimingB = false;

            List<SaveTunningConfigData> saveDatas = new List<SaveTunningConfigData>();
            try
            {
                foreach (ControlConfigData oConfigData in this.m_frequencySrc)
                {
                    if (oConfigData.IsChanged)
                    {
                        bFrequency = true;
                        // Builds saveDatas from the whole frequency collection and raw list, not
                        // only from this row.
                        this.m_configDataConverter.ToSaveTunningConfigData(ref this.m_frequencySrcOrg, ref this.m_frequencySrc, ref saveDatas);
                        // When the memory divider row was edited, every MEMCLKRATIO record in the
                        // save list is set to index 0 before sending.
                        if (this.m_frequencySrc.Any(oData => oData.IsChanged && oData.ApplicationId == (byte)XmlOCDEnum.MEMDIVIDER))
                        {
                            foreach (SaveTunningConfigData data in saveDatas)
                            {
                                if (data.ApplicationId == (byte)XmlOCDEnum.MEMCLKRATIO)
                                {
                                    data.CurrentValue = 0;//==>index=0 default value auto => auto not depends on BCLK
                                }
                            }
                        }
                        // bReboot is set only by this call, so a save that touches only timings
                        // never shows the reboot prompt.
                        this.m_overclockMgr.SetData(OverClockControlTypes.Advanced, ref saveDatas, out bReboot);
                        break;
                    }
                }

                foreach (ControlMemoryTimingConfigData oMemTiming in this.m_memTimingSrcA)
                {
                    if (oMemTiming.IsChanged)
                    {
                        bMemoryTimingA = true;
                        // Writes the A rows into the shared raw list and sends the entire list; if
                        // B also changed, the next loop sends the same list again after the B rows
                        // are converted into it.
                        this.m_memTimingConfigDataConverter.ToSaveTunningConfigData(ref this.m_memTimingSrcA, ref this.m_memTimingSrcOrg);
                        this.m_memTimingMgr.SetMemoryTiming(ref this.m_memTimingSrcOrg);
                        break;
                    }

                }
                foreach (ControlMemoryTimingConfigData oMemTiming in this.m_memTimingSrcB)
                {
                    if (oMemTiming.IsChanged)
                    {
                        bMemoryTimingB = true;
                        this.m_memTimingConfigDataConverter.ToSaveTunningConfigData(ref this.m_memTimingSrcB, ref this.m_memTimingSrcOrg);
                        this.m_memTimingMgr.SetMemoryTiming(ref this.m_memTimingSrcOrg);
                        break;
                    }

                }

                if (bFrequency)
                {
                    // Renew feeds the saved records back into the raw and display collections.
                    // RefreshFrequencyListView repeats the index re-sync, unless a timing
                    // collection is empty, in which case it hides the memory grids instead.
                    this.m_configDataConverter.RenewControlConfigData(ref saveDatas, ref this.m_frequencySrcOrg, ref this.m_frequencySrc);
                    RefreshGroupListView(ref this.m_frequencySrc);
                    RefreshFrequencyListView();
                }

                if (bMemoryTimingA || bMemoryTimingB)
                {
                    RefreshMemoryTimingListView();
                }

                // The prompt comes after every group is written, so a Yes reboots with all sends
                // already done.
                if (bReboot)
                {
                    DisplayRebootMessageBox();
                }

                this.ResetUnsavedChangeFlag();
            }
            catch (Exception ex)
            {
                CustomMessageBox.Show(STR_MESSAGEBOX_TITLE, ex.Message);
            }
        }
        /// <summary>
        /// 取消按鈕事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnCancelButton_Click(object sender, RoutedEventArgs e)
        {
            // Only rows reporting IsChanged are undone, across all three groups, and then Apply
            // and Cancel are disabled.
            foreach (ControlConfigData oConfigData in this.m_frequencySrc)
            {
                if (oConfigData.IsChanged)
                {
                    oConfigData.Undo();
                }
            }

            foreach (ControlMemoryTimingConfigData oMemTiming in this.m_memTimingSrcA)
            {
                if (oMemTiming.IsChanged)
                {
                    oMemTiming.Undo();
                }
            }

            foreach (ControlMemoryTimingConfigData oMemTiming in this.m_memTimingSrcB)
            {
                if (oMemTiming.IsChanged)
                {
                    oMemTiming.Undo();
                }
            }

            this.ResetUnsavedChangeFlag();
        }

        #region _frequencyListView & _advancedListView & _memoryTimingListView
        /// <summary>
        /// ListViewItem加載事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ListViewItem_Loaded(object sender, RoutedEventArgs e)
        {
            // Finds the first Slider in the row's visual tree and sets its range from the row's
            // Parameters list, so a slider position is an index into it; with 5 parameters the
            // slider runs 0 to 4. Rows with no parameters keep the template's Maximum and get no
            // change handler.
            ListViewItem item = sender as ListViewItem;
            if (null == item)
                return;

            ControlConfigData oConfigData = item.DataContext as ControlConfigData;
            if (null == oConfigData)
                return;

            Slider oListSlider = GetVisualChild<Slider>(item);
            if (null == oListSlider)
                return;

            if (oConfigData.Parameters.Count > 0)
            {
                oListSlider.Maximum = oConfigData.Parameters.Count - 1;
                oListSlider.ValueChanged += new RoutedPropertyChangedEventHandler<double>(Slider_ValueChanged);
            }
        }

        /// <summary>
        /// ListViewItem卸載事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ListViewItem_Unloaded(object sender, RoutedEventArgs e)
        {
            ListViewItem item = sender as ListViewItem;
            if (null == item)
                return;

            ControlConfigData oConfigData = item.DataContext as ControlConfigData;
            if (null == oConfigData)
                return;

            Slider oListSlider = GetVisualChild<Slider>(item);
            if (null == oListSlider)
                return;

            if (oConfigData.Parameters.Count > 0)
            {
                oListSlider.Maximum = oConfigData.Parameters.Count - 1;
                // Removing a freshly created delegate works because delegates for the same method
                // on the same target compare equal, so this detaches the handler added on load.
                oListSlider.ValueChanged -= new RoutedPropertyChangedEventHandler<double>(Slider_ValueChanged);
            }
        }

        /// <summary>
        /// 滑動條Value改變事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            Slider oListSlider = null;

            oListSlider = sender as Slider;
            if (null == oListSlider)
                return;
            // Every slider move re-runs the full check, so the buttons turn on when any row is
            // edited and off again when none is.
            this.RefreshUnsavedChangeFlag();
        }

        /// <summary>
        /// _memoryTimingListView ListViewItem加載事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MemoryTimingListViewItem_Loaded(object sender, RoutedEventArgs e)
        {
            // Same wiring as ListViewItem_Loaded, but for timing rows and with the timing change
            // handler.
            ListViewItem item = sender as ListViewItem;
            if (null == item)
                return;

            ControlMemoryTimingConfigData oConfigData = item.DataContext as ControlMemoryTimingConfigData;
            if (null == oConfigData)
                return;

            Slider oListSlider = GetVisualChild<Slider>(item);
            if (null == oListSlider)
                return;

            if (oConfigData.Parameters.Count > 0)
            {
                oListSlider.Maximum = oConfigData.Parameters.Count - 1;
                oListSlider.ValueChanged += new RoutedPropertyChangedEventHandler<double>(MemoryTimingSlider_ValueChanged);
            }
        }

        /// <summary>
        /// _memoryTimingListView ListViewItem卸載事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MemoryTimingListViewItem_Unloaded(object sender, RoutedEventArgs e)
        {
            ListViewItem item = sender as ListViewItem;
            if (null == item)
                return;

            ControlMemoryTimingConfigData oConfigData = item.DataContext as ControlMemoryTimingConfigData;
            if (null == oConfigData)
                return;

            Slider oListSlider = GetVisualChild<Slider>(item);
            if (null == oListSlider)
                return;

            if (oConfigData.Parameters.Count > 0)
            {
                oListSlider.Maximum = oConfigData.Parameters.Count - 1;
                oListSlider.ValueChanged -= new RoutedPropertyChangedEventHandler<double>(MemoryTimingSlider_ValueChanged);
            }
        }

        /// <summary>
        /// _memoryTimingListView Slider改變
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MemoryTimingSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            Slider oListSlider = null;
            string strMemTmingIndex = string.Empty;

            oListSlider = sender as Slider;
            if (null == oListSlider)
                return;

            // The slider's Tag must carry text; when that text is empty the button state is left
            // as it was.
            strMemTmingIndex = oListSlider.Tag.ToString();
            if (string.IsNullOrEmpty(strMemTmingIndex))
                return;

            this.RefreshUnsavedChangeFlag();
        }
        #endregion
        #endregion

        #region ===== PRIVATE METHODS =====
        /// <summary>
        /// 初始化物件
        /// </summary>
        /// <param name="oOverclockManager"></param>
        private void InitObjects(OverclockAdvancedControl oOverclockManager)
        {
            try
            {
                // Uses the caller's manager when one is passed, otherwise builds its own.
                if (oOverclockManager != null)
                    m_overclockMgr = oOverclockManager;
                else
                    m_overclockMgr = new OverclockAdvancedControl();


                this.ResetUnsavedChangeFlag();



                // Data loading is deferred to Loaded, so nothing is read from the managers during
                // construction.
                this.Loaded += new RoutedEventHandler(MemoryWindow_Loaded);
                this.Unloaded += new RoutedEventHandler(MemoryWindow_Unloaded);



                //Update Value for Memory Frequency And Timing 
                this.m_memTimingMgr = new MemoryTimingControl();

                this.ResetUnsavedChangeFlag();
            }
            catch (System.Exception ex)
            {
                DebugConsole.WriteLine(ex, System.Diagnostics.EventLogEntryType.Warning);
            }
        }


        /// <summary>
        /// 初始化Unsaved_Change旗標
        /// </summary>
        private void ResetUnsavedChangeFlag()
        {
            // Disabling both buttons marks the panel as having no unsaved edits.
            this._btnApplySetting.IsEnabled = false;
            this._btnCancelSetting.IsEnabled = false;
        }
        /// <summary>
        /// 重新檢查設定值是否有改變
        /// </summary>
        private void RefreshUnsavedChangeFlag()
        {
            // Apply and Cancel follow one flag: enabled together when any row is edited, disabled
            // together otherwise.
            bool flag = false;

            flag = this.IsConfigurationChange();
            this._btnApplySetting.IsEnabled = flag;
            this._btnCancelSetting.IsEnabled = flag;
        }

        /// <summary>
        /// Returns true at the first edited row found. Frequency rows count whenever IsChanged is
        /// set, but timing rows count only when they are also IsEditable, so edits on non-editable
        /// timing rows leave the buttons disabled.
        /// </summary>
        private bool IsConfigurationChange()
        {
            bool flag = false;

            foreach (ControlConfigData oConfigData in this.m_frequencySrc)
            {
                if (oConfigData.IsChanged)
                {
                    flag = true;
                    break;
                }
            }

            if (flag)
                return flag;

            foreach (ControlMemoryTimingConfigData oMemTiming in this.m_memTimingSrcA)
            {
                if (oMemTiming.IsChanged && oMemTiming.IsEditable)
                {
                    flag = true;
                    break;
                }
            }

            if (flag)
                return flag;

            foreach (ControlMemoryTimingConfigData oMemTiming in this.m_memTimingSrcB)
            {
                if (oMemTiming.IsChanged && oMemTiming.IsEditable)
                {
                    flag = true;
                    break;
                }
            }

            return flag;
        }

        /// <summary>
        /// Display Reboot Message Box
        /// </summary>
        private void DisplayRebootMessageBox()
        {
            string strMsg = string.Empty;
            CustomMessageBoxResult result = CustomMessageBoxResult.No;
            // A new language resource is built on each call from the control's _xmlLanguage data
            // and data.xml.
            MultiLanguageResource m_LanguageMgr = new MultiLanguageResource(this, "_xmlLanguage", "data.xml");
            RegRebootReason reg = new RegRebootReason();
            // When reg reports a base-clock cause, the BCLK variant of the message is chosen and
            // the flag is cleared right after it is read.
            if (reg.IsCauseByBaseClock())
            {
                m_LanguageMgr.GetString(MessageType.MESSAGE, STR_NODE_REBOOT_CAUSE_BCLK, out strMsg);
                reg.ResetBaseClockFlag();
            }
            else
                m_LanguageMgr.GetString(MessageType.MESSAGE, STR_NODE_REBOOT, out strMsg);
            result = CustomMessageBox.Show(STR_MESSAGEBOX_TITLE, strMsg, CustomMessageBoxButton.YesNo, CustomMessageBoxImage.Information);


            // Only Yes triggers ComputerControl.Reboot; any other result just returns.
            if (result == CustomMessageBoxResult.Yes)
            {
                ComputerControl oComptuerCtrl = new ComputerControl();
                oComptuerCtrl.Reboot();
            }
        }

        /// <summary>
        /// Shows the frequency alert text and clears the base-clock flag whatever the answer; Yes
        /// only writes a console line.
        /// </summary>
        private void DisplayFrequencyAlertMessageBox()
        {
            string strMsg = string.Empty;
            CustomMessageBoxResult result = CustomMessageBoxResult.No;
            MultiLanguageResource m_LanguageMgr = new MultiLanguageResource(this, "_xmlLanguage", "data.xml");
            RegRebootReason reg = new RegRebootReason();
            m_LanguageMgr.GetString(MessageType.MESSAGE, STR_NODE_FREQUENCY_ALERT, out strMsg);
            reg.ResetBaseClockFlag();
            result = CustomMessageBox.Show(STR_MESSAGEBOX_TITLE, strMsg, CustomMessageBoxButton.YesNo, CustomMessageBoxImage.Information);

            if (result == CustomMessageBoxResult.Yes)
            {
                System.Console.WriteLine("remove bFrequency_Continue = true;");
            }
        }

        #region Refresh ListView
        /// <summary>
        /// 更新_frequencyListView的update index
        /// </summary>
        private void RefreshGroupListView(ref ControlConfigDataCollection pControlConfigDatas)
        {
            // Re-syncs each row's CurrentIndex to ActiveIndex and clears its style-changed mark.
            // The first write is 1 only when both indices are 0, otherwise 0. For example,
            // ActiveIndex 0 and CurrentIndex 0 writes 1 then 0, and ActiveIndex 2 and CurrentIndex
            // 2 writes 0 then 2.
            int iValue = 0;
            foreach (ControlConfigData oConfigData in pControlConfigDatas)
            {
                iValue = 0;
                if (oConfigData.ActiveIndex == 0 && oConfigData.CurrentIndex == 0)
                    iValue = 1;

                oConfigData.CurrentIndex = iValue;
                oConfigData.CurrentIndex = oConfigData.ActiveIndex;
                oConfigData.IsStyleChanged = false;
            }
        }

        /// <summary>
        /// Ignores both arguments and only recomputes the button state.
        /// </summary>
        private void RefreshGroupListView(ref ListView pListView, ref ControlConfigDataCollection pControlConfigDatas)
        {
            RefreshUnsavedChangeFlag();
        }

        /// <summary>
        /// 加載_frequencyListView & initialize
        /// </summary>
        private void InitFrequencyData()
        {
            try
            {
                // Returns early once rows exist, so a repeated Loaded event neither refetches nor
                // rebinds.
                if (this.m_frequencySrc.Count > 0)
                    return;

                // 取得顯示設定值
                this.m_overclockMgr.GetData(OverClockControlTypes.Advanced, ref this.m_frequencySrcOrg);

                this.m_configDataConverter.ToControlConfigData(ref this.m_frequencySrcOrg, ref this.m_frequencySrc);
                this._frequencyListView.ItemsSource = this.m_frequencySrc;
            }
            catch (System.Exception ex)
            {
                DebugConsole.WriteLine(ex, System.Diagnostics.EventLogEntryType.Warning);
            }
        }

        private void RefreshFrequencyListView()
        {
            // Frequency rows are re-synced only when both timing collections have rows. Otherwise
            // both memory grids are hidden and the method returns without touching the frequency
            // rows. A grid that is already Collapsed is left Collapsed.
            if (this.m_memTimingSrcA.Count == 0 ||
                this.m_memTimingSrcB.Count == 0)
            {
                if (this.memoryAGrid.Visibility == Visibility.Visible)
                    this.memoryAGrid.Visibility = Visibility.Hidden;
                if (this.memoryBGrid.Visibility == Visibility.Visible)
                    this.memoryBGrid.Visibility = Visibility.Hidden;
                return;
            }

            RefreshGroupListView(ref this.m_frequencySrc);
        }

        private void UpdateFrequencyListView()
        {
            // Same guard as RefreshFrequencyListView, but the follow-up call only recomputes Apply
            // and Cancel.
            if (this.m_memTimingSrcA.Count == 0 ||
                this.m_memTimingSrcB.Count == 0)
            {
                if (this.memoryAGrid.Visibility == Visibility.Visible)
                    this.memoryAGrid.Visibility = Visibility.Hidden;
                if (this.memoryBGrid.Visibility == Visibility.Visible)
                    this.memoryBGrid.Visibility = Visibility.Hidden;
                return;
            }

            RefreshGroupListView(ref this._frequencyListView, ref this.m_frequencySrc);
        }



        /// <summary>
        /// 加載MemoryTimingListView & initialize
        /// </summary>
        private void InitMemoryTimingData()
        {
            try
            {
                bool bMemorySeparated = false;

                // Without timing support nothing fills the timing collections, so
                // RefreshFrequencyListView hides both memory grids.
                if (!this.m_memTimingMgr.IsSupport)
                {
                    RefreshFrequencyListView();
                    return;
                }

                // Returns only when both collections already have rows.
                if (this.m_memTimingSrcA.Count > 0 &&
                    this.m_memTimingSrcB.Count > 0)
                    return;

                // 取得顯示設定值
                this.m_memTimingMgr.GetMemoryTiming(ref this.m_memTimingSrcOrg);
                // A single raw entry on Channel_C is enough to choose the AB/CD split for the two
                // views; otherwise the rows are split by the A and B converters.
                for (int iIndex = 0; iIndex < this.m_memTimingSrcOrg.Count; iIndex++)
                {
                    if (this.m_memTimingSrcOrg[iIndex].Channel == MemoryChannel.Channel_C)
                    {
                        bMemorySeparated = true;
                        break;
                    }
                }

                if (bMemorySeparated)
                {
                    this.m_memTimingConfigDataConverter.ToControlConfigDataAB(ref this.m_memTimingSrcOrg, ref this.m_memTimingSrcA);
                    this.m_memTimingConfigDataConverter.ToControlConfigDataCD(ref this.m_memTimingSrcOrg, ref this.m_memTimingSrcB);
                    this._memoryAListView.ItemsSource = this.m_memTimingSrcA;
                    this._memoryBListView.ItemsSource = this.m_memTimingSrcB;
                }
                else
                {
                    this.m_memTimingConfigDataConverter.ToControlConfigDataA(ref this.m_memTimingSrcOrg, ref this.m_memTimingSrcA);
                    this.m_memTimingConfigDataConverter.ToControlConfigDataB(ref this.m_memTimingSrcOrg, ref this.m_memTimingSrcB);
                    this._memoryAListView.ItemsSource = this.m_memTimingSrcA;
                    this._memoryBListView.ItemsSource = this.m_memTimingSrcB;
                }
            }
            catch (Exception ex)
            {
                // Unlike the frequency loader, which only logs failures, a failure here is shown
                // to the user.
                CustomMessageBox.Show(STR_MESSAGEBOX_TITLE, ex.Message);
            }
        }


        /// <summary>
        /// 更新MemoryTimingListView的update index
        /// </summary>
        private void RefreshMemoryTimingListView()
        {
            // Same CurrentIndex re-sync as RefreshGroupListView, applied to both timing
            // collections in turn.
            int iValue = 0;
            foreach (ControlMemoryTimingConfigData oConfigData in this.m_memTimingSrcA)
            {
                iValue = 0;
                if (oConfigData.ActiveIndex == 0 && oConfigData.CurrentIndex == 0)
                    iValue = 1;

                oConfigData.CurrentIndex = iValue;
                oConfigData.CurrentIndex = oConfigData.ActiveIndex;
                oConfigData.IsStyleChanged = false;
            }
            foreach (ControlMemoryTimingConfigData oConfigData in this.m_memTimingSrcB)
            {
                iValue = 0;
                if (oConfigData.ActiveIndex == 0 && oConfigData.CurrentIndex == 0)
                    iValue = 1;

                oConfigData.CurrentIndex = iValue;
                oConfigData.CurrentIndex = oConfigData.ActiveIndex;
                oConfigData.IsStyleChanged = false;
            }
        }

        #endregion
        #endregion

        #region ===== PUBLIC METHODS =====
        public void ArrangeGrids()
        {
        }
        #endregion
        /// <summary>
        /// Depth-first search: each child is tested, then its subtree is searched before the next
        /// sibling, so the first match in that order is returned. The result is null when there is
        /// no match or the parent has no children.
        /// </summary>
        private static T GetVisualChild<T>(System.Windows.DependencyObject parent) where T : System.Windows.Media.Visual
        {
            T child = default(T);
            int iNumVisuals = System.Windows.Media.VisualTreeHelper.GetChildrenCount(parent);

            for (int iVisualIndex = 0; iVisualIndex < iNumVisuals; iVisualIndex++)
            {
                System.Windows.Media.Visual visual = (System.Windows.Media.Visual)System.Windows.Media.VisualTreeHelper.GetChild(parent, iVisualIndex);
                child = visual as T;
                if (child == null)
                    child = GetVisualChild<T>(visual);
                if (child != null)
                    break;
            }
            return child;
        }
    }
}
