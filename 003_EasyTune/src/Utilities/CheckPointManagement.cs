/*
 * Runs the main window's start-up checks in order and reports each step through events.
 * RunMotherboardChanged records the hardware on the first start. When the stored state says the
 * processor changed, it shows a message, or acts as if OK were chosen, and its dialog handler
 * clears that state and raises RunMotherboardChangedCompleted. ShowWarningWindow then either
 * replays the stored warning answer or opens a WarningWindow owned by the given window, and that
 * window's closing raises WarningWindowClosed with the user's choices. Every event is queued on
 * the application dispatcher, so listeners run only after the raising call has returned.
 */
using System;
using System.Linq;

using System.Windows;
using System.Windows.Threading;

using MahApps.Metro.Controls;

using EasyTune.FlyoutWindow;
using Norrano.SkinColor;

namespace EasyTune.Utilities
{
    /// <summary>
    /// Carries the warning answer to listeners: whether the user asked not to be asked again, and
    /// whether they agreed.
    /// </summary>
    internal class WarningWindowClosedEventArgs : EventArgs
    {
        public bool DoNotShowAgain { get; set; }
        public bool Decision { get; set; }

        public WarningWindowClosedEventArgs()
            : base()
        {

        }
    }
    class CheckPointManagement
    {
        #region Member fields
        /// <summary>
        /// Given as owner to both the warning window and the message dialog; it stays null when the
        /// constructor gets null.
        /// </summary>
        MetroWindow m_windowHandler = null;
        #endregion

        #region Constructors
        /// <param name="myMetroWindow">MetroWindow object or other inherit from MetroWindow.</param>
        public CheckPointManagement(MetroWindow myMetroWindow)
            : this(myMetroWindow, MotherboardProductTypes.EasyTune5_Series)
        {

        }
        /// <param name="myMetroWindow">MetroWindow object or other inherit from MetroWindow.</param>
        public CheckPointManagement(MetroWindow myMetroWindow, MotherboardProductTypes newMotherboardProductType)
        {
            // Becomes the title of the processor-changed message.
            Caption = "EasyTune";

            MotherboardProductType = newMotherboardProductType;
            
            if (myMetroWindow != null)
            {
                m_windowHandler = myMetroWindow;
            }
        }
        #endregion

        #region Events
        /// <summary>
        /// Raised only when a warning window is actually shown and loads, not when a stored answer
        /// is replayed.
        /// </summary>
        public event EventHandler WarningWindowLoaded;
        /// <summary>
        /// Raised when a shown warning window closes, or straight away when a stored
        /// do-not-show-again answer is replayed.
        /// </summary>
        public event WarningWindowClosedEventHandler WarningWindowClosed;
        /// <summary>
        /// Raised once the processor-changed check ends: after no change, after a failure, or after
        /// the message is answered.
        /// </summary>
        public event EventHandler RunMotherboardChangedCompleted;
        #endregion

        #region Properties

        /// <summary>
        /// Window Caption
        /// </summary>
        public string Caption { get; set; }
        /// <summary>
        /// Product Type
        /// </summary>
        public MotherboardProductTypes MotherboardProductType { get; set; }

        #endregion

        #region Functions

