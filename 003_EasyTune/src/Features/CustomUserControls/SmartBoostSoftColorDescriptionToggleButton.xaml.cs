/*
 * Implements a WPF user control that shows a boost level as a toggle button, together with CPU and
 * GPU/memory frequency readouts and a level description that appears on hover. Each public
 * dependency property has a static change callback that casts the sender back to this control and
 * passes the new value to a matching instance method. That method fills in defaults for null or
 * empty values and writes the result into a named element from the markup. Frequency changes
 * re-run the group checks, which hide a panel whose readout is empty or equal to the
 * zero-frequency string, and only the CPU frequency decides whether the control is enabled.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Markup;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;

using QuickBoostLevels = Norrano.EasyTune.Common.Overclock.QuickBoost.QuickBoostLevels;

#pragma warning disable 1591 // http://stackoverflow.com/questions/848189/how-do-i-disable-xml-document-comment-warnings-in-c
namespace EasyTune.Features.CustomUserControls
{
    /// <summary>
    /// SmartBoostSoftColorDescriptionToggleButton.xaml 的互動邏輯
    /// </summary>
    public partial class SmartBoostSoftColorDescriptionToggleButton : UserControl
    {
        #region Private Constant
        /// <summary>
        /// Used as the default text of every frequency property and as the marker for "no
        /// frequency". Any readout equal to it, compared case-insensitively under the invariant
        /// culture, counts as empty, so "0.00 mhz" also hides its panel.
        /// </summary>
        private const string STR_EMPTY_FREQUENCY = "0.00 MHz";
        /// <summary>
        /// Default CPU title, also shown when ProcessorTitle is set to null or an empty string.
        /// </summary>
        private const string STR_TITLE_CPU = "CPU";
        /// <summary>
        /// Default title for the graphics group, also shown when GraphicsCardTitle is set to null
        /// or an empty string.
        /// </summary>
        private const string STR_TITLE_GPU = "GPU/DDR";
        #endregion

        #region Public Event
        /// <summary>
        /// Raised only from boostLevelToggleButton_Click, with this control as sender and the inner
        /// button's routed args, whose Handled flag is already true.
        /// </summary>
        public event RoutedEventHandler Click;
        #endregion

        #region Constructor
        /// <summary>
        /// init component
        /// </summary>
        public SmartBoostSoftColorDescriptionToggleButton()
        {
            InitializeComponent();
            // Makes bindings in the markup that have no explicit source resolve against this
            // control's own properties.
            this.DataContext = this;
            // Set after InitializeComponent, so this opaque mid-gray replaces any foreground the
            // markup gives the control itself.
            this.Foreground = new SolidColorBrush(Color.FromArgb(0xff, 125, 125, 125));

            // In the designer the constructor stops here, so the panels keep their markup
            // visibility, IsEnabled is not changed and the hover handlers are never attached.
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }
            // Must follow InitializeComponent, because the group checks read the text blocks it
            // creates.
            InitUserControl();
            InitUserControlEventHandlers();
        }
        #endregion Constructor

        #region Public Property

        /// <summary>
        /// Boost Level
        /// </summary>
        public QuickBoostLevels Level
        {
            get
            {
                return (QuickBoostLevels)GetValue(LevelProperty);
            }
            set
            {
                // Goes through the dependency property system, so OnLevelChanged runs only when
                // the new value differs from the current one.
                SetValue(LevelProperty, value);
            }
        }

        /// <summary>
        /// IsSelected
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return (bool)GetValue(IsSelectedProperty);
            }
            set
            {
                // No change callback is registered for IsSelected, so setting it runs no code in
                // this class.
                SetValue(IsSelectedProperty, value);
            }
        }

        /// <summary>
        /// ProcessorTitle
        /// </summary>
        public string ProcessorTitle
        {
            get
            {
                return (string)GetValue(ProcessorTitleProperty);
            }
            set
            {
                // OnProcessorTitleChanged shows the default CPU title for null or empty input,
                // while the property itself keeps the value that was given.
                SetValue(ProcessorTitleProperty, value);
            }
        }

        /// <summary>
        /// ProcessorFrequency
        /// </summary>
        public string ProcessorFrequency
        {
            get
            {
                return (string)GetValue(ProcessorFrequencyProperty);
            }
            set
            {
                // A change here updates the CPU readout and is the only property path in this
                // class that switches IsEnabled.
                SetValue(ProcessorFrequencyProperty, value);
            }
        }

        /// <summary>
        /// graphics card title
        /// </summary>
        public string GraphicsCardTitle
        {
            get
            {
                return (string)GetValue(GraphicsCardTitleProperty);
            }
            set
            {
                SetValue(GraphicsCardTitleProperty, value);
            }
        }

        /// <summary>
        /// GraphicsCardFrequency
        /// </summary>
        public string GraphicsCardFrequency
        {
            get
            {
                return (string)GetValue(GraphicsCardFrequencyProperty);
            }
            set
            {
                // The graphics panel stays visible only while both this value and
                // GraphicsCardMemoryFrequency are non-zero.
                SetValue(GraphicsCardFrequencyProperty, value);
            }
        }

        /// <summary>
        /// GraphicsCardMemoryFrequency
        /// </summary>
        public string GraphicsCardMemoryFrequency
        {
            get
            {
                return (string)GetValue(GraphicsCardMemoryFrequencyProperty);
            }
            set
            {
                SetValue(GraphicsCardMemoryFrequencyProperty, value);
            }
        }
        #endregion Public Property

        #region Public Static
        /// <summary>
        /// Defaults to Eco. WPF calls the change callback only when the effective value changes, so
        /// a control left at its default never runs OnLevelChanged and gets no Eco style or
        /// description from this code.
        /// </summary>
        public static readonly DependencyProperty LevelProperty =
                DependencyProperty.Register("Level", typeof(QuickBoostLevels), typeof(SmartBoostSoftColorDescriptionToggleButton),
                                            new UIPropertyMetadata(QuickBoostLevels.Eco, OnLevelChanged));

        public static readonly DependencyProperty IsSelectedProperty =
                DependencyProperty.Register("IsSelected", typeof(bool), typeof(SmartBoostSoftColorDescriptionToggleButton), new UIPropertyMetadata(false));

        public static readonly DependencyProperty ProcessorTitleProperty =
                DependencyProperty.Register("ProcessorTitle", typeof(string), typeof(SmartBoostSoftColorDescriptionToggleButton),
                                            new UIPropertyMetadata(STR_TITLE_CPU, OnProcessorTitleChanged));

        /// <summary>
        /// Starts at the zero-frequency string, so a fresh control treats the CPU group as empty
        /// until a real value arrives.
        /// </summary>
        public static readonly DependencyProperty ProcessorFrequencyProperty =
                DependencyProperty.Register("ProcessorFrequency", typeof(string), typeof(SmartBoostSoftColorDescriptionToggleButton),
                                            new UIPropertyMetadata(STR_EMPTY_FREQUENCY, OnProcessorFrequencyChanged));

        public static readonly DependencyProperty GraphicsCardTitleProperty =
                DependencyProperty.Register("GraphicsCardTitle", typeof(string), typeof(SmartBoostSoftColorDescriptionToggleButton),
                                            new UIPropertyMetadata(STR_TITLE_GPU, OnGraphicsCardTitleChanged));

        public static readonly DependencyProperty GraphicsCardFrequencyProperty =
                DependencyProperty.Register("GraphicsCardFrequency", typeof(string), typeof(SmartBoostSoftColorDescriptionToggleButton),
                                            new UIPropertyMetadata(STR_EMPTY_FREQUENCY, OnGraphicsCardFrequencyChanged));


        public static readonly DependencyProperty GraphicsCardMemoryFrequencyProperty =
                        DependencyProperty.Register("GraphicsCardMemoryFrequency", typeof(string), typeof(SmartBoostSoftColorDescriptionToggleButton),
                                            new UIPropertyMetadata(STR_EMPTY_FREQUENCY, OnGraphicsCardMemoryFrequencyChanged));
        #endregion Public Static

        #region Private Method
        /// <summary>
        /// Sets the initial panel visibility from whatever text the readouts hold after
        /// InitializeComponent. The graphics result is discarded, and only whether the CPU panel is
        /// shown decides IsEnabled. For example, a CPU readout of "0.00 MHz" hides the CPU panel
        /// and disables the control even when the GPU values are non-zero.
        /// </summary>
        private void InitUserControl()
        {
            bool bEnable = false;

            ShowGraphicsCardStackPanel();
            bEnable = ShowCpuStackPanel();

            EnableBoostLevelToggleButton(bEnable);
        }

        private void InitUserControlEventHandlers()
        {
            // The description stays collapsed except while the mouse is over the control.
            // Collapsed also gives it no layout space in the meantime.
            descriptionTextBlock.Visibility = Visibility.Collapsed;

            this.MouseEnter += this.SmartBoostSoftColorDescriptionToggleButton_MouseEnter;
            this.MouseLeave += this.SmartBoostSoftColorDescriptionToggleButton_MouseLeave;
        }

        private void EnableBoostLevelToggleButton(bool bEnable)
        {
            // Sets IsEnabled on the whole UserControl, and WPF passes a disabled state down to
            // every child, including the toggle button.
            this.IsEnabled = bEnable;
        }

        /// <summary>
        /// Hides the graphics panel when CheckGraphicsCardGroup reports it empty, and returns true
        /// only when the panel is shown. Hidden rather than Collapsed keeps the panel's layout
        /// space, so the surrounding layout does not shift.
        /// </summary>
        private bool ShowGraphicsCardStackPanel()
        {
            bool bResult = CheckGraphicsCardGroup();

            if (bResult)
            {
                graphicsCardStackPanel.Visibility = Visibility.Hidden;
            }
            else
            {
                graphicsCardStackPanel.Visibility = Visibility.Visible;
            }
            return !bResult;
        }

        /// <summary>
        /// Same as ShowGraphicsCardStackPanel for the CPU panel. Only InitUserControl uses its
        /// return value.
        /// </summary>
        private bool ShowCpuStackPanel()
        {
            bool bResult = CheckProcessorGroup();

            if (bResult)
            {
                cpuStackPanel.Visibility = Visibility.Hidden;
            }
            else
            {
                cpuStackPanel.Visibility = Visibility.Visible;
            }
            return !bResult;
        }
        #endregion Private Method

        #region Event Handler
        /// <summary>
        /// By the time Click is routed here, the toggle button has already flipped IsChecked. If it
        /// is now false, the user clicked a button that was already checked, so the check is put
        /// back and no Click is raised, which makes the button select-only. Setting Handled stops
        /// the routed event here, so outer elements see only this control's own Click.
        /// </summary>
        private void boostLevelToggleButton_Click(object sender, RoutedEventArgs e)
        {
            // already checked it
            e.Handled = true;
            // A null IsChecked does not match == false, so a three-state null value falls through
            // and raises Click.
            if (boostLevelToggleButton.IsChecked == false)
            {
                boostLevelToggleButton.IsChecked = true;
                return;
            }

            if (this.Click != null)
            {
                this.Click(this, e);
            }
        }

        /// <summary>
        /// Shows the level description only while the pointer is over the control.
        /// </summary>
        private void SmartBoostSoftColorDescriptionToggleButton_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            descriptionTextBlock.Visibility = Visibility.Visible;
        }

        private void SmartBoostSoftColorDescriptionToggleButton_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            descriptionTextBlock.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Returns true when the CPU group should be treated as empty: the readout text is null,
        /// empty, whitespace or the zero-frequency string. A value such as "3600.00 MHz" gives
        /// false. It reads the text block, not the property, so it reflects whatever was last
        /// written there.
        /// </summary>
        private bool CheckProcessorGroup()
        {
            bool bResult = true;

            if (string.IsNullOrEmpty(cpuFrequencyTextBlock.Text))
            {
                return bResult;
            }

            if (string.IsNullOrWhiteSpace(cpuFrequencyTextBlock.Text))
            {
                return bResult;
            }

            if (0 == string.Compare(cpuFrequencyTextBlock.Text, STR_EMPTY_FREQUENCY, true, CultureInfo.InvariantCulture))
            {
                return bResult;
            }

            bResult = false;

            return bResult;
        }

        /// <summary>
        /// Applies the CPU test to both the core and memory readouts, and the group counts as empty
        /// if either one fails. For example, core "1500.00 MHz" with memory "0.00 MHz" still
        /// returns true and hides the panel.
        /// </summary>
        private bool CheckGraphicsCardGroup()
        {
            bool bResult = true;

            if (string.IsNullOrEmpty(graphicsCardFrequencyTextBlock.Text))
            {
                return bResult;
            }

            if (string.IsNullOrWhiteSpace(graphicsCardFrequencyTextBlock.Text))
            {
                return bResult;
            }

            if (0 == string.Compare(graphicsCardFrequencyTextBlock.Text, STR_EMPTY_FREQUENCY, true, CultureInfo.InvariantCulture))// frequency is 0
            {
                return bResult;
            }

            if (string.IsNullOrEmpty(graphicsCardMemoryFrequencyTextBlock.Text))
            {
                return bResult;
            }

            if (string.IsNullOrWhiteSpace(graphicsCardMemoryFrequencyTextBlock.Text))
            {
                return bResult;
            }

            if (0 == string.Compare(graphicsCardMemoryFrequencyTextBlock.Text, STR_EMPTY_FREQUENCY, true, CultureInfo.InvariantCulture))// memory frequency is 0
            {
                return bResult;
            }

            bResult = false;

            return bResult;
        }

        /// <summary>
        /// Picks the toggle button's style for the level. TryFindResource returns null when the key
        /// is missing, which clears the style instead of throwing.
        /// </summary>
        private void ChangeLevel4ControlObjects(QuickBoostLevels newLevel)
        {
            try
            {
                switch (newLevel)
                {
                    case QuickBoostLevels.Eco:
                        this.boostLevelToggleButton.Style = (Style)this.TryFindResource("SmartBoostEcoModeToggleButtonStyle");
                        break;
                    case QuickBoostLevels.Boost:
                        this.boostLevelToggleButton.Style = (Style)this.TryFindResource("SmartBoostDefaultToggleButtonStyle");
                        break;
                    case QuickBoostLevels.Turbo:
                        this.boostLevelToggleButton.Style = (Style)this.TryFindResource("SmartBoostTurboToggleButtonStyle");
                        break;
                    default:
                        // Any other level, such as Unknown, is replaced by Boost. This assignment
                        // re-enters OnLevelChanged, which applies the Boost style and description.
                        // The outer call's description step then also lands in the default case,
                        // so both results agree.
                        this.Level = QuickBoostLevels.Boost;
                        break;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Rebinds the description text to a localized node that an XPath selects from the
        /// XmlDataProvider resource. FindResource throws when the key is missing, and the empty
        /// catch absorbs that. If the provider has not loaded a document yet, the method returns
        /// without binding. In both cases the description keeps its previous text.
        /// </summary>
        private void ChangeLevelDescription4ControlObjects(QuickBoostLevels newLevel)
        {
            System.Windows.Data.XmlDataProvider provider = null;
            System.Windows.Data.Binding bindingSource = null;

            try
            {
                provider = (XmlDataProvider)this.FindResource("languageXmlDataProvider");
                if (null == provider.Document)
                {
                    return;
                }

                // SetBinding replaces whatever binding the description text had, so the last level
                // applied decides which node is shown.
                bindingSource = new Binding();
                bindingSource.Source = provider;
                switch (newLevel)
                {
                    case QuickBoostLevels.Eco:
                        bindingSource.XPath = "EasyTune/SmartBoost/EcoModeDescription";
                        descriptionTextBlock.SetBinding(TextBlock.TextProperty, bindingSource);
                        break;
                    case QuickBoostLevels.Turbo:
                        bindingSource.XPath = "EasyTune/SmartBoost/TurboDescription";
                        descriptionTextBlock.SetBinding(TextBlock.TextProperty, bindingSource);
                        break;
                    // Boost, Unknown and any value not listed share the default description.
                    case QuickBoostLevels.Boost:
                    default:
                        bindingSource.XPath = "EasyTune/SmartBoost/DefaultDescription";
                        descriptionTextBlock.SetBinding(TextBlock.TextProperty, bindingSource);
                        break;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Falls back to the default CPU title for null or empty input. Whitespace is shown as
        /// given.
        /// </summary>
        private void ChangeProcessorTitle4ControlObjects(string newProcessorTitle)
        {
            string newTitle;

            if (!string.IsNullOrEmpty(newProcessorTitle))
            {
                newTitle = newProcessorTitle;
            }
            else
            {
                newTitle = STR_TITLE_CPU;
            }

            this.cpuTitleTextBlock.Text = newTitle;
        }

        /// <summary>
        /// Turns null or empty into the zero-frequency string, sets IsEnabled by comparing with
        /// that string, then writes the text and re-runs the CPU panel check. "3600.00 MHz" enables
        /// the control and shows the panel, while null becomes "0.00 MHz", which disables the
        /// control and hides the panel. A whitespace-only value is not equal to the zero string, so
        /// it enables the control while ShowCpuStackPanel still hides the panel.
        /// </summary>
        private void ChangeProcessorFrequency4ControlObjects(string newFrequency)
        {
            string newFrequencyString;

            if (!string.IsNullOrEmpty(newFrequency))
            {
                newFrequencyString = newFrequency;
            }
            else
            {
                newFrequencyString = STR_EMPTY_FREQUENCY;
            }

            if (0 == string.Compare(newFrequencyString, STR_EMPTY_FREQUENCY, true, CultureInfo.InvariantCulture))
            {
                EnableBoostLevelToggleButton(false);
            }
            else
            {
                EnableBoostLevelToggleButton(true);
            }
            // The text must be written before ShowCpuStackPanel, which reads the text block rather
            // than this argument.
            this.cpuFrequencyTextBlock.Text = newFrequencyString;
            ShowCpuStackPanel();
        }

        /// <summary>
        /// Falls back to the default graphics title for null or empty input.
        /// </summary>
        private void ChangeGraphicsCardTitle4ControlObjects(string newGraphicsCardTitle)
        {
            string newTitle;

            if (!string.IsNullOrEmpty(newGraphicsCardTitle))
            {
                newTitle = newGraphicsCardTitle;
            }
            else
            {
                newTitle = STR_TITLE_GPU;
            }

            this.graphicsCardTitleTextBlock.Text = newTitle;
        }

        /// <summary>
        /// Unlike the CPU path, this leaves IsEnabled unchanged, and only the panel's visibility
        /// follows the GPU values.
        /// </summary>
        private void ChangeGraphicsCardFrequency4ControlObjects(string newFrequency)
        {
            string newFrequencyString;

            if (!string.IsNullOrEmpty(newFrequency))
            {
                newFrequencyString = newFrequency;
            }
            else
            {
                newFrequencyString = STR_EMPTY_FREQUENCY;
            }

            this.graphicsCardFrequencyTextBlock.Text = newFrequencyString;
            // Written first for the same reason as the CPU readout: the group check reads the text
            // blocks.
            ShowGraphicsCardStackPanel();
        }

        /// <summary>
        /// Shares a panel with the core frequency, so a change here re-checks both readouts
        /// together.
        /// </summary>
        private void ChangeGraphicsCardMemoryFrequency4ControlObjects(string newFrequency)
        {
            string newFrequencyString;

            if (!string.IsNullOrEmpty(newFrequency))
            {
                newFrequencyString = newFrequency;
            }
            else
            {
                newFrequencyString = STR_EMPTY_FREQUENCY;
            }

            this.graphicsCardMemoryFrequencyTextBlock.Text = newFrequencyString;
            ShowGraphicsCardStackPanel();
        }
        #endregion Event Handler

        #region Static Method
        /// <summary>
        /// Applies the style first and then the description for the new level. The unboxing cast
        /// and both steps sit inside an empty catch, so a failure leaves the style or description
        /// as it was and reports no error.
        /// </summary>
        private static void OnLevelChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            SmartBoostSoftColorDescriptionToggleButton isntance = obj as SmartBoostSoftColorDescriptionToggleButton;
            if (null == isntance)
            {
                return;
            }

            try
            {
                QuickBoostLevels newLevel = QuickBoostLevels.Unknown;
                newLevel = (QuickBoostLevels)args.NewValue;

                isntance.ChangeLevel4ControlObjects(newLevel);
                isntance.ChangeLevelDescription4ControlObjects(newLevel);
            }
            catch
            {
            }
        }

        /// <summary>
        /// The as cast turns a null or non-string value into null, which the instance method maps
        /// to the default CPU title.
        /// </summary>
        private static void OnProcessorTitleChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            SmartBoostSoftColorDescriptionToggleButton isntance = obj as SmartBoostSoftColorDescriptionToggleButton;
            if (null == isntance)
            {
                return;
            }

            try
            {
                string newTitle = string.Empty;
                newTitle = args.NewValue as string;
                isntance.ChangeProcessorTitle4ControlObjects(newTitle);
            }
            catch
            {
            }
        }

        /// <summary>
        /// A null or non-string value reaches the instance method as null and is shown as the
        /// zero-frequency string, which disables the control.
        /// </summary>
        private static void OnProcessorFrequencyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            SmartBoostSoftColorDescriptionToggleButton isntance = obj as SmartBoostSoftColorDescriptionToggleButton;
            if (null == isntance)
            {
                return;
            }

            try
            {
                string newValue = string.Empty;
                newValue = args.NewValue as string;
                isntance.ChangeProcessorFrequency4ControlObjects(newValue);
            }
            catch
            {
            }
        }

        /// <summary>
        /// A null or non-string value becomes null and is shown as the default graphics title.
        /// </summary>
        private static void OnGraphicsCardTitleChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            SmartBoostSoftColorDescriptionToggleButton isntance = obj as SmartBoostSoftColorDescriptionToggleButton;
            if (null == isntance)
            {
                return;
            }

            try
            {
                string newTitle = string.Empty;
                newTitle = args.NewValue as string;
                isntance.ChangeGraphicsCardTitle4ControlObjects(newTitle);
            }
            catch
            {
            }

        }

        /// <summary>
        /// A null or non-string value becomes the zero-frequency string, which hides the graphics
        /// panel.
        /// </summary>
        private static void OnGraphicsCardFrequencyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            SmartBoostSoftColorDescriptionToggleButton isntance = obj as SmartBoostSoftColorDescriptionToggleButton;
            if (null == isntance)
            {
                return;
            }

            try
            {
                string newValue = string.Empty;
                newValue = args.NewValue as string;
                isntance.ChangeGraphicsCardFrequency4ControlObjects(newValue);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Same as the core frequency callback. A zero or missing memory value alone is enough to
        /// hide the graphics panel.
        /// </summary>
        private static void OnGraphicsCardMemoryFrequencyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            SmartBoostSoftColorDescriptionToggleButton isntance = obj as SmartBoostSoftColorDescriptionToggleButton;
            if (null == isntance)
            {
                return;
            }

            try
            {
                string newValue = string.Empty;
                newValue = args.NewValue as string;
                isntance.ChangeGraphicsCardMemoryFrequency4ControlObjects(newValue);
            }
            catch
            {
            }
        }
        #endregion Static Method
    }
}
#pragma warning restore 1591
