/*
 * Records one selected desktop layout index, starting at -1, and its creation time.
 */
using System;

namespace torveNex.ConfigManager.Configs
{
    public class DesktopCollocationConfig : IConfig
    {
        public int Index { get; set; } = -1;
        /// <summary>
        /// 配置创建时间
        /// </summary>
        public DateTime CreateTime { get; set; }
    }
}
