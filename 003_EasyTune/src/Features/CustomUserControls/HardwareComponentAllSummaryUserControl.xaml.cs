/*
 * Shows a list of hardware items together with a visual chosen by one of four emphasis categories.
 * Setting Category runs OnCategoryChanged, which passes the new value to
 * ChangeCategory4ControlObjects. That method looks up a canvas resource by name and puts it into
 * categoryVisualBrush. Setting ItemsSource runs OnItemsSourcePropertyChanged, which moves the
 * collection-change subscription from the old collection to the new one and hands the new
 * collection to dataListView. Both paths discard any exception raised on the way.
 */
namespace EasyTune.Features.CustomUserControls
{
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;

    using Norrano.EasyTune.Common;

    /// <summary>
    /// Interaction logic for HardwareComponentAllSummaryUserControl.xaml
    /// </summary>
    public partial class HardwareComponentAllSummaryUserControl : UserControl
    {
        /// <summary>
        /// Defaults to Clock. WPF runs OnCategoryChanged only when the value actually changes, so a
        /// control that is left at Clock, or set to Clock, never has its brush set by this code.
        /// </summary>
        public static readonly DependencyProperty CategoryProperty =
        DependencyProperty.Register("Category", typeof(HardwareComponentEmphasisCategories), typeof(HardwareComponentAllSummaryUserControl), new UIPropertyMetadata(HardwareComponentEmphasisCategories.Clock, new PropertyChangedCallback(OnCategoryChanged)));

        /// <summary>
        /// The metadata gives no default, so ItemsSource starts as null. The first non-null
        /// assignment therefore reaches OnItemsSourcePropertyChanged with an old value of null.
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(
            "ItemsSource",
            typeof(IEnumerable),
            typeof(HardwareComponentAllSummaryUserControl),
            new PropertyMetadata(OnItemsSourcePropertyChanged));

        public HardwareComponentAllSummaryUserControl()
        {
            InitializeComponent();
        }

        /// <summary>Gets or sets whether this control should display Frequency, Voltage, Temperature, or Fan speed.</summary>
        /// <value>The category.</value>
        public HardwareComponentEmphasisCategories Category
        {
            get { return (HardwareComponentEmphasisCategories)this.GetValue(CategoryProperty); }
            set { this.SetValue(CategoryProperty, value); }
        }

        /// <summary>Gets or sets items to show.</summary>
        /// <value>Gets or sets items to show.</value>
        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)this.GetValue(ItemsSourceProperty); }
            set { this.SetValue(ItemsSourceProperty, value); }
        }

        /// <summary>
        /// Static entry point required by the metadata; it forwards the change to the instance and
        /// ignores senders of any other type.
        /// </summary>
        private static void OnItemsSourcePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            HardwareComponentAllSummaryUserControl control = sender as HardwareComponentAllSummaryUserControl;
            if (control == null)
            {
                return;
            }

            control.OnItemsSourceChanged((IEnumerable)e.OldValue, (IEnumerable)e.NewValue);
        }

        /// <summary>
        /// Unsubscribes from the previous collection before subscribing to the new one, so a
        /// replaced collection keeps no handler pointing at this control. Sequences that do not
        /// raise change notifications, such as arrays, skip both steps but are still shown.
        /// </summary>
        private void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
        {
            INotifyCollectionChanged notifyOldValue = oldValue as INotifyCollectionChanged;
            if (notifyOldValue != null)
            {
                notifyOldValue.CollectionChanged -= newValueINotifyCollectionChanged_CollectionChanged;
            }

            INotifyCollectionChanged notifyNewValue = newValue as INotifyCollectionChanged;
            if (notifyNewValue != null)
            {
                notifyNewValue.CollectionChanged += newValueINotifyCollectionChanged_CollectionChanged;
            }

            // The list view receives the same collection object, so assigning null empties the
            // list.
            this.dataListView.ItemsSource = newValue;
        }

        private void newValueINotifyCollectionChanged_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
        }

        /// <summary>
        /// Change widget's content in DesignMode
        /// </summary>
        /// <returns>true is in design mode. false not is in design mode</returns>
        private bool ShowContentInDesignMode()
        {
            // Returns false outside the designer; in design mode it returns true after the
            // category switch.
            bool result = false;

            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                return result;
            }

            result = true;

            switch (this.Category)
            {
                case HardwareComponentEmphasisCategories.Clock:
                    break;
                case HardwareComponentEmphasisCategories.Voltage:
                    break;
                case HardwareComponentEmphasisCategories.Temperature:
                    break;
                case HardwareComponentEmphasisCategories.FanSpeed:
                    break;
                default:
                    break;
            }

            return result;
        }

        /// <summary>
        /// Maps each of the four known categories to a named canvas resource. TryFindResource
        /// returns null for a missing key, so the brush then shows nothing instead of throwing.
        /// </summary>
        private void ChangeCategory4ControlObjects(HardwareComponentEmphasisCategories newCategory)
        {
            try
            {
                switch (newCategory)
                {
                    case HardwareComponentEmphasisCategories.Clock:
                        this.categoryVisualBrush.Visual = (Visual)this.TryFindResource("CategoryFrequencyCanvas");
                        break;
                    case HardwareComponentEmphasisCategories.Voltage:
                        this.categoryVisualBrush.Visual = (Visual)this.TryFindResource("CategoryVoltageCanvas");
                        break;
                    case HardwareComponentEmphasisCategories.Temperature:
                        this.categoryVisualBrush.Visual = (Visual)this.TryFindResource("CategoryTemperatureCanvas");
                        break;
                    case HardwareComponentEmphasisCategories.FanSpeed:
                        this.categoryVisualBrush.Visual = (Visual)this.TryFindResource("CategoryFanCanvas");
                        break;
                    default:
                        // An undefined value, such as (HardwareComponentEmphasisCategories)99,
                        // lands here. Assigning Clock changes the property, so OnCategoryChanged
                        // runs again and re-enters this method with Clock, which loads
                        // CategoryFrequencyCanvas.
                        this.Category = HardwareComponentEmphasisCategories.Clock;
                        break;
                }
                this.ShowContentInDesignMode();
            }
            catch
            {
            }
        }

        private static void OnCategoryChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            HardwareComponentAllSummaryUserControl control = obj as HardwareComponentAllSummaryUserControl;
            if (control == null)
            {
                return;
            }
            try
            {
                HardwareComponentEmphasisCategories newCategory = HardwareComponentEmphasisCategories.Clock;
                // WPF accepts only values of the registered enum type for this property, so this
                // cast succeeds for any value that reaches the callback.
                newCategory = (HardwareComponentEmphasisCategories)args.NewValue;
                control.ChangeCategory4ControlObjects(newCategory);
            }
            catch
            {
            }
        }
    }
}
