using System.Windows;

// the lookless controls' default templates stand in Themes/Generic.xaml
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]

namespace torveNex.App
{
    /// <summary>
    /// The application object that Program.Main builds and runs; App.xaml starts the Stylet bootstrapper.
    /// </summary>
    public partial class App : Application
    {
    }
}
