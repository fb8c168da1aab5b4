using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using Norrano.SkinColor;
using EasyTune.Themes.Buttons.AppFuncButtons;
using Norrano.Diagnostics;


namespace EasyTune.Features.CustomUserControls
{
    public partial class MainMenuPanel : UserControl
    {
        public MainMenuPanel()
        {
            InitializeComponent();
        }

        #region MotherboardProductType

        public static readonly DependencyProperty MotherboardProductTypeProperty = DependencyProperty.Register("MotherboardProductType",
                                                                                                                typeof(MotherboardProductTypes),
                                                                                                                typeof(MainMenuPanel),
                                                                                                                new UIPropertyMetadata(MotherboardProductTypes.IsNewXLiteUnit, OnMotherboardProductTypeChanged));
        public MotherboardProductTypes MotherboardProductType
        {
            get
            {
                return (MotherboardProductTypes)GetValue(MotherboardProductTypeProperty);
            }
            set
            {
                SetValue(MotherboardProductTypeProperty, value);
            }
        }

        #endregion // MotherboardProductType

        #region AccentColor

        public static readonly DependencyProperty AccentColorProperty = DependencyProperty.Register("AccentColor",
                                                                                                    typeof(GuiAccentColors),
                                                                                                    typeof(MainMenuPanel),
                                                                                                    new UIPropertyMetadata(GuiAccentColors.Blue, OnAccentColorChanged));
        public GuiAccentColors AccentColor
        {
            get
            {
                return (GuiAccentColors)GetValue(AccentColorProperty);
            }
            set
            {
                SetValue(AccentColorProperty, value);
            }
        }

        #endregion // AccentColor

        #region AppFeatureSelection

        public static readonly DependencyProperty AppFeatureSelectionProperty = DependencyProperty.Register("AppFeatureSelection",
                                                                                                             typeof(AppFeatures),
                                                                                                             typeof(MainMenuPanel),
                                                                                                             new UIPropertyMetadata(AppFeatures.Unknown, OnAppFeatureSelectionChanged));
        public AppFeatures AppFeatureSelection
        {
            get
            {
                return (AppFeatures)GetValue(AppFeatureSelectionProperty);
            }
            set
            {
                SetValue(AppFeatureSelectionProperty, value);
            }
        }

        #endregion // AppFeatureSelection

        #region Button Click Event

        /// <summary>
        /// Event raised when SmartBoost is clicked
        /// </summary>
        [Category("Behavior")]
        public event RoutedEventHandler SmartBoostClick;

        /// <summary>
        /// Event raised when AdvancedProcessorOC is clicked
        /// </summary>
        [Category("Behavior")]
        public event RoutedEventHandler AdvancedProcessorOCClick;

        /// <summary>
        /// Event raised when AdvancedMemoryOC is clicked
        /// </summary>
        [Category("Behavior")]
        public event RoutedEventHandler AdvancedMemoryOCClick;

        /// <summary>
        /// Event raised when AdvancedPower is clicked
        /// </summary>
        [Category("Behavior")]
        public event RoutedEventHandler AdvancedPowerClick;

        /// <summary>
        /// Event raised when Hotkey is clicked
        /// </summary>
        [Category("Behavior")]
        public event RoutedEventHandler HotkeyClick;

        #endregion // Button Click Event

        #region EnableAppFeatureButton

