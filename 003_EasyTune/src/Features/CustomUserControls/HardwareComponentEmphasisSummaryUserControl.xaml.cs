/*
 * Shows one highlighted hardware reading as a tile: a category icon painted through a VisualBrush,
 * plus a title, value, unit, device id and an item list, all held in dependency properties so they
 * can be bound. Setting Category runs OnCategoryChanged, which passes the new value to
 * ChangeCategory4ControlObjects; that method looks up a canvas resource by key and makes it the
 * brush's visual. Setting ItemsSource moves a CollectionChanged subscription from the old
 * collection to the new one whenever either raises change notifications. The title, value, unit
 * and device id properties have no callbacks and only store what is bound to them.
 */
using Norrano.EasyTune.Common;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace EasyTune.Features.CustomUserControls
{
    public partial class HardwareComponentEmphasisSummaryUserControl : UserControl
    {
        #region Properties
        // Category and emphasis 
        public static readonly DependencyProperty CategoryProperty =
            DependencyProperty.Register("Category", typeof(HardwareComponentEmphasisCategories), typeof(HardwareComponentEmphasisSummaryUserControl),
            new UIPropertyMetadata(HardwareComponentEmphasisCategories.Clock,
                new PropertyChangedCallback(OnCategoryChanged)));

        public static readonly DependencyProperty EmphasisTitleProperty =
            DependencyProperty.Register("EmphasisTitle", typeof(string), typeof(HardwareComponentEmphasisSummaryUserControl),
            new PropertyMetadata(null));

        /// <summary>
        /// Defaults to 0.0, and no validation callback is registered, so any double, NaN included,
        /// is stored as given.
        /// </summary>
        public static readonly DependencyProperty EmphasisValueProperty =
            DependencyProperty.Register("EmphasisValue", typeof(double), typeof(HardwareComponentEmphasisSummaryUserControl),
            new PropertyMetadata(default(double)));

        public static readonly DependencyProperty EmphasisUnitProperty =
            DependencyProperty.Register("EmphasisUnit", typeof(string), typeof(HardwareComponentEmphasisSummaryUserControl),
            new PropertyMetadata(null));

        /// <summary>
        /// Registered with empty metadata, so the default is the ushort default, 0.
        /// </summary>
        public static readonly DependencyProperty EmphasisDeviceUUIDProperty =
            DependencyProperty.Register("EmphasisDeviceUUID", typeof(ushort), typeof(HardwareComponentEmphasisSummaryUserControl),
            new PropertyMetadata());

        /// <summary>
        /// No default is given, so the value starts as null; the first assignment of a collection
        /// reaches the callback with OldValue null.
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(HardwareComponentEmphasisSummaryUserControl),
                new PropertyMetadata(new PropertyChangedCallback(OnItemsSourcePropertyChanged)));
        #endregion Fields

        public HardwareComponentEmphasisSummaryUserControl() {
            this.InitializeComponent();
        }

        /// <summary>
        /// Gets or sets the display glyph of the category.
        /// </summary>
        public HardwareComponentEmphasisCategories Category {
            get { return (HardwareComponentEmphasisCategories)GetValue(CategoryProperty); }
            set { SetValue(CategoryProperty, value); }
        }

        /// <summary>
        /// Gets or sets the display title of the emphasis.
        /// </summary>
        public string EmphasisTitle {
            get { return (string)GetValue(EmphasisTitleProperty); }
            set { SetValue(EmphasisTitleProperty, value); }
        }

        public double EmphasisValue {
            get { return (double)GetValue(EmphasisValueProperty); }
            set { SetValue(EmphasisValueProperty, value); }
        }

        /// <summary>
        /// Gets or sets the display unit of the emphasis.
        /// </summary>
        public string EmphasisUnit {
            get { return (string)GetValue(EmphasisUnitProperty); }
            set { SetValue(EmphasisUnitProperty, value); }
        }

        public ushort EmphasisDeviceUUID {
            get { return (ushort)GetValue(EmphasisDeviceUUIDProperty); }
            set { SetValue(EmphasisDeviceUUIDProperty, value); }
        }

        // ItemsSource
        public IEnumerable ItemsSource {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }


        #region Methods
        /// <summary>
        /// WPF calls this static callback whenever ItemsSource changes on any owner; the 'as' check
        /// returns early for other types, and the work is passed to the instance method with both
        /// values cast back to IEnumerable.
        /// </summary>
        private static void OnItemsSourcePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e) {
            HardwareComponentEmphasisSummaryUserControl senderHardwareComponentEmphasisSummaryUserControl;
            senderHardwareComponentEmphasisSummaryUserControl = sender as HardwareComponentEmphasisSummaryUserControl;
            if (senderHardwareComponentEmphasisSummaryUserControl == null) {
                return;
            }

            senderHardwareComponentEmphasisSummaryUserControl.OnItemsSourceChanged((IEnumerable)e.OldValue, (IEnumerable)e.NewValue);
        }

        /// <summary>
        /// Detaches the handler from the old collection before attaching it to the new one, so only
        /// the current source holds this control's handler; a plain IEnumerable that does not raise
        /// notifications, such as an array, is accepted and simply not observed.
        /// </summary>
        private void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue) {
            var oldValueINotifyCollectionChanged = oldValue as INotifyCollectionChanged;
            if (oldValueINotifyCollectionChanged != null) {
                //no clue if this is the result of a bug, but old handlers do not get garbage collected.
                //this prevents an old view model from receiving notifications raised in a new one.
                //solution: remove all handlers for old collection
                oldValueINotifyCollectionChanged.CollectionChanged -= newValueINotifyCollectionChanged_CollectionChanged;

            }
            var newValueINotifyCollectionChanged = newValue as INotifyCollectionChanged;
            if (newValueINotifyCollectionChanged != null) {
                // WPF runs the change callback only when the stored reference actually changes, so
                // assigning the same collection again never reaches this line and the handler is
                // not attached twice.
                newValueINotifyCollectionChanged.CollectionChanged += newValueINotifyCollectionChanged_CollectionChanged;
            }

            this.dataListView.ItemsSource = newValue;

        }

        void newValueINotifyCollectionChanged_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
        }

        /// <summary>
        /// Show the frequency data if in working in design mode.
        /// </summary>
        /// <returns></returns>
        private bool ShowContentInDesignMode() {
            // Returns false at once outside the designer; inside it, every listed category leaves
            // showContent true, and the default branch also returns true.
            bool showContent = false;
            if (!DesignerProperties.GetIsInDesignMode(this)) {
                return showContent;
            }

            showContent = true;

            switch (this.Category) {
                case HardwareComponentEmphasisCategories.Clock:
                    break;
                case HardwareComponentEmphasisCategories.Voltage:
                    break;
                case HardwareComponentEmphasisCategories.Temperature:
                    break;
                case HardwareComponentEmphasisCategories.FanSpeed:
                    break;
                default:
                    return showContent;
            }
            return showContent;
        }

        /// <summary>
        /// Assign the visual of the category icon according to the category.
        /// </summary>
        /// <param name="newCategory"></param>
        private void ChangeCategory4ControlObjects(HardwareComponentEmphasisCategories newCategory) {
            // Add necessary control objects according to category.
            try {
                // Each known category maps to a canvas resource key; TryFindResource searches this
                // control's resources, then its ancestors' and the application's, and returns null
                // if the key is absent, which the cast lets through, leaving the brush with no
                // visual and the icon blank.
                switch (newCategory) {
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
                        // An out-of-range value, for example
                        // (HardwareComponentEmphasisCategories)99, is replaced by Clock; that
                        // SetValue raises OnCategoryChanged again with Clock, which loads
                        // CategoryFrequencyCanvas, so an unknown category ends up showing the
                        // clock icon.
                        this.Category = HardwareComponentEmphasisCategories.Clock;
                        break;
                }

                this.ShowContentInDesignMode();
            }
            catch {
            }

            return;
        }
        #endregion

        #region Event Handler
        /// <summary>
        /// WPF runs this after the new Category is stored and only when the value actually differs
        /// from the old one, so it does not run for the default Clock.
        /// </summary>
        private static void OnCategoryChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args) {
            HardwareComponentEmphasisSummaryUserControl control;

            control = obj as HardwareComponentEmphasisSummaryUserControl;
            if (control == null) {
                return;
            }

            try {
                HardwareComponentEmphasisCategories newCategory = HardwareComponentEmphasisCategories.Clock;

                // Any exception from the cast or the icon swap is caught and discarded; Category
                // has already been stored by then, so the property keeps its new value even if the
                // icon did not change.
                newCategory = (HardwareComponentEmphasisCategories)args.NewValue;
                control.ChangeCategory4ControlObjects(newCategory);
            }
            catch {
            }

            return;
        }
        #endregion Event Handler.
    }
}
