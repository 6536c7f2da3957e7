/*
 * JSON-persisted settings with a switch time of 10 and the LCD enabled by default.
 */
using torveNex.Contracts.LCD;

namespace torveNex.ConfigManager
{
    public class LCD1Config : IConfig
    {
        public int SwitchTime { get; set; } = 10;
        public bool IsEnableLCD { get; set; } = true;
    }
}
