/*
 * Edits the stored hotkey settings: an on/off switch, key combinations for profile slots 1 and 2,
 * and one external profile made of a tag and a key combination. At construction the preferences
 * manager is created, then the slots and the external path are loaded into the boxes. After each
 * key press, toggle or tag selection, CheckHotkeyChanged compares the UI with the stored values
 * and enables Apply and Cancel only when something differs. A key press is turned into text such
 * as "Control + Shift + A", and the sender's combination is cleared when that text duplicates
 * another box case-insensitively. Apply writes everything inside an EnableConfigNow(true)/(false)
 * bracket and may start the hotkey daemon, while Cancel reloads the stored values.
 */
namespace EasyTune.Features
{
    #region Using Directives

    using EasyTune.Features.CustomUserControls;
    using EasyTune.Utilities;
    using Norrano.EasyTune.Common.Preferences;
    using MahApps.Metro.Controls;
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    #endregion

    /// <summary>
    /// Interaction logic for HotkeyUserControl.xaml
    /// </summary>
    public partial class HotkeyUserControl : UserControl
    {
        #region Private Member Variables


        /// <summary>
        /// Most methods return early or swallow errors when this is null, so a failed construction
        /// leaves the control inert rather than crashing.
        /// </summary>
        private ProfileHotkeyPreferences m_profileHotkeyPreferencesMgr = null;
        private HotkeyDaemonProcessManagement m_hotkeyDaemonProcessMgr = null;

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        public HotkeyUserControl()
        {
            // The order matters. InitObjects must create the preferences manager first, because
            // both InitHotkeyControlGroup methods depend on it.
            this.InitializeComponent();

            this.InitObjects();

            this.InitEventHandlers();

            this.InitHotkeyControlGroup();

            this.InitHotkeyControlGroup4External();
        }

        #endregion

        #region Event Handlers


        #region Private Event Handlers

        /// <summary>
        /// Runs only once. If the manager or the daemon manager cannot be created, the whole
        /// control is disabled. The manager stays null if its own constructor throws, so later
        /// calls return early.
        /// </summary>
        private void InitObjects()
        {
            string strErrMsg = string.Empty;

            if (null != this.m_profileHotkeyPreferencesMgr)
                return;
            
            try
            {
                this.m_profileHotkeyPreferencesMgr = new ProfileHotkeyPreferences();

                this.enableProfileHotkeyToggleSwitch.IsChecked = this.m_profileHotkeyPreferencesMgr.IsEnable();

                this.m_hotkeyDaemonProcessMgr = new HotkeyDaemonProcessManagement();
            }
            catch
            {
                this.IsEnabled = false;
            }
        }

        /// <summary>
        /// Init event handlers.
        /// </summary>
        private void InitEventHandlers()
        {
            this.Loaded += this.HotkeyUserControl_Loaded;
            this.Unloaded += this.HotkeyUserControl_Unloaded;

            // Disposal is tied to the dispatcher shutting down, not to Unloaded, so the manager
            // survives the control being removed from and added back to the tree.
            this.Dispatcher.ShutdownStarted += Dispatcher_ShutdownStarted;
        }

         /// <summary>
        /// Main window loaded.
        /// </summary>
        /// <param name="sender">Event sender object.</param>
        /// <param name="e">Event parameter object.</param>
        private void HotkeyUserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Profile hotkey user control unloaded.
        /// </summary>
        /// <param name="sender">Event sender object.</param>
        /// <param name="e">Event parameter object.</param>
        private void HotkeyUserControl_Unloaded(object sender, RoutedEventArgs e)
        {
        }
        
        /// <summary>
        /// Dispatcher shut down.
        /// </summary>
        /// <param name="sender">Event sender object.</param>
        /// <param name="e">Event parameter object.</param>
        private void Dispatcher_ShutdownStarted(object sender, EventArgs e)
        {
            if (null != this.m_profileHotkeyPreferencesMgr)
                this.m_profileHotkeyPreferencesMgr.Dispose();
        }

