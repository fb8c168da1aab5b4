using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using MahApps.Metro.Controls;
using EasyTune.Features;
using EasyTune.Utilities;
using Norrano.EasyTune.Overclock;
using Norrano.EasyTune.Overclock.QuickBoost;

namespace EasyTune
{
    /// <summary>
    /// The main window: the menu of app features above the page of the selected feature, and the
    /// hardware monitor summary below. At start it runs the check points, the motherboard-changed
    /// check and then the overclocking warning; the features open once the warning is agreed to.
    /// </summary>
    public partial class MainWindow : MetroWindow
    {
        #region Variables

        private OverclockAdvancedControl m_overclockMgr;
        private QuickBoostControl m_quickBoostMgr;
        private CheckPointManagement m_checkPointMgr;

        /// <summary>
        /// The page of each feature, made when the feature is first shown.
        /// </summary>
        private Dictionary<AppFeatures, UserControl> m_featurePages = new Dictionary<AppFeatures, UserControl>();

        #endregion

        #region CONSTRUCTORS
        public MainWindow()
        {
            InitializeComponent();

            m_overclockMgr = new OverclockAdvancedControl();
            m_quickBoostMgr = new QuickBoostControl(m_overclockMgr);
            m_checkPointMgr = new CheckPointManagement(this);

            InitEventHandlers();
        }
        #endregion

        #region Private Methods

        private void InitEventHandlers()
        {
            Loaded += MainWindow_Loaded;
            Closed += MainWindow_Closed;

            mainMenuPanel.SmartBoostClick += MainMenuPanel_AppFeatureClick;
            mainMenuPanel.AdvancedProcessorOCClick += MainMenuPanel_AppFeatureClick;
            mainMenuPanel.AdvancedMemoryOCClick += MainMenuPanel_AppFeatureClick;
            mainMenuPanel.AdvancedPowerClick += MainMenuPanel_AppFeatureClick;
            mainMenuPanel.HotkeyClick += MainMenuPanel_AppFeatureClick;

            m_checkPointMgr.RunMotherboardChangedCompleted += CheckPointManagement_RunMotherboardChangedCompleted;
            m_checkPointMgr.WarningWindowClosed += CheckPointManagement_WarningWindowClosed;
        }

        private void ShowAppFeature(AppFeatures appFeature)
        {
            UserControl featurePage = null;

            if (!m_featurePages.TryGetValue(appFeature, out featurePage))
            {
                featurePage = CreateAppFeaturePage(appFeature);
                m_featurePages[appFeature] = featurePage;
            }

            featureContentControl.Content = featurePage;
        }

        private UserControl CreateAppFeaturePage(AppFeatures appFeature)
        {
            switch (appFeature)
            {
                case AppFeatures.SmartBoost:
                    return new QuickBoostWindow(m_overclockMgr, m_quickBoostMgr);
                case AppFeatures.AdvancedProcessorOC:
                    return new AdvancedProcessorOCUserControl(m_overclockMgr);
                case AppFeatures.AdvancedMemoryOC:
                    return new MemoryWindow(m_overclockMgr);
                case AppFeatures.AdvancedPower:
                    return new AdvancedPowerUserControl();
                case AppFeatures.Hotkey:
                    return new HotkeyUserControl();
                default:
                    return null;
            }
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// The features wait for the check points.
        /// </summary>
        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            mainMenuPanel.EnableAppFeatureButton(false);
            m_checkPointMgr.RunMotherboardChanged(true);
        }

        private void MainWindow_Closed(object sender, EventArgs e)
        {
            foreach (IDisposable featurePage in m_featurePages.Values.OfType<IDisposable>())
            {
                featurePage.Dispose();
            }
        }

        /// <summary>
        /// The menu has selected the feature of the button before it raises the click.
        /// </summary>
        private void MainMenuPanel_AppFeatureClick(object sender, RoutedEventArgs e)
        {
            ShowAppFeature(mainMenuPanel.AppFeatureSelection);
        }

        private void CheckPointManagement_RunMotherboardChangedCompleted(object sender, EventArgs e)
        {
            m_checkPointMgr.ShowWarningWindow();
        }

        /// <summary>
        /// Agreeing opens the features with Smart Boost; otherwise they stay closed.
        /// </summary>
        private void CheckPointManagement_WarningWindowClosed(object sender, WarningWindowClosedEventArgs e)
        {
            mainMenuPanel.EnableAppFeatureButton(e.Decision);
            if (e.Decision)
            {
                mainMenuPanel.AppFeatureSelection = AppFeatures.SmartBoost;
                ShowAppFeature(AppFeatures.SmartBoost);
            }
        }

        #endregion
    }
}
