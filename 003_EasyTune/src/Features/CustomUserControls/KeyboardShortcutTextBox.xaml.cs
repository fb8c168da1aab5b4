/*
 * Displays a caption and lets the user record a keyboard shortcut for it. The caption text block
 * and the key box are bound to one KeyboardShortcutData, which starts with "unknown" in both
 * fields, so Caption and KeyCombinationText read and write the displayed values. Key presses go
 * through HotkeyCombinationChecker. PreviewKeyDown clears the box on Back, Space or Delete, and
 * KeyDown writes the combination only when both the key and the resulting combination are allowed.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Norrano.EasyTune.Common.Preferences;
using EasyTune.Utilities;
using EasyTune.Features.FunctionPage.KeyboardShortcut;

namespace EasyTune.Features.CustomUserControls
{
    /// <summary>
    /// Interaction logic for KeyboardShortcutTextBox.xaml
    /// </summary>
    public partial class KeyboardShortcutTextBox : UserControl
    {
        private const string STR_UNKNOWN_TEXT = "unknown";
        private const string STR_CONTROL_KEY_TEXT = "Control +";
        private const string STR_ALT_KEY_TEXT = "Alt +";
        private const string STR_SHIFT_KEY_TEXT = "Shift +";

        /// <summary>
        /// Binding source whose Caption feeds the text block and whose KeyCombination feeds the key
        /// box.
        /// </summary>
        private KeyboardShortcutData m_keyboardShortcutData;
        private EasyTune.Utilities.HotkeyCombinationChecker m_hotkeyCombinationChecker;

        #region PUBLIC PROPERTY
        public string Caption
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
        public KeyboardShortcutTextBox()
        {
            InitializeComponent();

            m_hotkeyCombinationChecker = new HotkeyCombinationChecker();

            m_keyboardShortcutData = new KeyboardShortcutData();
            // Until a caller sets Caption or KeyCombinationText, both displays show the "unknown"
            // text.
            m_keyboardShortcutData.Caption = STR_UNKNOWN_TEXT;
            m_keyboardShortcutData.KeyCombination = STR_UNKNOWN_TEXT;

            // 此時，不需要依賴diaplay name，(勿使用caption)
            Binding caption_display_name_binding = new Binding("Caption")
            {
                Source = m_keyboardShortcutData,
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            };

            this.captionTextBlock.SetBinding(TextBlock.TextProperty, caption_display_name_binding);

            Binding combine_key_display_name_binding = new Binding("KeyCombination")
            {
                Source = m_keyboardShortcutData,
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            };


            // With TwoWay and the PropertyChanged trigger, text written to the key box by KeyDown
            // reaches KeyCombinationText at once.
            this.keyCombinationTextBox.SetBinding(TextBox.TextProperty,
                combine_key_display_name_binding);
        } 
        #endregion

        #region WPF_EVENT_HANDLERS
        // capture key binding for disable keys
        private void keyCombinationTextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {

            // 更新時，若需要清空則將原KEY清空，防止'相同處理'處理
            // 是，全部都清空
            TextBox pTextBox = sender as TextBox;
            if (pTextBox == null)
            {
                return;
            }

            // The event is not marked handled, so KeyDown still runs afterwards and may replace
            // the cleared text with an allowed combination.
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
        /// The box changes only when the key is on the checker's allowed list, the built
        /// combination is not blank, and the checker accepts it. Otherwise the previous text stays.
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

            // Writing the text updates KeyCombination through the binding, and the event is then
            // passed to this control's OnKeyDown.
            pTextBox.Text = strKeyCombination;
            this.OnKeyDown(e);
        }
        #endregion
    }
}
