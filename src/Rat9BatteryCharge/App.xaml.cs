using System.Windows;

/// <summary>
/// Application entry points.
/// </summary>
namespace Rat9BatteryCharge
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
    }
}
