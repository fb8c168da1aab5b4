using MahApps.Metro.Controls;

namespace EasyTune
{
    /// <summary>
    /// The main window: the menu of app features above the page of the selected feature.
    /// </summary>
    public partial class MainWindow : MetroWindow
    {
        #region CONSTRUCTORS
        public MainWindow()
        {
            InitializeComponent();
        }
        #endregion
    }
}
