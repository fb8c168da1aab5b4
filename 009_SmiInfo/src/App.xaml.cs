using System.Windows;

namespace SmiInfo
{
    public partial class App : Application
    {
    }
}
