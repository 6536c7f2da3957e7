using torveNex.App.Services;
using torveNex.Share.Log;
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
