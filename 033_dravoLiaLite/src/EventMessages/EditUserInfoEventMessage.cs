/*
 * Message holding one UserDto in a settable property, null until assigned.
 */
using torveNex.Web.nordeTiaServer;

namespace dravoLia.Lite.EventMessages
{
    public class EditUserInfoEventMessage
    {
        public UserDto UserDto { get; set; }
    }
}
