namespace torveNex.Web.nordeTiaServer.Dtos
{
    /// <summary>
    /// 驱动下载
    /// </summary>
    public class DriveDtoV2
    {
        /// <summary>
        /// 标题
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// 驱动系列
        /// </summary>
        public string DriveSeries { get; set; }

        /// <summary>
        /// 驱动类型
        /// </summary>
        public int DriveType { get; set; }

        /// <summary>
        /// 驱动语言
        /// </summary>
        public string Lang { get; set; }

        /// <summary>
        /// 下载连接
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

        /// <summary>
        /// 时间
        /// </summary>
        public string CreatedTime { get; set; }

    }
}
