/*
 * Shows the processor's four tuning groups as editable lists and writes back the ones that
 * changed. The constructor builds the grid through OverclockGridArea, which hands back one
 * ListView per group. On the first Loaded event, each group is read from the overclock manager,
 * converted to editable items and bound to its ListView. Any item change re-enables Apply and
 * Cancel. Apply converts only the groups that have a changed item and passes all four save lists
 * to SetData in one call. It then renews every group from those lists and asks about a reboot if
 * SetData reported that one is needed.
 */
namespace EasyTune.Features
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using EasyTune.GridControlHelper;
    using Norrano.Diagnostics;
    using Norrano.EasyTune.Common;
    using Norrano.EasyTune.Overclock;
    using Norrano.MultiLanguage;
    using Norrano.SystemManagement;
    using Norrano.UserControls;

    /// <summary>
    /// The processor's tuning groups (frequency, the per-core ratios, voltage and graphics), laid out
    /// by OverclockGridArea, one list each. Apply writes the groups that changed and offers the
    /// reboot that the BIOS needs; Cancel undoes the changes.
    /// </summary>
    public partial class AdvancedProcessorOCUserControl : UserControl
    {
        #region Constants

        /// <summary>
        /// Title used for every message box this control shows.
        /// </summary>
        private const string STR_MESSAGEBOX_TITLE = "Easy Tune";
        /// <summary>
        /// Node name looked up in the language resource to get the reboot prompt text.
        /// </summary>
        private const string STR_NODE_REBOOT = "RebootSystem";

        /// <summary>
        /// The groups in the order of m_listViews.
        /// </summary>
        private static readonly OVERCLOCK_CONTROL_TYPE[] m_groupTypes = new OVERCLOCK_CONTROL_TYPE[]
        {
            OVERCLOCK_CONTROL_TYPE.OVERCLOCK_CONTROL_TYPE_FREQUENCY,
            OVERCLOCK_CONTROL_TYPE.MULTIPLIER_CONTROL,
            OVERCLOCK_CONTROL_TYPE.OVERCLOCK_CONTROL_TYPE_VOLTAGE,
            OVERCLOCK_CONTROL_TYPE.OVERCLOCK_CONTROL_TYPE_GRAPHICS
        };

        #endregion

        #region Variables

        /// <summary>
        /// Reads and writes the tuning groups; the constructor uses a new instance when null is
        /// passed.
        /// </summary>
        private OverclockAdvancedControl m_overclockMgr;
        private TuningConfigDataConverter m_configDataConverter = new TuningConfigDataConverter();
        /// <summary>
        /// Index i here, in m_srcs and in m_listViews belongs to m_groupTypes[i]; these are the
        /// items as read, used again when building save data and when renewing after Apply.
        /// </summary>
        private List<TuningConfigData>[] m_srcOrgs = m_groupTypes.Select(type => new List<TuningConfigData>()).ToArray();
        private ControlConfigDataCollection[] m_srcs = m_groupTypes.Select(type => new ControlConfigDataCollection()).ToArray();
        /// <summary>
        /// Filled through ref by OverclockGridArea.Create during the constructor, before Loaded
        /// binds items to them.
        /// </summary>
        private ListView[] m_listViews = new ListView[m_groupTypes.Length];

        #endregion

        #region Constructors

        public AdvancedProcessorOCUserControl(OverclockAdvancedControl oOverclockManager)
        {
            InitializeComponent();

            m_overclockMgr = oOverclockManager ?? new OverclockAdvancedControl();
            InitGridArea();
            // Apply and Cancel start disabled until an item reports a change.
            ResetUnsavedChangeFlag();

            Loaded += AdvancedProcessorOCUserControl_Loaded;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Set on the first Loaded event, when the groups are read.
        /// </summary>
        public bool HasLoaded { get; protected set; }

        #endregion

        #region Event Handlers

        private void AdvancedProcessorOCUserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded can be raised again when the control re-enters the visual tree; the flag
            // stops the groups from being read, and handlers attached, a second time.
            if (HasLoaded)
            {
                return;
            }

            HasLoaded = true;
            // An exception in one group leaves the loop, so that group and every later one stay
            // unbound; it is only logged as a warning.
            try
            {
                for (int i = 0; i < m_groupTypes.Length; i++)
                {
                    m_overclockMgr.GetData(m_groupTypes[i], ref m_srcOrgs[i]);
                    m_configDataConverter.ToControlConfigData(ref m_srcOrgs[i], ref m_srcs[i]);
                    foreach (ControlConfigData data in m_srcs[i])
                    {
                        data.PropertyChanged += ControlConfigData_PropertyChanged;
                    }
                    m_listViews[i].ItemsSource = m_srcs[i];
                }
            }
            catch (Exception ex)
            {
                DebugConsole.WriteLine(ex, EventLogEntryType.Warning);
            }
        }

        private void ControlConfigData_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Re-scans every item in all four groups rather than trusting the one that changed, so
            // both buttons follow whether any item is still marked changed.
            RefreshUnsavedChangeFlag();
        }

        /// <summary>
        /// Writes the groups with a changed item, each whole, as MemoryWindow does.
        /// </summary>
        private void applyButton_Click(object sender, RoutedEventArgs e)
        {
            bool bReboot = false;
            // One save list per group; a group with no changed item keeps an empty list.
            List<SaveTunningConfigData>[] saveDatas = m_groupTypes.Select(type => new List<SaveTunningConfigData>()).ToArray();

            try
            {
                for (int i = 0; i < m_groupTypes.Length; i++)
                {
                    if (m_srcs[i].Any(data => data.IsChanged))
                    {
                        m_configDataConverter.ToSaveTunningConfigData(ref m_srcOrgs[i], ref m_srcs[i], ref saveDatas[i]);
                    }
                }

                // SetData takes the four groups in m_groupTypes order, and bReboot comes back
                // through its ref parameter.
                m_overclockMgr.SetData(ref saveDatas[0], ref saveDatas[1], ref saveDatas[2], ref saveDatas[3], ref bReboot);

                for (int i = 0; i < m_groupTypes.Length; i++)
                {
                    // Runs for every group, including those passed with an empty save list.
                    m_configDataConverter.RenewControlConfigData(ref saveDatas[i], ref m_srcOrgs[i], ref m_srcs[i]);
                }

                ResetUnsavedChangeFlag();

                if (bReboot)
                {
                    DisplayRebootMessageBox();
                }
            }
            catch (Exception ex)
            {
                // An exception from conversion or SetData skips the renewal and the button reset,
                // so the edits stay marked as changed.
                CustomMessageBox.Show(STR_MESSAGEBOX_TITLE, ex.Message, CustomMessageBoxButton.OK, CustomMessageBoxImage.Error);
            }
        }

        private void cancelButton_Click(object sender, RoutedEventArgs e)
        {
            // Only changed items are undone; the buttons are then disabled without a re-scan.
            foreach (ControlConfigData data in m_srcs.SelectMany(datas => datas).Where(data => data.IsChanged))
            {
                data.Undo();
            }

            ResetUnsavedChangeFlag();
        }

        #endregion

        #region Private Methods

        private void InitGridArea()
        {
            Grid subGroupGridArea = null;
            Grid frequencyGridArea = null;
            Grid voltageGridArea = null;
            Grid graphicGridArea = null;

            new OverclockGridArea().Create(this, ref mainDisplayGrid, ref subGroupGridArea,
                                           ref frequencyGridArea, ref m_listViews[0], ref m_listViews[1],
                                           ref voltageGridArea, ref m_listViews[2],
                                           ref graphicGridArea, ref m_listViews[3]);
        }

        private void ResetUnsavedChangeFlag()
        {
            applyButton.IsEnabled = false;
            cancelButton.IsEnabled = false;
        }

        private void RefreshUnsavedChangeFlag()
        {
            bool bChanged = m_srcs.SelectMany(datas => datas).Any(data => data.IsChanged);

            applyButton.IsEnabled = bChanged;
            cancelButton.IsEnabled = bChanged;
        }

        private void DisplayRebootMessageBox()
        {
            string strMsg = string.Empty;
            MultiLanguageResource languageMgr = new MultiLanguageResource(this, "_xmlLanguage", "data.xml");

            languageMgr.GetString(MessageType.MESSAGE, STR_NODE_REBOOT, out strMsg);
            if (CustomMessageBox.Show(STR_MESSAGEBOX_TITLE, strMsg, CustomMessageBoxButton.YesNo, CustomMessageBoxImage.Information) == CustomMessageBoxResult.Yes)
            {
                // The reboot happens only when the user answers Yes.
                new ComputerControl().Reboot();
            }
        }

        #endregion
    }
}
