/*
 * Saved state for an LCD screen: screen-saver switch, switch time 9, enabled, brightness 10,
 * OpType -1, and a per-mode display list.
 */
using evreNia.Contracts.LCD;
using System.Collections.Generic;

namespace torveNex.ConfigManager.Configs
{
    /// <summary>
    /// LCD为框架当前配置参数
    /// </summary>
    public class LCD5Config:IConfig
    {
        /// <summary>
        /// 屏保开关
        /// </summary>
        public bool IsOpenScreenProtection { get; set; }
        public int SwitchTime { get; set; } = 9;

        public bool IsEnableLCD { get; set; } = true;
        public int Bri { get; set; } = 10;
        public int OpType { get; set; } = -1;

        /// <summary>
        /// Starts null until a list is assigned.
        /// </summary>
        public List<LCD5DisplayMode> SingleDisplay { get; set; }
    }
}
