/*
 * Carries the user's data after a page changed it (level, experience), for the account page.
 */
using torveNex.Web.nordeTiaServer;

namespace torveNex.App.EventMessages
{
    public class UpdateUserInfoEventMessage
    {
        public UserDto UserDto { get; set; }
    }
}