        /// <summary>
        /// Apply button click.
        /// </summary>
        /// <param name="sender">Event sender object.</param>
        /// <param name="e">Event parameter object.</param>
        private void applyButton_Click(object sender, RoutedEventArgs e)
        {
            bool bCheckHotkeyChanged = false;
            bool bEnableHotkey = false;

            if (null == this.m_profileHotkeyPreferencesMgr)
                return;

            try
            {
                // EnableConfigNow(true) opens a configuration window around the writes. The
                // finally block always closes it, even when a write throws.
                this.m_profileHotkeyPreferencesMgr.EnableConfigNow(true);

                // A null IsChecked is treated as disabled.
                if (this.enableProfileHotkeyToggleSwitch.IsChecked.HasValue)
                {
                    bEnableHotkey = this.enableProfileHotkeyToggleSwitch.IsChecked.Value;
                }
                this.m_profileHotkeyPreferencesMgr.Enable(bEnableHotkey);

                this.m_profileHotkeyPreferencesMgr.Write((int)EnumProfileSlotNumber.ProfileSlot01, this.profile1HotkeyTextBox.KeyCombinationText);
 
                this.m_profileHotkeyPreferencesMgr.Write((int)EnumProfileSlotNumber.ProfileSlot02, this.profile2HotkeyTextBox.KeyCombinationText);

                // Existing external profiles are deleted before the current one is written, so at
                // most the one shown tag is written back, and none when the tag box is empty.
                this.m_profileHotkeyPreferencesMgr.DeleteExternalProfiles();

                if (!string.IsNullOrEmpty(this.profileExportHotkeyTextBox.Text))
                    this.m_profileHotkeyPreferencesMgr.Write(this.profileExportHotkeyTextBox.Text, this.profileExportHotkeyTextBox.KeyCombinationText);

                // Recomputes the difference after the writes and sets Apply and Cancel to match.
                bCheckHotkeyChanged = this.CheckHotkeyChanged();

                EnableConfigButton(bCheckHotkeyChanged, false);
            }
            catch
            {
            }
            finally
            {
                // The daemon is started whenever the switch read as on, including when a later
                // write threw.
                if (true == bEnableHotkey)
                {
                    this.m_hotkeyDaemonProcessMgr.Start();
                }

                this.m_profileHotkeyPreferencesMgr.EnableConfigNow(false);
            }
        }

        /// <summary>
        /// Cancel button click.
        /// </summary>
        /// <param name="sender">Event sender object.</param>
        /// <param name="e">Event parameter object.</param>
        private void cancelButton_Click(object sender, RoutedEventArgs e)
        {
            // Discards edits by reloading both slots and the enable state, then the external tag
            // and its combination, from the stored preferences.
            this.InitHotkeyControlGroup();

            this.ResetHotkeyControlGroup4External();
        }

        /// <summary>
        /// Enable profile hotkey.
        /// </summary>
        /// <param name="sender">Event sender object.</param>
        /// <param name="e">Event parameter object.</param>
        private void enableProfileHotkeyToggleSwitch_Click(object sender, RoutedEventArgs e)
        {
            bool bEnableHotkey = false;
            bool bCheckHotkeyChanged = false;
            ToggleSwitch tempToggleSwitch = sender as ToggleSwitch;

            if (null == tempToggleSwitch)
                return;

            // Convert.ToBoolean turns a null IsChecked into false.
            bEnableHotkey = Convert.ToBoolean(tempToggleSwitch.IsChecked);

            // Only the two slot boxes follow the switch. The external profile box stays editable.
            this.EnableHotkeyControlGroup(bEnableHotkey);

            bCheckHotkeyChanged = this.CheckHotkeyChanged();

            EnableConfigButton(bCheckHotkeyChanged, bEnableHotkey);
        }

        private void enableProfileHotkeyToggleSwitch_Checked(object sender, RoutedEventArgs e)
        {
            // Checked and Unchecked both route through the Click logic, so programmatic changes to
            // IsChecked also update the boxes and buttons.
            enableProfileHotkeyToggleSwitch_Click(sender, e);
        }

        private void enableProfileHotkeyToggleSwitch_Unchecked(object sender, RoutedEventArgs e)
        {
            enableProfileHotkeyToggleSwitch_Click(sender, e);
        }

        /// <summary>
        /// Shared KeyDown handler for the slot boxes. A combination that duplicates another box is
        /// cleared instead of being kept.
        /// </summary>
        private void shortcutProfileTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            string strKeyCombinationText = string.Empty;
            bool bCheckHotkeyChanged = false;

