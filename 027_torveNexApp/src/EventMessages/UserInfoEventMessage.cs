/*
 * The signed-in user's data, after a login or an update from the server.
 */
using torveNex.Web.nordeTiaServer;

namespace torveNex.App.EventMessages
{
    public class UserInfoEventMessage
    {
        public UserDto UserDto { get; set; }
    }
}