        /// <summary>
        /// This function is to alternate the enable/disable state of some specific button, this is reserved.
        /// </summary>
        /// <param name="newAppFeature">The designated feature to enable or disable button state.</param>
        /// <param name="bEnableAppFeature">Set to true when you want yo change the designated button to enabled state.
        /// Set to false when you want to change the designated button to disabled state.
        /// </param>
        public void EnableAppFeatureButton(AppFeatures newAppFeature, bool bEnableAppFeature)
        {
            switch (newAppFeature)
            {
                case AppFeatures.SmartBoost:
                    smartBoostToggleButton.IsEnabled = bEnableAppFeature;
                    break;
                case AppFeatures.AdvancedProcessorOC:
                    advancedProcessorOCToggleButton.IsEnabled = bEnableAppFeature;
                    break;
                case AppFeatures.AdvancedMemoryOC:
                    advancedMemoryOCToggleButton.IsEnabled = bEnableAppFeature;
                    break;
                case AppFeatures.AdvancedPower:
                    advancedPowerToggleButton.IsEnabled = bEnableAppFeature;
                    break;
                case AppFeatures.Hotkey:
                    hotkeyToggleButton.IsEnabled = bEnableAppFeature;
                    break;
                default:
                    EnableAppFeatureButton(bEnableAppFeature);
                    break;

            }
        }

        /// <summary>
        /// This function is to alternate the enable/disable state of all buttons.
        /// </summary>
        /// <param name="bEnableAppFeature">Set to true when you want yo change all buttons to enabled state.
        /// Set to false when you want to change all buttons to disabled state.
        /// </param>
        public void EnableAppFeatureButton(bool bEnableAppFeature)
        {
            smartBoostToggleButton.IsEnabled = bEnableAppFeature;
            advancedProcessorOCToggleButton.IsEnabled = bEnableAppFeature;
            advancedMemoryOCToggleButton.IsEnabled = bEnableAppFeature;
            advancedPowerToggleButton.IsEnabled = bEnableAppFeature;
            hotkeyToggleButton.IsEnabled = bEnableAppFeature;
        }
        #endregion // EnableAppFeatureButton

        #region Button Click Event Handle

        /// <summary>
        /// This function is to handle the button click event
        /// </summary>
        protected void OnSmartBoostClick(object sender, RoutedEventArgs e)
        {
            AppFeatures appFeature_SmartBoost = AppFeatures.SmartBoost;
            ToggleButton toggleButton = null;

            toggleButton = sender as ToggleButton;
            if (toggleButton == null)
            {
                return;
            }

            if (AppFeatureSelection == appFeature_SmartBoost)
            {
                toggleButton.IsChecked = true;

                return;
            }

            AppFeatureSelection = appFeature_SmartBoost;

            if (this.SmartBoostClick != null)
            {
                this.SmartBoostClick(this, e);
            }
        }

        /// <summary>
        /// This function is to handle the button click event
        /// </summary>
        protected void OnAdvancedProcessorOCClick(object sender, RoutedEventArgs e)
        {
            AppFeatures appFeature_AdvancedProcessorOC = AppFeatures.AdvancedProcessorOC;
            ToggleButton toggleButton = null;

            toggleButton = sender as ToggleButton;
            if (toggleButton == null)
            {
                return;
            }

            if (AppFeatureSelection == appFeature_AdvancedProcessorOC)
            {
                toggleButton.IsChecked = true;

                return;
            }

            AppFeatureSelection = appFeature_AdvancedProcessorOC;

            if (this.AdvancedProcessorOCClick != null)
            {
                this.AdvancedProcessorOCClick(this, e);
            }
        }

        /// <summary>
        /// This function is to handle the button click event
        /// </summary>
        protected void OnAdvancedMemoryOCClick(object sender, RoutedEventArgs e)
        {
            AppFeatures appFeature_AdvancedMemoryOC = AppFeatures.AdvancedMemoryOC;
            ToggleButton toggleButton = null;

            toggleButton = sender as ToggleButton;
            if (toggleButton == null)
            {
                return;
            }

            if (AppFeatureSelection == appFeature_AdvancedMemoryOC)
            {
                toggleButton.IsChecked = true;

                return;
            }

            AppFeatureSelection = appFeature_AdvancedMemoryOC;

            if (this.AdvancedMemoryOCClick != null)
            {
                this.AdvancedMemoryOCClick(this, e);
            }
        }

