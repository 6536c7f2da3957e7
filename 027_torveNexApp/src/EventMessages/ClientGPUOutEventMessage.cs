/*
 * The graphics card's picture, answering a client resource request.
 */
namespace torveNex.App.EventMessages
{
    public class ClientGPUOutEventMessage
    {
        public string FileUri { get; set; }
    }
}
