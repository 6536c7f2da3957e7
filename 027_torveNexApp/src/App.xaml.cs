using System.Windows;

namespace torveNex.App
{
    /// <summary>
    /// The application object that Program.Main builds and runs; App.xaml starts the Stylet bootstrapper.
    /// </summary>
    public partial class App : Application
    {
    }
}
