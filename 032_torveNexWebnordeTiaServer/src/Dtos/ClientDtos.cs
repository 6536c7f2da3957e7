namespace torveNex.Web.nordeTiaServer
{
    public class FeedbackDto
    {
        public int Class { get; set; }
        public string Contact { get; set; }
        public string Content { get; set; }
    }

    public class VersionDto
    {
        public string Version { get; set; }
        public string MinVersion { get; set; }
        /// <summary>
        /// 是否热更新
        /// </summary>
        public bool IsHotMore { get; set; }
    }

    public class DownloadDto
    {
        public string DownloadUrl { get; set; }
    }
}
