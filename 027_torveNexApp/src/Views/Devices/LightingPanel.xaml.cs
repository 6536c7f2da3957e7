/*
 * The shared controls of a lighting page. The palette only reports a hue, so the page's colour
 * handler is called here with that hue at full saturation and value, as the palette shows it.
 */
using ColorMine.ColorSpaces;
using System.Windows.Controls;
using System.Windows.Media;
using torveNex.App.Controls;
using torveNex.App.ViewModels;

namespace torveNex.App.Views.Devices
{
    public partial class LightingPanel : UserControl
    {
        public LightingPanel()
        {
            InitializeComponent();
        }

        internal static Color HueColor(double hue)
        {
            var rgb = new Hsv { H = hue, S = 1, V = 1 }.ToRgb();
            return Color.FromRgb((byte)rgb.R, (byte)rgb.G, (byte)rgb.B);
        }

        private void Palette_HueChanged(double hue)
        {
            (DataContext as LightingBase)?.ColorChanged(this, new ColorEventArgs { Color = HueColor(hue) });
        }
    }
}
