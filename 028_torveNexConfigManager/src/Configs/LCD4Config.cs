/*
 * Holds the LCD settings as settable properties with defaults, so a newly constructed instance has
 * usable values before any are assigned.
 */
using evreNia.Contracts.LCD;
using System.Collections.Generic;


namespace torveNex.ConfigManager.Configs
{
    public class LCD4Config : IConfig
    {
        public int SwitchTime { get; set; } = 9;

        public bool IsEnableLCD { get; set; } = true;

        public int BackgroundOpacity { get; set; } = 100;

        public bool IsOpenScreenProtection { get; set; }

        public int Bri { get; set; } = 100;
        public int OpType { get; set; } = -1;
        public bool IsVulcanAnimation { get; set; } = true;
        /// <summary>
        /// No initializer, so this stays null until assigned.
        /// </summary>
        public List<LCD4DisplayMode> SingleDisplay { get; set; }
    }
}
