/*
 * The answer to a client resource request: the kind of resource and the local file it stands in.
 */
using torveNex.App.Utils;

namespace torveNex.App.EventMessages
{
    public class ClientResOutEventMessage : iClientResEventMessage
    {
        public ClientResourceEnum clientResourceEnum { get; set; }

        public string FileUri { get; set; }
    }
}
