namespace torveNex.Web.Utils
{
    /// <summary>
    /// 驱动下载信息
    /// </summary>
    public class DriverInfoDto
    {
        public string driveType { get; set; }
        public string fileUrl { get; set; }
        public string VersionNumber { get; set; }
    }
}
