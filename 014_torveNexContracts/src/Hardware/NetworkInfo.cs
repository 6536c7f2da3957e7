namespace torveNex.Contracts.Hardware
{
    public class NetworkInfo
    {
        /// <summary>
        /// 网卡名;
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 上传;
        /// </summary>
        public double UploadSpeed { get; set; }

        /// <summary>
        /// 下载;
        /// </summary>
        public double DownloadSpeed { get; set; }

        /// <summary>
        /// 总上传;
        /// </summary>
        public double UploadCount { get; set; }

        /// <summary>
        /// 总下载;
        /// </summary>
        public double DownloadCount { get; set; }
    }
}
