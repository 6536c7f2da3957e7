/*
 * JSON-persisted settings. Color sets only R to 255 and leaves the other channels at ColorRGB's
 * own defaults, and Bri starts at 10.
 */
using torveNex.Contracts.LED;

namespace torveNex.ConfigManager
{
    public class ZaWaLuDuoConfig : IConfig
    {
        public bool IsActive { get; set; }
        public int Speed { get; set; }
        public int Dir { get; set; }
        public int FanBladeCount { get; set; }
        public ColorRGB Color { get; set; } = new ColorRGB() { R = 255 };
        public int Bri { get; set; } = 10;
    }
}
