/*
 * Message carrying a single IsSign flag, false unless set.
 */
using evreNia.Contracts.LED;

namespace dravoLia.Lite.EventMessages
{
    public class ProtocoEventMessage
    {
        public bool IsSign { get; set; }

    }
}
