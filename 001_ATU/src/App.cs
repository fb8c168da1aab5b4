/*
 * Resets the stored overclock status to not-in-overclocking when the session ends.
 */
using System.Windows;
using Norrano.EasyTune.AutoTuning;

namespace ATU
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        private void Application_SessionEnding(object sender, SessionEndingCancelEventArgs e)
        {
            // Only a full system shutdown resets the status; logoff and other session-ending
            // reasons leave it unchanged.
            if (e.ReasonSessionEnding == ReasonSessionEnding.Shutdown)
            {
                // mark status as not in overclocking
                AtuOverclockStatus ovrStatus = new AtuOverclockStatus();
                ovrStatus.Write(AtuOverclockState.NotInOverclocking);
            }
        }
    }
}