            // strKeyCombinationText stays empty when the key is ignored (Windows modifier or Tab),
            // and an empty candidate never counts as a duplicate.
            this.HandleShortcutProfileTextBox4KeyDown(sender, e, ref strKeyCombinationText);

            if (this.CheckAnyCombinationExist(sender, strKeyCombinationText))
            {
                KeyboardShortcutTextBox tempShortcutProfileTextBox = sender as KeyboardShortcutTextBox;
                if (null != tempShortcutProfileTextBox)
                    tempShortcutProfileTextBox.KeyCombinationText = string.Empty;
            }

            bCheckHotkeyChanged = this.CheckHotkeyChanged();

            EnableConfigButton(bCheckHotkeyChanged, true);
        }

        /// <summary>
        /// Dispatches on the sender's type. Anything that is not a KeyboardShortcutTextBox goes to
        /// the external-profile check, which returns false for a sender of another type.
        /// </summary>
        private bool CheckAnyCombinationExist(object sender, string keys)
        {
            bool bCheckResult = false;

            if (sender is KeyboardShortcutTextBox)
            {
                bCheckResult = this.CheckAnyCombinationExist4KeyboardShortcutTextBox(sender, keys);
            }
            else
            {
                bCheckResult = this.CheckAnyCombinationExist4KeyboardShortcutExternalProfileTextBox(sender, keys);
            }

            return bCheckResult;
        }

        /// <summary>
        /// Takes the current text of all three boxes, replaces the sender's entry with the
        /// candidate keys, then compares the sender's entry with the other two. Comparison ignores
        /// case and uses the invariant culture.
        /// </summary>
        private bool CheckAnyCombinationExist4KeyboardShortcutTextBox(object sender, string keys)
        {
            bool bCheckResult = false;
            KeyboardShortcutTextBox tempShortcutProfileTextBox = null;

            int currentHotkeyProfile = 0;
            string strHotkeyProfile1 = string.Empty;
            string strHotkeyProfile2 = string.Empty;
            string strHotkeyProfileExport = string.Empty;

            tempShortcutProfileTextBox = sender as KeyboardShortcutTextBox;
            if (null == tempShortcutProfileTextBox)
                return bCheckResult;
            
            // An empty candidate is never a duplicate.
            if (string.IsNullOrEmpty(keys))
                return bCheckResult;

            if (!string.IsNullOrEmpty(this.profile1HotkeyTextBox.KeyCombinationText))
                strHotkeyProfile1 = this.profile1HotkeyTextBox.KeyCombinationText;

            if (!string.IsNullOrEmpty(this.profile2HotkeyTextBox.KeyCombinationText))
                strHotkeyProfile2 = this.profile2HotkeyTextBox.KeyCombinationText;

            if (!string.IsNullOrEmpty(this.profileExportHotkeyTextBox.KeyCombinationText))
                strHotkeyProfileExport = this.profileExportHotkeyTextBox.KeyCombinationText;

            // Profile 1 maps to 1 and profile 2 to 2; any other KeyboardShortcutTextBox is treated
            // as the export slot, 3.
            if (tempShortcutProfileTextBox == this.profile1HotkeyTextBox)
            {
                currentHotkeyProfile = 1;
                strHotkeyProfile1 = keys;
            }
            else if (tempShortcutProfileTextBox == this.profile2HotkeyTextBox)
            {
                currentHotkeyProfile = 2;
                strHotkeyProfile2 = keys;
            }
            else
            {
                currentHotkeyProfile = 3;
                strHotkeyProfileExport = keys;
            }

            if (currentHotkeyProfile == 0)
                return bCheckResult;

            switch (currentHotkeyProfile)
            {
                    case 1:

                        // Example: profile 2 holds "Control + A" and the user types Ctrl+A into
                        // profile 1, giving "Control + A". The first comparison is equal, so the
                        // result is true and the caller clears profile 1. The other boxes never
                        // hold the candidate's empty string, because an empty candidate returned
                        // earlier.
                        bCheckResult = (0 == string.Compare(strHotkeyProfile1, strHotkeyProfile2, true, System.Globalization.CultureInfo.InvariantCulture));
                        if (!bCheckResult)
                        {
                            bCheckResult = (0 == string.Compare(strHotkeyProfile1, strHotkeyProfileExport, true, System.Globalization.CultureInfo.InvariantCulture));
                            if (bCheckResult)
                                break;
                        }
                        break;
    
                    case 2:
                        
                        bCheckResult = (0 == string.Compare(strHotkeyProfile2, strHotkeyProfile1, true, System.Globalization.CultureInfo.InvariantCulture));
                        if (!bCheckResult)
                        {
                            bCheckResult = (0 == string.Compare(strHotkeyProfile2, strHotkeyProfileExport, true, System.Globalization.CultureInfo.InvariantCulture));
                            if (bCheckResult)
                                break;
                        }
                        break;
            
                    case 3:
                       
                        bCheckResult = (0 == string.Compare(strHotkeyProfileExport, strHotkeyProfile1, true, System.Globalization.CultureInfo.InvariantCulture));
                        if (!bCheckResult)
                        {
                            bCheckResult = (0 == string.Compare(strHotkeyProfileExport, strHotkeyProfile2, true, System.Globalization.CultureInfo.InvariantCulture));
                        }
                        break;
            }

            return bCheckResult;
        }

