namespace torveNex.ConfigManager
{
    /// <summary>
    /// 所有配置的共同标记，IConfigManager 只接受它
    /// </summary>
    public interface IBaseConfig
    {
    }

    /// <summary>
    /// 以 JSON 文件保存的配置
    /// </summary>
    public interface IConfig : IBaseConfig
    {
    }

    /// <summary>
    /// 以注册表值保存的配置（只存字符串属性）
    /// </summary>
    public interface IRegConfig : IBaseConfig
    {
    }
}
