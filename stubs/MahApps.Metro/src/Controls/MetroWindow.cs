// Stand-in for MahApps.Metro's MetroWindow (outside WPF library): a plain window that owns the
// message dialogs of ShowMessageAsync.
using System.Windows;

namespace MahApps.Metro.Controls
{
    public class MetroWindow : Window
    {
    }
}
