/*
 * On-screen overlay settings saved as JSON: which info panels show, the font, colors, opacity,
 * position and scale. Initialized values apply when a key is missing from the file. FontColor
 * defaults to white (255,255,255) and OsdBackground to a dark gray (23,23,23).
 */
using torveNex.Contracts.LED;

namespace torveNex.ConfigManager
{
    public class OsdSetting : IConfig
    {
        public bool IsShowOSD { get; set; } = false;
        public bool IsShowGameInfo { get; set; } = true;
        public bool IsShowCpuInfo { get; set; } = true;
        public bool IsShowGpuInfo { get; set; } = true;
        public string FontFamily { get; set; } = "Microsoft YaHei UI";
        public int FontSize { get; set; } = 20;
        public bool IsCaptureMouse { get; set; } = false;

        public ColorRGB FontColor { get; set; } = new ColorRGB
        {
            R = 255,
            G = 255,
            B = 255
        };

        public ColorRGB OsdBackground { get; set; } = new ColorRGB
        {
            R = 23,
            G = 23,
            B = 23
        };

        public double BackgroundOpacity { get; set; } = 0.5;
        public double ScreenLeft { get; set; } = 2;
        public double ScreenTop { get; set; } = 2;
        /// <summary>
        /// From here down nothing is initialized, so a key missing from the file yields 0, 0.0 or
        /// false, including for WindowScale and OsdModelBackgroundOpacity.
        /// </summary>
        public double WindowScale { get; set; }
        public int ScaleSelectedIndex { get; set; }
        public int OSDModelIndex { get; set; }
        public bool IsOpenEffects { get; set; }
        public double OsdModelBackgroundOpacity { get; set; }
        public int SkinSelectedIndex { get; set; }
        public int PureModeSelectedIndex { get; set; }
        public bool IsOpenGameTitle { get; set; }
    }
}