        /// <summary>
        /// Same comparison as the slot version, but only the export box is recognised as a sender,
        /// in which case its entry is replaced by the candidate. Any other sender gives false.
        /// </summary>
        private bool CheckAnyCombinationExist4KeyboardShortcutExternalProfileTextBox(object sender, string keys)
        {
            bool bCheckResult = false;
            KeyboardShortcutExternalProfileTextBox tempShortcutProfileTextBox = null;

            int currentHotkeyProfile = 0;
            string strHotkeyProfile1 = string.Empty;
            string strHotkeyProfile2 = string.Empty;
            string strHotkeyProfileExport = string.Empty;

            tempShortcutProfileTextBox = sender as KeyboardShortcutExternalProfileTextBox;
            if (null == tempShortcutProfileTextBox)
                return bCheckResult;

            if (string.IsNullOrEmpty(keys))
                return bCheckResult;

            if (!string.IsNullOrEmpty(this.profile1HotkeyTextBox.KeyCombinationText))
                strHotkeyProfile1 = this.profile1HotkeyTextBox.KeyCombinationText;

            if (!string.IsNullOrEmpty(this.profile2HotkeyTextBox.KeyCombinationText))
                strHotkeyProfile2 = this.profile2HotkeyTextBox.KeyCombinationText;

            if (!string.IsNullOrEmpty(this.profileExportHotkeyTextBox.KeyCombinationText))
                strHotkeyProfileExport = this.profileExportHotkeyTextBox.KeyCombinationText;

            // Only the export box sets a slot here. Any other box leaves currentHotkeyProfile at 0
            // and the method returns false.
            if (tempShortcutProfileTextBox == this.profileExportHotkeyTextBox)
            {
                currentHotkeyProfile = 3;
                strHotkeyProfileExport = keys;
            }

            if (currentHotkeyProfile == 0)
                return bCheckResult;

            switch (currentHotkeyProfile)
            {
                case 1:

                    bCheckResult = (0 == string.Compare(strHotkeyProfile1, strHotkeyProfile2, true, System.Globalization.CultureInfo.InvariantCulture));
                    if (!bCheckResult)
                    {
                        bCheckResult = (0 == string.Compare(strHotkeyProfile1, strHotkeyProfileExport, true, System.Globalization.CultureInfo.InvariantCulture));
                        if (bCheckResult)
                            break;
                    }
                    break;

                case 2:

                    bCheckResult = (0 == string.Compare(strHotkeyProfile2, strHotkeyProfile1, true, System.Globalization.CultureInfo.InvariantCulture));
                    if (!bCheckResult)
                    {
                        bCheckResult = (0 == string.Compare(strHotkeyProfile2, strHotkeyProfileExport, true, System.Globalization.CultureInfo.InvariantCulture));
                        if (bCheckResult)
                            break;
                    }
                    break;

                case 3:

                    // The export entry is compared with slot 1 first and then with slot 2, both
                    // ignoring case.
                    bCheckResult = (0 == string.Compare(strHotkeyProfileExport, strHotkeyProfile1, true, System.Globalization.CultureInfo.InvariantCulture));
                    if (!bCheckResult)
                    {
                        bCheckResult = (0 == string.Compare(strHotkeyProfileExport, strHotkeyProfile2, true, System.Globalization.CultureInfo.InvariantCulture));
                    }
                    break;
            }

            return bCheckResult;
        }