        /// <summary>
        /// This function is to handle the button click event
        /// </summary>
        protected void OnAdvancedPowerClick(object sender, RoutedEventArgs e)
        {
            AppFeatures appFeature_AdvancedPower = AppFeatures.AdvancedPower;
            ToggleButton toggleButton = null;

            toggleButton = sender as ToggleButton;
            if (toggleButton == null)
            {
                return;
            }

            if (AppFeatureSelection == appFeature_AdvancedPower)
            {
                toggleButton.IsChecked = true;

                return;
            }

            AppFeatureSelection = appFeature_AdvancedPower;

            if (this.AdvancedPowerClick != null)
            {
                this.AdvancedPowerClick(this, e);
            }
        }

        /// <summary>
        /// This function is to handle the button click event
        /// </summary>
        protected void OnHotkeyClick(object sender, RoutedEventArgs e)
        {
            AppFeatures appFeature_Hotkey = AppFeatures.Hotkey;
            ToggleButton toggleButton = null;

            toggleButton = sender as ToggleButton;
            if (toggleButton == null)
            {
                return;
            }

            if (AppFeatureSelection == appFeature_Hotkey)
            {
                toggleButton.IsChecked = true;

                return;
            }

            AppFeatureSelection = appFeature_Hotkey;

            if (this.HotkeyClick != null)
            {
                this.HotkeyClick(this, e);
            }
        }
        #endregion // Button Click Event Handle

        #region Private Function

        /// <summary>
        /// This is the private member function which is used to change all app function buttons'
        /// appearance according to the Motherboard Product Type.
        /// </summary>
        /// <param name="newMotherboardProductType">The input parameter which specifies the new Motherboard Product Type.</param>
        private void ChangeAppFuncButtons(MotherboardProductTypes newMotherboardProductType)
        {
            string strResourceKeyword = String.Empty;
            Style resourceStyle = null;

            // SmartBoost Changed
            strResourceKeyword = AppFuncButtonConverter.GetResourceKeyword(AppFeatures.SmartBoost, newMotherboardProductType);
            if (!String.IsNullOrEmpty(strResourceKeyword) && !String.IsNullOrWhiteSpace(strResourceKeyword))
            {
                resourceStyle = (Style)TryFindResource(strResourceKeyword);
                if (resourceStyle != null)
                {
                    if (this.smartBoostToggleButton.Style != resourceStyle)
                    {
                        this.smartBoostToggleButton.Style = resourceStyle;
                    }
                }
            }

            // Advanced Processor OC Changed
            strResourceKeyword = AppFuncButtonConverter.GetResourceKeyword(AppFeatures.AdvancedProcessorOC, newMotherboardProductType);
            if (!String.IsNullOrEmpty(strResourceKeyword) && !String.IsNullOrWhiteSpace(strResourceKeyword))
            {
                resourceStyle = (Style)TryFindResource(strResourceKeyword);
                if (resourceStyle != null)
                {
                    if (this.advancedProcessorOCToggleButton.Style != resourceStyle)
                    {
                        this.advancedProcessorOCToggleButton.Style = resourceStyle;
                    }
                }
            }

            // Advanced Memory OC Changed
            strResourceKeyword = AppFuncButtonConverter.GetResourceKeyword(AppFeatures.AdvancedMemoryOC, newMotherboardProductType);
            if (!String.IsNullOrEmpty(strResourceKeyword) && !String.IsNullOrWhiteSpace(strResourceKeyword))
            {
                resourceStyle = (Style)TryFindResource(strResourceKeyword);
                if (resourceStyle != null)
                {
                    if (this.advancedMemoryOCToggleButton.Style != resourceStyle)
                    {
                        this.advancedMemoryOCToggleButton.Style = resourceStyle;
                    }
                }
            }

            // Advanced Power Changed
            strResourceKeyword = AppFuncButtonConverter.GetResourceKeyword(AppFeatures.AdvancedPower, newMotherboardProductType);
            if (!String.IsNullOrEmpty(strResourceKeyword) && !String.IsNullOrWhiteSpace(strResourceKeyword))
            {
                resourceStyle = (Style)TryFindResource(strResourceKeyword);
                if (resourceStyle != null)
                {
                    if (this.advancedPowerToggleButton.Style != resourceStyle)
                    {
                        this.advancedPowerToggleButton.Style = resourceStyle;
                    }
                }
            }

            // Hotkey Changed
            strResourceKeyword = AppFuncButtonConverter.GetResourceKeyword(AppFeatures.Hotkey, newMotherboardProductType);
            if (!String.IsNullOrEmpty(strResourceKeyword) && !String.IsNullOrWhiteSpace(strResourceKeyword))
            {
                resourceStyle = (Style)TryFindResource(strResourceKeyword);
                if (resourceStyle != null)
                {
                    if (this.hotkeyToggleButton.Style != resourceStyle)
                    {
                        this.hotkeyToggleButton.Style = resourceStyle;
                    }
                }
            }
        }

