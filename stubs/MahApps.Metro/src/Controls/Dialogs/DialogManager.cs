// Stand-in for MahApps.Metro's dialog manager (outside WPF library): ShowMessageAsync shows a plain
// modal window over the MetroWindow, with one button per answer, and completes with the answer.
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace MahApps.Metro.Controls.Dialogs
{
    public static class DialogManager
    {
        public static Task<MessageDialogResult> ShowMessageAsync(this MetroWindow window, string title, string message,
                                                                 MessageDialogStyle style = MessageDialogStyle.Affirmative,
                                                                 MetroDialogSettings settings = null)
        {
            TaskCompletionSource<MessageDialogResult> completion = new TaskCompletionSource<MessageDialogResult>();

            // MahApps shows the message as an overlay inside the MetroWindow, but this stub opens
            // a separate modal Window from a dispatcher callback, so the task completes only after
            // that window closes.
            window.Dispatcher.BeginInvoke(new Action(() =>
            {
                MessageDialog dialog = new MessageDialog(window, title, message, style, settings ?? new MetroDialogSettings());
                dialog.ShowDialog();
                completion.SetResult(dialog.Result);
            }));
            return completion.Task;
        }
    }

    internal class MessageDialog : Window
    {
        private StackPanel m_buttonPanel = new StackPanel();

        public MessageDialog(Window owner, string title, string message, MessageDialogStyle style, MetroDialogSettings settings)
        {
            Owner = owner;
            Title = title;
            SizeToContent = SizeToContent.WidthAndHeight;
            MinWidth = 320;
            MaxWidth = 640;
            ResizeMode = ResizeMode.NoResize;
            ShowInTaskbar = false;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            if (settings.ColorScheme == MetroDialogColorScheme.Accented)
            {
                SetResourceReference(BackgroundProperty, "AccentColorBrush");
                SetResourceReference(ForegroundProperty, "WhiteColorBrush");
            }

            StackPanel contentPanel = new StackPanel() { Margin = new Thickness(16) };
            contentPanel.Children.Add(new TextBlock() { Text = title, FontSize = 18 });
            contentPanel.Children.Add(new TextBlock() { Text = message, TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 8, 0, 16) });
            m_buttonPanel.Orientation = Orientation.Horizontal;
            m_buttonPanel.HorizontalAlignment = HorizontalAlignment.Right;
            contentPanel.Children.Add(m_buttonPanel);
            Content = contentPanel;

            AddButton(settings.AffirmativeButtonText, MessageDialogResult.Affirmative);
            if (style != MessageDialogStyle.Affirmative)
            {
                AddButton(settings.NegativeButtonText, MessageDialogResult.Negative);
            }
            if (style == MessageDialogStyle.AffirmativeAndNegativeAndSingleAuxiliary)
            {
                AddButton(settings.FirstAuxiliaryButtonText, MessageDialogResult.FirstAuxiliary);
            }
        }

        /// <summary>
        /// The chosen answer. Closing the window without a button gives the last button's answer.
        /// </summary>
        public MessageDialogResult Result { get; private set; }

        private void AddButton(string text, MessageDialogResult result)
        {
            Button button = new Button() { Content = text, MinWidth = 80, Margin = new Thickness(8, 0, 0, 0) };
            button.IsDefault = (m_buttonPanel.Children.Count == 0);
            button.Click += (sender, e) =>
            {
                Result = result;
                Close();
            };
            m_buttonPanel.Children.Add(button);
            Result = result;
        }
    }
}
