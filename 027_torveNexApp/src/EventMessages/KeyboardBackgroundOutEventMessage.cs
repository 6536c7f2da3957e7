/*
 * The keyboard's picture, answering a client resource request.
 */
namespace torveNex.App.EventMessages
{
    public class KeyboardBackgroundOutEventMessage
    {
        public string FileUri { get; set; }
    }
}
