/*
 * Code-behind for a panel with start and exit buttons. Each click handler re-raises its click as
 * StartButtonClicked or ExitButtonClicked, with this control as sender, and does nothing when no
 * handler is attached.
 */
using System.Windows;
using System.Windows.Controls;

namespace AutoTune.Features
{
    /// <summary>
    /// Interaction logic for DescriptionUserControl.xaml
    /// </summary>
    public partial class DescriptionUserControl : UserControl
    {
        public DescriptionUserControl()
        {
            InitializeComponent();
        }

        private void exitButton_Click(object sender, RoutedEventArgs e)
        {
            if (ExitButtonClicked == null) return;
            ExitButtonClicked(this, e);
        }

        private void startButton_Click(object sender, RoutedEventArgs e)
        {
            if (StartButtonClicked == null) return;
            StartButtonClicked(this, e);
        }

        public event System.EventHandler StartButtonClicked;
        public event System.EventHandler ExitButtonClicked;
    }
}
