/*
 * The signed-in user's details, after signing in or when they change.
 */
using torveNex.Web.nordeTiaServer;

namespace torveNex.App.EventMessages
{
    public class UserInfoEventMessage
    {
        public UserDto UserDto { get; set; }
    }
}
