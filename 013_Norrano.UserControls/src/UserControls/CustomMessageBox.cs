using System.Windows;

namespace Norrano.UserControls
{
    public enum CustomMessageBoxButton
    {
        OK = MessageBoxButton.OK,
        OKCancel = MessageBoxButton.OKCancel,
        YesNo = MessageBoxButton.YesNo
    }

    public enum CustomMessageBoxImage
    {
        Error = MessageBoxImage.Error,
        Warning = MessageBoxImage.Warning,
        Warn = Warning,
        Information = MessageBoxImage.Information
    }

    public enum CustomMessageBoxResult
    {
        OK = MessageBoxResult.OK,
        Cancel = MessageBoxResult.Cancel,
        Yes = MessageBoxResult.Yes,
        No = MessageBoxResult.No
    }

    /// <summary>
    /// A modal message box with the buttons and the image asked for; it returns the button chosen.
    /// </summary>
    public static class CustomMessageBox
    {
        /// <summary>
        /// The text with an OK button.
        /// </summary>
        public static CustomMessageBoxResult Show(string title, string text)
        {
            return (CustomMessageBoxResult)MessageBox.Show(text, title);
        }

        public static CustomMessageBoxResult Show(string title, string text, CustomMessageBoxButton button, CustomMessageBoxImage image)
        {
            return (CustomMessageBoxResult)MessageBox.Show(text, title, (MessageBoxButton)button, (MessageBoxImage)image);
        }
    }
}