        /// <summary>
        /// Same flow as the slot KeyDown handler, but the clear goes through the external-profile
        /// box type.
        /// </summary>
        private void profileExportHotkeyTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            string strKeyCombinationText = string.Empty;
            bool bCheckHotkeyChanged = false;

            this.HandleShortcutProfileTextBox4KeyDown(sender, e, ref strKeyCombinationText);

            if (this.CheckAnyCombinationExist(sender, strKeyCombinationText))
            {
                KeyboardShortcutExternalProfileTextBox tempShortcutProfileTextBox = sender as KeyboardShortcutExternalProfileTextBox;
                if (null != tempShortcutProfileTextBox)
                    tempShortcutProfileTextBox.KeyCombinationText = string.Empty;
            }

            bCheckHotkeyChanged = this.CheckHotkeyChanged();

            EnableConfigButton(bCheckHotkeyChanged, true);
        }

        /// <summary>
        /// The newly selected item is used as the tag instead of the box's Text. Selections with no
        /// added item, or whose item is not a string, are ignored.
        /// </summary>
        private void profileExportHotkeyTextBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            bool bCheckHotkeyChanged = false;

            if (0 == e.AddedItems.Count)
                return;

            string strExternalTag = e.AddedItems[0] as string;
            if (null == strExternalTag)
                return;

            bCheckHotkeyChanged = this.CheckHotkeyChanged(strExternalTag);

            EnableConfigButton(bCheckHotkeyChanged, true);
        }

        #endregion

        #endregion

        #region Private Methods

        private void InitHotkeyControlGroup()
        {
            bool bEnableProfileHotkey = false;
            string strHotkeyText = string.Empty;

            if (null == this.m_profileHotkeyPreferencesMgr)
                return;

            // Stored slot combinations overwrite whatever the boxes held, which is how Cancel
            // discards edits.
            this.m_profileHotkeyPreferencesMgr.Read((int)EnumProfileSlotNumber.ProfileSlot01, out strHotkeyText);
            this.profile1HotkeyTextBox.KeyCombinationText = strHotkeyText;

            this.m_profileHotkeyPreferencesMgr.Read((int)EnumProfileSlotNumber.ProfileSlot02, out strHotkeyText);
            this.profile2HotkeyTextBox.KeyCombinationText = strHotkeyText;

            // Apply and Cancel start disabled because the freshly loaded UI matches storage.
            this.EnableConfigButton(false, false);

            bEnableProfileHotkey = this.m_profileHotkeyPreferencesMgr.IsEnable();
            this.EnableConfigButton(false, bEnableProfileHotkey);

            // Setting IsChecked can raise Checked or Unchecked, which runs the toggle logic and
            // recomputes the button state.
            this.enableProfileHotkeyToggleSwitch.IsChecked = this.m_profileHotkeyPreferencesMgr.IsEnable();
        }

        /// <summary>
        /// Apply and Cancel are always enabled or disabled together, following bEnable.
        /// </summary>
        private void EnableConfigButton(bool bEnable, bool bEnableDefault)
        {
            this.applyButton.IsEnabled = bEnable;
            this.cancelButton.IsEnabled = bEnable;
        }

        private void EnableHotkeyControlGroup(bool bEnable)
        {
            this.profile1HotkeyTextBox.IsEnabled = bEnable;
            this.profile2HotkeyTextBox.IsEnabled = bEnable;
        }

        private bool CheckHotkeyChanged()
        {
            // Without an explicit tag, the export box's current Text is used as the tag.
            return this.CheckHotkeyChanged(this.profileExportHotkeyTextBox.Text);
        }

        /// <summary>
        /// Stops at the first difference it finds: the enable switch, then each slot from
        /// ProfileSlot01 to MaxCount, then the external tag and its combination.
        /// </summary>
        private bool CheckHotkeyChanged(string externalTag)
        {
            bool bCheckResult = false;
            int iMaxProfileIndex = 0;

            if (null == this.m_profileHotkeyPreferencesMgr)
                return bCheckResult;

            if (this.enableProfileHotkeyToggleSwitch.IsChecked.HasValue)
            {
                // A switch state that differs from the stored enable flag counts as a change on
                // its own.
                bCheckResult = (this.enableProfileHotkeyToggleSwitch.IsChecked.Value != this.m_profileHotkeyPreferencesMgr.IsEnable());
                if (bCheckResult)
                    return bCheckResult;
            }

            // The loop is bounded by the manager's MaxCount, inclusive. Only slots 01 and 02 have
            // boxes here.
            iMaxProfileIndex = this.m_profileHotkeyPreferencesMgr.MaxCount;

            for (int iIndex = (int)EnumProfileSlotNumber.ProfileSlot01; iIndex <= iMaxProfileIndex; iIndex ++)
            {
                bCheckResult = this.CheckHotkeyChanged(iIndex);
                if (bCheckResult)
                    break;
            }
            if (bCheckResult)
                return bCheckResult;

            bCheckResult = this.CheckHotkeyChanged4External(externalTag);

            return bCheckResult;
        }

        private bool CheckHotkeyChanged(int profileIndex)
        {
            bool bCheckResult = false;
            string strHotkeyForOriginal = string.Empty;
            string strHotkeyForTarget = string.Empty;

            if (null == this.m_profileHotkeyPreferencesMgr)
                return bCheckResult;

            // The None slot never counts as changed.
            if (profileIndex == (int)EnumProfileSlotNumber.None)
                return bCheckResult;

            this.m_profileHotkeyPreferencesMgr.Read(profileIndex, out strHotkeyForOriginal);

            // Slots other than 01 and 02 leave the target empty. Such a slot counts as changed
            // only when it has a stored value.
            switch (profileIndex)
            {
                case (int)EnumProfileSlotNumber.ProfileSlot01:
                    strHotkeyForTarget = this.profile1HotkeyTextBox.KeyCombinationText;
                    break;

                case (int)EnumProfileSlotNumber.ProfileSlot02:
                    strHotkeyForTarget = this.profile2HotkeyTextBox.KeyCombinationText;
                    break;
            }

            // Null and empty count as the same value, so a slot that is empty both in storage and
            // in the box is unchanged. Otherwise the values are compared ignoring case, so
            // "control + a" equals "Control + A".
            if (string.IsNullOrEmpty(strHotkeyForOriginal))
            {
                bCheckResult = (!string.IsNullOrEmpty(strHotkeyForTarget));
            }
            else if (string.IsNullOrEmpty(strHotkeyForTarget))
            {
                bCheckResult = (!string.IsNullOrEmpty(strHotkeyForOriginal));
            }
            else
            {
                bCheckResult = (0 != string.Compare(strHotkeyForOriginal, strHotkeyForTarget, true, System.Globalization.CultureInfo.InvariantCulture));
            }

            return bCheckResult;
        }

        /// <summary>
        /// The external profile counts as changed when either its tag or its key combination
        /// differs from storage.
        /// </summary>
        private bool CheckHotkeyChanged4External(string externalTag)
        {
            bool bCheckResult = this.CheckHotkeyChanged4ExternalTag(externalTag);
            if (bCheckResult)
                return bCheckResult;

            bCheckResult = this.CheckHotkeyChanged4ExternalValue();
            if (bCheckResult)
                return bCheckResult;

            return bCheckResult;
        }

        private bool CheckHotkeyChanged4ExternalTag(string externalTag)
        {
            bool bCheckResult = false;
            string strKeyCombinationText = string.Empty;
            string strExistExternalTag = string.Empty;

            if (null == this.m_profileHotkeyPreferencesMgr)
                return bCheckResult;

            this.m_profileHotkeyPreferencesMgr.ReadExternalProfile(out strExistExternalTag, out strKeyCombinationText);

            // An empty or whitespace tag counts as changed only when a tag is stored, meaning the
            // user has cleared it.
            if (string.IsNullOrEmpty(externalTag))
            {
                bCheckResult = !string.IsNullOrEmpty(strExistExternalTag);
                return bCheckResult;
            }

            if (string.IsNullOrWhiteSpace(externalTag))
            {
                bCheckResult = !string.IsNullOrEmpty(strExistExternalTag);
                return bCheckResult;
            }

            // A non-blank tag is compared with the stored tag ignoring case. For example, "Game"
            // against a stored "game" counts as unchanged.
            bCheckResult = (0 != string.Compare(externalTag, strExistExternalTag, true, System.Globalization.CultureInfo.InvariantCulture));

            return bCheckResult;
        }

        private bool CheckHotkeyChanged4ExternalValue()
        {
            bool bCheckResult = false;
            string strExistExternalTag = string.Empty;
            string strExistKeyCombinationText = string.Empty;
            string strTargetKeyCombinationText = string.Empty;

            if (null == this.m_profileHotkeyPreferencesMgr)
                return bCheckResult;

            // With no tag in the box there is no external combination to compare, so this check is
            // false. Clearing the tag is detected by the tag check instead.
            if (string.IsNullOrEmpty(this.profileExportHotkeyTextBox.Text))
                return bCheckResult;

            if (string.IsNullOrWhiteSpace(this.profileExportHotkeyTextBox.Text))
                return bCheckResult;

            this.m_profileHotkeyPreferencesMgr.ReadExternalProfile(out strExistExternalTag, out strExistKeyCombinationText);

            strTargetKeyCombinationText = this.profileExportHotkeyTextBox.KeyCombinationText;

            // Same empty-versus-empty and case-insensitive rules as the slot comparison.
            if (string.IsNullOrEmpty(strExistKeyCombinationText))
            {
                bCheckResult = (!string.IsNullOrEmpty(strTargetKeyCombinationText));
            }
            else if (string.IsNullOrEmpty(strTargetKeyCombinationText))
            {
                bCheckResult = (!string.IsNullOrEmpty(strExistKeyCombinationText));
            }
            else
            {
                bCheckResult = (0 != string.Compare(strExistKeyCombinationText, strTargetKeyCombinationText, true, System.Globalization.CultureInfo.InvariantCulture));
            }

            return bCheckResult;
        }

        /// <summary>
        /// Any exception, including one from a manager that was never created, leaves the path box
        /// unchanged.
        /// </summary>
        private void InitHotkeyControlGroup4External()
        {
            try
            {
                this.exportFilePathTextBox.Text = this.m_profileHotkeyPreferencesMgr.ExternalProfilePath;                
            }
            catch
            {
            }
        }

        /// <summary>
        /// Restores the stored external tag and combination into the export box, and swallows any
        /// failure.
        /// </summary>
        private void ResetHotkeyControlGroup4External()
        {
            try
            {
                string strExternalTag = string.Empty;
                string strExternalKeyCombinationText = string.Empty;

                this.m_profileHotkeyPreferencesMgr.ReadExternalProfile(out strExternalTag, out strExternalKeyCombinationText);

                this.profileExportHotkeyTextBox.Text = strExternalTag;
                this.profileExportHotkeyTextBox.KeyCombinationText = strExternalKeyCombinationText;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Handle shortcut profile text box.
        /// </summary>
        /// <param name="e">Key event argument.</param>
        private void HandleShortcutProfileTextBox4KeyDown(object sender, KeyEventArgs e, ref string pKeyCombinationText)
        {
            // The modifiers are read from the Keyboard state at the time of the event, and are
            // always emitted in the order Control, Alt, Shift.
            string strModifierKey = string.Empty;
            string strEndOfLine = string.Empty;

            // Windows key pressed.
            if ((Keyboard.Modifiers & ModifierKeys.Windows) != 0)
                return;

            // Tab key pressed.
            if (e.Key == Key.Tab)
                return;

            // Modifier key
            if ((Keyboard.Modifiers & ModifierKeys.Control) != 0)
            {
                // Each modifier adds its name and the " + " separator, so Ctrl+Shift+A becomes
                // "Control + Shift + A".
                strModifierKey = strModifierKey + "Control" + " + ";
            }

            if ((Keyboard.Modifiers & ModifierKeys.Alt) != 0)
            {
                strModifierKey = strModifierKey + "Alt" + " + ";
            }

            if ((Keyboard.Modifiers & ModifierKeys.Shift) != 0)
            {
                strModifierKey = strModifierKey + "Shift" + " + ";
            }

            // Get the KeyCombinationText; while Alt is held the pressed key comes as SystemKey.
            strEndOfLine = ((e.Key == Key.System) ? e.SystemKey : e.Key).ToString();
            // The result is written only on this path. If the method returned early for the
            // Windows key or Tab, the caller's value stays as it was.
            pKeyCombinationText = strModifierKey + strEndOfLine;
        }

        #endregion
    }
}
