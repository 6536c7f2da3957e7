/*
 * Window that only loads its XAML-defined components on construction.
 */
using System.Windows;

namespace torveNex.App.Views
{
    public partial class SplashView : CWindow
    {
        public SplashView()
        {
            InitializeComponent();
        }
    }
}