        /// <summary>
        /// This is the private member function which is used to set background for all app function buttons.
        /// </summary>
        /// <param name="newMotherboardProductType">The input parameter which specifies the Motherboard Product Type.</param>
        /// <param name="newGuiAccentColor">The input parameter which specifies the Gui accent color.</param>
        private void ChangeAppFuncButtonBackground(MotherboardProductTypes newMotherboardProductType, GuiAccentColors newGuiAccentColor)
        {
            switch (newMotherboardProductType)
            {
                case MotherboardProductTypes.IsSelteviaUnit:
                case MotherboardProductTypes.IsXLiteUnit:
                case MotherboardProductTypes.IsGamingUnit:
                    this.mainMenuGridBorder.Background = new
                        SolidColorBrush(
                        GuiSkinInfoConverter.ToColor(
                            newGuiAccentColor,
                            102));
                    break;
                default:
                    this.mainMenuGridBorder.Background = new SolidColorBrush(Colors.Transparent);
                    break;
            }
        }

        /// <summary>
        /// This is the private member function which is used to select the appropriate button
        /// of the passed-in newAppFeature.
        /// </summary>
        /// <param name="newAppFeature">The input parameter which specifies the App Feature to be selected.</param>
        private void SelectAppFeatureButton(AppFeatures newAppFeature)
        {
            this.smartBoostToggleButton.IsChecked = (newAppFeature == AppFeatures.SmartBoost);
            this.advancedProcessorOCToggleButton.IsChecked = (newAppFeature == AppFeatures.AdvancedProcessorOC);
            this.advancedMemoryOCToggleButton.IsChecked = (newAppFeature == AppFeatures.AdvancedMemoryOC);
            this.advancedPowerToggleButton.IsChecked = (newAppFeature == AppFeatures.AdvancedPower);
            this.hotkeyToggleButton.IsChecked = (newAppFeature == AppFeatures.Hotkey);
        }

        /// <summary>
        /// This is the private member function which is used to change the appearance of top border
        /// and the appearance of bottom border.
        /// </summary>
        /// <param name="newMotherboardProductType">The input parameter which specifies the Motherboard Product Type.</param>
        private void ChangeTopAndBottomBorders(MotherboardProductTypes newMotherboardProductType)
        {
            switch (newMotherboardProductType)
            {
                case MotherboardProductTypes.IsSelteviaUnit:
                case MotherboardProductTypes.IsXLiteUnit:
                case MotherboardProductTypes.IsGamingUnit:
                    this.mainMenuNoEffectGrid.Visibility = Visibility.Hidden;
                    this.mainMenuDropShadowEffectGrid.Visibility = Visibility.Visible;
                    break;
                default:
                    this.mainMenuNoEffectGrid.Visibility = Visibility.Visible;
                    this.mainMenuDropShadowEffectGrid.Visibility = Visibility.Hidden;
                    break;
            }
        }

