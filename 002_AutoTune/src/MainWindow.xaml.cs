using System;
using System.Windows.Media;
using System.Windows.Shapes;
using MahApps.Metro.Controls;
using Norrano.SkinColor;
using Norrano.StressTest.SettingRecords;
using AutoTune.Features;
using AutoTune.Themes;

namespace AutoTune
{
    /// <summary>
    /// The host window: it holds the screen of the current step and moves to the next step on
    /// the screen's events.
    /// </summary>
    public partial class MainWindow : MetroWindow
    {
        #region CONSTRUCTORS
        /// <summary>
        /// A run flag that is still set tells that the last run did not finish, so the window
        /// opens on its result, as failed.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();

            ApplySkin(MotherboardProductTypes.Default);

            if (new ProcessorSettingRecord().IsEnableRunFlag())
            {
                ShowFeature(AppFeatures.ResultSummary, true);
            }
            else
            {
                ShowFeature(AppFeatures.Description);
            }
        }
        #endregion

        #region PRIVATE FUNCTIONS
        /// <summary>
        /// Shows the screen of one step of the flow.
        /// </summary>
        /// <param name="newFeature">The step to show.</param>
        /// <param name="bAutoTuneFailed">For the result, whether the run failed.</param>
        private void ShowFeature(AppFeatures newFeature, bool bAutoTuneFailed = false)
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

                case AppFeatures.StressTesting:
                    StressTestingUserControl stressTesting = new StressTestingUserControl();
                    // The run has ended: Stop() cancels the test and clears the unfinished-run
                    // record, so the next boot does not take it for a failed run.
                    stressTesting.ExitButtonClicked += (sender, e) =>
                    {
                        stressTesting.Stop();
                        ShowFeature(AppFeatures.ResultSummary);
                    };
                    stressTesting.Overheat += (sender, e) => ShowFeature(AppFeatures.ResultSummary, true);
                    featureContentControl.Content = stressTesting;
                    break;

                case AppFeatures.ResultSummary:
                    ResultSummaryUserControl resultSummary = new ResultSummaryUserControl(null, bAutoTuneFailed);
                    resultSummary.BackButtonClicked += (sender, e) => ShowFeature(AppFeatures.Description);
                    resultSummary.ExitButtonClicked += (sender, e) =>
                    {
                        resultSummary.Save();
                        ShowFeature(AppFeatures.ResetCountdown);
                    };
                    featureContentControl.Content = resultSummary;
                    break;

                case AppFeatures.ResetCountdown:
                    // The screen asks for the restart when it is unloaded. On Continue or at zero
                    // it is taken out, and the window closes once it has unloaded. Exit only
                    // closes the window, the last one: WPF unloads nothing during the shutdown,
                    // so no restart is asked for.
                    ResetCountdownUserControl resetCountdown = new ResetCountdownUserControl();
                    resetCountdown.StartButtonClicked += (sender, e) =>
                    {
                        resetCountdown.Unloaded += (unloadedSender, unloadedArgs) => Close();
                        featureContentControl.Content = null;
                    };
                    resetCountdown.ExitButtonClicked += (sender, e) => Close();
                    featureContentControl.Content = resetCountdown;
                    break;
            }
        }

        /// <summary>
        /// Paints the window, its title and its banner in the look of the product line.
        /// </summary>
        private void ApplySkin(MotherboardProductTypes productType)
        {
            double width = 0;
            double height = 0;

            Background = AppColorThemeFinder.FindWindowBackgroundBrush(this, productType);
            BorderBrush = AppColorThemeFinder.FindWindowGlowBrush(this, productType);
            leftTitleBorder.Background = AppColorThemeFinder.FindLeftBackgroundWindowTitleBrush(this, productType);
            rightTitleBorder.Background = AppColorThemeFinder.FindRightBackgroundWindowTitleBrush(this, productType);

            ShowArt(appLogoRectangle, AppColorThemeFinder.FindAppLogoWindowTitleBrush(this, productType, out width, out height), width, height);
            ShowArt(companyLogoRectangle, AppColorThemeFinder.FindCompanyLogoWindowTitleBrush(this, productType, out width, out height), width, height);
            ShowArt(bannerRectangle, AppColorThemeFinder.FindAppBannerBrush(this, productType, out width, out height), width, height);
        }

        private static void ShowArt(Rectangle rectangle, Brush art, double width, double height)
        {
            rectangle.Fill = art;
            rectangle.Width = width;
            rectangle.Height = height;
        }
        #endregion
    }
}
