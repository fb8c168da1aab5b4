using System.Windows;

namespace ctrllib
{
    /// <summary>
    /// A dialog window of the applications, titled by its own Title.
    /// </summary>
    public class CustomChromeWindowNormal : Window
    {
    }
}
