namespace EasyTune.Utilities
{
    // Delegates
    internal delegate void WarningWindowClosedEventHandler(object sender, WarningWindowClosedEventArgs e);
}
