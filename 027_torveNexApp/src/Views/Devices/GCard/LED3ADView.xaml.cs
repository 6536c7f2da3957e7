/*
 * The fan-blade page's palette reports a hue; the page's colour handler gets it as a colour.
 */
using System.Windows.Controls;
using torveNex.App.Controls;
using torveNex.App.ViewModels.Devices.GCard;

namespace torveNex.App.Views.Devices.GCard
{
    public partial class LED3ADView : UserControl
    {
        public LED3ADView()
        {
            InitializeComponent();
        }

        private void Palette_HueChanged(double hue)
        {
            (DataContext as LED3ADViewModel)?.ColorChanged(this, new ColorEventArgs { Color = LightingPanel.HueColor(hue) });
        }
    }
}
