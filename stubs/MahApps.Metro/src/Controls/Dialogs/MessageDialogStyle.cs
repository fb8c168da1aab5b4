// Stand-in for MahApps.Metro's message dialog enums (outside WPF library): the buttons a message
// dialog shows, and the one the user chose.
namespace MahApps.Metro.Controls.Dialogs
{
    public enum MessageDialogStyle
    {
        Affirmative,
        AffirmativeAndNegative,
        AffirmativeAndNegativeAndSingleAuxiliary
    }

    public enum MessageDialogResult
    {
        Affirmative,
        Negative,
        FirstAuxiliary
    }
}
