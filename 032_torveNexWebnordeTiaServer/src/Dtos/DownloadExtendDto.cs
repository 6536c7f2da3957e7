namespace torveNex.Web.nordeTiaServer.Dtos
{
    /// <summary>
    /// APP下载扩展
    /// </summary>
    public class DownloadExtendDto
    {
        /// <summary>
        /// ID
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// 版本类别（纯净版或VIP版）
        /// </summary>
        public int VersionClass { get; set; }

        /// <summary>
        /// 模块
        /// </summary>
        public int Module { get; set; }

        /// <summary>
        /// 标题/文件名
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// 版本
        /// </summary>
        public string Version { get; set; }

        /// <summary>
        /// 客户端版本
        /// </summary>
        public string ClientVersion { get; set; }

        /// <summary>
        /// 下载链接
        /// </summary>
        public string DownloadUrl { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remarks { get; set; }

        /// <summary>
        /// 描述
        /// </summary>
        public string Description { get; set; }

    }
}
