/*
 * Asks the shell to offer the web browser component download a page needs.
 */
namespace torveNex.App.EventMessages
{
    public class DownloadWebBrowserEventMessage
    {
    }
}