        /// <summary>
        /// This is the private member function which is used to change the appearance of inside border line.
        /// </summary>
        /// <param name="newMotherboardProductType">The input parameter which specifies the Motherboard Product Type.</param>
        /// <param name="newGuiAccentColor">The input parameter which specifies the Gui accent color.</param>
        private void ChangeInsideBorders(MotherboardProductTypes newMotherboardProductType, GuiAccentColors newGuiAccentColor)
        {
            SolidColorBrush borderBrush = null;
            Thickness borderThickness;

            switch (newMotherboardProductType)
            {
                case MotherboardProductTypes.IsSelteviaUnit:
                case MotherboardProductTypes.IsXLiteUnit:
                case MotherboardProductTypes.IsGamingUnit:
                    borderBrush = new SolidColorBrush(
                        GuiSkinInfoConverter.ToMenuBorderColor(
                            newGuiAccentColor,
                            255));

                    borderThickness = new Thickness(0.0d, 0.0d, 0.0d, 6.0d);

                    break;

                default:
                    borderBrush = new SolidColorBrush(
                            Color.FromArgb(255, 125, 125, 125)
                        );
                    borderThickness = new Thickness(0.0d);

                    break;
            }

            // First Vertical Split Line
            this.firstVerticalSplitLine.Background = borderBrush;
            this.firstVerticalSplitLine.Margin = new Thickness(
                                                        borderThickness.Left,
                                                        borderThickness.Top,
                                                        borderThickness.Right,
                                                        borderThickness.Bottom);

            // Second Vertical Split Line
            this.secondVerticalSplitLine.Background = borderBrush;
            this.secondVerticalSplitLine.Margin = new Thickness(
                                                        borderThickness.Left,
                                                        borderThickness.Top,
                                                        borderThickness.Right,
                                                        borderThickness.Bottom);

            // Third Vertical Split Line
            this.thirdVerticalSplitLine.Background = borderBrush;
            this.thirdVerticalSplitLine.Margin = new Thickness(
                                                        borderThickness.Left,
                                                        borderThickness.Top,
                                                        borderThickness.Right,
                                                        borderThickness.Bottom);

            // Forth Vertical Split Line
            this.forthVerticalSplitLine.Background = borderBrush;
            this.forthVerticalSplitLine.Margin = new Thickness(
                                                        borderThickness.Left,
                                                        borderThickness.Top,
                                                        borderThickness.Right,
                                                        borderThickness.Bottom);

            // Fifth Vertical Split Line
            this.fifthVerticalSplitLine.Background = borderBrush;
            this.fifthVerticalSplitLine.Margin = new Thickness(
                                                        borderThickness.Left,
                                                        borderThickness.Top,
                                                        borderThickness.Right,
                                                        borderThickness.Bottom);
        }

        #endregion // Private Function

        #region Handle Event

        /// <summary>
        /// This is the private member function which is used to hanlde Motherboard Product Type changed event.
        /// </summary>
        /// <param name="newMotherboardProductType">The input parameter which specifies the Motherboard Product Type.</param>
        private void HandleOnMotherboardProductTypeChanged(MotherboardProductTypes newMotherboardProductType)
        {
            GuiAccentColors guiAccentColor = GuiAccentColors.Blue;

            // Change All AppFunc Buttons depends on the Motherboard Product Type
            ChangeAppFuncButtons(newMotherboardProductType);

            guiAccentColor = this.AccentColor;
            // Change All AppFunc Buttons Background
            ChangeAppFuncButtonBackground(newMotherboardProductType, guiAccentColor);

            // Chang the Appearance of Top and Bottom border line
            ChangeTopAndBottomBorders(newMotherboardProductType);

            // Change the Appearance of Inside border line
            ChangeInsideBorders(newMotherboardProductType, guiAccentColor);
        }

