/*
 * Shows one hardware component as a tile: a category icon painted through a VisualBrush, a caption
 * and an emphasized value. Each dependency property has a static change callback that checks the
 * sender's type and passes the new value to an instance method, which updates the named elements.
 * Category picks a canvas resource for the icon. Caption and emphasis fall back to "unknown" when
 * the new text is null, empty or whitespace. Inside the designer, ShowContentInDesignMode fills
 * the text with sample values for the current category; at runtime it changes nothing.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;



namespace EasyTune.Features.CustomUserControls
{
    /// <summary>
    /// Interaction logic for HardwareComponentSummaryUserControl.xaml
    /// </summary>
    public partial class HardwareComponentSummaryUserControl : UserControl
    {
        /// <summary>
        /// Default for Caption and ContentEmphasis, and the text shown when a new value is blank.
        /// </summary>
        private const string STR_UNKNOWN_TEXT = "unknown";

        public HardwareComponentSummaryUserControl()
        {
            InitializeComponent();

            // Runs with Category still at its Motherboard default; outside the designer it returns
            // false and changes nothing.
            this.ShowContentInDesignMode();
        }

        #region Public Properties
        /// <summary>
        /// WPF calls OnCategoryChanged only when the stored value differs, so a tile left at
        /// Motherboard never loads its icon through the callback.
        /// </summary>
        public static readonly DependencyProperty CategoryProperty =
            DependencyProperty.Register(name: "Category",
                                        propertyType: typeof(HardwareComponentCategories),
                                        ownerType: typeof(HardwareComponentSummaryUserControl),
                                        typeMetadata: new UIPropertyMetadata(HardwareComponentCategories.Motherboard, OnCategoryChanged));
        public HardwareComponentCategories Category
        {
            get { return (HardwareComponentCategories)this.GetValue(CategoryProperty); }
            set { this.SetValue(CategoryProperty, value); }
        }

        /// <summary>
        /// The default "unknown" is only stored: the callback does not run for a default, so the
        /// text block keeps its XAML text until a different value is assigned.
        /// </summary>
        public static readonly DependencyProperty CaptionProperty =
            DependencyProperty.Register(name: "Caption",
                                        propertyType: typeof(String),
                                        ownerType: typeof(HardwareComponentSummaryUserControl),
                                        typeMetadata: new UIPropertyMetadata(STR_UNKNOWN_TEXT, OnCaptionChanged));
        public String Caption
        {
            get { return (String)this.GetValue(CaptionProperty); }
            set { this.SetValue(CaptionProperty, value); }
        }

        public static readonly DependencyProperty ContentEmphasisProperty =
            DependencyProperty.Register(name: "ContentEmphasis",
                                        propertyType: typeof(String),
                                        ownerType: typeof(HardwareComponentSummaryUserControl),
                                        typeMetadata: new UIPropertyMetadata(STR_UNKNOWN_TEXT, OnContentEmphasisChanged));
        public String ContentEmphasis
        {
            get { return (String)this.GetValue(ContentEmphasisProperty); }
            set { this.SetValue(ContentEmphasisProperty, value); }
        }
        #endregion Public Properties

        #region Private Static Callback Methods
        private static void OnCategoryChanged(DependencyObject obj,
                                              DependencyPropertyChangedEventArgs args)
        {
            HardwareComponentSummaryUserControl hardwareComponentSummaryUserControl = obj as HardwareComponentSummaryUserControl;
            // Returns early for any sender that is not this control.
            if (hardwareComponentSummaryUserControl is null)
            {
                return;
            }

            try
            {
                HardwareComponentCategories category = HardwareComponentCategories.Motherboard;
                // Any exception from the cast or the icon swap is discarded; Category is already
                // stored and keeps its new value.
                category = (HardwareComponentCategories)(args.NewValue);

                hardwareComponentSummaryUserControl.ChangeCategory4ControlObjects(newCategory: category);
            }
            catch
            {
            }
        }

        private static void OnCaptionChanged(DependencyObject obj,
                                             DependencyPropertyChangedEventArgs args)
        {
            HardwareComponentSummaryUserControl hardwareComponentSummaryUserControl = obj as HardwareComponentSummaryUserControl;
            if (hardwareComponentSummaryUserControl is null)
            {
                return;
            }

            try
            {
                string caption = String.Empty;
                // 'as' yields null for a non-string value, which ChangeCaption4ControlObjects
                // turns into "unknown".
                caption = args.NewValue as String;

                hardwareComponentSummaryUserControl.ChangeCaption4ControlObjects(newCaption: caption);
            }
            catch
            {
            }
        }

        private static void OnContentEmphasisChanged(DependencyObject obj,
                                                     DependencyPropertyChangedEventArgs args)
        {
            HardwareComponentSummaryUserControl hardwareComponentSummaryUserControl = obj as HardwareComponentSummaryUserControl;
            if (hardwareComponentSummaryUserControl is null)
            {
                return;
            }

            try
            {
                string contentEmphasis = String.Empty;
                contentEmphasis = args.NewValue as String;

                hardwareComponentSummaryUserControl.ChangeContentEmphasis4ControlObjects(newContentEmphasis: contentEmphasis);
            }
            catch
            {
            }
        }
        #endregion Private Static Callback Methods

        #region Private Methods
        private bool ShowContentInDesignMode()
        {
            bool isInDesignMode = false;

            // Outside the designer this returns false before any text is touched.
            if (System.ComponentModel.DesignerProperties.GetIsInDesignMode(element: this) is false)
            {
                return isInDesignMode;
            }
            else
            {
                isInDesignMode = true;
            }

            // Motherboard and any unlisted value share the last branch.
            switch (this.Category)
            {
                case HardwareComponentCategories.Processor:
                    this.captionTextBlock.Text = "Intel Core i5 4670K";
                    this.contentEmphasisTextBlock.Text = $"3591.00 MHz";
                    break;
                case HardwareComponentCategories.Memory:
                    this.captionTextBlock.Text = "Kingston";
                    this.contentEmphasisTextBlock.Text = $"1333.33 MHz";
                    break;
                case HardwareComponentCategories.GraphicsCard:
                    this.captionTextBlock.Text = "NVIDIA GeForce GTX TITAN";
                    this.contentEmphasisTextBlock.Text = $"324 MHz";
                    break;
                case HardwareComponentCategories.IntegratedGraphics:
                    this.captionTextBlock.Text = "Intel(R) HD Graphics 4600";
                    this.contentEmphasisTextBlock.Text = $"598 MHz";
                    break;
                case HardwareComponentCategories.Motherboard:
                default:
                    this.captionTextBlock.Text = "Z87X-OC Force-CF";
                    this.contentEmphasisTextBlock.Text = "BIOS: F10c";
                    break;
            }

            // In the designer this returns true whatever the category.
            return isInDesignMode;
        }

        private void ChangeCategory4ControlObjects(HardwareComponentCategories newCategory)
        {
            try
            {
                switch (newCategory)
                {
                    case HardwareComponentCategories.Motherboard:
                        // TryFindResource returns null for a missing key, and the cast lets null
                        // through, which leaves the brush without a visual and the icon blank.
                        this.categoryVisualBrush.Visual = (Visual)this.TryFindResource(resourceKey: "CategoryMotherboard2Canvas");
                        break;
                    case HardwareComponentCategories.Processor:
                        this.categoryVisualBrush.Visual = (Visual)this.TryFindResource(resourceKey: "CategoryProcessor2Canvas");
                        break;
                    case HardwareComponentCategories.Memory:
                        this.categoryVisualBrush.Visual = (Visual)this.TryFindResource(resourceKey: "CategoryMemory2Canvas");
                        break;
                    case HardwareComponentCategories.GraphicsCard:
                        this.categoryVisualBrush.Visual = (Visual)this.TryFindResource(resourceKey: "CategoryGraphics2Canvas");
                        break;
                    case HardwareComponentCategories.IntegratedGraphics:
                        this.categoryVisualBrush.Visual = (Visual)this.TryFindResource(resourceKey: "CategoryIntegratedGraphicsCanvas");
                        break;
                    default:
                        // An out-of-range value such as (HardwareComponentCategories)99 is
                        // replaced by Motherboard. That differs from 99, so OnCategoryChanged runs
                        // again and loads CategoryMotherboard2Canvas.
                        this.Category = HardwareComponentCategories.Motherboard;
                        break;
                }

                // Refreshes the designer sample text for the new category; at runtime it has no
                // effect.
                this.ShowContentInDesignMode();
            }
            catch
            {
            }
        }

        private void ChangeCaption4ControlObjects(string newCaption)
        {
            // IsNullOrWhiteSpace also covers null and empty: "   " shows "unknown", while "CPU" is
            // shown as given.
            this.captionTextBlock.Text = !String.IsNullOrEmpty(value: newCaption) && !String.IsNullOrWhiteSpace(value: newCaption) ? newCaption : STR_UNKNOWN_TEXT;
        }

        private void ChangeContentEmphasis4ControlObjects(string newContentEmphasis)
        {
            // Same rule as the caption: null, "" or only whitespace shows "unknown".
            this.contentEmphasisTextBlock.Text = !String.IsNullOrEmpty(value: newContentEmphasis) && !String.IsNullOrWhiteSpace(value: newContentEmphasis) ? newContentEmphasis : STR_UNKNOWN_TEXT;
        }
        #endregion Private Methods
    }
}
