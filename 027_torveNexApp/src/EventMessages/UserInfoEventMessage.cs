/*
 * Carries the signed-in user after a sign-in or a refresh of the user's data.
 */
using torveNex.Web.nordeTiaServer;

namespace torveNex.App.EventMessages
{
    public class UserInfoEventMessage
    {
        public UserDto UserDto { get; set; }
    }
}