        /// <summary>
        /// This is the private member function which is used to hanlde Accent Color changed event.
        /// </summary>
        /// <param name="newGuiAccentColor">The input parameter which specifies the Gui accent color.</param>
        private void HandleOnAccentColorChanged(GuiAccentColors newGuiAccentColor)
        {
            MotherboardProductTypes motherboardProductType = MotherboardProductTypes.IsNewXLiteUnit;

            // Get the Motherboard Product Type
            motherboardProductType = this.MotherboardProductType;
            // Change All AppFunc Buttons Background
            ChangeAppFuncButtonBackground(motherboardProductType, newGuiAccentColor);

            // Change the Appearance of Inside border line
            ChangeInsideBorders(motherboardProductType, newGuiAccentColor);
        }

        /// <summary>
        /// This is the private member function which is used to hanlde App Feature Selection changed event.
        /// </summary>
        /// <param name="newAppFeature">The input parameter which specifies the new App Feature to be selected.</param>
        private void HandleOnAppFeatureSelectionChanged(AppFeatures newAppFeature)
        {
            SelectAppFeatureButton(newAppFeature);
        }

        #endregion // Handle Event

        #region DependencyPropertyChanged Event

        /// <summary>
        /// This is the private member function which is used to handle Motherboard Product Type property changed event.
        /// </summary>
        /// <param name="obj">The input parameter which specifies the UI element.</param>
        /// <param name="args">The input parameter which specifies the passed-in data cotnext.</param>
        private static void OnMotherboardProductTypeChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            MainMenuPanel mainMenuPanel = null;
            MotherboardProductTypes newMotherboardProductType = MotherboardProductTypes.IsNewXLiteUnit;

            mainMenuPanel = obj as MainMenuPanel;
            if (mainMenuPanel == null)
            {
                return;
            }

            try
            {
                newMotherboardProductType = (MotherboardProductTypes)args.NewValue;
                mainMenuPanel.HandleOnMotherboardProductTypeChanged(newMotherboardProductType);
            }
            catch (Exception ex)
            {
                DebugConsole.WriteLine(ex.ToString());
            }
        }

        /// <summary>
        /// This is the private member function which is used to handle Accent Color property changed event.
        /// </summary>
        /// <param name="obj">The input parameter which specifies the UI element.</param>
        /// <param name="args">The input parameter which specifies the passed-in data cotnext.</param>
        private static void OnAccentColorChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            MainMenuPanel mainMenuPanel = null;
            GuiAccentColors newGuiAccentColor = GuiAccentColors.Blue;

            mainMenuPanel = obj as MainMenuPanel;
            if (mainMenuPanel == null)
            {
                return;
            }

            try
            {
                newGuiAccentColor = (GuiAccentColors)args.NewValue;
                mainMenuPanel.HandleOnAccentColorChanged(newGuiAccentColor);
            }
            catch (Exception ex)
            {
                DebugConsole.WriteLine(ex.ToString());
            }
        }

        /// <summary>
        /// This is the private member function which is used to handle App Feature Selection property changed event.
        /// </summary>
        /// <param name="obj">The input parameter which specifies the UI element.</param>
        /// <param name="args">The input parameter which specifies the passed-in data cotnext.</param>
        private static void OnAppFeatureSelectionChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            MainMenuPanel mainMenuPanel = null;
            AppFeatures newAppFeature = AppFeatures.SmartBoost;

            mainMenuPanel = obj as MainMenuPanel;
            if (mainMenuPanel == null)
            {
                return;
            }

            try
            {
                newAppFeature = (AppFeatures)args.NewValue;
                mainMenuPanel.HandleOnAppFeatureSelectionChanged(newAppFeature);
            }
            catch (Exception ex)
            {
                DebugConsole.WriteLine(ex.ToString());
            }
        }

        #endregion // DependencyPropertyChanged Event
    }
}
