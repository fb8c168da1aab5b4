/*
 * A WPF user control that shows a boost level's toggle button, CPU and graphics-card frequency
 * readouts, and a description that appears on hover. Each string dependency property has a change
 * callback that passes the new value to an instance method. That method puts a default in place of
 * null or empty input, writes a text block and, for frequencies, works out again whether the
 * readout panel shows. The enabled state follows the CPU frequency: an empty value or the zero
 * placeholder disables the control. Level picks the inner button's style and binds the description
 * text into a language XML document. Outside the designer, the constructor sets the first
 * visibility and enabled state from the text blocks' current text and hooks up the hover handlers.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Globalization;

using Norrano.EasyTune.Common.Overclock.QuickBoost;
using MahApps.Metro.Controls;
using System.Windows.Media;
using System.Windows.Input;
using System.ComponentModel;

namespace EasyTune.Features.CustomUserControls {
    /// <summary>
    /// Interaction logic for SmartBoostDescriptionToggleButton.xaml
    /// </summary>
    public partial class SmartBoostDescriptionToggleButton : UserControl {
        #region Events
        /// <summary>
        /// Raised from the inner toggle button's click handler, with this control as sender, and
        /// only when that click leaves the button checked.
        /// </summary>
        public event RoutedEventHandler Click;
        #endregion

        #region Dependency Properties
        /// <summary>
        /// Defaults to SmartBoostEcoMode, but WPF never runs OnLevelChanged for a default value, so
        /// no style or description is applied until Level is set to a different level.
        /// </summary>
        public static readonly DependencyProperty LevelProperty =
            DependencyProperty.Register(
                "Level",
                typeof(QuickBoostLevels),
                typeof(SmartBoostDescriptionToggleButton),
                new UIPropertyMetadata(QuickBoostLevels.SmartBoostEcoMode, new PropertyChangedCallback(OnLevelChanged)));

        /// <summary>
        /// A stored flag with no change callback.
        /// </summary>
        public static readonly DependencyProperty IsSelectedProperty =
            DependencyProperty.Register(
                "IsSelected",
                typeof(Boolean),
                typeof(SmartBoostDescriptionToggleButton),
                new UIPropertyMetadata(false));

        /// <summary>
        /// When this property or the string properties after it are set to null, the callback
        /// receives null, and the matching Change method replaces it with the default text.
        /// </summary>
        public static readonly DependencyProperty ProcessorTitleProperty =
            DependencyProperty.Register(
                "ProcessorTitle",
                typeof(String),
                typeof(SmartBoostDescriptionToggleButton),
                new UIPropertyMetadata(STR_TITLE_CPU, new PropertyChangedCallback(OnProcessorTitleChanged)));

        /// <summary>
        /// Defaults to the zero placeholder; setting that same value again raises no callback,
        /// because the property value does not change.
        /// </summary>
        public static readonly DependencyProperty ProcessorFrequencyProperty =
            DependencyProperty.Register(
                "ProcessorFrequency",
                typeof(String),
                typeof(SmartBoostDescriptionToggleButton),
                new UIPropertyMetadata(STR_EMPTY_FREQUENCY, new PropertyChangedCallback(OnProcessorFrequencyChanged)));

        public static readonly DependencyProperty GraphicsCardTitleProperty =
            DependencyProperty.Register(
                "GraphicsCardTitle",
                typeof(String),
                typeof(SmartBoostDescriptionToggleButton),
                new UIPropertyMetadata(STR_TITLE_GPU, new PropertyChangedCallback(OnGraphicsCardTitleChanged)));

        public static readonly DependencyProperty GraphicsCardFrequencyProperty =
            DependencyProperty.Register(
                "GraphicsCardFrequency",
                typeof(String),
                typeof(SmartBoostDescriptionToggleButton),
                new UIPropertyMetadata(STR_EMPTY_FREQUENCY, new PropertyChangedCallback(OnGraphicsCardFrequencyChanged)));

        public static readonly DependencyProperty GraphicsCardMemoryFrequencyProperty =
            DependencyProperty.Register(
                "GraphicsCardMemoryFrequency",
                typeof(String),
                typeof(SmartBoostDescriptionToggleButton),
                new UIPropertyMetadata(STR_EMPTY_FREQUENCY, new PropertyChangedCallback(OnGraphicsCardMemoryFrequencyChanged)));
        #endregion

        #region Public Methods
        public SmartBoostDescriptionToggleButton() {
            this.InitializeComponent();
            // Makes bindings in the control's markup resolve against its own dependency
            // properties.
            this.DataContext = this;

            //-- Set the foreground color for while disabled.
            this.Foreground = new SolidColorBrush(Color.FromArgb(255, 125, 125, 125));

            // In the designer, the text-block checks and hover handlers are skipped, so the
            // control keeps its default enabled state and no hover handlers are attached.
            if (DesignerProperties.GetIsInDesignMode(this)) {
                return;
            }

            // The first state comes from the text blocks' current text rather than the property
            // defaults, because default values never reach the change callbacks.
            InitUserControl();
            InitUserControlEventHandlers();
        }
        #endregion

        #region Public Properties
        public QuickBoostLevels Level {
            get {
                return (QuickBoostLevels)GetValue(LevelProperty);
            }
            set {
                SetValue(LevelProperty, value);
            }
        }

        public bool IsSelected {
            get {
                return (bool)GetValue(IsSelectedProperty);
            }
            set {
                SetValue(IsSelectedProperty, value);
            }
        }

        public String ProcessorTitle {
            get {
                return (String)GetValue(ProcessorTitleProperty);
            }
            set {
                SetValue(ProcessorTitleProperty, value);
            }
        }

        public String ProcessorFrequency {
            get {
                return (String)GetValue(ProcessorFrequencyProperty);
            }
            set {
                SetValue(ProcessorFrequencyProperty, value);
            }
        }

        public String GraphicsCardTitle {
            get {
                return (String)GetValue(GraphicsCardTitleProperty);
            }
            set {
                SetValue(GraphicsCardTitleProperty, value);
            }
        }

        public String GraphicsCardFrequency {
            get {
                return (String)GetValue(GraphicsCardFrequencyProperty);
            }
            set {
                SetValue(GraphicsCardFrequencyProperty, value);
            }
        }

        public String GraphicsCardMemoryFrequency {
            get {
                return (String)GetValue(GraphicsCardMemoryFrequencyProperty);
            }
            set {
                SetValue(GraphicsCardMemoryFrequencyProperty, value);
            }
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Only the CPU result decides the enabled state; the graphics-card call is made just to
        /// set that panel's visibility.
        /// </summary>
        private void InitUserControl() {
            bool bResult = false;

            //-- Show hide 'GraphicsCard' stack panel.
            ShowGraphicsCardStackPanel();
            //-- Show hide 'Cpu' stack panel.
            bResult = ShowCpuStackPanel();

            //-- Enable/disable 'BoostLevel' toggle button.
            EnableBoostLevelToggleButton(bResult);
        }

        private void InitUserControlEventHandlers() {
            // Hidden, not Collapsed, keeps the description's layout space reserved, so showing it
            // on hover does not resize the control.
            descriptionTextBlock.Visibility = System.Windows.Visibility.Hidden;

            //-- Register 'SmartBoostDescriptionToggleButton's MouseEnter event for all its child controls.
            this.MouseEnter += new MouseEventHandler(SmartBoostDescriptionToggleButton_MouseEnter);
            //-- Register 'SmartBoostDescriptionToggleButton's MouseLeave event for all its child controls.
            this.MouseLeave += new MouseEventHandler(SmartBoostDescriptionToggleButton_MouseLeave);
        }

        /// <summary>
        /// Enable/disable 'BoostLevel' toggle button.
        /// </summary>
        private void EnableBoostLevelToggleButton(bool bEnable) {
            // Setting IsEnabled on the whole user control also disables its children, including
            // the inner toggle button.
            this.IsEnabled = bEnable;
        }

        /// <summary>
        /// Show hide 'GraphicsCard' stack panel.
        /// </summary>
        private bool ShowGraphicsCardStackPanel() {
            // bResult is true when the readings count as empty, and the return value is inverted
            // so callers get true when the panel is shown; for example, memory text '0.00 MHz'
            // collapses the panel and returns false.
            bool bResult = CheckGraphicsCardGroup();

            if (bResult) {
                graphicsCardStackPanel.Visibility = Visibility.Collapsed;
            } else {
                graphicsCardStackPanel.Visibility = Visibility.Visible;
            }
            return !bResult;
        }

        /// <summary>
        /// Show hide 'Cpu' stack panel.
        /// </summary>
        private bool ShowCpuStackPanel() {
            // An empty CPU reading collapses the panel and returns false, which InitUserControl
            // turns into a disabled control.
            bool bResult = CheckProcessorGroup();

            if (bResult) {
                cpuStackPanel.Visibility = Visibility.Collapsed;
            } else {
                cpuStackPanel.Visibility = Visibility.Visible;
            }
            return !bResult;
        }

        /// <summary>
        /// Marking the event handled stops the routed click from bubbling further, so consumers
        /// learn of clicks through this control's own Click event.
        /// </summary>
        private void boostLevelToggleButton_Click(object sender, RoutedEventArgs e) {
            e.Handled = true;
            // A click on a button that is already checked unchecks it; checking it again here
            // keeps the button selected, and no Click is raised for that click.
            if (boostLevelToggleButton.IsChecked == false) {
                boostLevelToggleButton.IsChecked = true;
                return;
            }

            // Raised with the same event args, which are already marked handled.
            if (Click != null) {
                Click(this, e);
            }
        }

        /// <summary>
        /// Mouse entered SmartBoostDescriptionToggleButton's child control. 
        /// </summary>
        private void SmartBoostDescriptionToggleButton_MouseEnter(object sender, MouseEventArgs e) {
            // Hooked on the user control itself, so moving between its children does not flicker
            // the text; only entering or leaving the whole control changes it.
            descriptionTextBlock.Visibility = System.Windows.Visibility.Visible;
        }

        /// <summary>
        /// Mouse left SmartBoostDescriptionToggleButton's child control. 
        /// </summary>
        private void SmartBoostDescriptionToggleButton_MouseLeave(object sender, MouseEventArgs e) {
            descriptionTextBlock.Visibility = System.Windows.Visibility.Hidden;
        }

        /// <summary>
        /// Returns true when the CPU reading counts as empty: null, empty, whitespace only, or the
        /// zero placeholder compared case-insensitively with the invariant culture; for example,
        /// '0.00 mhz' returns true and '3600.00 MHz' returns false.
        /// </summary>
        private bool CheckProcessorGroup() {
            bool bResult = true;

            if (string.IsNullOrEmpty(cpuFrequencyTextBlock.Text) == true) {
                return bResult;
            }

            if (string.IsNullOrWhiteSpace(cpuFrequencyTextBlock.Text) == true) {
                return bResult;
            }

            if (string.Compare(cpuFrequencyTextBlock.Text, STR_EMPTY_FREQUENCY, true, CultureInfo.InvariantCulture) == 0) {
                return bResult;
            }

            bResult = false;
            return bResult;
        }

        /// <summary>
        /// Returns true when either graphics reading is empty, so the panel is shown only when both
        /// core and memory frequencies hold real values; for example, core '1500.00 MHz' with
        /// memory '0.00 MHz' returns true.
        /// </summary>
        private bool CheckGraphicsCardGroup() {
            bool bResult = true;

            if (string.IsNullOrEmpty(graphicsCardFrequencyTextBlock.Text) == true
                ||
                string.IsNullOrEmpty(graphicsCardMemoryFrequencyTextBlock.Text) == true
                ) {
                return bResult;
            }

            if (string.IsNullOrWhiteSpace(graphicsCardFrequencyTextBlock.Text) == true
                ||
                string.IsNullOrWhiteSpace(graphicsCardMemoryFrequencyTextBlock.Text) == true
                ) {
                return bResult;
            }

            if (string.Compare(graphicsCardFrequencyTextBlock.Text, STR_EMPTY_FREQUENCY, true, CultureInfo.InvariantCulture) == 0
                ||
                string.Compare(graphicsCardMemoryFrequencyTextBlock.Text, STR_EMPTY_FREQUENCY, true, CultureInfo.InvariantCulture) == 0
                ) {
                return bResult;
            }

            bResult = false;
            return bResult;
        }

        /// <summary>
        /// TryFindResource yields null for a missing key, which clears the button's style instead
        /// of throwing.
        /// </summary>
        private void ChangeLevel4ControlObjects(QuickBoostLevels newLevel) {
            try {
                switch (newLevel) {
                    case QuickBoostLevels.SmartBoostEcoMode:
                        boostLevelToggleButton.Style = (Style)this.TryFindResource("SmartBoostEcoModeToggleButtonStyle");
                        break;
                    case QuickBoostLevels.SmartBoostDefault:
                        boostLevelToggleButton.Style = (Style)this.TryFindResource("SmartBoostDefaultToggleButtonStyle");
                        break;
                    case QuickBoostLevels.SmartBoostTurboMode:
                        boostLevelToggleButton.Style = (Style)this.TryFindResource("SmartBoostTurboToggleButtonStyle");
                        break;
                    // An unknown level is replaced by SmartBoostDefault. That assignment re-enters
                    // OnLevelChanged, which applies the default style. The outer call still goes
                    // on to set the description for the unknown value, which also falls through to
                    // the default text.
                    default:
                        //-- Set level to default.
                        Level = QuickBoostLevels.SmartBoostDefault;
                        break;
                }
            } catch {;}
        }

        /// <summary>
        /// Binds the description text block to a node of the language XML resource chosen by level,
        /// replacing any earlier binding on that text.
        /// </summary>
        private void ChangeLevelDescription4ControlObjects(QuickBoostLevels newLevel) {
            XmlDataProvider dataProvider = null;
            Binding binding = null;

            try {
                // FindResource throws when the key is absent; the catch below swallows that and
                // leaves the previous text.
                dataProvider = (XmlDataProvider)this.FindResource("languageXmlDataProvider");

                // While the provider has no loaded document, no binding is set and the description
                // keeps whatever it showed before.
                if (dataProvider.Document == null) {
                    return;
                }

                binding = new Binding();
                binding.Source = dataProvider;

                switch (newLevel) {
                    case QuickBoostLevels.SmartBoostEcoMode:
                        binding.XPath = "EasyTune/SmartBoost/EcoModeDescription";
                        descriptionTextBlock.SetBinding(TextBlock.TextProperty, binding);
                        break;
                    case QuickBoostLevels.SmartBoostTurboMode:
                        binding.XPath = "EasyTune/SmartBoost/TurboDescription";
                        descriptionTextBlock.SetBinding(TextBlock.TextProperty, binding);
                        break;
                    // Unknown levels share the default description.
                    case QuickBoostLevels.SmartBoostDefault:
                    default:
                        binding.XPath = "EasyTune/SmartBoost/DefaultDescription";
                        descriptionTextBlock.SetBinding(TextBlock.TextProperty, binding);
                        break;
                }
            } catch {;}
        }

        /// <summary>
        /// Null or empty titles fall back to 'CPU', so setting the property to null never leaves
        /// the title blank.
        /// </summary>
        private void ChangeProcessorTitle4ControlObjects(String newProcessorTitle) {
            String str2Show = String.Empty;

            if (string.IsNullOrEmpty(newProcessorTitle) == false) {
                str2Show = newProcessorTitle;
            } else {
                str2Show = STR_TITLE_CPU;
            }
            cpuTitleTextBlock.Text = str2Show;
        }

        /// <summary>
        /// Null or empty input is shown as the zero placeholder, and the enabled state is decided
        /// from that value before it is written.
        /// </summary>
        private void ChangeProcessorFrequency4ControlObjects(String newFrequency) {
            String str2Show = String.Empty;

            if (string.IsNullOrEmpty(newFrequency) == false) {
                str2Show = newFrequency;
            } else {
                str2Show = STR_EMPTY_FREQUENCY;
            }

            // Only the placeholder, compared case-insensitively, disables the control; any other
            // text, including whitespace, enables it. For example, '4200.00 MHz' enables it, and
            // '' becomes '0.00 MHz' and disables it.
            if (string.Compare(str2Show, STR_EMPTY_FREQUENCY, true, CultureInfo.InvariantCulture) == 0) {
                EnableBoostLevelToggleButton(false);
            } else {
                EnableBoostLevelToggleButton(true);
            }

            // The text must be written before ShowCpuStackPanel runs, because that method reads it
            // back from the text block to decide visibility; its return value is ignored here.
            cpuFrequencyTextBlock.Text = str2Show;
            ShowCpuStackPanel();
        }

        /// <summary>
        /// Changes only visibility; the graphics readings never affect the enabled state.
        /// </summary>
        private void ChangeGraphicsCardFrequency4ControlObjects(String newFrequency) {
            String str2Show = String.Empty;

            if (string.IsNullOrEmpty(newFrequency) == false) {
                str2Show = newFrequency;
            } else {
                str2Show = STR_EMPTY_FREQUENCY;
            }
            // Written first because ShowGraphicsCardStackPanel reads both graphics text blocks.
            graphicsCardFrequencyTextBlock.Text = str2Show;
            ShowGraphicsCardStackPanel();
        }

        /// <summary>
        /// Null or empty titles fall back to 'GPU/DDR'.
        /// </summary>
        private void ChangeGraphicsCardTitle4ControlObjects(String newGraphicsCardTitle) {
            String str2Show = String.Empty;

            if (string.IsNullOrEmpty(newGraphicsCardTitle) == false) {
                str2Show = newGraphicsCardTitle;
            } else {
                str2Show = STR_TITLE_GPU;
            }
            graphicsCardTitleTextBlock.Text = str2Show;
        }

        /// <summary>
        /// The panel check needs both graphics values, so giving only the memory a real value still
        /// leaves the panel collapsed while the core value is empty or the placeholder.
        /// </summary>
        private void ChangeGraphicsCardMemoryFrequency4ControlObjects(String newFrequency) {
            String str2Show = String.Empty;

            if (string.IsNullOrEmpty(newFrequency) == false) {
                str2Show = newFrequency;
            } else {
                str2Show = STR_EMPTY_FREQUENCY;
            }

            graphicsCardMemoryFrequencyTextBlock.Text = str2Show;
            ShowGraphicsCardStackPanel();
        }

        #endregion

        #region Static Private Methods
        #region Dependency Events

        /// <summary>
        /// The cast returns early for any object that is not this control, and any exception from
        /// the update is swallowed, leaving whatever steps ran before it in place.
        /// </summary>
        private static void OnLevelChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args) {
            var sbdToggleButton = obj as SmartBoostDescriptionToggleButton;

            if (sbdToggleButton == null) {
                return;
            }

            try {
                QuickBoostLevels newLevel = QuickBoostLevels.SmartBoostDefault;

                // NewValue holds a QuickBoostLevels here because the property is registered with
                // that type.
                newLevel = (QuickBoostLevels)args.NewValue;
                sbdToggleButton.ChangeLevel4ControlObjects(newLevel);
                sbdToggleButton.ChangeLevelDescription4ControlObjects(newLevel);
            } catch {;}
        }

        /// <summary>
        /// This callback and the frequency and memory callbacks below share one shape: 'as String'
        /// gives null for a null value, and the Change method maps that null to its default.
        /// </summary>
        private static void OnProcessorTitleChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args) {
            var sbdToggleButton = obj as SmartBoostDescriptionToggleButton;

            if (sbdToggleButton == null) {
                return;
            }

            try {
                String strNewProcessorTitle = String.Empty;

                strNewProcessorTitle = args.NewValue as String;
                sbdToggleButton.ChangeProcessorTitle4ControlObjects(strNewProcessorTitle);
            } catch {;}
        }

        private static void OnProcessorFrequencyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args) {
            var sbdToggleButton = obj as SmartBoostDescriptionToggleButton;

            if (sbdToggleButton == null) {
                return;
            }

            try {
                String strNewFrequency = String.Empty;

                strNewFrequency = args.NewValue as String;
                sbdToggleButton.ChangeProcessorFrequency4ControlObjects(strNewFrequency);
            } catch {;}
        }

        private static void OnGraphicsCardTitleChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args) {
            var sbdToggleButton = obj as SmartBoostDescriptionToggleButton;

            if (sbdToggleButton == null) {
                return;
            }

            try {
                String strNewGraphicsCardTitle = String.Empty;

                strNewGraphicsCardTitle = args.NewValue as String;
                sbdToggleButton.ChangeGraphicsCardTitle4ControlObjects(strNewGraphicsCardTitle);
            } catch {;}
        }

        /// <summary>
        /// Passes the value to the core-frequency update, which rechecks the graphics panel.
        /// </summary>
        private static void OnGraphicsCardFrequencyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args) {
            var sbdToggleButton = obj as SmartBoostDescriptionToggleButton;

            if (sbdToggleButton == null) {
                return;
            }

            try {
                String strNewFrequency = String.Empty;

                strNewFrequency = args.NewValue as String;
                sbdToggleButton.ChangeGraphicsCardFrequency4ControlObjects(strNewFrequency);
            } catch {;}
        }

        /// <summary>
        /// Passes the value to the memory update, which rechecks the graphics panel with both
        /// values.
        /// </summary>
        private static void OnGraphicsCardMemoryFrequencyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args) {
            var sbdToggleButton = obj as SmartBoostDescriptionToggleButton;

            if (sbdToggleButton == null) {
                return;
            }

            try {
                String strNewFrequency = String.Empty;

                strNewFrequency = args.NewValue as String;
                sbdToggleButton.ChangeGraphicsCardMemoryFrequency4ControlObjects(strNewFrequency);
            } catch {;}
        }
        #endregion

        #endregion

    }
}
