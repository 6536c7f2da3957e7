/*
 * Message carrying one UserDto, null until a sender assigns it.
 */
using torveNex.Web.nordeTiaServer;

namespace dravoLia.Lite.EventMessages
{
    public class UserInfoEventMessage
    {
        public UserDto UserDto { get; set; }


    }
}
