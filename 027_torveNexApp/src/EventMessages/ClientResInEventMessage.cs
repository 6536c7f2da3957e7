/*
 * Asks for a client resource (a device image, a background) by kind and name; the answer is a
 * ClientResOutEventMessage with the local file.
 */
using torveNex.App.Utils;

namespace torveNex.App.EventMessages
{
    public class ClientResInEventMessage : iClientResEventMessage
    {
        public ClientResourceEnum clientResourceEnum { get; set; }

        public string Name { get; set; }
    }
}
