using System;

using System.Threading.Tasks;
using System.Windows;

using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;

namespace EasyTune.Utilities
{
    static class CustomMessageBox
    {
        public static async Task<MessageBoxResult> Show(DependencyObject dependencyObject, string text, string caption, MessageBoxButton button)
        {
            // Returned unchanged when no Metro window hosts the element, so callers get None and
            // no dialog is shown.
            MessageBoxResult result = MessageBoxResult.None;

            MessageDialogResult oriResult = MessageDialogResult.Affirmative;

            MetroWindow metroWindowHandle = null;
            MessageDialogStyle style = MessageDialogStyle.Affirmative;
            // Every switch branch assigns this, which is what lets the compiler accept its use in
            // the await below.
            MetroDialogSettings settings;

            // GetWindow finds the window containing the element; the cast yields null for a plain
            // WPF Window, so only Metro-hosted elements can show the dialog.
            metroWindowHandle = System.Windows.Window.GetWindow(dependencyObject) as MetroWindow;
            if (metroWindowHandle == null)
            {
                return result;
            }

            switch (button)
            {
                case MessageBoxButton.YesNo:
                    style = MessageDialogStyle.AffirmativeAndNegative;
                    settings = new MetroDialogSettings()
                    {
                        AffirmativeButtonText = "Yes",
                        NegativeButtonText = "No",
                        ColorScheme = MetroDialogColorScheme.Accented
                    };
                    break;
                case MessageBoxButton.YesNoCancel:
                    // The third button is the first auxiliary button, which ToResult reads as
                    // Cancel.
                    style = MessageDialogStyle.AffirmativeAndNegativeAndSingleAuxiliary;
                    settings = new MetroDialogSettings()
                    {
                        AffirmativeButtonText = "Yes",
                        NegativeButtonText = "No",
                        FirstAuxiliaryButtonText = "Cancel",
                        ColorScheme = MetroDialogColorScheme.Accented
                    };
                    break;
                case MessageBoxButton.OKCancel:
                    style = MessageDialogStyle.AffirmativeAndNegative;
                    settings = new MetroDialogSettings()
                    {
                        AffirmativeButtonText = "OK",
                        NegativeButtonText = "Cancel",
                        ColorScheme = MetroDialogColorScheme.Accented,
                    };
                    break;
                case MessageBoxButton.OK:
                // Any unlisted button value falls back to a single OK button, matching the default
                // in ToResult.
                default:
                    style = MessageDialogStyle.Affirmative;
                    settings = new MetroDialogSettings()
                    {
                        AffirmativeButtonText = "OK",
                        ColorScheme = MetroDialogColorScheme.Accented
                    };
                    break;
            }
            oriResult = await metroWindowHandle.ShowMessageAsync(caption, text, style, settings);

            result = ToResult(button, oriResult);

            return result;
        }

        /// <summary>
        /// Maps a dialog result back to a message box result using the button set that was shown,
        /// since the dialog only reports Affirmative, Negative or auxiliary.
        /// </summary>
        public static MessageBoxResult ToResult(MessageBoxButton button, MessageDialogResult sourceResult)
        {
            MessageBoxResult result = MessageBoxResult.None;
            switch (button)
            {
                case MessageBoxButton.YesNoCancel:
                    if (sourceResult == MessageDialogResult.Affirmative)
                    {
                        result = MessageBoxResult.Yes;
                    }
                    else if (sourceResult == MessageDialogResult.Negative)
                    {
                        result = MessageBoxResult.No;
                    }
                    else
                    {
                        // Covers FirstAuxiliary and any other non-affirmative, non-negative
                        // result, so for YesNoCancel, pressing the auxiliary "Cancel" button
                        // returns Cancel.
                        result = MessageBoxResult.Cancel;
                    }
                    break;
                case MessageBoxButton.YesNo:
                    // Anything other than Affirmative, including an externally cancelled dialog,
                    // counts as No.
                    result = sourceResult == MessageDialogResult.Affirmative ? MessageBoxResult.Yes : MessageBoxResult.No;
                    break;
                case MessageBoxButton.OKCancel:
                    result = sourceResult == MessageDialogResult.Affirmative ? MessageBoxResult.OK : MessageBoxResult.Cancel;
                    break;
                case MessageBoxButton.OK:
                default:
                    // The dialog result is ignored here; a single-button dialog always reports OK.
                    result = MessageBoxResult.OK;
                    break;
            }
            return result;
        }
    }
}
