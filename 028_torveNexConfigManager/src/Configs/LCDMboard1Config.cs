/*
 * Saved state for the LCD_Mboard1 screen: the same switch-time default of 9 and enabled flag as
 * LCD5Config, but brightness 5 and a queue list instead.
 */
using evreNia.Contracts.LCD;
using System.Collections.Generic;

namespace torveNex.ConfigManager.Configs
{
    /// <summary>
    /// LCD_Mboard1当前配置参数
    /// </summary>
    public class LCDMboard1Config : IConfig
    {
        /// <summary>
        /// 屏保开关
        /// </summary>
        public bool IsOpenScreenProtection { get; set; }
        public int SwitchTime { get; set; } = 9;
        public List<LCDMboard1QueueItem> QueueList { get; set; }
        public bool IsEnableLCD { get; set; } = true;
        public int Bri { get; set; } = 5;
    }
}
