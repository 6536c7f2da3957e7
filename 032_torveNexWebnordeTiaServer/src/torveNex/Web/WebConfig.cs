namespace torveNex.Web
{
    /// <summary>
    /// Web 访问配置类
    /// </summary>
    public class WebConfig
    {
        /// <summary>
        /// Http 前置地址
        /// </summary>
        public string BaseUrl { get ; set ; }

        /// <summary>
        /// 访问标识
        /// </summary>
        public string UserAgent { get; set; }
    }
}
