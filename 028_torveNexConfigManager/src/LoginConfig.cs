namespace torveNex.ConfigManager
{
    /// <summary>
    /// 登录：保存的令牌和最后登录时间
    /// </summary>
    public class LoginConfig : IConfig
    {
        public string Token { get; set; }
        public string UpdateTime { get; set; }
    }

    /// <summary>
    /// 用户协议确认记录
    /// </summary>
    public class ProtocoConfig : IConfig
    {
        public bool IsSign { get; set; }
    }

    /// <summary>
    /// 更新服务器地址和程序版本
    /// </summary>
    public class UpdateConfig : IConfig
    {
        public string BaseUrl { get; set; }
        public string AppVersion { get; set; }
    }
}
