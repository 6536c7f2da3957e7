/*
 * Asks for a client resource (a device picture or a background) by name and kind; the answer comes back as the kind's Out message.
 */
using torveNex.App.Utils;

namespace torveNex.App.EventMessages
{
    public class ClientResInEventMessage : iClientResEventMessage
    {
        public string Name { get; set; }

        public ClientResourceEnum clientResourceEnum { get; set; }
    }
}
