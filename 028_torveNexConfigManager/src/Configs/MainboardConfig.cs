/*
 * Holds one switch for the Microsoft lighting effect, off by default.
 */
namespace torveNex.ConfigManager.Configs
{
    public class MainboardConfig : IConfig
    {
        /// <summary>
        /// 是否开启微软灯效
        /// </summary>
        public bool IsOpenMicrosoftEffect { get; set; }
    }
}
