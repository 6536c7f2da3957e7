/*
 * Describes one illumination zone of the card: its location, its light type, and the colour,
 * brightness and white level to show. Two flags tell the view which controls apply.
 */
namespace torveNex.App.ViewModels.Devices.GCard
{
    using System;

    using evreNia.NVAPI.CSharp;

    public class NVIllumZoneLEDModel
    {
        public NV_GPU_CLIENT_ILLUM_ZONE_LOCATION Location { get; set; }

        public NV_GPU_CLIENT_ILLUM_ZONE_TYPE Type { get; set; }

        /// <summary>
        /// True for both RGB and RGBW zones, so colour controls show for either type; IsShowWhite
        /// adds the white control for RGBW only.
        /// </summary>
        public bool IsShowColor
        {
            get
            {
                return this.Type == NV_GPU_CLIENT_ILLUM_ZONE_TYPE.NV_GPU_CLIENT_ILLUM_ZONE_TYPE_RGB
                    || this.Type == NV_GPU_CLIENT_ILLUM_ZONE_TYPE.NV_GPU_CLIENT_ILLUM_ZONE_TYPE_RGBW;
            }
        }

        public bool IsShowWhite
        {
            get
            {
                return this.Type == NV_GPU_CLIENT_ILLUM_ZONE_TYPE.NV_GPU_CLIENT_ILLUM_ZONE_TYPE_RGBW;
            }
        }

        public System.Windows.Media.Color Color { get; set; }

        public int Brightness { get; set; }

        public int White { get; set; }
    }
}
