using System.Windows;

namespace ctrllib
{
    /// <summary>
    /// A window whose title bar names the application that it belongs to.
    /// </summary>
    public class CustomChromeWindow : Window
    {
        #region Properties

        /// <summary>
        /// The application's name, shown as the window's title; one of the ProjectName names.
        /// </summary>
        public string ApplicationName
        {
            get { return this.Title; }
            set { this.Title = value; }
        }

        #endregion
    }
}
