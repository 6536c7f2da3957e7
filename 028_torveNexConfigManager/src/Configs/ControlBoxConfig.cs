namespace torveNex.ConfigManager.Configs
{
    /// <summary>
    /// 控制箱硬件自定义配置项
    /// </summary>
    public class ControlBoxConfig : IConfig
    {
        /// <summary>
        /// 是否开启扩展模块
        /// </summary>
        public bool IsOpenExternal { get; set; }
    }
}
