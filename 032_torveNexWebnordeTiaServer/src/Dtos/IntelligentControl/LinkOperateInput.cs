namespace torveNex.Web.nordeTiaServer.Dtos.IntelligentControl
{
    /// <summary>
    /// 链接操作入参
    /// </summary>
    public class LinkOperateInput
    {
        /// <summary>
        /// 用户ID
        /// </summary>
        public string UserId { get; set; }
        /// <summary>
        /// 链接状态
        /// </summary>
        public int LinkAction { get; set; }
        /// <summary>
        /// 链接方 10：PC端 20：小程序端
        /// </summary>
        public int Source { get; set; } = 10;
        /// <summary>
        /// Ip地址
        /// </summary>
        public string IpAddress { get; set; }
        /// <summary>
        /// 路由Mac
        /// </summary>
        public string MacAddress { get; set; }

    }
}
