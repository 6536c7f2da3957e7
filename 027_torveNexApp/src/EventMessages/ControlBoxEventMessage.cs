/*
 * The control box's picture, answering a client resource request.
 */
namespace torveNex.App.EventMessages
{
    public class ControlBoxEventMessage
    {
        public string FileUri { get; set; }
    }
}