        /// <summary>
        /// Open WarningWindow.
        /// </summary>
        public void ShowWarningWindow()
        {
            WarningWindow oWarningWindow = null;
            OverclockWarningPreferences oWarningWindowPreferences = new OverclockWarningPreferences();
            WarningWindowClosedEventArgs warningWindowClosedEventArgs = null;

            // After an earlier do-not-show-again, no window opens and the stored answer is passed
            // on as if the window had just closed.
            if (oWarningWindowPreferences.IsEnableDoNotShowAgain() == true)
            {
                warningWindowClosedEventArgs = new WarningWindowClosedEventArgs();
                warningWindowClosedEventArgs.DoNotShowAgain = oWarningWindowPreferences.IsEnableDoNotShowAgain();
                warningWindowClosedEventArgs.Decision = oWarningWindowPreferences.IsEnableDecision();
                OnWarningWindowClosed(this, warningWindowClosedEventArgs);
                return;
            }

            string testLang = string.Empty;
            // The window's reading direction follows the UI language; a right-to-left language
            // gives FlowDirection.RightToLeft.
            System.Windows.FlowDirection UIlanguageFlow = FlowDirection.LeftToRight;

            Norrano.MultiLanguage.MultiLanguagePath UILanguage = new Norrano.MultiLanguage.MultiLanguagePath(false);
            UILanguage.GetLanguage(out testLang);
            UIlanguageFlow = UILanguage.IsFlowDirectionRightToLeft(testLang) ? FlowDirection.RightToLeft : FlowDirection.LeftToRight;

            oWarningWindow = new WarningWindow(MotherboardProductType);

            if (oWarningWindow.FlowDirection != UIlanguageFlow)
            {
                oWarningWindow.FlowDirection = UIlanguageFlow;
            }
            oWarningWindow.Owner = m_windowHandler;
            oWarningWindow.Loaded += new RoutedEventHandler(WarningWindow_Loaded);
            // The window subscribed its own Closed handler in its constructor, so it stores the
            // answers before this handler reports them.
            oWarningWindow.Closed += new EventHandler(WarningWindow_Closed);
            // Show is modeless: this method returns at once, and the answer arrives only through
            // WarningWindowClosed.
            oWarningWindow.Show();
        }
        /// <summary>
        /// Show message to user if motherboard had been changed. 
        /// </summary>
        /// <param name="bShowMessageBox">Whether to show message box to user</param>
        public void RunMotherboardChanged(bool bShowMessageBox)
        {
            RunMotherboardChanged(bShowMessageBox, string.Empty);
        }
        /// <summary>
        /// Show message to user if motherboard had been changed. 
        /// </summary>
        /// <param name="bShowMessageBox">Whether to show message box to user</param>
        /// <param name="text">The text to show to user</param>
        public bool RunMotherboardChanged(bool bShowMessageBox, string text)
        {
            bool returnValue = false;
            string msgString = string.Empty;
            try
            {
                // The first start records the running processor, which the later starts compare with.
                Norrano.EnvironemntControl.Mainboard.MotherboardVerification verification = new Norrano.EnvironemntControl.Mainboard.MotherboardVerification();
                if (!verification.IsHardwareRegInfoExist())
                {
                    verification.CreateHardwareRegInfo();
                }

                // True means the stored state marks a hardware change for this app. False ends the
                // check here, and the finally block then reports completion with a Cancel result.
                returnValue = Norrano.Diagnostics.HardwareAid.IsDifferentState("EasyTune");
                if (!returnValue)
                {
                    return returnValue;
                }

                // With the message box, completion is reported only when the dialog closes;
                // without it, the OK path runs at once.
                if (bShowMessageBox)
                {
                    if (string.IsNullOrEmpty(text) == false)
                    {
                        msgString = text;
                    }
                    else
                    {
                        msgString = "The overclocking profiles is going to restore to default configuration, because the processor has been changed.";
                    }
                    Norrano.MetroControls.AsyncMessageDialogManager messageBox = new Norrano.MetroControls.AsyncMessageDialogManager(m_windowHandler);
                    messageBox.DialogClosed += new EventHandler<Norrano.MetroControls.MessageBoxResultEventArgs>(MotherboardChanged_DialogClosed);
                    messageBox.Show(this.Caption, msgString);
                }
                else
                {
                    Norrano.MetroControls.MessageBoxResultEventArgs eventArgs = new Norrano.MetroControls.MessageBoxResultEventArgs();
                    eventArgs.Result = MessageBoxResult.OK;
                    MotherboardChanged_DialogClosed(this, eventArgs);
                }
            }
            catch
            {
                // A failure counts as no change, so the finally block still reports completion and
                // the start-up sequence goes on.
                returnValue = false;
            }
            finally
            {
                // Runs on every path where returnValue is false, whether no change was found or an
                // exception was caught.
                if (returnValue == false)
                {
                    Norrano.MetroControls.MessageBoxResultEventArgs eventArgs = new Norrano.MetroControls.MessageBoxResultEventArgs();
                    eventArgs.Result = MessageBoxResult.Cancel;
                    MotherboardChanged_DialogClosed(this, eventArgs);
                }
            }
            return returnValue;
        }

        #endregion

        #region Support Functions

        private void OnWarningWindowLoaded(object sender, EventArgs e)
        {
            if (WarningWindowLoaded == null)
            {
                return;
            }
            // BeginInvoke queues the call, so listeners run after the current method returns;
            // Application.Current must exist.
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                    {
                        WarningWindowLoaded(sender, e);
                    }));
        }
        private void OnWarningWindowClosed(object sender, WarningWindowClosedEventArgs e)
        {
            if (WarningWindowClosed == null)
            {
                return;
            }
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                    {
                        WarningWindowClosed(sender, e);
                    }));
        }
        private void MotherboardChanged_DialogClosed(object sender, Norrano.MetroControls.MessageBoxResultEventArgs e)
        {
            // Only OK clears the stored changed state; any other result leaves it as it is and
            // goes straight to completion.
            if (e.Result == MessageBoxResult.OK)
            {
                // If the state is already cleared, the method returns here without raising
                // RunMotherboardChangedCompleted.
                if (Norrano.Diagnostics.HardwareAid.IsDifferentState("EasyTune") == false)
                {
                    return;
                }

                Norrano.Diagnostics.HardwareAid.WriteDifferentState("EasyTune", false);
            }
                
            OnRunMotherboardChangedCompleted(this, EventArgs.Empty);
            return;
        }
        private void OnRunMotherboardChangedCompleted(object sender, EventArgs e)
        {
            if (RunMotherboardChangedCompleted == null)
            {
                return;
            }
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
            {
                RunMotherboardChangedCompleted(sender, e);
            }));
        }

        #endregion

        #region Event handlers
        private void WarningWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Only a WarningWindow sender is reported; other senders are ignored.
            if ((sender is WarningWindow) == false)
            {
                return;
            }

            EventArgs callbackEventArgs = new EventArgs();
            OnWarningWindowLoaded(this, callbackEventArgs);
        }
        private void WarningWindow_Closed(object sender, EventArgs e)
        {
            WarningWindow closingWindow = null;

            closingWindow = sender as WarningWindow;
            if (closingWindow == null)
            {
                return;
            }

            // Copies both answers from the closing window; Decision is false unless the agree
            // button was used.
            WarningWindowClosedEventArgs warningWindowClosedEventArgs = new WarningWindowClosedEventArgs();
            warningWindowClosedEventArgs.DoNotShowAgain = closingWindow.DoNotShowAgain;
            warningWindowClosedEventArgs.Decision = closingWindow.Decision;
            OnWarningWindowClosed(this, warningWindowClosedEventArgs);
        }
        #endregion
    }
}
