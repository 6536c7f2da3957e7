namespace dravoLia.Lite.Utils
{
    public class RunUpdateExeParam
    {
        /// <summary>
        /// 最新主机版版本号
        /// </summary>
        public string updateId { get; set; }

        /// <summary>
        /// update主题
        /// </summary>
        public string theme { get; set; }

        /// <summary>
        /// 服务URL
        /// </summary>
        public string updateInfoUrl { get; set; }

        /// <summary>
        /// app 程序可执行文件名称
        /// </summary>
        public string appExeName { get; set; }

        /// <summary>
        /// app 名称
        /// </summary>
        public string appName { get; set; }

        /// <summary>
        /// 执行后是否start app;
        /// </summary>
        public string callbackParam { get; set; }

        public string lang { get; set; } = "ch";//en
    }
}
