/*
 * Lets the user pick an XML profile file from a folder and record a hotkey for it. The FilePath
 * dependency property drives the control. Its change callback restarts a FileSystemWatcher on that
 * folder and refills the combo box with each XML file's path relative to the folder. The combo box
 * and key box are enabled only when at least one file is found. Watcher events arrive on worker
 * threads, so they are queued to the application dispatcher before the list is rebuilt, and the
 * previous selection is kept when its name still exists. The combo box text and key box text are
 * two-way bound to one KeyboardShortcutData, so Text and KeyCombinationText read and write what is
 * on screen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Windows;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using Norrano.EasyTune.Common.Preferences;
using EasyTune.Utilities;
using EasyTune.Features.FunctionPage.KeyboardShortcut;

namespace EasyTune.Features.CustomUserControls
{
    /// <summary>
    /// Interaction logic for KeyboardShortcutExternalProfileTextBox.xaml
    /// </summary>
    public partial class KeyboardShortcutExternalProfileTextBox : UserControl
    {
        private const string STR_CONTROL_KEY_TEXT = "Control +";
        private const string STR_ALT_KEY_TEXT = "Alt +";
        private const string STR_SHIFT_KEY_TEXT = "Shift +";

        /// <summary>
        /// Supplies the starting folder and the saved caption and key combination. It is disposed
        /// only when the dispatcher shuts down, not on Unloaded, so it stays usable if the control
        /// is loaded again.
        /// </summary>
        private Norrano.EasyTune.Common.Preferences.ProfileHotkeyPreferences m_profileHotkeyPreferencesMgr;
        /// <summary>
        /// Binding source for both the combo box text (Caption) and the key box text
        /// (KeyCombination).
        /// </summary>
        private KeyboardShortcutData m_keyboardShortcutData;
        /// <summary>
        /// Null means no watcher is running. InitFileWatcher creates one only when this is null,
        /// and StopFileWatcher disposes it and resets it to null, so Loaded can tell that Unloaded
        /// stopped it.
        /// </summary>
        private FileSystemWatcher m_fileSystemWatcher;

        /// <summary>
        /// The default is an empty string, so OnFilePathChanged runs for any non-empty path
        /// assigned, including the constructor's assignment.
        /// </summary>
        public static readonly DependencyProperty FilePathProperty = DependencyProperty.Register(
            "FilePath",
            typeof(string),
            typeof(KeyboardShortcutExternalProfileTextBox),
            new UIPropertyMetadata(string.Empty, OnFilePathChanged));

        private EasyTune.Utilities.HotkeyCombinationChecker m_hotkeyCombinationChecker;

        // Customized selection change event
        public event SelectionChangedEventHandler SelectionChanged;

        #region PROPERTY
        public string FilePath
        {
            set
            {
                SetValue(FilePathProperty, value);
            }
            get
            {
                return (string)GetValue(FilePathProperty);
            }
        }

        /// <summary>
        /// Reads and writes Caption, which is bound to the combo box text, so setting this changes
        /// the shown selection text.
        /// </summary>
        public string Text
        {
            set
            {
                m_keyboardShortcutData.Caption = value;
            }
            get
            {
                return m_keyboardShortcutData.Caption;
            }
        }

        public string KeyCombinationText
        {
            set
            {
                m_keyboardShortcutData.KeyCombination = value;
            }
            get
            {
                return m_keyboardShortcutData.KeyCombination;
            }
        }
        #endregion

        #region CTOR
        public KeyboardShortcutExternalProfileTextBox()
        {
            InitializeComponent();

            m_hotkeyCombinationChecker = new HotkeyCombinationChecker();

            m_profileHotkeyPreferencesMgr = new ProfileHotkeyPreferences();
            // If the saved path is not empty, this fires OnFilePathChanged right away, before
            // m_keyboardShortcutData and the bindings exist. That callback starts the watcher and
            // fills the combo box.
            FilePath = m_profileHotkeyPreferencesMgr.ExternalProfilePath;

            m_keyboardShortcutData = new KeyboardShortcutData();
            m_keyboardShortcutData.Caption = string.Empty;
            m_keyboardShortcutData.KeyCombination = string.Empty;

            // 此時，不需要依賴diaplay name
            Binding caption_display_name_binding = new Binding("Caption")
            {
                Source = m_keyboardShortcutData,
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            };

            // With TwoWay and the PropertyChanged trigger, every edit of the combo box text is
            // written to Caption at once, and setting Caption updates the combo box.
            this.exportFileComboBox.SetBinding(ComboBox.TextProperty, caption_display_name_binding);

            Binding combine_key_display_name_binding = new Binding("KeyCombination")
            {
                Source = m_keyboardShortcutData,
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            };

            this.keyCombinationTextBox.SetBinding(TextBox.TextProperty,
                combine_key_display_name_binding);

            // Unloaded stops the watcher and Loaded restarts it, so the control can be unloaded
            // and loaded again without leaving a watcher running in between.
            this.Loaded += KeyboardShortcutExternalProfileTextBox_Loaded;
            this.Unloaded += KeyboardShortcutExternalProfileTextBox_Unloaded;

            // Usually does nothing, because the FilePath callback has already created a watcher.
            // It acts only when none exists yet.
            InitFileWatcher(this.FilePath, "*.xml");
        } 
        #endregion

        #region CHECK_DESIGN_MODE
        private bool ShowContentInDesignMode()
        {
            bool returnValue = false;

            if(DesignerProperties.GetIsInDesignMode(this) == false)
            {
                return returnValue;
            }
            else
            {
                returnValue = true;
            }

            return returnValue;
        }
        #endregion

        #region CUSTOM_EVENT_HANDLER
        private void KeyboardShortcutExternalProfileTextBox_Loaded(object sender, RoutedEventArgs e)
        {
            // A null watcher here means Unloaded stopped it, or none could be started. The watcher
            // and the file list are rebuilt for the current FilePath.
            if (m_fileSystemWatcher == null)
            {
                InitFileWatcher(this.FilePath, "*.xml");
                ChangeFilePath4ControlObjects(this.FilePath);
            }

            string captionText = null;
            string keyCombinationText = null;
            // The saved values are applied through the bound properties, so they replace whatever
            // text the list refresh left in the combo box and key box.
            m_profileHotkeyPreferencesMgr.ReadExternalProfile(out captionText, out keyCombinationText);

            KeyCombinationText = keyCombinationText;
            Text = captionText;

            // Removing the handler before adding it keeps exactly one subscription when Loaded is
            // raised more than once.
            this.Dispatcher.ShutdownStarted -= Dispatcher_ShutdownStarted;
            this.Dispatcher.ShutdownStarted += Dispatcher_ShutdownStarted;
        }

        private void KeyboardShortcutExternalProfileTextBox_Unloaded(object sender, RoutedEventArgs e)
        {
            this.Dispatcher.ShutdownStarted -= Dispatcher_ShutdownStarted;
            StopFileWatcher();
        }

        private void Dispatcher_ShutdownStarted(object sender, EventArgs e)
        {
            StopFileWatcher();
            m_profileHotkeyPreferencesMgr.Dispose();
        }
        #endregion

        #region WPF_EVENT_HANDLER
        /// <summary>
        /// Re-raises the inner combo box's selection change as this control's SelectionChanged
        /// event, with the control as sender.
        /// </summary>
        private void exportFileComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (SelectionChanged != null)
            {
                SelectionChanged(this, e);
            }
        }

        // capture key binding for disable keys
        private void keyCombinationTextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // 更新時，若需要清空則將原KEY清空，防止'相同處理'處理
            TextBox pTextBox = sender as TextBox;
            if (pTextBox == null)
            {
                return;
            }

            // The event is not marked handled, so KeyDown still runs after the box is cleared. It
            // can write a new combination if the checker accepts the key.
            switch (e.Key)
            {
                case Key.Back:
                case Key.Space:
                case Key.Delete:
                    {
                        pTextBox.Text = string.Empty;
                        break;
                    }
            }
        }

        /// <summary>
        /// Writes to the box only when the key is on the checker's allowed list, the built
        /// combination is not blank, and the checker accepts that combination. In every other case
        /// the box keeps its text.
        /// </summary>
        private void keyCombinationTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            string strKeyCombination = string.Empty;

            TextBox pTextBox = sender as TextBox;
            if (pTextBox == null)
            {
                return;
            }

            // 為白名單功能，只針對有條列的鍵判斷
            if (m_hotkeyCombinationChecker.IsAllowKey(e) == false)
            {
                return;
            }

            // 取得Key組合鍵之值
            m_hotkeyCombinationChecker.GetKeyCombinationTextBox4KeyDown(e, ref strKeyCombination);

            // An empty or blank result means no combination was formed from this key press.
            if (string.IsNullOrEmpty(strKeyCombination) == true)
            {
                return;
            }

            if (string.IsNullOrWhiteSpace(strKeyCombination) == true)
            {
                return;
            }

            // 為黑名單功能，處理已存在(custom ＋ presets)或計畫表中(ES)之key組合值，判斷(非已存在之組合鍵，都不動作)
            if (m_hotkeyCombinationChecker.IsAllowCombination(strKeyCombination) == false)
            {
                return;
            }

            pTextBox.Text = strKeyCombination;
            this.OnKeyDown(e);
        }
        #endregion

        #region FILESYSTEM_WATCHER
        /// <summary>
        /// Returns without doing anything when the path or filter is blank or a watcher already
        /// exists. Any exception is swallowed; for example, a folder that does not exist makes the
        /// FileSystemWatcher constructor throw, which leaves no watcher.
        /// </summary>
        private void InitFileWatcher(string watchFilePath, string filterString)
        {
            if (string.IsNullOrEmpty(watchFilePath))
            {
                return;
            }

            if (string.IsNullOrWhiteSpace(watchFilePath))
            {
                return;
            }

            if (string.IsNullOrEmpty(filterString))
            {
                return;
            }

            if (string.IsNullOrWhiteSpace(filterString))
            {
                return;
            }

            // An existing watcher is never re-pointed. To switch folders, callers must call
            // StopFileWatcher first, as OnFilePathChanged does.
            if (m_fileSystemWatcher != null)
            {
                return;
            }

            try
            {
                // 目前屬於 檔名、目錄名稱 ← 有反映新建與刪除 change in all folder
                m_fileSystemWatcher = new FileSystemWatcher(watchFilePath, filterString);

                // Only Created, Deleted and Renamed are subscribed, so the list is rebuilt when
                // files or folders appear, disappear or are renamed, not when a file's contents
                // change.
                m_fileSystemWatcher.NotifyFilter = NotifyFilters.FileName | NotifyFilters.DirectoryName | NotifyFilters.LastWrite | NotifyFilters.LastAccess;
                // ↓ 若有新增資料夾，如果要註解掉此參數，則新增xml的新建事件會造成讀取失敗
                m_fileSystemWatcher.IncludeSubdirectories = true;

                m_fileSystemWatcher.Created += new FileSystemEventHandler(m_fileSystemWatcher_Created);
                m_fileSystemWatcher.Deleted += new FileSystemEventHandler(m_fileSystemWatcher_Deleted);
                m_fileSystemWatcher.Renamed += new RenamedEventHandler(m_fileSystemWatcher_Renamed);

                // Begin watching.
                m_fileSystemWatcher.EnableRaisingEvents = true;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Disposing stops further events. Resetting the field to null lets InitFileWatcher create
        /// a new watcher later.
        /// </summary>
        private void StopFileWatcher()
        {
            if(m_fileSystemWatcher == null)
            {
                return;
            }

            m_fileSystemWatcher.Dispose();
            m_fileSystemWatcher = null;
        }

        /// <summary>
        /// Watcher events are raised off the UI thread, so the rebuild is queued on the application
        /// dispatcher. It reads FilePath when it runs, not when the event fired.
        /// </summary>
        private void m_fileSystemWatcher_Created(object sender, FileSystemEventArgs e)
        {
            Application.Current.Dispatcher.BeginInvoke(
            System.Windows.Threading.DispatcherPriority.Normal,
            new System.Action(() =>
            {
                ChangeFilePath4ControlObjects(this.FilePath, e);
            }
            ));
        }

        private void m_fileSystemWatcher_Deleted(object sender, FileSystemEventArgs e)
        {
            Application.Current.Dispatcher.BeginInvoke(
            System.Windows.Threading.DispatcherPriority.Normal,
            new System.Action(() =>
            {
                ChangeFilePath4ControlObjects(this.FilePath, e);
            }
            ));
        }

        void m_fileSystemWatcher_Renamed(object sender, RenamedEventArgs e)
        {
            Application.Current.Dispatcher.BeginInvoke(
            System.Windows.Threading.DispatcherPriority.Normal,
            new System.Action(() =>
            {
                ChangeFilePath4ControlObjects(this.FilePath, e);
            }
            ));
        }
        #endregion

        #region SELF_CUSTOM_FUNC
        /// <summary>
        /// Lists every *.xml file under the control's FilePath, in all subfolders, and strips a
        /// prefix whose length comes from filePath. Every caller here passes the current FilePath.
        /// For example, with folder C:\Profiles, the trimmed length is 11, so startIndex is 12 and
        /// C:\Profiles\Sub\a.xml yields Sub\a.xml. The list is cleared first, and a null list makes
        /// the method return. Exceptions are rethrown to the caller, which disables the controls.
        /// </summary>
        private void RetrieveFileNameTags(string filePath, string searchPattern, SearchOption searchOption, ref List<string> pFileNameTags)
        {
            List<string> fileNamePaths = null;
            string fileNameTag = null;
            int stringLength = 0;
            int startIndex = 0;

            if (pFileNameTags == null)
            {
                return;
            }

            if (pFileNameTags.Count > 0)
            {
                pFileNameTags.Clear();
            }

            try
            {
                fileNamePaths = Directory.GetFiles(this.FilePath, "*.xml", SearchOption.AllDirectories).ToList<string>();
                if (fileNamePaths == null)
                {
                    return;
                }

                if (fileNamePaths.Count == 0)
                {
                    return;
                }

                // Trimming trailing separators gives the same startIndex whether or not the path
                // ends in a slash.
                startIndex = filePath.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar).Length + 1;
                foreach (string filePathName in fileNamePaths)
                {
                    stringLength = filePathName.Length - startIndex;
                    fileNameTag = filePathName.Substring(startIndex, stringLength);
                    pFileNameTags.Add(fileNameTag);
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// The combo box and key box are always enabled and disabled together, so the combo box
        /// state alone reflects the group, as the check below relies on.
        /// </summary>
        private void EnableHotkeyControlGroup4External(bool bEnable)
        {
            exportFileComboBox.IsEnabled = bEnable;
            keyCombinationTextBox.IsEnabled = bEnable;
        }

        private bool CheckEnableHotkeyControlGroup4External()
        {
            return exportFileComboBox.IsEnabled;
        }

        /// <summary>
        /// Remembers the selected tag text, rebuilds the list, then reselects the same name if it
        /// still exists. For example, if Sub\a.xml is renamed to Sub\b.xml, IndexOf returns -1 and
        /// the first item is selected.
        /// </summary>
        private void ChangeFilePath4ControlObjects(string newFilePath, FileSystemEventArgs e)
        {
            string beforeSelectedFileNameTag = exportFileComboBox.Text;
            int findSuccessIndex = -1;

            //換資料夾前取得原資料夾的選中的檔案TAG名稱，填入更新後的資料夾中比對是否有檔案存在
            // 若存在，則取得其值
            ChangeFilePath4ControlObjects(newFilePath);

            // 還原修改後檔案內容(與修改前-相同檔名比對且對應的檔名存在於修改後之內容)
            if (exportFileComboBox.Items.Count == 0)
            {
                // No XML files are left, so the selection text is cleared. The controls stay
                // disabled from the rebuild.
                exportFileComboBox.Text = string.Empty;
                return;
            }

            findSuccessIndex = exportFileComboBox.Items.IndexOf(beforeSelectedFileNameTag);
            if (findSuccessIndex == -1)
            {
                if (exportFileComboBox.Items.Count > 0)
                {
                    // 修改前內容有修改後檔案存在，故顯示第一筆修改後檔案內容
                    exportFileComboBox.SelectedIndex = 0;
                }
                else
                {
                    exportFileComboBox.Text = string.Empty;
                }
            }
            else
            {
                exportFileComboBox.SelectedIndex = findSuccessIndex;
            }
        }

        /// <summary>
        /// Disables the controls first. They are re-enabled only when the folder exists, at least
        /// one XML file is found and no exception occurs. A blank path or missing folder returns
        /// early with the controls disabled and the old items still in the list.
        /// </summary>
        private void ChangeFilePath4ControlObjects(string newFilePath)
        {
            // 先disable control，檔案讀取成功後再enable
            EnableHotkeyControlGroup4External(false);

            if (string.IsNullOrEmpty(newFilePath) || string.IsNullOrWhiteSpace(newFilePath))
            {
                return;
            }

            // 當EasyTune啟動後，Preferems的目錄被更改時，EasyTune相關的功能應該進行對應的修正
            if (!Directory.Exists(newFilePath))
            {
                return;
            }

            // 先清空所有相關控制項
            // combobox與keyboardshortcutTextbox
            try
            {
                if (exportFileComboBox.Items != null && exportFileComboBox.Items.Count > 0)
                {
                    exportFileComboBox.Items.Clear();
                }
            }
            catch
            {
                // 清空，並且全面關閉hotkey contorl
                EnableHotkeyControlGroup4External(false);
            }

            try
            {
                List<string> fileNameTags = new List<string>();
                RetrieveFileNameTags(newFilePath, "*.xml", SearchOption.AllDirectories, ref fileNameTags);

                if (fileNameTags.Count == 0)
                {
                    return;
                }

                foreach (string fileNameTag in fileNameTags)
                {
                    exportFileComboBox.Items.Add(fileNameTag);
                }

                // Enable control
                EnableHotkeyControlGroup4External(true);

                // 還有value需要重新套用
                string captionText = null;
                string keyCombinationText = null;
                // The saved values are reapplied only when the saved caption matches a listed tag.
                // Setting the key box text directly still reaches KeyCombination through the
                // two-way binding.
                this.m_profileHotkeyPreferencesMgr.ReadExternalProfile(out captionText, out keyCombinationText);

                // 查name是否已存在Combobox
                if (!string.IsNullOrEmpty(captionText) && !string.IsNullOrWhiteSpace(captionText) && exportFileComboBox.Items.IndexOf(captionText) >= 0)
                {
                    keyCombinationTextBox.Text = keyCombinationText;
                    exportFileComboBox.Text = captionText;
                }
            }
            catch
            {
                EnableHotkeyControlGroup4External(false);
            }
        }
        #endregion

        #region CUSTOM_DEPENDENCY_PROPERTY_CALLBACK
        /// <summary>
        /// Static callback for FilePath changes. It restarts the watcher for the new path and
        /// rebuilds the list, and any exception is swallowed.
        /// </summary>
        private static void OnFilePathChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            KeyboardShortcutExternalProfileTextBox ctrl = obj as KeyboardShortcutExternalProfileTextBox;
            if (ctrl == null)
            {
                return;
            }

            try
            {
                string filePath = string.Empty;
                filePath = args.NewValue as string;

                // The watcher must be stopped first, because InitFileWatcher refuses to replace an
                // existing one.
                ctrl.StopFileWatcher();
                ctrl.InitFileWatcher(filePath, "*.xml");

                ctrl.ChangeFilePath4ControlObjects(filePath);
            }
            catch
            {

            }
        }
        #endregion
    }
}
