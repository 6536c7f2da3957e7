/*
 * The answer to a background resource request: the local file of a built-in background.
 */
using torveNex.App.Utils;

namespace torveNex.App.EventMessages
{
    public class ClientBackgroundOutEventMessage : iClientResEventMessage
    {
        public ClientResourceEnum clientResourceEnum { get; set; }

        public string FileUri { get; set; }
    }
}
