/*
 * The USB light strip's picture, answering a client resource request.
 */
namespace torveNex.App.EventMessages
{
    public class ClientUSBLEDOutEventMessage
    {
        public string FileUri { get; set; }
    }
}
