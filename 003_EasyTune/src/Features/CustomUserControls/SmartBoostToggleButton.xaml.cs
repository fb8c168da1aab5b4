/*
 * A WPF user control that shows a boost-level toggle button beside a CPU block and a GPU/memory
 * block of frequency texts, and passes toggle clicks on through its own Click event. Every
 * dependency property except IsSelected has a change callback. That callback copies the new value,
 * or a default when it is null or empty, into a named text block; for Level it picks a toggle
 * style from resources instead. After any frequency text is written, the visibility of the
 * matching block is checked again: a block is collapsed while its text is blank or equals the
 * "0.00 MHz" placeholder. The CPU frequency alone decides IsEnabled for the whole control, both at
 * construction and on each later change. Change callbacks fire only when a value changes, so the
 * first layout reflects what the text blocks held when the constructor ran.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Norrano.EasyTune.Common.Overclock.QuickBoost;



namespace EasyTune.Features.CustomUserControls
{
    #region Using Directives


    #endregion



    /// <summary>
    /// SmartBoostToggleButton.xaml 的互動邏輯
    /// </summary>
    public partial class SmartBoostToggleButton : UserControl
    {
        #region Constants

        /// <summary>
        /// Placeholder meaning "no reading". It is the default of all three frequency properties,
        /// and it is the text that hides a block or disables the control. It is compared ignoring
        /// case, so "0.00 mhz" counts as well.
        /// </summary>
        private const string STR_EMPTY_FREQUENCY = "0.00 MHz";
        /// <summary>
        /// Fallback titles, written when a title property is set to null or an empty string; they
        /// are also the properties' defaults.
        /// </summary>
        private const string STR_TITLE_CPU       = "CPU";
        private const string STR_TITLE_GPU       = "GPU/DDR";

        #endregion /// COnstants



        #region Events

        /// <summary>
        /// Raised by boostLevelToggleButton_Click with the inner toggle's routed args, only when a
        /// click leaves that toggle checked. It is a plain CLR event, so it does not bubble.
        /// </summary>
        public event RoutedEventHandler Click;

        #endregion /// Events



        #region Properties

        /// <summary>
        /// The default is Eco. WPF calls OnLevelChanged only when the value actually changes, so
        /// the default alone never makes this code assign a toggle style; no style is set from code
        /// until Level first changes.
        /// </summary>
        public static readonly DependencyProperty LevelProperty = DependencyProperty.Register("Level", typeof(QuickBoostLevels),
                                                                                             typeof(SmartBoostToggleButton),
                                new UIPropertyMetadata(QuickBoostLevels.Eco, new PropertyChangedCallback(OnLevelChanged)));

        public QuickBoostLevels Level
        {
            get { return (QuickBoostLevels)GetValue(LevelProperty); }
            set { SetValue(LevelProperty, value); }
        }
        

        /// <summary>
        /// Has no change callback, so setting it runs no code in this class.
        /// </summary>
        public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register("IsSelected", typeof(bool),
                                                                                              typeof(SmartBoostToggleButton),
                                                             new UIPropertyMetadata(false));

        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }


        /// <summary>
        /// Null or empty shows "CPU" in the title text block, while the property itself keeps the
        /// null or empty value, so the display and the property can differ.
        /// </summary>
        public static readonly DependencyProperty ProcessorTitleProperty = DependencyProperty.Register("ProcessorTitle", typeof(string),
                                                                                                       typeof(SmartBoostToggleButton),
                                                                              new UIPropertyMetadata(STR_TITLE_CPU, new PropertyChangedCallback(OnProcessorTitleChanged)));
        public string ProcessorTitle
        {
            get { return (string)GetValue(ProcessorTitleProperty); }
            set { SetValue(ProcessorTitleProperty, value); }
        }


        /// <summary>
        /// Drives both the CPU text and IsEnabled of the whole control.
        /// </summary>
        public static readonly DependencyProperty ProcessorFrequencyProperty = DependencyProperty.Register("ProcessorFrequency", typeof(string),
                                                                                                            typeof(SmartBoostToggleButton),
                                                                                                            new UIPropertyMetadata(STR_EMPTY_FREQUENCY, new PropertyChangedCallback(OnProcessorFrequencyChanged)));

        public string ProcessorFrequency
        {
            get { return (string)GetValue(ProcessorFrequencyProperty); }
            set { SetValue(ProcessorFrequencyProperty, value); }
        }


        /// <summary>
        /// As with ProcessorTitle, null or empty shows "GPU/DDR" while the property keeps its own
        /// value.
        /// </summary>
        public static readonly DependencyProperty GraphicsCardTitleProperty = DependencyProperty.Register("GraphicsCardTitle", typeof(string),
                                                                                                          typeof(SmartBoostToggleButton),
                                                                                                          new UIPropertyMetadata(STR_TITLE_GPU, new PropertyChangedCallback(OnGraphicsCardTitleChanged)));

        public string GraphicsCardTitle
        {
            get { return (string)GetValue(GraphicsCardTitleProperty); }
            set { SetValue(GraphicsCardTitleProperty, value); }
        }


        /// <summary>
        /// Together with GraphicsCardMemoryFrequency, decides whether the GPU block is visible; it
        /// never changes IsEnabled.
        /// </summary>
        public static readonly DependencyProperty GraphicsCardFrequencyProperty = DependencyProperty.Register("GraphicsCardFrequency", typeof(string),
                                                                                                               typeof(SmartBoostToggleButton),
                                                                                                               new UIPropertyMetadata(STR_EMPTY_FREQUENCY, new PropertyChangedCallback(OnGraphicsCardFrequencyChanged)));


        public string GraphicsCardFrequency
        {
            get { return (string)GetValue(GraphicsCardFrequencyProperty); }
            set { SetValue(GraphicsCardFrequencyProperty, value); }
        }


        /// <summary>
        /// The GPU block is shown only while this property and GraphicsCardFrequency both hold a
        /// real reading.
        /// </summary>
        public static readonly DependencyProperty GraphicsCardMemoryFrequencyProperty = DependencyProperty.Register("GraphicsCardMemoryFrequency", typeof(string),
                                                                                                                     typeof(SmartBoostToggleButton),
                                                                                                                     new UIPropertyMetadata(STR_EMPTY_FREQUENCY, new PropertyChangedCallback(OnGraphicsCardMemoryFrequencyChanged)));

        public string GraphicsCardMemoryFrequency
        {
            get { return (string)GetValue(GraphicsCardMemoryFrequencyProperty); }
            set { SetValue(GraphicsCardMemoryFrequencyProperty, value); }
        }

        #endregion /// Properties



        #region Constructors

        public SmartBoostToggleButton()
        {
            this.InitializeComponent();
            // Makes the control itself the binding source for its own XAML content.
            this.DataContext = this;

            // While UIUIUI designed,
            // Change UI should be handled!
            // All about property - background & foreground

            this.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 125, 125, 125));

            // Add - for RD UI
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                // In the designer the hardware checks are skipped, so the blocks keep their XAML
                // visibility and the control stays enabled.
                return;
            }

            // Special step for initialize user control!
            this.InitUserControl();
        }

        #endregion /// Constructors



        #region Methods

        /// <summary>
        /// Runs once, from the constructor, before values set in markup reach the callbacks, so it
        /// judges the text blocks as the XAML left them. Only the CPU result feeds IsEnabled; the
        /// GPU result affects visibility alone. Example: a blank CPU text collapses the CPU block
        /// and disables the whole control, whatever the GPU texts hold.
        /// </summary>
        private void InitUserControl()
        {
            bool bCanEnableBoostLevelToggleButton = false;
            
            // Check GPU group
            this.ShowGraphicsCardStackPanel();


            // Check CPU group
            bCanEnableBoostLevelToggleButton = this.ShowCpuStackPanel();

            // Check - should enable QuickBoost level toggle button or not!
            EnableBoostLevelToggleButton(bCanEnableBoostLevelToggleButton);
        }

        /// <summary>
        /// Sets IsEnabled on the whole UserControl, not only on boostLevelToggleButton. WPF carries
        /// a false value down to every child element.
        /// </summary>
        private void EnableBoostLevelToggleButton(bool bEnable)
        {
            this.IsEnabled = bEnable;
        }

        /// <summary>
        /// Returns true when the GPU block ends up visible, which happens only if both GPU
        /// frequency texts hold a reading.
        /// </summary>
        private bool ShowGraphicsCardStackPanel()
        {
            // Check GPU group
            bool shouldHideGraphicsCardStackPanel = this.CheckGraphicsCardGroup();

            if (shouldHideGraphicsCardStackPanel)
            {
                graphicsCardStackPanel.Visibility = Visibility.Collapsed;
            }
            else
            {
                graphicsCardStackPanel.Visibility = Visibility.Visible;
            }


            return !shouldHideGraphicsCardStackPanel;
        }

        /// <summary>
        /// Returns true when the CPU block ends up visible; InitUserControl uses this as the
        /// enabled state.
        /// </summary>
        private bool ShowCpuStackPanel()
        {
            bool shouldHideProcessorStackPanel = this.CheckProcessorGroup();

            if (shouldHideProcessorStackPanel)
            {
                cpuStackPanel.Visibility = Visibility.Collapsed;
            }
            else
            {
                cpuStackPanel.Visibility = Visibility.Visible;
            }


            return !shouldHideProcessorStackPanel;
        }

        /// <summary>
        /// WPF's ToggleButton flips IsChecked before it raises Click, so IsChecked here is the
        /// state after the click. Example: the toggle was checked, the click unchecks it, and this
        /// handler checks it again and returns without raising Click. If the toggle was unchecked,
        /// the click checks it and Click is raised. Handled is set first in both cases, so the
        /// inner routed Click stops here.
        /// </summary>
        private void boostLevelToggleButton_Click(object sender, RoutedEventArgs e)
        {
            e.Handled = true;

            // Only exactly false is reverted; an indeterminate null state falls through and raises
            // Click.
            if (boostLevelToggleButton.IsChecked == false)
            {
                boostLevelToggleButton.IsChecked = true;
                return;
            }


            if (Click != null)
            {
                Click(this, e);
            }
        }

        /// <summary>
        /// Returns true to mean "hide". It reads cpuFrequencyTextBlock.Text rather than the
        /// property, so it sees the text after the default has been substituted. Example: "3600.00
        /// MHz" gives false; "", "  " and "0.00 MHZ" give true.
        /// </summary>
        private bool CheckProcessorGroup()
        {
            bool retVal = true;

            #region Processor related

                // Suppose - hide Processor group -- by default!
                #region Processor Frequency

                if (string.IsNullOrEmpty(cpuFrequencyTextBlock.Text))
                {
                    return retVal;
                }

                // Catches whitespace-only text, which the empty check lets through.
                if (string.IsNullOrWhiteSpace(cpuFrequencyTextBlock.Text))
                {
                    return retVal;
                }

                // The comparison ignores case only; added spaces, as in "0.00 MHz ", do not match
                // and count as a reading.
                if (string.Compare(cpuFrequencyTextBlock.Text, STR_EMPTY_FREQUENCY, true, CultureInfo.InvariantCulture) == 0)
                {
                    return retVal;
                }

                #endregion /// Processor Frequency

            #endregion /// Processor related



            retVal = false;


            return retVal;
        }

        /// <summary>
        /// Returns true ("hide") as soon as either GPU text is blank or the placeholder; it reaches
        /// false only when both hold a reading. Example: a core text of "1800 MHz" with a memory
        /// text of "0.00 MHz" hides the whole GPU block.
        /// </summary>
        private bool CheckGraphicsCardGroup()
        {
            bool retVal = true;

            #region Graphics card related!

                #region Graphics card frequency

                    if (string.IsNullOrEmpty(graphicsCardFrequencyTextBlock.Text))
                    {
                        return retVal;
                    }

                    if (string.IsNullOrWhiteSpace(graphicsCardFrequencyTextBlock.Text))
                    {
                        return retVal;
                    }

                    if (string.Compare(graphicsCardFrequencyTextBlock.Text, STR_EMPTY_FREQUENCY, true, CultureInfo.InvariantCulture) == 0)
                    {
                        return retVal;
                    }

                #endregion /// Graphics card frequency

                #region Graphics card memory frequency

                    if (string.IsNullOrEmpty(graphicsCardMemoryFrequencyTextBlock.Text))
                    {
                        return retVal;
                    }

                    if (string.IsNullOrWhiteSpace(graphicsCardMemoryFrequencyTextBlock.Text))
                    {
                        return retVal;
                    }

                    if (string.Compare(graphicsCardMemoryFrequencyTextBlock.Text, STR_EMPTY_FREQUENCY, true, CultureInfo.InvariantCulture) == 0)
                    {
                        return retVal;
                    }

                #endregion /// Graphics card memory frequency


            #endregion /// Graphics card related!


            retVal = false;

            return retVal;
        }

        #region Change Level Related

        /// <summary>
        /// Maps the level to a style key through TryFindResource. That call returns null rather
        /// than throwing when the key is missing, and a null Style returns the toggle to its
        /// default look. A resource found under the key that is not a Style throws on the cast; the
        /// catch swallows it and the previous style stays. Super maps to the key that contains
        /// "Turbo".
        /// </summary>
        private void ChangeLevel4ControlObjects(QuickBoostLevels newLevel)
        {
            #region *************** Boost level toggle button style ***************

            try
            {
                switch (newLevel)
                {
                    case QuickBoostLevels.Eco:
                    {
                        boostLevelToggleButton.Style = (Style)this.TryFindResource("SmartBoostEcoModeToggleButtonStyle");
                    }
                    break;

                    case QuickBoostLevels.Default:
                    {
                        boostLevelToggleButton.Style = (Style)this.TryFindResource("SmartBoostDefaultToggleButtonStyle");
                    }
                    break;

                    case QuickBoostLevels.Super:
                    {
                        boostLevelToggleButton.Style = (Style)this.TryFindResource("SmartBoostTurboToggleButtonStyle");
                    }
                    break;

                    default:
                    {
                        // Any other level is replaced by Default. This set re-enters
                        // OnLevelChanged, which then applies the Default style.
                        Level = QuickBoostLevels.Default;
                    }
                    break;
                }
            }
            catch
            {

            }

            #endregion /// *************** Boost level toggle button style ***************

        }

        #endregion /// Change Level Related

        #region Change Processor Related

        /// <summary>
        /// Writes only the title text block; titles affect neither visibility nor the enabled
        /// state.
        /// </summary>
        private void ChangeProcessorTitle4ControlObjects(string newProcessorTitle)
        {
            #region *************** New + Default Title String ***************

            string newTitle = string.Empty;

            if (!string.IsNullOrEmpty(newProcessorTitle))
            {
                newTitle = newProcessorTitle;
            }
            else
            {
                newTitle = STR_TITLE_CPU;
            }

            #endregion /// *************** New + Default Title String ***************


            cpuTitleTextBlock.Text = newTitle;
        }

        /// <summary>
        /// Substitutes the placeholder for null or empty, sets IsEnabled according to whether the
        /// result is the placeholder, writes the text, then checks CPU block visibility again. The
        /// two checks differ: whitespace-only text such as "  " leaves the control enabled but
        /// collapses the CPU block, because only the visibility check looks at whitespace.
        /// </summary>
        private void ChangeProcessorFrequency4ControlObjects(string newFrequency)
        {
            #region *************** New + Default Frequency String ***************

            string newProcessorFrequency = string.Empty;

            if (!string.IsNullOrEmpty(newFrequency))
            {
                newProcessorFrequency = newFrequency;
            }
            else
            {
                newProcessorFrequency = STR_EMPTY_FREQUENCY;
            }

            if (string.Compare(newProcessorFrequency, STR_EMPTY_FREQUENCY, true, CultureInfo.InvariantCulture) == 0)
            {
                EnableBoostLevelToggleButton(false);
            }
            else
            {
                EnableBoostLevelToggleButton(true);
            }

            #endregion /// *************** New + Default Frequency String ***************


            // Must come before ShowCpuStackPanel, which reads the text block rather than the
            // argument.
            cpuFrequencyTextBlock.Text = newProcessorFrequency;

            // Check CPU group
            ShowCpuStackPanel();
        }

        #endregion /// Change Processor Related


        #region Change GPU Related

        /// <summary>
        /// Unlike the CPU path, this never touches IsEnabled; it only rewrites the text and checks
        /// GPU block visibility against both GPU texts.
        /// </summary>
        private void ChangeGraphicsCardFrequency4ControlObjects(string newFrequency)
        {
            #region *************** New + Default Frequency String ***************

            string newGPUFrequency = string.Empty;

            if (!string.IsNullOrEmpty(newFrequency))
            {
                newGPUFrequency = newFrequency;
            }
            else
            {
                newGPUFrequency = STR_EMPTY_FREQUENCY;
            }

            #endregion /// *************** New + Default Frequency String ***************


            // Written first, because ShowGraphicsCardStackPanel reads the text blocks.
            graphicsCardFrequencyTextBlock.Text = newGPUFrequency;

            // Check GPU group
            ShowGraphicsCardStackPanel();
        }

        private void ChangeGraphicsCardTitle4ControlObjects(string newGraphicsCardTitle)
        {
            #region *************** New + Default Title String ***************

            string newGPUTitle = string.Empty;

            if (!string.IsNullOrEmpty(newGraphicsCardTitle))
            {
                newGPUTitle = newGraphicsCardTitle;
            }
            else
            {
                newGPUTitle = STR_TITLE_GPU;
            }

            #endregion /// *************** New + Default Title String ***************


            graphicsCardTitleTextBlock.Text = newGPUTitle;
        }

        /// <summary>
        /// Same flow as the core frequency: a placeholder here hides the GPU block even when the
        /// core frequency holds a reading.
        /// </summary>
        private void ChangeGraphicsCardMemoryFrequency4ControlObjects(string newFrequency)
        {
            #region *************** New + Default Frequency String ***************

            string newGPUMemoryFrequency = string.Empty;

            if (!string.IsNullOrEmpty(newFrequency))
            {
                newGPUMemoryFrequency = newFrequency;
            }
            else
            {
                newGPUMemoryFrequency = STR_EMPTY_FREQUENCY;
            }

            #endregion /// *************** New + Default Frequency String ***************


            graphicsCardMemoryFrequencyTextBlock.Text = newGPUMemoryFrequency;

            // Check GPU group
            ShowGraphicsCardStackPanel();
        }

        #endregion /// Change GPU Related

        #endregion /// Methods



        #region Property Changed Event Handlers

        #region Level



        /// <summary>
        /// Static callback registered in LevelProperty's metadata; it recovers the instance from
        /// obj and ignores any other object. The catch swallows failures from the cast or the style
        /// change, so they do not reach the caller of SetValue.
        /// </summary>
        private static void OnLevelChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            SmartBoostToggleButton ctrl = obj as SmartBoostToggleButton;
            if (ctrl == null)
            {
                return;
            }


            try
            {
                QuickBoostLevels newLevel = default(QuickBoostLevels);
                newLevel = (QuickBoostLevels)args.NewValue;

                // Change related objects!
                ctrl.ChangeLevel4ControlObjects(newLevel);
            }
            catch
            {

            }
        }


        #endregion /// Level

        #region Processor Title & Frequency


        private static void OnProcessorTitleChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            SmartBoostToggleButton ctrl = obj as SmartBoostToggleButton;
            if (ctrl == null)
            {
                return;
            }


            try
            {
                string newTitle = string.Empty;
                // as string yields null for a null value, which the change method turns into the
                // default title.
                newTitle = args.NewValue as string;

                ctrl.ChangeProcessorTitle4ControlObjects(newTitle);
            }
            catch
            {

            }
        }


        private static void OnProcessorFrequencyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            SmartBoostToggleButton ctrl = obj as SmartBoostToggleButton;
            if (ctrl == null)
            {
                return;
            }


            try
            {
                string newFrequency = string.Empty;
                // A null value becomes the placeholder further on, which disables the control.
                newFrequency = args.NewValue as string;

                ctrl.ChangeProcessorFrequency4ControlObjects(newFrequency);
            }
            catch
            {

            }
        }

        #endregion /// Processor Title & Frequency


        #region Graphics Card Title & Frequency

        private static void OnGraphicsCardTitleChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            SmartBoostToggleButton ctrl = obj as SmartBoostToggleButton;
            if (ctrl == null)
            {
                return;
            }


            try
            {
                string newTitle = string.Empty;
                newTitle = args.NewValue as string;

                // Null becomes "GPU/DDR" in the change method.
                ctrl.ChangeGraphicsCardTitle4ControlObjects(newTitle);
            }
            catch
            {

            }
        }

        private static void OnGraphicsCardFrequencyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            SmartBoostToggleButton ctrl = obj as SmartBoostToggleButton;
            if (ctrl == null)
            {
                return;
            }


            try
            {
                string newFrequency = string.Empty;
                newFrequency = args.NewValue as string;

                // Null becomes the placeholder, which collapses the GPU block.
                ctrl.ChangeGraphicsCardFrequency4ControlObjects(newFrequency);
            }
            catch
            {

            }
        }

        private static void OnGraphicsCardMemoryFrequencyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            SmartBoostToggleButton ctrl = obj as SmartBoostToggleButton;
            if (ctrl == null)
            {
                return;
            }


            try
            {
                string newFrequency = string.Empty;
                newFrequency = args.NewValue as string;

                // Null becomes the placeholder, which collapses the GPU block even when the core
                // frequency holds a reading.
                ctrl.ChangeGraphicsCardMemoryFrequency4ControlObjects(newFrequency);
            }
            catch
            {

            }
        }

        #endregion /// Graphics Card Title & Frequency

        #endregion /// Property Changed Event Handlers


    }
}
