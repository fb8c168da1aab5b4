/*
 * Shows a countdown that lowers SecondsLeft by one each second and, on reaching zero, raises
 * StartButtonClicked just as the continue button does; the exit button raises ExitButtonClicked.
 * Duration is taken from the SecondsLeft default at construction and copied back into SecondsLeft
 * when the control first loads. That is also when the one-second DispatcherTimer is created and
 * started. When the control unloads, the timer stops and Reboot(true) is called on a new
 * ComputerControl.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

using Norrano.SystemManagement;

namespace AutoTune.Features
{
    /// <summary>
    /// Interaction logic for resetcountdownusercontrol.xaml
    /// </summary>
    public partial class ResetCountdownUserControl : UserControl
    {
        /// <summary>
        /// SecondsLeft is a dependency property so the XAML can bind to it, and its default of 30
        /// seeds Duration in the constructor.
        /// </summary>
        public static readonly DependencyProperty SecondsLeftProperty = DependencyProperty.Register("SecondsLeft", typeof(double), typeof(ResetCountdownUserControl), new PropertyMetadata(30d));

        private DispatcherTimer m_resetcountdownDispatcherTimer;

        public event System.EventHandler StartButtonClicked;
        public event System.EventHandler ExitButtonClicked;

        public ResetCountdownUserControl()
        {
            InitializeComponent();
            // This runs before any caller can set Duration. A caller wanting another length must
            // therefore set Duration before the control loads, not SecondsLeft, which Loaded
            // overwrites.
            this.Duration = TimeSpan.FromSeconds(this.SecondsLeft);
            this.Loaded += new RoutedEventHandler(ResetCountdownUserControl_Loaded);
            this.Unloaded += new RoutedEventHandler(ResetCountdownUserControl_Unloaded);
        }

        public TimeSpan Duration
        {
            get;
            set;
        }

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

        /// <summary>
        /// This only gates the manual continue button; the countdown still raises
        /// StartButtonClicked when it reaches zero.
        /// </summary>
        public void EnableStartButton( bool bEnable )
        {
            continueButton.IsEnabled = bEnable;
        }

        private void ResetCountdownUserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The null check makes a repeated Loaded event keep the existing timer instead of
            // adding a second Tick handler.
            if (m_resetcountdownDispatcherTimer == null)
            {
                this.SecondsLeft = this.Duration.TotalSeconds;

                m_resetcountdownDispatcherTimer = new DispatcherTimer();
                m_resetcountdownDispatcherTimer.Tick += new EventHandler(ResetCountdownDispatcherTimer_Tick);
                m_resetcountdownDispatcherTimer.Interval = TimeSpan.FromSeconds(1);
                m_resetcountdownDispatcherTimer.Start();
            }
        }

        private void ResetCountdownUserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            if (m_resetcountdownDispatcherTimer != null)
            {
                m_resetcountdownDispatcherTimer.Stop();
            }

            ComputerControl oComputerControl = new ComputerControl();
            oComputerControl.Reboot(true);
        }

        private void ResetCountdownDispatcherTimer_Tick(object sender, System.EventArgs e)
        {
            // Counting from 30, thirty ticks bring SecondsLeft to 0 and the thirty-first stops the
            // timer and fires the start event, about 31 seconds after loading. The exact
            // comparison with 0 holds when Duration is a whole number of seconds, since the value
            // only drops in whole steps.
            if (this.SecondsLeft == 0)
            {
                DispatcherTimer timer = sender as DispatcherTimer;

                if (timer != null)
                {
                    timer.Stop();
                }

                // The start event is posted to the application dispatcher rather than raised
                // inside the Tick handler, so subscribers run after this tick has returned.
                Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal,
                                                           (Action)(() =>
                                                           {
                                                               OnStartButtonClicked(sender, e);
                                                           }));
            }
            else
            {
                this.SecondsLeft -= 1;
            }
        }

        private void exitButton_Click(object sender, RoutedEventArgs e)
        {
            OnExitButtonClicked(sender, e);
        }

        private void continueButton_Click(object sender, RoutedEventArgs e)
        {
            OnStartButtonClicked(sender, e); 
        }

        private void OnStartButtonClicked(object sender, EventArgs e)
        {
            if (StartButtonClicked == null) return;
            StartButtonClicked(this, e);
        }

        private void OnExitButtonClicked(object sender, EventArgs e)
        {
            if (ExitButtonClicked == null) return;
            ExitButtonClicked(this, e);
        }
    }
}
