/*
 * The memory modules' picture, answering a client resource request.
 */
namespace torveNex.App.EventMessages
{
    public class ClientMemOutEventMessage
    {
        public string FileUri { get; set; }
    }
}
