using System.Windows;
using System.Windows.Controls;

namespace torveNex.App.Views.UpdateFW
{
    /// <summary>
    /// Interaction logic for LED50UpdateView.xaml
    /// </summary>
    public partial class LED50UpdateView : Window
    {
        /// <summary>
        /// Window for the LED50 update, with its behaviour defined in its XAML.
        /// </summary>
        public LED50UpdateView()
        {
            InitializeComponent();
        }
    }
}
