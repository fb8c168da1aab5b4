using System;
using MahApps.Metro.Controls;
using AutoTune.Features;

namespace AutoTune
{
    /// <summary>
    /// The host window: it holds the screen of the current step and moves to the next step on
    /// the screen's events.
    /// </summary>
    public partial class MainWindow : MetroWindow
    {
        #region CONSTRUCTORS
        public MainWindow()
        {
            InitializeComponent();

            ShowFeature(AppFeatures.Description);
        }
        #endregion

        #region PRIVATE FUNCTIONS
        /// <summary>
        /// Shows the screen of one step of the flow.
        /// </summary>
        /// <param name="newFeature">The step to show.</param>
        private void ShowFeature(AppFeatures newFeature)
        {
            switch (newFeature)
            {
                case AppFeatures.Description:
                    DescriptionUserControl description = new DescriptionUserControl();
                    description.StartButtonClicked += (sender, e) => ShowFeature(AppFeatures.Countdown);
                    description.ExitButtonClicked += (sender, e) => Close();
                    featureContentControl.Content = description;
                    break;

                case AppFeatures.Countdown:
                    CountdownUserControl countdown = new CountdownUserControl();
                    countdown.StartButtonClicked += (sender, e) => ShowFeature(AppFeatures.StressTesting);
                    countdown.ExitButtonClicked += (sender, e) => Close();
                    featureContentControl.Content = countdown;
                    break;
            }
        }
        #endregion
    }
}
