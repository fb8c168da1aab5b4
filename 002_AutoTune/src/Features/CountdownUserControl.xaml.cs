using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace AutoTune.Features
{
    /// <summary>
    /// Interaction logic for CountdownUserControl.xaml
    /// </summary>
    public partial class CountdownUserControl : UserControl
    {
        #region PRIVATE VARIABLES
        /// <summary>
        /// The m_countdown dispatcher timer
        /// </summary>
        private DispatcherTimer m_countdownDispatcherTimer;

        #endregion

        #region Events

        /// <summary>
        /// Occurs when [start button clicked].
        /// </summary>
        public event EventHandler StartButtonClicked;

        /// <summary>
        /// Occurs when [exit button clicked].
        /// </summary>
        public event EventHandler ExitButtonClicked;
        #endregion

        #region The SecondsLeft dependency property

        #region Dependency Property
        /// <summary>
        /// Identifies the DependencyProperty
        /// </summary>
        public static readonly DependencyProperty SecondsLeftProperty =
            DependencyProperty.Register
            (
                "SecondsLeft", // name
                typeof(double), // type
                typeof(CountdownUserControl), // owner type
                new PropertyMetadata(30d) // default
            );
        #endregion

        #region Wrapper Property
        /// <summary>
        /// Gets or sets the duration.
        /// </summary>
        /// <value>The duration.</value>
        public TimeSpan Duration { get; set; }

        /// <summary>
        /// Gets or sets the seconds left.
        /// </summary>
        /// <value>The seconds left.</value>
        public double SecondsLeft
        {
            get
            {
                return (double)GetValue(SecondsLeftProperty);
            }

            set
            {
                SetValue(SecondsLeftProperty, value);
            }

        }
        #endregion

        #endregion

        #region CONSTRUCTORS
        /// <summary>
        /// Initializes a new instance of the <see cref="CountdownUserControl" /> class.
        /// </summary>
        public CountdownUserControl()
        {
            InitializeComponent();

            // Taken from SecondsLeft's default of 30, because nothing has set it yet. Set Duration
            // before Loaded to change the countdown.
            Duration = TimeSpan.FromSeconds(SecondsLeft);

            Loaded += CountdownUserControl_Loaded;
            Unloaded += CountdownUserControl_Unloaded;
        }
        #endregion

        #region PUBLIC FUNCTIONS
        /// <summary>
        /// Enables the start button.
        /// </summary>
        /// <param name="bEnable">if set to <c>true</c> [b enable].</param>
        public void EnableStartButton(bool bEnable)
        {
            continueButton.IsEnabled = bEnable;
        }
        #endregion

        #region EVENTHANDLE FUNCTIONS
        /// <summary>
        /// Handles the Loaded event of the CountdownUserControl control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs" /> instance containing the event data.</param>
        private void CountdownUserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The timer is built only on the first Loaded. A later Loaded finds it non-null, so
            // SecondsLeft is not reset and the timer is not started again.
            if (m_countdownDispatcherTimer == null)
            {
                SecondsLeft = Duration.TotalSeconds;
                m_countdownDispatcherTimer = new DispatcherTimer();
                m_countdownDispatcherTimer.Tick += CountdownDispatcherTimer_Tick;
                m_countdownDispatcherTimer.Interval = System.TimeSpan.FromSeconds(1);
                m_countdownDispatcherTimer.Start();
            }
        }

        /// <summary>
        /// Handles the Unloaded event of the CountdownUserControl control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs" /> instance containing the event data.</param>
        private void CountdownUserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            if (m_countdownDispatcherTimer != null)
            {
                m_countdownDispatcherTimer.Stop();
            }

        }

        /// <summary>
        /// Handles the Tick event of the CountdownDispatcherTimer control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
        private void CountdownDispatcherTimer_Tick(object sender, EventArgs e)
        {
            // The count drops by 1 each second. At 0 the timer stops and Start is raised as if
            // Continue were clicked. BeginInvoke runs the handler after this tick returns.
            if (SecondsLeft == 0)
            {
                DispatcherTimer timer = sender as DispatcherTimer;
                if (timer != null)
                    timer.Stop();

                App.Current.Dispatcher.BeginInvoke(
                    DispatcherPriority.Normal,
                    new Action(() => OnStartButtonClicked(sender, e)));
            }
            else
                SecondsLeft -= 1.0;
        }

        /// <summary>
        /// Handles the Click event of the exitButton control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs" /> instance containing the event data.</param>
        private void exitButton_Click(object sender, RoutedEventArgs e)
        {
            OnExitButtonClicked(sender, e);
        }

        /// <summary>
        /// Handles the Click event of the continueButton control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs" /> instance containing the event data.</param>
        private void continueButton_Click(object sender, RoutedEventArgs e)
        {
            OnStartButtonClicked(sender, e);
        }
        #endregion

        #region PROTECTED FUNCTIONS
        /// <summary>
        /// Called when [start button clicked].
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
        private void OnStartButtonClicked(object sender, EventArgs e)
        {
            // Handlers receive this control as sender, not the button or timer.
            if (StartButtonClicked == null)
            {
                return;
            }

            StartButtonClicked(this, e);
        }

        /// <summary>
        /// Called when [exit button clicked].
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
        private void OnExitButtonClicked(object sender, EventArgs e)
        {
            if (ExitButtonClicked == null)
            {
                return;
            }

            this.ExitButtonClicked(this, e);
        }
        #endregion
    }
}
