/*
 * Plain data for one NVIDIA illumination zone: its location and type, plus the colour, brightness
 * and white level to show. IsShowColor is true for both dynamic multi types, and IsShowWhite only
 * for the white variant. The properties raise no change notifications.
 */
using Castle.Core.Logging;
using evreNia.NVAPI.CSharp;
using Stylet;
using System;
using System.Windows.Media;
using torveNex.App.Utils;

namespace torveNex.App.ViewModels.HardwareControl1.Device.GCard
{
    public class NVIllumZoneLEDModel
    {
        public NV_GPU_CLIENT_ILLUM_ZONE_LOCATION Location { get; set; }
        public NV_GPU_CLIENT_ILLUM_ZONE_TYPE Type { get; set; }

        public bool IsShowColor =>
            this.Type == NV_GPU_CLIENT_ILLUM_ZONE_TYPE.DYNAMIC_MUTIL
            || this.Type == NV_GPU_CLIENT_ILLUM_ZONE_TYPE.DYNAMIC_MUTIL_WHITE;

        public bool IsShowWhite =>
            this.Type == NV_GPU_CLIENT_ILLUM_ZONE_TYPE.DYNAMIC_MUTIL_WHITE;

        public Color Color { get; set; }
        public int Brightness { get; set; }
        public int White { get; set; }
    }
   
}
