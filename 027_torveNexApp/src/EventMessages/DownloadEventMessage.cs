/*
 * Asks for the download centre to be shown (IsShowDownload).
 */
namespace torveNex.App.EventMessages
{
    public class DownloadEventMessage
    {
        public bool IsShowDownload { get; set; }
    }
}
