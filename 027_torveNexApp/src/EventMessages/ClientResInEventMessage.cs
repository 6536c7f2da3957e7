/*
 * Asks for a client resource (a device's picture, a background...) by kind and name; the answer
 * comes back as a ClientResOutEventMessage or the kind's own Out message.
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
