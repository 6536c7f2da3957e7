/*
 * The text colour palette reports a hue: it becomes the text colour, and the page's colour
 * handler then schedules sending the text settings.
 */
using System.Windows.Controls;
using torveNex.App.Controls;
using torveNex.App.ViewModels.HardwareControl1.Device.LCD;
using torveNex.App.Views.Devices;

namespace torveNex.App.Views.HardwareControl1.Device.LCD
{
    public partial class LCD3View : UserControl
    {
        public LCD3View()
        {
            InitializeComponent();
        }

        private void Palette_HueChanged(double hue)
        {
            if (DataContext is LCD3ViewModel model)
            {
                model.FontColor = LightingPanel.HueColor(hue);
                model.ColorChanged(this, new ColorEventArgs { Color = model.FontColor });
            }
        }
    }
}
