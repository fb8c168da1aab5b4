using System;
using System.Windows;
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;

namespace Norrano.MetroControls
{
    /// <summary>
    /// Shows a message dialog over a MetroWindow without waiting for it, and tells with DialogClosed
    /// which button closed it.
    /// </summary>
    public class AsyncMessageDialogManager
    {
        #region Variables

        private MetroWindow m_windowHandler;

        #endregion

        public AsyncMessageDialogManager(MetroWindow windowHandler)
        {
            m_windowHandler = windowHandler;
        }

        public event EventHandler<MessageBoxResultEventArgs> DialogClosed;

        #region Public Methods

        /// <summary>
        /// A dialog with an OK button; DialogClosed gives OK when the user presses it.
        /// </summary>
        public async void Show(string title, string message)
        {
            MessageDialogResult result = await m_windowHandler.ShowMessageAsync(title, message);

            if (DialogClosed != null)
            {
                DialogClosed(this, new MessageBoxResultEventArgs() { Result = (result == MessageDialogResult.Affirmative) ? MessageBoxResult.OK : MessageBoxResult.Cancel });
            }
        }

        #endregion
    }
}
