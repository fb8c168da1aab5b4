// Stand-in for MahApps.Metro's MetroProgressBar (outside WPF library): a plain progress bar.
using System.Windows.Controls;

namespace MahApps.Metro.Controls
{
    public class MetroProgressBar : ProgressBar
    {
    }
}
