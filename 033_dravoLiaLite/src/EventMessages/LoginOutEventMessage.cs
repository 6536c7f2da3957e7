/*
 * Message carrying a single LoginOut flag, which defaults to false.
 */
using evreNia.Contracts.LED;

namespace dravoLia.Lite.EventMessages
{
    public class LoginOutEventMessage
    {
        public bool LoginOut { get; set; }
    }
}
