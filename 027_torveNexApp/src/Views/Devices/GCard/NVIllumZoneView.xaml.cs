/*
 * The zone palette reports a hue: it becomes the selected zone's colour, and the page's colour
 * handler then schedules the write to the card.
 */
using System.Windows.Controls;
using torveNex.App.ViewModels.Devices.GCard;

namespace torveNex.App.Views.Devices.GCard
{
    public partial class NVIllumZoneView : UserControl
    {
        public NVIllumZoneView()
        {
            InitializeComponent();
        }

        private void Palette_HueChanged(double hue)
        {
            if (DataContext is NVIllumZoneViewModel model && model.SelectedIllumZoneLED != null)
            {
                model.SelectedIllumZoneLED.Color = LightingPanel.HueColor(hue);
                model.ColorChanged();
            }
        }
    }
}
