using System;
using System.Linq;

namespace EasyTune.Utilities
{
    using System.Windows.Input;

    /// <summary>
    /// The rules of a profile hotkey: the keys that may end it, the text it reads as
    /// ("Control + Alt + Shift + K"), and the combinations that Windows and its programs already use.
    /// </summary>
    class HotkeyCombinationChecker
    {
        #region Constants

        private const string STR_CONTROL_KEY_TEXT = "Control";
        private const string STR_ALT_KEY_TEXT = "Alt";
        private const string STR_SHIFT_KEY_TEXT = "Shift";
        private const string STR_KEY_SEPARATOR = " + ";

        /// <summary>
        /// Combinations that Windows, or nearly every program, already answers.
        /// </summary>
        private static readonly string[] m_reservedCombinations = new string[]
        {
            "Alt + F4", "Alt + Tab", "Alt + Escape", "Alt + Space", "Control + Escape", "Control + Alt + Delete",
            "Control + Shift + Escape", "Control + A", "Control + C", "Control + V", "Control + X", "Control + Y",
            "Control + Z", "Control + S", "Control + P", "Control + F4"
        };

        #endregion

        #region Public Methods

        /// <summary>
        /// Only letters, digits and function keys end a combination.
        /// </summary>
        public bool IsAllowKey(KeyEventArgs e)
        {
            return IsWhiteListKey(RetrieveKey(e));
        }

        /// <summary>
        /// The text of the pressed combination; empty unless Control or Alt is held, and while the
        /// Windows key is held.
        /// </summary>
        public void GetKeyCombinationTextBox4KeyDown(KeyEventArgs e, ref string pKeyCombinationText)
        {
            pKeyCombinationText = ToKeyCombinationText(Keyboard.Modifiers, RetrieveKey(e));
        }

        /// <summary>
        /// False for a combination that is already in use.
        /// </summary>
        public bool IsAllowCombination(string keyCombinationText)
        {
            return !m_reservedCombinations.Any(reserved => String.Compare(reserved, keyCombinationText, true) == 0);
        }

        #endregion

        #region Internal Methods

        internal bool IsWhiteListKey(Key key)
        {
            return (key >= Key.A && key <= Key.Z) || (key >= Key.D0 && key <= Key.D9) ||
                   (key >= Key.NumPad0 && key <= Key.NumPad9) || (key >= Key.F1 && key <= Key.F12);
        }

        internal string ToKeyCombinationText(ModifierKeys modifiers, Key key)
        {
            string strModifierKey = String.Empty;

            if ((modifiers & ModifierKeys.Windows) != 0 || (modifiers & (ModifierKeys.Control | ModifierKeys.Alt)) == 0)
            {
                return String.Empty;
            }

            if ((modifiers & ModifierKeys.Control) != 0)
            {
                strModifierKey += STR_CONTROL_KEY_TEXT + STR_KEY_SEPARATOR;
            }

            if ((modifiers & ModifierKeys.Alt) != 0)
            {
                strModifierKey += STR_ALT_KEY_TEXT + STR_KEY_SEPARATOR;
            }

            if ((modifiers & ModifierKeys.Shift) != 0)
            {
                strModifierKey += STR_SHIFT_KEY_TEXT + STR_KEY_SEPARATOR;
            }

            return strModifierKey + key.ToString();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// While Alt is held the pressed key comes as SystemKey.
        /// </summary>
        private static Key RetrieveKey(KeyEventArgs e)
        {
            return (e.Key == Key.System) ? e.SystemKey : e.Key;
        }

        #endregion
    }
}
