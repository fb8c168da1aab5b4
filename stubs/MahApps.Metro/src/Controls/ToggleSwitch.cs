// Stand-in for MahApps.Metro's ToggleSwitch (outside WPF library): a plain check box, which gives
// IsChecked and the Checked/Unchecked events.
using System.Windows.Controls;

namespace MahApps.Metro.Controls
{
    public class ToggleSwitch : CheckBox
    {
    }
}
