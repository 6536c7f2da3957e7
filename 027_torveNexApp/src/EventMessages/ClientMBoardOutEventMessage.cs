/*
 * The board's picture, answering a client resource request.
 */
namespace torveNex.App.EventMessages
{
    public class ClientMBoardOutEventMessage
    {
        public string FileUri { get; set; }
    }
}
