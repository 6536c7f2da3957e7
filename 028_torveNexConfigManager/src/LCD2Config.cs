/*
 * JSON-persisted settings. Keys absent from the file keep these initializers, while SingleDisplay
 * and SelectedCusImage stay null unless the file supplies them.
 */
using evreNia.Contracts.LCD;
using torveNex.Contracts.LCD;
using System.Collections.Generic;

namespace torveNex.ConfigManager
{
    public class LCD2Config : IConfig
    {
        public int SwitchTime { get; set; } = 10;
        public bool IsEnableLCD { get; set; } = true;
        public int Bri { get; set; } = 16;
        public List<LCD2DisplayMode> SingleDisplay { get; set; }
        public CusImage SelectedCusImage { get; set; }
    }
}
