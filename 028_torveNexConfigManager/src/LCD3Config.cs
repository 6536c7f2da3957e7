/*
 * JSON-persisted settings for a display with custom text, images and single or split layouts. Keys
 * missing from the file keep these initial values, so FontColor starts as pure red and CusImages
 * as an empty list. CusText, the three display-mode lists, SelectedCusImage and
 * BackgroundImageName stay null unless the file sets them.
 */
using evreNia.Contracts.LCD;
using torveNex.Contracts.LCD;
using torveNex.Contracts.LED;
using System.Collections.Generic;

namespace torveNex.ConfigManager
{
    public class LCD3Config : IConfig
    {
        public int SwitchTime { get; set; } = 10;
        public bool IsEnableLCD { get; set; } = true;
        public bool IsShowCusText { get; set; } = false;
        public string CusText { get; set; }

        public Color FontColor { get; set; } = new Color
        {
            R = 255,
            G = 0,
            B = 0,
        };

        public int FontSize { get; set; }
        public int BackgroundOpacity { get; set; } = 50;
        public int ScreenDir { get; set; } = 0;
        public bool IsSingleDisplay { get; set; } = true;
        public List<CusImage> CusImages { get; set; } = new List<CusImage>();
        public List<LCD3DisplayMode> SingleDisplay { get; set; }
        public List<LCD3DisplayMode> DoubleDisplayLeft { get; set; }
        public List<LCD3DisplayMode> DoubleDisplayRight { get; set; }
        public CusImage SelectedCusImage { get; set; }
        public int Bri { get; set; } = 10;
        public string BackgroundImageName { get; set; }
    }
}
