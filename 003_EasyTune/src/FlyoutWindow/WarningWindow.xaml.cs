using System;
using System.Windows;
using MahApps.Metro.Controls;
using AutoTune.Themes;
using EasyTune.Utilities;
using Norrano.SkinColor;

namespace EasyTune.FlyoutWindow
{
    /// <summary>
    /// Warns of the risk of overclocking. The user agrees or not, and may ask not to be asked
    /// again; both answers are kept in the registry when the window closes.
    /// </summary>
    public partial class WarningWindow : MetroWindow
    {
        #region Constructors

        public WarningWindow(MotherboardProductTypes newMotherboardProductType)
        {
            InitializeComponent();

            Background = AppColorThemeFinder.FindWindowBackgroundBrush(this, newMotherboardProductType);
            Closed += WarningWindow_Closed;
        }

        #endregion

        #region Properties

        public bool DoNotShowAgain
        {
            get { return doNotShowAgainCheckBox.IsChecked == true; }
        }

        /// <summary>
        /// True when the user agreed; closing the window otherwise is no agreement.
        /// </summary>
        public bool Decision { get; private set; }

        #endregion

        #region Event Handlers

        private void agreeButton_Click(object sender, RoutedEventArgs e)
        {
            Decision = true;
            Close();
        }

        private void cancelButton_Click(object sender, RoutedEventArgs e)
        {
            Decision = false;
            Close();
        }

        private void WarningWindow_Closed(object sender, EventArgs e)
        {
            OverclockWarningPreferences oWarningWindowPreferences = new OverclockWarningPreferences();

            oWarningWindowPreferences.EnableDoNotShowAgain(DoNotShowAgain);
            oWarningWindowPreferences.EnableDecision(Decision);
        }

        #endregion
    }
}
